/*
 * Reads the number keys for three god skills and holds the Player in its Skill state while one
 * runs. Each skill needs at least one favor point from GodsFavors and one point of magic.
 * StartSkill spends the magic and enters Skill once, and CancelSkill returns the player to Quieto
 * after a delay. The spear and wave skills only play an animation here. CrearLanza and CrearOla
 * spawn the projectiles; they are public and not called in this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skills : MonoBehaviour
{
    // ------------ Skill Atenea
    [Header("Skill de Atenea")]
    [SerializeField] GameObject lanza;
    [SerializeField] Transform origenLanza;
    [SerializeField] Material materialBase;
    [SerializeField] Material materialAnimacion;

    // ------------ Skill Poseidón
    [SerializeField] GameObject olaDerecha;
    [SerializeField] GameObject olaIzquierda;
    [SerializeField] Transform origenOlas;

    // ------------ Otras referencias
    Player player;
    Estadisticas estadisticas;
    GodsFavors gods;
    SpriteRenderer spriteRenderer;
    Animator animator;
    
    // ******** MÉTODOS ******** //
    void Start()
    {
        player          = GetComponent<Player>();
        estadisticas    = GetComponent<Estadisticas>();
        gods            = GetComponent<GodsFavors>();
        spriteRenderer  = GetComponent<SpriteRenderer>();
        animator        = GetComponent<Animator>();
    }

    void Update()
    {
        // While a skill runs, skill keys are ignored, so a second skill cannot start or spend
        // magic.
        if (player.nuevoEstado == Player.PlayerState.Skill) return;

        // The else-if chain starts at most one skill per frame, with Demeter checked first.
        if (Input.GetKeyDown(KeyCode.Alpha1)) CuracionDemeter();

        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Joystick1Button5))
            LanzaDeAtenea();

        else if (Input.GetKeyDown(KeyCode.Alpha3)) MaremotoDePoseidon();
    }

    void StartSkill()
    {
        // The guard charges the magic point only on entry, so a repeated call does not spend
        // twice.
        if (player.nuevoEstado != Player.PlayerState.Skill)
        {
            player.nuevoEstado = Player.PlayerState.Skill;
            estadisticas.magiaActual--;
        }
    }

    /// <summary>
    /// Sets Quieto unconditionally after s seconds, even if another state was entered meanwhile.
    /// </summary>
    IEnumerator CancelSkill(float s)
    {
        yield return new WaitForSeconds(s);
        player.nuevoEstado = Player.PlayerState.Quieto;
    }

    void CuracionDemeter()
    {
        // Like the other skills, it needs the god's favor and a magic point.
        if (estadisticas.saludActual == estadisticas.saludMax) return;
        // The full-health check above comes first, so no magic is spent when health is already at
        // saludMax.
        if (gods.favorDemeter < 1) return;
        if (estadisticas.magiaActual < 1) return;

        StartSkill();
        // With a delay of 0, the yield still resumes only on a later frame, so Skill lasts at
        // least one frame.
        StartCoroutine(CancelSkill(0));
        // The heal equals the favor level, clamped to saludMax. Example: health 4 of 5 with favor
        // 3 gives 5. A favor above 3 falls to default and heals nothing, though magic was already
        // spent.
        switch (gods.favorDemeter)
        {
            // 1 corazón
            case 1:
                estadisticas.saludActual =
                    Mathf.Clamp(estadisticas.saludActual + 1, 0, estadisticas.saludMax);
                break;

            //2 corazones
            case 2:
                estadisticas.saludActual =
                    Mathf.Clamp(estadisticas.saludActual + 2, 0, estadisticas.saludMax);
                break;

            //3 corazones
            case 3:
                estadisticas.saludActual =
                    Mathf.Clamp(estadisticas.saludActual + 3, 0, estadisticas.saludMax);
                break;

            default: break;
        }
    }

    void LanzaDeAtenea()
    {
        if (gods.favorAtenea < 1) return;
        if (estadisticas.magiaActual < 1) return;
        StartSkill();
        animator.Play("Skill_Atenea");
        // The player stays in Skill for 0.5 s while the animation plays.
        StartCoroutine(CancelSkill(0.5f));
    }

    /// <summary>
    /// Spawns the spear at origenLanza with no rotation; its direction depends on the spawned
    /// object itself.
    /// </summary>
    public void CrearLanza()
    {
        Instantiate(lanza, origenLanza.position, Quaternion.identity);
    }

    /// <summary>
    /// Same requirements and 0.5 s lock as the spear, with the Poseidon favor and animation.
    /// </summary>
    void MaremotoDePoseidon()
    {
        if (gods.favorPoseidon < 1) return;
        if (estadisticas.magiaActual < 1) return;
        StartSkill();
        animator.Play("Skill_Poseidon");
        StartCoroutine(CancelSkill(0.5f));
    }

    public void CrearOla()
    {
        // Picks the wave prefab by the exact facing scale set by Rezar and other code; any scale
        // other than 1 or -1 spawns nothing.
        if (player.transform.localScale.x == 1)
        {
            Instantiate(olaDerecha, origenOlas.position, Quaternion.identity);
        }

        else if (player.transform.localScale.x == -1)
        {
            Instantiate(olaIzquierda, origenOlas.position, Quaternion.identity);
        }
    }
}
