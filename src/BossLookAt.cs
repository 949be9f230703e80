/*
 * Turns the object toward a target each frame while pinning its X and Z rotation to fixed angles.
 */
using UnityEngine;

public class BossLookAt : MonoBehaviour
{
    [Tooltip("Look at this transform")]
    public Transform m_LookAt;
    [Tooltip("Lock the camera's X rotation to this value (in angles)")]
    public float m_RotationX;
    [Tooltip("Lock the camera's Z rotation to this value (in angles)")]
    public float m_RotationZ;

    void Update()
    {
        transform.LookAt(m_LookAt);
        Vector3 camRot = transform.rotation.eulerAngles;
        // Only the yaw from LookAt is kept, so the object turns sideways toward the target without
        // tilting.
        transform.rotation = Quaternion.Euler(m_RotationX, camRot.y, m_RotationZ);
    }
}
