/// <summary>
/// The lines of Resources/Dialogos.json, in the shape JsonUtility reads.
/// </summary>
[System.Serializable]
public class Dialogos
{
    public Dialogo[] lista;
}
