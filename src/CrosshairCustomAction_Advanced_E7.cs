/*
 * Turns the sidePolygons layer in 45-degree steps while the left mouse button is clicked or held,
 * easing each step in at 300 degrees per second.
 */
using UnityEngine;

public class CrosshairCustomAction_Advanced_E7 : CrosshairCustomAction
{
    private float addAngle;

    public override void UpdateCustomAction()
    {
        CLSurroundPolygons sidePolygons = GetCrosshairLayer("sidePolygons") as CLSurroundPolygons;
        if (sidePolygons != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A new click first snaps any unfinished turn into place, then queues a fresh 45
                // degrees.
                sidePolygons.LayerAngle += addAngle;
                addAngle = 45f;
            }

            if (Input.GetMouseButton(0) && addAngle == 0f)
            {
                addAngle = 45f;
            }

            if (addAngle > 0f)
            {
                float step = Mathf.Min(Time.deltaTime * 300f, addAngle);
                sidePolygons.LayerAngle += step;
                addAngle -= step;
            }
        }
    }
}
