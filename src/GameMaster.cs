using UnityEngine;

/// <summary>
/// Lives on the object named "Game Master": the counter of defeated enemies, the speed of the
/// dialogues and the names and lines they show, loaded from the JSON files in Resources.
/// </summary>
public class GameMaster : MonoBehaviour
{
    [HideInInspector] public bool up;
    [HideInInspector] public int contador;

    // Seconds per letter; 0 shows a whole line at once.
    public float velocidadDeDialogos = 0.03f;

    [HideInInspector] public Dialogos dialogos;
    [HideInInspector] public Nombres nombres;

    void Awake()
    {
        dialogos = JsonUtility.FromJson<Dialogos>(Resources.Load<TextAsset>("Dialogos").text);
        nombres = JsonUtility.FromJson<Nombres>(Resources.Load<TextAsset>("Nombres").text);
    }
}
