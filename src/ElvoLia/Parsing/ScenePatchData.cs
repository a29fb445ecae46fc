using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Parsing
{
    /// <summary>
    /// The builder's scene patch: a tree of changes to scene objects, each with its properties and
    /// the components to add, set or remove.
    /// </summary>
    [Serializable]
    internal sealed class ScenePatchData
    {
        [JsonProperty]
        internal List<ScenePatchChangeData> Changes = new List<ScenePatchChangeData>();
    }

    /// <summary>
    /// One change: what to do with which object (by id, under which parent, under which name), its
    /// object properties, its components and the changes of its children.
    /// </summary>
    [Serializable]
    internal sealed class ScenePatchChangeData
    {
        [JsonProperty]
        internal string Action;

        [JsonProperty]
        internal string TargetId;

        [JsonProperty]
        internal string ParentId;

        [JsonProperty]
        internal string Name;

        [JsonProperty]
        internal JObject Properties;

        [JsonProperty]
        internal List<ScenePatchComponentData> Components = new List<ScenePatchComponentData>();

        [JsonProperty]
        internal List<ScenePatchChangeData> Children = new List<ScenePatchChangeData>();
    }

    /// <summary>
    /// One component of a change: its type name, the values to set and the action (a removal or
    /// not).
    /// </summary>
    [Serializable]
    internal sealed class ScenePatchComponentData
    {
        [JsonProperty]
        internal string Type;

        [JsonProperty]
        internal JObject Values;

        [JsonProperty]
        internal string Action;
    }
}
