/*
 * Turns a project session's tickets into a chat history of question and answer pairs.
 * BuildChatHistory filters the tickets through IsPartOfHistory, sorts them by creation ticks and
 * keeps the five newest. Each kept ticket becomes an entry through ToQuestionAndAnswer, which gets
 * its answer text from BuildAnswer and its action state from GetActionSetState. OrEmpty makes sure
 * neither text is null or blank. A null session or a session with no tickets gives an empty
 * history.
 */
using System;
using System.Linq;
using AnimatorExport;
using Localization;
using ElvoLia.Tickets;

namespace TicketProcessing
{
	internal static class ChatHistoryBuilder
	{
		internal const string EmptyMarker = "(empty)";

		internal const string ErrorMarker = "[Processing ended in ERROR]";

		internal const string CancelledMarker = "[Processing was CANCELLED]";

		internal const string InternalPromptMarker = "[Internal assistant prompt]";

		internal const string InternalAnswerMarker = "[Internal assistant answer]";

		internal static ChatHistory BuildChatHistory(IProjectSession session)
		{
			System.Collections.Generic.List<MessageQuestionAndAnswer> history = new System.Collections.Generic.List<MessageQuestionAndAnswer>();
			if (session == null)
			{
				return new ChatHistory(history);
			}
			System.Collections.Generic.List<Ticket> tickets = session.GetTickets();
			if (tickets == null || tickets.Count == 0)
			{
				return new ChatHistory(history);
			}
			// Sorting by DateCreatedTicks before TakeLast(5) keeps the five newest tickets in
			// oldest-first order; seven eligible tickets at ticks 1 to 7 give 3, 4, 5, 6, 7.
			Ticket[] recentTickets = (from x in tickets.Where(IsPartOfHistory)
				orderby x.DateCreatedTicks
				select x).TakeLast(5).ToArray();
			foreach (Ticket ticket in recentTickets)
			{
				history.Add(ToQuestionAndAnswer(ticket));
			}
			return new ChatHistory(history);
		}

		private static bool IsPartOfHistory(Ticket ticket)
		{
			// In-progress tickets never appear; a ticket with wiped actions is kept whatever its
			// source.
			if (ticket.Status == TicketStatus.IN_PROGRESS)
			{
				return false;
			}
			if (ticket.ActionsWiped)
			{
				return true;
			}
			TicketMessageSourceData ticketSourceData = ticket.ticketSourceData;
			// A ticket without source data counts as undefined here and is excluded, but
			// ToQuestionAndAnswer treats the same case as a user message.
			TicketMessageSource ticketMessageSource = ((ticketSourceData != null) ? ticketSourceData.messageSource : TicketMessageSource.Undefined);
			return ticketMessageSource == TicketMessageSource.User || ticketMessageSource == TicketMessageSource.Assistant;
		}

		private static MessageQuestionAndAnswer ToQuestionAndAnswer(Ticket ticket)
		{
			TicketMessageSourceData ticketSourceData = ticket.ticketSourceData;
			// Here a missing source defaults to User, so such a ticket gets no assistant prefixes.
			TicketMessageSource ticketMessageSource = ((ticketSourceData != null) ? ticketSourceData.messageSource : TicketMessageSource.User);
			string question = OrEmpty(ticket.userPrompt);
			string answer = BuildAnswer(ticket);
			ActionSetState actionSetState = GetActionSetState(ticket);
			if (ticketMessageSource == TicketMessageSource.Assistant)
			{
				question = StringTable.cf() + question;
				answer = StringTable.cG() + answer;
			}
			return new MessageQuestionAndAnswer(question, answer, ticketMessageSource, actionSetState);
		}

		/// <summary>
		/// Checks run in this order, so a ticket without actions is NO_ACTIONS even when wiped, and
		/// a wiped ticket is OUTDATED whether or not it executed.
		/// </summary>
		private static ActionSetState GetActionSetState(Ticket ticket)
		{
			if (!ticket.HasActions())
			{
				return ActionSetState.NO_ACTIONS;
			}
			if (ticket.ActionsWiped)
			{
				return ActionSetState.OUTDATED;
			}
			if (!ticket.HasExecuted)
			{
				return ActionSetState.NOT_APPLIED;
			}
			return ActionSetState.APPLIED;
		}

		private static string BuildAnswer(Ticket ticket)
		{
			// Cancellation is checked before ERROR status, so a cancelled ticket that also errored
			// reports only the cancel text.
			if (ticket.TicketDisplayData?.WasCanceled ?? false)
			{
				return StringTable.cg();
			}
			if (ticket.Status == TicketStatus.ERROR)
			{
				return StringTable.cH() + OrEmpty(ticket.errorSystemMessage);
			}
			// Each non-empty answer is trimmed and the answers are joined with a separator; if
			// nothing remains, OrEmpty supplies its fallback.
			return OrEmpty(string.Join(StringTable.bz(), ticket.NonEmptyAnswers.Select((TextResponse response) => response.Content.Trim())));
		}

		/// <summary>
		/// Returns the trimmed text, or StringTable.ch() for null, empty or whitespace input, so
		/// callers never receive null.
		/// </summary>
		private static string OrEmpty(string text)
		{
			if (!string.IsNullOrWhiteSpace(text))
			{
				return text.Trim();
			}
			return StringTable.ch();
		}
	}
}
