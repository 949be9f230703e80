/*
 * Serializable set of display options for one waypoint marker: its graphic, colour, rotation and
 * distance text, plus the distances at which it hides or fades.
 */
using TMPro;
using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// On-screen settings of a waypoint. CreateWaypoint gives each new marker its own copy.
    /// </summary>
    [System.Serializable]
    public class WaypointMarkerProperties
    {
        public string Title = "";
        public WAYPOINT_GRAPHICS_TYPE onScreenGraphicsType;
        public Sprite onScreenImage;
        public RectTransform onScreenPrefab;
        public Color onScreenImageColor = Color.white;
        public float onScreenRotation = 0;
        public bool showDistanceOnScreen = true;
        public TMP_FontAsset textMeshTextPreset;
        public bool UnlimitedDistance = true;
        public float MaxDistance = 100;
        public float maxDisFadingTime = 0;
        public float HideWhenCloseDistance = 0;
        public float HideFadingSmoothing = 0;

        public WaypointMarkerProperties Clone()
        {
            // MemberwiseClone makes a shallow copy. Numbers, flags, the title and the Color are
            // copied, but the Sprite, the prefab and the font asset stay shared references to the
            // same assets.
            return (WaypointMarkerProperties)MemberwiseClone();
        }
    }
}
