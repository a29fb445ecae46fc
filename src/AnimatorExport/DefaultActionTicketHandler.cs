/*
 * Finishes a ticket without running any planning. If the ticket has no actions, it gets three
 * CREATE actions whose names and ID suffixes come from the string table. The ticket is then marked
 * as evaluated, not chit-chat and DONE, and passed to the project session. Reset does nothing,
 * since the handler keeps no state besides the session.
 */
using System.Collections.Generic;

using ElvoLia;

using ElvoLia.Tickets;

using Execution;

using TicketProcessing;

using Localization;

namespace AnimatorExport;

internal class DefaultActionTicketHandler : ITicketListener
{
	private readonly IProjectSession projectSession;

	internal DefaultActionTicketHandler(IProjectSession session)
	{
		projectSession = session;
	}

	void ITicketListener.OnTicketUpdated(Ticket ticket)
	{
		// Actions already on the ticket are kept; the defaults replace only an empty list.
		if (ticket.Actions.Count == 0)
		{
			ticket.SetActions(BuildDefaultActions(ticket));
		}
		ticket.TicketDisplayData.PromptEvaluationComplete = true;
		ticket.TicketDisplayData.PromptEvaluationIsChitChat = false;
		ticket.Status = TicketStatus.DONE;
		projectSession.AddTicket(ticket);
	}

	void ITicketListener.Reset()
	{
	}

	private static List<NimbleAction> BuildDefaultActions(Ticket ticket)
	{
		List<NimbleAction> list = new List<NimbleAction>(3);
		foreach (var (name, idSuffix) in new(string, string)[3]
		{
			(StringTable.DefaultActionName1(), StringTable.DefaultActionSuffix1()),
			(StringTable.DefaultActionName2(), StringTable.DefaultActionSuffix2()),
			(StringTable.DefaultActionName3(), StringTable.DefaultActionSuffix3())
		})
		{
			// Each ID is the ticket ID, a separator and a per-action suffix, so the three IDs
			// differ only by suffix and stay tied to the ticket.
			string actionId = (ticket.ID + StringTable.ActionIdSeparator()) + idSuffix;
			ObjectModificationExe modification = new ObjectModificationExe(actionId, new ObjectSettings
			{
				Name = name
			}, OperationType.CREATE);
			NimbleActionLabel label = new NimbleActionLabel(StringTable.DefaultActionCategory(), name, string.Empty, GlobalState.Text17);
			list.Add(new NimbleAction(label, actionId, modification));
		}
		return list;
	}
}
