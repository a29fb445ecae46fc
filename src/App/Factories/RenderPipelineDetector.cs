/*
 * Works out which render pipeline the Unity project uses and what its default editor mode is, and
 * turns both into display strings. DetectActiveRenderPipeline reads the assigned default pipeline
 * asset and passes its runtime type name to ResolveRenderPipelineInfo. ResolveRenderPipelineInfo
 * matches that name against StringTable substrings to choose BuiltIn, URP, HDRP or Custom, along
 * with a display name and a rendering mode. GetModeDisplayName maps the GlobalState label from
 * GetDefaultModeLabel to a StringTable string. HasProjectMetadata reports whether a metadata
 * context carries any usable text.
 */
using Localization;
using ElvoLia.Indexing;
using TicketProcessing;
using UnityEditor;

namespace App.Factories
{
    internal static class RenderPipelineDetector
    {
        #region Externals
        internal static string GetDefaultModeLabel()
        {
            // Because this constant is true, any mode other than 2D returns Text26.
            const bool isLitShaderMode = true;
            if (EditorSettings.defaultBehaviorMode == EditorBehaviorMode.Mode2D)
            {
                return GlobalState.Text25;
            }

            return isLitShaderMode ? GlobalState.Text26 : GlobalState.Text27;
        }

        internal static string GetModeDisplayName()
        {
            var builtInDiscovery = GetDefaultModeLabel();
            // Matching is by string equality against the same GlobalState values that
            // GetDefaultModeLabel returns, so any other label falls through to Eu.
            if (builtInDiscovery == GlobalState.Text25)
            {
                return StringTable.We();
            }

            if (builtInDiscovery == GlobalState.Text26)
            {
                return StringTable.DE();
            }

            return StringTable.Eu();
        }

        /// <summary>
        /// Fields are checked in order and the first non-blank one returns true. A value made only
        /// of whitespace counts as absent.
        /// </summary>
        internal static bool HasProjectMetadata(ProjectMetaContext projectMetaContext)
        {
            if (!string.IsNullOrWhiteSpace(projectMetaContext.projectDimensionTechnical))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(projectMetaContext.projectDimensionUI))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(projectMetaContext.renderPipelineInfo.DisplayName))
            {
                return true;
            }

            return false;
        }

        internal static RenderPipelineInfo DetectActiveRenderPipeline()
        {
            // This is null when no pipeline asset is assigned, which leads to a null type name and
            // the BuiltIn result.
            var currentRenderPipe = UnityEngine.Rendering.GraphicsSettings.defaultRenderPipeline;
            
            string renderPipelineTypeName = currentRenderPipe != null ? currentRenderPipe.GetType().ToString() : null;

            // Passing false means a URP project reports the Wf rendering mode, which is the same
            // one used for built-in.
            var relativeShading = false;
            
            return ResolveRenderPipelineInfo(renderPipelineTypeName, relativeShading);
        }
        #endregion

        #region Internals
        /// <summary>
        /// A null or empty type name gives BuiltIn with WF and Wf. The URP substring is tested
        /// before the HDRP one, so a name containing both resolves to URP. Any other non-empty name
        /// becomes Custom.
        /// </summary>
        internal static RenderPipelineInfo ResolveRenderPipelineInfo(string renderPipelineTypeName, bool isShadergraph)
        {
            var renderPipeline = UnityRenderPipeline.BuiltIn;
            var displayName = StringTable.WF();
            var renderingMode = StringTable.Wf();
            if (string.IsNullOrEmpty(renderPipelineTypeName))
            {
                return new RenderPipelineInfo
                {
                    PipelineType = renderPipeline,
                    DisplayName = displayName,
                    RenderingMode = renderingMode
                };
            }
            
            if (renderPipelineTypeName.Contains(StringTable.WG()))
            {
                renderPipeline = UnityRenderPipeline.URP;
                displayName = StringTable.Wg();
                renderingMode = isShadergraph ? StringTable.WH() : StringTable.Wf();
            } else if (renderPipelineTypeName.Contains(StringTable.Wh()))
            {
                renderPipeline = UnityRenderPipeline.HDRP;
                displayName = StringTable.WI();
                renderingMode = StringTable.Wi();
            }
            else
            {
                renderPipeline = UnityRenderPipeline.Custom;
                displayName = StringTable.WJ();
                renderingMode = StringTable.Wj();
            }


            return new RenderPipelineInfo
            {
                PipelineType = renderPipeline,
                DisplayName = displayName,
                RenderingMode = renderingMode
            };
        }
        #endregion
    }
}
