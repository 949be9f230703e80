using UnityEngine;

public class URPtoHDRP : MonoBehaviour
{
    /// <summary>
    /// Switches every URP Lit material on this object and its children, inactive ones included, to
    /// HDRP Lit, copying textures by property name. It edits shared materials, so other renderers
    /// using them change too.
    /// </summary>
    public void Convert()
    {
        var renderers = GetComponentsInChildren<Renderer>(true);
        foreach (var renderer in renderers)
        {
            var materials = renderer.sharedMaterials;

            var urpPipeShader = Shader.Find("Universal Render Pipeline/Lit");
            var hdrpPipeShader = Shader.Find("HDRP/Lit");
            for (var i = 0; i < materials.Length; i++)
            {
                var material = materials[i];

                if (material == null || material.shader != urpPipeShader)
                {
                    continue;
                }

                // Textures are read before the shader changes, while the URP property names still
                // belong to the material's shader.
                var baseColorTexture = material.GetTexture("_BaseMap");
                var maskMapTexture = material.GetTexture("_MetallicGlossMap");
                var specularMap = material.GetTexture("_SpecGlossMap");
                var normalMapTexture = material.GetTexture("_BumpMap");
                var heightMap = material.GetTexture("_ParallaxMap");
                var occlusionMap = material.GetTexture("_OcclusionMap");
                var emissionMap = material.GetTexture("_EmissionMap");

                material.shader = hdrpPipeShader;
               
                material.SetTexture("_BaseColorMap", baseColorTexture);
                // The metallic map is assigned as the mask map as-is, with no channel repacking
                // here.
                material.SetTexture("_MaskMap", maskMapTexture);
                material.SetTexture("_NormalMap", normalMapTexture);
                material.SetTexture("_HeightMap", heightMap);
                material.SetTexture("_SpecularColorMap", specularMap);
                material.SetTexture("_EmissiveColorMap", emissionMap);
            }
        }
    }
}
