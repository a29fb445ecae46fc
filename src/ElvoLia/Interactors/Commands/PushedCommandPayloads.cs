using System;
using Newtonsoft.Json;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Payload of "debug.get_ticket_data", and of the ticket event sent when the ticket is done.
    /// </summary>
    [Serializable]
    internal class GetTicketDataPayload
    {
        [JsonProperty("BatchID")]
        internal long BatchID;

        [JsonProperty("TicketID")]
        internal string TicketID;
    }

    /// <summary>
    /// Payload of "assets.list": the compression may be given at the top level or under params.
    /// </summary>
    [Serializable]
    internal class AssetsListPayload
    {
        [JsonProperty("compression")]
        internal string Compression;

        [JsonProperty("params")]
        internal CompressionParams Params;
    }

    /// <summary>
    /// Payload of "scene.list_gameobjects", shaped as the assets list one.
    /// </summary>
    [Serializable]
    internal class SceneListGameObjectsPayload
    {
        [JsonProperty("compression")]
        internal string Compression;

        [JsonProperty("params")]
        internal CompressionParams Params;
    }

    [Serializable]
    internal class CompressionParams
    {
        [JsonProperty("compression")]
        internal string Compression;
    }

    /// <summary>
    /// Payload of "scene.hierarchy_json": the most characters the answer may hold.
    /// </summary>
    [Serializable]
    internal class SceneHierarchyJsonCommandPayload
    {
        [JsonProperty("params")]
        internal SceneHierarchyJsonParams Params;
    }

    [Serializable]
    internal class SceneHierarchyJsonParams
    {
        [JsonProperty("maxCharacters")]
        internal int MaxCharacters;
    }
}
