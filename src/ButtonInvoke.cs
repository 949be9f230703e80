/*
 * A PropertyAttribute that only stores a method name, an optional argument, a DisplayIn choice of
 * play mode, edit mode or both, and an optional label, all fixed when it is constructed.
 */
using UnityEngine;

public class ButtonInvoke : PropertyAttribute
{
    public readonly string customLabel;
    public readonly string methodName;
    public readonly object methodParameter;
    public readonly DisplayIn displayIn;

    public ButtonInvoke(string methodName, object methodParameter = null, DisplayIn displayIn = DisplayIn.PlayAndEditModes, string customLabel = "")
    {
        this.methodName = methodName;
        this.methodParameter = methodParameter;
        this.displayIn = displayIn;
        this.customLabel = customLabel;
    }
    public enum DisplayIn { PlayMode, EditMode, PlayAndEditModes }
}
