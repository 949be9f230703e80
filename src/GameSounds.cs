/*
 * Plays a one-shot sound when a player joins and fades battle music in or out based on the static
 * isBattling flag. Awake silences the music source. Update starts a clip when the flag changes and
 * then eases the volume toward 1 or 0 every frame.
 */
using UnityEngine;

public class GameSounds : MonoBehaviour
{
    /// <summary>
    /// Music counts as playing whenever the volume is above zero, including during a fade-out.
    /// </summary>
    public static bool isBattleMusicPlaying { 
        get{
            return instance.battleAudioSource.volume > 0;
        } }

    public static GameSounds instance;


    public AudioClip newPlayerSFX;

    public AudioClip[] battleClips;
    public AudioSource battleAudioSource; 
    public static bool isBattling;
    bool _prevBattling = false;

    private void Awake()
    {
        instance = this;

        battleAudioSource.volume = 0;
    }

    public static void PlayNewPlayerSFX()
    {
        AudioSource.PlayClipAtPoint(instance.newPlayerSFX, Camera.main.transform.position);
    }

    public static void TurnOnBattleMusic() { instance.turnOnBattleMusic(); }
    public static void TurnOffBattleMusic() { instance.turnOffBattleMusic(); }

    void turnOnBattleMusic()
    {
        // A new random clip is picked only after the volume has reached zero, so restarting in the
        // middle of a fade keeps the current clip.
        if (isBattleMusicPlaying)
            return;

        battleAudioSource.clip = battleClips[Random.Range(0, battleClips.Length)];
        battleAudioSource.Play();
    }

    void turnOffBattleMusic()
    {
    }

    private void Update()
    {
        if(_prevBattling != isBattling)
        {
            turnOnBattleMusic();
            _prevBattling = isBattling;
        }

        // Moves 1% of the gap per frame when fading in and 0.5% when fading out. From zero, the
        // first frame of battle raises the volume to 0.01.
        battleAudioSource.volume = Mathf.Lerp(battleAudioSource.volume, (isBattling ? 1 : 0), isBattling ? 0.01f : 0.005f);
    }
}
