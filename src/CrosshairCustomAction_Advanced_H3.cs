using UnityEngine;

public class CrosshairCustomAction_Advanced_H3 : CrosshairCustomAction
{
    public override void UpdateCustomAction()
    {
        CLCenterCircle cLCenterCircle = base.GetCrosshairLayer("aimCircle") as CLCenterCircle;
        if (cLCenterCircle != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A press widens the circle to 70, which then shrinks back to 0 over 0.35 s.
                cLCenterCircle.CircleRadius = 70f;
            }

            if (Input.GetMouseButtonUp(0))
            {
                cLCenterCircle.CircleRadius = 0f;
            }

            // Runs every frame, so the radius shrinks 200 units per second and never goes below
            // zero.
            cLCenterCircle.CircleRadius = Mathf.Max(0f, cLCenterCircle.CircleRadius - Time.deltaTime * 200f);
        }
    }
}
