/*
 * Links a ticket id to an optional NimbleAction and a floating flag, and serializes them through
 * Unity and JSON. By default the id is empty, the flag is off and there is no action. Newtonsoft
 * matches the JSON constructor's parameters by property name, so their order does not matter.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class FloatingAction
    {
        [JsonProperty("ticketId")]
        [SerializeField] internal string ticketId;
        
        [JsonProperty("ticketSetupIsFloating")]
        [SerializeField] internal bool ticketSetupIsFloating;
        
        [JsonProperty("nimbleAction")]
        [SerializeField] internal NimbleAction action;

        internal FloatingAction()
        {
            ticketId = string.Empty;
            ticketSetupIsFloating = false;
            action = null;
        }

        internal FloatingAction(FloatingAction floatingAction)
        {
            // A null source leaves the id null, unlike the parameterless constructor, which sets
            // it to empty.
            if (floatingAction == null) return;
            
            ticketId = floatingAction.ticketId;
            ticketSetupIsFloating = floatingAction.ticketSetupIsFloating;
            // The copy gets its own NimbleAction instance instead of sharing the source's.
            action = floatingAction.action != null ? new NimbleAction(floatingAction.action) : null;
        }

        [JsonConstructor]
        internal FloatingAction([JsonProperty("ticketId")] string ticketId,
                                [JsonProperty("nimbleAction")] NimbleAction action,
                                [JsonProperty("ticketSetupIsFloating")] bool ticketSetupIsFloating)
        {
            this.ticketId = ticketId;
            this.action = action;
            this.ticketSetupIsFloating = ticketSetupIsFloating;
        }
    }
}
