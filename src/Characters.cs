/*
 * Drives one 2D character in a Unity scene, which is a plain character, a friendly NPC or a
 * hostile enemy depending on the npc and hostil flags. Start caches components and scene objects.
 * For NPCs it also stores patrol endpoints, and for enemies the spawn pose. Update then either
 * plays scripted cinematic moves and dialogue, or runs ground detection, NPC jumping, patrolling
 * and, for enemies, a state machine over Estados. FixedUpdate casts rays whose results, saltoBajo
 * and debeVolver, steer later Update frames. Coroutines share flags with Update: Esperar pauses
 * the patrol, Saltar holds a virtual jump button, and MostrarBarra and Escribir time the health
 * bar and the dialogue text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// One component serves every role, so many fields only matter when npc, hostil, patrulla or rango
/// are set.
/// </summary>
public class Characters : MonoBehaviour
{
    #region VARIABLES PUBLICAS

    /// <summary>
    /// Personajes values are used as indexes into gm.nombres.lista in Hablar, so that list must
    /// follow the enum order. Estados drives the enemy state machine in Update.
    /// </summary>
    public enum Personajes { Licarion, Aclemon, Dimias, Jeromedes, Persefone, Hades, Demeter, Atenea, Hermes, Hestia, Apolo, Afrodita, Ares, Poseidon, Artemisa, Hefesto, Hera, Zeus, Caronte, Orfeo, Aldeano, Aldeana, Ciudadano, Ciudadana, Mercader, Esqueleto, Fantasma };
    public enum Mover { Derecha, Izquierda, Ninguno };
    public enum Estados { Quieto, Deambulando, Persiguiendo, Atacando, Regresando, Muerto, Stop, Disparando };
    /// <summary>
    /// Horizontal speed in units per second, written straight into the Rigidbody2D velocity by the
    /// move methods. Enemies raise it while chasing and get it back when they return.
    /// </summary>
    [Header("Velocidad de Movimiento Basico")][Range(1f, 20f)] public float velocidad = 1f;
    /// <summary>
    /// Base speed captured in Start, for hostile NPCs only, and restored whenever an enemy is back
    /// in its initial state.
    /// </summary>
    private float velocidadInicial;
    /// <summary>
    /// Scripted direction, read only while enCinematica is true. Start resets it to Ninguno.
    /// </summary>
    [HideInInspector] public Mover mover;
    #endregion

    #region VARIABLES SERIALIZADAS

    //NOMBRE DEL PERSONAJE
    [Header("ID del Nombre")]
    [SerializeField] protected Personajes nombre;

    //DETERMINAR SI ES HOSTIL O NO
    [Header("Tipo de personaje")]
    [SerializeField] private bool hostil;
    /// <summary>
    /// Non-NPC characters return early in Start and FixedUpdate and skip the npc branches of
    /// Update, so patrol, jump rays and enemy logic never run for them.
    /// </summary>
    [SerializeField] protected bool npc;
    /// <summary>
    /// Marks a ranged enemy. An attacking ranged enemy is not sent back to chasing when the player
    /// leaves range, and DisparoEnemigo spawns its arrows.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private bool rango;

    /* ESTADO ACTUAL DEL PERSONAJE */
    [ConditionalHide("npc")] public Estados estado;

    //DETERMINAR SI PATRULLA O NO
    [ConditionalHide("npc")][SerializeField] private bool patrulla;

    //LOGICA DE PATRULLA
    [Header("Movimiento de patrulla")]
    [ConditionalHide("patrulla")][SerializeField] private float distanciaDerecha;
    [ConditionalHide("patrulla")][SerializeField] private float distanciaIzquierda;
    /// <summary>
    /// When true, the patrol turns round at an endpoint at once. When false, it stops for
    /// tiempoDeEspera seconds through Esperar.
    /// </summary>
    [ConditionalHide("patrulla")][SerializeField] private bool giroInstantaneo;
    [ConditionalHide("patrulla")][SerializeField] private float tiempoDeEspera;
    /// <summary>
    /// Patrol endpoints are fixed in Start from the spawn x. For example, spawn x 4 with distances
    /// 3 and 2 gives 7 and 2. They do not move with the character afterwards.
    /// </summary>
    private Vector3 destinoDerecho;
    private Vector3 destinoIzquierdo;
    /// <summary>
    /// Current patrol direction. It starts false, so a patrol first heads left.
    /// </summary>
    private bool irHaciaDerecha;
    private bool esperando;
    /// <summary>
    /// Handle to the running Esperar, kept so that Provocar can cancel a pause that would otherwise
    /// later set estado back to Deambulando.
    /// </summary>
    private Coroutine ultimaEspera;

    //INTERFAZ DEL PERSONAJE
    [Header("Interfaz de personaje")]
    [SerializeField] private GameObject globoDeDialogo;
    [SerializeField] private GameObject dialogo;
    [SerializeField] private GameObject locutor;
    /// <summary>
    /// Dialogue canvas whose x scale is copied from the character's x scale on every cinematic
    /// frame.
    /// </summary>
    [SerializeField] protected GameObject canvasDelDialogo;
    /// <summary>
    /// While true, Update runs only scripted movement and dialogue. The ground check, jumping and
    /// the enemy state machine are skipped.
    /// </summary>
    [HideInInspector] public bool enCinematica;
    /// <summary>
    /// True while a line is being typed out. The Jump button completes a line only while this is
    /// set.
    /// </summary>
    [HideInInspector] public bool hablando;
    /// <summary>
    /// Index of the line being shown, kept so CompletarDialogo can fetch the full text again.
    /// </summary>
    private int indiceGlobal;
    /// <summary>
    /// Typing coroutine, stopped by CompletarDialogo.
    /// </summary>
    private Coroutine ultimoDialogo;

    //SONIDOS DEL PERSONAJE
    [Header("Sonidos")]
    [SerializeField] protected Sonido[] audioClips;

    //PARAMETROS DEL SHAKE
    [Header("Efecto Shake")]
    [SerializeField] public float intensidadAtaque;
    /// <summary>
    /// Shake strength and length passed to cmShake when a melee hit lands on a player whose
    /// Estadisticas is not inmune.
    /// </summary>
    [SerializeField] public float duracionAtaque;

    //CAPAS PARA DETECTAR TERRENO
    [Header("Deteccion de Terreno")]
    [SerializeField] protected LayerMask capaDeTerreno;
    /// <summary>
    /// Ray origins for the checks in FixedUpdate: ground ahead, low step, middle obstacle and high
    /// obstacle.
    /// </summary>
    [ConditionalHide("npc")][SerializeField] private Transform detectorSuelo;
    [ConditionalHide("npc")][SerializeField] private Transform detectorSaltoB;
    [ConditionalHide("npc")][SerializeField] private Transform detectorSaltoM;
    [ConditionalHide("npc")][SerializeField] private Transform detectorSueloA;
    /// <summary>
    /// Ray vectors paired with the detectors. The three step rays are multiplied by the facing sign
    /// and use their own x as length, while the ground ray uses the absolute y.
    /// </summary>
    [ConditionalHide("npc")][SerializeField] private Vector3 finDetectorSuelo;
    [ConditionalHide("npc")][SerializeField] private Vector3 finSaltoB;
    [ConditionalHide("npc")][SerializeField] private Vector3 finSaltoM;
    [ConditionalHide("npc")][SerializeField] private Vector3 finSaltoA;
    [ConditionalHide("npc")][SerializeField] private float delaySalto;
    /// <summary>
    /// Upward impulses applied by SaltoBajo and SaltoAlto.
    /// </summary>
    [ConditionalHide("npc")][SerializeField] private float fuerzaMenor;
    [ConditionalHide("npc")][SerializeField] private float fuerzaMayor;
    [SerializeField] protected Transform pies;
    /// <summary>
    /// Full width and height of the foot box, not a radius, because OverlapBox takes a size.
    /// </summary>
    [SerializeField] protected Vector2 radioDePies = new Vector2(0.42f, 0.25f);
    /// <summary>
    /// Refreshed on each non-cinematic frame from the foot box. It gates NPC jumps.
    /// </summary>
    [HideInInspector] public bool detectaSuelo;

    //CONTROL DE SALTO NPC
    [Header("Control del salto")]
    [ConditionalHide("npc")][SerializeField] private float tiempoSaltoTotal;
    [ConditionalHide("npc")][SerializeField] private float impulso;
    [ConditionalHide("npc")][SerializeField] private float tiempoDePulsacion;
    /// <summary>
    /// Virtual jump button, shared between the Saltar coroutine and ControlSaltoNPC.
    /// </summary>
    [ConditionalHide("npc")] private bool botonVirtual;
    [ConditionalHide("npc")] private bool enSalto;
    [ConditionalHide("npc")] private float tiempoSaltoActual;

    //VARIABLES PARA PERSEGUIR
    [Header("Variables del Enemigo")]
    [ConditionalHide("hostil")][SerializeField] protected int dañoEnemigo;
    /// <summary>
    /// Chase speed factor: a chasing enemy moves at velocidadInicial times this value.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private float multiplicador;
    /// <summary>
    /// Boxes centred on the enemy and tested in Update. Deteccion sets attack readiness. No
    /// deteccion is the box the player must leave before a melee attack ends. Aggro starts a chase.
    /// Persecucion is the box whose loss sends the enemy home.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private Vector2 areaDeDeteccion;
    [ConditionalHide("hostil")][SerializeField] private Vector2 areaDeNoDecteccion;
    [ConditionalHide("hostil")][SerializeField] private Vector2 areaDeAggro;
    [ConditionalHide("hostil")][SerializeField] private Vector2 areaDePersecucion;
    [ConditionalHide("hostil")][SerializeField] protected LayerMask capaDeJugador;
    /// <summary>
    /// Centres of the two melee hit circles, which both use enemyHitRadius.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private Transform enemyImpactZone;
    [ConditionalHide("hostil")][SerializeField] private Transform enemyImpactZoneB;
    [ConditionalHide("hostil")][SerializeField] private float enemyHitRadius;
    [ConditionalHide("hostil")] public GameObject barraDeSalud;
    [ConditionalHide("hostil")][SerializeField] GameObject nivelDeBarra;
    [ConditionalHide("hostil")][SerializeField] GameObject effectoDeBarra;
    /// <summary>
    /// Maximum health. The bar's fill is vidaActual divided by this value.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private int vidaMaxima = 120;
    [ConditionalHide("hostil")] public int vidaActual;
    /// <summary>
    /// Units per second at which the trailing effect bar catches up with the real fill.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private float velocidadDelEfecto;
    /// <summary>
    /// Seconds the health bar stays visible after a hit.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private float delay;
    /// <summary>
    /// Without this flag the state machine in Update is skipped, but health, death and the bar
    /// still update.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private bool persigueJugador;
    /// <summary>
    /// Contact box that is retagged together with the enemy on death and on revival.
    /// </summary>
    [ConditionalHide("hostil")][SerializeField] private GameObject cajaDeContacto;
    /// <summary>
    /// Arrow prefabs, one for each facing, spawned at zonaDeFlecha.
    /// </summary>
    [ConditionalHide("rango")][SerializeField] private GameObject flechaDerecha;
    [ConditionalHide("rango")][SerializeField] private GameObject flechaIzquierda;
    [ConditionalHide("rango")][SerializeField] private Transform zonaDeFlecha;
    /// <summary>
    /// Running MostrarBarra. It is stopped on each new hit so the bar's timer restarts.
    /// </summary>
    private Coroutine ultimaBarra;
    /// <summary>
    /// Results of the per-frame box tests. noAlcanzaJugador and perdioJugador are inverted: they
    /// are true when the player is outside their box.
    /// </summary>
    private bool veJugador;
    private bool alcanzaJugador;
    private bool noAlcanzaJugador;
    private bool perdioJugador;
    private bool jugadorEnLaDerecha;
    private bool destinoEnLaDerecha;
    /// <summary>
    /// Raised while the player is inside areaDeDeteccion during a chase, and on every frame while
    /// Disparando. This class only writes it.
    /// </summary>
    [HideInInspector] public bool ejecutarAtaque;
    /// <summary>
    /// Set in FixedUpdate. saltoBajo means there is a low step ahead to hop onto. debeVolver means
    /// there is a wall too high or no ground ahead.
    /// </summary>
    private bool saltoBajo;
    private bool saltoAlto;
    private bool debeVolver;

    //VARIABLES PARA REGRESAR
    [HideInInspector] public Estados estadoInicial;
    private Vector3 posicionInicial;
    private Vector3 orientacionInicial;

    //VARIABLES PARA EL SHAKE
    protected Rigidbody2D rb2d;
    [HideInInspector] public Animator animator;
    [HideInInspector] public CinemachineShake cmShake;
    /// <summary>
    /// Cached in Start. Hablar and CompletarDialogo look gm up again, so they also work if called
    /// before Start.
    /// </summary>
    protected GameMaster gm;

    //VARIABLES PARA MANEJO DEL PLAYER
    Player player;
    GameObject gameObject_Player;
    /// <summary>
    /// While true, the move methods do nothing, so a knockback velocity is not overwritten.
    /// Desimpactar clears it after 0.4 seconds.
    /// </summary>
    [HideInInspector] public bool impactado;

    #endregion

    #region METODOS DE INICIO
    /// <summary>
    /// Setup runs in three tiers separated by early returns: first every character, then NPCs, then
    /// hostile NPCs.
    /// </summary>
    protected void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        animator.SetBool("IsNPC", npc);
        // Scene objects are found by exact name, so renaming them in the scene breaks these
        // lookups.
        cmShake = GameObject.Find("CM vcam1").GetComponent<CinemachineShake>();
        gm = GameObject.Find("Game Master").GetComponent<GameMaster>();

        // Only Licarion keeps its health bar active at start. Every other character hides it until
        // MostrarBarra shows it.
        if (nombre != Personajes.Licarion)
        {
            barraDeSalud.SetActive(false);
        }

        hablando = false;
        NoHablar();
        mover = Mover.Ninguno;

        if (!npc) return;

        gameObject_Player = GameObject.FindGameObjectWithTag("Player");
        // NPCs and the player pass through each other. Only their two BoxCollider2D components
        // ignore each other.
        Physics2D.IgnoreCollision(GetComponent<BoxCollider2D>(), gameObject_Player.GetComponent<BoxCollider2D>());

        if (patrulla)
        {
            destinoDerecho = new Vector3(transform.position.x + distanciaDerecha, transform.position.y, transform.position.z);
            destinoIzquierdo = new Vector3(transform.position.x - distanciaIzquierda, transform.position.y, transform.position.z);
        }

        if (!hostil) return;

        // Retagging and moving to layer 8 marks the object as an enemy. The death check in Update
        // relies on the Enemy tag.
        gameObject.tag = "Enemy";
        gameObject.layer = 8;
        player = gameObject_Player.GetComponent<Player>();
        // Captured here so that later chase speed changes can be undone.
        velocidadInicial = velocidad;
        posicionInicial = transform.position;
        orientacionInicial = transform.localScale;
        estadoInicial = estado;
    }
    #endregion

    #region Metodos para el salto de NPC
    void SaltoBajo()
    {
        // Adds fuerzaMenor upward on top of the current velocity.
        rb2d.AddForce(new Vector3(0f, fuerzaMenor), ForceMode2D.Impulse);
    }

    void SaltoAlto()
    {
        if (saltoAlto)
        {
            rb2d.AddForce(new Vector3(0f, fuerzaMayor), ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Wrapper so that Frenar can be scheduled by name with Invoke from Update.
    /// </summary>
    void Detenerse()
    {
        Frenar();
    }
    #endregion

    #region METODOS DE MOVIMIENTO
    /// <summary>
    /// Runs every frame. The cinematic branch replaces all normal behaviour. In the other branch,
    /// the ground check runs before the jump control and movement that read it.
    /// </summary>
    protected void Update()
    {
        #region MOVIMIENTO EN CINEMÁTICA

        if (enCinematica)
        {
            //PARA QUE LOS NPC SIGAN HABLANDO
            canvasDelDialogo.transform.localScale = new Vector3(transform.localScale.x, 1f, 1f);

            //PARA COMPLETAR EL TEXTO DEL DIALOGO CON EL BOTON DE SALTO
            if (Input.GetButtonDown("Jump") && hablando)
            {
                CompletarDialogo();
            }

            //CINEMATICA DE MOVIMIENTO DERECHA
            if (mover == Mover.Derecha)
            {
                MoverDerecha();
            }

            //CINEMATICA DE MOVIMIENTO IZQUIERDA
            if (mover == Mover.Izquierda)
            {
                MoverIzquierda();
            }

            if (mover == Mover.Ninguno)
            {
                Frenar();
            }
        }
        #endregion

        #region MOVIMIENTO FUERA DE CINEMÁTICA
        else
        {
            // The ternary only turns the Collider2D result into a bool: any terrain collider in
            // the foot box counts as grounded.
            detectaSuelo = Physics2D.OverlapBox(pies.position, radioDePies, 0f, capaDeTerreno) ? true : false;

            #region SALTO SOLO DE NPCs
            // Runs for every character, but does nothing unless Saltar has raised botonVirtual,
            // which only NPC movement does.
            ControlSaltoNPC();
            #endregion

            #region MOVIMIENTO

            #region DEAMBULANDO
            if (npc)
            {
                if (estado == Estados.Deambulando)
                {
                    Deambular();
                }

                // While an edge or a tall wall is ahead, each frame schedules another Frenar 0.1
                // seconds later, so the NPC keeps being stopped shortly after it moves.
                if (debeVolver)
                {
                    Invoke("Detenerse", 0.1f);
                }
            }
            #endregion

            #endregion

            #region MOVIMIENTO SOLO DE ENEMIGOS
            if (npc && hostil)
            {
                ActualizarBarra();

                // The tag check makes this run once per death. The tag changes to EnemyDead, so
                // gm.contador rises by one until Revivir restores the tag.
                if (vidaActual <= 0 && gameObject.tag == "Enemy")
                {
                    Frenar();
                    animator.Play("Dead");
                    gameObject.tag = "EnemyDead";
                    estado = Estados.Muerto;
                    cajaDeContacto.tag = "EnemyDead";
                    gm.contador++;
                }

                // The aggro test runs even without persigueJugador, so ActualizarVida can tell
                // whether a hit came while the player was seen.
                veJugador = Physics2D.OverlapBox(transform.position, areaDeAggro, 0f, capaDeJugador) ? true : false;

                if (persigueJugador)
                {
                    alcanzaJugador = Physics2D.OverlapBox(transform.position, areaDeDeteccion, 0f, capaDeJugador) ? true : false;
                    noAlcanzaJugador = Physics2D.OverlapBox(transform.position, areaDeNoDecteccion, 0f, capaDeJugador) ? false : true;
                    perdioJugador = Physics2D.OverlapBox(transform.position, areaDePersecucion, 0f, capaDeJugador) ? false : true;

                    // A tie counts as right: at equal x the enemy moves right.
                    jugadorEnLaDerecha = player.transform.position.x >= transform.position.x;
                    destinoEnLaDerecha = posicionInicial.x >= transform.position.x;

                    #region DESCRIPCION

                    //ESTADO INICIAL: RECUPERA SU VELOCIDAD Y ESPERA A VER AL JUGADOR PARA PROVOCARSE
                    //PERSEGUIR: CONTROLA LA PERSECUCION DEL PERSONAJE HOSTIL
                    //ATACAR: CONTROLA LA ANIMACION DE ATAQUE
                    //REGRESAR: CONTROLA EL REGRESO A LA POSICION INICIAL CON CONDICIONALES IGUALES A PERSEGUIR
                    //MUERTO: CAMBIA SUS PARAMETROS PARA QUE EL JUGADOR LO ATRAVIESE Y NO LO DETECTE

                    #endregion

                    //ESTADOS ACTIVOS BASICOS
                    if (estado == estadoInicial)
                    {
                        // Whatever the spawn state is, it acts as the idle tier. Speed is reset,
                        // and a chase starts only if the player is in the aggro box and grounded.
                        velocidad = velocidadInicial;
                        if (veJugador && player.detectaSuelo)
                        {
                            Provocar();
                        }
                    }
                    else if (estado == Estados.Persiguiendo)
                    {
                        // Perseguir runs before the checks, so on this frame the enemy still moves
                        // toward the player even if the player was just lost.
                        Perseguir();
                        // ejecutarAtaque follows areaDeDeteccion on each frame. Nothing in this
                        // branch sets estado to Atacando.
                        if (alcanzaJugador)
                        {
                            ejecutarAtaque = true;
                        }
                        else
                        {
                            ejecutarAtaque = false;
                        }
                        if (perdioJugador)
                        {
                            // Returning keeps the raised chase speed. Regresar restores
                            // velocidadInicial only on arrival.
                            Frenar();
                            estado = Estados.Regresando;
                        }
                    }
                    else if (estado == Estados.Atacando)
                    {
                        Atacando();
                        // A melee enemy goes back to chasing only once the player is outside
                        // areaDeNoDecteccion and the animator is in the transition state. Ranged
                        // enemies stay in Atacando.
                        if (noAlcanzaJugador && animator.GetCurrentAnimatorStateInfo(0).IsName("Transicion Enemigo 2") && !rango)
                        {
                            animator.Play("Idle");
                            estado = Estados.Persiguiendo;
                        }
                    }
                    else if (estado == Estados.Regresando)
                    {
                        Regresar();
                        // Seeing the player again resumes the chase directly, without Provocar,
                        // still at the speed left over from the chase.
                        if (veJugador)
                        {
                            estado = Estados.Persiguiendo;
                        }
                    }
                    else if (estado == Estados.Stop)
                    {
                        // Stop only brakes on each frame. Nothing in Update leaves this state.
                        Frenar();
                    }
                    else if (estado == Estados.Disparando)
                    {
                        // Disparando keeps facing the player and asks for an attack on every
                        // frame, with no range checks.
                        Atacando();
                        ejecutarAtaque = true;
                    }
                }
            }
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// Physics-step raycasts whose results are read by Update and the move methods on the following
    /// frames.
    /// </summary>
    void FixedUpdate()
    {
        if (!npc) return;

        // Ground-ahead ray: its direction is finDetectorSuelo and its length is the absolute y.
        RaycastHit2D hitInfoSuelo = Physics2D.Raycast(detectorSuelo.position, finDetectorSuelo, Mathf.Abs(finDetectorSuelo.y), capaDeTerreno);
        // Multiplying by localScale.x (1 or -1) mirrors the ray when facing left, and since the
        // whole vector is negated, any y component flips too. The length is the unscaled x. For
        // example, finSaltoB (0.5, 0) facing left casts 0.5 units to the left.
        RaycastHit2D hitInfoSaltoB = Physics2D.Raycast(detectorSaltoB.position, finSaltoB * transform.localScale.x, finSaltoB.x, capaDeTerreno);
        RaycastHit2D hitInfoSaltoM = Physics2D.Raycast(detectorSaltoM.position, finSaltoM * transform.localScale.x, finSaltoM.x, capaDeTerreno);
        RaycastHit2D hitInfoSaltoA = Physics2D.Raycast(detectorSueloA.position, finSaltoA * transform.localScale.x, finSaltoA.x, capaDeTerreno);

        // A hop is possible only when the low ray hits but the middle and high rays are clear,
        // meaning an obstacle that reaches the low ray but not the middle one.
        saltoBajo = hitInfoSaltoB && !hitInfoSaltoM && !hitInfoSaltoA;
        // && binds tighter than ||, so the NPC turns back when both the middle and high rays hit,
        // or when the ground ray misses.
        debeVolver = hitInfoSaltoM && hitInfoSaltoA || !hitInfoSuelo;
    }

    /// <summary>
    /// Holds the virtual jump button for tiempoDePulsacion seconds, like a press and release of
    /// Jump.
    /// </summary>
    IEnumerator Saltar()
    {
        botonVirtual = true;
        yield return new WaitForSeconds(tiempoDePulsacion);
        botonVirtual = false;
    }

    /// <summary>
    /// Variable-height jump. While the button is held on the ground, the timer is refilled on each
    /// frame. Once airborne, the vertical velocity is set to impulso on each frame until
    /// tiempoSaltoTotal runs out or the button is released. For example, 0.2 seconds at 60 frames
    /// per second gives about 12 frames of lift.
    /// </summary>
    void ControlSaltoNPC()
    {
        if (detectaSuelo && botonVirtual)
        {
            enSalto = true;
            tiempoSaltoActual = tiempoSaltoTotal;
        }
        if (botonVirtual && enSalto)
        {
            if (tiempoSaltoActual > 0)
            {
                rb2d.velocity = new Vector2(rb2d.velocity.x, impulso);
                tiempoSaltoActual -= Time.deltaTime;
            }
            else
            {
                enSalto = false;
            }
        }
        // Releasing ends the jump. The timer is not reset here, because the next grounded press
        // refills it.
        if (!botonVirtual)
        {
            enSalto = false;
        }
    }
    #endregion

    #region PERSECUCION Y REGRESO A SU POSICION INICIAL

    public void Provocar()
    {
        // Stopping a pending patrol pause first keeps Esperar from later overwriting Persiguiendo
        // with Deambulando.
        if (ultimaEspera != null) StopCoroutine(ultimaEspera);
        // The chase speed is always velocidadInicial times multiplicador, however often it is
        // called.
        velocidad = velocidadInicial * multiplicador;
        estado = Estados.Persiguiendo;
    }

    /// <summary>
    /// Moves toward the current endpoint. On reaching or passing it, the NPC either flips direction
    /// at once or starts Esperar.
    /// </summary>
    void Deambular()
    {
        if (irHaciaDerecha)
        {
            if (transform.position.x < destinoDerecho.x)
            {
                MoverDerecha();
            }
            else
            {
                if (!giroInstantaneo)
                {
                    // Esperar sets estado to Quieto before its first yield, so Deambular is not
                    // called again on the next frame and only one pause starts.
                    ultimaEspera = StartCoroutine(Esperar(tiempoDeEspera, false));
                }
                else
                {
                    irHaciaDerecha = false;
                }
            }
        }
        else
        {
            if (transform.position.x > destinoIzquierdo.x)
            {
                MoverIzquierda();
            }
            else
            {
                if (!giroInstantaneo)
                {
                    ultimaEspera = StartCoroutine(Esperar(tiempoDeEspera, true));
                }
                else
                {
                    irHaciaDerecha = true;
                }

            }
        }
    }

    void Perseguir()
    {
        if(jugadorEnLaDerecha) MoverDerecha();
        else MoverIzquierda();

        // Braking after the move in the same frame cancels the horizontal speed at an edge or tall
        // wall, while keeping the facing set by the move.
        if (debeVolver) Frenar();
    }

    /// <summary>
    /// Walks back toward posicionInicial and snaps onto it within 0.1 units. For example, with a
    /// start x of 5 and moving right from 3, the first frame at or past 4.9 puts it at exactly 5,
    /// restores facing and speed, and returns to estadoInicial.
    /// </summary>
    void Regresar()
    {
        if (destinoEnLaDerecha)
        {
            MoverDerecha();
            if (transform.position.x >= posicionInicial.x - 0.1f)
            {
                Frenar();
                transform.position = posicionInicial;
                transform.localScale = orientacionInicial;
                velocidad = velocidadInicial;
                estado = estadoInicial;
            }
        }
        else
        {
            MoverIzquierda();
            if (transform.position.x <= posicionInicial.x + 0.1f)
            {
                Frenar();
                transform.position = posicionInicial;
                transform.localScale = orientacionInicial;
                velocidad = velocidadInicial;
                estado = estadoInicial;
            }
        }
    }
    #endregion

    #region ATAQUE

    void Atacando()
    {
        // Turns to face the player only while the animator is in the state named Transicion
        // Enemigo 2. Outside that state the facing is left as it is.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("Transicion Enemigo 2"))
        {
            if(jugadorEnLaDerecha)
                transform.localScale = new Vector3(1f, 1f, 1f);
            else
                transform.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Tests two circles around the impact zones and damages each Player collider once, even if it
    /// lies in both, through the shared listaColisiones. The shake is decided after TakeDamage, by
    /// reading inmune on the same Estadisticas.
    /// </summary>
    void AtaqueEnemigo()
    {
        List<Collider2D> listaColisiones = new List<Collider2D>();
        Collider2D[] objetos = Physics2D.OverlapCircleAll(enemyImpactZone.position, enemyHitRadius, capaDeJugador);
        Collider2D[] objetosB = Physics2D.OverlapCircleAll(enemyImpactZoneB.position, enemyHitRadius, capaDeJugador);

        foreach (Collider2D objeto in objetos)
        {
            // A collider that is not the player, or a repeated one, is skipped and the loops go on.
            if (objeto.tag != "Player") continue;
            if (listaColisiones.Contains(objeto)) continue;
            listaColisiones.Add(objeto);

            objeto.GetComponent<Estadisticas>().TakeDamage(dañoEnemigo, true, false, objeto.transform.position, transform.position);
            if (!objeto.GetComponent<Estadisticas>().inmune)
            {
                cmShake.Shake(intensidadAtaque, duracionAtaque);
            }
        }

        foreach (Collider2D objeto in objetosB)
        {
            if (objeto.tag != "Player") continue;
            if (listaColisiones.Contains(objeto)) continue;
            listaColisiones.Add(objeto);

            objeto.GetComponent<Estadisticas>().TakeDamage(dañoEnemigo, true, false, objeto.transform.position, transform.position);
            if (!objeto.GetComponent<Estadisticas>().inmune)
            {
                cmShake.Shake(intensidadAtaque, duracionAtaque);
            }
        }
    }

    void DisparoEnemigo()
    {
        // Picks the arrow prefab by facing: an x scale of exactly 1 fires right, and any other
        // value fires left.
        if(transform.localScale.x == 1f) Instantiate(flechaDerecha, zonaDeFlecha.position, Quaternion.identity);
        else Instantiate(flechaIzquierda, zonaDeFlecha.position, Quaternion.identity);
    }
    #endregion

    #region METODOS DE DIRECCION DE MOVIMIENTO
    void MoverDerecha()
    {
        // Knockback lock: no velocity is written while impactado is true.
        if (impactado) return;
        rb2d.velocity = new Vector2(velocidad, rb2d.velocity.y);
        animator.SetFloat("Speed X", Mathf.Abs(rb2d.velocity.x));

        // The facing flips only once the speed exceeds 0.1, so a stalled body keeps its facing.
        if (rb2d.velocity.x > 0.1f)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }

        if (npc)
        {
            // A hop starts when a low step is ahead and the feet are grounded. The lift itself is
            // applied later by ControlSaltoNPC.
            if (saltoBajo && detectaSuelo)
            {
                StartCoroutine(Saltar());
            }
         }
    }

    /// <summary>
    /// Mirror of MoverDerecha, with negative speed and an x scale of -1.
    /// </summary>
    void MoverIzquierda()
    {
        if (impactado) return;
        rb2d.velocity = new Vector2(-velocidad, rb2d.velocity.y);
        animator.SetFloat("Speed X", Mathf.Abs(rb2d.velocity.x));

        if (rb2d.velocity.x < -0.1f)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        if (npc)
        {
            if (saltoBajo && detectaSuelo)
            {
                StartCoroutine(Saltar());
            }
        }
    }

    /// <summary>
    /// Stops horizontal motion only. Vertical velocity from jumps or falls is kept, and the
    /// animator speed drops to 0.
    /// </summary>
    public void Frenar()
    {
        rb2d.velocity = new Vector2(0f, rb2d.velocity.y);
        animator.SetFloat("Speed X", Mathf.Abs(rb2d.velocity.x));
    }

    /// <summary>
    /// Patrol pause: sets the next direction b up front, idles as Quieto for s seconds, then
    /// resumes Deambulando.
    /// </summary>
    IEnumerator Esperar(float s, bool b)
    {
        esperando = true;

        estado = Estados.Quieto;
        Frenar();
        irHaciaDerecha = b;

        yield return new WaitForSeconds(s);

        estado = Estados.Deambulando;
        esperando = false;
    }
    #endregion

    #region REBOTES
    /// <summary>
    /// Knockback: clears all velocity, then adds an impulse away from the hit point. With
    /// velocidadRebote (4, 2), a character right of the hit gets (4, 2) and one left of it gets
    /// (-4, 2). At equal x the character is left at rest.
    /// </summary>
    public void Rebotar(Vector3 character, Vector3 hit, Vector2 velocidadRebote)
    {
        Vector2 reboteL = new Vector2(velocidadRebote.x, velocidadRebote.y);
        Vector2 reboteR = new Vector2(-velocidadRebote.x, velocidadRebote.y);
        rb2d.velocity = new Vector2(0f, 0f);
        if (character.x > hit.x)
        {
            rb2d.AddForce(reboteL, ForceMode2D.Impulse);
        }
        else if (character.x < hit.x)
        {
            rb2d.AddForce(reboteR, ForceMode2D.Impulse);
        }
    }
    #endregion

    #region HEALTHBAR

    /// <summary>
    /// Called every frame for enemies. The fill bar jumps straight to the health share while
    /// effectoDeBarra trails toward it. For example, 60 of 120 gives 50, which becomes an x scale
    /// of 0.5.
    /// </summary>
    void ActualizarBarra()
    {
        // Float arithmetic, so a small share left still shows: 1 of 120 gives 0.0083, not 0.
        // Negative health gives a negative percentage, which is then clamped to zero.
        float targetValue = vidaActual * 100f / vidaMaxima;
        if (targetValue < 0f) targetValue = 0f;
        Vector3 targetScale = new Vector3(targetValue / 100f, nivelDeBarra.transform.localScale.y, nivelDeBarra.transform.localScale.z);
        nivelDeBarra.transform.localScale = targetScale;
        // MoveTowards moves at most velocidadDelEfecto times the frame time on each frame, so the
        // trailing bar shrinks at a fixed rate.
        effectoDeBarra.transform.localScale = Vector3.MoveTowards(effectoDeBarra.transform.localScale, targetScale, velocidadDelEfecto * Time.deltaTime);
    }

    public void ActualizarVida(int daño, bool impulsar)
    {
        // Hits on an enemy that is already dead are ignored, so no sound plays and the bar does
        // not reappear.
        if (vidaActual <= 0) return;
        vidaActual -= daño;
        // Being hit from outside the aggro box still starts a chase, at the chase speed Provocar
        // sets.
        if(!veJugador) Provocar();
        // audioClips[0] is played on every hit, so the array needs at least one entry.
        SoundManager.CrearSonido(audioClips[0], transform.position, true);

        // Stopping the previous timer before starting a new one restarts the full delay on every
        // hit.
        if (ultimaBarra != null) StopCoroutine(ultimaBarra);
        if (vidaActual > 0)
        {
            ultimaBarra = StartCoroutine(MostrarBarra(delay));
        }
        else
        {
            barraDeSalud.SetActive(false);
        }

        // impulsar locks movement for 0.4 seconds, so a knockback velocity is not overwritten by
        // MoverDerecha or MoverIzquierda.
        if (impulsar)
        {
            impactado = true;
            StartCoroutine(Desimpactar());
        }
    }

    IEnumerator Desimpactar()
    {
        yield return new WaitForSeconds(0.4f);
        impactado = false;
    }

    /// <summary>
    /// Restores health, spawn pose, state and both Enemy tags, which lets the death check in Update
    /// fire again later.
    /// </summary>
    public void Revivir()
    {
        animator.Play("Idle");
        vidaActual = vidaMaxima;
        transform.position = posicionInicial;
        transform.localScale = orientacionInicial;
        estado = estadoInicial;
        gameObject.tag = "Enemy";
        cajaDeContacto.tag = "Enemy";
    }

    public IEnumerator MostrarBarra(float time)
    {
        barraDeSalud.SetActive(true);
        yield return new WaitForSeconds(time);
        barraDeSalud.SetActive(false);
    }

    #endregion

    #region METODOS DE INTERFAZ
    /// <summary>
    /// Starts a line of dialogue: clears the text and shows the bubble and the speaker name. It
    /// then either writes the whole line when velocidadDeDialogos is 0, or types it at that many
    /// seconds per character.
    /// </summary>
    public void Hablar(int indiceDelDialogo)
    {
        gm = GameObject.Find("Game Master").GetComponent<GameMaster>();
        indiceGlobal = indiceDelDialogo;
        hablando = true;
        string frase = gm.dialogos.lista[indiceDelDialogo].textoDelDialogo;
        dialogo.GetComponent<TextMeshProUGUI>().text = "";
        globoDeDialogo.SetActive(true);
        // The enum value of nombre is used as an index, so gm.nombres.lista must follow the
        // Personajes order.
        locutor.GetComponent<TextMeshProUGUI>().text = gm.nombres.lista[(int)nombre].nombre;
        if (gm.velocidadDeDialogos == 0)
        {
            dialogo.GetComponent<TextMeshProUGUI>().text = gm.dialogos.lista[indiceGlobal].textoDelDialogo;
            hablando = false;
        }
        else
        {
            ultimoDialogo = StartCoroutine(Escribir(gm.velocidadDeDialogos, frase));
        }
    }

    public void NoHablar()
    {
        globoDeDialogo.SetActive(false);
    }

    /// <summary>
    /// Typewriter: appends one character, then waits s seconds. A 20-character line at 0.05 takes
    /// about one second.
    /// </summary>
    IEnumerator Escribir(float s, string frase)
    {
        char[] letras = frase.ToCharArray();
        foreach (char letra in letras)
        {
            dialogo.GetComponent<TextMeshProUGUI>().text += letra;
            yield return new WaitForSeconds(s);
        }
        hablando = false;
    }

    /// <summary>
    /// Called from Update only while hablando is true, so a typing coroutine is running. It is
    /// stopped before the full line is written, so no more letters are appended afterwards.
    /// </summary>
    void CompletarDialogo()
    {
        gm = GameObject.Find("Game Master").GetComponent<GameMaster>();
        StopCoroutine(ultimoDialogo);
        dialogo.GetComponent<TextMeshProUGUI>().text = gm.dialogos.lista[indiceGlobal].textoDelDialogo;
        hablando = false;
    }
    #endregion

    #region DIBUJA LOS DETECTORES EN EL INSPECTOR
    /// <summary>
    /// Drawn when the object is selected. It shows the patrol endpoints, computed from the current
    /// position so they match Start only before the character moves. It also draws the foot box,
    /// the detector rays and, for enemies, the four areas in red, magenta, yellow and green.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        if (estado == Estados.Deambulando)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(new Vector3(transform.position.x + distanciaDerecha, transform.position.y, 0f), 0.25f);
            Gizmos.DrawWireSphere(new Vector3(transform.position.x - distanciaIzquierda, transform.position.y, 0f), 0.25f);
        }

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(pies.position, radioDePies);

        if(hostil)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawRay(detectorSuelo.position, finDetectorSuelo);
            Gizmos.DrawRay(detectorSaltoB.position, finSaltoB * transform.localScale.x);
            Gizmos.DrawRay(detectorSaltoM.position, finSaltoM * transform.localScale.x);
            Gizmos.DrawRay(detectorSueloA.position, finSaltoA * transform.localScale.x);

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position, areaDeDeteccion);
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube(transform.position, areaDeNoDecteccion);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(transform.position, areaDeAggro);
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position, areaDePersecucion);
        }
        else
        {
            if(npc)
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawRay(detectorSuelo.position, finDetectorSuelo);
                Gizmos.DrawRay(detectorSaltoB.position, finSaltoB * transform.localScale.x);
                Gizmos.DrawRay(detectorSaltoM.position, finSaltoM * transform.localScale.x);
                Gizmos.DrawRay(detectorSueloA.position, finSaltoA * transform.localScale.x);
            }
        }
    }
    #endregion
}
