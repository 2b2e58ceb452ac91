/*
 * Handles horizontal movement, facing, knockback, and a variable-height jump with coyote time and
 * input buffering. Update queues jump presses for a short time and tracks ground contact.
 * SaltoInicial consumes a queued press and keeps lifting the player while the button is held. The
 * two share puedeSaltar, saltosTotales and reiniciarSaltos. Start must run first so that
 * jumpBuffer and the cached components exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Control : MonoBehaviour
{
    [Header("Variables del salto")]
    [Range(1, 10)]
    [SerializeField]
    private float poderDeSalto;
    [Range(0, 1)]
    [SerializeField]
    private float tiempoTotalDeSalto;
    [Range(0, 0.3f)]
    [SerializeField]
    private float coyoteTimeTotal = 0.1f;
    [HideInInspector]
    public bool puedeSaltar;
    private bool saltar;
    private bool estaSaltando;
    private float tiempoRestanteDeSalto;
    /// <summary>
    /// Jumps made since the last reset; SaltoInicial allows a new one only while this is 0.
    /// </summary>
    private int saltosTotales;
    private bool reiniciarSaltos;
    private float coyoteTimeRestante;
    /// <summary>
    /// Each entry stands for one press and lasts 0.2 s, until QuitJump removes an entry.
    /// </summary>
    private Queue<string> jumpBuffer;

    [Header("Variables del rebote")]
    [SerializeField]
    private Vector2 velocidadRebote;

    private Rigidbody2D rb2d;
    private Player player;

    [Header("Particulas")]
    [SerializeField]
    private GameObject ps_effectoDePolvo;
    [SerializeField]
    private Transform zonaDelEffecto;

    [Header("Sonido de caida")]
    [SerializeField]
    protected Sonido stompSound;

    private void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        player = GetComponent<Player>();
        jumpBuffer = new Queue<string>();
    }

    private void Update()
    {
        saltar = Input.GetButtonDown("Jump") && !player.enCinematica;

        if (saltar)
        {
            jumpBuffer.Enqueue("jump");
            // Removes one entry after 0.2 s, so a press made just before landing still counts if
            // SaltoInicial runs within that window.
            Invoke("QuitJump", 0.2f);
        }

        if (player.detectaSuelo)
        {
            // reiniciarSaltos is armed once the player has been airborne past coyote time, or by
            // FixJumps; the jump count then resets on the next grounded frame.
            if (reiniciarSaltos)
            {
                // Dust and the stomp sound play only when landing from the falling state.
                if(player.nuevoEstado == Player.PlayerState.Caida)
                {
                    Instantiate(ps_effectoDePolvo, zonaDelEffecto.transform.position, Quaternion.identity);
                    SoundManager.CrearSonido(stompSound, transform.position, false);
                }

                saltosTotales = 0;
                reiniciarSaltos = false;
            }

            //Reseteamos el coyote time
            coyoteTimeRestante = 0;

            //El jugador puede saltar
            puedeSaltar = true;
        }
        else
        {
            //Hacemos el efecto del coyote time:
            //Al dejar de detectar el suelo, empieza a contar el coyote time.
            //Mientras comprueba que este cuenta sea menor que el permitido, el jugador podra saltar.
            //Cuando de un salto supere el cooldown marcado, ya no podra

            coyoteTimeRestante += Time.deltaTime;

            // Example with the default 0.1: after 0.1 s off the ground, jumps are refused and the
            // next landing resets saltosTotales.
            if (coyoteTimeRestante > coyoteTimeTotal)
            {
                puedeSaltar = false;
                reiniciarSaltos = true;
            }
        }
    }

    public void Movimiento(bool puedeMover, bool puedeRotar)
    {
        float x = Input.GetAxis("Horizontal");

        if (puedeMover)
        {
            rb2d.velocity = new Vector2(x * player.velocidad, rb2d.velocity.y);
        }

        if (puedeRotar)
        {
            // Facing changes only when |x| exceeds 0.1 and speed is positive; otherwise the last
            // facing is kept, so x = 0.05 leaves the scale unchanged.
            if (player.velocidad > 0)
            {
                if (x > 0.1f)
                {
                    transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    if (x < -0.1f)
                    {
                        transform.localScale = new Vector3(-1f, 1f, 1f);
                    }
                }
            }
        }
    }

    public void Rebote(Vector3 jugador, Vector3 hit)
    {
        Vector2 velocidad_rebote_g = new Vector2(velocidadRebote.x, velocidadRebote.y);
        Vector2 velocidad_rebote_l = new Vector2(-velocidadRebote.x, velocidadRebote.y);

        // Velocity is zeroed first so the impulse does not add to the current motion. The player
        // turns to face the hit point and is pushed away from it; with equal x neither branch runs
        // and the player just stops.
        rb2d.velocity = new Vector2(0, 0);
        if (jugador.x > hit.x)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
            rb2d.AddForce(velocidad_rebote_g, ForceMode2D.Impulse);
        }
        else
        {
            if (jugador.x < hit.x)
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
                rb2d.AddForce(velocidad_rebote_l, ForceMode2D.Impulse);
            }
        }
    }

    public void SaltoInicial()
    {
        if (puedeSaltar)
        {
            if(saltosTotales < 1)
            {
                // A jump needs a queued press; a press made while puedeSaltar is false is left to
                // expire.
                if(jumpBuffer.Count > 0)
                {
                    if(jumpBuffer.Peek() == "jump")
                    {
                        saltosTotales += 1;
                        jumpBuffer.Dequeue();
                        // After 0.12 s, if jumping is still allowed, FixJumps arms the count reset
                        // for the next grounded frame.
                        Invoke("FixJumps", 0.12f);
                        estaSaltando = true;
                        tiempoRestanteDeSalto = tiempoTotalDeSalto;
                    }
                }
            }
        }

        if (Input.GetButton("Jump"))
        {
            if (estaSaltando)
            {
                if (tiempoRestanteDeSalto > 0)
                {
                    // Holding the button keeps vertical speed at poderDeSalto until
                    // tiempoTotalDeSalto is used up; releasing early ends the lift and gives a
                    // shorter jump.
                    rb2d.velocity = new Vector2 (rb2d.velocity.x, poderDeSalto);
                    tiempoRestanteDeSalto -= Time.deltaTime;
                }
                else
                {
                    estaSaltando = false;
                }
            }
        }

        if (Input.GetButtonUp("Jump"))
        {
            estaSaltando = false;
        }
    }

    private void FixJumps()
    {
        if (puedeSaltar)
        {
            reiniciarSaltos = true;
        }
    }

    protected void QuitJump()
    {
        if (jumpBuffer.Count > 0 )
        {
            jumpBuffer.Dequeue();
        }
    }
}
