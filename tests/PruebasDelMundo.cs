/*
 * Tests the level's world objects, which are breakable jars, the one-way platform, the boat and
 * the tutorial button, by driving the scene through the base class helpers De, Colocar and Jugar
 * and then checking stats, positions, collider flags and sprites.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 18 to 21: the world.</summary>
public class PruebasDelMundo : PruebaDelNivel
{
    [Fact]
    public void Trabajo18_LosJarronesAguantanSuResistenciaYDanVidaOMagia()
    {
        estadisticas.saludActual = 2;
        estadisticas.magiaActual = 0;
        Jarrones vida = De<Jarrones>("Jarron de Vida");
        // The first break leaves health at 2 and the jar still in the scene, so the life jar
        // withstands one hit.
        vida.Romper();
        Jugar(1);
        Assert.Equal(2, estadisticas.saludActual);
        Assert.NotNull(GameObject.Find("Jarron de Vida"));

        vida.Romper();
        De<Jarrones>("Jarron de Magia").Romper();
        // The life jar's second break raises health from 2 to 4, and a single break of the magic
        // jar raises magic from 0 to 2.
        Assert.Equal((4, 2), (estadisticas.saludActual, estadisticas.magiaActual));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "Rotura");
        Jugar(1);
        // Both jars are gone only after one more Jugar step, not at the moment they break.
        Assert.Null(GameObject.Find("Jarron de Vida"));
        Assert.Null(GameObject.Find("Jarron de Magia"));
    }

    [Fact]
    public void Trabajo19_LaPlataformaSeAtraviesaMientrasSeMantieneArriba()
    {
        EdgeCollider2D borde = De<EdgeCollider2D>("Plataforma");
        Colocar(heroe, -14f, 3.4f);
        Jugar(20);
        Assert.Equal((3.4f, false), (heroe.transform.position.y, borde.isTrigger));

        // Holding UpArrow for 30 steps makes the edge a trigger, and the hero drops from 3.4 to
        // 0.9.
        Jugar(30, "UpArrow");
        Assert.True(borde.isTrigger);
        Assert.Equal(0.9f, heroe.transform.position.y);
        Jugar(1);
        // One step without the key makes the edge solid again.
        Assert.False(borde.isTrigger);
    }

    [Fact]
    public void Trabajo20_ElBarquitoVaHastaSuDestinoYVuelve()
    {
        Transform barquito = GameObject.Find("Barquito").transform;
        Jugar(59);
        Assert.Equal(-31f, barquito.position.x, 3);
        // At -35.99 the boat is past its destination, and a single step puts it back at exactly
        // -30.
        barquito.position = new Vector3(-35.99f, 6f);
        Jugar(1);
        Assert.Equal(-30f, barquito.position.x);
    }

    [Fact]
    public void Trabajo21_ElBotonDeTutorialSegunElMando()
    {
        SpriteRenderer boton = De<SpriteRenderer>("Boton de Tutorial");
        Sprite[] sprites = De<BotonDeTutorial>("Boton de Tutorial").sprites;
        Assert.Same(sprites[0], boton.sprite);
        // A joystick entry with an empty name keeps sprite 0, while a named one switches to sprite
        // 1.
        Input.joysticks = new[] { "" };
        Jugar(1);
        Assert.Same(sprites[0], boton.sprite);
        Input.joysticks = new[] { "Mando" };
        Jugar(1);
        Assert.Same(sprites[1], boton.sprite);
    }
}
