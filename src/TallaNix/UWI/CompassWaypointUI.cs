using TMPro;
using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// A compass marker's icon on a compass bar. Each frame it moves along the bar by the signed
    /// angle from the camera's forward to the marker and applies the marker's compassProperties.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CompassWaypointUI : MonoBehaviour
    {
        public CompassWorldMarker worldMarker { get; private set; }

        public void SetMarker(CompassWorldMarker marker)
        {
            worldMarker = marker;
            UpdateUI();
        }

        void Update()
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            Camera cam = UltimateWaypointIndicator.Instance != null ? UltimateWaypointIndicator.Instance.mainCam : null;
            if (worldMarker == null || cam == null) return;
            CompassWorldMarker.CompassProperties p = worldMarker.compassProperties;

            Vector3 toMarker = worldMarker.transform.position - cam.transform.position;
            float distance = toMarker.magnitude;
            Vector3 forward = cam.transform.forward;
            forward.y = 0;
            toMarker.y = 0;
            // Right of the camera is positive, so the icon moves right of the bar's centre.
            float angle = UltimateWaypointIndicator.GetAngle(forward, toMarker, Vector3.up);
            RectTransform bar = transform.parent as RectTransform;
            float halfWidth = bar != null ? bar.sizeDelta.x / 2 : 0;
            transform.localPosition = new Vector3(angle / 180f * halfWidth, 0, 0);

            float alpha = WaypointPanelManager.DistanceAlpha(distance, p.UnlimitedDistance, p.MaxDistance, p.maxDisFadingTime, p.HideWhenCloseDistance, p.HideFadingSmoothing);
            GetComponent<CanvasGroup>().alpha = alpha;

            Transform icon = transform.GetChild(0);
            icon.gameObject.SetActive(alpha > 0);
            icon.localPosition = p.iconOffset;
            icon.localScale = Vector3.one * p.IconSize;
            WaypointPanelManager.SetIcon(icon, p.Icon, p.IconColor, p.Rotation);

            TMP_Text text = transform.GetChild(1).GetComponent<TMP_Text>();
            text.gameObject.SetActive(alpha > 0 && p.ShowDistance);
            text.transform.localPosition = p.textOffset;
            text.text = Mathf.RoundToInt(distance) + "m";
            text.color = p.textColor;
            text.fontSize = p.FontSize;
            if (p.textMeshTextPreset != null) text.font = p.textMeshTextPreset;
        }
    }
}
