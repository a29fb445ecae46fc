using App.Config;
using Localization;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Answers a ping. CanProcess always succeeds and echoes the payload after a prefix, or returns
    /// a fixed reply when the payload is blank.
    /// </summary>
    [Serializable]
    internal sealed class PingCommand : IResultProvider<PingCommandResult>
    {
        [JsonProperty("Payload_PC"), SerializeField]
        internal string Payload;

        [JsonProperty("Result_PC"), SerializeField]
        internal PingCommandResult Result;

        internal PingCommand(string payload)
        {
            // A null payload is stored as empty so the blank check in CanProcess covers it.
            Payload = payload ?? string.Empty;
            Result = null;
        }

        public bool CanProcess(TicketProcessData data)
        {
            // Result is rebuilt on every call, so a repeated ping reflects the current payload.
            Result = new PingCommandResult
            {
                Message = string.IsNullOrWhiteSpace(Payload) ? StringTable.ul() : StringTable.uL() + Payload
            };

            return true;
        }

        /// <summary>
        /// Empty until CanProcess has run, because Result starts as null.
        /// </summary>
        public string GetName() => Result?.Message ?? string.Empty;

        public PingCommandResult GetResult() => Result;
    }
}
