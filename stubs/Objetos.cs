// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        /// <summary>
        /// Only this bool conversion treats a destroyed object as missing; == and != compare
        /// references here, while Unity also makes a destroyed object compare equal to null.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static void Destroy(Object obj, float t = 0f) => Motor.Destruir(obj, t);

        /// <summary>
        /// The rotation argument is ignored; Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Motor.Instanciar(original, position);

        public static T[] FindObjectsOfType<T>() where T : Object
            => Motor.Vivos().SelectMany(g => g.components).OfType<T>().ToArray();

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag is set that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool activo = true;
        internal bool enEscena;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Adjuntar(transform);
            Motor.Agregar(this);
        }

        public bool activeInHierarchy => activo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activo = value;

        public T AddComponent<T>() where T : Component, new() => (T)Adjuntar(new T());

        internal Component Adjuntar(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Matches the whole name only; Unity also accepts a hierarchy path with '/' separators.
        /// </summary>
        public static GameObject Find(string name) => Motor.Vivos().FirstOrDefault(g => g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Motor.Vivos().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Motor.Vivos().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, iniciado;

        public Coroutine StartCoroutine(IEnumerator routine) => Motor.IniciarRutina(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.detenida = true; }
        public void Invoke(string methodName, float time) => Motor.Invocar(this, methodName, time);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Transform padre;
        internal readonly List<Transform> hijos = new List<Transform>();

        /// <summary>Setting it keeps the world position and scale, as the engine's parent setter does.</summary>
        public Transform parent
        {
            get => padre;
            set
            {
                Vector3 posicion = position, escala = lossyScale;
                Emparentar(value);
                position = posicion;
                localScale = Dividir(escala, value == null ? Vector3.one : value.lossyScale);
            }
        }

        internal void Emparentar(Transform nuevo)
        {
            padre?.hijos.Remove(this);
            padre = nuevo;
            nuevo?.hijos.Add(this);
        }

        public Vector3 lossyScale => padre == null ? localScale : Vector3.Scale(padre.lossyScale, localScale);

        public Vector3 position
        {
            get => padre == null ? localPosition : padre.position + Vector3.Scale(padre.lossyScale, localPosition);
            set => localPosition = padre == null ? value : Dividir(value - padre.position, padre.lossyScale);
        }

        static Vector3 Dividir(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour duenio;
        internal IEnumerator rutina;
        internal double hasta;
        internal int frame;
        internal bool detenida;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float segundos;
        public WaitForSeconds(float seconds) { segundos = seconds; }
    }

    public class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
