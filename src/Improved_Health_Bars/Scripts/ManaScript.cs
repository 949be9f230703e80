/*
 * Keeps one unit's mana and draws it the same way as the health bar, with a fill image, a damage
 * image that drains after a loss, an optional block image and optional text. DamageMana floors
 * currentMana at 0 and RestoreMana caps it at maxMana, then SetIntoScreen refreshes the images and
 * text. There is no death handling, damage reduction or color change. The only timed effects are
 * the drain and an optional regeneration loop, and each is stopped before it is replaced.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Improved_Health_Bars.Scripts
{
    public class ManaScript : MonoBehaviour
    {
        //How much the bar will be filled
        public float barCapacity = 1;

        public Image manabar;
        public Image damagebar;
        public Image blockbar; //complement bit for damage bar
        public Text manaCountTxt;
        public float maxMana = 100;
        public float currentMana = 100;

        //Natural Mana Recovery Properties
        public bool triggerNaturalMana;
        public int naturalManaRate = 10; //Mana per time
        public float naturalManaInterval = 4f; //Time per mana healing

        private float barFilled = 1; //how much the current mana filled the bar

        ///////////Generators///////////
        private IEnumerator setImagesCoroutine;
        private IEnumerator naturalManaCoroutine;

        // Start is called before the first frame update
        void Start()
        {
            // Overwrites any Inspector value so every unit starts with full mana. A capacity below
            // 0.1 is raised to 0.1, as in ChangeBarFilled.
            currentMana = maxMana;

            if (barCapacity < 0.1f)
            {
                barCapacity = 0.1f;
                Debug.LogWarning("Barfilled must be between 0.1 and 1");
            }

            if (blockbar)
                blockbar.fillAmount = 1 - barCapacity;
            manabar.fillAmount = barCapacity;
            damagebar.fillAmount = barCapacity;

            if (manaCountTxt)
                manaCountTxt.text = ((int)currentMana).ToString("N0") + " / " + ((int)maxMana).ToString("N0");

            if (triggerNaturalMana)
            {
                StopNaturalMana();

                naturalManaCoroutine = NaturalMana(naturalManaRate, naturalManaInterval);
                StartCoroutine(naturalManaCoroutine);
            }
        }
        public void DamageMana(float dmg)
        {
            currentMana -= dmg;
            if (currentMana <= 0)
            {
                currentMana = 0;
            }
            SetIntoScreen();
        }
        public void RestoreMana(float res)
        {
            // The cast drops the fraction, so restoring 12.7 adds 12.
            currentMana += (int)res;
            if (currentMana > maxMana)
            {
                currentMana = maxMana;
            }
            SetIntoScreen();
        }
        public void ChangeBarFilled()
        {
            if (barCapacity < 0.1f)
            {
                barCapacity = 0.1f;
                Debug.LogWarning("Barfilled must be between 0.1 and 1");
            }

            if (blockbar)
                blockbar.fillAmount = 1 - barCapacity;
            // Used after barCapacity changes; the damage bar snaps to the fill without the delayed
            // drain.
            manabar.fillAmount = barCapacity * currentMana / maxMana;
            damagebar.fillAmount = manabar.fillAmount;
        }

        public void SetNaturalMana()
        {
            StopNaturalMana();
            naturalManaCoroutine = NaturalMana(naturalManaRate, naturalManaInterval);
            StartCoroutine(naturalManaCoroutine);
        }
        public void StopNaturalMana()
        {
            if (naturalManaCoroutine != null)
                StopCoroutine(naturalManaCoroutine);
        }

        private void SetIntoScreen()
        {
            // Capacity 0.5 with 40 of 100 mana fills 0.2.
            barFilled = barCapacity * currentMana / maxMana;
            manabar.fillAmount = barFilled;

            //Damagebar smoothly decrease
            if (damagebar.fillAmount > manabar.fillAmount)
            {
                // Restarting the drain on each new loss keeps only one drain running.
                if (setImagesCoroutine != null)
                    StopCoroutine(setImagesCoroutine);
                setImagesCoroutine = setImages();
                StartCoroutine(setImagesCoroutine);
            }
            else
            {
                damagebar.fillAmount = manabar.fillAmount;
            }

            //mp counter
            if (manaCountTxt)
                manaCountTxt.text = ((int)currentMana).ToString("N0") + " / " + ((int)maxMana).ToString("N0");
        }

        //Generators
        private IEnumerator setImages()
        {
            // Waits 0.25 s, then lowers the damage bar by 0.005, waiting at least 0.015 s per
            // step, until it no longer exceeds the fill.
            yield return new WaitForSeconds(0.25f);
            while (manabar.fillAmount < damagebar.fillAmount)
            {
                damagebar.fillAmount -= 0.005f;
                yield return new WaitForSeconds(0.015f);
            }
        }
        private IEnumerator NaturalMana(float mana, float interval)
        {
            // Runs until StopNaturalMana. The defaults give 10 mana every 4 s, capped at maxMana
            // by RestoreMana.
            while (true)
            {
                yield return new WaitForSeconds(interval);
                RestoreMana(mana);
            }
        }
    }
}
