using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia.Parsing;
using ElvoLia.WebDataTypes;

namespace ElvoLia
{
    /// <summary>
    /// The builder's reply: Payload is itself a JSON string holding the contents.
    /// </summary>
    [Serializable]
    internal class BuilderResponseEnvelope
    {
        [JsonProperty("payload")]
        public string Payload;
    }

    [Serializable]
    internal class UnifiedBuilderOutputContentsDto
    {
        [JsonProperty("scenePatch")]
        public ScenePatchData ScenePatch;

        [JsonProperty("assetClassLibrary")]
        public UnifiedBuilderAssetLibraryDto AssetClassLibrary;

        [JsonProperty("particleSystemTargetData")]
        public List<ParticleSystemTargetOutputDto> ParticleSystemTargetData;

        [JsonProperty("scriptWriterOutputs")]
        public JToken ScriptWriterOutputs;

        [JsonProperty("scriptSetupperOutput")]
        public JToken ScriptSetupperOutput;

        [JsonProperty("animationSetups")]
        public List<AnimationSetupResultDto> AnimationSetups;

        [JsonProperty("solutionSummaryOutput")]
        public string SolutionSummaryOutput;

        [JsonProperty("terrainGeneratorOutput")]
        public string TerrainGeneratorOutput;
    }

    [Serializable]
    internal class UnifiedBuilderAssetLibraryDto
    {
        [JsonProperty("materials")]
        public Dictionary<string, UnifiedDownloadMaterialDto> Materials;

        [JsonProperty("visual3DModels")]
        public Dictionary<string, UnifiedBuilderVisual3DModelDto> Visual3DModels;
    }

    [Serializable]
    internal class UnifiedBuilderVisual3DModelDto
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("description")]
        public string Description;
    }

    [Serializable]
    internal class ParticleSystemTargetOutputDto
    {
        [JsonProperty("classId")]
        public string ClassId;

        [JsonProperty("output")]
        public string Output;
    }

    [Serializable]
    internal class AnimationSetupResultDto
    {
        [JsonProperty("target")]
        public AnimationSetupTargetDto Target;

        [JsonProperty("output")]
        public string Output;
    }

    [Serializable]
    internal class AnimationSetupTargetDto
    {
        [JsonProperty("identifier")]
        public string Identifier;
    }
}
