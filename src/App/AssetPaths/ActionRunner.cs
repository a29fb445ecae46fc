using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AnimatorExport;
using App.Factories;
using ElvoLia.Tickets;
using Execution;
using TicketProcessing;

namespace App.AssetPaths
{
    /// <summary>
    /// Runs a ticket's actions against the project. Every executor goes through the same phases
    /// in bit order of Capabilities, each phase over all actions before the next begins, so that
    /// all objects exist before any is parented or changed; then each takes its last step, where
    /// deletes happen. A phase an executor has already done is skipped, so a run that stopped half
    /// way goes on where it stopped.
    /// </summary>
    internal static class ActionRunner
    {
        private static readonly Capabilities[] PhaseOrder =
        {
            Capabilities.Text,
            Capabilities.Image,
            Capabilities.Audio,
            Capabilities.Video,
            Capabilities.Markup,
            Capabilities.Table,
            Capabilities.Link,
            Capabilities.Code,
            Capabilities.Embed
        };

        /// <summary>
        /// Runs every action of the ticket that has not run yet, stores the ticket, then hands it
        /// to evaluation when auto-run with evaluation is on, else marks it done. True when every
        /// action ran through all phases.
        /// </summary>
        internal static Task<bool> RunAsync(IProjectSession session, Ticket ticket, AssetPathManager assetPaths)
        {
            if (ticket == null || assetPaths == null)
            {
                return Task.FromResult(false);
            }

            List<NimbleAction> pending = new List<NimbleAction>();
            if (ticket.Actions != null && !ticket.ActionsWiped)
            {
                foreach (NimbleAction action in ticket.Actions)
                {
                    if (action?.Exe != null && !action.HasExecuted)
                    {
                        pending.Add(action);
                    }
                }
            }

            bool allRan = RunActions(ticket, pending, assetPaths);

            ticket.HasExecuted = true;
            session?.AddTicket(ticket);
            session?.Save();

            if (GlobalState.Settings.IncludeEvaluationAndAutorun && pending.Count > 0)
            {
                ticket.Status = TicketStatus.IN_EVALUATION;
                TicketEvents.RaiseRefreshTicketProcessing(ticket.ID);
            }
            else
            {
                ticket.MarkDone();
            }

            GameObjectLocator.RaiseRecordedUndoGroupsChanged();
            return Task.FromResult(allRan);
        }

        /// <summary>
        /// Runs the actions that were still loading when the editor reloaded its scripts, then
        /// forgets them.
        /// </summary>
        internal static void ResumeLoadingActions(IProjectSession session)
        {
            List<LoadingAction> loadingActions = session?.GetLoadingActions();
            if (loadingActions == null || loadingActions.Count == 0)
            {
                return;
            }

            AssetPathManager assetPaths = new AssetPathManager(App.Config.PathProvider.GetRootPath());
            foreach (LoadingAction loadingAction in loadingActions)
            {
                Ticket ticket = loadingAction == null ? null : session.FindTicket(loadingAction.ticketId);
                NimbleAction action = ticket?.FindAction(loadingAction.action?.actionId);
                if (action?.Exe == null || action.HasExecuted)
                {
                    continue;
                }

                RunActions(ticket, new List<NimbleAction> { action }, assetPaths);
                session.AddTicket(ticket);
            }

            session.ClearLoadingActions();
            session.Save();
        }

        private static bool RunActions(Ticket ticket, List<NimbleAction> actions, AssetPathManager assetPaths)
        {
            TicketTracker tracker = new TicketTracker(ticket, assetPaths);
            tracker.LoadActions(actions);
            HashSet<NimbleAction> failed = new HashSet<NimbleAction>();

            foreach (Capabilities phase in PhaseOrder)
            {
                foreach (NimbleAction action in actions)
                {
                    if (failed.Contains(action) || !action.Exe.CanHandleCommand(phase))
                    {
                        continue;
                    }

                    try
                    {
                        RunPhase(action.Exe, phase, tracker);
                    }
                    catch (Exception ex)
                    {
                        failed.Add(action);
                        Logger.LogError("Action " + action.actionId + " failed in phase " + phase + ": " + ex.Message);
                    }
                }
            }

            // After the phases each executor takes its last step: a delete destroys its object
            // (every kind clears its run state).
            foreach (NimbleAction action in actions)
            {
                if (failed.Contains(action))
                {
                    continue;
                }

                try
                {
                    action.Exe.TryCreateEntry(tracker, true);
                }
                catch (Exception ex)
                {
                    failed.Add(action);
                    Logger.LogError("Action " + action.actionId + " failed in its last step: " + ex.Message);
                }
            }

            bool allRan = true;
            foreach (NimbleAction action in actions)
            {
                action.HasExecuted = !failed.Contains(action) && IsComplete(action.Exe);
                allRan &= action.HasExecuted;
            }

            tracker.SetCommitted(true);
            return allRan;
        }

        /// <summary>
        /// Each phase is one step of the executor; the steps record undo.
        /// </summary>
        private static OperationResult RunPhase(IObjectLocator exe, Capabilities phase, TicketTracker tracker)
        {
            switch (phase)
            {
                case Capabilities.Text: return exe.FindEntry(tracker);
                case Capabilities.Image: return exe.FindEntryWithObject(tracker, true).Item2;
                case Capabilities.Audio: return exe.ResolveEntryWithObject(tracker, true).Item2;
                case Capabilities.Video: return exe.ResolveEntry(tracker);
                case Capabilities.Markup: return exe.LoadEntry(tracker, true);
                case Capabilities.Table: return exe.TryLoadEntry(tracker, true);
                case Capabilities.Link: return exe.LoadEntryOnly(tracker);
                case Capabilities.Code: return exe.TryLoadEntryOnly(tracker);
                case Capabilities.Embed: return exe.CreateEntry(tracker, true);
                default: return null;
            }
        }

        /// <summary>
        /// Done when no phase is left that the executor would still take.
        /// </summary>
        private static bool IsComplete(IObjectLocator exe)
        {
            foreach (Capabilities phase in PhaseOrder)
            {
                if (exe.CanHandleCommand(phase))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
