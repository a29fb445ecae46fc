/*
 * Holds a search request body with a query, a k_limit count, a type and a character flag. The
 * constructor parameters carry the same JsonProperty names as the fields they fill.
 */
using System;
using Newtonsoft.Json;

namespace ElvoLia
{
    [Serializable]
    internal struct RequestData
    {
        internal RequestData([JsonProperty("query")] string query, [JsonProperty("k_limit")] int k_limit, [JsonProperty("type")] string type, [JsonProperty("is_character")] bool is_character)
        {
            this.query = query;
            this.k_limit = k_limit;
            this.type = type;
            this.is_character = is_character;
        }

        [JsonProperty("query")]
        public string query;

        [JsonProperty("k_limit")]
        public int k_limit;

        [JsonProperty("type")]
        public string type;

        [JsonProperty("is_character")]
        public bool is_character;
    }

}
