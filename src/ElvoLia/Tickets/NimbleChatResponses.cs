using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// A ticket's replies in the order they came: one per response type and mode token, a newer
    /// reply of the same kind replacing the older one's content.
    /// </summary>
    [Serializable]
    internal sealed class NimbleChatResponses
    {
        [JsonProperty("Answers")]
        [SerializeField]
        internal List<TextResponse> Answers;

        internal NimbleChatResponses()
        {
            Answers = new List<TextResponse>();
        }

        /// <summary>
        /// Deep copy; a null source gives no answers.
        /// </summary>
        internal NimbleChatResponses(NimbleChatResponses other)
            : this(other?.Answers)
        {
        }

        /// <summary>
        /// Copies the answers, dropping null entries.
        /// </summary>
        [JsonConstructor]
        internal NimbleChatResponses([JsonProperty("Answers")] List<TextResponse> answers)
        {
            Answers = answers == null
                ? new List<TextResponse>()
                : answers.Where(a => a != null).Select(a => new TextResponse(a)).ToList();
        }

        [JsonIgnore]
        internal List<TextResponse> NonEmptyAnswers
            => Answers.Where(a => a != null && !string.IsNullOrWhiteSpace(a.Content)).ToList();

        [JsonIgnore]
        internal string LatestAnswerContent
            => NonEmptyAnswers.LastOrDefault()?.Content ?? string.Empty;

        /// <summary>
        /// Replaces the content of the answer with the same type and mode token, or appends a new
        /// answer. Returns false when the content was already there.
        /// </summary>
        internal bool AddOrReplaceModeResponse(string content, TextResponseType type, string modeToken)
        {
            content = content ?? string.Empty;
            string source = modeToken ?? string.Empty;
            long now = DateTime.Now.Ticks;

            TextResponse existing = Answers.LastOrDefault(a => a != null && a.ResponseType == type && a.Source == source);
            if (existing != null)
            {
                if (existing.Content == content)
                {
                    return false;
                }

                existing.Content = content;
                existing.GeneratedAtTicks = now;
                return true;
            }

            TextResponse previous = Answers.LastOrDefault(a => a != null);
            int seconds = previous == null || previous.GeneratedAtTicks <= 0
                ? 0
                : (int)TimeSpan.FromTicks(now - previous.GeneratedAtTicks).TotalSeconds;
            Answers.Add(new TextResponse(content, seconds, now, type, source));
            return true;
        }

        /// <summary>
        /// Merges the summaries of tickets saved before answers were kept as a list: the plan
        /// summary as the preliminary answer, the response summary as the final one, the backend's
        /// text as the chat answer. Empty values add nothing.
        /// </summary>
        internal void AddOrReplaceIfPresent(string planSummary, string responseSummary, string backendTextResponse)
        {
            if (!string.IsNullOrWhiteSpace(planSummary))
            {
                AddOrReplaceModeResponse(planSummary, TextResponseType.PRELIMINARY, null);
            }

            if (!string.IsNullOrWhiteSpace(responseSummary))
            {
                AddOrReplaceModeResponse(responseSummary, TextResponseType.FINAL, null);
            }

            if (!string.IsNullOrWhiteSpace(backendTextResponse))
            {
                AddOrReplaceModeResponse(backendTextResponse, TextResponseType.CHAT, null);
            }
        }

        /// <summary>
        /// The content of the latest non-empty answer of the type, or empty.
        /// </summary>
        internal string GetContent(TextResponseType type)
        {
            return NonEmptyAnswers.LastOrDefault(a => a.ResponseType == type)?.Content ?? string.Empty;
        }

        /// <summary>
        /// The status shown while a ticket runs: its latest preliminary answer.
        /// </summary>
        internal string GetStatusResponseContent()
        {
            return GetContent(TextResponseType.PRELIMINARY);
        }
    }
}
