/*
 * Groups the UI hover, click and menu open or close sounds with the button hover-grow settings
 * into one asset made from the create menu.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "UI Preset", menuName = "GameData/UI Peset", order = 1)]
public class UISettingsPresetScriptable : ScriptableObject
{
    public AudioClipEntry hoverSFX;
    public AudioClipEntry unhoverSFX;
    public AudioClipEntry btnClickSFX;

    public AudioClipEntry MenuOpenSFX;
    public AudioClipEntry MenuCloseSFX;

    public AudioClipEntry SubmenuOpenSFX;
    public AudioClipEntry SubmenuCloseSFX;

    

    public float btnHoverGrowMultiplier = 0.05f;
    public float btnHoverGrowSpeed = 1500;
}
