/*
 * Holds one chat message as a role and content pair, serialized under the lowercase keys role and
 * content.
 */
using System;
using Newtonsoft.Json;

namespace ElvoLia
{
    [Serializable]
    public struct CrawlerMessageData
    {
        public CrawlerMessageData(string role, string content)
        {
            this.role = role;
            this.content = content;
        }

        [JsonProperty("role")]
        public string role;

        [JsonProperty("content")]
        public string content;
    }
}
