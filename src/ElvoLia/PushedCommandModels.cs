/*
 * Defines a pushed command envelope, with an index, a type string and a payload kept as a raw
 * JToken so its shape can vary by command, together with the reply shape that carries a result or
 * an error.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvoLia
{
    [Serializable]
    internal sealed class PushedCommandEnvelope
    {
        [JsonProperty("index")]
        internal long Index;

        [JsonProperty("type")]
        internal string Type;

        [JsonProperty("payload")]
        internal JToken Payload;
    }

    [Serializable]
    internal sealed class PushedCommandResultPayload
    {
        /// <summary>
        /// Null members are omitted, so a reply with only one of result or error set contains just
        /// that key.
        /// </summary>
        [JsonProperty("result", NullValueHandling = NullValueHandling.Ignore)]
        internal object Result;

        [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
        internal string Error;
    }
}
