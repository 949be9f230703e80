using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// World-side half of an on-screen waypoint. It registers with the indicator's waypoint panel,
    /// which draws its icon and title while this object lives and is active.
    /// </summary>
    public class WaypointWorldMarker : MonoBehaviour
    {
        public WaypointMarkerProperties WaypointProperties = new WaypointMarkerProperties();

        /// <summary>
        /// The panel that draws this marker's UI.
        /// </summary>
        public WaypointPanelManager waypointPanelManager { get; set; }

        void Start()
        {
            Setup();
        }

        void Setup()
        {
            if (waypointPanelManager == null && UltimateWaypointIndicator.Instance != null)
                waypointPanelManager = UltimateWaypointIndicator.Instance.waypointPanelManager;
        }

        void Update()
        {
            // Retried every frame until a panel is found; AddWaypoint ignores markers it already has.
            if (waypointPanelManager == null)
            {
                Setup();
                return;
            }
            waypointPanelManager.AddWaypoint(this);
        }
    }
}
