/*
 * Drives the playable character with a per-frame state machine keyed on nuevoEstado. Update first
 * turns buttons into flags and queues attack, heavy-attack and shot requests into a string queue.
 * It then runs the case for the current state, which moves the body through Control, plays
 * animator states and picks the next state. Every queued entry schedules a QuitAction, so an
 * unanswered request expires after a short delay. Attacks alternate between a state that waits for
 * the swing to reach its tail animation and a "t" state that reads the queue to chain, shoot,
 * block or leave. NPC instances run only the base Characters logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class Player : Characters
{
    [Header("Estados del jugador")]
    [ConditionalHide("npc", true, true)]
    public PlayerState nuevoEstado;

    [HideInInspector] public bool shieldReady = true; // <------- Controlar escudo de Atenea
    /// <summary>
    /// Gates blocking: while false, holding Fire 2 never sets usaEscudo, so no state can enter a
    /// shield state.
    /// </summary>
    [HideInInspector] public bool puedeCubrir = true;

    [Header("Acciones")]
    [HideInInspector] public bool agachado;
    /// <summary>
    /// Set on the frame E is pressed or while gm.up is true; it is only written here and is public
    /// for other components to read.
    /// </summary>
    [HideInInspector] public bool interactua;
    bool usaEscudo;
    bool ataqueLigero;
    bool ataquePesado;
    /// <summary>
    /// Set by the grounded, airborne and crouching states when Fire 3 is pressed with arrows left
    /// and the bow reloaded. The input step of the next Update turns it into a queued "shot" and
    /// clears it.
    /// </summary>
    bool usaArco;
    /// <summary>
    /// Cleared the moment a shot is queued; RecargarArco sets it back only after the shot animation
    /// ends plus ataques.cadenciaDisparo seconds.
    /// </summary>
    bool puedeDisparar = true;
    /// <summary>
    /// True while the left stick is pushed left or right; used only inside combos to record the
    /// wish to move.
    /// </summary>
    bool movimiento;
    /// <summary>
    /// Latches a wish to move during a combo pause. MeleeAttacks clears it at the first hit, and
    /// once set it lets t1 and t2 break into running.
    /// </summary>
    bool nuevoMovimiento;
    /// <summary>
    /// While true, a light press is queued as "break" instead of "attack", which opens with the
    /// third combo hit (Attack3) directly.
    /// </summary>
    [HideInInspector] public bool rematar;

    [Header("Luz Propia")]
    [SerializeField] GameObject luzPropia;
    
    /// <summary>
    /// While false, Update returns right after the base update, so no input is read and the state
    /// never changes.
    /// </summary>
    [HideInInspector] public bool vivo = true;
    
    [Header("Componentes y otros")]
    AnimatorStateInfo animatorState;
    /// <summary>
    /// How long a light or heavy attack request stays queued before QuitAction drops an entry.
    /// Quieto sets it to 0.75 s and Agachado to 0.2 s. It is 0 until one of them has run.
    /// </summary>
    float tiempoInputBuffer;
    /// <summary>
    /// Set when an air attack lands mid-swing. While true, the first and second ground hits hand
    /// over to t3 instead of t1 or t2. MeleeAttacks clears it when the tail animation is reached.
    /// </summary>
    bool vieneDeCaer;

    /// <summary>
    /// FIFO of pending actions: attack, break, heavyAttack, shot, move, shield, cover, noCover. A
    /// state only Peeks the head and dequeues it if it handles that kind. An unhandled head blocks
    /// the entries behind it until a QuitAction removes it.
    /// </summary>
    Queue<string> inputBuffer;
    Queue<string> moveBuffer;

    Ataques ataques;
    Control control;
    Estadisticas estadisticas;
    GodsFavors gods;

    void Awake()
    {
        // The tag is set in Awake, before any Start runs, so other components can find the object
        // by tag during their own Start.
        gameObject.tag = "Player";
    }

    void Start()
    {
        base.Start();
        vivo = true;

        // NPCs never get these components or queues, which is why Update also returns early for
        // them.
        if (npc) return;
        ataques    = GetComponent<Ataques>();
        control    = GetComponent<Control>();
        estadisticas = GetComponent<Estadisticas>();
        gods       = GetComponent<GodsFavors>();
        inputBuffer = new Queue<string>();
        moveBuffer = new Queue<string>();
    }

    /// <summary>
    /// Re-arms the bow; started when a shot animation finishes, not when the shot is pressed.
    /// </summary>
    IEnumerator RecargarArco()
    {
        yield return new WaitForSeconds(ataques.cadenciaDisparo);
        puedeDisparar = true;
    }

    void Update()
    {
        // The base update runs for every character; everything after it is player-only.
        base.Update();
        if (npc) return;

        if (!vivo) return;
        // During a cinematic, input is ignored, Idle is forced once and horizontal speed is
        // zeroed, while the vertical speed is kept so gravity still acts.
        if (enCinematica)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                animator.Play("Idle");
            
            rb2d.velocity = new Vector2(0, rb2d.velocity.y);
            return;
        }

        ataqueLigero = Input.GetButtonDown("Fire 1");

        // A heavy attack needs RT or R, stamina strictly above aguanteMinimo and at least one
        // Hefesto favor. Example: aguanteActual 3 with aguanteMinimo 3 refuses it.
        ataquePesado = (Axis.RT.Press() || Input.GetKeyDown(KeyCode.R))
            && estadisticas.aguanteActual > estadisticas.aguanteMinimo && gods.favorHefesto > 0;

        // Shield is held, not toggled: usaEscudo is true on every frame Fire 2 is down and
        // blocking is allowed.
        usaEscudo = Input.GetButton("Fire 2") && puedeCubrir;
        agachado  = Input.GetAxisRaw("Vertical") <= -0.9f;
        movimiento = Axis.LeftStick.Left() || Axis.LeftStick.Right();
        interactua = Input.GetKeyDown(KeyCode.E) || gm.up;

        // -------------- Inputs
        if (ataqueLigero)
        {
            // Each press queues exactly one entry and schedules exactly one QuitAction, so an
            // entry no state consumes disappears after tiempoInputBuffer. The ligero flag is true
            // for light presses and false for heavy ones.
            ataques.ligero = true;
            if (rematar)
                inputBuffer.Enqueue("break");
            else
                inputBuffer.Enqueue("attack");

            Invoke("QuitAction", tiempoInputBuffer);
        }

        // A shot flagged on the previous frame is queued unless the player is taking damage. Its
        // entry expires after 0.2 s, while puedeDisparar stays false until RecargarArco runs.
        if (usaArco && nuevoEstado != PlayerState.InDamage)
        {
            puedeDisparar = false;
            usaArco = false;
            inputBuffer.Enqueue("shot");
            Invoke("QuitAction", 0.2f);
        }

        if (ataquePesado)
        {
            ataques.ligero = false;
            inputBuffer.Enqueue("heavyAttack");
            Invoke("QuitAction", tiempoInputBuffer);
        }

        // These parameters are updated every frame before the switch, so the animator sees this
        // frame's vertical speed and ground contact whatever the state.
        animator.SetFloat("Speed Y", rb2d.velocity.y);
        animator.SetBool("Grounded", detectaSuelo);

        // Within a case, checks run in order and later assignments to nuevoEstado and
        // animator.Play overwrite earlier ones. Where several conditions hold in one frame, the
        // last one written wins.
        switch (nuevoEstado)
        {
            #region PIES COMUNES
            // Idle widens the queue window to 0.75 s. StopAndRun handles jumping, crouching,
            // shield and queued actions. Any horizontal speed left after that switches to Run.
            case PlayerState.Quieto:
                tiempoInputBuffer = 0.75f;
                StopAndRun();
                if (Mathf.Abs(rb2d.velocity.x) > 0f)
                {
                    animator.Play("Run");
                    nuevoEstado = PlayerState.Corriendo;
                }
                break;

            // Only an exact horizontal speed of 0 returns to Idle.
            case PlayerState.Corriendo:
                StopAndRun();
                if (rb2d.velocity.x == 0)
                {
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }
                break;

            // While rising, the player can steer and shoot. Once vertical speed turns negative,
            // the state becomes Caida, but shield or a queued attack checked below overrides that
            // in the same frame.
            case PlayerState.Salto:
                usaArco = Input.GetButtonDown("Fire 3") && ataques.carcajActual > 0 && puedeDisparar;
                control.Movimiento(true, true);
                control.SaltoInicial();

                if (rb2d.velocity.y < 0)
                {
                    animator.Play("Falling");
                    nuevoEstado = PlayerState.Caida;
                }

                if (usaEscudo)
                {
                    SoundManager.CrearSonido(audioClips[1], transform.position);
                    animator.Play("Shield");
                    nuevoEstado = PlayerState.Escudo;
                }

                // Only attack, break and shot are served in the air. Both melee kinds give the
                // same air swing, and a heavyAttack at the head stays there until it expires.
                if (inputBuffer.Count > 0)
                {
                    if (inputBuffer.Peek() == "attack" || inputBuffer.Peek() == "break")
                    {
                        inputBuffer.Dequeue();
                        animator.Play("Ataque Aire 3");
                        nuevoEstado = PlayerState.Ataque_aire;
                    }

                    else if (inputBuffer.Peek() == "shot")
                    {
                        inputBuffer.Dequeue();
                        animator.Play("AirShot");
                        nuevoEstado = PlayerState.Disparo_aire;
                    }
                }
                break;

            // Landing is detected through control.puedeSaltar rather than the ground sensor. The
            // horizontal speed at that moment picks Run or Idle.
            case PlayerState.Caida:
                usaArco = Input.GetButtonDown("Fire 3") && ataques.carcajActual > 0 && puedeDisparar;
                control.Movimiento(true, true);

                if (control.puedeSaltar)
                {
                    if (Mathf.Abs(rb2d.velocity.x) > 0)
                    {
                        animator.Play("Run");
                        nuevoEstado = PlayerState.Corriendo;
                    }

                    else
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                }

                if (usaEscudo)
                {
                    SoundManager.CrearSonido(audioClips[1], transform.position);
                    animator.Play("Shield");
                    nuevoEstado = PlayerState.Escudo;
                }

                if (inputBuffer.Count > 0)
                {
                    if (inputBuffer.Peek() == "attack" || inputBuffer.Peek() == "break")
                    {
                        inputBuffer.Dequeue();
                        animator.Play("Ataque Aire 3");
                        nuevoEstado = PlayerState.Ataque_aire;
                    }

                    else if (inputBuffer.Peek() == "shot")
                    {
                        inputBuffer.Dequeue();
                        animator.Play("AirShot");
                        nuevoEstado = PlayerState.Disparo_aire;
                    }
                }
                break;
            #endregion

            #region PIES BAJOS
            // Crouching narrows the queue window to 0.2 s and pins horizontal speed. Because later
            // checks overwrite earlier ones, releasing down while firing ends in Disparo_agachado
            // rather than Quieto.
            case PlayerState.Agachado:
                usaArco = Input.GetButtonDown("Fire 3") && ataques.carcajActual > 0 && puedeDisparar;
                tiempoInputBuffer = 0.2f;
                control.Movimiento(false, true);
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                if (!agachado)
                {
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }

                if (usaEscudo)
                {
                    SoundManager.CrearSonido(audioClips[1], transform.position);
                    nuevoEstado = PlayerState.Escudo_agachado;
                    animator.Play("ShieldCover");
                }

                if (ataqueLigero)
                {
                    animator.Play("Ataque Agachado 1");
                    nuevoEstado = PlayerState.Ataque_agachado;
                }

                if (usaArco)
                {
                    animator.Play("CoverShot");
                    nuevoEstado = PlayerState.Disparo_agachado;
                }
                break;


            // Standing up keeps the shield, and releasing the shield keeps the crouch. If both
            // happen in one frame, Agachado wins because it is assigned last.
            case PlayerState.Escudo_agachado:
                control.Movimiento(false, true);
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                if (!agachado)
                {
                    animator.Play("Shield");
                    nuevoEstado = PlayerState.Escudo;
                }

                if (!usaEscudo)
                {
                    animator.Play("Cover");
                    nuevoEstado = PlayerState.Agachado;
                }
                break;
            #endregion

            #region DEFENSIVAS  
            // On the ground the shield freezes horizontal motion. In the air it calls
            // Movimiento(true, false) instead of stopping the body.
            case PlayerState.Escudo:
                if (detectaSuelo)
                {
                    control.Movimiento(false, true);
                    rb2d.velocity = new Vector2(0, rb2d.velocity.y);
                }

                else
                { control.Movimiento(true, false); }

                // Crouching under the shield requires control.puedeSaltar, so it only happens once
                // landed.
                if (agachado && control.puedeSaltar)
                {
                    animator.Play("ShieldCover");
                    nuevoEstado = PlayerState.Escudo_agachado;
                }

                // Releasing the shield returns to Idle on the ground or to Falling in the air.
                if (!usaEscudo)
                {
                    if (detectaSuelo)
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                    
                    else
                    {
                        animator.Play("Falling");
                        nuevoEstado = PlayerState.Caida;
                    }
                }
                break;
            #endregion

            #region ATAQUE CUERPO A CUERPO
            // Each hit waits in MeleeAttacks until the animator reaches its tail clip (T1, T2, T3)
            // and then moves to the matching t state. With vieneDeCaer set, the first and second
            // hits go to t3 instead, so the next press restarts at Attack1 rather than continuing.
            case PlayerState.PrimerAtaque:
                if (vieneDeCaer) MeleeAttacks("T1", PlayerState.t3);
                else MeleeAttacks("T1", PlayerState.t1);
                break;

            case PlayerState.SegundoAtaque:
                if (vieneDeCaer) MeleeAttacks("T2", PlayerState.t3);
                else MeleeAttacks("T2", PlayerState.t2);
                break;

            case PlayerState.TercerAtaque:
                MeleeAttacks("T3", PlayerState.t3);
                break;

            // In a t state, a queued "attack" plays the next swing: t1 plays Attack2, t2 plays
            // Attack3, and t3 wraps around to Attack1.
            case PlayerState.t1:
                TransitionsMelee("Attack2", PlayerState.SegundoAtaque);
                break;

            case PlayerState.t2:
                TransitionsMelee("Attack3", PlayerState.TercerAtaque);
                break;

            case PlayerState.t3:
                TransitionsMelee("Attack1", PlayerState.PrimerAtaque);
                break;
            #endregion

            #region ATAQUE AEREO
            // A landing before 95% of the air swing continues into the ground Attack3 at the same
            // elapsed time. Otherwise the T3 Aire tail leads to t_aire.
            case PlayerState.Ataque_aire:
                AirAttacks("Attack3", PlayerState.TercerAtaque, "T3 Aire", PlayerState.t_aire);
                break;

            case PlayerState.t_aire:
                TransitionsAir("Ataque Aire 3", PlayerState.Ataque_aire);
                break;
            #endregion

            #region ATAQUE BAJO
            // The crouching combo has one hit that loops: the T1 Agachado tail leads to
            // t_agachado, and a queued attack plays Ataque Agachado 1 again.
            case PlayerState.Ataque_agachado:
                CoverAttacks("T1 Agachado", PlayerState.t_agachado);
                break;

            case PlayerState.t_agachado:
                TransitionsCover("Ataque Agachado 1", PlayerState.Ataque_agachado);
                break;
            #endregion

            #region ATAQUES PESADOS
            // Horizontal speed stays at zero until normalizedTime reaches 1, meaning one full play
            // of the current clip, then Idle.
            case PlayerState.AtaqueHacha:
                GetAnim();
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);
                
                if (animatorState.normalizedTime >= 1)
                {
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }
                break;
            #endregion

            #region DISPAROS
            // Reloading is timed from the end of the shot animation, so the real gap between shots
            // is the clip length plus cadenciaDisparo.
            case PlayerState.Disparo:
                GetAnim();
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);
                
                if (animatorState.normalizedTime >= 1)
                {
                    StartCoroutine(RecargarArco());
                    animator.Play("Idle");
                    nuevoEstado = PlayerState.Quieto;
                }
                break;

            // Steering continues through an air shot.
            case PlayerState.Disparo_aire:
                GetAnim();
                control.Movimiento(true, false);

                // Landing before 95% of the clip hands off to GroundShot at the same elapsed
                // seconds, keeping the arrow timing.
                if (control.puedeSaltar && animatorState.normalizedTime < 0.95f)
                {
                    OverlapAnimation("GroundShot");
                    nuevoEstado = PlayerState.Disparo;
                }

                // At the end of the clip, ground contact gives Idle; otherwise vertical speed
                // picks Jump or Falling. With exactly 0 vertical speed in the air, neither branch
                // changes the state.
                if (animatorState.normalizedTime >= 1)
                {
                    StartCoroutine(RecargarArco());

                    if (control.puedeSaltar)
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }

                    else
                    {
                        if (rb2d.velocity.y > 0)
                        {
                            animator.Play("Jump");
                            nuevoEstado = PlayerState.Salto;
                        }

                        if (rb2d.velocity.y < 0)
                        {
                            animator.Play("Falling");
                            nuevoEstado = PlayerState.Caida;
                        }
                    }
                }
                break;

            // After a crouching shot, the crouch input at that moment decides between returning to
            // Cover or standing to Idle.
            case PlayerState.Disparo_agachado:
                GetAnim();
                if (animatorState.normalizedTime >= 1)
                {
                    StartCoroutine(RecargarArco());

                    if (agachado)
                    {
                        animator.Play("Cover");
                        nuevoEstado = PlayerState.Agachado;
                    }

                    else
                    {
                        animator.Play("Idle");
                        nuevoEstado = PlayerState.Quieto;
                    }
                }
                break;
            #endregion

            // No case code leaves Leyendo. Only an outside write to nuevoEstado or a call to
            // DejarDeRezar does.
            case PlayerState.Leyendo: break;
            // Praying pins horizontal speed; DejarDeRezar is the only exit within this class.
            case PlayerState.Rezando:
                rb2d.velocity = new Vector2(0, rb2d.velocity.y);
            break;

            #region PUSH 
            // Skills sets this state. On the ground the body stops sideways; in the air steering
            // continues until Skills restores Quieto.
            case PlayerState.Skill:
                if (detectaSuelo)
                    rb2d.velocity = new Vector2(0, rb2d.velocity.y);

                else
                    control.Movimiento(true, false);

                break;
                #endregion
        }
    }

    /// <summary>
    /// Switches to another state at the same elapsed time, so a swing or shot that lands mid-air
    /// keeps its timing.
    /// </summary>
    void OverlapAnimation(string newStateName)
    {
        float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

        float stateLength = animator.GetCurrentAnimatorStateInfo(0).length;

        // Example: normalizedTime 0.4 of a 0.5 s clip gives 0.2 s, so the new state starts 0.2 s
        // in.
        float offsetTime = normalizedTime * stateLength;

        animator.PlayInFixedTime(newStateName, 0, offsetTime);
    }

    /// <summary>
    /// Helpers call this first so all their IsName and normalizedTime checks use one snapshot.
    /// </summary>
    void GetAnim()
    { animatorState = animator.GetCurrentAnimatorStateInfo(0); }

    /// <summary>
    /// Handles leaving the ground from grounded states. The animation follows vertical speed when
    /// the ground sensor is off; the state switches to Salto (with the jump sound) or Caida once
    /// control.puedeSaltar is false.
    /// </summary>
    void CheckNoGround()
    {
        if (!detectaSuelo)
        {

            if (rb2d.velocity.y > 0)
            {
                animator.Play("Jump");
                control.Movimiento(true, true);
            }

            else if (rb2d.velocity.y < 0)
            {
                animator.Play("Falling");
                control.Movimiento(true, true);
            }
        }

        // The two conditions are checked separately, so the animation and the state can change on
        // different frames. Zero vertical speed changes nothing.
        if (!control.puedeSaltar)
        {
            
            if (rb2d.velocity.y > 0)
            {
                SoundManager.CrearSonido(audioClips[0], transform.position);
                nuevoEstado = PlayerState.Salto;
            }

            else if (rb2d.velocity.y < 0)
                nuevoEstado = PlayerState.Caida;
        }
    }

    /// <summary>
    /// Used after air attacks: on ground contact, horizontal speed picks Run or Idle, and nothing
    /// happens in the air.
    /// </summary>
    void CheckGround()
    {
        if (detectaSuelo)
        {
            if (Mathf.Abs(rb2d.velocity.x) > 0f)
            {
                animator.Play("Run");
                nuevoEstado = PlayerState.Corriendo;
            }

            else
            {
                animator.Play("Idle");
                nuevoEstado = PlayerState.Quieto;
            }
        }
    }

    /// <summary>
    /// Shared body of Quieto and Corriendo. It flags a bow shot, applies steering and jumping,
    /// handles leaving the ground, then checks crouch, shield and the queue in that order. As later
    /// writes win, a queued action beats shield, which beats crouch.
    /// </summary>
    void StopAndRun()
    {
        usaArco = Input.GetButtonDown("Fire 3") && ataques.carcajActual > 0 && puedeDisparar;
        control.Movimiento(true, true);
        control.SaltoInicial();
        CheckNoGround();

        // All grounded actions need the ground sensor, so none of them start on the frame the body
        // leaves the ground.
        if (detectaSuelo)
        {
            if (agachado)
            {
                animator.Play("Cover");
                nuevoEstado = PlayerState.Agachado;
            }

            if (usaEscudo)
            {
                SoundManager.CrearSonido(audioClips[1], transform.position);
                animator.Play("Shield");
                nuevoEstado = PlayerState.Escudo;
            }

            if (inputBuffer.Count > 0)
            {
                // "break" skips straight to Attack3 and TercerAtaque, while "attack" starts the
                // combo at Attack1.
                if(inputBuffer.Peek() == "attack")
                {
                    inputBuffer.Dequeue();
                    animator.Play("Attack1");
                    nuevoEstado = PlayerState.PrimerAtaque;
                }

                else if (inputBuffer.Peek() == "heavyAttack")
                {
                    inputBuffer.Dequeue();
                    animator.Play("Hacha1");
                    nuevoEstado = PlayerState.AtaqueHacha;
                }

                else if (inputBuffer.Peek() == "break")
                {
                    inputBuffer.Dequeue();
                    animator.Play("Attack3");
                    nuevoEstado = PlayerState.TercerAtaque;
                }

                else if (inputBuffer.Peek() == "shot")
                {
                    animator.Play("GroundShot");
                    nuevoEstado = PlayerState.Disparo;
                }
            }
        }
    }

    /// <summary>
    /// Runs while a combo hit plays. The body is held still, and move, shield and crouch are only
    /// queued for the following t state to act on. Each held frame adds one entry and one 0.1 s
    /// QuitAction.
    /// </summary>
    void MeleeAttacks(string nextAnimation, PlayerState nextState)
    {
        rb2d.velocity = new Vector2(0, rb2d.velocity.y);

        if (nuevoEstado == PlayerState.PrimerAtaque || nuevoEstado == PlayerState.AtaqueHacha)
            nuevoMovimiento = false;

        // An entry is added on every frame the stick is held.
        if (movimiento)
        {
            inputBuffer.Enqueue("move");
            Invoke("QuitAction", 0.1f);
        }

        if (usaEscudo)
        {
            inputBuffer.Enqueue("shield");
            Invoke("QuitAction", 0.1f);
        }

        if (agachado)
        {
            inputBuffer.Enqueue("cover");
            Invoke("QuitAction", 0.1f);
        }

        // The handover happens only once the animator is actually in the tail clip, so swing
        // length is set by the animation, not by code.
        GetAnim();
        if (animatorState.IsName(nextAnimation))
        {
            vieneDeCaer = false;
            nuevoEstado = nextState;
        }
    }

    /// <summary>
    /// Runs in t1, t2 and t3 while the tail clip plays. It decides whether to run off, block,
    /// crouch, chain the next hit, shoot, jump or fall, and the last matching write wins.
    /// </summary>
    void TransitionsMelee(string nextAnimation, PlayerState nextState)
    {
        GetAnim();

        // The end of the combo allows running at once.
        if (nuevoEstado == PlayerState.t3)
        {
            control.Movimiento(true, true);

            if (Mathf.Abs(rb2d.velocity.x) > 0)
            {
                animator.Play("Run");
                nuevoEstado = PlayerState.Corriendo;
            }
        }

        else
        {
            // After the first or second hit, running needs nuevoMovimiento. It is set below from a
            // queued "move" or the stick, so it only takes effect on the next frame.
            if (nuevoMovimiento)
            {
                control.Movimiento(true, true);
                if (Mathf.Abs(rb2d.velocity.x) > 0)
                {
                    animator.Play("Run");
                    nuevoEstado = PlayerState.Corriendo;
                }
            }

            // Among queued actions, shot and shield take effect here, as does crouching ("cover").
            if (inputBuffer.Count > 0 && inputBuffer.Peek() == "move")
            {
                inputBuffer.Dequeue();
                nuevoMovimiento = true;
            }

            if (movimiento)
                nuevoMovimiento = true;
        }

        if (usaEscudo)
        {
            SoundManager.CrearSonido(audioClips[1], transform.position);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        if (agachado)
        {
            animator.Play("Cover");
            nuevoEstado = PlayerState.Agachado;
        }

        if (inputBuffer.Count > 0)
        {
            if (inputBuffer.Peek() == "attack")
            {
                inputBuffer.Dequeue();
                animator.Play(nextAnimation);
                nuevoEstado = nextState;
            }

            else if (inputBuffer.Peek() == "heavyAttack")
            {
                inputBuffer.Dequeue();
                animator.Play("Hacha1");
                nuevoEstado = PlayerState.AtaqueHacha;
            }

            else if (inputBuffer.Peek() == "shot")
            {
                inputBuffer.Dequeue();
                animator.Play("GroundShot");
                nuevoEstado = PlayerState.Disparo;
            }

            else if (inputBuffer.Peek() == "shield")
            {
                inputBuffer.Dequeue();
                SoundManager.CrearSonido(audioClips[1], transform.position);
                animator.Play("Shield");
                nuevoEstado = PlayerState.Escudo;
            }

            else if (inputBuffer.Peek() == "cover")
            {
                inputBuffer.Dequeue();
                animator.Play("Cover");
                nuevoEstado = PlayerState.Agachado;
            }
        }

        // SaltoInicial is called only while grounded. CheckNoGround then turns any rise or fall
        // into Salto or Caida, overriding the choices above.
        if (detectaSuelo)
            control.SaltoInicial();

        CheckNoGround();

        // If the snapshot taken at the start already shows Idle, the animator ended the combo by
        // itself and Quieto overrides everything above.
        if (animatorState.IsName("Idle"))
            nuevoEstado = PlayerState.Quieto;
    }

    /// <summary>
    /// Runs during an air swing. Steering continues, a held shield is only queued, and the tail
    /// clip hands over to nextState.
    /// </summary>
    void AirAttacks(string overlapAnimation, PlayerState overlapState, string nextAnimation, PlayerState nextState)
    {
        GetAnim();
        control.Movimiento(true, false);

        // Landing before 95% marks vieneDeCaer and carries the swing into the ground combo via
        // OverlapAnimation.
        if (control.puedeSaltar && animatorState.normalizedTime < 0.95f)
        {
            vieneDeCaer = true;
            OverlapAnimation(overlapAnimation);
            nuevoEstado = overlapState;
        }

        // One shield entry per held frame, each removed after 0.1 s, for t_aire to consume.
        if (usaEscudo)
        {
            inputBuffer.Enqueue("shield");
            Invoke("QuitAction", 0.1f);
        }

        if (animatorState.IsName(nextAnimation))
            nuevoEstado = nextState;
    }

    /// <summary>
    /// Runs during the air tail.
    /// </summary>
    void TransitionsAir(string nextAnimation, PlayerState nextState)
    {
        GetAnim();
        control.Movimiento(true, false);
        // CheckGround runs first, so a landing's Run or Idle is overwritten by a held shield or a
        // queued action in the same frame.
        CheckGround();

        if (usaEscudo)
        {
            SoundManager.CrearSonido(audioClips[1], transform.position);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        if (inputBuffer.Count > 0)
        {
            if (inputBuffer.Peek() == "attack")
            {
                inputBuffer.Dequeue();
                animator.Play(nextAnimation);
                nuevoEstado = nextState;
            }

            else if (inputBuffer.Peek() == "shield")
            {
                inputBuffer.Dequeue();
                SoundManager.CrearSonido(audioClips[1], transform.position);
                animator.Play("Shield");
                nuevoEstado = PlayerState.Escudo;
            }

            else if (inputBuffer.Peek() == "shot")
            {
                inputBuffer.Dequeue();
                animator.Play("AirShot");
                nuevoEstado = PlayerState.Disparo_aire;
            }
        }

        // These checks come last and win. When the animator has moved to Idle, Jump or Falling by
        // itself, the state follows it.
        if (animatorState.IsName("Idle"))
        {
            animator.Play("Idle");
            nuevoEstado = PlayerState.Quieto;
        }

        if (animatorState.IsName("Jump"))
        {
            animator.Play("Jump");
            nuevoEstado = PlayerState.Salto;
        }

        if (animatorState.IsName("Falling"))
        {
            animator.Play("Falling");
            nuevoEstado = PlayerState.Caida;
        }
    }

    /// <summary>
    /// Like MeleeAttacks for the crouching hit: standing up and shield are only queued for 0.1 s,
    /// and the T1 Agachado tail hands over to nextState.
    /// </summary>
    void CoverAttacks(string nextAnimation, PlayerState nextState)
    {
        GetAnim();

        // Standing up during the swing is queued as "noCover", one entry per frame down is
        // released.
        if (!agachado)
        {
            inputBuffer.Enqueue("noCover");
            Invoke("QuitAction", 0.1f);
        }

        if (usaEscudo)
        {
            inputBuffer.Enqueue("shield");
            Invoke("QuitAction", 0.1f);
        }

        if (animatorState.IsName(nextAnimation)) nuevoEstado = nextState;
    }

    /// <summary>
    /// Runs in the crouching tail.
    /// </summary>
    void TransitionsCover(string nextAnimation, PlayerState nextState)
    {
        GetAnim();

        if (!agachado)
        {
            inputBuffer.Enqueue("noCover");
            Invoke("QuitAction", 0.1f);
        }

        if (usaEscudo)
        {
            SoundManager.CrearSonido(audioClips[1], transform.position);
            animator.Play("Shield");
            nuevoEstado = PlayerState.Escudo;
        }

        // A queued shield gives the crouched shield, while a shield held right now, checked above,
        // gives the standing one. A queued "noCover" stands up to Idle.
        if (inputBuffer.Count > 0)
        {
            if (inputBuffer.Peek() == "attack")
            {
                inputBuffer.Dequeue();
                animator.Play(nextAnimation);
                nuevoEstado = nextState;
            }

            else if (inputBuffer.Peek() == "shot")
            {
                inputBuffer.Dequeue();
                animator.Play("CoverShot");
                nuevoEstado = PlayerState.Disparo_agachado;
            }

            else if (inputBuffer.Peek() == "noCover")
            {
                inputBuffer.Dequeue();
                animator.Play("Idle");
                nuevoEstado = PlayerState.Quieto;
            }

            else if (inputBuffer.Peek() == "shield")
            {
                inputBuffer.Dequeue();
                SoundManager.CrearSonido(audioClips[1], transform.position);
                animator.Play("ShieldCover");
                nuevoEstado = PlayerState.Escudo_agachado;
            }
        }

        // Last and winning: when the animator has returned to Cover on its own, the state goes
        // back to Agachado.
        if (animatorState.IsName("Cover"))
        {
            animator.Play("Cover");
            nuevoEstado = PlayerState.Agachado;
        }
    }

    /// <summary>
    /// Invoked by name once per queued entry. It removes the head, which is the oldest entry and
    /// not necessarily the one that scheduled the call. On an empty queue it does nothing.
    /// </summary>
    protected void QuitAction()
    {
        if (inputBuffer.Count > 0) inputBuffer.Dequeue();
    }

    // ************* SKILLS ************* //
    public void Rezar(float x)
    {
        // Faces the point x; scale x of 1 faces right and -1 faces left, matching Skills.CrearOla.
        // When x equals the player's x, the facing is left as is.
        if (transform.position.x > x)
            transform.localScale = new Vector3(-1f, 1f, 1f);

        if (transform.position.x < x)
            transform.localScale = new Vector3(1f, 1f, 1f);

        animator.Play("T Rezar");
        nuevoEstado = PlayerState.Rezando;
    }

    /// <summary>
    /// Ends praying or reading by returning to Idle and Quieto.
    /// </summary>
    public void DejarDeRezar()
    {
        animator.Play("Idle");
        nuevoEstado = PlayerState.Quieto;
    }

    // ESTADOS DEL JUGADOR
    public enum PlayerState
    {
        Quieto,
        Corriendo,
        Salto,
        Caida,
        Escudo,
        Agachado,
        Escudo_agachado,
        PrimerAtaque,
        /// <summary>
        /// Each t state is the window after a hit in which queued input can chain, block or leave.
        /// </summary>
        t1,
        SegundoAtaque,
        t2,
        TercerAtaque,
        t3,
        AtaqueHacha,
        Ataque_aire,
        t_aire,
        Ataque_agachado,
        t_agachado,
        Disparo,
        Disparo_aire,
        Disparo_agachado,
        Leyendo,
        Rezando,
        Skill,
        /// <summary>
        /// In this class InDamage is only read, to stop a shot from being queued; nothing here sets
        /// it.
        /// </summary>
        InDamage
    }
}
