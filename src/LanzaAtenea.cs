/*
 * Spear projectile. It starts parented to OrigenLanza and faces the player's direction, and
 * ignores triggers until Avanzar detaches it and sets its velocity. A hit on Ground or on an Enemy
 * starts Destruir, which hides it, plays the burst and removes it after 2 s. Leaving every
 * camera's view destroys it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LanzaAtenea : MonoBehaviour
{
    [SerializeField]
    private int daño;
    [SerializeField]
    private int dañoMejorado;
    [SerializeField]
    private float velocidad;
    [SerializeField]
    private float caida;
    [SerializeField]
    private GameObject estela;
    [SerializeField]
    private GameObject estallido;
    [SerializeField]
    private GameObject luz;
    private bool activo;
    private Rigidbody2D rb2d;
    private Player player;
    private GodsFavors gods;
    /// <summary>
    /// Copied from the player's x scale every frame, so Avanzar launches in the direction the
    /// player faces at that moment.
    /// </summary>
    private float sentido;

    private void Awake() {
        estela.GetComponent<ParticleSystem>().Stop();
        estallido.GetComponent<ParticleSystem>().Stop();
    }

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        sentido = player.transform.localScale.x;
        estela.transform.localScale = new Vector3(player.transform.localScale.x, 1, 1);
        estallido.transform.localScale = new Vector3(player.transform.localScale.x, 1, 1);
        gods = GameObject.FindGameObjectWithTag("Player").GetComponent<GodsFavors>();
        rb2d = GetComponent<Rigidbody2D>();
        transform.localScale = new Vector3(sentido, 1, 1);
        transform.parent = GameObject.Find("OrigenLanza").transform;
        // A favorAtenea above 1 replaces the base damage with the upgraded value.
        if(gods.favorAtenea > 1)
        {
            daño = dañoMejorado;
        }
    }

    void Update()
    {
        sentido = player.transform.localScale.x;
    }

    private void Avanzar() 
    {       
        estela.GetComponent<ParticleSystem>().Play();
        transform.parent = null;
        // With velocidad 10, sentido -1 and caida 2, the velocity is (-10, -2).
        rb2d.velocity = new Vector2(velocidad * sentido, -caida);
        activo = true;
    }

    private IEnumerator Destruir()
    {
        // Clearing activo first makes later triggers during the 2 s wait return early, so no
        // further hits land.
        activo = false;
        rb2d.velocity = Vector2.zero;
        luz.SetActive(false);
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
        estela.GetComponent<ParticleSystem>().Stop();
        estallido.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(2);
        Destroy(this.gameObject);
    }

    private void OnBecameInvisible() {
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if(!activo)
        {
            return;
        }

        if (collision.gameObject.tag == "Ground")
        {
            StartCoroutine(Destruir());
        }

        if (collision.gameObject.tag == "Enemy") 
        {
            Characters enemigo = collision.GetComponent<Characters>();
            enemigo.ActualizarVida(daño, false);
            if (enemigo.estado == enemigo.estadoInicial)
            {
                enemigo.Provocar();
            }
            StartCoroutine(Destruir());
        }
    }
}
