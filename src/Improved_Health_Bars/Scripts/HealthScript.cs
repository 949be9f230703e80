/*
 * Keeps one unit's hit points and draws them as a fill image, a trailing damage image that drains
 * after a loss, an optional block image and optional text. Every change goes through DamageHealth,
 * which floors currentHP at 0, or RestoreHealth, which caps it at maxHP; both then call
 * SetIntoScreen to refresh fill, color and text. The lagging damage bar, color pulse, natural
 * healing and damage over time each run as a coroutine held in a field, and each is stopped before
 * it is replaced, so at most one of each runs. Reaching zero calls Dead, which stops coroutines
 * and raises onDead once until isDead is cleared.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Improved_Health_Bars.Scripts
{
    public class HealthScript : MonoBehaviour
    {
        //How much the bar will be filled
        public float barCapacity = 1;

        public Image healthbar;
        public Image damagebar;
        public Image blockbar; //Complement of damagebar
        public Text healthCountTxt;
        public float maxHP = 100;
        public float currentHP = 100;
        /// <summary>
        /// Fraction removed from each hit, so 0.2 turns 50 damage into 40. It is zero by default.
        /// </summary>
        public float dmgReduction;

        /////////Recovery properties/////////
        public bool triggerNaturalHealing;
        public float naturalHealingRate = 2f; //Hp per time
        public float naturalHealingInterval = 2f; //Time per hp healing        

        /////////Better with enemies/////////
        //Determine enemies health color parameters
        public UnityEvent onDead; //Better with enemies

        //Color Indicator
        public bool enableMultiColor; //Better with enemies
        public Color healthyColor;
        public Color warningColor;
        public Color warningDarkColor;
        public Color dangerColor;
        public Color dangerDarkColor;
        /// <summary>
        /// Compared against currentHP / maxHP: below 0.15 the bar pulses the danger colors, below
        /// 0.35 the warning colors, and otherwise it shows healthyColor.
        /// </summary>
        public float dangerHealthPercent = 0.15f; //In danger color if below percentage
        public float cautionHealthPercent = 0.35f; //In caution color if below percentage

        private float barFilled = 1; //how much the current hp filled the bar
        [HideInInspector] public bool isDead;

        ///////////Generators///////////
        private IEnumerator setImagesCoroutine;

        private IEnumerator colorLightOnCoroutine; //Better for enemies

        //Recovery properties
        private IEnumerator naturalHealingCoroutine;

        //Attack properties
        private IEnumerator dotDmgCoroutine;

        // Start is called before the first frame update
        void Start()
        {
            // Overwrites any Inspector value of currentHP, so every unit begins at full health.
            currentHP = maxHP;

            if (barCapacity < 0.1f)
            {
                barCapacity = 0.1f;
                Debug.LogWarning("Barfilled must be between 0.1 and 1");
            }

            if (blockbar)
                blockbar.fillAmount = 1 - barCapacity;
            healthbar.fillAmount = barCapacity;
            damagebar.fillAmount = barCapacity;

            if (healthCountTxt)
                healthCountTxt.text = currentHP.ToString("N0") + " / " + maxHP.ToString("N0");

            // Natural healing starts here only if it is enabled in the Inspector; otherwise it
            // waits for a SetNaturalHealing call.
            if (triggerNaturalHealing)
            {
                SetNaturalHealing();
            }

            SetIntoScreen();
        }
        public void DamageHealth(float dmg)
        {
            currentHP -= (dmg - dmg * dmgReduction);
            
            // Any hit that reaches 0 clamps HP and calls Dead, which does nothing after the first
            // death until isDead is reset.
            if (currentHP <= 0)
            {
                currentHP = 0;
                Dead();
            }
            SetIntoScreen();
        }
        public void RestoreHealth(float res)
        {
            // The cast drops the fraction before adding, so restoring 12.7 adds 12. isDead is left
            // unchanged, so a refilled bar keeps its dead flag.
            currentHP += (int)res;
            if (currentHP > maxHP)
            {
                currentHP = maxHP;
            }
            SetIntoScreen();
        }
        /// <summary>
        /// Reapplies barCapacity after it changes at runtime. The damage bar snaps to the new fill
        /// without the delayed drain, and the color and text are left as they were.
        /// </summary>
        public void ChangeBarFilled()
        {
            if (barCapacity < 0.1f)
            {
                barCapacity = 0.1f;
                Debug.LogWarning("Barfilled must be between 0.1 and 1");
            }

            if (blockbar)
                blockbar.fillAmount = 1 - barCapacity;
            healthbar.fillAmount = barCapacity * currentHP / maxHP;
            damagebar.fillAmount = healthbar.fillAmount;
        }

        //Coroutine - Recovery
        public void SetNaturalHealing() //Can be used at Start and Update
        {
            // Stopping first keeps a repeated call from running two healing loops at once.
            StopNaturalHealing();
            naturalHealingCoroutine = NaturalHeal(naturalHealingRate, naturalHealingInterval);
            StartCoroutine(naturalHealingCoroutine);
        }

        //Coroutine - Attack by Damage On Time (DoT)
        public void SetDotDamage(int dmg, float interval, float duration = 0)
        {
            StopDotDmg();
            dotDmgCoroutine = DotDamage(dmg, interval, duration);
            StartCoroutine(dotDmgCoroutine);
        }

        //Stop Coroutines
        public void StopNaturalHealing()
        {
            if (naturalHealingCoroutine != null)
                StopCoroutine(naturalHealingCoroutine);
        }
        public void StopDotDmg()
        {
            if (dotDmgCoroutine != null)
                StopCoroutine(dotDmgCoroutine);
        }

        /// <summary>
        /// The isDead guard makes the coroutine stops and onDead run only once per death.
        /// </summary>
        private void Dead()
        {
            
            if (!isDead)
            {
                isDead = true;
                Debug.Log("You Are Dead");
                //Ensure there is no reference to destroyed Script
                if (dotDmgCoroutine != null)
                {
                    StopCoroutine(dotDmgCoroutine);
                }
                if (naturalHealingCoroutine != null)
                {
                    StopCoroutine(naturalHealingCoroutine);
                }
                if (colorLightOnCoroutine != null)
                {
                    StopCoroutine(colorLightOnCoroutine);
                }
                onDead.Invoke();
            }
        }
        private void SetIntoScreen()
        {
            // Fill scales by capacity, so capacity 0.8 with 50 of 100 HP gives 0.4.
            barFilled = barCapacity * currentHP / maxHP;
            healthbar.fillAmount = barFilled;

            // The previous pulse is stopped on every update so that the new color state takes
            // over.
            if (colorLightOnCoroutine != null)
                StopCoroutine(colorLightOnCoroutine);
            if (enableMultiColor)
            {
                ///Check current health
                if (currentHP / maxHP < dangerHealthPercent) //danger color
                {
                    healthbar.color = dangerColor;
                    colorLightOnCoroutine = LightColor(dangerDarkColor, dangerColor, 0.05f);
                    StartCoroutine(colorLightOnCoroutine);
                }
                else if (currentHP / maxHP < cautionHealthPercent) //warning color
                {
                    healthbar.color = warningColor;
                    colorLightOnCoroutine = LightColor(warningDarkColor, warningColor, 0.02f);
                    StartCoroutine(colorLightOnCoroutine);
                }
                else //healthy color
                {
                    healthbar.color = healthyColor;
                }
            }

            //Damagebar smoothly decrease
            if (damagebar.fillAmount > healthbar.fillAmount)
            {
                if (setImagesCoroutine != null)
                    StopCoroutine(setImagesCoroutine);
                setImagesCoroutine = setImages();
                StartCoroutine(setImagesCoroutine);
            }
            else
            {
                damagebar.fillAmount = healthbar.fillAmount;
            }
            
            //hp counter
            if (healthCountTxt)
                healthCountTxt.text = currentHP.ToString("N0") + " / " + maxHP.ToString("N0");
        }

        //Generators
        private IEnumerator setImages()
        {
            // After a 0.25 s pause the bar drops 0.005 per step, waiting at least 0.015 s each
            // time. A drop from 1.0 to 0.5 takes about 100 steps, roughly 1.5 s.
            yield return new WaitForSeconds(0.25f);
            while (healthbar.fillAmount < damagebar.fillAmount)
            {
                damagebar.fillAmount -= 0.005f;
                yield return new WaitForSeconds(0.015f);
            }
        }
        private IEnumerator LightColor(Color dark, Color light, float pow)
        {
            while (true)
            {
                // t steps by pow from 0 toward 1, so danger (0.05) takes about 20 waits per half
                // and warning (0.02) about 50, each at least 0.01 s. The loop runs until
                // SetIntoScreen or Dead stops it.
                for (float t = 0.0f; t <= 1.0f; t += pow)
                {
                    healthbar.color = Color.Lerp(light, dark, t);
                    yield return new WaitForSeconds(0.01f);
                }
                for (float t = 0.0f; t <= 1.0f; t += pow)
                {
                    healthbar.color = Color.Lerp(dark, light, t);
                    yield return new WaitForSeconds(0.01f);
                }
            }
        }
        private IEnumerator DotDamage(float dmg, float interval, float duration = 0)
        {
            // A positive duration gives a fixed number of ticks, each waiting interval first:
            // duration 15 with interval 3 hits at 3, 6, 9, 12 and 15 s. A duration of zero or less
            // repeats until StopDotDmg or Dead.
            if (duration > 0)
            {
                while (duration > 0)
                {
                    yield return new WaitForSeconds(interval);
                    duration -= interval;
                    DamageHealth(dmg);
                }
            }
            else
            {
                while (true)
                {
                    yield return new WaitForSeconds(interval);
                    DamageHealth(dmg);
                }
            }
        }
        private IEnumerator NaturalHeal(float heal, float interval, float duration = 0)
        {
            if (duration > 0)
            {
                while (duration > 0)
                {
                    yield return new WaitForSeconds(interval);
                    DamageHealth(heal);
                    duration -= interval;
                }
            }
            else
            {
                // SetNaturalHealing passes no duration, so this branch runs, restoring heal every
                // interval (2 HP every 2 s by default) until it is stopped.
                while (true)
                {
                    yield return new WaitForSeconds(interval);
                    RestoreHealth(heal);
                }
            }
        }
    }
}
