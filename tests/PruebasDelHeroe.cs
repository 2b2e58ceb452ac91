using System.Linq;
using UnityEngine;
using Xunit;

public class PruebasDelHeroe : PruebaDelNivel
{
    [Fact]
    public void Trabajo01_CorreGiraYSeDetiene()
    {
        Jugar(10, "Horizontal=1");
        Assert.Equal((Player.PlayerState.Corriendo, 6f, 1f), (heroe.nuevoEstado, cuerpo.velocity.x, heroe.transform.localScale.x));
        Assert.True(heroe.transform.position.x > 0.5f);

        Jugar(10, "Horizontal=-1");
        Assert.Equal((-6f, -1f), (cuerpo.velocity.x, heroe.transform.localScale.x));

        Jugar(2);
        Assert.Equal((Player.PlayerState.Quieto, "Idle", 0f), (heroe.nuevoEstado, Estado("Licarion"), cuerpo.velocity.x));
    }

    [Fact]
    public void Trabajo02_SaltaCaeYAterrizaConPolvo()
    {
        Jugar(12, "Jump");
        Assert.Equal(8f, cuerpo.velocity.y);
        Assert.Equal(Player.PlayerState.Salto, heroe.nuevoEstado);
        float alto = heroe.transform.position.y;

        Jugar(20);
        Assert.Equal((Player.PlayerState.Caida, "Falling"), (heroe.nuevoEstado, Estado("Licarion")));
        Assert.True(alto > 2f);

        Jugar(30);
        Assert.Equal((Player.PlayerState.Quieto, 0.9f), (heroe.nuevoEstado, heroe.transform.position.y));
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Polvo(Clone)");
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "Pisada");
    }

    [Fact]
    public void Trabajo05_ElGolpeLigeroHiereAlEsqueletoYEncadenaElCombo()
    {
        Colocar(heroe, 8f);
        Jugar(1, "Fire 1");
        Assert.Equal((Player.PlayerState.PrimerAtaque, "Attack1"), (heroe.nuevoEstado, Estado("Licarion")));

        Jugar(10);
        Assert.Equal(110, esqueleto.vidaActual);
        Assert.NotEqual(0f, De<Cinemachine.CinemachineBasicMultiChannelPerlin>("CM vcam1").m_AmplitudeGain);

        Jugar(14);
        Assert.Equal(Player.PlayerState.t1, heroe.nuevoEstado);
        Jugar(1, "Fire 1");
        Assert.Equal((Player.PlayerState.SegundoAtaque, "Attack2"), (heroe.nuevoEstado, Estado("Licarion")));
    }

    [Fact]
    public void Trabajo12_LaLanzaDeAteneaHiereAlPrimerEnemigoYSeVa()
    {
        gods.GodEncounter("Atenea");
        Colocar(heroe, 4f);
        Jugar(1, "Alpha2");
        Assert.Equal((Player.PlayerState.Skill, "Skill_Atenea", 2), (heroe.nuevoEstado, Estado("Licarion"), estadisticas.magiaActual));

        Jugar(60);
        Assert.Equal((100, Characters.Estados.Persiguiendo), (esqueleto.vidaActual, esqueleto.estado));
        Assert.NotNull(GameObject.Find("Lanza de Atenea(Clone)"));

        Jugar(125);
        Assert.Null(GameObject.Find("Lanza de Atenea(Clone)"));
    }

    [Fact]
    public void Trabajo13_RezarYLosFavoresDeLosDiosesDesdeFuera()
    {
        Assert.Null(Programa.Ejecutar("> Licarion.Rezar(-3)"));
        Assert.Equal((Player.PlayerState.Rezando, "T Rezar", -1f), (heroe.nuevoEstado, Estado("Licarion"), heroe.transform.localScale.x));
        Jugar(5, "Horizontal=1");
        Assert.Equal(0f, cuerpo.velocity.x);

        Programa.Ejecutar("> Licarion.DejarDeRezar()");
        Assert.Equal((Player.PlayerState.Quieto, "Idle"), (heroe.nuevoEstado, Estado("Licarion")));

        foreach (string dios in new[] { "Demeter", "Atenea", "Poseidon", "Hefesto", "Zeus" }) gods.GodEncounter(dios);
        Assert.Equal((1, 1, 1, 0), (gods.favorDemeter, gods.favorAtenea, gods.favorPoseidon, gods.favorHefesto));
    }
}
