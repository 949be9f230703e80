/*
 * Holds the designer-set data for one loot item as a project asset. The weapon, throwable and
 * usable field groups each carry DrawIf attributes tied to the isWeapon, isThrowable or isUsable
 * flag, so the Inspector draws a group only when its flag is set. carryingLimit has no condition
 * and applies to every item.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/LootItemScriptableObject", order = 1)]
public class LootItemScriptableObject : ScriptableObject
{
    [Space(5)]
    [Header("Common Item Vars:")]
    public string displayName;
    public Sprite UIImage;
    public string spawnableName;
    public AudioClip pickupSFX;
    public bool isWeapon;
    
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public AnimationCurve DamageDistCurve;

    [Space(5)]
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    [Header("Weapon Item Vars")]
    public LootItemScriptableObject ammo;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float fireRate;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isAutomatic;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public int palletCount = 1;
    /// <summary>
    /// Its condition is palletCount greater than 1, not isWeapon. With palletCount at 8 it is
    /// drawn; at the default of 1 it is hidden and keeps its own default of 1.
    /// </summary>
    [DrawIf("palletCount", 1, ComparisonType.GreaterThan, DisablingType.DontDraw)]
    public int bulletSpread = 1;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public int roundsPerClip;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isPrimary;

    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public AudioClip[] fireSfx;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public AudioClip[] shellDropSfx;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public AudioClip[] reloadSfx;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public AudioClip[] emptyMagSfx;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public AnimatorOverrideController overrideController;

    
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float pushbackEffect = 1;
    [DrawIf("isWeapon", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float recoilMult = 1;

    [Space(5)]
    [Header("Throwable Vars:")]
    public bool isThrowable;
    [DrawIf("isThrowable", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public GameObject[] throwableBlastEffects;

    [DrawIf("isThrowable", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float throwableTimer = 3;
    [DrawIf("isThrowable", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float throwableDamage = 10;
    [DrawIf("isThrowable", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float throwableDamageRange = 10;

    [Space(5)]
    [Header("Usable Vars:")]
    public bool isUsable;
    [DrawIf("isUsable", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public int healthBoost;
    [DrawIf("isUsable", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public int shieldBoost;


    /// <summary>
    /// It is shown for every item and defaults to 0 unless set.
    /// </summary>
    public int carryingLimit;
}
