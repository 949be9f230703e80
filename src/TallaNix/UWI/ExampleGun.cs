/*
 * Demo input handler. A left click launches a copy of the selected marker prefab from shootPoint,
 * and Tab toggles the canvas. R destroys every found waypoint, compass and center-track marker
 * object. E and Q step the selection, and UI_Elements shows the entry matching it.
 */
using UnityEngine;

namespace TallaNix.UWI
{
    public class ExampleGun : MonoBehaviour
    {
        public Transform shootPoint;

        public GameObject _Canvas;

        public Rigidbody[] markers;

        public GameObject[] UI_Elements;

        public int current;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Shoot();
            }

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                _Canvas.gameObject.SetActive(!_Canvas.activeInHierarchy);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                // The whole GameObject is destroyed, so each marker's own OnDestroy still runs.
                WaypointWorldMarker[] waypoints = FindObjectsOfType<WaypointWorldMarker>();
                foreach(WaypointWorldMarker w in waypoints)
                {
                    if(w != null)
                    Destroy(w.gameObject);
                }

                CompassWorldMarker[] compasses = FindObjectsOfType<CompassWorldMarker>();
                foreach (CompassWorldMarker w in compasses)
                {
                    if (w != null)
                        Destroy(w.gameObject);
                }

                CenterTrackWorldMarker[] centers = FindObjectsOfType<CenterTrackWorldMarker>();
                foreach (CenterTrackWorldMarker w in centers)
                {
                    if (w != null)
                        Destroy(w.gameObject);
                }
            }
            if (Input.GetKeyDown(KeyCode.E))
                current++;
            if (Input.GetKeyDown(KeyCode.Q))
                current--;

            // With 3 markers, current stays within 0 to 2, so pressing E at 2 leaves it at 2.
            current = Mathf.Clamp(current, 0, markers.Length - 1);

            for(int i = 0; i < UI_Elements.Length; i++)
            {
                UI_Elements[i].SetActive(false);
            }

            // If UI_Elements has fewer entries than markers, a higher selection leaves every
            // element hidden.
            if (current < UI_Elements.Length)
            {
                UI_Elements[current].SetActive(true);
            }
        }


        private void Shoot()
        {
            // Zeroing the x and z components leaves a rotation about the vertical axis only, so
            // the spawned marker keeps the shooter's heading without its pitch.
            Quaternion newRot = new Quaternion(0, shootPoint.rotation.y, 0, shootPoint.rotation.w);
            Rigidbody obj = Instantiate(markers[current], shootPoint.position, newRot);
            // The force follows the full forward vector, pitch included, so aiming up throws the
            // marker upward.
            obj.AddForce(shootPoint.forward * 500);  
        }
    }
}
