/*
 * Tracks the player's favor level with each god. GodEncounter adds one to the matching counter for
 * three names; any other name, or a different capitalization, changes nothing. CollisionManager
 * sets favorHefesto directly.
 */
using UnityEngine;

public class GodsFavors : MonoBehaviour
{
    [Header("Nivel de poder de cada dios")]
    public int favorDemeter;
    public int favorAtenea;
    private int favorHestia;
    private int favorApolo;
    private int favorAfrodita;
    private int favorAres;
    public int favorPoseidon;
    private int favorArtemisa;
    public int favorHefesto;
    private int favorZeus;
    private int favorHera;
    private int favorHermes = 4;

    private Estadisticas estadisticas;

    private void Start()
    {
        estadisticas = GetComponent<Estadisticas>();
    }

    public void GodEncounter(string godName)
    {
        switch(godName)
        {
            case "Demeter":
                favorDemeter += 1;
                break;

            case "Atenea":
                favorAtenea += 1;
                break;

            case "Poseidon":
                favorPoseidon += 1;
                break;
        }
    }
}
