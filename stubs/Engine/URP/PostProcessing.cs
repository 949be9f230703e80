// Stand-in for URP's UnityEngine.Rendering.Universal Bloom, Vignette, LiftGammaGain and ColorAdjustments volume components.
using System;

namespace UnityEngine.Rendering.Universal
{
    /// <summary>
    /// These effects only hold their values in this stub; unlike URP, nothing reads them to render
    /// bloom, vignette or colour grading.
    /// </summary>
    [Serializable]
    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }

    [Serializable]
    public sealed class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    [Serializable]
    public sealed class LiftGammaGain : VolumeComponent
    {
        // xyz: colour, w: offset added to all channels.
        public Vector4Parameter gamma = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
        public Vector4Parameter gain = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
    }

    [Serializable]
    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }
}
