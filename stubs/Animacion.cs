// Stand-in for the Unity engine's Animator: states with a clip length, an exit state and animation
// events, as the controller asset describes them; no curves are sampled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Clip
        {
            public float duracion;
            public string salida;
            public (float tiempo, string metodo)[] eventos;
        }

        internal readonly Dictionary<string, Clip> estados = new Dictionary<string, Clip>();
        internal string inicial;

        /// <summary>Adds a state; the first one added is the default state.</summary>
        public RuntimeAnimatorController Estado(string nombre, float duracion, string salida = null, params (float tiempo, string metodo)[] eventos)
        {
            inicial ??= nombre;
            estados[nombre] = new Clip { duracion = duracion, salida = salida, eventos = eventos };
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string nombre;
        public readonly float normalizedTime;
        public readonly float length;

        internal AnimatorStateInfo(string nombre, float normalizedTime, float length)
        {
            this.nombre = nombre;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public bool IsName(string name) => nombre == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        string actual;
        float tiempo;
        readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        string Actual => actual ??= runtimeAnimatorController?.inicial;

        /// <summary>The current state's name, for the host to print.</summary>
        public string estadoActual => Actual;

        RuntimeAnimatorController.Clip Clip =>
            Actual != null && runtimeAnimatorController.estados.TryGetValue(Actual, out var clip) ? clip : null;

        public void Play(string stateName)
        {
            if (stateName != Actual) Ir(stateName, 0f);
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Ir(stateName, fixedTime);

        void Ir(string estado, float desde)
        {
            if (runtimeAnimatorController == null || !runtimeAnimatorController.estados.ContainsKey(estado))
            {
                Console.Error.WriteLine($"Animator of {name}: there is no state {estado}");
                return;
            }
            actual = estado;
            tiempo = desde;
        }

        public void SetBool(string name, bool value) => parametros[name] = value;
        public void SetFloat(string name, float value) => parametros[name] = value;
        public void SetTrigger(string name) => parametros[name] = true;
        public bool GetBool(string name) => parametros.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => parametros.TryGetValue(name, out object v) && v is float f ? f : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = Clip;
            return new AnimatorStateInfo(Actual, clip == null ? 0f : tiempo / clip.duracion, clip?.duracion ?? 0f);
        }

        /// <summary>Advances the clip, sends the events it passes and follows the exit at its end.</summary>
        internal void Avanzar(float dt)
        {
            var clip = Clip;
            if (clip == null) return;
            string estado = actual;
            float antes = tiempo;
            tiempo += dt;
            foreach (var e in clip.eventos)
            {
                if (e.tiempo < antes || e.tiempo >= tiempo) continue;
                Motor.Mensaje(gameObject, e.metodo);
                if (actual != estado || !this) return;
            }
            if (clip.salida != null && tiempo >= clip.duracion) Ir(clip.salida, 0f);
        }
    }
}
