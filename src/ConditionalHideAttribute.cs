using UnityEngine;

/// <summary>
/// Hides a field in the inspector by the value of another field. The inspector is the engine's, so
/// this class only keeps the arguments for it.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class ConditionalHideAttribute : PropertyAttribute
{
    public string campoCondicional;
    public bool ocultarEnInspector;
    public bool inverso;

    public ConditionalHideAttribute(string campoCondicional, bool ocultarEnInspector = false, bool inverso = false)
    {
        this.campoCondicional = campoCondicional;
        this.ocultarEnInspector = ocultarEnInspector;
        this.inverso = inverso;
    }
}
