// Stand-in for Cinemachine's CinemachineCore.Stage, CameraState, LensSettings and SaveDuringPlay attribute.
using System;
using UnityEngine;

namespace Cinemachine
{
    public static class CinemachineCore
    {
        // Pipeline stages in the order the brain runs them; Finalize is last.
        public enum Stage { Body, Aim, Finalize }
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public LensSettings(float fieldOfView) { FieldOfView = fieldOfView; }
        public static LensSettings Default => new LensSettings(60f);
    }

    public struct CameraState
    {
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public LensSettings Lens;
        public static CameraState Default => new CameraState { RawPosition = Vector3.zero, RawOrientation = Quaternion.identity, Lens = LensSettings.Default };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute { }
}
