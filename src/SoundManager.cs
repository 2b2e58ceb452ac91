using UnityEngine;

/// <summary>
/// Plays a Sonido on an object of its own at a point; the object is gone when the clip ends.
/// </summary>
public static class SoundManager
{
    public static void CrearSonido(Sonido sonido, Vector3 posicion, bool variarTono = false)
    {
        GameObject objeto = new GameObject("Sonido " + sonido.clip.name);
        objeto.transform.position = posicion;

        AudioSource fuente = objeto.AddComponent<AudioSource>();
        fuente.clip = sonido.clip;
        // Swings, hits and broken jars vary the pitch a little so repeats do not sound the same.
        fuente.pitch = variarTono ? sonido.tono * Random.Range(0.9f, 1.1f) : sonido.tono;
        fuente.volume = sonido.volumen;
        fuente.Play();

        Object.Destroy(objeto, sonido.clip.length);
    }
}
