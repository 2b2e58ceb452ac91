/*
 * Animates one orb from either the health or the magic of the object named Licarion, as chosen by
 * tipo. While that stat is above valorRequerido, an orb standing by plays Generar and a shrinking
 * one plays Restablecer. At or below it, a resting orb plays Disminuir.
 */
using UnityEngine;

public class Orbes : MonoBehaviour
{
    [SerializeField] Tipo tipo;
    [SerializeField] int valorRequerido;
    int valorDeReferecia;
    Animator animator;
    Estadisticas player;

    void Start()
    {
        animator = GetComponent<Animator>();
        player = GameObject.Find("Licarion").GetComponent<Estadisticas>();
        
        if (tipo == Tipo.Vida) valorDeReferecia = player.saludActual;
        else valorDeReferecia = player.magiaActual;
    }

    void Update()
    {
        // The stat is read again every frame, so the orb follows changes made elsewhere. Example:
        // with valorRequerido 2, health 3 regenerates the orb and health 2 makes it shrink.
        if (tipo == Tipo.Vida) valorDeReferecia = player.saludActual;
        else valorDeReferecia = player.magiaActual;

        if (valorDeReferecia > valorRequerido)
        {
            // Play is called only from a specific current state. This way a transition starts
            // once, rather than restarting from frame 0 on every frame the condition holds.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("StandBy"))
                animator.Play("Generar");

            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Disminuir"))
                animator.Play("Restablecer");
        }

        else if (valorDeReferecia <= valorRequerido)

            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Reposo"))
                animator.Play("Disminuir");
    }

    public enum Tipo
    {
        Vida,
        Magia
    }
}
