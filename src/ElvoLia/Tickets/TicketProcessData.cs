/*
 * Models a chat history as a list of question-and-answer records, each carrying its message source
 * and action state. ChatHistory's copy and Json.NET constructors both deep-copy through
 * MessageQuestionAndAnswer's copy constructor. The history therefore owns fresh message objects,
 * and a null entry becomes a default message.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;

using ElvoLia.Placement;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class MessageQuestionAndAnswer
    {
        [JsonProperty("question")]
        [SerializeField]
        internal string Question;

        [JsonProperty("answer")]
        [SerializeField]
        internal string Answer;

        /// <summary>
        /// StringEnumConverter writes the source as its enum name, not as a number.
        /// </summary>
        [JsonProperty("messageSource")]
        [JsonConverter(typeof(StringEnumConverter))]
        [SerializeField]
        internal TicketMessageSource MessageSource;

        [JsonProperty("actionState")]
        [SerializeField]
        internal ActionSetState ActionState;

        internal MessageQuestionAndAnswer()
        {
            Question = string.Empty;
            Answer = string.Empty;
            MessageSource = TicketMessageSource.User;
            ActionState = ActionSetState.NO_ACTIONS;
        }

        internal MessageQuestionAndAnswer(MessageQuestionAndAnswer other)
        {
            // A null source produces the same defaults as the parameterless constructor: empty
            // texts, User and NO_ACTIONS.
            if (other == null)
            {
                Question = string.Empty;
                Answer = string.Empty;
                MessageSource = TicketMessageSource.User;
                ActionState = ActionSetState.NO_ACTIONS;
                return;
            }
            Question = other.Question;
            Answer = other.Answer;
            MessageSource = other.MessageSource;
            ActionState = other.ActionState;
        }

        [JsonConstructor]
        public MessageQuestionAndAnswer([JsonProperty("question")] string Question,
            [JsonProperty("answer")] string Answer,
            [JsonProperty("messageSource")] TicketMessageSource MessageSource = TicketMessageSource.User,
            [JsonProperty("actionState")] ActionSetState ActionState = ActionSetState.NO_ACTIONS)
        {
            // Question and answer are stored as given, so null text stays null.
            this.Question = Question;
            this.Answer = Answer;
            this.MessageSource = MessageSource;
            this.ActionState = ActionState;
        }
    }

    [Serializable]
    internal class ChatHistory
    {
        [JsonProperty("messages")]
        [SerializeField]
        internal List<MessageQuestionAndAnswer> Messages;

        /// <summary>
        /// A null list and an empty list both count as empty, and Count likewise reports 0 for a
        /// null list.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] internal bool IsEmpty => Messages == null || Messages.Count == 0;

        [JsonIgnore] internal int Count => Messages?.Count ?? 0;

        /// <summary>
        /// The indexer does no checks: an index outside 0..Count-1 throws, and so does a null list.
        /// </summary>
        internal MessageQuestionAndAnswer this[int index] => Messages[index];

        internal ChatHistory()
        {
            Messages = new List<MessageQuestionAndAnswer>();
        }

        internal ChatHistory(ChatHistory other)
        {
            // A null source and a source with no list both give an empty history.
            if (other == null || other.Messages == null)
            {
                Messages = new List<MessageQuestionAndAnswer>();
                return;
            }

            Messages = new List<MessageQuestionAndAnswer>();
            foreach (var message in other.Messages)
            {
                Messages.Add(new MessageQuestionAndAnswer(message));
            }
        }

        [JsonConstructor]
        public ChatHistory([JsonProperty("messages")] List<MessageQuestionAndAnswer> messages)
        {
            Messages = new List<MessageQuestionAndAnswer>();
            if (messages == null) return;

            // Example: messages [m1, null] give two entries, a copy of m1 and a default message
            // with empty texts.
            foreach (var message in messages)
            {
                Messages.Add(new MessageQuestionAndAnswer(message));
            }
        }
    }
}
