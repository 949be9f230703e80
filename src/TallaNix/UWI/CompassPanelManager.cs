using System.Collections.Generic;
using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// One compass bar style. It holds the icons of the compass markers that registered with it;
    /// the bar's width (RectTransform sizeDelta.x) spans -180 to 180 degrees around the camera.
    /// </summary>
    public class CompassPanelManager : MonoBehaviour
    {
        [System.NonSerialized] List<CompassWaypointUI> compassUIs = new List<CompassWaypointUI>();

        /// <summary>
        /// Makes marker's icon on this bar: a copy of its IconPrefab when the type is Prefab, else an Image.
        /// </summary>
        public CompassWaypointUI CreateUI(CompassWorldMarker marker)
        {
            CompassWorldMarker.CompassProperties p = marker.compassProperties;
            RectTransform prefab = p.Type == WAYPOINT_GRAPHICS_TYPE.Prefab ? p.IconPrefab : null;
            CompassWaypointUI ui = WaypointPanelManager.BuildMarkerUI("Compass UI", transform, prefab).gameObject.AddComponent<CompassWaypointUI>();
            ui.SetMarker(marker);
            compassUIs.Add(ui);
            return ui;
        }

        void Update()
        {
            // A destroyed marker has already hidden its UI in OnDisable, so the bar removes it here.
            for (int i = compassUIs.Count - 1; i >= 0; i--)
            {
                if (compassUIs[i] != null && compassUIs[i].worldMarker != null) continue;
                if (compassUIs[i] != null) Destroy(compassUIs[i].gameObject);
                compassUIs.RemoveAt(i);
            }
        }
    }
}
