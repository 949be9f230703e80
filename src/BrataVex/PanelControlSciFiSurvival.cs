/*
 * Pages through the child objects of panelTransform one at a time, driven by the prev/next buttons
 * and the left/right arrow keys. Start collects the children into panels, hides them all, shows
 * the first one and sets isReady. The navigation methods swap the active panel and move the page
 * index. CheckControl then writes the panel's name into the title and hides any arrow button that
 * has no page left in its direction.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BrataVex
{
    public class PanelControlSciFiSurvival : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private Transform panelTransform;

        [SerializeField]
        private Button buttonPrev;

        [SerializeField]
        private Button buttonNext;

        private int page = 0;

        [SerializeField]
        private List<GameObject> panels = new List<GameObject>();

        private bool isReady = false;

        private TextMeshProUGUI textTitle;

        #endregion

        #region InBuilt Methods

        private void Start()
        {
            // The title is whatever TextMeshProUGUI comes first under this object's hierarchy.
            textTitle = transform.GetComponentInChildren<TextMeshProUGUI>();

            buttonPrev.onClick.AddListener(Click_Prev);
            buttonNext.onClick.AddListener(Click_Next);

            // Enumerating a Transform yields its direct children in sibling order, so page order
            // follows the hierarchy order.
            foreach (Transform t in panelTransform)
            {
                panels.Add(t.gameObject);
                t.gameObject.SetActive(false);
            }

            // page is still 0 here, so the first child is shown, and the list must hold at least
            // one entry by this point.
            panels[page].SetActive(true);

            isReady = true;
            CheckControl();
        }

        private void Update()
        {
            // isReady keeps key presses from indexing panels before Start has filled the list.
            if (panels.Count <= 0 || !isReady)
                return;

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                Click_Prev();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                Click_Next();
            }
        }

        #endregion

        #region Private Methods

        public void Click_Prev()
        {
            if (page <= 0 || !isReady)
                return;

            panels[page].SetActive(false);
            page -= 1;
            panels[page].SetActive(true);
            textTitle.text = panels[page].name;

            CheckControl();
        }

        public void Click_Next()
        {
            if (page >= panels.Count - 1)
                return;

            panels[page].SetActive(false);
            page += 1;
            panels[page].SetActive(true);

            CheckControl();
        }

        private void SetArrowActive()
        {
            buttonPrev.gameObject.SetActive(page > 0);
            // With 3 panels, page 2 hides the next button and page 0 hides the prev button.
            buttonNext.gameObject.SetActive(page < panels.Count - 1);
        }

        private void CheckControl()
        {
            // For example, a panel named "Base_Camp" is titled "Base Camp".
            textTitle.text = panels[page].name.Replace("_", " ");
            SetArrowActive();
        }

        #endregion
    }
}
