/*
 * Rotates the object each frame so that its forward axis points at an aim target.
 */
using UnityEngine;

public class PointAtAimTarget : MonoBehaviour
{
    [Tooltip("This object represents the aim target.  We always point toeards this")]
    public Transform AimTarget;

    void Update()
    {
        if (AimTarget == null)
            return;

        var dir = AimTarget.position - transform.position;
        // Offsets under 0.1 units are skipped, because their direction is unstable.
        if (dir.sqrMagnitude > 0.01f)
            transform.rotation = Quaternion.LookRotation(dir);
    }
}
