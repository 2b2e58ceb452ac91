/*
 * Plays the villager, skeleton and archer through frames and checks their state machine, movement,
 * aggro, attacks and enemy health bar. The villager patrols, waits, jumps an obstacle and stops
 * where the ground ends; the skeleton chases a grounded hero, hits him, returns home, dies, counts
 * once for the game master and revives; the archer's arrow spawns on the side it faces. Several
 * loops play one frame at a time until a state changes, so the checks do not depend on an exact
 * frame count.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 15 to 17: characters and enemies.</summary>
public class PruebasDePersonajes : PruebaDelNivel
{
    Characters aldeano => De<Characters>("Aldeano");

    [Fact]
    public void Trabajo15_PatrullaEsperaSaltaElObstaculoYParaDondeAcabaElSuelo()
    {
        while (aldeano.estado == Characters.Estados.Deambulando) Jugar(1);
        // The patrol leaves Deambulando at or before x = 35.
        Assert.True(aldeano.transform.position.x <= 35f);
        Jugar(25);
        Assert.Equal(Characters.Estados.Quieto, aldeano.estado);
        Jugar(10);
        // Quieto still holds after 25 frames and has ended 10 frames later, with the villager
        // walking again facing scale 1.
        Assert.Equal((Characters.Estados.Deambulando, 1f), (aldeano.estado, aldeano.transform.localScale.x));

        float alto = 0f;
        for (int i = 0; i < 300; i++)
        {
            Jugar(1);
            // Clamping with the running maximum as the lower bound keeps the highest y seen so
            // far, capped at 100; the peak above 1.5 shows the obstacle was jumped.
            alto = Mathf.Clamp(aldeano.transform.position.y, alto, 100f);
        }
        Assert.True(alto > 1.5f);
        Vector3 final = aldeano.transform.position;
        Assert.True(final.x > 38f && final.x < 40f, final.ToString());
        // The walk ends between x 38 and 40, back on the ground at y 0.9 with no horizontal speed,
        // so it halts where the ground ends instead of walking off.
        Assert.Equal((0.9f, 0f), (final.y, aldeano.GetComponent<Rigidbody2D>().velocity.x));
    }

    [Fact]
    public void Trabajo15_ConGiroInstantaneoNoEspera()
    {
        // With instant turning the loop waits until it faces right again and is left of 35.5, and
        // at that point it is already walking at 1.5 without having passed through Quieto.
        Nivel.Fijar(aldeano, "giroInstantaneo", true);
        while (aldeano.transform.localScale.x < 0f || aldeano.transform.position.x > 35.5f) Jugar(1);
        Assert.Equal(Characters.Estados.Deambulando, aldeano.estado);
        Assert.Equal(1.5f, aldeano.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void Trabajo16_PersigueAtacaYVuelve()
    {
        Colocar(heroe, 7f);
        Jugar(2);
        // A hero at x 7 provokes the chase within two frames, and the chase speed 3 is above the
        // normal speed of 2 checked at the end.
        Assert.Equal((Characters.Estados.Persiguiendo, 3f), (esqueleto.estado, esqueleto.velocidad));
        while (esqueleto.estado == Characters.Estados.Persiguiendo) Jugar(1);
        Assert.Equal((Characters.Estados.Atacando, "Ataque Enemigo 1"), (esqueleto.estado, Estado("Esqueleto")));
        Jugar(20);
        Assert.Equal(4, estadisticas.saludActual);

        Colocar(heroe, -10f);
        // Sending the hero far away makes the skeleton play its second transition before it turns
        // to Regresando.
        Jugar(2);
        while (Estado("Esqueleto") != "Transicion Enemigo 2") Jugar(1);
        Jugar(2);
        Assert.Equal(Characters.Estados.Regresando, esqueleto.estado);
        Jugar(120);
        // Within 120 frames it is back home at x 10, facing left at its normal speed.
        Assert.Equal((Characters.Estados.Quieto, 10f, -1f, 2f), (esqueleto.estado, esqueleto.transform.position.x, esqueleto.transform.localScale.x, esqueleto.velocidad));
    }

    [Fact]
    public void Trabajo16_SoloLoProvocaElHeroeEnElSueloYElArqueroDisparaSegunMira()
    {
        // At y 3.2 the hero is in the air and does not provoke the skeleton; once he has come
        // down, 30 frames later, the chase starts.
        Colocar(heroe, 7f, 3.2f);
        Jugar(2);
        Assert.Equal(Characters.Estados.Quieto, esqueleto.estado);
        Jugar(30);
        Assert.Equal(Characters.Estados.Persiguiendo, esqueleto.estado);

        Characters arquero = De<Characters>("Arquero");
        Evento(arquero, "DisparoEnemigo");
        arquero.transform.localScale = new Vector3(-1f, 1f, 1f);
        Evento(arquero, "DisparoEnemigo");
        Jugar(1);
        // The two spawn points are 1.2 apart, one on each side of the archer, according to the
        // sign of its scale.
        Assert.Equal(-23.4f, GameObject.Find("Flecha Enemiga Derecha(Clone)").transform.position.x, 4);
        Assert.Equal(-24.6f, GameObject.Find("Flecha Enemiga Izquierda(Clone)").transform.position.x, 4);
    }

    [Fact]
    public void Trabajo16_OtroColliderEnLaCapaDelHeroeNoLoSalva()
    {
        // The hero's arrow lies in the skeleton's first impact circle, the hero only in the second.
        Colocar(heroe, 8.5f);
        ataques.Disparar();
        Colocar(esqueleto, 10f);
        Evento(esqueleto, "AtaqueEnemigo");
        Assert.Equal(4, estadisticas.saludActual);
    }

    [Fact]
    public void Trabajo17_LaVidaDelEnemigoSuBarraSuMuerteYSuVuelta()
    {
        Transform nivel = ((GameObject)Campo(esqueleto, "nivelDeBarra")).transform, efecto = ((GameObject)Campo(esqueleto, "effectoDeBarra")).transform;
        // Taking 30 of the full 120 leaves 90, a bar scale of 90 / 120 = 0.75, while the effect
        // bar still lags above it.
        esqueleto.ActualizarVida(30, false);
        Jugar(1);
        Assert.Equal(90, esqueleto.vidaActual);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "Golpe");
        Assert.NotNull(GameObject.Find("Barra de Esqueleto"));
        Assert.Equal(0.75f, nivel.localScale.x);
        Assert.True(efecto.localScale.x > 0.75f);

        esqueleto.ActualizarVida(89, false);
        Jugar(1);
        Assert.True(nivel.localScale.x > 0f);
        // With no further hits the bar object is removed within 90 frames.
        Jugar(90);
        Assert.Null(GameObject.Find("Barra de Esqueleto"));

        esqueleto.ActualizarVida(5, false);
        Jugar(1);
        GameObject caja = GameObject.Find("Caja de Contacto de Esqueleto");
        Assert.Equal((Characters.Estados.Muerto, "Dead", "EnemyDead", "EnemyDead"), (esqueleto.estado, Estado("Esqueleto"), esqueleto.tag, caja.tag));
        esqueleto.ActualizarVida(10, false);
        Jugar(5);
        // The killing hit takes 1 - 5 = -4; the later 10 is not applied, and the kill is counted
        // only once.
        Assert.Equal((-4, 1), (esqueleto.vidaActual, De<GameMaster>("Game Master").contador));

        Colocar(esqueleto, 12f);
        // Revivir restores 120 health, the home position x 10 facing left, Quieto and the Enemy
        // tag on both objects, wherever the body lay.
        esqueleto.Revivir();
        Assert.Equal((120, 10f, -1f, Characters.Estados.Quieto), (esqueleto.vidaActual, esqueleto.transform.position.x, esqueleto.transform.localScale.x, esqueleto.estado));
        Assert.Equal(("Enemy", "Enemy"), (esqueleto.tag, caja.tag));
    }
}
