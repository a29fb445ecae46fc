using System;
using Newtonsoft.Json;

namespace ElvoLia.Indexing
{
    /// <summary>
    /// The render pipeline the project uses, as RenderPipelineDetector reports it for the
    /// project metadata.
    /// </summary>
    [Serializable]
    internal sealed class RenderPipelineInfo
    {
        [JsonProperty("PipelineType_RPI")]
        internal UnityRenderPipeline PipelineType;

        [JsonProperty("DisplayName_RPI")]
        internal string DisplayName;

        [JsonProperty("RenderingMode_RPI")]
        internal string RenderingMode;
    }
}
