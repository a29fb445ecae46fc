/*
 * Builds a context for the ticket process data through PromptBuilder.BuildContext. The constructor
 * only stores the payload. CanProcess always succeeds and replaces Result with newly built
 * context. GetName returns the result as indented JSON, or an empty string before CanProcess has
 * run.
 */
#pragma warning disable
using System;
using ElvoLia;
using ElvoLia.Indexing;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using App.Config;
using TicketProcessing;

namespace ElvoLia.Interactors.Commands
{
    [System.Serializable]
    internal sealed class GetUnifiedBuilderContextCommand : IResultProvider<GetUnifiedBuilderContextCommandResult>
    {
        [JsonProperty("Payload_GUBC")]
        [SerializeField]
        internal string Payload;

        [JsonProperty("Result_GUBC")]
        [SerializeField]
        internal GetUnifiedBuilderContextCommandResult Result;

        internal GetUnifiedBuilderContextCommand(string payload)
        {
            Payload = payload ?? string.Empty;
            Result = null;
        }

        public bool CanProcess(TicketProcessData processData)
        {
            // A new result is built each time CanProcess is called, so it reflects the process
            // data of the latest call.
            Result = new GetUnifiedBuilderContextCommandResult
            {
                Context = PromptBuilder.BuildContext(processData)
            };
            return true;
        }

        public string GetName()
        {
            if (Result != null)
                return JsonConvert.SerializeObject(Result, Formatting.Indented);
            return string.Empty;
        }

        public GetUnifiedBuilderContextCommandResult GetResult()
        {
            return Result;
        }
    }
}
