/*
 * Applies compass style number at Start and again on each OnButtonPress call, which the player
 * controller makes when its crosshair ray hits this object and the mouse is clicked.
 */
using UnityEngine;

namespace TallaNix.UWI
{
    public class ExampleCompassChanger : MonoBehaviour, ExampleButtonInterface
    {
        public int number;

        private void Start()
        {
            UltimateWaypointIndicator.Instance.ChangeCompassStyle(number);
        }

        public void OnButtonPress()
        {
            UltimateWaypointIndicator.Instance.ChangeCompassStyle(number);
        }
    }
}
