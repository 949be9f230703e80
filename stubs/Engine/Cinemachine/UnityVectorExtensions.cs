// Stand-in for Cinemachine.Utility's Damper and Vector3.ProjectOntoPlane extension.
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class Damper
    {
        // The part of `initial` to apply this frame so that what is left decays exponentially
        // with time constant dampTime: initial * (1 - e^(-deltaTime / dampTime)).
        public static float Damp(float initial, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f) return initial;
            if (deltaTime <= 0f) return 0f;
            return initial * (1f - Mathf.Exp(-deltaTime / dampTime));
        }
    }

    public static class UnityVectorExtensions
    {
        // Removes the part of the vector along planeNormal.
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
        {
            float sqr = Vector3.Dot(planeNormal, planeNormal);
            if (sqr < 1e-12f) return vector;
            return vector - planeNormal * (Vector3.Dot(vector, planeNormal) / sqr);
        }
    }
}
