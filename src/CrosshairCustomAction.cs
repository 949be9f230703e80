using UnityEngine;

/// <summary>
/// Scripted behaviour of a crosshair: runs UpdateCustomAction every frame and reaches the
/// crosshair's layers (CrosshairLayer objects under it) by name.
/// </summary>
public abstract class CrosshairCustomAction : MonoBehaviour
{
    void Update()
    {
        UpdateCustomAction();
    }

    public abstract void UpdateCustomAction();

    /// <summary>
    /// The layer under this crosshair whose object is named layerName, or null.
    /// </summary>
    public CrosshairLayer GetCrosshairLayer(string layerName)
    {
        foreach (CrosshairLayer layer in GetComponentsInChildren<CrosshairLayer>(true))
        {
            if (layer.name == layerName) return layer;
        }
        return null;
    }
}
