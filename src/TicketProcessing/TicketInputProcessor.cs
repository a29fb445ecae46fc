/*
 * Builds the user input requests for a ticket, fills in their options and then waits for them to
 * be locked. It also adds the asset the user picked to the ticket's basket. ProcessAsync first
 * syncs data.Ticket from the stored ticket in the session. If the ticket has no requests, it
 * creates them from planned meshes and asks the generative service for options. It then saves and
 * announces the ticket and polls every 200 ms until the stored copy is locked or the work is
 * cancelled. Once the requests are locked, TryAddAssetToBasket resolves the current choice to an
 * asset, merges it into the basket entry and saves the ticket. The session's ticket is read as the
 * source of truth, while data.Ticket holds copies of its requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AnimatorExport;
using App.Factories;
using Common;
using Localization;
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.Parsing;
using ElvoLia.Tickets;

namespace TicketProcessing
{
	internal sealed class TicketInputProcessor
	{
		private readonly IProjectSession session;

		public TicketInputProcessor(IProjectSession session)
		{
			this.session = session;
		}

		/// <summary>
		/// Returns true when there is nothing to wait for or when the stored requests become
		/// locked, and false on cancellation.
		/// </summary>
		internal async Task<bool> ProcessAsync(TicketProcessData data)
		{
			RefreshUserInputRequests(data);
			bool changedTicket = await GenerateOptionsAsync(data);
			if (data.Ticket.UserInputRequests == null || data.Ticket.UserInputRequests.Count == 0)
			{
				return true;
			}
			// The ticket is saved only if generation changed it, but the event is raised every
			// time requests exist.
			await UnityThreadContinuation.ProcessAsync(Task.CompletedTask, data, (bool completed) =>
			{
				if (changedTicket)
				{
					session.AddTicket(data.Ticket);
				}
				TicketEvents.RaiseTicketUserRequestsGenerated(data.Ticket);
			});
			// Each pass re-reads the session, so a lock set on the stored ticket elsewhere ends
			// the loop; a cancel during the delay throws and is mapped to false.
			while (!data.Ticket.UserInputRequestsLocked)
			{
				if (data.CancellationToken.IsCancellationRequested)
				{
					return false;
				}
				try
				{
					await Task.Delay(200, data.CancellationToken);
				}
				catch (OperationCanceledException)
				{
					return false;
				}
				RefreshUserInputRequests(data);
			}
			return true;
		}

		/// <summary>
		/// If the ticket is not found, or its stored list is null, data.Ticket keeps its current
		/// requests; otherwise it gets fresh copies of the non-null stored requests.
		/// </summary>
		private void RefreshUserInputRequests(TicketProcessData data)
		{
			Ticket ticket = session.FindTicket(data.Ticket.ID);
			if (ticket != null)
			{
				data.Ticket.UserInputRequestsLocked = ticket.UserInputRequestsLocked;
				List<NimbleUserInputRequest> userInputRequests = ticket.UserInputRequests;
				if (userInputRequests != null)
				{
					data.Ticket.UserInputRequests = userInputRequests
						.Where((NimbleUserInputRequest x) => x != null)
						.Select((NimbleUserInputRequest x) => new NimbleUserInputRequest(x))
						.ToList();
				}
			}
		}

		private async Task<bool> GenerateOptionsAsync(TicketProcessData data)
		{
			if (data.Ticket.UserInputRequests == null)
			{
				data.Ticket.UserInputRequests = new List<NimbleUserInputRequest>();
			}
			// Null entries are dropped first so the count and the loop below only see real
			// requests.
			data.Ticket.UserInputRequests.RemoveAll((NimbleUserInputRequest x) => x == null);
			bool changedTicket = false;
			if (data.Ticket.UserInputRequests.Count == 0)
			{
				// Requests are only created when none exist; each mesh needs a description and
				// must not be minor.
				foreach (PlannedMesh mesh in data.PlannedMeshes ?? new List<PlannedMesh>())
				{
					if (mesh != null && mesh.Description != null && !mesh.IsMinor)
					{
						NimbleUserInputRequest nimbleUserInputRequest = new NimbleUserInputRequest(mesh.Name, mesh.Description, mesh.IsCharacter, StringTable.Ho())
						{
							requestText = StringTable.aAA() + mesh.Name + StringTable.bH()
						};
						data.Ticket.UserInputRequests.Add(nimbleUserInputRequest);
					}
				}
				changedTicket = data.Ticket.UserInputRequests.Count > 0;
			}
			for (int i = 0; i < data.Ticket.UserInputRequests.Count; i++)
			{
				NimbleUserInputRequest request = data.Ticket.UserInputRequests[i];
				// Requests that already have options are skipped, so a rerun does not query again
				// for them.
				if (request == null || (request.optionReferenceURLs != null && request.optionReferenceURLs.Count > 0))
				{
					continue;
				}
				LabelInfo asset = new LabelInfo(request.targetDescription, StringTable.ca(), request.targetIsCharacter, 4);
				// The request index is formatted into the prompt, and requests are awaited one
				// after another.
				string rawResponse = await data.GenerativeService.SendRequest(data.Ticket, asset, string.Format(StringTable.aAa(), i));
				// At most four parsed results are kept as options.
				request.optionReferenceURLs = AssetSearchParser.ParseAssetSearch(rawResponse).Take(4).ToList();
				changedTicket = true;
			}
			return changedTicket;
		}

		internal void TryAddAssetToBasket(TicketProcessData data, string userInputRequestId)
		{
			Ticket ticket = session.FindTicket(data.Ticket.ID);
			List<NimbleUserInputRequest> list = ticket?.UserInputRequests;
			if (list == null)
			{
				return;
			}
			data.Ticket.UserInputRequestsLocked = ticket.UserInputRequestsLocked;
			data.Ticket.UserInputRequests = list
				.Where((NimbleUserInputRequest x) => x != null)
				.Select((NimbleUserInputRequest x) => new NimbleUserInputRequest(x))
				.ToList();
			NimbleUserInputRequest nimbleUserInputRequest = data.Ticket.UserInputRequests.FirstOrDefault((NimbleUserInputRequest x) => x != null && x.userInputRequestId == userInputRequestId);
			// The method does nothing if the ID is unknown, the requests are not locked yet, or
			// the request was already added; addedToBasket is saved with the ticket below, which
			// stops a second add.
			if (nimbleUserInputRequest == null || !data.Ticket.UserInputRequestsLocked || nimbleUserInputRequest.addedToBasket)
			{
				return;
			}
			string currentChoice = nimbleUserInputRequest.currentChoice?.Trim();
			Func<NimbleAsset, bool> matchesChoice = (NimbleAsset x) => MatchesChoice(x, currentChoice);
			// Reference options are searched before the generated option.
			NimbleAsset nimbleAsset = nimbleUserInputRequest.optionReferenceURLs?.FirstOrDefault(matchesChoice);
			if (nimbleAsset == null && matchesChoice(nimbleUserInputRequest.generatedOption))
			{
				nimbleAsset = nimbleUserInputRequest.generatedOption;
			}
			// This is a fallback for a non-blank choice that matches nothing: a generated option
			// with a signed URL is still used. For example, choice "abc" with no match, and a
			// generated option that has a signed URL, picks the generated option.
			if (nimbleAsset == null && !string.IsNullOrWhiteSpace(currentChoice) && nimbleUserInputRequest.generatedOption != null && !string.IsNullOrWhiteSpace(nimbleUserInputRequest.generatedOption.SignedAssetUrl) && !(nimbleUserInputRequest.optionReferenceURLs != null && nimbleUserInputRequest.optionReferenceURLs.Any(matchesChoice)))
			{
				nimbleAsset = nimbleUserInputRequest.generatedOption;
			}
			// A usable asset needs a QueryID or a signed asset URL.
			if (nimbleAsset != null && (!string.IsNullOrWhiteSpace(nimbleAsset.QueryID) || !string.IsNullOrWhiteSpace(nimbleAsset.SignedAssetUrl)))
			{
				nimbleAsset.IsCharacter = nimbleUserInputRequest.targetIsCharacter;
				// The basket entry for this target is fetched or created, takes the chosen asset's
				// data and is queued; then the ticket is saved.
				NimbleAsset nimbleAsset2 = data.Ticket.AssetBasket.GetOrAddAssetWithQueue(nimbleUserInputRequest.targetName, nimbleUserInputRequest.targetDescription, nimbleUserInputRequest.assetType, nimbleUserInputRequest.targetIsCharacter, false);
				nimbleAsset2.MergeFrom(nimbleAsset, true);
				data.Ticket.AssetBasket.QueueAsset(nimbleAsset2);
				nimbleUserInputRequest.addedToBasket = true;
				session.AddTicket(data.Ticket);
			}
		}

		/// <summary>
		/// Compares the trimmed choice with QueryID, SignedAssetUrl, SignedThumbnailUrl and
		/// ThumbnailUrl in that order, trimming each and ignoring case. For example, "ABC" matches
		/// a QueryID of " abc ". A null asset or a blank choice never matches.
		/// </summary>
		private static bool MatchesChoice(NimbleAsset asset, string choice)
		{
			if (asset == null || string.IsNullOrWhiteSpace(choice))
			{
				return false;
			}
			if (string.Equals(asset.QueryID?.Trim(), choice, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (!string.IsNullOrWhiteSpace(asset.SignedAssetUrl) && string.Equals(asset.SignedAssetUrl.Trim(), choice, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (!string.IsNullOrWhiteSpace(asset.SignedThumbnailUrl) && string.Equals(asset.SignedThumbnailUrl.Trim(), choice, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (!string.IsNullOrWhiteSpace(asset.ThumbnailUrl) && string.Equals(asset.ThumbnailUrl.Trim(), choice, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}
	}
}
