/*
 * Rotates this object about z to a given angle plus an inspector-set offset, and zeroes x and y.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace TallaNix.UWI
{
    public class WaypointPrefabRotation : MonoBehaviour
    {
        [SerializeField, Range(0, 360)] private float RotationOffset;
        public void ApplyRotation(float angle)
        {
            // For example, an angle of 90 with an offset of 45 gives a z rotation of 135 degrees.
            transform.eulerAngles = new Vector3(0, 0, angle + RotationOffset);
        }
    }
}
