/// <summary>
/// The speakers' names of Resources/Nombres.json, one for each Characters.Personajes in its order.
/// </summary>
[System.Serializable]
public class Nombres
{
    public Nombre[] lista;
}
