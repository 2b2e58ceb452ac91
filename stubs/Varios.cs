// Stand-in for the Unity engine (UnityEngine): time, screen, random numbers, resources, JSON, and the
// components that only keep values for the host to read (no renderer, sound device or particles).
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1f;
    }

    /// <summary>Set by the host; 1080 unless set.</summary>
    public static class Screen
    {
        public static int height = 1080;
    }

    public static class Random
    {
        static readonly System.Random generador = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)generador.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>Editor drawing; draws nothing here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public class Sprite : Object { }
    public class Material : Object { }

    public class AudioClip : Object
    {
        public float length;
    }

    public class TextAsset : Object
    {
        public readonly string text;
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads a text asset from the Resources folder copied beside the built program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string carpeta = Path.Combine(System.AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string archivo = Directory.Exists(carpeta)
                ? Directory.GetFiles(carpeta, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (archivo == null || typeof(T) != typeof(TextAsset)) return null;
            return new TextAsset(File.ReadAllText(archivo)) { name = Path.GetFileName(path) } as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) =>
            JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>No sound device: Play only marks the source as playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}
