/*
 * Links a ticket id to an optional NimbleAction and serializes the pair through Unity and JSON.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class LoadingAction
    {
        [JsonProperty("ticketId")]
        [SerializeField] internal string ticketId;
        
        [JsonProperty("nimbleAction")]
        [SerializeField] internal NimbleAction action;

        internal LoadingAction()
        {
            ticketId = string.Empty;
            action = null;
        }

        internal LoadingAction(LoadingAction loadingAction)
        {
            // A null source leaves ticketId null, whereas the parameterless constructor sets it to
            // an empty string.
            if (loadingAction == null) return;
            
            ticketId = loadingAction.ticketId;
            // Creating a new NimbleAction means edits to the copy's action do not reach the
            // source.
            action = loadingAction.action != null ? new NimbleAction(loadingAction.action) : null;
        }

        [JsonConstructor]
        internal LoadingAction([JsonProperty("ticketId")] string ticketId,
                                [JsonProperty("nimbleAction")] NimbleAction action)
        {
            this.ticketId = ticketId;
            this.action = action;
        }
    }
}
