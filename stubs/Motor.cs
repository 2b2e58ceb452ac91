// Stand-in for the Unity engine: the scene it holds and the frame loop it runs. The host (the example
// or a test) builds the scene, registers its builder and calls Avanzar to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Motor
    {
        /// <summary>Seconds of one frame before Time.timeScale.</summary>
        public static float paso = 1f / 60f;
        const double Margen = 1e-6;

        static readonly List<GameObject> escena = new List<GameObject>();
        static readonly List<Coroutine> rutinas = new List<Coroutine>();
        static readonly List<(MonoBehaviour duenio, string metodo, double hora, int frame)> invocaciones = new List<(MonoBehaviour, string, double, int)>();
        static readonly List<(Object objeto, double hora)> destrucciones = new List<(Object, double)>();
        static readonly Dictionary<int, Action> escenas = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> metodos = new Dictionary<(Type, string, int), MethodInfo>();
        static int escenaPendiente = -1;
        static double hora;
        static int frame;

        public static void RegistrarEscena(int indice, Action construir) => escenas[indice] = construir;

        /// <summary>Clears the scene and runs the builder registered for the index at once.</summary>
        public static void CargarEscena(int indice)
        {
            escenaPendiente = -1;
            foreach (GameObject g in escena.ToList()) Marcar(g);
            escena.Clear();
            rutinas.Clear();
            invocaciones.Clear();
            destrucciones.Clear();
            Physics2D.Limpiar();
            escenas[indice]();
        }

        internal static void PedirEscena(int indice) => escenaPendiente = indice;

        /// <summary>Takes an object and its children out of the scene, to be kept as a prefab.</summary>
        public static GameObject ComoPrefab(GameObject objeto)
        {
            objeto.enEscena = false;
            escena.Remove(objeto);
            foreach (Transform hijo in objeto.transform.hijos) ComoPrefab(hijo.gameObject);
            return objeto;
        }

        internal static void Agregar(GameObject objeto)
        {
            objeto.enEscena = true;
            escena.Add(objeto);
        }

        internal static IEnumerable<GameObject> Vivos() => escena.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        static bool Vivo(Component c) => c && c.gameObject.enEscena && c.gameObject.activeInHierarchy;

        public static void Avanzar(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            Input.SiguienteFrame();
            frame++;
            Time.deltaTime = paso * Time.timeScale;
            hora += Time.deltaTime;
            Time.time = (float)hora;

            List<MonoBehaviour> scripts = Vivos().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            // Awake waits for the next frame, even for a disabled script, whereas Unity calls
            // Awake at once when an active object is instantiated or the component is added.
            foreach (MonoBehaviour s in scripts.Where(s => !s.despierto).ToList())
            {
                s.despierto = true;
                Enviar(s, "Awake");
            }
            foreach (MonoBehaviour s in scripts.Where(s => !s.iniciado).ToList())
            {
                if (!Vivo(s) || !s.enabled) continue;
                s.iniciado = true;
                Enviar(s, "Start");
            }
            scripts = scripts.Where(s => s.iniciado).ToList();
            // FixedUpdate runs exactly once per frame with the frame's deltaTime, while Unity runs
            // it zero or more times per frame on its fixed timestep.
            foreach (MonoBehaviour s in scripts) if (Vivo(s) && s.enabled) Enviar(s, "FixedUpdate");
            Physics2D.Paso(Time.deltaTime);
            // No LateUpdate, OnEnable, OnDisable or OnDestroy is ever sent here, unlike Unity.
            foreach (MonoBehaviour s in scripts) if (Vivo(s) && s.enabled) Enviar(s, "Update");

            foreach (Coroutine r in rutinas.ToList())
            {
                if (r.detenida || !Vivo(r.duenio)) rutinas.Remove(r);
                else if (r.frame < frame && hora + Margen >= r.hasta) Continuar(r);
            }
            foreach (var i in invocaciones.ToList())
            {
                if (i.frame >= frame || hora + Margen < i.hora) continue;
                invocaciones.Remove(i);
                if (i.duenio) Enviar(i.duenio, i.metodo);
            }
            foreach (Animator a in Object.FindObjectsOfType<Animator>()) if (a.enabled) a.Avanzar(Time.deltaTime);
            foreach (var d in destrucciones.ToList())
            {
                if (hora + Margen < d.hora) continue;
                destrucciones.Remove(d);
                Quitar(d.objeto);
            }
            if (escenaPendiente >= 0) CargarEscena(escenaPendiente);
        }

        internal static Coroutine IniciarRutina(MonoBehaviour duenio, IEnumerator rutina)
        {
            Coroutine r = new Coroutine { duenio = duenio, rutina = rutina };
            rutinas.Add(r);
            Continuar(r);
            return r;
        }

        static void Continuar(Coroutine r)
        {
            bool sigue;
            try { sigue = r.rutina.MoveNext(); }
            catch (Exception e) { Informar(r.duenio, "coroutine", e); sigue = false; }
            if (!sigue || r.detenida)
            {
                rutinas.Remove(r);
                return;
            }
            r.frame = frame;
            // Any yielded value other than WaitForSeconds waits one frame, including a nested
            // Coroutine, which Unity instead waits on until it finishes.
            r.hasta = hora + (r.rutina.Current is WaitForSeconds w ? w.segundos : 0f);
        }

        internal static void Invocar(MonoBehaviour duenio, string metodo, float segundos) =>
            invocaciones.Add((duenio, metodo, hora + segundos, frame));

        internal static void Destruir(Object objeto, float segundos) => destrucciones.Add((objeto, hora + segundos));

        /// <summary>
        /// Destroying a Transform does nothing here; Unity also refuses it but logs an error.
        /// </summary>
        static void Quitar(Object objeto)
        {
            if (objeto is GameObject g)
            {
                g.transform.Emparentar(null);
                Marcar(g);
            }
            else if (objeto is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        static void Marcar(GameObject g)
        {
            g.destroyed = true;
            escena.Remove(g);
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform hijo in g.transform.hijos.ToList()) Marcar(hijo.gameObject);
        }

        /// <summary>Sends a message by name to every script of the object, as the engine does for
        /// trigger contacts and animation events.</summary>
        internal static void Mensaje(GameObject objeto, string metodo, params object[] argumentos)
        {
            foreach (MonoBehaviour s in objeto.components.OfType<MonoBehaviour>().ToList())
                if (Vivo(s)) Enviar(s, metodo, argumentos);
        }

        /// <summary>Calls the most derived method of that name, private or not; an IEnumerator it
        /// returns runs as a coroutine. An exception goes to the error output and the frame goes on.</summary>
        static void Enviar(MonoBehaviour s, string metodo, params object[] argumentos)
        {
            MethodInfo m = Metodo(s.GetType(), metodo, argumentos.Length);
            if (m == null) return;
            try
            {
                if (m.Invoke(s, argumentos) is IEnumerator rutina) s.StartCoroutine(rutina);
            }
            catch (TargetInvocationException e) { Informar(s, metodo, e.InnerException); }
        }

        static MethodInfo Metodo(Type tipo, string nombre, int parametros)
        {
            if (metodos.TryGetValue((tipo, nombre, parametros), out MethodInfo m)) return m;
            for (Type t = tipo; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == nombre && x.GetParameters().Length == parametros);
            return metodos[(tipo, nombre, parametros)] = m;
        }

        static void Informar(MonoBehaviour s, string metodo, Exception e) =>
            Console.Error.WriteLine($"{s.name} {s.GetType().Name}.{metodo}: {e}");

        /// <summary>Copies the object, its children and their components; serialized fields are
        /// copied and references into the original's hierarchy point at the copies.</summary>
        internal static T Instanciar<T>(T original, Vector3 posicion) where T : Object
        {
            GameObject fuente = original as GameObject ?? (original as Component).gameObject;
            Dictionary<object, object> mapa = new Dictionary<object, object>();
            GameObject copia = Copiar(fuente, null, mapa);
            foreach (KeyValuePair<object, object> par in mapa.ToList())
                if (par.Key is Component c && !(c is Transform)) CopiarCampos(c, (Component)par.Value, mapa);
            copia.transform.position = posicion;
            return (T)mapa[original];
        }

        static GameObject Copiar(GameObject fuente, Transform padre, Dictionary<object, object> mapa)
        {
            GameObject copia = new GameObject(padre == null ? fuente.name + "(Clone)" : fuente.name)
            {
                tag = fuente.tag, layer = fuente.layer, activo = fuente.activo
            };
            copia.transform.Emparentar(padre);
            copia.transform.localPosition = fuente.transform.localPosition;
            copia.transform.localScale = fuente.transform.localScale;
            mapa[fuente] = copia;
            mapa[fuente.transform] = copia.transform;
            foreach (Component c in fuente.components.Where(c => !(c is Transform)))
                mapa[c] = copia.Adjuntar((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform hijo in fuente.transform.hijos) Copiar(hijo.gameObject, copia.transform, mapa);
            return copia;
        }

        static void CopiarCampos(Component origen, Component destino, Dictionary<object, object> mapa)
        {
            // Every public or SerializeField instance field is copied whatever its type, including
            // readonly fields and dictionaries, which keep the same reference. Unity copies only
            // serializable fields and leaves the others at the values their initializers give.
            for (Type t = origen.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(destino, Reasignar(f.GetValue(origen), mapa));
        }

        static object Reasignar(object valor, Dictionary<object, object> mapa)
        {
            if (valor == null) return null;
            if (mapa.TryGetValue(valor, out object copia)) return copia;
            if (valor is Array a)
            {
                Array nuevo = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) nuevo.SetValue(Reasignar(a.GetValue(i), mapa), i);
                return nuevo;
            }
            if (valor is IList lista && valor.GetType().IsGenericType)
            {
                IList nueva = (IList)Activator.CreateInstance(valor.GetType());
                foreach (object x in lista) nueva.Add(Reasignar(x, mapa));
                return nueva;
            }
            return valor;
        }
    }
}
