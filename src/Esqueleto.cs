/*
 * Turns the character's ejecutarAtaque flag into one attack: it clears the flag, stops movement,
 * plays the attack animation and sets the Atacando state.
 */
using UnityEngine;

public class Esqueleto : MonoBehaviour
{
    private Characters character;
    void Start()
    {
        character = GetComponent<Characters>();
    }

    void Update()
    {
        if(character.ejecutarAtaque)
        {
            character.ejecutarAtaque = false;
            character.Frenar();
            character.animator.Play("Ataque Enemigo 1");
            character.estado = Characters.Estados.Atacando;
        }
    }
}
