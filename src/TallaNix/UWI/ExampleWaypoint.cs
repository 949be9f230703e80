using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// Only the position at Start is passed, as a value, so later movement of this object is not
    /// handed to the waypoint.
    /// </summary>
    public class ExampleWaypoint : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            //Creates a default Waypoint on this world position
            UltimateWaypointIndicator.Instance.CreateWaypoint(transform.position);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
