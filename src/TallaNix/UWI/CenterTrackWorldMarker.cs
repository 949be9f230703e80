using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// World-side target for a center-track arrow. It registers with the indicator's waypoint panel
    /// and gets one CenterTrackMarkerUI.
    /// </summary>
    public class CenterTrackWorldMarker : MonoBehaviour
    {
        /// <summary>
        /// Reference to waypoint panel manager so that it knows where to dock icon on HUD compass
        /// </summary>
        public WaypointPanelManager waypointPanelManager { get; set; }

        CenterTrackMarkerUI markerUI;

        public CenterTrackMarkerProperties centerTrackProperties;

        // Start is called before the first frame update
        void Start()
        {
            Setup();

            //Add this object to list of active waypoint markers
            if (waypointPanelManager != null)
            {
                waypointPanelManager.AddCenterTrackMarker(this);
            }
        }

        void Setup()
        {
            if (UltimateWaypointIndicator.Instance != null)
            {
                waypointPanelManager = UltimateWaypointIndicator.Instance.waypointPanelManager;
            }
        }
        // Update is called once per frame
        void Update()
        {
            if (waypointPanelManager == null)
            {
                Setup();
                return;
            }
            if (waypointPanelManager != null && markerUI == null)     //Has not created UI? then, create UI; the null check is to prevent accidental double initialization
            {
                //Create Centertracking UIin waypointmanager
                markerUI = waypointPanelManager.CreateCenterTrackUI(this);
            }
        }

        private void OnDestroy()
        {
            // Unregisters from the panel so its list no longer holds this marker.
            if (waypointPanelManager != null)
            {
                waypointPanelManager.removeCenterTrackMarker(this);
            }
        }
    }
}
