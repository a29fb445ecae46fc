using System;
using System.Collections.Generic;
using ElvoLia.Parsing;
using ElvoLia.WebDataTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvoLia
{
    /// <summary>
    /// The builder's reply: its contents come as a JSON string in Payload.
    /// </summary>
    [Serializable]
    internal sealed class BuilderResponseEnvelope
    {
        [JsonProperty]
        internal string Payload;
    }

    /// <summary>
    /// What the builder produced for a ticket: the scene patch, the assets to fetch, the scripts
    /// and their setup, the animator and particle setups, the terrain and the summary text.
    /// </summary>
    [Serializable]
    internal sealed class UnifiedBuilderOutputContentsDto
    {
        [JsonProperty]
        internal ScenePatchData ScenePatch;

        [JsonProperty]
        internal UnifiedBuilderAssetLibraryDto AssetClassLibrary;

        /// <summary>
        /// Either an object of script name to source text or a list of scripts.
        /// </summary>
        [JsonProperty]
        internal JToken ScriptWriterOutputs;

        [JsonProperty]
        internal JToken ScriptSetupperOutput;

        [JsonProperty]
        internal List<AnimationSetupResultDto> AnimationSetups = new List<AnimationSetupResultDto>();

        [JsonProperty]
        internal List<ParticleSystemTargetOutputDto> ParticleSystemTargetData;

        [JsonProperty]
        internal string SolutionSummaryOutput;

        [JsonProperty]
        internal string TerrainGeneratorOutput;
    }

    /// <summary>
    /// The assets the builder's plan uses, by key: materials and 3D models.
    /// </summary>
    [Serializable]
    internal sealed class UnifiedBuilderAssetLibraryDto
    {
        [JsonProperty]
        internal Dictionary<string, UnifiedDownloadMaterialDto> Materials;

        [JsonProperty]
        internal Dictionary<string, UnifiedBuilderVisual3DModelDto> Visual3DModels;
    }

    [Serializable]
    internal sealed class UnifiedBuilderVisual3DModelDto
    {
        [JsonProperty]
        internal string Id;

        [JsonProperty]
        internal string Description;
    }

    /// <summary>
    /// One animator controller writer's output for its target controller.
    /// </summary>
    [Serializable]
    internal sealed class AnimationSetupResultDto
    {
        [JsonProperty]
        internal AnimationSetupTargetDto Target;

        [JsonProperty]
        internal string Output;
    }

    [Serializable]
    internal sealed class AnimationSetupTargetDto
    {
        [JsonProperty]
        internal string Identifier;
    }

    /// <summary>
    /// One particle system's settings as JSON text, for the particle system class ClassId.
    /// </summary>
    [Serializable]
    internal sealed class ParticleSystemTargetOutputDto
    {
        [JsonProperty]
        internal string ClassId;

        [JsonProperty]
        internal string Output;
    }
}
