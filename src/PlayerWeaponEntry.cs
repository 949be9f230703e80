/*
 * Pairs a held weapon's loot data with its scene objects and passes through that data's fire and
 * reload clips.
 */
using UnityEngine;

[System.Serializable]
public class PlayerWeaponEntry
{
    public LootItemScriptableObject data;
    public GameObject obj;
    public GameObject muzzleFlash;

    public Transform leftHandIk;
    
    /// <summary>
    /// These read through data on every access, so they throw if data is unset.
    /// </summary>
    public AudioClip[] FireSFX => data.fireSfx;
    public AudioClip[] ReloadSFX => data.reloadSfx;
}
