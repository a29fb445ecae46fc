/*
 * Serializable text answer holding content, an answer type, a source, a tick timestamp and the
 * seconds since the previous answer, with default, copy and JSON constructors.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal sealed class TextResponse
    {
        [JsonProperty("Content")]
        [SerializeField]
        internal string Content;

        [JsonProperty("SecondsSincePrevious")]
        [SerializeField]
        internal int SecondsSincePrevious;

        [JsonProperty("GeneratedAtTicks")]
        [SerializeField]
        internal long GeneratedAtTicks;

        /// <summary>
        /// Serialized under the name AnswerType, which the JSON constructor also reads.
        /// </summary>
        [JsonProperty("AnswerType")]
        [SerializeField]
        internal TextResponseType ResponseType;

        [JsonProperty("Source")]
        [SerializeField]
        internal string Source;

        internal TextResponse()
        {
            Content = string.Empty;
            SecondsSincePrevious = 0;
            GeneratedAtTicks = 0L;
            ResponseType = TextResponseType.UNKNOWN;
            Source = string.Empty;
        }

        /// <summary>
        /// A null argument leaves every field at its type default, so Content and Source stay null,
        /// unlike the parameterless constructor, which sets them to empty and the type to UNKNOWN.
        /// </summary>
        internal TextResponse(TextResponse txtResponse)
        {
            if (txtResponse == null)
            {
                return;
            }

            Content = txtResponse.Content;
            SecondsSincePrevious = txtResponse.SecondsSincePrevious;
            GeneratedAtTicks = txtResponse.GeneratedAtTicks;
            ResponseType = txtResponse.ResponseType;
            Source = txtResponse.Source;
        }

        /// <summary>
        /// Null strings become empty, and a negative SecondsSincePrevious is clamped to zero, e.g.
        /// -5 becomes 0 while 12 stays 12.
        /// </summary>
        [JsonConstructor]
        internal TextResponse(
            [JsonProperty("Content")] string content,
            [JsonProperty("SecondsSincePrevious")] int secondsSincePrevious,
            [JsonProperty("GeneratedAtTicks")] long generatedAtTicks,
            [JsonProperty("AnswerType")] TextResponseType responseType,
            [JsonProperty("Source")] string source)
        {
            Content = content ?? string.Empty;
            SecondsSincePrevious = Math.Max(0, secondsSincePrevious);
            GeneratedAtTicks = generatedAtTicks;
            ResponseType = responseType;
            Source = source ?? string.Empty;
        }
    }
}
