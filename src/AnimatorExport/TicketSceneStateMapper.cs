/*
 * Builds one TicketSceneState per ticket, in input order, pairing its ID with the existing game
 * objects from its registry. SerializedData.Save stores the result, and Load matches it back by
 * ID.
 */
using System.Collections.Generic;
using ElvoLia.Database.Data;
using ElvoLia.Tickets;

namespace AnimatorExport
{
	internal static class TicketSceneStateMapper
	{
		internal static List<TicketSceneState> MapToSceneStates(List<Ticket> data)
		{
			List<TicketSceneState> ticketSceneStates = new List<TicketSceneState>();
			
			foreach (Ticket ticket in data)
			{
				TicketSceneState ticketSceneState = new TicketSceneState
				{
					ticketId = ticket.ID,
					sceneGameObjects = ticket.registry.GameObjectRegistry.existingGameObjects
				};
				
				ticketSceneStates.Add(ticketSceneState);
			}

			return ticketSceneStates;
		}
	}
}
