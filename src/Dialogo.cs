[System.Serializable]
public class Dialogo
{
    public string textoDelDialogo;
}
