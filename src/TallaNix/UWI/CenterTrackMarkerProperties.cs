/*
 * Serializable settings read by the center-track marker UI. They cover the icon's sprite, size,
 * offset, rotation and colour, the on-screen and range fading, the maximum range, and whether and
 * how the marker goes away once destroyTime runs out.
 */
using System;
using TMPro;
using UnityEngine;

namespace TallaNix.UWI
{
    [System.Serializable]
    public class CenterTrackMarkerProperties
    {
        /// <summary>
        /// With none the marker stays. Disable deactivates the world marker after the fade. Any
        /// other value destroys it.
        /// </summary>
        public enum DisableType { none, Disable, Destroy}

        public WAYPOINT_GRAPHICS_TYPE GraphicsType;

        public RectTransform PrefabAsset;

        public Sprite Icon;

        [Range(0, 2)]
        public float IconSize = 1;

        [Range(0.1f, 5f)]
        public float IconDistance = 1;

        [Range(0, 360f)]
        public float IconRotation = 0;

        public Color IconColor = Color.white;

        public float fadeDistance_UI = 0;

        public float fadeSmoothing_UI = 0.1f;

        public float maxDisFadingTime = 0;

        public DisableType _disableType = DisableType.none;

        /// <summary>
        /// Seconds counted down before the disable starts.
        /// </summary>
        public float destroyTime;

        public bool UnlimitedDistance = true;

        public float MaxDistance = 100f;
    }
}
