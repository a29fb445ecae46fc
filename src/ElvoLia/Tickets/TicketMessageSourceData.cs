/*
 * Defines two serializable data holders: a message-source record with a list of ticket ids and an
 * optional remote prompt id, and IntPath, a list of integer indices. Each type has a default, a
 * copy and a Json.NET constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class TicketMessageSourceData
    {
        [SerializeField] [JsonProperty("messageSource")]
        internal TicketMessageSource messageSource;

        [SerializeField] [JsonProperty("previousSameMessageTicketIDs")]
        internal List<string> previousSameMessageTicketIDs;

        [SerializeField] [JsonProperty("remotePromptId")]
        internal string remotePromptId;

        internal TicketMessageSourceData()
        {
            messageSource = TicketMessageSource.User;
            previousSameMessageTicketIDs = new List<string>();
        }

        internal TicketMessageSourceData(TicketMessageSourceData other)
        {
            // A null source returns early and leaves the enum at its default value, with the list
            // and prompt id null, unlike the parameterless constructor.
            if (other == null) return;

            messageSource = other.messageSource;
            // The list is copied, so the source's list must not be null.
            previousSameMessageTicketIDs = new List<string>(other.previousSameMessageTicketIDs);
            remotePromptId = other.remotePromptId;
        }

        [JsonConstructor]
        internal TicketMessageSourceData([JsonProperty("messageSource")] TicketMessageSource messageSource,
            [JsonProperty("previousSameMessageTicketIDs")]
            List<string> previousSameMessageTicketIDs, [JsonProperty("remotePromptId")] string remotePromptId = null)
        {
            this.messageSource = messageSource;
            // A list passed in is stored by reference, not copied; null becomes an empty list.
            this.previousSameMessageTicketIDs = previousSameMessageTicketIDs ?? new List<string>();
            this.remotePromptId = remotePromptId;
        }
    }

    [Serializable]
    internal class IntPath
    {
        [JsonProperty("Items")] [SerializeField]
        internal List<int> Items;

        internal IntPath()
        {
            Items = new List<int>();
        }

        internal IntPath(IntPath other)
        {
            // Both other and its Items must be non-null; the items are copied into a new list.
            Items = new List<int>(other.Items);
        }

        [JsonConstructor]
        internal IntPath(
            [JsonProperty("Items")]
            List<int> items)
        {
            Items = items ?? new List<int>();
        }
    }
}
