/*
 * A free-flying camera. Each frame, keys move it along its own axes (WASD or arrows, Q and E) or
 * along world up and down (R and F, Page Up and Page Down). Shift multiplies the speed, and the
 * scroll wheel changes movementSpeed. While the middle mouse button is held, the mouse turns the
 * camera and the cursor is hidden and locked. Disabling the component releases the cursor.
 */
using Cinemachine;
using UnityEngine;

public class FreeCam : MonoBehaviour
{
    public float movementSpeed = 10.0f;             // Regular speed
    public float fastMovementMultiplier = 5.0f;     // Lshift multiplier
    public float freeLookSensitivity = 3.0f;        // Mouse sensitivity while looking.
    public float zoomSensitivity = 10.0f;           // Scrollwheel zoom speed 
    public float fastZoomSensitivity = 50.0f;       // Lshift zoom speed

    private bool looking = false;

    private void Update()
    {
        // Shift multiplies the base speed. With the defaults, 10 × 5 = 50 units per second.
        var speed = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) ? movementSpeed * fastMovementMultiplier : movementSpeed;

        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            // Every move is scaled by Time.deltaTime, so speeds are in units per second.
            transform.position = transform.position + (-transform.right * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            transform.position = transform.position + (transform.right * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            transform.position = transform.position + (transform.forward * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            transform.position = transform.position + (-transform.forward * speed * Time.deltaTime);
        }
        // Q and E move along the camera's own up axis, while R and F use world up.
        if (Input.GetKey(KeyCode.Q))
        {
            transform.position = transform.position + (transform.up * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.E))
        {
            transform.position = transform.position + (-transform.up * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.PageUp))
        {
            transform.position = transform.position + (Vector3.up * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.PageDown))
        {
            transform.position = transform.position + (-Vector3.up * speed * Time.deltaTime);
        }


        if (looking)
        {
            // Mouse X turns yaw and inverted Mouse Y turns pitch. Roll is set to zero, and pitch
            // has no limit.
            float newRotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * freeLookSensitivity;
            float newRotationY = transform.localEulerAngles.x - Input.GetAxis("Mouse Y") * freeLookSensitivity;
            transform.localEulerAngles = new Vector3(newRotationY, newRotationX, 0f);
        }

        float axis = Input.GetAxis("Mouse ScrollWheel");
        if (axis != 0)
        {
            // Each scroll step adds axis × 10 to the speed, kept between 0 and 100. A step of 0.1
            // adds 1.
            movementSpeed = Mathf.Clamp(movementSpeed + axis * 10f, 0f, 100f);
        }

        // Looking lasts from the press of the middle button until its release.
        if (Input.GetKeyDown(KeyCode.Mouse2))
        {
            StartLooking();
        }
        else if (Input.GetKeyUp(KeyCode.Mouse2))
        {
            StopLooking();
        }
    }

    /// <summary>
    /// Releases the cursor so it does not stay hidden and locked after the component is disabled.
    /// </summary>
    void OnDisable()
    {
        StopLooking();
    }

    public void StartLooking()
    {
        looking = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void StopLooking()
    {
        looking = false;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
