/*
 * Attaches a world object to the HUD compass. Setup fetches the current compass panel from
 * UltimateWaypointIndicator, and Update retries every frame until one exists. Once a panel is
 * known, the panel creates this marker's CompassWaypointUI exactly once. OnEnable and OnDisable
 * then mirror the marker's active state onto that UI. CompassProperties carries the icon, text and
 * distance settings, and it can be filled from a WaypointMarkerProperties instance.
 */
using UnityEngine;
using TMPro;

namespace TallaNix.UWI
{
    public class CompassWorldMarker : MonoBehaviour
    {
        /// <summary>
        /// Serializable, so it appears and is saved inline on the marker component.
        /// </summary>
        [System.Serializable]
        public class CompassProperties
        {
            public WAYPOINT_GRAPHICS_TYPE Type;
            public RectTransform IconPrefab;
            public Sprite Icon;
            public float IconSize = 0.5f;
            public Vector2 iconOffset = new Vector2(0, 10);
            public Color IconColor = Color.white;
            public float Rotation = 0;                      //Arrow transform's rotation, Z value
            public bool ShowDistance = false;

            //Text Parameters
            public TMP_FontAsset textMeshTextPreset;
            public Color textColor = Color.white;
            public float FontSize = 12;
            public Vector2 textOffset = new Vector2(0, -20);
            public bool UnlimitedDistance = true;
            public float MaxDistance = 100;
            public float maxDisFadingTime = 0;
            public float HideWhenCloseDistance = 0;
            public float HideFadingSmoothing = 0;
            public CompassProperties() { }
            /// <summary>
            /// Starts from the field defaults, then overwrites the shared subset from the given
            /// waypoint properties.
            /// </summary>
            public CompassProperties(WaypointMarkerProperties otherProperties)
            {
                CopySettings(otherProperties);
            }
            /// <summary>
            /// Only the fields below are overwritten. IconSize, iconOffset, textColor, FontSize and
            /// textOffset keep their current values.
            /// </summary>
            public void CopySettings(WaypointMarkerProperties otherProperties)
            {
                Type = otherProperties.onScreenGraphicsType;
                Icon = otherProperties.onScreenImage;
                IconPrefab = otherProperties.onScreenPrefab;
                IconColor = otherProperties.onScreenImageColor;
                Rotation = otherProperties.onScreenRotation;
                ShowDistance = otherProperties.showDistanceOnScreen;
                textMeshTextPreset = otherProperties.textMeshTextPreset;
                UnlimitedDistance = otherProperties.UnlimitedDistance;
                MaxDistance = otherProperties.MaxDistance;
                maxDisFadingTime = otherProperties.maxDisFadingTime;
                HideWhenCloseDistance = otherProperties.HideWhenCloseDistance;
                HideFadingSmoothing = otherProperties.HideFadingSmoothing;
            }
        }

        //This property's setting will override other property settings once this object is registered and initialized by UI Manager
        public CompassProperties compassProperties;

        /// <summary>
        /// This speceific panel where this marker belongs to drecorating on the HUD
        /// </summary>
        public CompassPanelManager compassPanelManager { get; set; }

        /// <summary>
        /// Stays null until the panel creates the UI. Update relies on that null check so the UI is
        /// built only once.
        /// </summary>
        CompassWaypointUI compassUI;
        [SerializeField] bool _commonPropertiesMenu;
        [SerializeField] bool _showOtherMenu;

        private void OnEnable()
        {
            // OnEnable can run before any UI exists, so there is nothing to show until Update has
            // created it.
            if (compassUI != null)
            {
                compassUI.gameObject.SetActive(true);
            }
        }
        private void OnDisable()
        {
            if (compassUI != null)
            {
                compassUI.gameObject.SetActive(false);
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            Setup();
        }
        void Setup()
        {
            if (UltimateWaypointIndicator.Instance != null)
            {
                // Setup runs again only while no panel is known, so the marker keeps the panel
                // that was current when it first found one.
                compassPanelManager = UltimateWaypointIndicator.Instance.getCurrentPanel;
            }
        }
        // Update is called once per frame
        void Update()
        {
            if (compassPanelManager == null)
            {
                // Returning here means the UI is created on the frame after a panel is found,
                // never on the same frame.
                Setup();
                return;
            }
            if (compassPanelManager != null && compassUI == null)     //Has not been set? then, create UI
            {
                compassUI = compassPanelManager.CreateUI(this);
            }
        }
        private void OnDestroy()
        {
        }
    }
}
