/*
 * Finds code related to a task description for a ticket. The constructor parses the payload
 * through CommandFactory.CreateFindCode and stores any failure in ErrorMessage. CanProcess always
 * accepts; the real work is in ProcessAsync, which checks the stored state and the process data,
 * awaits CodeFinder.FindCodeAsync and then builds a report from the ticket's codebase context data
 * into Result.Context. GetName returns the error when there is one, otherwise the report.
 */
#pragma warning disable
using System;
using System.Threading;
using System.Threading.Tasks;
using ElvoLia.Indexing;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEngine;
using App.Config;
using App.Factories;
using Common;
using Localization;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Interactors.Commands
{
    [System.Serializable]
    internal class FindCodeCommand : IResultProvider<FindCodeCommandResult>, IAsyncResultProvider<FindCodeCommandResult>
    {
        [JsonProperty("Command_FCC")]
        [SerializeField]
        internal string Command;

        /// <summary>
        /// Arguments has no SerializeField, so only Json.NET persists it; Unity does not serialize
        /// an internal field without that attribute.
        /// </summary>
        [JsonProperty("Arguments_FCC")]
        internal FindCodeArguments Arguments;

        [JsonProperty("ErrorMessage_FCC")]
        [SerializeField]
        internal string ErrorMessage;

        [JsonProperty("Result_FCC")]
        [SerializeField]
        internal FindCodeCommandResult Result;

        internal FindCodeCommand(string payload)
        {
            try
            {
                // ErrorMessage is not copied from the parsed command, so after a successful parse
                // it stays null until Normalize turns it into an empty string.
                FindCodeCommand parsed = CommandFactory.CreateFindCode(payload);
                Command = parsed.Command;
                Arguments = parsed.Arguments;
                Result = parsed.Result;
                Normalize();
            }
            catch (JsonSerializationException)
            {
                Command = string.Empty;
                Arguments = null;
                ErrorMessage = StringTable.uB();
                Result = null;
                Logger.LogNote(ErrorMessage + StringTable.Up() + payload);
            }
            catch (JsonReaderException ex)
            {
                Command = string.Empty;
                Arguments = null;
                ErrorMessage = StringTable.ub();
                Result = null;
                Logger.LogNote(ErrorMessage + StringTable.Up() + payload);
                // For a reader error, the line and position of the fault are logged as well as the
                // payload.
                Logger.LogNote(string.Format(StringTable.uC(), ex.LineNumber, ex.LinePosition));
            }
            catch (ArgumentException ex)
            {
                Command = string.Empty;
                Arguments = null;
                ErrorMessage = StringTable.uc() + ex.Message;
                Result = null;
                Logger.LogNote(ErrorMessage + StringTable.Up() + payload);
            }
            catch (Exception ex)
            {
                Command = string.Empty;
                Arguments = null;
                ErrorMessage = StringTable.uD();
                Result = null;
                Logger.LogNote(string.Format(StringTable.Un(), ErrorMessage, ex));
            }
        }

        // Copy constructor - copies all fields
        internal FindCodeCommand(FindCodeCommand other)
        {
            if (other == null)
            {
                Command = string.Empty;
                Arguments = null;
                ErrorMessage = string.Empty;
                Result = null;
                return;
            }

            Command = other.Command;
            // A shallow copy: the Arguments and Result objects are shared with the source command.
            Arguments = other.Arguments;
            ErrorMessage = other.ErrorMessage;
            Result = other.Result;
            Normalize();
        }

        // Constructor for Json.NET deserialization
        [JsonConstructor]
        internal FindCodeCommand(
            [JsonProperty("Command_FCC")] string command,
            [JsonProperty("Arguments_FCC")] FindCodeArguments arguments = null,
            [JsonProperty("ErrorMessage_FCC")] string errorMessage = null,
            [JsonProperty("Result_FCC")] FindCodeCommandResult result = null)
        {
            Command = command;
            Arguments = arguments;
            ErrorMessage = errorMessage;
            Result = result;
            Normalize();
        }

        /// <summary>
        /// Command is trimmed and a null error becomes empty, so the later checks can rely on
        /// non-null strings.
        /// </summary>
        internal void Normalize()
        {
            Command = ArgumentNormalizer.TrimOrEmpty(Command);
            ErrorMessage = ArgumentNormalizer.OrEmpty(ErrorMessage);
        }

        public bool CanProcess(TicketProcessData processData)
        {
            // Always accepts; every check is deferred to ProcessAsync.
            return true;
        }
        
        public async Task<bool> ProcessAsync(TicketProcessData processData)
        {
            Normalize();
            
            // A construction error ends processing; Result gets an empty Context only if it is
            // missing, so an existing Result is kept.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                if (Result == null)
                    Result = new FindCodeCommandResult { Context = string.Empty };
                return false;
            }
            
            if (processData?.Ticket?.ticketContext == null)
            {
                ErrorMessage = StringTable.acE();
                Result = new FindCodeCommandResult { Context = string.Empty };
                return false;
            }

            // A task description and at least one script name are both required.
            if (Arguments == null || string.IsNullOrEmpty(Arguments.TaskDescription) || 
                Arguments.ParameterScriptNames == null || Arguments.ParameterScriptNames.Count <= 0)
            {
                ErrorMessage = StringTable.ace();
                Result = new FindCodeCommandResult { Context = string.Empty };
                return false;
            }

            if (processData.GenerativeService == null)
            {
                ErrorMessage = StringTable.acF();
                Result = new FindCodeCommandResult { Context = string.Empty };
                return false;
            }

            CancellationToken cancellationToken = processData.CancellationToken;
            // When FindCodeAsync reports failure, ProcessAsync returns false without setting
            // Result or ErrorMessage itself.
            if (!await CodeFinder.FindCodeAsync(this, processData, cancellationToken))
                return false;
            
            // Build the context report from the scanned codebase data
            CodebaseContextData contextData = processData.Ticket.ticketContext.codebaseContextData;
            // The report is the normalized slice report of SourceView, then the StringTable.bz()
            // separator, then the runtime view of SystemMap; it is read only after FindCodeAsync
            // has completed.
            string contextMarkdown = ScriptReportBuilder.BuildNormalizedSliceReport(contextData.SourceView, true) + StringTable.bz() + ScriptReportBuilder.BuildRuntimeView(contextData.SystemMap);
            
            Result = new FindCodeCommandResult { Context = contextMarkdown };
            
            return true;
        }

        public string GetName()
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
                return ErrorMessage;

            return Result?.Context ?? string.Empty;
        }

        public FindCodeCommandResult GetResult()
        {
            return Result;
        }
    }
}
