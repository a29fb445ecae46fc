/*
 * Picks a material for a terrain's material template. ApplyTemplate reads the active render
 * pipeline asset and the terrain's current template, and asks two predicates whether a change is
 * needed. If so, it takes the material from GetDefaultMaterial. That is the pipeline's default
 * terrain material when a pipeline is set. Otherwise it is a fallback material, built from a
 * shader looked up by name and kept in a static field for reuse.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering;
using ElvoLia;
using ElvoLia.NimbleModifications;
using TerrainData = UnityEngine.TerrainData;

namespace App.AssetPaths
{
    /// <summary>
    /// Assigns the active render pipeline's default terrain material to a terrain whose template is missing
    /// or still uses the fallback shader.
    /// </summary>
    internal static class MaterialResolver
    {
        internal static void ApplyTemplate(UnityEngine.Terrain terrain)
        {
            if (terrain == null)
            {
                return;
            }

            var renderPipeline = GraphicsSettings.currentRenderPipeline;
            var templateMaterial = terrain.materialTemplate;

            // With a pipeline, the template is replaced when it is missing, has no shader, or uses
            // the ShaderUrpLit shader. Without a pipeline, it is only filled when missing or
            // shaderless. So an authored material on any other shader is always kept.
            if (!ShouldReplaceTemplate(renderPipeline, templateMaterial) && !ShouldFillMissingTemplate(renderPipeline, templateMaterial))
            {
                return;
            }
            // Passing false hands the terrain the shared instance rather than a copy, so edits to
            // this template reach every terrain holding the same material.
            var material = GetDefaultMaterial(false);
            if (material == null)
            {
                return;
            }

            terrain.materialTemplate = material;
        }

        internal static Material GetDefaultMaterial(bool createCopy = false)
        {
            var pipeline = GraphicsSettings.currentRenderPipeline;
            if (pipeline != null)
            {
                var defaultMaterial = pipeline.defaultTerrainMaterial;
                if (defaultMaterial == null)
                {
                    Debug.LogWarning(InternalPaths.WarnTerrainRpDefaultMaterialNull, pipeline);
                    return null;
                }

                if (createCopy)
                {
                    return new Material(defaultMaterial)
                    {
                        name = defaultMaterial.name + InternalPaths.MatClone
                    };
                }

                return defaultMaterial;
            }

            // The fallback is built on first need. If the shader lookup fails, nothing is stored,
            // so a later call tries the lookup again.
            if (fallbackMaterial == null)
            {
                var shader = Shader.Find(InternalPaths.ShaderUrpLit);
                if (shader == null)
                {
                    Debug.LogWarning(InternalPaths.WarnUrpLitShader);
                    return null;
                }

                fallbackMaterial = new Material(shader)
                {
                    name = InternalPaths.MatWave
                };
            }

            // Callers asking for a copy get a separate Material with the MatClone suffix, so their
            // changes leave the cached fallback untouched.
            if (createCopy)
            {
                return new Material(fallbackMaterial)
                {
                    name = fallbackMaterial.name + InternalPaths.MatClone
                };
            }

            return fallbackMaterial;
        }

        private static bool ShouldReplaceTemplate(RenderPipelineAsset renderPipeline, Material templateMaterial)
        {
            if (renderPipeline == null)
            {
                return false;
            }

            if (templateMaterial == null || templateMaterial.shader == null)
            {
                return true;
            }

            // Ordinal comparison means only an exact, case-sensitive match of the shader name
            // counts.
            return string.Equals(
                templateMaterial.shader.name,
                InternalPaths.ShaderUrpLit,
                System.StringComparison.Ordinal);
        }

        private static bool ShouldFillMissingTemplate(RenderPipelineAsset renderPipeline, Material templateMaterial)
        {
            // Replace null scaffolds only when nothing meaningful is authored.
            return renderPipeline == null && (templateMaterial == null || templateMaterial.shader == null);
        }

        private static Material fallbackMaterial;
    }
}
