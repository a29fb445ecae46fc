using System;
using Newtonsoft.Json;

namespace ElvoLia
{
    /// <summary>
    /// A script as the builder writes it and as the compile check sends it.
    /// </summary>
    [Serializable]
    public class NimbleScript
    {
        [JsonProperty("scriptName")]
        public string ScriptName;

        [JsonProperty("contents")]
        public string Contents;

        [JsonProperty("localPath")]
        public string LocalPath;
    }
}
