/*
 * Moves the object with keyboard axes relative to the main camera. When a sphere is set, it also
 * snaps the object onto that sphere's surface and aligns its up axis with the surface normal.
 */
using UnityEngine;
using Cinemachine.Utility;

public class PlayerMoveOnSphere : MonoBehaviour
{
    public float speed = 5.0f;
    public bool rotatePlayer = true;
    public float rotationDamping = 0.5f;
    public SphereCollider Sphere;

    // Update is called once per frame
    void Update()
    {
        // Get the JumpShot input controls
        var move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        if (move.magnitude > 0)
        {
            // Transform input into world space controls
            move = Camera.main.transform.rotation * move;
            if (move.magnitude > 0.001f)
            {
                transform.position += move * (speed * Time.deltaTime);

                if (rotatePlayer)
                {
                    // The damper gives the fraction of the remaining turn to close this frame, so
                    // rotationDamping sets how quickly the facing eases in.
                    var blend = Cinemachine.Utility.Damper.Damp(1, rotationDamping, Time.deltaTime);
                    var desired = Quaternion.LookRotation(move.normalized, transform.up);
                    transform.rotation = Quaternion.Slerp(transform.rotation, desired, blend);
                }
            }
        }
        if (Sphere != null)
        {
            var dir = transform.position - Sphere.transform.position;
            dir = dir.normalized;
            var targetForward = transform.forward.ProjectOntoPlane(dir);
            // Half the local Y scale is added to the radius, so with radius 10 and scale 2 the
            // center sits 11 units from the sphere's center.
            transform.position = Sphere.transform.position + dir * (Sphere.radius + transform.localScale.y / 2);
            transform.rotation = Quaternion.LookRotation(targetForward, dir);
        }
    }
}
