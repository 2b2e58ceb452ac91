/*
 * Groups a clip with tono and volumen values, passed as one sound to SoundManager.CrearSonido.
 */
using UnityEngine;

[System.Serializable]
public class Sonido
{
    public AudioClip clip;
    public float tono;
    public float volumen;
}
