/*
 * Carries out the player's two combat actions: spawning an arrow beside the character, and a melee
 * swing that checks two circles for enemies and jars. Both actions read Player.agachado to choose
 * crouched or standing positions, and Disparar reads localScale.x to tell which way the player
 * faces. The ligero flag selects the swing type, and only the heavy swing charges stamina through
 * Estadisticas. Each hit shakes the camera through Player. Start must have cached the sibling
 * Player and Estadisticas components before either action is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ataques : MonoBehaviour
{
    [Header("Ataque Principal")]
    [SerializeField]
    private float hitRadius;
    [SerializeField]
    private int daño = 10;
    [SerializeField]
    private Transform zonaDeImpacto;
    [SerializeField]
    private Transform zonaDeImpacto_agachado;
    [SerializeField]
    private Transform zonaDeImpactoB;
    [SerializeField]
    private Transform zonaDeImpacto_agachadoB;
    [SerializeField]
    private LayerMask capaDeEnemigos;
    [HideInInspector]
    public bool ligero;
    [SerializeField]
    private int costeHacha;
    [Header("Disparo de flechas")]
    [SerializeField]
    public GameObject flecha;
    [SerializeField]
    private float recti_x;
    [SerializeField]
    private float recti_y;
    [SerializeField]
    private float recti_y_agachado;
    [SerializeField]
    public float cadenciaDisparo;
    /// <summary>
    /// Arrows left; Disparar lowers it by one and CollisionManager refills it.
    /// </summary>
    public int carcajActual = 12;
    public int carcajMax = 12;
    [Header("Sonidos")]
    [SerializeField]
    private Sonido[] sonidos;
    private Player player;
    private Estadisticas estadisticas;

    private void Start()
    {
        player = GetComponent<Player>();
        estadisticas = GetComponent<Estadisticas>();
    }

    public void Disparar()
    {
        // Spawn points for facing right (posD) and left (posI): the horizontal offset is mirrored,
        // and crouching swaps in recti_y_agachado for the height.
        Vector3 posD = player.agachado ? transform.position + new Vector3(recti_x, recti_y_agachado, 0) : transform.position + new Vector3(recti_x, recti_y, 0);
        Vector3 posI = player.agachado ? transform.position + new Vector3(-recti_x, recti_y_agachado, 0) : transform.position + new Vector3(-recti_x, recti_y, 0);
        // Positive localScale.x means facing right, since Control sets scale x to 1 or -1 when
        // turning.
        Vector3 pos = transform.localScale.x > 0 ? posD : posI;
        Instantiate(flecha, pos, Quaternion.identity);
        carcajActual--;
    }

    public void Ataque()
    {
        // Colliders already handled in this swing. The list is shared by both loops, so an object
        // inside both circles is hit or broken only once.
        List<Collider2D> detectados = new List<Collider2D>();

        //Sonido de ataque
        if(ligero == true)
        {
            SoundManager.CrearSonido(sonidos[0], transform.position, true);
        }
        else
        {
            SoundManager.CrearSonido(sonidos[0], transform.position, true);
            // Only the heavy swing spends stamina; RestarAguante also restarts regeneration with
            // its full delay.
            estadisticas.RestarAguante(costeHacha);
        }

        // The zone is chosen from the crouch flag: the crouched circles while crouching, the standing
        // ones otherwise.
        Transform zI = player.agachado ? zonaDeImpacto_agachado : zonaDeImpacto;
        Transform zD = player.agachado ? zonaDeImpacto_agachadoB : zonaDeImpactoB;

        // Each circle returns only colliders on capaDeEnemigos; the tag then decides the reaction.
        Collider2D[] objetosGolpeados = Physics2D.OverlapCircleAll(zI.position, hitRadius, capaDeEnemigos);
        Collider2D[] objetosGolpeadosB = Physics2D.OverlapCircleAll(zD.position, hitRadius, capaDeEnemigos);

        foreach (Collider2D objeto in objetosGolpeados)
        {

            if (objeto.gameObject.tag == "Enemy")
            {
                if (detectados.Contains(objeto))
                {
                    continue;
                }
                else
                {
                    detectados.Add(objeto);
                }
                int danodado;
                if (ligero) { danodado = daño; }
                else { danodado = (daño * 3) + 2; }
                objeto.GetComponent<Characters>().ActualizarVida(danodado, false);
                // Shake is called once per enemy struck, so hitting three enemies calls it three
                // times.
                player.cmShake.Shake(player.intensidadAtaque, player.duracionAtaque);
            }

            if (objeto.gameObject.tag == "Jarron")
            {
                if (detectados.Contains(objeto))
                {
                    continue;
                }
                else
                {
                    detectados.Add(objeto);
                }
                // Jars take no damage value; they are broken outright.
                objeto.GetComponent<Jarrones>().Romper();
                player.cmShake.Shake(player.intensidadAtaque, player.duracionAtaque);
            }
        }

        // Second circle, handled the same way; anything the first loop already added to detectados
        // is skipped.
        foreach (Collider2D objeto in objetosGolpeadosB)
        {

            if (objeto.gameObject.tag == "Enemy")
            {
                if (detectados.Contains(objeto))
                {
                    continue;
                }
                else
                {
                    detectados.Add(objeto);
                }
                int danodado;
                if (ligero) { danodado = daño; }
                else { danodado = (daño * 3) + 2; }
                objeto.GetComponent<Characters>().ActualizarVida(danodado, false);
                player.cmShake.Shake(player.intensidadAtaque, player.duracionAtaque);
            }

            if (objeto.gameObject.tag == "Jarron")
            {
                if (detectados.Contains(objeto))
                {
                    continue;
                }
                else
                {
                    detectados.Add(objeto);
                }
                objeto.GetComponent<Jarrones>().Romper();
                player.cmShake.Shake(player.intensidadAtaque, player.duracionAtaque);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Draws all four circles while the object is selected in the editor, whatever the crouch
        // state.
        Gizmos.DrawWireSphere(zonaDeImpacto.position, hitRadius);
        Gizmos.DrawWireSphere(zonaDeImpacto_agachado.position, hitRadius);
        Gizmos.DrawWireSphere(zonaDeImpactoB.position, hitRadius);
        Gizmos.DrawWireSphere(zonaDeImpacto_agachadoB.position, hitRadius);
    }
}
