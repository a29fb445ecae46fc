using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Parsing
{
    /// <summary>
    /// The builder's scene patch: a tree of changes, each with its components and children.
    /// </summary>
    [Serializable]
    internal class ScenePatchData
    {
        [JsonProperty("changes")]
        public List<ScenePatchChangeData> Changes;
    }

    [Serializable]
    internal class ScenePatchChangeData
    {
        [JsonProperty("action")]
        public string Action;

        [JsonProperty("targetId")]
        public string TargetId;

        [JsonProperty("parentId")]
        public string ParentId;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("properties")]
        public JObject Properties;

        [JsonProperty("components")]
        public List<ScenePatchComponentData> Components;

        [JsonProperty("children")]
        public List<ScenePatchChangeData> Children;
    }

    [Serializable]
    internal class ScenePatchComponentData
    {
        [JsonProperty("type")]
        public string Type;

        [JsonProperty("values")]
        public JObject Values;

        [JsonProperty("action")]
        public string Action;
    }
}
