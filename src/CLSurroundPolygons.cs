using UnityEngine;

/// <summary>
/// Crosshair layer whose object is the container of the surrounding polygons, turned by LayerAngle
/// degrees around Z.
/// </summary>
public class CLSurroundPolygons : CrosshairLayer
{
    public float LayerAngle;

    void LateUpdate()
    {
        transform.localEulerAngles = new Vector3(0f, 0f, LayerAngle);
    }
}
