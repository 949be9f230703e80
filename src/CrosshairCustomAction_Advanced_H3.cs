/*
 * Pulses the aimCircle layer on left click: the radius jumps to 70 and shrinks at 200 units per
 * second, reaching zero after 0.35 seconds.
 */
using UnityEngine;

public class CrosshairCustomAction_Advanced_H3 : CrosshairCustomAction
{
    public override void UpdateCustomAction()
    {
        CLCenterCircle aimCircle = GetCrosshairLayer("aimCircle") as CLCenterCircle;
        if (aimCircle != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                aimCircle.CircleRadius = 70f;
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Releasing the button snaps the radius to zero at once.
                aimCircle.CircleRadius = 0f;
            }

            aimCircle.CircleRadius = Mathf.Max(0f, aimCircle.CircleRadius - Time.deltaTime * 200f);
        }
    }
}
