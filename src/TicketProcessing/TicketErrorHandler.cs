/*
 * Records a failed ticket run: the exception is logged, the ticket's registry is reset and the
 * ticket is handed back to the session in every case.
 */
using UnityEngine;
using AnimatorExport;
using ElvoLia.Tickets;
using ElvoLia;

namespace TicketProcessing
{
    internal sealed class TicketErrorHandler
    {
        private readonly IProjectSession session;

        internal TicketErrorHandler(IProjectSession sessionParam)
        {
            session = sessionParam;
        }

        internal void HandleError(Ticket ticket, System.Exception exception)
        {
            Logger.LogDetail(string.Format(Localization.StringTable.TicketErrorLogFormat(), exception));

            // Cancellation is not treated as an error: status and error message stay as they were,
            // and only a flagged notice is logged.
            if (exception is System.OperationCanceledException)
            {
                Logger.LogFlagged(Localization.StringTable.TicketCancelledMessage(), false);
                ticket.registry.ResetAll();
                session.AddTicket(ticket);
                return;
            }

            // The stored message is picked by exception type, and any other exception type gets
            // the general DiagnosticLog text.
            if (exception is PaymentRequiredException)
                ticket.errorSystemMessage = DiagnosticLog.LogText6;
            else if (exception is InvalidAPIKeyException)
                ticket.errorSystemMessage = DiagnosticLog.LogText5;
            else if (exception is InvalidVersionException)
                ticket.errorSystemMessage = DiagnosticLog.LogText7;
            else
                ticket.errorSystemMessage = DiagnosticLog.LogText4;

            ticket.Status = TicketStatus.ERROR;
            ticket.registry.ResetAll();
            session.AddTicket(ticket);
        }
    }
}
