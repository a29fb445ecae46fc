/*
 * Resets old tickets and merges planned edits into a ticket's action list. ResetStaleTickets keeps
 * the current ticket plus the newest others and wipes the rest through ResetTicket.
 * ApplyTerrainAssignment and MergeAnimatorPlannedAssets take parsed generation output from a
 * TicketProcessData and fold it into the ticket's existing object-modification actions or its
 * asset basket. The lookup helpers match modifications by target object id or script name,
 * ignoring case. FindObjectModificationActionByIdentity returns the whole action rather than its
 * exe, so callers can remove or replace list entries.
 */
using AnimatorExport;
using App.Config;
using App.Factories;
using Localization;
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.Indexing;
using ElvoLia.NimbleModifications;
using ElvoLia.Parsing;
using ElvoLia.Tickets;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace TicketProcessing
{
    internal static class TicketOperations
    {
        /// <summary>
        /// Keeps the given ticket plus up to retainCount - 1 other tickets with the newest
        /// DateCreatedTicks, and wipes every other non-null ticket. For example, with retainCount
        /// 3, a current ticket A, and B, C, D created at ticks 10, 30 and 20, C and D are kept and
        /// B is reset. With retainCount 0 or 1, only the current ticket survives.
        /// </summary>
        internal static void ResetStaleTickets(IProjectSession manager, Ticket ticket, int retainCount)
        {    
            List<Ticket> tickets = manager.GetTickets();
            if (tickets == null || tickets.Count == 0)
            {
                return;
            }

            // Retention goes by ID, not by reference, so any ticket sharing the current ticket's
            // ID is also kept. Tickets with blank IDs never enter this set, so they are always
            // cleared.
            HashSet<string> retainedTicketIds = new HashSet<string>(StringComparer.Ordinal);
            if (!string.IsNullOrWhiteSpace(ticket.ID))
            {
                retainedTicketIds.Add(ticket.ID);
            }

            int fillCount = Math.Max(0, retainCount - 1);
            IEnumerable<Ticket> pickedTickets = tickets
                .Where(candidate => candidate != null && !string.IsNullOrWhiteSpace(candidate.ID)
                    && !string.Equals(candidate.ID, ticket.ID, StringComparison.Ordinal))
                .OrderByDescending(candidate => candidate.DateCreatedTicks)
                .Take(fillCount);

            foreach (Ticket pickedTicket in pickedTickets)
            {
                retainedTicketIds.Add(pickedTicket.ID);
            }

            List<Ticket> ticketsToClear = tickets
                .Where(candidate => candidate != null && !retainedTicketIds.Contains(candidate.ID))
                .ToList();

            foreach (Ticket candidate in ticketsToClear)
            {
                // Backups must be deleted first, because ResetTicket replaces FileUndoManager with
                // a fresh instance and the old one would then be unreachable.
                candidate.FileUndoManager.DeleteAllBackups();
                ResetTicket(candidate);
                // The reset ticket keeps its ID and is handed back to the session, then a display
                // update is raised so views reflect the wiped state.
                manager.AddTicket(candidate);
                TicketEvents.RaiseTicketDisplayStatusUpdate(candidate);
            }
        }

        /// <summary>
        /// Wipes a ticket's content but keeps its ID and one label-only action per non-null action,
        /// so the ticket still shows what was done. ActionsWiped marks that the remaining actions
        /// can no longer execute.
        /// </summary>
        internal static void ResetTicket(Ticket ticket)
        {
            ticket.Actions = ticket.Actions
                .Where(action => action != null)
                .Select(StripActionForRevert)
                .ToList();

            ticket.ActionsWiped = true;
            ticket.Name = string.Empty;
            ticket.DateCreatedTicks = 0;
            ticket.Favourite = false;
            ticket.PingOnDisplay = false;
            ticket.ticketSourceData = new TicketMessageSourceData(TicketMessageSource.Undefined, new List<string>(), null);
            ticket.userReferences = string.Empty;
            ticket.HasEverFullyExecuted = false;
            ticket.UserInputRequests = new List<NimbleUserInputRequest>();
            ticket.UserInputRequestsLocked = false;
            // Only chat answers with visible content survive, rebuilt through ClearForRevert.
            ticket.ChatResponses = ClearForRevert(ticket.ChatResponses);
            ticket.ScriptModifications = new List<ScriptModification>();
            ticket.ticketContext = new TicketContext();
            ticket.registry = new NimbleRegistry();
            ticket.FileUndoManager = new FileUndoManager();
            ticket.AssetBasket = new AssetBasket();
            ticket.referencedScriptPaths = new List<string>();
            ticket.UndoRecordingTimeline = new List<int>();
            ticket.UndoRecordingCursor = 0;
            ticket.Progress = 0f;
            ticket.ChatHistory = new ChatHistory();
            ticket.EvaluatorMcpTranscript = string.Empty;
            ticket.ProjectPlannerResponse = string.Empty;
            ticket.TicketDisplayData.Collapsed = true;
        }

        /// <summary>
        /// Walks the actions in order and, for each object modification, first tests the exe's own
        /// target id, then searches its embedded children. An embedded match on an earlier action
        /// therefore wins over a direct match on a later one. Returns null for any missing input.
        /// </summary>
        internal static ObjectModificationExe FindModificationByTargetId(Ticket ticket,
            List<NimbleAction> actions, string identifier)
        {
            if (ticket == null || actions == null || string.IsNullOrWhiteSpace(identifier))
            {
                return null;
            }

            foreach (NimbleAction action in actions)
            {
                ObjectModificationExe exe = action?._objectModificationExe;
                if (exe == null)
                {
                    continue;
                }

                if (IsTargetMatch(ticket, exe, identifier))
                {
                    return exe;
                }

                ObjectModificationExe embedded = exe.FindByTargetId(identifier);
                if (embedded != null)
                {
                    return embedded;
                }
            }

            return null;
        }

        /// <summary>
        /// Folds the parsed terrain response into the action list, either merging a multi-target
        /// assignment under one shared modification or attaching a single-target assignment to an
        /// existing or newly created modification.
        /// </summary>
        internal static void ApplyTerrainAssignment(TicketProcessData outputData, List<NimbleAction> actions)
        {
            Ticket ticket = outputData.Ticket;

            if (string.IsNullOrEmpty(outputData.TerrainGenerationResponse))
            {
                return;  //No Terrain operations to make
            }

            TerrainAssignment assignment = TerrainAssignmentFactory.Parse(outputData.Ticket.AssetBasket, 
                outputData.Ticket.registry, outputData.TerrainGenerationResponse);
            // With two or more targets, the first target's key picks the modification that will
            // own the whole assignment. Zero, one or null targets fall through to the
            // single-target path keyed by DisplayName.
            if (assignment.Targets != null && assignment.Targets.Count > 1)
            {
                string sharedTargetId = GetTerrainTargetKey(assignment.Targets[0]);
                NimbleAction sharedAction = FindObjectModificationActionByIdentity(sharedTargetId, actions);
                ObjectModificationExe sharedExe = sharedAction?._objectModificationExe;
                if (sharedExe == null)
                {
                    Logger.LogDetail(StringTable.ProcessingCommand() + sharedTargetId + StringTable.TerrainRequestNotExist());
                    return;
                }

                // Removals are collected and applied after the loop so that later target lookups
                // still see every action, and an action matched by several targets is removed only
                // once.
                HashSet<NimbleAction> removedActions = new HashSet<NimbleAction>();
                // Each target whose modification is found gets its state pointed at that
                // modification's target id, so GetTerrainTargetKey later resolves to it. For
                // example, targets keyed "a" and "b" with matching actions leave "a" as parent,
                // make "b" its child, and drop b's action.
                for (int i = 0; i < assignment.Targets.Count; i++)
                {
                    TerrainTargetOperation targetOperation = assignment.Targets[i];
                    NimbleAction action = FindObjectModificationActionByIdentity(
                        GetTerrainTargetKey(targetOperation), actions);
                    ObjectModificationExe exe = action?._objectModificationExe;
                    if (exe != null)
                    {
                        targetOperation.State ??= new TerrainTargetState();
                        targetOperation.State.TerrainObjectId = exe.TargetObjectId;
                        if (!ReferenceEquals(exe, sharedExe))
                        {
                            sharedExe.AddChild(exe);
                            removedActions.Add(action);
                        }
                    }
                }

                foreach (NimbleAction removedAction in removedActions)
                {
                    actions.Remove(removedAction);
                }

                sharedExe.AddAssignment(assignment);
                return;
            }

            // Single-target path: reuse an existing modification for this name if one exists,
            // otherwise build a MODIFY operation for a scene object found in the registry.
            string targetIdentifier = assignment.DisplayName;
            NimbleAction existingTerrainAction = FindObjectModificationActionByIdentity(targetIdentifier, actions);
            if (existingTerrainAction?._objectModificationExe != null)
            {
                existingTerrainAction._objectModificationExe.AddAssignment(assignment);
                return;
            }

            GameObject go = ticket.registry.FindGameObject(targetIdentifier, Direction.Neutral);
            if (go == null)
            {
                Logger.LogDetail(StringTable.TargetNotFound());
                return;
            }

            ObjectModificationExe newTerrainOperation = new ObjectModificationExe(targetIdentifier,
               new ObjectSettings { Name = go.name }, OperationType.MODIFY);
            newTerrainOperation.AddAssignment(assignment);
            NimbleActionLabel newActionLabel =
                TicketActionLabels.BuildActionLabel(outputData.Ticket, newTerrainOperation);

            // The new action is appended, so it is ordered after every modification already
            // planned.
            actions.Add(new NimbleAction(newActionLabel, targetIdentifier, newTerrainOperation));
            Logger.LogFlagged(StringTable.UpdatingModel() + go.name + StringTable.WithProposedId() + targetIdentifier
                + StringTable.ToGenerateTerrain(), false);
        }

        /// <summary>
        /// Collects the planned assets from every animator writer response, keeps only the first
        /// asset seen for each Name (ordinal, case-sensitive comparison), and adds the survivors to
        /// the ticket's asset basket. Returns without effect when there are no responses.
        /// </summary>
        internal static void MergeAnimatorPlannedAssets(TicketProcessData outputData)
        {
            if (outputData.AnimatorControllerWritersResponse == null || outputData.AnimatorControllerWritersResponse.Count == 0)
            {
                return;
            }

            HashSet<PlannedAsset> plannedAssets = new();
            foreach (AnimationSetupResultDto animatorControllerResponse in outputData.AnimatorControllerWritersResponse)
            {
                var result = AnimationOutputParser.ExtractFilenameFromFOUT(animatorControllerResponse.Output);
                foreach (PlannedAsset plannedAsset in result.Item2)
                {
                    bool duplicateFound = false;
                    foreach (PlannedAsset asset in plannedAssets)
                    {
                        if (asset.Name == plannedAsset.Name)
                        {
                            duplicateFound = true;
                            break;
                        }
                    }

                    if (!duplicateFound)
                    {
                        plannedAssets.Add(plannedAsset);
                    }
                }
            }

            foreach (PlannedAsset plannedAsset in plannedAssets)
            {
                outputData.Ticket.AssetBasket.AddPlannedAsset(plannedAsset);
            }
        }

        /// <summary>
        /// Returns false if any argument is missing, otherwise compares the exe's TargetObjectId to
        /// the identifier, ignoring case.
        /// </summary>
        internal static bool IsTargetMatch(Ticket ticket, ObjectModificationExe exe, string identifier)
        {
            if (ticket == null || exe == null || string.IsNullOrWhiteSpace(identifier))
            {
                return false;
            }

            if (string.Equals(exe.TargetObjectId, identifier, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a label-only action from a new label made from the old one, with valueCommand
        /// emptied, so no executable modification or command survives a reset. A null action or
        /// label yields a default label.
        /// </summary>
        private static NimbleAction StripActionForRevert(NimbleAction action)
        {
            NimbleActionLabel label = action == null || action.label == null
                ? new NimbleActionLabel()
                : new NimbleActionLabel(action.label);
            label.valueCommand = string.Empty;
            return new NimbleAction(label);
        }

        /// <summary>
        /// Keeps answers with non-blank content and rebuilds each from its content and response
        /// type, zeroing the two numeric fields and emptying the last string field.
        /// </summary>
        private static NimbleChatResponses ClearForRevert(NimbleChatResponses nimbleChatResponses)
        {
            return new NimbleChatResponses(
                nimbleChatResponses.Answers
                .Where(x => x != null && !string.IsNullOrWhiteSpace(x.Content))
                .Select(x => new TextResponse(x.Content, 0, 0, x.ResponseType, string.Empty))
                .ToList());
        }

        /// <summary>
        /// Returns the first script modification, in action order, whose assignment name matches
        /// the identifier ignoring case. Actions without a script assignment are skipped.
        /// </summary>
        internal static ScriptModificationExe FindScriptModificationByName(List<NimbleAction> actions, string identifier)
        {
            if (actions == null || string.IsNullOrWhiteSpace(identifier))
            {
                return null;
            }

            foreach (NimbleAction action in actions)
            {
                ScriptModificationExe exe = action?._scriptModificationExe;
                if (exe?._scriptAssignment != null && IsScriptNamed(exe._scriptAssignment, identifier))
                {
                    return exe;
                }
            }

            return null;
        }

        internal static bool IsScriptNamed(ScriptAssignment assignment, string identifier)
        {
            if (assignment == null || string.IsNullOrWhiteSpace(identifier))
            {
                return false;
            }

            // Blank assignment names never match, even against each other.
            if (!string.IsNullOrWhiteSpace(assignment.Name) && string.Equals(assignment.Name, identifier,
                    StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same comparison as IsTargetMatch but without a ticket;
        /// FindObjectModificationActionByIdentity relies on it.
        /// </summary>
        internal static bool HasTargetObjectId(ObjectModificationExe exe, string identifier)
        {
            if (exe == null || string.IsNullOrWhiteSpace(identifier))
            {
                return false;
            }

            if (string.Equals(exe.TargetObjectId, identifier, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses the key used to find a terrain target's modification: the resolved
        /// TerrainObjectId first, then Identifier, then DisplayName. A null operation or all-blank
        /// values give an empty string, which makes the action lookup return null.
        /// </summary>
        internal static string GetTerrainTargetKey(TerrainTargetOperation operation)
        {
            if (operation == null)
            {
                return string.Empty;
            }

            string targetId = operation.State?.TerrainObjectId;
            if (!string.IsNullOrWhiteSpace(targetId))
            {
                return targetId;
            }

            if (!string.IsNullOrWhiteSpace(operation.Identifier))
            {
                return operation.Identifier;
            }

            return operation.DisplayName ?? string.Empty;
        }

        /// <summary>
        /// Returns the first action whose object modification targets the identifier, ignoring
        /// case. It returns the action instead of the exe so ApplyTerrainAssignment can remove it
        /// from the list. A blank identifier returns null before the list is read.
        /// </summary>
        private static NimbleAction FindObjectModificationActionByIdentity(string identifier,
            List<NimbleAction> actions)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return null;
            }

            foreach (NimbleAction action in actions)
            {
                ObjectModificationExe exe = action?._objectModificationExe;
                if (exe != null && HasTargetObjectId(exe, identifier))
                {
                    return action;
                }
            }

            return null;
        }
    }
}
