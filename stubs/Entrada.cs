// Stand-in for the Unity engine's input: the host sets what is held; each frame reads it once.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, E, R, UpArrow, Alpha1, Alpha2, Alpha3, Joystick1Button5 }

    public static class Input
    {
        /// <summary>What the host holds down; read at the start of each frame.</summary>
        public static readonly HashSet<string> botones = new HashSet<string>();
        public static readonly HashSet<KeyCode> teclas = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> ejes = new Dictionary<string, float>();
        public static string[] joysticks = new string[0];

        static HashSet<string> botonesAntes = new HashSet<string>(), botonesAhora = new HashSet<string>();
        static HashSet<KeyCode> teclasAntes = new HashSet<KeyCode>(), teclasAhora = new HashSet<KeyCode>();
        static Dictionary<string, float> ejesAhora = new Dictionary<string, float>();

        internal static void SiguienteFrame()
        {
            botonesAntes = botonesAhora;
            botonesAhora = new HashSet<string>(botones);
            teclasAntes = teclasAhora;
            teclasAhora = new HashSet<KeyCode>(teclas);
            ejesAhora = new Dictionary<string, float>(ejes);
        }

        public static bool GetButton(string buttonName) => botonesAhora.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => botonesAhora.Contains(buttonName) && !botonesAntes.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !botonesAhora.Contains(buttonName) && botonesAntes.Contains(buttonName);
        public static bool GetKey(KeyCode key) => teclasAhora.Contains(key);
        public static bool GetKeyDown(KeyCode key) => teclasAhora.Contains(key) && !teclasAntes.Contains(key);
        /// <summary>
        /// Unity smooths GetAxis and throws for an axis name not defined in its input settings;
        /// this stub returns the held value unsmoothed, or 0 for an unset name, so GetAxisRaw below
        /// gives the same value.
        /// </summary>
        public static float GetAxis(string axisName) => ejesAhora.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static string[] GetJoystickNames() => (string[])joysticks.Clone();
    }
}
