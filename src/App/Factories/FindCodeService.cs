using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;
using Localization;
using Newtonsoft.Json;

namespace App.Factories
{
    /// <summary>
    /// Reads a "code.find" payload: {"command": ..., "params": {"taskDescription": ...,
    /// "scriptNames": [...]}}. Like the search parsers, a payload for another command is refused.
    /// </summary>
    internal static class FindCodeService
    {
        internal static FindCodeRequest DeserializeFindCodeRequest(string json, string commandName)
        {
            FindCodeRequest request = JsonConvert.DeserializeObject<FindCodeRequest>(json);
            if (request is null)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.PayloadMissingSuffix());
            }

            if (!string.Equals(request.Command, commandName, StringComparison.Ordinal))
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.CommandMismatchInfix()
                                            + commandName + StringTable.CommandMismatchSuffix());
            }

            return request;
        }

        internal static FindCodeArguments ToFindCodeArguments(FindCodeRequest request, string commandName)
        {
            return new FindCodeArguments(request.Params?.TaskDescription, request.Params?.ScriptNames ?? new List<string>());
        }
    }

    internal class FindCodeRequest
    {
        [JsonProperty("command")]
        internal string Command;

        [JsonProperty("params")]
        internal FindCodeRequestParams Params;
    }

    internal class FindCodeRequestParams
    {
        [JsonProperty("taskDescription")]
        internal string TaskDescription;

        [JsonProperty("scriptNames")]
        internal List<string> ScriptNames;
    }
}
