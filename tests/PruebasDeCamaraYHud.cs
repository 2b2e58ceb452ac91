/*
 * Drives the level's camera and HUD through frames and direct calls, and checks what they leave
 * behind: the orthographic sizes at two screen heights, the noise amplitude from shaking, the zoom
 * animator's state and normalized time, the arrow count, stamina bar and action panel, the health
 * and magic orbs, and the shield logo's flag. The first test also reloads the level at another
 * Screen.height to see the sizes and animator states follow it.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 22 to 25: the camera and the HUD.</summary>
public class PruebasDeCamaraYHud : PruebaDelNivel
{
    [Fact]
    public void Trabajo22_TamanoSegunLaPantallaTemblorYZoom()
    {
        CinemachineShake camara = De<CinemachineShake>("CM vcam1");
        CinemachineBasicMultiChannelPerlin ruido = De<CinemachineBasicMultiChannelPerlin>("CM vcam1");
        // Both sizes equal Screen.height / 128: 1080 / 128 = 8.4375 here, and 768 / 128 = 6 after
        // the reload below.
        Assert.Equal((8.4375f, 8.4375f, "StandBy"), (De<Camera>("Main Camera").orthographicSize, De<CinemachineVirtualCamera>("CM vcam1").m_Lens.OrthographicSize, Estado("CM vcam1")));
        Assert.Same(De<Animator>("Main Camera"), De<CameraBody>("Main Camera").animator);

        camara.Shake(2f, 0.5f);
        // Twenty frames still fall inside the 0.5 s shake and 32 fall past it, so the gain goes
        // from the requested 2 back to 0; StopShake ends a shake without waiting.
        Jugar(20);
        Assert.Equal(2f, ruido.m_AmplitudeGain);
        Jugar(12);
        Assert.Equal(0f, ruido.m_AmplitudeGain);
        camara.Shake(2f, 0.5f);
        camara.StopShake(2f);
        Assert.Equal(0f, ruido.m_AmplitudeGain);

        camara.Acercar();
        Jugar(18);
        camara.CancelarZoom();
        // After 18 frames of zoom-in, cancelling reports ZoomOut at 0.7 and reactivating reports
        // 0.3, which is 1 - 0.7, so each switch mirrors the current position instead of restarting
        // the clip.
        AnimatorStateInfo zoom = De<Animator>("CM vcam1").GetCurrentAnimatorStateInfo(0);
        Assert.True(zoom.IsName("ZoomOut"));
        Assert.Equal(0.7f, zoom.normalizedTime, 2);
        camara.ReactivarZoom();
        Assert.Equal(0.3f, De<Animator>("CM vcam1").GetCurrentAnimatorStateInfo(0).normalizedTime, 2);
        camara.Alejar();
        Assert.Equal("ZoomOut", Estado("CM vcam1"));

        // The height is changed before reloading so that the new level is built with it; at 768
        // the animator states carry a " 768" suffix.
        Screen.height = 768;
        Nivel.Cargar();
        Jugar(1);
        Assert.Equal((6f, 6f, "StandBy 768"), (De<Camera>("Main Camera").orthographicSize, De<CinemachineVirtualCamera>("CM vcam1").m_Lens.OrthographicSize, Estado("CM vcam1")));
        De<CinemachineShake>("CM vcam1").Acercar();
        Assert.Equal("ZoomIn 768", Estado("CM vcam1"));
    }

    [Fact]
    public void Trabajo23_FlechasBarraDeAguanteYPanel()
    {
        CanvasController canvas = De<CanvasController>("Canvas");
        Image barra = De<Image>("Aguante");
        ataques.carcajActual = 7;
        estadisticas.aguanteActual = 0f;
        Jugar(1);
        Assert.Equal("7", De<TextMeshProUGUI>("Flechas").text);
        // Stamina was set to 0, yet the first frame lowers the bar by only 2/60, so the bar trails
        // the stat instead of jumping to it.
        Assert.Equal(1f - 2f / 60f, barra.fillAmount, 4);

        Jugar(30);
        Assert.Equal((0f, "EfectoEscudo"), (barra.fillAmount, Estado("Efecto Escudo")));
        Assert.Equal(0.4f, barra.color.r, 4);
        estadisticas.aguanteActual = 50f;
        Jugar(1);
        Assert.Equal(0.3f, barra.color.r, 4);

        canvas.ShowPanel(1, "Pulsa para rezar", true);
        Assert.Equal(("ShowPanelInfo", "Pulsa para rezar", "Skill 1"), (Estado("Panel"), De<TextMeshProUGUI>("Mensaje").text, De<SpriteRenderer>("Icono de Accion").sprite.name));
        canvas.ShowPanel(2, "Salta", false);
        Assert.Equal("Tecla 2", De<SpriteRenderer>("Icono de Accion").sprite.name);
        // After a controller is connected and a frame is played, the same panel shows the
        // controller icon instead of the key icon.
        Input.joysticks = new[] { "Mando" };
        Jugar(1);
        canvas.ShowPanel(2, "Salta", false);
        Assert.Equal("Boton 2", De<SpriteRenderer>("Icono de Accion").sprite.name);
        canvas.ClosePanel();
        Assert.Equal("ClosePanelInfo", Estado("Panel"));
    }

    [Fact]
    public void Trabajo24_LosOrbesSiguenLaVidaYLaMagia()
    {
        Assert.Equal(("Generar", "Generar"), (Estado("Orbe de Vida"), Estado("Orbe de Magia")));
        Jugar(20);
        Assert.Equal("Reposo", Estado("Orbe de Vida"));
        // Twenty frames let both orbs finish spawning; their animators then hold 5 health and 3
        // magic as floats, and a change in health switches the orb's state.
        Assert.Equal((5f, 3f), (De<Animator>("Vida").GetFloat("Ids"), De<Animator>("Magia").GetFloat("value")));

        estadisticas.saludActual = 4;
        Jugar(1);
        Assert.Equal(("Disminuir", 4f), (Estado("Orbe de Vida"), De<Animator>("Vida").GetFloat("Ids")));
        estadisticas.saludActual = 5;
        Jugar(1);
        Assert.Equal("Restablecer", Estado("Orbe de Vida"));
    }

    [Fact]
    public void Trabajo25_ElLogoDelEscudo()
    {
        Animator logo = De<Animator>("Logo Escudo");
        Assert.True(logo.GetBool("ShieldIsReady"));
        heroe.shieldReady = false;
        Jugar(1);
        Assert.False(logo.GetBool("ShieldIsReady"));
        De<LogoEscudo>("Logo Escudo").ResetShield();
        Jugar(1);
        Assert.True(logo.GetBool("ShieldIsReady"));
    }
}
