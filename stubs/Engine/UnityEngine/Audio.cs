// Stand-in for Unity's AudioClip and AudioSource (no sound: keeps settings and tells what is playing on simulated time).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }

        // Host side: a blank placeholder clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // Playback runs on Time.unscaledTime (audio ignores timeScale): a clip plays for length / pitch seconds.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        [SerializeField] float m_Volume = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;
        [NonSerialized] List<(AudioClip clip, float end)> oneShots = new List<(AudioClip, float)>();

        // Host side: raised for every Play and PlayOneShot with the clip and its effective volume.
        public static event Action<AudioSource, AudioClip, float> Played;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        static float Now => Time.unscaledTime;
        float Rate => Math.Max(Math.Abs(pitch), 1e-4f);
        float Elapsed => (Now - startTime) * Rate;

        public bool isPlaying =>
            playing && clip != null && (loop || Elapsed < clip.length) || oneShots.Any(o => o.end > Now);

        // Host side: the clips sounding now (the source's clip and running one-shots).
        public AudioClip[] playingClips =>
            oneShots.Where(o => o.end > Now).Select(o => o.clip)
                .Prepend(playing && clip != null && (loop || Elapsed < clip.length) ? clip : null).Where(c => c != null).ToArray();

        public void Play()
        {
            if (clip == null) return;
            playing = true; startTime = Now;
            Played?.Invoke(this, clip, mute ? 0f : volume);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("No clip given, so no sound plays."); return; }
            oneShots.RemoveAll(o => o.end <= Now);
            oneShots.Add((clip, Now + clip.length / Rate));
            Played?.Invoke(this, clip, mute ? 0f : volume * volumeScale);
        }

        public void Stop() { playing = false; oneShots.Clear(); }

        void OnEnable() { if (playOnAwake && clip != null && !isPlaying) Play(); }
        void OnDisable() => Stop();

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }
}
