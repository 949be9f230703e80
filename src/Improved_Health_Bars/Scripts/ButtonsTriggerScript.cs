/*
 * Wires a panel of UI buttons to three bars, each on one GameObject that carries both a
 * HealthScript and a ManaScript. Start looks up the six components once and registers one click
 * listener per button. Every listener applies the same kind of change to all three objects through
 * the components' public damage, restore and coroutine start/stop methods. All button and object
 * fields must be assigned before Start runs, because each lookup and each AddListener call
 * dereferences them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Improved_Health_Bars.Scripts
{
    public class ButtonsTriggerScript : MonoBehaviour
    {
        //Buttons
        public Button minorDmgBtn;
        public Button majorDmgBtn;
        public Button fatalDmgBtn;

        public Button recoverFullHpBtn;
        public Button recoverHalfHpBtn;
        public Button recoverThirtyBtn;
        public Button useHealSkillBtn;
        
        public Button openNaturalHealBtn;
        public Button closeNaturalHealBtn;
        public Button recoverFiftyManaBtn;
        public Button openNaturalManaBtn;
        public Button closeNaturalManaBtn;
        public Button emptyAllBtn;
        public Button recoverAllBtn;
        public Button openDotDmgBtn;
        public Button closeDotDmgBtn;

        /// <summary>
        /// Each of these objects must carry both components, because Start reads HealthScript and
        /// ManaScript from the same object.
        /// </summary>
        public GameObject health1;
        public GameObject health2;
        public GameObject health3;

        private HealthScript hp1hs;
        private HealthScript hp2hs;
        private HealthScript hp3hs;

        private ManaScript mp1hs;
        private ManaScript mp2hs;
        private ManaScript mp3hs;

        // Start is called before the first frame update
        void Start()
        {
            hp1hs = health1.GetComponent<HealthScript>();
            hp2hs = health2.GetComponent<HealthScript>();
            hp3hs = health3.GetComponent<HealthScript>();

            mp1hs = health1.GetComponent<ManaScript>();
            mp2hs = health2.GetComponent<ManaScript>();
            mp3hs = health3.GetComponent<ManaScript>();

            minorDmgBtn.onClick.AddListener(() =>
            {
                // Unity's integer Random.Range excludes the upper bound, so each bar rolls its own
                // 5 to 10 before its damage reduction applies.
                hp1hs.DamageHealth(Random.Range(5,11));
                hp2hs.DamageHealth(Random.Range(5,11));
                hp3hs.DamageHealth(Random.Range(5,11));
            });
            majorDmgBtn.onClick.AddListener(() =>
            {
                // Each bar rolls its own 50 to 100.
                hp1hs.DamageHealth(Random.Range(50,101));
                hp2hs.DamageHealth(Random.Range(50,101));
                hp3hs.DamageHealth(Random.Range(50,101));
            });
            fatalDmgBtn.onClick.AddListener(() =>
            {
                // Damage equal to maxHP still passes through dmgReduction, so with maxHP 100 and
                // reduction 0.2 only 80 is removed and the bar is not emptied.
                hp1hs.DamageHealth(hp1hs.maxHP);
                hp2hs.DamageHealth(hp2hs.maxHP);              
                hp3hs.DamageHealth(hp3hs.maxHP);
            });

            recoverFullHpBtn.onClick.AddListener(() =>
            {
                hp1hs.RestoreHealth(hp1hs.maxHP);
                hp2hs.RestoreHealth(hp2hs.maxHP);
                hp3hs.RestoreHealth(hp3hs.maxHP);
            });
            recoverHalfHpBtn.onClick.AddListener(() =>
            {
                // Half of maxHP, but RestoreHealth drops the fraction, so maxHP 101 restores 50.
                hp1hs.RestoreHealth(hp1hs.maxHP * 0.5f);
                hp2hs.RestoreHealth(hp2hs.maxHP * 0.5f);
                hp3hs.RestoreHealth(hp3hs.maxHP * 0.5f);
            });
            recoverThirtyBtn.onClick.AddListener(() =>
            {
                hp1hs.RestoreHealth(30);
                hp2hs.RestoreHealth(30);
                hp3hs.RestoreHealth(30);
            });
            useHealSkillBtn.onClick.AddListener(() =>
            {
                // Each bar pays separately: a bar with at least 20 mana trades 20 mana for 25 HP,
                // and the others only log the message, so one click can heal some bars and not
                // others.
                if (mp1hs.currentMana >= 20)
                {
                    hp1hs.RestoreHealth(25);
                    mp1hs.DamageMana(20);
                }
                else
                {
                    Debug.Log("You Don't Have Enough Mana");
                }
                if (mp2hs.currentMana >= 20)
                {
                    hp2hs.RestoreHealth(25);
                    mp2hs.DamageMana(20);
                }
                else
                {
                    Debug.Log("You Don't Have Enough Mana");
                }
                if (mp3hs.currentMana >= 20)
                {
                    hp3hs.RestoreHealth(25);
                    mp3hs.DamageMana(20);
                }
                else
                {
                    Debug.Log("You Don't Have Enough Mana");
                }
            });

            openNaturalHealBtn.onClick.AddListener(() =>
            {
                // SetNaturalHealing stops any running heal coroutine first, so repeated clicks do
                // not stack healing loops.
                hp1hs.SetNaturalHealing();
                hp2hs.SetNaturalHealing();
                hp3hs.SetNaturalHealing();
            });
            closeNaturalHealBtn.onClick.AddListener(() =>
            {
                hp1hs.StopNaturalHealing();
                hp2hs.StopNaturalHealing();
                hp3hs.StopNaturalHealing();
            });

            recoverFiftyManaBtn.onClick.AddListener(() =>
            {
                mp1hs.RestoreMana(50);
                mp2hs.RestoreMana(50);
                mp3hs.RestoreMana(50);
            });
            openNaturalManaBtn.onClick.AddListener(() =>
            {
                mp1hs.SetNaturalMana();
                mp2hs.SetNaturalMana();
                mp3hs.SetNaturalMana();
            });
            closeNaturalManaBtn.onClick.AddListener(() =>
            {
                mp1hs.StopNaturalMana();
                mp2hs.StopNaturalMana();
                mp3hs.StopNaturalMana();
            });

            // The health calls can reach Dead and raise onDead, while mana has no death handling
            // and is only zeroed.
            emptyAllBtn.onClick.AddListener(() =>
            {
                hp1hs.DamageHealth(hp1hs.maxHP);
                hp2hs.DamageHealth(hp2hs.maxHP);
                hp3hs.DamageHealth(hp3hs.maxHP);

                mp1hs.DamageMana(mp1hs.maxMana);
                mp2hs.DamageMana(mp2hs.maxMana);
                mp3hs.DamageMana(mp3hs.maxMana);
            });
            recoverAllBtn.onClick.AddListener(() =>
            {
                // Clearing isDead first lets Dead fire onDead again the next time this bar reaches
                // zero, since restoring HP alone does not reset it. Coroutines stopped by Dead are
                // not restarted here.
                hp1hs.isDead = false;
                hp2hs.isDead = false;
                hp3hs.isDead = false;

                hp1hs.RestoreHealth(hp1hs.maxHP);
                hp2hs.RestoreHealth(hp2hs.maxHP);
                hp3hs.RestoreHealth(hp3hs.maxHP);

                mp1hs.RestoreMana(mp1hs.maxMana);
                mp2hs.RestoreMana(mp2hs.maxMana);
                mp3hs.RestoreMana(mp3hs.maxMana);
            });

            openDotDmgBtn.onClick.AddListener(() => 
            {
                // Arguments are damage, interval and duration, and each setting gives five ticks:
                // 3 every 1 s for 5 s is 15 damage, and 7 every 3 s for 15 s is 35, before
                // reduction.
                hp1hs.SetDotDamage(3, 1, 5);
                hp2hs.SetDotDamage(4, 2, 10);
                hp3hs.SetDotDamage(7, 3, 15);
            });
            closeDotDmgBtn.onClick.AddListener(() => 
            {
                hp1hs.StopDotDmg();
                hp2hs.StopDotDmg();
                hp3hs.StopDotDmg();
            });

        }
    }
}
