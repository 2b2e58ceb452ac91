[System.Serializable]
public class Nombre
{
    public string nombre;
}
