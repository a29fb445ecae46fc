/*
 * Wraps a request that operates on a ticket's file context groups. Constructors fill the fields
 * from a payload parsed by CommandFactory, from another command, from explicit values or from a
 * ManageRequest, and each non-failing path ends in Normalize. CanProcess first routes the request
 * through ManageDispatcher. Depending on the returned status, it stops with a fixed message,
 * defers to the returned handler, or calls RunOnTicket. RunOnTicket runs ContextGroupRunner over
 * the ticket's unstaged groups and stores a truncated message in Result.Context, which GetName
 * exposes.
 */
#pragma warning disable
using System;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEngine;
using App.Config;
using App.AssetPaths;
using Localization;
using Logger = TicketProcessing.Logger;

namespace App.Factories
{
    // ManageFilesContextCommand - Command for managing the file context groups of a ticket
    // Output: Results in the Result property
    internal class ManageFilesContextCommand : IResultProvider<ManageFilesContextCommandResult>
    {
        /// <summary>
        /// Upper bound on Result.Context; longer runner messages are passed through
        /// TruncateWithSuffix with this limit and the StringTable.ui() suffix.
        /// </summary>
        private const int MaxContextLength = 7000;

        [JsonProperty("Command_IC")]
        [SerializeField]
        internal string Command;

        [JsonProperty("Operation_IC")]
        [SerializeField]
        internal string Operation;

        [JsonProperty("BaseId_IC")]
        [SerializeField]
        internal string BaseContextGroupId;

        [JsonProperty("OtherIds_IC")]
        [SerializeField]
        internal string[] OtherContextGroupIds;

        [JsonProperty("FinalName_IC")]
        [SerializeField]
        internal string FinalContextName;

        [JsonProperty("TargetIds_IC")]
        [SerializeField]
        internal string[] TargetObjectIds;

        [JsonProperty("Result_IC")]
        [SerializeField]
        internal ManageFilesContextCommandResult Result;

        internal ManageFilesContextCommand(string payload)
        {
            try
            {
                // The payload is parsed into a temporary command whose fields are then copied onto
                // this instance.
                ManageFilesContextCommand parsed = CommandFactory.CreateItemSearchCommand(payload);
                Command = parsed.Command;
                Operation = parsed.Operation;
                BaseContextGroupId = parsed.BaseContextGroupId;
                // TargetObjectIds is copied from the parsed command here, and Normalize then
                // cleans it.
                TargetObjectIds = parsed.TargetObjectIds;
                OtherContextGroupIds = parsed.OtherContextGroupIds;
                FinalContextName = parsed.FinalContextName;
                Result = parsed.Result;
                this.Normalize();
            }
            catch (JsonSerializationException)
            {
                // The four catch blocks reset the same fields to empty values and a null Result,
                // and differ only in what they log; a null Result is replaced later by
                // ExecuteOnTicket or CanProcess.
                Command = string.Empty;
                Operation = string.Empty;
                BaseContextGroupId = string.Empty;
                OtherContextGroupIds = new string[0];
                FinalContextName = string.Empty;
                Result = null;
                Logger.LogNote(StringTable.ug() + payload);
            }
            catch (JsonReaderException)
            {
                Command = string.Empty;
                Operation = string.Empty;
                BaseContextGroupId = string.Empty;
                OtherContextGroupIds = new string[0];
                FinalContextName = string.Empty;
                Result = null;
                Logger.LogNote(StringTable.uH() + payload);
            }
            catch (ArgumentException ex)
            {
                Command = string.Empty;
                Operation = string.Empty;
                BaseContextGroupId = string.Empty;
                OtherContextGroupIds = new string[0];
                FinalContextName = string.Empty;
                Result = null;
                Logger.LogNote(ex.Message + StringTable.Up() + payload);
            }
            catch (Exception ex)
            {
                Command = string.Empty;
                Operation = string.Empty;
                BaseContextGroupId = string.Empty;
                OtherContextGroupIds = new string[0];
                FinalContextName = string.Empty;
                Result = null;
                Logger.LogNote(string.Format(StringTable.Un(), ex.Message, ex));
            }
        }

        // Copy constructor - copies all fields
        internal ManageFilesContextCommand(ManageFilesContextCommand other)
        {
            // A null source gives empty values and a fresh Result object instead of a null one.
            if (other == null)
            {
                Command = string.Empty;
                Operation = string.Empty;
                BaseContextGroupId = string.Empty;
                OtherContextGroupIds = new string[0];
                FinalContextName = string.Empty;
                Result = new ManageFilesContextCommandResult();
                return;
            }

            // Arrays and the Result object are assigned by reference from other, so both commands
            // start out sharing them.
            Command = other.Command;
            Operation = other.Operation;
            BaseContextGroupId = other.BaseContextGroupId;
            OtherContextGroupIds = other.OtherContextGroupIds;
            TargetObjectIds = other.TargetObjectIds;
            FinalContextName = other.FinalContextName;
            Result = other.Result;
            this.Normalize();
        }

        /// <summary>
        /// The parameters carry JSON names so Json.NET can bind serialized values straight to this
        /// constructor.
        /// </summary>
        internal ManageFilesContextCommand(
            [JsonProperty("Command_IC")] string Command,
            [JsonProperty("Operation_IC")] string Operation,
            [JsonProperty("BaseId_IC")] string BaseContextGroupId = null,
            [JsonProperty("FilterId_IC")] string[] OtherContextGroupIds = null,
            [JsonProperty("TargetIds_IC")] string[] TargetObjectIds = null,
            [JsonProperty("FinalName_IC")] string FinalContextName = null,
            [JsonProperty("Result_IC")] ManageFilesContextCommandResult Result = null)
        {
            this.Command = Command;
            this.Operation = Operation;
            this.BaseContextGroupId = BaseContextGroupId;
            this.OtherContextGroupIds = OtherContextGroupIds;
            this.TargetObjectIds = TargetObjectIds;
            this.FinalContextName = FinalContextName;
            this.Result = Result;
            this.Normalize();
        }

        /// <summary>
        /// Maps the ManageRequest getters onto the fields: the context id becomes Operation, the
        /// target name the base id, the aliases the other ids, the tags the target ids, and the
        /// description the final name.
        /// </summary>
        internal ManageFilesContextCommand(string command, ManageRequest request)
        {
            Command = command;
            Operation = request.GetContextId();
            BaseContextGroupId = request.GetTargetName();
            OtherContextGroupIds = request.GetAliases();
            TargetObjectIds = request.GetTags();
            FinalContextName = request.GetDescription();
            Result = null;
            this.Normalize();
        }

        /// <summary>
        /// Strings become non-null through OrEmpty, and both id arrays go through
        /// NormalizeStringArray with the same flags, so the two lists are cleaned the same way.
        /// </summary>
        internal void Normalize()
        {
            Command = ArgumentNormalizer.OrEmpty(Command);
            Operation = ArgumentNormalizer.OrEmpty(Operation);
            BaseContextGroupId = ArgumentNormalizer.OrEmpty(BaseContextGroupId);
            OtherContextGroupIds = ArgumentNormalizer.NormalizeStringArray(OtherContextGroupIds, true, true, false, false);
            FinalContextName = ArgumentNormalizer.OrEmpty(FinalContextName);
            TargetObjectIds = ArgumentNormalizer.NormalizeStringArray(TargetObjectIds, true, true, false, false);
        }

        public ManageFilesContextCommandResult GetResult()
        {
            return Result;
        }

        public string GetName()
        {
            if (Result == null) return string.Empty;
            return Result.Context;
        }

        /// <summary>
        /// Result must exist before RunOnTicket, because RunOnTicket writes Result.Context without
        /// a null check.
        /// </summary>
        public bool ExecuteOnTicket(Ticket ticket)
        {
            if (Result == null)
                Result = new ManageFilesContextCommandResult();
            return this.RunOnTicket(ticket);
        }

        public bool CanProcess(TicketProcessData processData)
        {
            if (Result == null)
                Result = new ManageFilesContextCommandResult();

            // The request is rebuilt from the current normalized fields, with false as its last
            // argument, each time CanProcess runs.
            ManageResult findResult = ManageDispatcher.ManageFiles(processData.Ticket.ticketContext, new ManageRequest(Operation, BaseContextGroupId, OtherContextGroupIds, TargetObjectIds, FinalContextName, false));
            switch (findResult.Status)
            {
                // The Never and Always statuses both stop with a fixed context message and run
                // nothing.
                case RetryPolicy.Never:
                    Result.Context = StringTable.uh();
                    return false;
                case RetryPolicy.Always:
                    Result.Context = StringTable.uI();
                    return false;
                case RetryPolicy.Sometimes:
                    // For Sometimes, the returned handler decides the outcome, and its GetName
                    // text becomes this command's context, so this command's GetName reflects the
                    // handler's result.
                    bool frozenResult = findResult.Handler.CanProcess(processData);
                    Result.Context = findResult.Handler.GetName();
                    return frozenResult;
                default:
                    // Any other status runs the group operation directly on the ticket.
                    return this.RunOnTicket(processData.Ticket);
            }
        }

        private bool RunOnTicket(Ticket ticket)
        {
            string message;
            // The runner receives the operation, the ids, the target name, the ticket's unstaged
            // groups, a callback for a newly created group and a formatter that turns a group into
            // context text; its message comes back through the out parameter.
            bool retVal = ContextGroupRunner.TryRunGroup(
                Operation,
                BaseContextGroupId,
                OtherContextGroupIds,
                FinalContextName,
                ticket.ticketContext.filesContext.unstagedGroups,
                delegate(FileContextGroup o) {
                    // A group created by the runner gets the final name and a fresh id from the
                    // ticket context, and is added to both the unstaged list and the full group
                    // list.
                    o.Name = FinalContextName;
                    o.Id = ticket.ticketContext.NewGroupId(FinalContextName);
                    ticket.ticketContext.filesContext.unstagedGroups.Add(o);
                    ticket.ticketContext.filesContext.groups.Add(o);
                },
                (FileContextGroup o) => o.ToContextString(true, null),
                out message);
            // The runner message is truncated to MaxContextLength before it is stored, and the
            // runner's boolean becomes the command's result.
            Result.Context = TicketTextHelpers.TruncateWithSuffix(message, MaxContextLength, StringTable.ui());
            return retVal;
        }
    }
}
