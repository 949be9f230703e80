/*
 * Keeps one persistent AudioSource for UI sounds; a newer instance destroys the older one's
 * GameObject, and the static PlayClip calls play one-shots through it.
 */
using UnityEngine;

public class UIAudioManager : MonoBehaviour
{
    public static UIAudioManager instance;
    public AudioSource source;

    /// <summary>
    /// Fills in the AudioSource from the same GameObject while editing, when none is assigned.
    /// </summary>
    private void OnValidate()
    {
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }
    }
    private void Awake()
    {
        if (instance != null)
        {
            instance.Destroy();
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static void PlayClip(AudioClip clip, float volume = 1f)
    {
        if (clip != null)
        {
            instance.source.PlayOneShot(clip, volume);
        }
    }
    /// <summary>
    /// The entry's volumeMultiplier is passed as the one-shot volume scale.
    /// </summary>
    public static void PlayClip(AudioClipEntry entry)
    {
        if (entry.clip != null)
        {
            instance.source.PlayOneShot(entry.clip, entry.volumeMultiplier);
        }
    }

    public void Destroy()
    {
        instance = null;
        Destroy(gameObject);
    }
}
