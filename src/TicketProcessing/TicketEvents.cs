/*
 * Holds static events through which ticket processing tells other code about ticket changes, each
 * with a Raise method that does nothing when no handler is attached. Since the events are static,
 * subscriptions last until removed or until ClearAllHandlers runs. Most Raise methods invoke the
 * multicast delegate directly, so a handler that throws stops the rest and the exception reaches
 * the caller. The display status event instead calls each handler on its own and logs failures.
 */
using System;
using ElvoLia.Tickets;

namespace TicketProcessing
{
    internal static class TicketEvents
    {
        internal delegate void TicketCreatedHandler(Ticket ticket);
        internal delegate void TicketUserRequestsGeneratedHandler(Ticket ticket);
        internal delegate void TicketUserChoiceMadeHandler(Ticket ticket);
        internal delegate void RefreshTicketProcessingHandler(string message);

        internal delegate void TicketDeletedHandler(Ticket ticket);
        internal delegate void ActionStateChangedHandler();
        internal delegate void TicketActionsGeneratedHandler(Ticket ticket);

        internal delegate void TicketSummaryGeneratedHandler(Ticket ticket);
        internal delegate void TicketLikeDislikeStateChangedHandler(Ticket ticket);
        internal delegate void TicketDisplayStatusUpdateHandler(Ticket ticket);
        internal delegate void TicketClearedHandler();

        internal static event TicketCreatedHandler OnTicketCreated;
        internal static event TicketSummaryGeneratedHandler OnTicketSummaryGenerated;
        internal static event TicketUserRequestsGeneratedHandler OnTicketUserRequestsGenerated;
        internal static event TicketLikeDislikeStateChangedHandler OnTicketLikeDislikeStateChanged;
        internal static event TicketUserChoiceMadeHandler OnTicketUserChoiceMade;
        internal static event TicketDisplayStatusUpdateHandler OnTicketDisplayStatusUpdate;
        internal static event RefreshTicketProcessingHandler OnRefreshTicketProcessing;
        internal static event TicketClearedHandler OnTicketCleared;
        internal static event TicketDeletedHandler OnTicketDeleted;
        internal static event ActionStateChangedHandler OnActionStateChanged;
        internal static event TicketActionsGeneratedHandler OnTicketActionsGenerated;

        /// <summary>
        /// The null-conditional invoke reads the event once, so a handler removed between the check
        /// and the call cannot cause a null call.
        /// </summary>
        internal static void RaiseTicketCreated(Ticket ticket) { OnTicketCreated?.Invoke(ticket); }
        internal static void RaiseTicketSummaryGenerated(Ticket ticket) { OnTicketSummaryGenerated?.Invoke(ticket); }
        internal static void RaiseTicketActionsGenerated(Ticket ticket) { OnTicketActionsGenerated?.Invoke(ticket); }
        internal static void RaiseTicketLikeDislikeStateChanged(Ticket ticket) { OnTicketLikeDislikeStateChanged?.Invoke(ticket); }
        internal static void RaiseTicketUserRequestsGenerated(Ticket ticket) { OnTicketUserRequestsGenerated?.Invoke(ticket); }
        internal static void RaiseTicketUserChoiceMade(Ticket ticket) { OnTicketUserChoiceMade?.Invoke(ticket); }
        internal static void RaiseTicketDisplayStatusUpdate(Ticket ticket)
        {
            // The status line is logged even when nobody subscribes.
            Logger.LogStatus(Localization.StringTable.DisplayStatusUpdateMessage(), 1);
            // Copying to a local keeps the null check and the loop on the same delegate even if
            // handlers are added or removed meanwhile.
            var cb = OnTicketDisplayStatusUpdate;
            if (cb == null) return;

            // Invoking handlers one by one means a failing handler is logged and the rest still
            // run.
            foreach (var del in cb.GetInvocationList())
            {
                try { ((TicketDisplayStatusUpdateHandler)del).Invoke(ticket); }
                catch (Exception e) { Logger.LogDetail(string.Format(Localization.StringTable.DisplayStatusHandlerErrorFormat(), e)); }
            }
        }
        internal static void RaiseTicketDeleted(Ticket ticket) { OnTicketDeleted?.Invoke(ticket); }

        /// <summary>
        /// Sets eight of the events to null; OnTicketCleared, OnTicketDeleted and
        /// OnActionStateChanged keep their handlers.
        /// </summary>
        internal static void ClearAllHandlers()
        {
            OnTicketActionsGenerated = null;
            OnTicketCreated = null;
            OnTicketSummaryGenerated = null;
            OnTicketLikeDislikeStateChanged = null;
            OnTicketUserChoiceMade = null;
            OnTicketUserRequestsGenerated = null;
            OnTicketDisplayStatusUpdate = null;
            OnRefreshTicketProcessing = null;
        }

        internal static void RaiseTicketCleared() { OnTicketCleared?.Invoke(); }
        internal static void RaiseActionStateChanged() { OnActionStateChanged?.Invoke(); }
        internal static void RaiseRefreshTicketProcessing(string message) { OnRefreshTicketProcessing?.Invoke(message); }
    }
}
