/*
 * Ties other objects to this one's active state: enabling this object activates every entry in
 * otherPanels, and disabling it deactivates them all.
 */
using UnityEngine;

namespace BrataVex
{
    public class PanelSciFiSurvival : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private GameObject[] otherPanels;

        #endregion
        #region Builtin Methods

        public void OnEnable()
        {
            for (int i = 0; i < otherPanels.Length; i++)
            {
                otherPanels[i].SetActive(true);
            }
        }

        public void OnDisable()
        {
            for (int i = 0; i < otherPanels.Length; i++)
            {
                otherPanels[i].SetActive(false);
            }
        }

        #endregion
    }
}
