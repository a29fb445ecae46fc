using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// Display state for one ticket, serialized by both Unity and Json.NET, so the field names and
    /// JSON keys must stay in step with the constructor parameters below.
    /// </summary>
    [Serializable]
    internal sealed class TicketDisplayData
    {
        /// <summary>
        /// Whether the prompt evaluation classified the prompt as chit-chat.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("PromptEvaluationIsChat")]
        [JsonProperty("PromptEvaluationIsChat")]
        internal bool PromptEvaluationIsChitChat;

        /// <summary>
        /// Whether the display is collapsed.
        /// </summary>
        [JsonProperty("Collapsed")]
        [SerializeField]
        internal bool Collapsed = true;

        /// <summary>
        /// Whether the actions have been expanded for display.
        /// </summary>
        [JsonProperty("ExpandedActions")]
        [SerializeField]
        internal bool ExpandedActions;


        /// <summary>
        /// Whether the ticket presentation was canceled.
        /// </summary>
        [JsonProperty("WasCanceled")]
        [SerializeField]
        internal bool WasCanceled;


        /// <summary>
        /// The initial response time.
        /// </summary>
        [JsonProperty("InitialResponseTime")]
        [SerializeField]
        internal int InitialResponseTime;

        /// <summary>
        /// The action wait time.
        /// </summary>
        [JsonProperty("ActionWaitTime")]
        [SerializeField]
        internal int ActionWaitTime;

        /// <summary>
        /// Whether the prompt evaluation process is complete.
        /// </summary>
        [JsonProperty("PromptEvaluationComplete")]
        [SerializeField]
        internal bool PromptEvaluationComplete;

        /// <summary>
        /// Keeps the field initializers, so Collapsed is true here.
        /// </summary>
        internal TicketDisplayData()
        {
        }

        /// <summary>
        /// Copy constructor for the ticket display data.
        /// </summary>
        /// <param name="other"> The ticket display data to copy. </param>
        internal TicketDisplayData(TicketDisplayData other)
        {
            // With a null source every field keeps its default, so Collapsed stays true and the
            // rest stay false or zero.
            if (other == null) return;

            Collapsed = other.Collapsed;
            ExpandedActions = other.ExpandedActions;
            WasCanceled = other.WasCanceled;
            InitialResponseTime = other.InitialResponseTime;
            ActionWaitTime = other.ActionWaitTime;
            PromptEvaluationComplete = other.PromptEvaluationComplete;
            PromptEvaluationIsChitChat = other.PromptEvaluationIsChitChat;
        }

        /// <summary>
        /// Constructor for the ticket display data.
        /// </summary>
        /// <param name="Collapsed"> Whether the display is collapsed. </param>
        /// <param name="ExpandedActions"> Whether the actions are expanded. </param>
        /// <param name="WasCanceled"> Whether the ticket is canceled. </param>
        /// <param name="InitialResponseTime"> The initial response time. </param>
        /// <param name="ActionWaitTime"> The action wait time. </param>
        /// <param name="PromptEvaluationComplete"> Whether the prompt evaluation is complete. </param>
        /// <param name="PromptEvaluationIsChitChat"> Whether the prompt evaluation is chit-chat. </param>
        [JsonConstructor]
        internal TicketDisplayData([JsonProperty("Collapsed")] bool Collapsed,
            [JsonProperty("ExpandedActions")] bool ExpandedActions,
            [JsonProperty("WasCanceled")] bool WasCanceled,
            [JsonProperty("InitialResponseTime")] int InitialResponseTime,
            [JsonProperty("ActionWaitTime")] int ActionWaitTime,
            [JsonProperty("PromptEvaluationComplete")] bool PromptEvaluationComplete,
            [JsonProperty("PromptEvaluationIsChat")]
            bool PromptEvaluationIsChitChat
        )
        {
            this.Collapsed = Collapsed;
            this.ExpandedActions = ExpandedActions;
            this.WasCanceled = WasCanceled;
            this.InitialResponseTime = InitialResponseTime;
            this.ActionWaitTime = ActionWaitTime;
            this.PromptEvaluationComplete = PromptEvaluationComplete;
            this.PromptEvaluationIsChitChat = PromptEvaluationIsChitChat;
        }

        /// <summary>
        /// Same as the full constructor, with WasCanceled always false.
        /// </summary>
        internal TicketDisplayData(bool collapsed, bool expandedActions, int initialResponseTime,
            int actionWaitTime, bool promptEvaluationComplete, bool promptEvaluationIsChitChat)
            : this(collapsed, expandedActions, false, initialResponseTime, actionWaitTime,
                promptEvaluationComplete, promptEvaluationIsChitChat)
        {
        }
    }
}
