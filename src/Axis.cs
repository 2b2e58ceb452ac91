using UnityEngine;

/// <summary>
/// Reads a gamepad axis as buttons: Press is true on the frame the axis passes half way, Left and
/// Right while it stays past half way to that side.
/// </summary>
public class Axis
{
    public static readonly Axis RT = new Axis("RT");
    public static readonly Axis LeftStick = new Axis("Horizontal");

    const float umbral = 0.5f;
    private readonly string nombre;
    private bool pasadoAntes;

    Axis(string nombre)
    {
        this.nombre = nombre;
    }

    public bool Press()
    {
        bool pasado = Input.GetAxis(nombre) > umbral;
        bool pulsado = pasado && !pasadoAntes;
        pasadoAntes = pasado;
        return pulsado;
    }

    public bool Left()
    {
        return Input.GetAxis(nombre) < -umbral;
    }

    public bool Right()
    {
        return Input.GetAxis(nombre) > umbral;
    }
}
