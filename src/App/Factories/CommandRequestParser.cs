/*
 * Turns a raw JSON context-management command into a ManageRequest in two steps:
 * DeserializeEnvelope parses the payload and confirms it names the expected command, then
 * BuildRequest reads the parameters, fills defaults for absent values and rejects the request when
 * required fields are missing and no final context name is given. Every failure is an
 * ArgumentException whose message includes the command name.
 */
namespace App.Factories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Config;
    using Localization;
    using Newtonsoft.Json;

    /// <summary>
    /// Parses context management commands into manage requests.
    /// </summary>
    internal static class CommandRequestParser
    {
        #region Internal Methods

        /// <summary>
        /// Deserializes the command payload and checks that it carries the expected command name.
        /// </summary>
        internal static CommandRequest DeserializeEnvelope(string json, string commandName)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.PayloadMissingSuffix());
            }

            // Deserializing the JSON literal null yields a null object, so the coalescing throw
            // reports it as a missing payload, the same as a blank string.
            CommandRequest request = JsonConvert.DeserializeObject<CommandRequest>(json)
                                     ?? throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.PayloadMissingSuffix());

            // The comparison is ordinal, so the name must match exactly, including case.
            if (!string.Equals(request.Command, commandName, StringComparison.Ordinal))
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.CommandMismatchInfix()
                                            + commandName + StringTable.CommandMismatchSuffix());
            }

            return request;
        }

        /// <summary>
        /// Builds a manage request from the command parameters; required fields may only be left out when a final context name is given.
        /// </summary>
        internal static ManageRequest BuildRequest(CommandRequest request, string commandName)
        {
            ContextOperationParams parameters = request?.Params;

            if (parameters is null)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.MissingParamsSuffix());
            }

            string operation = parameters.Operation ?? string.Empty;
            ContextIds contextIds = parameters.ContextIds;
            string baseContext = contextIds?.Base ?? string.Empty;
            string[] otherContexts = contextIds?.Others ?? new string[0];
            // An absent or empty TargetIds array becomes null. Otherwise blank entries are
            // dropped, so ["a", " "] becomes ["a"], while ["  "] becomes an empty array rather
            // than null.
            string[] targetIds = parameters.TargetIds is null || parameters.TargetIds.Length == 0
                ? null
                : parameters.TargetIds.Where(id => !string.IsNullOrWhiteSpace(id)).ToArray();
            string finalContextName = parameters.FinalContextName ?? string.Empty;
            bool collapseContext = parameters.CollapseContext;

            List<string> missing = new List<string>();

            if (string.IsNullOrWhiteSpace(operation))
            {
                missing.Add(StringTable.OperationFieldName());
            }

            if (string.IsNullOrWhiteSpace(baseContext))
            {
                missing.Add(StringTable.ContextBaseFieldName());
            }

            if (otherContexts.Length == 0)
            {
                missing.Add(StringTable.ContextOthersFieldName());
            }

            // All missing fields are collected first so a single error lists every one of them. A
            // non-blank final context name skips this check entirely, so the request can carry an
            // empty operation, base and others.
            if (string.IsNullOrWhiteSpace(finalContextName) && missing.Count > 0)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.MissingFieldsPrefix()
                                            + string.Join(StringTable.ListSeparator(), missing) + StringTable.MissingFieldsSuffix());
            }

            return new ManageRequest(operation, baseContext, otherContexts, targetIds, finalContextName, collapseContext);
        }

        #endregion
    }
}
