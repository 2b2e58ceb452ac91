/*
 * Tests the basic character controller's ground detection, coyote time and jump buffer, the audio
 * sources created for sounds, and the names and dialogue lines the game master loads from data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 26 to 28.</summary>
public class PruebasDelResto : PruebaDelNivel
{
    [Fact]
    public void Trabajo26_ElControladorBasicoDetectaSueloConTiempoDeCoyoteYGuardaElSalto()
    {
        BasicCharacterController2D basico = De<BasicCharacterController2D>("Ciudadano");
        Assert.Equal((true, true), (basico.detectaSuelo2, basico.puedeSaltar));

        // Up held: the one-way platform lets the citizen drop through to the ground.
        Jugar(12, "UpArrow");
        // After 12 steps the citizen is off the ground but can still jump, which is the coyote
        // window.
        Assert.Equal((false, true), (basico.detectaSuelo2, basico.puedeSaltar));
        Jugar(6, "UpArrow");
        // Six steps later (18 in total) the coyote window has closed.
        Assert.False(basico.puedeSaltar);
        Jugar(10, "UpArrow");
        Assert.Equal((true, true, 0.9f), (basico.detectaSuelo2, basico.puedeSaltar, basico.transform.position.y));

        // The test reads the controller's inputBuffer field through Campo so it can watch entries
        // arrive and leave.
        Queue<string> guardados = (Queue<string>)Campo(basico, "inputBuffer");
        Jugar(1, "Jump");
        Assert.Single(guardados);
        Jugar(11, "Jump");
        // Holding Jump for twelve steps still leaves one entry, so a held press is stored once.
        Assert.Single(guardados);
        Jugar(1);
        // The first step without Jump empties the buffer.
        Assert.Empty(guardados);
    }

    [Fact]
    public void Trabajo27_CadaSonidoSuenaDondeSeCreaYSeVaAlAcabar()
    {
        Colocar(heroe, 2f);
        Jugar(3, "Fire 2");
        AudioSource escudo = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip.name == "Escudo");
        // The shield sound plays at the hero's x of 2, with pitch 1 and volume 0.8.
        Assert.Equal((true, 1f, 0.8f, 2f), (escudo.isPlaying, escudo.pitch, escudo.volume, escudo.transform.position.x));
        Jugar(20, "Fire 2");
        // Unity's overloaded bool conversion is false for a destroyed object, so the source has
        // been removed once the sound ended.
        Assert.False(escudo);

        De<Jarrones>("Jarron de Magia").Romper();
        AudioSource rotura = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip.name == "Rotura");
        // The break sound's pitch may vary, but only within 0.9 to 1.1.
        Assert.InRange(rotura.pitch, 0.9f, 1.1f);
    }

    [Fact]
    public void Trabajo28_LosNombresYLasLineasSalenDeLosDatos()
    {
        GameMaster gm = De<GameMaster>("Game Master");
        Assert.Equal(27, gm.nombres.lista.Length);
        Assert.Equal(("Licarion", "Aldeano", "Fantasma"), (gm.nombres.lista[0].nombre, gm.nombres.lista[20].nombre, gm.nombres.lista[26].nombre));

        gm.velocidadDeDialogos = 0f;
        Characters aldeano = De<Characters>("Aldeano");
        aldeano.Hablar(2);
        // With dialogue speed at zero, Hablar(2) fills the speaker label and the line right away,
        // and hablando is already false.
        Assert.Equal(("Aldeano", gm.dialogos.lista[2].textoDelDialogo, false), (De<TMPro.TextMeshProUGUI>("Locutor de Aldeano").text, De<TMPro.TextMeshProUGUI>("Texto de Aldeano").text, aldeano.hablando));
        Assert.StartsWith("Reza en el templo", gm.dialogos.lista[2].textoDelDialogo);
    }
}
