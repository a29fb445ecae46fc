using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// One whole script as the builder exchanges it with the backend: its file name, its folder
    /// in the project and its source text.
    /// </summary>
    [Serializable]
    public sealed class NimbleScript
    {
        [JsonProperty]
        [SerializeField]
        internal string ScriptName;

        [JsonProperty]
        [SerializeField]
        internal string LocalPath;

        [JsonProperty]
        [SerializeField]
        internal string Contents;
    }
}
