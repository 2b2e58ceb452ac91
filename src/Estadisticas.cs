/*
 * Holds the player's health, magic and stamina and applies damage, healing and death. Stamina
 * refills through a coroutine that Update or RestarAguante starts. Holding "Fire 2" counts as
 * blocking, which pauses regeneration and can turn a hit into stamina loss. TakeDamage also sets
 * Player's state, the Animator and Control's knockback. When health reaches zero, the game-over
 * transition plays and scene index 1 is loaded 3.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Estadisticas : MonoBehaviour
{
    [Header("Estadisticas del jugador")]
    public int saludActual;
    public int saludMax;
    public int magiaActual;
    public int magiaMax;

    public float aguanteActual;
    public float aguanteMax;
    public float aguanteMinimo;
    private float velocidadReal;

    [Header("Regeneracion de aguante")]
    [SerializeField]
    private float indiceRegeneracion;
    [SerializeField]
    private float delayRegeneracion;

    [Header("Efectos de sonido")]
    [SerializeField]
    private Sonido[] sonidos;

    private bool cubriendo;
    private bool regenerando;
    /// <summary>
    /// Set when blocking stopped regeneration; the next regeneration then starts without any delay.
    /// </summary>
    private bool interrumpido;
    [HideInInspector]
    public bool inmune;
    /// <summary>
    /// Handle of the running regeneration, so that RestarAguante and the coroutine itself can stop
    /// it.
    /// </summary>
    private Coroutine ultimaRegeneracion;

    [Header("Sistemas de Particulas")]
    [SerializeField]
    private ParticleSystem efectoCuracion;
    [SerializeField]
    private ParticleSystem efectoEnergia;

    private Vector3 start_position;
    private Animator animator;
    private Player player;
    private Control control;
    private Animator transicion;

    private void Awake()
    {
        efectoCuracion.Stop();
        efectoEnergia.Stop();
    }

    private void Start()
    {
        start_position = transform.position;
        animator = GetComponent<Animator>();
        player = GetComponent<Player>();
        control = GetComponent<Control>();
        velocidadReal = player.velocidad;
        // Needs a scene object named Transicion that carries an Animator.
        transicion = GameObject.Find("Transicion").GetComponent<Animator>();
    }

    private void Update()
    {
        cubriendo = Input.GetButton("Fire 2");

        // Regeneration starts only when the player is not blocking, none is already running and
        // stamina is below max.
        if (!cubriendo && !regenerando && aguanteActual < aguanteMax) {

            if (interrumpido)
            {
                ultimaRegeneracion = StartCoroutine(RegenerarAguante(0));
            }
            else
            {
                ultimaRegeneracion = StartCoroutine(RegenerarAguante(delayRegeneracion));

            }
        }

        // An exact comparison works here because regeneration clamps stamina to aguanteMax.
        if(aguanteActual == aguanteMax)
        {
            interrumpido = false;
        }

        CheckIsDead();
    }

    IEnumerator GameOver()
    {
        yield return new WaitForSeconds(0.245f);
        transicion.Play("Transicion GameOver");
    }

    /// <summary>
    /// Adds indiceRegeneracion every 0.025 s, so an index of 1 restores about 40 stamina per
    /// second. The total is kept between 0 and aguanteMax.
    /// </summary>
    IEnumerator RegenerarAguante(float s)
    {
        regenerando = true;

        yield return new WaitForSeconds(s);

        do
        {
            aguanteActual = Mathf.Clamp(aguanteActual + indiceRegeneracion, 0, aguanteMax);

            yield return new WaitForSeconds(0.025f);

            // Blocking after a tick ends this coroutine through its stored handle and marks the
            // next regeneration to skip the delay.
            if (cubriendo)
            {
                interrumpido = true;
                regenerando = false;
                StopCoroutine(ultimaRegeneracion);
            }
        } while (aguanteActual < aguanteMax);

        regenerando = false;
    }

    public void TakeDamage(float damage, bool afectaAguante, bool trueDamage, Vector3 jugador, Vector3 hit)
    {
        if (inmune)
        {
            return;
        }

        // Blocking works only while stamina is above aguanteMinimo and never against true damage.
        if (cubriendo && aguanteActual > aguanteMinimo && !trueDamage)
        {
            interrumpido = false;
            if(afectaAguante)
            {
                RestarAguante(damage);
                SoundManager.CrearSonido(sonidos[0], transform.position, false);
                return;
            }

            // A blocked hit that costs no stamina just plays a sound; no health is lost.
            SoundManager.CrearSonido(sonidos[1], transform.position, false);
        }

        else
        {
            SoundManager.CrearSonido(sonidos[2], transform.position, false);
            // An unblocked hit always removes exactly one health point; damage matters only for
            // the stamina cost.
            saludActual--;

            player.nuevoEstado = Player.PlayerState.InDamage;
            animator.SetTrigger("Hit");
            animator.Play("Damage");
            control.Rebote(jugador, hit);
            // Further hits are ignored until ResetInmune clears this flag.
            inmune = true;
        }
    }

    public void RestarAguante(float damage)
    {
        aguanteActual = Mathf.Clamp(aguanteActual - damage, 0, aguanteMax);
        if (regenerando)
        {
            StopCoroutine(ultimaRegeneracion);
        }

        // Any spend restarts regeneration with the full delay. Example: 50 stamina and a cost of
        // 20 leave 30, and regeneration waits delayRegeneracion before refilling.
        ultimaRegeneracion = StartCoroutine(RegenerarAguante(delayRegeneracion));
    }

    IEnumerator StopTime()
    {
        yield return new WaitForSeconds(0.05f);
        // WaitForSeconds runs on scaled time, so 0.0005 s at a scale of 0.001 lasts about 0.5 s of
        // real time.
        Time.timeScale = 0.001f;
        yield return new WaitForSeconds(0.0005f);
        Time.timeScale = 1;
    }

    private void ResetInmune()
    {
        inmune = false;
    }

    private void ResetVelocidad()
    {
        player.nuevoEstado = Player.PlayerState.Quieto;
    }

    public void Curar(int bonus)
    {
        // Clamped to the range 1 to saludMax, so healing never leaves health below 1.
        saludActual = Mathf.Clamp(saludActual += bonus,1, saludMax);
        efectoCuracion.Play();
    }

    public void DarMagia(int bonus)
    {
        magiaActual = Mathf.Clamp(magiaActual += bonus,1, magiaMax);
        efectoEnergia.Play();
    }

    public void CheckIsDead()
    {
        if(saludActual < -1000)
        {
            return;
        }
        else if (saludActual <= 0)
        {
            player.vivo = false;
            // A value below -1000, so later Update calls return at the first check and do not
            // replay the death sequence.
            saludActual = -2000;
            gameObject.tag = "Untagged";
            transicion.Play("Transicion GameOver");
            Invoke("ResetPosition", 3.5f);
        }
    }

    private void ResetPosition()
    {
        SceneManager.LoadScene(1);
    }
}
