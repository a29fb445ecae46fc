using System.Collections.Generic;
using AnimatorExport;
using App.AssetPaths;
using ElvoLia.Tickets;
using Localization;
using TicketProcessing;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    /// <summary>
    /// The answer side of one ticket in the chat log: the message, the 3D model choices, the
    /// actions and, for a failed ticket, the failure panel. It follows the ticket's events and
    /// reads the stored copy of the ticket, which is the one the processing polls.
    /// </summary>
    internal class CompleteNimbleResponseWrapper : VisualElement
    {
        private readonly ElvoLiaEditor _editor;
        private readonly IProjectSession _session;
        private readonly bool _loadedFromHistory;
        private readonly ElvoLiaMessage _message;
        private readonly Dictionary<string, ElvoLiaUserRequestView> _requestViews = new Dictionary<string, ElvoLiaUserRequestView>();
        private ElvoLiaActionResult _actionResult;
        private ElvoLiaFailedResponse _failedResponse;
        private Ticket _ticket;
        private int _shownAnswerCount;
        private bool _finished;

        internal CompleteNimbleResponseWrapper(ElvoLiaEditor editor, ElvoLiaConfirmationPopup confirmationPopup, IProjectSession session, AssetPathManager pathManager, Ticket ticket, bool loadedFromHistory)
        {
            _editor = editor;
            _session = session;
            _ticket = ticket;
            _loadedFromHistory = loadedFromHistory;

            _message = new ElvoLiaMessage(editor, ticket, StringTable.InitialWorkStatus());
            Add(_message);

            // Chat tickets carry no actions, so only the other modes get the actions panel.
            if (ticket.processingMode != TicketProcessingMode.CHAT)
            {
                _actionResult = new ElvoLiaActionResult(editor, confirmationPopup, session, pathManager, ticket);
                Add(_actionResult);
            }

            Refresh(ticket);

            TicketEvents.OnTicketDisplayStatusUpdate += OnTicketChanged;
            TicketEvents.OnTicketSummaryGenerated += OnTicketChanged;
            TicketEvents.OnTicketUserRequestsGenerated += OnTicketChanged;
            TicketEvents.OnTicketActionsGenerated += OnTicketChanged;
            RegisterCallback<DetachFromPanelEvent>(OnDetached);
        }

        /// <summary>
        /// The stored copy of the ticket, or the one this view was built with when none is stored.
        /// </summary>
        internal Ticket Response()
        {
            return _session?.FindTicket(_ticket.ID) ?? _ticket;
        }

        internal NimbleUserInputRequest Request(string requestId)
        {
            return Response().UserInputRequests?.Find(r => r != null && r.userInputRequestId == requestId);
        }

        /// <summary>
        /// Stores the choice for the request; an unknown request changes nothing.
        /// </summary>
        internal void UpdateRequestID(string requestId, string choice)
        {
            Ticket response = Response();
            NimbleUserInputRequest request = Request(requestId);
            if (request == null)
            {
                return;
            }

            request.currentChoice = choice;
            _session.AddTicket(response);
        }

        private void OnTicketChanged(Ticket ticket)
        {
            if (ticket == null || ticket.ID != _ticket.ID)
            {
                return;
            }

            _ticket = ticket;
            Refresh(ticket);
        }

        private void Refresh(Ticket ticket)
        {
            _message.UpdateTicket(ticket);

            // Answers are shown again only when their number changed, so a status update does not
            // restart the streaming of the last one. Stored tickets show every part at once.
            List<TextResponse> answers = ticket.NonEmptyAnswers;
            if (answers.Count != _shownAnswerCount)
            {
                _shownAnswerCount = answers.Count;
                _message.SetResponseFromList(answers, !_loadedFromHistory);
            }

            ShowUserRequests(ticket);

            if (_actionResult != null && ticket.HasActions())
            {
                _actionResult.ShowTicket(ticket, true);
            }

            if (_finished || ticket.Status == TicketStatus.IN_PROGRESS)
            {
                return;
            }

            _finished = true;
            if (ticket.Status == TicketStatus.ERROR)
            {
                _failedResponse = new ElvoLiaFailedResponse(_editor);
                _failedResponse.ShowFailure(ticket.errorSystemMessage);
                Add(_failedResponse);
            }
            else
            {
                _message.SetTicketFinished();
            }

            _editor?.MarkNimbleResponseAsCompleted();
        }

        private void ShowUserRequests(Ticket ticket)
        {
            if (ticket.UserInputRequests == null)
            {
                return;
            }

            bool isChat = ticket.processingMode == TicketProcessingMode.CHAT;
            foreach (NimbleUserInputRequest request in ticket.UserInputRequests)
            {
                if (request == null || string.IsNullOrEmpty(request.userInputRequestId) || _requestViews.ContainsKey(request.userInputRequestId))
                {
                    continue;
                }

                var view = new ElvoLiaUserRequestView(_editor, request.userInputRequestId, this, isChat);
                _requestViews.Add(request.userInputRequestId, view);
                view.SetSubmitAction(ConfirmChoices);
                Add(view);
                view.ShowRequest(request, isChat);
                view.ShowIfChoiceMade();
            }
        }

        /// <summary>
        /// Locks the choices on the stored ticket, which lets the waiting processing go on.
        /// </summary>
        private void ConfirmChoices()
        {
            Ticket response = Response();
            response.UserInputRequestsLocked = true;
            _session.AddTicket(response);

            foreach (ElvoLiaUserRequestView view in _requestViews.Values)
            {
                view.ForceHide();
                view.RefreshOptionStates();
            }

            TicketEvents.RaiseTicketUserChoiceMade(response);
        }

        private void OnDetached(DetachFromPanelEvent evt)
        {
            TicketEvents.OnTicketDisplayStatusUpdate -= OnTicketChanged;
            TicketEvents.OnTicketSummaryGenerated -= OnTicketChanged;
            TicketEvents.OnTicketUserRequestsGenerated -= OnTicketChanged;
            TicketEvents.OnTicketActionsGenerated -= OnTicketChanged;
        }
    }
}
