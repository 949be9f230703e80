// Stand-in for Unity's ParticleSystem (plays for its duration on simulated time, no particles) and Gizmos (editor drawing: no-ops).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Host side: how long one cycle plays (the engine's main.duration / main.loop / playOnAwake).
        public float duration = 1f;
        public bool loop, playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public bool isPlaying => playing && (loop || Time.time - startTime < duration);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!isPlaying) { playing = true; startTime = Time.time; }
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Play(false);
        }

        void OnEnable() { if (playOnAwake) Play(false); }
        void OnDisable() => playing = false;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
