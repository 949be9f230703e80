/*
 * First-person demo controller. Each frame Update checks the ground, handles jumping, turns the
 * main camera from mouse movement, and casts a 2-unit ray forward so a click presses any
 * ExampleButtonInterface it hits. FixedUpdate sets the rigidbody velocity from the movement axes,
 * relative to the camera's heading.
 */
using UnityEngine;

namespace TallaNix.UWI
{
    public class ExamplePlayerController : MonoBehaviour
    {
        public float walkSpeed = 5;
        public float sensitivity = 2;

        private float y, x;

        private Rigidbody rb;

        public bool grounded;

        private Camera cam;

        // Use this for initialization
        void Start()
        {
            Cursor.lockState = CursorLockMode.Locked;
            rb = GetComponent<Rigidbody>();
            cam = Camera.main;
        }

        // Update is called once per frame
        void Update()
        {
            // The ray length grows with the camera's height, so a local y of 1.6 gives a 2.1-unit
            // ground check.
            grounded = Physics.Raycast(rb.transform.position, Vector3.down, Camera.main.transform.localPosition.y + 0.5f);

            if (Input.GetKey(KeyCode.Space) && grounded)
            {
                // Replaces only the vertical velocity and keeps the horizontal motion.
                rb.linearVelocity = new Vector3(rb.linearVelocity.x, 5, rb.linearVelocity.z);
            }

            Look();

            RaycastHit hit = new RaycastHit();
            if(Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 2))
            {
                ExampleButtonInterface button = hit.collider.GetComponent<ExampleButtonInterface>();
                if(button != null && Input.GetKeyDown(KeyCode.Mouse0))
                {
                    button.OnButtonPress();
                }
            }
        }

        private void Look()
        {
            x -= Input.GetAxisRaw("Mouse Y") * sensitivity;
            // The clamp stops the pitch at straight up and straight down, so the view cannot flip
            // over.
            x = Mathf.Clamp(x, -90, 90);

            // Yaw is not bounded and simply accumulates.
            y += Input.GetAxisRaw("Mouse X") * sensitivity;

            Camera.main.transform.localRotation = Quaternion.Euler(x, y, 0);
        }

        private void FixedUpdate()
        {
            Movement();
        }

        private void Movement()
        {
            // x holds forward input and y holds strafe input. Normalizing keeps diagonals from
            // being faster: full forward plus full right gives about 3.54 on each axis at
            // walkSpeed 5.
            var targetVelocity = new Vector2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal")).normalized * walkSpeed;
            // (-right.z, 0, right.x) is the camera's right vector turned 90 degrees about the
            // vertical, which is its flat forward; right (1,0,0) gives (0,0,1). The current
            // vertical velocity is kept so gravity and jumps are not cancelled.
            Vector3 velo = new Vector3(-Camera.main.transform.right.z, 0, Camera.main.transform.right.x) * targetVelocity.x + Camera.main.transform.right * targetVelocity.y + Vector3.up * rb.linearVelocity.y;
            rb.linearVelocity = velo;
        }
    }
}
