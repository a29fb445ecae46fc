/*
 * Reports a ticket's data by ID, and defers the answer while the ticket is unfinished. The
 * constructor deserializes a GetTicketDataPayload and keeps the command index. CanProcess finds
 * the ticket through the session from ProjectDatabase.ClearState: a finished ticket gives its
 * data, while an unfinished one stores the index on the ticket and gives an empty result. RunAsync
 * is the later half: for a ticket with a pending index, it clears the index and posts a ticket
 * event with the ticket ID under that index.
 */
#pragma warning disable
using System;
using System.Threading;
using System.Threading.Tasks;
using ElvoLia;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEngine;
using App.Config;
using AnimatorExport;
using Localization;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Interactors.Commands
{
    [System.Serializable]
    internal sealed class GetTicketDataCommand : IResultProvider<GetTicketDataResult>
    {
        [JsonProperty("BatchID_GTD")] [SerializeField] private long batchID;
        [JsonProperty("TicketID_GTD")] [SerializeField] private string ticketID;
        [JsonProperty("Result_GTD")] [SerializeField] private GetTicketDataResult result;
        [JsonProperty("ErrorMessage_GTD")] [SerializeField] private string errorMessage;
        /// <summary>
        /// The index is not serialized; the default of -1 means the command has no index to store
        /// on a pending ticket.
        /// </summary>
        [JsonIgnore] private readonly long commandIndex;

        internal GetTicketDataCommand(string payload, long index = -1L)
        {
            commandIndex = index;
            try
            {
                GetTicketDataPayload parsed = JsonConvert.DeserializeObject<GetTicketDataPayload>(payload);
                // A payload that deserializes to null gives batch 0 and an empty ticket ID, which
                // CanProcess then reports as a missing ID.
                batchID = parsed?.BatchID ?? 0L;
                ticketID = parsed?.TicketID ?? string.Empty;
            }
            catch (Exception ex)
            {
                batchID = 0L;
                ticketID = string.Empty;
                errorMessage = StringTable.ud() + ex.Message;
            }
        }

        public bool CanProcess(TicketProcessData processData)
        {
            if (!string.IsNullOrEmpty(errorMessage))
                return false;
            
            if (string.IsNullOrWhiteSpace(ticketID))
            {
                errorMessage = StringTable.uE();
                return false;
            }

            try
            {
                IProjectSession session = ProjectDatabase.ClearState();
                if (session == null)
                {
                    errorMessage = StringTable.ue();
                    return false;
                }

                Ticket ticket = session.FindTicket(ticketID);
                if (ticket == null)
                {
                    errorMessage = StringTable.uF();
                    return false;
                }

                if (ticket.Status != TicketStatus.DONE)
                {
                    // Ticket still processing - store command index in ticket and return empty result
                    ticket.GetTicketDataCommandIndex = commandIndex;
                    // An unfinished ticket still counts as success, but with a null-ticket result,
                    // and the stored index lets RunAsync answer later.
                    result = new GetTicketDataResult(null);
                    return true;
                }

                // Ticket done - clear pending index and return result
                ticket.GetTicketDataCommandIndex = -1L;
                // A finished ticket clears any pending index first, so a later RunAsync does
                // nothing for it.
                result = new GetTicketDataResult(ticket);
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = StringTable.uf() + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The fallback name applies only when errorMessage is null, which holds after a successful
        /// parse because nothing assigns it on that path.
        /// </summary>
        public string GetName() => errorMessage ?? StringTable.uG();
        public GetTicketDataResult GetResult() => result;

        internal static async Task RunAsync(Ticket ticket)
        {
            if (ticket == null || ticket.GetTicketDataCommandIndex < 0)
                return;

            long index = ticket.GetTicketDataCommandIndex;
            // The index is cleared before posting, so a second call for the same ticket does not
            // post again even if this post fails; failures are only logged with the index.
            ticket.GetTicketDataCommandIndex = -1L;

            try
            {
                string payload = JsonConvert.SerializeObject(
                    new GetTicketDataPayload { TicketID = ticket.ID });
                await ApiClient.PostTicketEventAsync(ticket, index, StringTable.acf(), payload, default(CancellationToken));
            }
            catch (Exception ex)
            {
                Logger.LogDetail(StringTable.acG() + index + StringTable.kF() + ex.Message);
            }
        }
    }
}
