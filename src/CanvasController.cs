/*
 * Drives the HUD: the arrow count, an animated stamina bar with a one-shot empty effect, and an
 * info panel whose icon depends on the input device. Update reads Ataques and Estadisticas from
 * the Player-tagged object every frame. ShowPanel and ClosePanel only play panel animations and
 * set text and icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CanvasController : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private GameObject transicionDeZona;
    [SerializeField]
    private GameObject mensaje;
    [SerializeField]
    private GameObject iconoDeAccion;
    [SerializeField]
    private GameObject flechas;
    [SerializeField]
    private Image indicadorAguante;
    [SerializeField]
    private Image effecto;
    [SerializeField]
    private Color activo;
    [SerializeField]
    private Color inactivo;
    [SerializeField]
    private float velocidadDeAnimacion;
    [SerializeField]
    private Sprite[] spritesDeBotones;
    [SerializeField]
    private Sprite[] spritesDeTeclas;
    [SerializeField]
    private Sprite[] spritesDeSkills;
    /// <summary>
    /// Arms the empty-bar effect; it is cleared when the effect plays and set again once the fill
    /// is back to 0.1 or more.
    /// </summary>
    [SerializeField]
    private bool reproducir = true;
    private Player player;
    private Estadisticas estadisticas;
    private Ataques ataques;
    private GameMaster gm;

    private void Awake()
    {
        // Activated in Awake so the zone transition is on before any Start runs.
        transicionDeZona.SetActive(true);
    }

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        estadisticas = GameObject.FindGameObjectWithTag("Player").GetComponent<Estadisticas>();
        ataques = GameObject.FindGameObjectWithTag("Player").GetComponent<Ataques>();
        gm = GameObject.Find("Game Master").GetComponent<GameMaster>();
    }

    void Update()
    {
        flechas.GetComponent<TextMeshProUGUI>().text = ataques.carcajActual.ToString();

        // Negative stamina is clamped to 0 so the bar never targets a negative fill.
        float valor = estadisticas.aguanteActual / estadisticas.aguanteMax;
        if(valor < 0)
        {
            valor = 0;
        }
        // The fill moves toward the target at velocidadDeAnimacion per second; at 2 and a 0.016 s
        // frame it moves 0.032 per frame.
        indicadorAguante.fillAmount = Mathf.MoveTowards(indicadorAguante.fillAmount, valor, velocidadDeAnimacion * Time.deltaTime);
        if(indicadorAguante.fillAmount <= 0 && reproducir)
        {
            reproducir = false;
            effecto.GetComponent<Animator>().Play("EfectoEscudo");
            indicadorAguante.color = inactivo;
        }
        if (indicadorAguante.fillAmount >= 0.1)
        {
            reproducir = true;
        }
        // This runs after the empty check, so whenever stamina is above aguanteMinimo the bar
        // switches back to the active color in the same frame.
        if(estadisticas.aguanteActual > estadisticas.aguanteMinimo)
        {
            indicadorAguante.color = activo;
        }
    }

    /// <summary>
    /// The indice value selects from the skill sprites when templo is true. Otherwise it selects a
    /// key sprite if no joystick name is reported or the first is empty, and a button sprite in any
    /// other case.
    /// </summary>
    public void ShowPanel(int indice, string texto, bool templo) 
    {
        panel.GetComponent<Animator>().Play("ShowPanelInfo");
        mensaje.GetComponent<TextMeshProUGUI>().text = texto;
        if(templo)
        {
            iconoDeAccion.GetComponent<SpriteRenderer>().sprite = spritesDeSkills[indice];
        }
        else
        {
            if (Input.GetJoystickNames().Length == 0 || Input.GetJoystickNames()[0] == "")
            {
                iconoDeAccion.GetComponent<SpriteRenderer>().sprite = spritesDeTeclas[indice];
            }
            else
            {
                iconoDeAccion.GetComponent<SpriteRenderer>().sprite = spritesDeBotones[indice];
            }
        }
    }

    public void ClosePanel() 
    {
        panel.GetComponent<Animator>().Play("ClosePanelInfo");
    }
}
