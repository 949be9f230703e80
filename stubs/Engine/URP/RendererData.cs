// Stand-in for URP's UniversalRendererData, ScriptableRendererFeature and ScreenSpaceAmbientOcclusion (renderer asset and its features).
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRendererData : ScriptableObject
    {
        public List<ScriptableRendererFeature> rendererFeatures = new List<ScriptableRendererFeature>();
    }

    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        public abstract void Create();
    }

    public class ScreenSpaceAmbientOcclusion : ScriptableRendererFeature
    {
        // The material the effect renders with; kept private as in URP (SettingsManager reaches it by reflection).
        Material m_Material;

        public ScreenSpaceAmbientOcclusion() { Create(); }

        public override void Create()
        {
            if (m_Material == null)
                m_Material = new Material(Shader.Find("Ambient occlusion")) { name = "Ambient occlusion" };
        }
    }
}
