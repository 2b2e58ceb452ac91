using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in's scene is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a new copy of the example's level, after its first frame.
/// </summary>
public abstract class PruebaDelNivel
{
    protected readonly Player heroe;
    protected readonly Estadisticas estadisticas;
    protected readonly Ataques ataques;
    protected readonly GodsFavors gods;
    protected readonly Rigidbody2D cuerpo;
    protected readonly Characters esqueleto;

    protected PruebaDelNivel()
    {
        Screen.height = 1080;
        Input.joysticks = new string[0];
        Nivel.Cargar();
        Jugar(1);
        heroe = De<Player>("Licarion");
        estadisticas = De<Estadisticas>("Licarion");
        ataques = De<Ataques>("Licarion");
        gods = De<GodsFavors>("Licarion");
        cuerpo = De<Rigidbody2D>("Licarion");
        esqueleto = De<Characters>("Esqueleto");
    }

    protected static void Jugar(int frames, params string[] entradas) => Programa.Jugar(frames, entradas);

    protected static T De<T>(string objeto) => GameObject.Find(objeto).GetComponent<T>();

    protected static string Estado(string objeto) => De<Animator>(objeto).estadoActual;

    protected static void Colocar(Component c, float x, float y = 0.9f) => c.transform.position = new Vector3(x, y);

    /// <summary>The skeleton's blow, its event AtaqueEnemigo, from one unit to the hero's right.</summary>
    protected void GolpeDelEsqueleto()
    {
        Colocar(esqueleto, heroe.transform.position.x + 1f, heroe.transform.position.y);
        Evento(esqueleto, "AtaqueEnemigo");
        Colocar(esqueleto, 10f);
    }

    /// <summary>Reads a private field, as the inspector shows it.</summary>
    protected static object Campo(object objeto, string nombre) => Nivel.Campo(objeto, nombre).GetValue(objeto);

    /// <summary>Calls a method by name, private too, as an animation event does.</summary>
    protected static void Evento(object objeto, string metodo) =>
        objeto.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(objeto, null);
}
