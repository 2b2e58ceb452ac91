// Stand-in for the engine's scene manager and Windows namespace, and for the UI, TextMeshPro,
// Cinemachine and URP packages: only the members the scripts use, keeping their values.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads at the end of the frame, with the builder the host registered.</summary>
        public static void LoadScene(int sceneBuildIndex) => Motor.PedirEscena(sceneBuildIndex);
    }
}

namespace UnityEngine.Windows
{
    internal static class Espacio { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        [SerializeField] float relleno = 1f;
        public Color color = Color.white;
        public float fillAmount { get => relleno; set => relleno = Mathf.Clamp(value, 0f, 1f); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens;
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour { }
    public class VolumeComponent : Object { }

    public class ClampedFloatParameter
    {
        public float value;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : UnityEngine.Rendering.VolumeComponent
    {
        public UnityEngine.Rendering.ClampedFloatParameter saturation = new UnityEngine.Rendering.ClampedFloatParameter();
    }

    public class Vignette : UnityEngine.Rendering.VolumeComponent { }
}
