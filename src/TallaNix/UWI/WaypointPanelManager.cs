using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TallaNix.UWI
{
    /// <summary>
    /// Screen panel of the indicator. It draws every registered WaypointWorldMarker (icon and title at
    /// the marker's screen point) and holds the center-track arrows.
    /// </summary>
    public class WaypointPanelManager : MonoBehaviour
    {
        [System.NonSerialized] public List<CenterTrackWorldMarker> centerTrackMarkers = new List<CenterTrackWorldMarker>();
        [System.NonSerialized] Dictionary<WaypointWorldMarker, Transform> waypointUIs = new Dictionary<WaypointWorldMarker, Transform>();

        /// <summary>
        /// Creates a marker at position with its own copy of properties.
        /// </summary>
        public WaypointWorldMarker CreateWaypoint(WaypointMarkerProperties properties, Vector3 position)
        {
            GameObject g = new GameObject("Waypoint");
            g.transform.position = position;
            WaypointWorldMarker marker = g.AddComponent<WaypointWorldMarker>();
            marker.WaypointProperties = properties != null ? properties.Clone() : new WaypointMarkerProperties();
            marker.waypointPanelManager = this;
            AddWaypoint(marker);
            return marker;
        }

        public void AddWaypoint(WaypointWorldMarker marker)
        {
            if (marker == null || waypointUIs.ContainsKey(marker)) return;
            WaypointMarkerProperties p = marker.WaypointProperties;
            RectTransform prefab = p.onScreenGraphicsType == WAYPOINT_GRAPHICS_TYPE.Prefab ? p.onScreenPrefab : null;
            Transform ui = BuildMarkerUI("Waypoint UI", transform, prefab);
            ui.GetChild(1).localPosition = new Vector3(0, -30, 0);
            waypointUIs.Add(marker, ui);
            UpdateWaypointUI(marker, ui);
        }

        /// <summary>
        /// Destroys every registered waypoint marker and its UI.
        /// </summary>
        public void RemoveAll()
        {
            foreach (KeyValuePair<WaypointWorldMarker, Transform> pair in waypointUIs)
            {
                if (pair.Key != null) Destroy(pair.Key.gameObject);
                if (pair.Value != null) Destroy(pair.Value.gameObject);
            }
            waypointUIs.Clear();
        }

        public void AddCenterTrackMarker(CenterTrackWorldMarker marker)
        {
            if (!centerTrackMarkers.Contains(marker)) centerTrackMarkers.Add(marker);
        }

        public void removeCenterTrackMarker(CenterTrackWorldMarker marker)
        {
            centerTrackMarkers.Remove(marker);
        }

        /// <summary>
        /// Makes the arrow UI for marker at the panel's centre: its PrefabAsset when the graphics
        /// type is Prefab, else an object with an Icon image child.
        /// </summary>
        public CenterTrackMarkerUI CreateCenterTrackUI(CenterTrackWorldMarker marker)
        {
            CenterTrackMarkerProperties p = marker.centerTrackProperties;
            GameObject g;
            if (p.GraphicsType == WAYPOINT_GRAPHICS_TYPE.Prefab && p.PrefabAsset != null)
            {
                g = Instantiate(p.PrefabAsset, transform).gameObject;
            }
            else
            {
                g = new GameObject("CenterTrackMarkerUI");
                g.transform.SetParent(transform, false);
                new GameObject("Icon").AddComponent<Image>().transform.SetParent(g.transform, false);
            }
            g.transform.localPosition = Vector3.zero;
            CenterTrackMarkerUI ui = g.GetComponent<CenterTrackMarkerUI>();
            if (ui == null) ui = g.AddComponent<CenterTrackMarkerUI>();
            if (ui.IconImage == null) ui.IconImage = g.GetComponentInChildren<Image>(true);
            ui.SetMarker(marker);
            return ui;
        }

        void LateUpdate()
        {
            List<WaypointWorldMarker> gone = null;
            foreach (KeyValuePair<WaypointWorldMarker, Transform> pair in waypointUIs)
            {
                if (pair.Key == null || pair.Value == null)
                {
                    // The marker was destroyed: its UI goes with it.
                    if (pair.Value != null) Destroy(pair.Value.gameObject);
                    (gone = gone ?? new List<WaypointWorldMarker>()).Add(pair.Key);
                }
                else UpdateWaypointUI(pair.Key, pair.Value);
            }
            if (gone != null) foreach (WaypointWorldMarker m in gone) waypointUIs.Remove(m);
        }

        void UpdateWaypointUI(WaypointWorldMarker marker, Transform ui)
        {
            WaypointMarkerProperties p = marker.WaypointProperties;
            Camera cam = UltimateWaypointIndicator.Instance != null ? UltimateWaypointIndicator.Instance.mainCam : null;
            bool show = cam != null && marker.isActiveAndEnabled;
            Vector3 screen = Vector3.zero;
            float distance = 0, alpha = 0;
            if (show)
            {
                screen = cam.WorldToScreenPoint(marker.transform.position);
                distance = Vector3.Distance(cam.transform.position, marker.transform.position);
                alpha = DistanceAlpha(distance, p.UnlimitedDistance, p.MaxDistance, p.maxDisFadingTime, p.HideWhenCloseDistance, p.HideFadingSmoothing);
                // Points behind the camera are not drawn.
                show = screen.z > 0 && alpha > 0;
            }
            ui.gameObject.SetActive(show);
            if (!show) return;

            ui.position = new Vector3(screen.x, screen.y, 0);
            ui.GetComponent<CanvasGroup>().alpha = alpha;
            SetIcon(ui.GetChild(0), p.onScreenImage, p.onScreenImageColor, p.onScreenRotation);
            TMP_Text text = ui.GetChild(1).GetComponent<TMP_Text>();
            text.text = p.showDistanceOnScreen ? p.Title + "\n" + Mathf.RoundToInt(distance) + "m" : p.Title;
            text.color = p.onScreenImageColor;
            if (p.textMeshTextPreset != null) text.font = p.textMeshTextPreset;
        }

        /// <summary>
        /// Alpha for a marker at distance: 0 past MaxDistance (fading over fadeBand) unless unlimited,
        /// and 0 nearer than hideClose (fading over hideSmoothing) when hideClose is positive.
        /// </summary>
        public static float DistanceAlpha(float distance, bool unlimited, float maxDistance, float fadeBand, float hideClose, float hideSmoothing)
        {
            float alpha = 1;
            if (!unlimited && distance > maxDistance)
                alpha = fadeBand > 0 ? Mathf.Clamp01(UltimateWaypointIndicator.RemapValue(distance, maxDistance, maxDistance + fadeBand, 1, 0)) : 0;
            if (hideClose > 0 && distance < hideClose + hideSmoothing)
                alpha *= hideSmoothing > 0 ? Mathf.Clamp01(UltimateWaypointIndicator.RemapValue(distance, hideClose, hideClose + hideSmoothing, 0, 1)) : (distance < hideClose ? 0 : 1);
            return alpha;
        }

        /// <summary>
        /// Builds a marker UI under parent: a root with a CanvasGroup, child 0 the icon (a copy of
        /// prefab, or an Image) and child 1 a text.
        /// </summary>
        public static Transform BuildMarkerUI(string name, Transform parent, RectTransform prefab)
        {
            GameObject root = new GameObject(name);
            root.AddComponent<CanvasGroup>();
            root.transform.SetParent(parent, false);
            if (prefab != null)
            {
                Instantiate(prefab, root.transform);
            }
            else
            {
                Image icon = new GameObject("Icon").AddComponent<Image>();
                icon.rectTransform.sizeDelta = new Vector2(40, 40);
                icon.transform.SetParent(root.transform, false);
            }
            new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(root.transform, false);
            return root.transform;
        }

        /// <summary>
        /// Applies sprite (when set), colour and Z rotation to an icon made by BuildMarkerUI.
        /// </summary>
        public static void SetIcon(Transform icon, Sprite sprite, Color color, float rotation)
        {
            Image image = icon.GetComponentInChildren<Image>(true);
            if (image != null)
            {
                if (sprite != null) image.sprite = sprite;
                image.color = color;
            }
            WaypointPrefabRotation prefabRotation = icon.GetComponent<WaypointPrefabRotation>();
            if (prefabRotation != null) prefabRotation.ApplyRotation(rotation);
            else icon.localEulerAngles = new Vector3(0, 0, rotation);
        }
    }
}
