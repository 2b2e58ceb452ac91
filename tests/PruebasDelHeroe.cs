/*
 * Plays the hero, Licarion, through frames of simulated input and checks his state machine,
 * animator state, body velocity and collider, together with the stats, arrows and divine favours
 * his actions change. Input is passed to each Jugar call as button names such as "Jump" or "Fire
 * 1" and axis values such as "Horizontal=1". Enemy blows come from invoking the skeleton's
 * animation event directly, and console commands go through Programa.Ejecutar. Loops that play
 * single frames wait for a state or position, so the checks do not rely on exact frame counts.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 14: the hero.</summary>
public class PruebasDelHeroe : PruebaDelNivel
{
    [Fact]
    public void Trabajo01_CorreGiraYSeDetiene()
    {
        Jugar(10, "Horizontal=1");
        // Running sets a horizontal speed of 6 in the input's direction and flips the scale to
        // face it.
        Assert.Equal((Player.PlayerState.Corriendo, 6f, 1f), (heroe.nuevoEstado, cuerpo.velocity.x, heroe.transform.localScale.x));
        Assert.True(heroe.transform.position.x > 0.5f);

        Jugar(10, "Horizontal=-1");
        Assert.Equal((-6f, -1f), (cuerpo.velocity.x, heroe.transform.localScale.x));

        Jugar(2);
        // With no input, two frames are enough to stop him and return the animator to Idle.
        Assert.Equal((Player.PlayerState.Quieto, "Idle", 0f), (heroe.nuevoEstado, Estado("Licarion"), cuerpo.velocity.x));
    }

    [Fact]
    public void Trabajo02_SaltaCaeYAterrizaConPolvo()
    {
        // Jump is given for 12 frames; the jump's upward speed is 8.
        Jugar(12, "Jump");
        Assert.Equal(8f, cuerpo.velocity.y);
        Assert.Equal(Player.PlayerState.Salto, heroe.nuevoEstado);

        Jugar(20);
        Assert.Equal((Player.PlayerState.Caida, "Falling"), (heroe.nuevoEstado, Estado("Licarion")));
        Assert.True(heroe.transform.position.y > 2.5f);

        Jugar(30);
        // Landing puts him back at ground height 0.9, spawns exactly one dust effect and plays the
        // step clip.
        Assert.Equal((Player.PlayerState.Quieto, 0.9f), (heroe.nuevoEstado, heroe.transform.position.y));
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Polvo(Clone)");
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "Pisada");
    }

    [Fact]
    public void Trabajo02_ElSaltoPulsadoAntesDeAterrizarValeYElDelAireNo()
    {
        Jugar(12, "Jump");
        Jugar(3);
        float subida = cuerpo.velocity.y;
        // The upward speed keeps dropping while Jump is pressed in mid-air, so that press starts
        // no second jump.
        Jugar(3, "Jump");
        Assert.True(cuerpo.velocity.y < subida);

        while (cuerpo.velocity.y >= 0f || heroe.transform.position.y > 1.4f) Jugar(1);
        // He is falling and below y 1.4 but not yet landed; a Jump given from there still yields
        // the full speed of 8.
        Jugar(12, "Jump");
        Assert.Equal(8f, cuerpo.velocity.y);
    }

    [Fact]
    public void Trabajo03_AgachadoNoAndaYCambiaElCollider()
    {
        BoxCollider2D caja = De<BoxCollider2D>("Licarion");
        // A vertical axis of -0.9 counts as crouching, which blocks running and shrinks the box to
        // 0.8 by 1, lowered by 0.4.
        Jugar(4, "Vertical=-0.9", "Horizontal=1");
        Assert.Equal((Player.PlayerState.Agachado, "Cover", 0f), (heroe.nuevoEstado, Estado("Licarion"), cuerpo.velocity.x));
        Assert.Equal((0f, -0.4f, 0.8f, 1f), (caja.offset.x, caja.offset.y, caja.size.x, caja.size.y));

        // At -0.8 he no longer crouches, so the crouch threshold lies between -0.8 and -0.9, and
        // the box returns to its standing height of 1.8.
        Jugar(2, "Vertical=-0.8");
        Assert.Equal((Player.PlayerState.Quieto, 1.8f), (heroe.nuevoEstado, caja.size.y));

        Jugar(12, "Jump");
        while (heroe.nuevoEstado != Player.PlayerState.Caida) Jugar(1);
        Jugar(1);
        // One frame into the fall the box is 1.6 high with an offset of -0.1.
        Assert.Equal((-0.1f, 1.6f), (caja.offset.y, caja.size.y));
    }

    [Fact]
    public void Trabajo04_ElEscudoGastaAguanteQueSeRecuperaHastaElMaximo()
    {
        // The raised shield stops running, and pressing down while holding it gives the crouched
        // shield.
        Jugar(3, "Fire 2", "Horizontal=1");
        Assert.Equal((Player.PlayerState.Escudo, "Shield", 0f), (heroe.nuevoEstado, Estado("Licarion"), cuerpo.velocity.x));
        Jugar(2, "Fire 2", "Vertical=-1");
        Assert.Equal((Player.PlayerState.Escudo_agachado, "ShieldCover"), (heroe.nuevoEstado, Estado("Licarion")));

        GolpeDelEsqueleto();
        // A blocked blow costs 15 stamina (100 → 85) and no health.
        Assert.Equal((85f, 5), (estadisticas.aguanteActual, estadisticas.saludActual));

        // Stamina does not recover during the 50 frames after the block, and 30 frames later it is
        // back at its maximum of 100.
        Jugar(50);
        Assert.Equal(85f, estadisticas.aguanteActual);
        Jugar(30);
        Assert.Equal(100f, estadisticas.aguanteActual);
    }

    [Fact]
    public void Trabajo04_ConElAguanteEnElMinimoElEscudoNoPara()
    {
        // At 20 stamina the shield stops nothing: health drops from 5 to 4, the hero takes damage,
        // and stamina stays at 20.
        estadisticas.aguanteActual = 20f;
        Jugar(2, "Fire 2");
        GolpeDelEsqueleto();
        Assert.Equal((20f, 4, Player.PlayerState.InDamage), (estadisticas.aguanteActual, estadisticas.saludActual, heroe.nuevoEstado));
    }

    [Fact]
    public void Trabajo05_ElGolpeLigeroHiereAlEsqueletoYEncadenaElCombo()
    {
        Colocar(heroe, 8f);
        Jugar(1, "Fire 1");
        Assert.Equal((Player.PlayerState.PrimerAtaque, "Attack1"), (heroe.nuevoEstado, Estado("Licarion")));

        Jugar(10);
        // The first blow takes 10 from the skeleton (120 → 110) and sets a camera shake.
        Assert.Equal(110, esqueleto.vidaActual);
        Assert.NotEqual(0f, De<Cinemachine.CinemachineBasicMultiChannelPerlin>("CM vcam1").m_AmplitudeGain);

        Jugar(14);
        // After 25 frames the combo state t1 is open, and another Fire 1 chains the second attack.
        Assert.Equal(Player.PlayerState.t1, heroe.nuevoEstado);
        Jugar(1, "Fire 1");
        Assert.Equal((Player.PlayerState.SegundoAtaque, "Attack2"), (heroe.nuevoEstado, Estado("Licarion")));

        Colocar(heroe, 0f);
        Jugar(50);
        Assert.Equal((Player.PlayerState.Quieto, "Idle"), (heroe.nuevoEstado, Estado("Licarion")));

        // The skeleton stands in both circles and is hurt once; the archer, in the second only, too.
        Characters arquero = De<Characters>("Arquero");
        esqueleto.estado = arquero.estado = Characters.Estados.Stop;
        Colocar(esqueleto, 9f);
        Colocar(arquero, 9.8f);
        Colocar(heroe, 8f);
        Jugar(1, "Fire 1");
        Jugar(10);
        // The skeleton loses 10 only once (110 → 100) although it stands in both circles, and the
        // archer loses 10 (120 → 110).
        Assert.Equal((100, 110), (esqueleto.vidaActual, arquero.vidaActual));
    }

    [Fact]
    public void Trabajo05_AgachadoGolpeaLosJarronesBajosYRematarVaAlTercerGolpe()
    {
        // The health jar stands in both crouched circles, the magic jar only in the second one.
        Colocar(heroe, 2f);
        // Magic starts at 0, so the 2 it reaches can only come from breaking the magic jar.
        estadisticas.magiaActual = 0;
        Jugar(40, "Vertical=-1");
        Jugar(1, "Vertical=-1", "Fire 1");
        Assert.Equal("Ataque Agachado 1", Estado("Licarion"));
        Jugar(10, "Vertical=-1");
        // The health jar loses one point of resistance and stays; the magic jar breaks and is
        // removed.
        Assert.Equal(1, Campo(De<Jarrones>("Jarron de Vida"), "resistencia"));
        Assert.Null(GameObject.Find("Jarron de Magia"));
        Assert.Equal(2, estadisticas.magiaActual);

        // At x 20 rematar is set, as the pickup test shows, so a single Fire 1 goes straight to
        // the third attack.
        Colocar(heroe, 20f);
        Jugar(40);
        Jugar(1, "Fire 1");
        Assert.Equal((Player.PlayerState.TercerAtaque, "Attack3"), (heroe.nuevoEstado, Estado("Licarion")));
    }

    [Fact]
    public void Trabajo06_ElHachaConElFavorDeHefesto()
    {
        esqueleto.estado = Characters.Estados.Stop;
        Colocar(heroe, 8.5f);
        // Without Hefesto's favour, R does nothing; once the favour is set and a frame has passed,
        // it starts the axe attack.
        Jugar(1, "R");
        Assert.Equal(Player.PlayerState.Quieto, heroe.nuevoEstado);

        gods.favorHefesto = 1;
        Jugar(1);
        Jugar(1, "R");
        Assert.Equal((Player.PlayerState.AtaqueHacha, "Hacha1"), (heroe.nuevoEstado, Estado("Licarion")));
        Jugar(20);
        // The axe takes 32 from the skeleton (120 → 88) and costs 30 stamina.
        Assert.Equal((88, 70f), (esqueleto.vidaActual, estadisticas.aguanteActual));
        Jugar(20);
        Assert.Equal((Player.PlayerState.Quieto, "Idle"), (heroe.nuevoEstado, Estado("Licarion")));
    }

    [Fact]
    public void Trabajo06_ElGatilloRTSoloAlPasarLaMitadYConAguante()
    {
        gods.favorHefesto = 1;
        estadisticas.aguanteActual = 20f;
        // RT does nothing at 20 stamina, and holding it at 1 with full stamina does nothing
        // either; only going from 0.4 to 0.6, across the half, triggers the axe.
        Jugar(1, "RT=1");
        Assert.Equal(Player.PlayerState.Quieto, heroe.nuevoEstado);

        estadisticas.aguanteActual = 100f;
        Jugar(5, "RT=1");
        Assert.Equal(Player.PlayerState.Quieto, heroe.nuevoEstado);
        Jugar(1, "RT=0.4");
        Jugar(1, "RT=0.6");
        Assert.Equal(Player.PlayerState.AtaqueHacha, heroe.nuevoEstado);
    }

    [Fact]
    public void Trabajo07_ElAtaqueAereoSigueEnTierraComoTercerGolpe()
    {
        Jugar(12, "Jump");
        while (heroe.nuevoEstado != Player.PlayerState.Caida) Jugar(1);
        while (heroe.transform.position.y > 2.5f) Jugar(1);
        // Attacking while falling below y 2.5 gives the air attack, and when he lands it carries
        // on as the third ground attack, already past 0.2 of its clip.
        Jugar(1, "Fire 1");
        Assert.Equal((Player.PlayerState.Ataque_aire, "Ataque Aire 3"), (heroe.nuevoEstado, Estado("Licarion")));

        while (heroe.nuevoEstado == Player.PlayerState.Ataque_aire) Jugar(1);
        Assert.Equal((Player.PlayerState.TercerAtaque, "Attack3"), (heroe.nuevoEstado, Estado("Licarion")));
        Assert.True(De<Animator>("Licarion").GetCurrentAnimatorStateInfo(0).normalizedTime > 0.2f);
    }

    [Fact]
    public void Trabajo08_ElArcoDisparaHaciaDondeMiraYGastaUnaFlecha()
    {
        Jugar(1, "Fire 3");
        Jugar(1);
        // The shot state shows one frame after Fire 3; 15 frames later one of 12 arrows is spent,
        // and the arrow appears 0.6 from the hero on the side he faces.
        Assert.Equal((Player.PlayerState.Disparo, "GroundShot"), (heroe.nuevoEstado, Estado("Licarion")));
        Jugar(15);
        Assert.Equal(11, ataques.carcajActual);
        Assert.Equal(0.6f, GameObject.Find("Flecha(Clone)").transform.position.x);

        Jugar(40, "Vertical=-1", "Horizontal=-1");
        Jugar(1, "Vertical=-1", "Fire 3");
        // Crouched and turned left, the arrow appears 0.6 to his left.
        Assert.Equal((Player.PlayerState.Disparo_agachado, "CoverShot"), (heroe.nuevoEstado, Estado("Licarion")));
        Jugar(15, "Vertical=-1");
        Assert.Equal(10, ataques.carcajActual);
        Vector3 flecha = Object.FindObjectsOfType<SpriteRenderer>().Last(s => s.name == "Flecha(Clone)").transform.position;
        Assert.Equal(heroe.transform.position.x - 0.6f, flecha.x, 4);
    }

    [Fact]
    public void Trabajo08_SinFlechasNoHayDisparoYElSiguienteEsperaLaCadencia()
    {
        Jugar(1, "Fire 3");
        Jugar(30);
        Assert.Equal((Player.PlayerState.Quieto, 11), (heroe.nuevoEstado, ataques.carcajActual));
        Jugar(1, "Fire 3");
        Jugar(2);
        // A second press 31 frames after the first is refused because of the fire rate, and after
        // 30 more frames an empty quiver still refuses it.
        Assert.Equal(Player.PlayerState.Quieto, heroe.nuevoEstado);

        Jugar(30);
        ataques.carcajActual = 0;
        Jugar(1, "Fire 3");
        Jugar(2);
        Assert.Equal(Player.PlayerState.Quieto, heroe.nuevoEstado);

        // The last arrow shot crouched: standing up with nothing held shoots nothing.
        ataques.carcajActual = 1;
        Jugar(10, "Vertical=-1");
        Jugar(1, "Vertical=-1", "Fire 3");
        Jugar(20, "Vertical=-1");
        Jugar(30);
        Assert.Equal((Player.PlayerState.Quieto, "Idle", 0), (heroe.nuevoEstado, Estado("Licarion"), ataques.carcajActual));

        ataques.carcajActual = 1;
        Jugar(12, "Jump");
        Jugar(1, "Fire 3");
        Jugar(1);
        // Fired in mid-air, the shot becomes the air shot.
        Assert.Equal((Player.PlayerState.Disparo_aire, "AirShot"), (heroe.nuevoEstado, Estado("Licarion")));
    }

    [Fact]
    public void Trabajo09_ElGolpeSinEscudoHiereEmpujaYDaInmunidad()
    {
        GolpeDelEsqueleto();
        // An unshielded blow from his right costs one health, knocks him back at (-3, 4), turns
        // him to face it, and makes him immune, so the second blow is ignored.
        Assert.Equal((4, Player.PlayerState.InDamage, true), (estadisticas.saludActual, heroe.nuevoEstado, estadisticas.inmune));
        Assert.Equal((-3f, 4f, 1f), (cuerpo.velocity.x, cuerpo.velocity.y, heroe.transform.localScale.x));
        GolpeDelEsqueleto();
        Assert.Equal(4, estadisticas.saludActual);

        Jugar(1);
        Assert.Equal("Damage", Estado("Licarion"));
        Jugar(30);
        // Immunity and the damage state end within 30 frames.
        Assert.Equal((false, Player.PlayerState.Quieto), (estadisticas.inmune, heroe.nuevoEstado));
    }

    [Fact]
    public void Trabajo09_LaCajaDeContactoHiereAunqueHayaEscudo()
    {
        Jugar(2, "Fire 2");
        Colocar(heroe, 10f);
        // At x 10 he overlaps the skeleton's contact box, which hurts him through the raised
        // shield and leaves stamina untouched.
        Jugar(2, "Fire 2");
        Assert.Equal((4, 100f), (estadisticas.saludActual, estadisticas.aguanteActual));
    }

    [Fact]
    public void Trabajo10_LaMuerteYLaEscenaQueVuelveACargar()
    {
        estadisticas.saludActual = 1;
        GolpeDelEsqueleto();
        Jugar(1);
        // Death clears the tag and starts the game-over transition; the scene is reloaded between
        // 200 and 215 frames later, with a new hero at full health 5.
        Assert.Equal((false, "Untagged", "Transicion GameOver"), (heroe.vivo, heroe.tag, Estado("Transicion")));

        Jugar(200);
        Assert.Same(heroe, GameObject.Find("Licarion").GetComponent<Player>());
        Jugar(15);
        Player nuevo = GameObject.Find("Licarion").GetComponent<Player>();
        Assert.NotSame(heroe, nuevo);
        Assert.Equal((true, 5), (nuevo.vivo, nuevo.GetComponent<Estadisticas>().saludActual));
    }

    [Fact]
    public void Trabajo11_LosObjetosQueSeRecogen()
    {
        Characters arquero = De<Characters>("Arquero");
        esqueleto.ActualizarVida(120, false);
        arquero.ActualizarVida(120, false);
        estadisticas.saludActual = 2;
        estadisticas.magiaActual = 0;
        ataques.carcajActual = 3;
        Jugar(1);

        Colocar(heroe, -5f);
        Jugar(2);
        // The pickups at x -5 refill health to 5 and magic to 3 and add 9 arrows (3 → 12), and
        // they also bring back the enemies killed beforehand at 120, tagged Enemy.
        Assert.Equal((5, 3, 12), (estadisticas.saludActual, estadisticas.magiaActual, ataques.carcajActual));
        Assert.All(new[] { esqueleto, arquero }, e => Assert.Equal((120, "Enemy"), (e.vidaActual, e.tag)));
        Assert.Equal("Enemy", GameObject.Find("Caja de Contacto de Esqueleto").tag);

        Colocar(heroe, -3f);
        Jugar(2);
        // The ammo pickup adds 6 and is removed, and the one at x -7 gives Hefesto's favour.
        Assert.Equal(18, ataques.carcajActual);
        Assert.Null(GameObject.Find("Municion"));

        Colocar(heroe, -7f);
        Jugar(2);
        Assert.Equal(1, gods.favorHefesto);
        Assert.Null(GameObject.Find("Plus Magia"));

        Colocar(heroe, 20f);
        Jugar(2);
        // Rematar is set while he stands at x 20 and cleared at x 25.
        Assert.True(heroe.rematar);
        Colocar(heroe, 25f);
        Jugar(2);
        Assert.False(heroe.rematar);
    }

    [Fact]
    public void Trabajo12_LaLanzaDeAteneaHiereAlPrimerEnemigoYSeVa()
    {
        gods.GodEncounter("Atenea");
        Colocar(heroe, 4f);
        Jugar(1, "Alpha2");
        // One encounter with Atenea enables her skill, which costs one magic point (3 → 2).
        Assert.Equal((Player.PlayerState.Skill, "Skill_Atenea", 2), (heroe.nuevoEstado, Estado("Licarion"), estadisticas.magiaActual));

        Jugar(60);
        // The spear hits the skeleton for 20 and provokes it, stays for more than 60 frames, and
        // is gone 125 frames later.
        Assert.Equal((100, Characters.Estados.Persiguiendo), (esqueleto.vidaActual, esqueleto.estado));
        Assert.NotNull(GameObject.Find("Lanza de Atenea(Clone)"));

        Jugar(125);
        Assert.Null(GameObject.Find("Lanza de Atenea(Clone)"));
    }

    [Fact]
    public void Trabajo12_DemeterCuraYLaOlaDePoseidonEmpuja()
    {
        estadisticas.saludActual = 2;
        gods.GodEncounter("Demeter");
        gods.GodEncounter("Demeter");
        Jugar(1, "Alpha1");
        // After two encounters with Demeter, her skill heals 2 (2 → 4) for one magic point.
        Assert.Equal((4, 2), (estadisticas.saludActual, estadisticas.magiaActual));

        gods.GodEncounter("Poseidon");
        Colocar(heroe, 4f);
        Jugar(2);
        Jugar(1, "Alpha3");
        Assert.Equal("Skill_Poseidon", Estado("Licarion"));
        Jugar(14);
        GameObject ola = GameObject.Find("Ola Derecha(Clone)");
        // The wave moves right at 6, starting from the hero at x 4.
        Assert.Equal(6f, ola.GetComponent<Rigidbody2D>().velocity.x);
        Assert.True(ola.transform.position.x > 4f);

        while (esqueleto.vidaActual == 120) Jugar(1);
        // The wave hits once for 15 (120 → 105) and pushes the skeleton right, and it does not hit
        // again during the following 60 frames.
        Assert.Equal((105, true), (esqueleto.vidaActual, esqueleto.impactado));
        Assert.True(esqueleto.GetComponent<Rigidbody2D>().velocity.x > 0f);
        Jugar(60);
        Assert.Equal(105, esqueleto.vidaActual);
        Jugar(200);
        Assert.Null(GameObject.Find("Ola Derecha(Clone)"));

        // A wave that meets ground, the low obstacle at x = 37.5, is gone 0.15 s later.
        Colocar(heroe, 34f);
        Jugar(1, "Alpha3");
        Jugar(14);
        ola = GameObject.Find("Ola Derecha(Clone)");
        while (ola.transform.position.x < 36.75f) Jugar(1);
        Jugar(10);
        Assert.Null(GameObject.Find("Ola Derecha(Clone)"));
    }

    [Fact]
    public void Trabajo12_SinFavorOMagiaNoHayHabilidadNiDosALaVez()
    {
        estadisticas.saludActual = 3;
        Jugar(1, "Alpha1");
        Jugar(1, "Alpha2");
        Jugar(1, "Alpha3");
        // Without favours the three skill keys do nothing, even with magic left.
        Assert.Equal((Player.PlayerState.Quieto, 3, 3), (heroe.nuevoEstado, estadisticas.magiaActual, estadisticas.saludActual));

        gods.GodEncounter("Demeter");
        gods.GodEncounter("Atenea");
        gods.GodEncounter("Poseidon");
        estadisticas.magiaActual = 0;
        Jugar(1, "Alpha1");
        Jugar(1, "Alpha2");
        Jugar(1, "Alpha3");
        // With all three favours but no magic they still do nothing.
        Assert.Equal((Player.PlayerState.Quieto, 0, 3), (heroe.nuevoEstado, estadisticas.magiaActual, estadisticas.saludActual));

        estadisticas.magiaActual = 2;
        Jugar(1, "Alpha2");
        Jugar(1, "Alpha3");
        // With 2 magic, Alpha3 during Atenea's skill is refused: only one point is spent and the
        // state stays Skill_Atenea.
        Assert.Equal((1, "Skill_Atenea"), (estadisticas.magiaActual, Estado("Licarion")));
    }

    [Fact]
    public void Trabajo13_RezarYLosFavoresDeLosDiosesDesdeFuera()
    {
        Assert.Null(Programa.Ejecutar("> Licarion.Rezar(-3)"));
        // Rezar with a negative argument turns him to face left, and while he prays he ignores
        // horizontal input.
        Assert.Equal((Player.PlayerState.Rezando, "T Rezar", -1f), (heroe.nuevoEstado, Estado("Licarion"), heroe.transform.localScale.x));
        Jugar(5, "Horizontal=1");
        Assert.Equal(0f, cuerpo.velocity.x);

        Programa.Ejecutar("> Licarion.DejarDeRezar()");
        Assert.Equal((Player.PlayerState.Quieto, "Idle"), (heroe.nuevoEstado, Estado("Licarion")));

        foreach (string dios in new[] { "Demeter", "Atenea", "Poseidon", "Hefesto", "Zeus" }) gods.GodEncounter(dios);
        // Meeting Hefesto or Zeus here raises none of the favours checked, while each of the other
        // three rises to 1.
        Assert.Equal((1, 1, 1, 0), (gods.favorDemeter, gods.favorAtenea, gods.favorPoseidon, gods.favorHefesto));
    }

    [Fact]
    public void Trabajo14_CinematicaYDialogo()
    {
        heroe.enCinematica = true;
        Jugar(5, "Horizontal=1");
        // In a cutscene his movement input is ignored.
        Assert.Equal(("Idle", 0f), (Estado("Licarion"), cuerpo.velocity.x));

        Characters aldeano = De<Characters>("Aldeano");
        aldeano.enCinematica = true;
        aldeano.Hablar(1);
        Jugar(3);
        string linea = "Cuidado con los esqueletos: el escudo aguanta, pero cansa.";
        TextMeshProUGUI texto = De<TextMeshProUGUI>("Texto de Aldeano");
        Assert.Equal(("Aldeano", linea[..2]), (De<TextMeshProUGUI>("Locutor de Aldeano").text, texto.text));
        Jugar(1, "Jump");
        // Three frames show only the first two letters; Jump completes the line at once and clears
        // hablando.
        Assert.Equal((linea, false), (texto.text, aldeano.hablando));
        aldeano.NoHablar();
        Assert.False(GameObject.Find("Globo de Aldeano") != null);

        // During the cutscene, mover drives the villager: Derecha gives a speed of 1.5, and
        // Ninguno stops it.
        aldeano.mover = Characters.Mover.Derecha;
        Jugar(3);
        Assert.Equal(1.5f, aldeano.GetComponent<Rigidbody2D>().velocity.x);
        aldeano.mover = Characters.Mover.Ninguno;
        Jugar(1);
        Assert.Equal(0f, aldeano.GetComponent<Rigidbody2D>().velocity.x);
    }
}
