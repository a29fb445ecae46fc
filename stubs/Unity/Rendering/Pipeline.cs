// Stand-in for the Unity host: render pipeline settings (the built-in pipeline unless one is set).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    [System.Flags]
    public enum UVChannelFlags { UV0 = 1, UV1 = 2, UV2 = 4, UV3 = 8 }

    public abstract class RenderPipelineAsset : ScriptableObject
    {
        public virtual Material defaultTerrainMaterial => null;
    }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset defaultRenderPipeline { get; set; }

        // The stand-in has no quality levels, so the current pipeline is the default one.
        public static RenderPipelineAsset currentRenderPipeline => defaultRenderPipeline;
    }
}
