using UnityEngine;

/// <summary>
/// A named part of a crosshair (the name is its GameObject's), found by CrosshairCustomAction.GetCrosshairLayer.
/// </summary>
public abstract class CrosshairLayer : MonoBehaviour
{
}
