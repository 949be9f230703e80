using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TallaNix.UWI
{
    public class UltimateWaypointIndicator : MonoBehaviour
    {
        public static UltimateWaypointIndicator Instance { get; private set; }
        public delegate void CameraChangeEvent(Camera cam);
        public bool DoNotDestroyOnLoad = true;
        public WaypointPanelManager waypointPanelManager;
        public CompassPanelManager[] compassPanelManager;
        public CompassPanelManager getCurrentPanel
        {
            get
            {
                // This requires a non-empty array; ChangeCompassStyle keeps the index in range.
                return compassPanelManager[currentCompass];
            }
        }
        public Camera mainCam { get; set; }
        public event CameraChangeEvent OnCameraChange;
        [Header("Defaults")]
        [SerializeField] private bool _defaultState_CompassPanel;
        [SerializeField, Range(0, 3)] private int _default_Compass;
        private int currentCompass;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // DontDestroyOnLoad only applies to root objects, so the manager is detached from
                // any parent first.
                this.transform.parent = null;
                if (DoNotDestroyOnLoad)
                {
                    DontDestroyOnLoad(this.gameObject);
                }
            }
            else
            {
                Destroy(this.gameObject);
            }
            ChangeCompassStyle(_default_Compass);
            ShowCompass(_defaultState_CompassPanel);
            // Camera.main is null when no camera is tagged MainCamera; SetMainCamera can override
            // it.
            mainCam = Camera.main;
        }

        private void Start()
        {
        }
        /// <summary>
        /// Create a new waypoint marker with the specified position.
        /// </summary>
        public WaypointWorldMarker CreateWaypoint(Vector3 position)
        {
            WaypointMarkerProperties ins = new WaypointMarkerProperties();
            return CreateWaypoint(ins, position);
        }
        /// <summary>
        /// Create a new waypoint marker with the specified position and another existing WaypointWorldMarker as the reference.
        /// However it won't instantiate the reference marker, but instead grab its Properties, meaning name,indicator sprite,
        /// ui prefab etc. but also make a new deep copy of it. So you can create multi waypoints based on another marker's Properties.
        /// </summary>
        public WaypointWorldMarker CreateWaypoint(WaypointWorldMarker marker, Vector3 position)
        {
            return CreateWaypoint(marker.WaypointProperties, position);
        }
        /// <summary>
        /// Create a new waypoint marker with the specified position and WaypointMarkerProperties as its property.
        /// </summary>
        public WaypointWorldMarker CreateWaypoint(WaypointMarkerProperties properties, Vector3 position)
        {
            // Returns null instead of creating a marker when no panel manager is assigned.
            if (waypointPanelManager == null) return null;
            var newWaypoint = waypointPanelManager.CreateWaypoint(properties, position);
            newWaypoint.waypointPanelManager = this.waypointPanelManager;
            return newWaypoint;
        }
        /// <summary>
        /// Remove all waypoints markers from UX.
        /// </summary>
        public void RemoveAllWaypoints()
        {
            if (waypointPanelManager == null) return;
            waypointPanelManager.RemoveAll();
        }
        /// <summary>
        /// Show current compass.
        /// </summary>
        public void ShowCompass(bool show = true)
        {
            if (compassPanelManager == null || compassPanelManager.Length == 0) return;
            this.compassPanelManager[currentCompass].gameObject.SetActive(show);
        }
        /// <summary>
        /// Change current compass style.
        /// </summary>
        /// <param name="compassStyle">Choose compass style</param>
        public void ChangeCompassStyle(int compassStyle)
        {
            // Every panel is hidden first, so only the chosen style is active afterwards.
            for (int i = 0; i < compassPanelManager.Length; i++)
            {
                if (compassPanelManager[i] != null)
                    compassPanelManager[i].gameObject.SetActive(false);
            }
            // With no panels, currentCompass keeps its previous value.
            if (compassPanelManager.Length == 0) return;
            // Out-of-range styles are clamped, not rejected: with three panels, 5 selects 2 and -1
            // selects 0.
            currentCompass = Mathf.Clamp(compassStyle, 0, compassPanelManager.Length - 1);
            compassPanelManager[currentCompass].gameObject.SetActive(true);
        }
        /// <summary>
        /// Remap a value.
        /// </summary>
        public static float RemapValue(float from, float fromMin, float fromMax, float toMin, float toMax)
        {
            var fromAbs = from - fromMin;
            var fromMaxAbs = fromMax - fromMin;
            var normal = fromAbs / fromMaxAbs;
            var toMaxAbs = toMax - toMin;
            var toNormal = toMaxAbs * normal;
            // The result is not clamped: 5 in 0..10 maps to 150 in 100..200, and 15 extrapolates
            // to 250. Equal fromMin and fromMax divide by zero.
            var to = toNormal + toMin;
            return to;
        }
        /// <summary>
        /// Check if the target vector is on the right side and return its angle.
        /// </summary>
        public static float GetAngle(Vector3 a1, Vector3 a2, Vector3 n)
        {
            float total_angle = Vector3.Angle(a1, a2);
            // Vector3.Angle is unsigned, 0 to 180, so the sign comes from which side of n the
            // cross product points. With a1 forward, a2 right and n up, the result is +90.
            // Collinear vectors get a positive sign.
            float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a1, a2)));
            return total_angle * sign;
        }
        /// <summary>
        /// check if an object is missing or null
        /// </summary>
        /// <param name="file">tested object</param>
        /// <returns>true means missing</returns>
        public static bool CheckIfMissingOrNull(UnityEngine.Object file)
        {
            try
            {  // Sometimes the file is still in the editor, but the actual file it's missing! So you can't just test for null.
                // A destroyed object can still be a non-null C# reference, so reading name makes
                // Unity throw instead.
                var tempName = file.name;
            }
            catch (MissingReferenceException)
            {
                return true;
            }
            catch (UnassignedReferenceException)
            {
                return true;
            }
            catch (NullReferenceException)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set another camera as the core of this system if you don't want to use the main camera.
        /// People can have multi cameras and not mix them up.
        /// </summary>
        public void SetMainCamera(Camera cam)
        {
            mainCam = cam;
            // The null check avoids throwing when nothing has subscribed, and mainCam is already
            // updated when listeners run.
            if (OnCameraChange != null)
            {
                OnCameraChange(cam);
            }
        }


    }

}
