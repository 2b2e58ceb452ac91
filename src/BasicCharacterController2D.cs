/*
 * Handles a 2D character's ground check, coyote time and a buffered, variable-height jump on top
 * of Characters. Update runs the base update, then stops while enCinematica is set. Otherwise it
 * probes the ground with an overlap box and queues each Jump press for 0.2 s. SaltoInicial spends
 * a queued press only while puedeSaltar is true and no jump has been counted, then holds upward
 * velocity for as long as the button stays down, up to tiempoTotalDeSalto. Start must create both
 * queues before Update enqueues anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicCharacterController2D : Characters
{
    [Header("Deteccion de suelo")]
    [SerializeField]
    protected Transform pies2;
    [SerializeField]
    protected Vector2 radioDePies2 = new Vector2(0.55f, 0.7f);
    [SerializeField]
    protected LayerMask capaDeSuelo2;
    [Header("Acciones")]
    public bool detectaSuelo2;
    /// <summary>
    /// Seconds spent off the ground; while it stays at or below coyoteTimeTotal, puedeSaltar
    /// remains true.
    /// </summary>
    private float coyoteTimeRestante;
    [Range(0f, 0.3f)]
    [SerializeField]
    private float coyoteTimeTotal = 0.1f;

    public bool puedeSaltar;
    protected bool saltar;

    [Header("Salto")]
    [Range(1f, 10f)][SerializeField]
    private float poderDeSalto;
    [Range(0f, 1f)][SerializeField]
    private float tiempoTotalDeSalto;
    private bool estaSaltando;
    private float tiempoRestanteDeSalto;
    /// <summary>
    /// Jumps used since the counter was last reset; SaltoInicial allows one while it is below 1.
    /// </summary>
    private int saltosTotales;
    /// <summary>
    /// Set once the character is airborne past coyote time, or by FixJumps; the next grounded frame
    /// then clears saltosTotales.
    /// </summary>
    private bool reiniciarSaltos;
    protected Queue<string> inputBuffer;
    protected Queue<string> moveBuffer;

    protected void Start()
    {
        base.Start();
        inputBuffer = new Queue<string>();
        moveBuffer = new Queue<string>();
    }

    protected void Update()
    {
        base.Update();

        if(enCinematica)
        {
            return;
        }

        detectaSuelo2 = Physics2D.OverlapBox(pies2.position, radioDePies2, 0f, capaDeSuelo2);

        saltar = Input.GetButtonDown("Jump");

        if(saltar)
        {
            inputBuffer.Enqueue("jump");
            // Each press schedules QuitAction to drop the oldest entry after 0.2 s, so a press
            // made just before landing can still start a jump within that window.
            Invoke("QuitAction", 0.2f);
        }

        if(detectaSuelo2)
        {
            if (reiniciarSaltos)
            {
                saltosTotales = 0;
                reiniciarSaltos = false;
            }
            // Landing restarts coyote time from zero.
            coyoteTimeRestante = 0;
            puedeSaltar = true;
        }  
        else
        {
            // With coyoteTimeTotal 0.1, a jump is still allowed for about 0.1 s after walking off
            // a ledge.
            coyoteTimeRestante += Time.deltaTime;
            if(coyoteTimeRestante > coyoteTimeTotal)
            {
                puedeSaltar = false;
                reiniciarSaltos = true;
            }
        } 
    }

    protected void Movimiento()
    {
        // Values between -0.1 and 0.1 keep the current facing while still setting horizontal
        // velocity.
        float mover = Input.GetAxis("Horizontal");
        rb2d.velocity = new Vector2(mover * velocidad, rb2d.velocity.y);
        if (mover > 0.1f)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (mover < -0.1f) 
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    protected void InvertirSprite()
    {
        float mover = Input.GetAxis("Horizontal");
        if (mover > 0.1f)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (mover < -0.1f)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    protected void SaltoInicial()
    {
        if (puedeSaltar && saltosTotales < 1)
        {
            if (inputBuffer.Count > 0 && inputBuffer.Peek() == "jump")
            {
                saltosTotales++;
                inputBuffer.Dequeue();
                // If puedeSaltar is still true 0.12 s later, reiniciarSaltos is set so the next
                // grounded frame restores the jump.
                Invoke("FixJumps", 0.12f);
                estaSaltando = true;
                tiempoRestanteDeSalto = tiempoTotalDeSalto;
            }
        }

        // Velocity is pinned to poderDeSalto while the button is held, so a short tap gives a low
        // jump and a full hold gives the highest.
        if (Input.GetButton("Jump") && estaSaltando)
        {
            if (tiempoRestanteDeSalto > 0)
            {
                rb2d.velocity = new Vector2(rb2d.velocity.x, poderDeSalto);
                tiempoRestanteDeSalto -= Time.deltaTime;
            }
            else
            {
                estaSaltando = false;
            }
        }

        // Releasing early ends the rise, and the remaining jump time is not used.
        if (Input.GetButtonUp("Jump"))
        {
            estaSaltando = false;
        }
    }

    private void FixJumps()
    {
        if(puedeSaltar)
        {
            reiniciarSaltos = true;
        }
    }

    protected void QuitAction()
    {
        if(inputBuffer.Count > 0)
        {
            inputBuffer.Dequeue();
        }
    }
}
