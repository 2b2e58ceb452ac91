/*
 * A breakable jar. Each Romper call removes one point of resistencia, and at zero or below it
 * gives the player 2 health or 2 magic depending on deVida, plays the break sound at its position
 * and destroys itself.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class Jarrones : MonoBehaviour
{
    [SerializeField]
    private bool deVida;
    [SerializeField]
    private int resistencia;
    [SerializeField]
    private Sonido rotura;
    [SerializeField]
    private Material material;
    [SerializeField]
    private Color color;
    private float intensidad;
    [SerializeField]
    private float intensidadMax;
    [SerializeField]
    private float intensidadMin;
    [SerializeField]
    private float indice;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Romper()
    {
        resistencia--;
        // A jar set with 0 or negative resistencia breaks on the first call.
        if (resistencia <= 0)
        {
            Estadisticas estadistica = GameObject.FindGameObjectWithTag("Player").GetComponent<Estadisticas>();
            if (deVida)
            {
                estadistica.Curar(2);
            }
            else
            {
                estadistica.DarMagia(2);
            }
            SoundManager.CrearSonido(rotura, transform.position, true);
            Destroy(gameObject);
        }
    }
}
