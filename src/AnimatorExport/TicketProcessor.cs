using System;

using System.Threading;

using System.Threading.Tasks;

using ElvoLia;

using ElvoLia.Database.Data;

using ElvoLia.Indexing;

using ElvoLia.Tickets;

using TicketProcessing;

using Common;

using App.Factories;

using Localization;

namespace AnimatorExport;

internal class PlanningTicketProcessor : ITicketListener
{
	private readonly IProcessingClient processingClient;

	private readonly IProjectSession projectSession;

	private readonly PlanStageRunner stageRunner;

	private readonly CancellationRegistry cancellationRegistry;

	internal PlanningTicketProcessor(IProcessingClient client, IProjectSession session, CancellationRegistry registry)
	{
		processingClient = client;
		projectSession = session;
		stageRunner = new PlanStageRunner(client);
		cancellationRegistry = registry;
	}

	void ITicketListener.OnTicketUpdated(Ticket ticket)
	{
		// The previous run is cancelled before a new source is registered, so only the newest
		// ticket update keeps a live token.
		cancellationRegistry.CancelActive();
		CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
		cancellationRegistry.ReplaceActive(cancellationTokenSource);
		CancellationToken token = cancellationTokenSource.Token;
		// Captured here, on the calling thread, so later work can be posted back to this context;
		// capturing it inside the async work would take the pool context instead.
		TaskScheduler synchronization = TaskScheduler.FromCurrentSynchronizationContext();
		(CodebaseContextData, CompletionSignal) tuple = CodebaseIndexer.StartCodebaseIndexing();
		CodebaseContextData contextData = tuple.Item1;
		CompletionSignal indexingSignal = tuple.Item2;
		// Indexing starts now and runs alongside stages one and two; its completion is awaited
		// only before stage three.
		PlannerProcessData plannerData = new PlannerProcessData(ticket, token, synchronization, contextData, indexingSignal);
		// Not awaited: failures are handled inside ProcessTicketAsync, which never rethrows.
		ProcessTicketAsync(plannerData);
	}

	void ITicketListener.Reset()
	{
		cancellationRegistry.CancelActive();
	}

	/// <summary>
	/// Runs the planning stages for a ticket, stopping as soon as one of them fails.
	/// </summary>
	/// <remarks>After all stages succeed, the final node map is stored as the project's source of truth.
	/// If an error occurs, it is logged, the ticket is reset and stored again, and the listener is reset.</remarks>
	/// <param name="data">The planner process data containing the ticket and planning context.</param>
	/// <returns>A task that completes when processing has finished or stopped.</returns>
	private async Task ProcessTicketAsync(PlannerProcessData data)
	{
		try
		{
			PlannerProcessRunner stepExecutor = new PlannerProcessRunner(processingClient);
			await stepExecutor.RunGuarded(data, async (stageData, cancellationToken) =>
			{
				// Each stage returns early on failure, so later stages and the source-of-truth
				// update run only when every earlier step succeeded.
				if (!await stepExecutor.RunAllFactories(stageData, 1f, new Func<PlannerProcessData, Task<(PlannerProcessData, bool)>>[] { stageRunner.RunStageOneAsync }))
				{
					return;
				}
				if (!await stepExecutor.RunAllFactories(stageData, 1f, new Func<PlannerProcessData, Task<(PlannerProcessData, bool)>>[] { stageRunner.RunStageTwoAsync }))
				{
					return;
				}
				if (!await stepExecutor.AwaitIndexing(stageData))
				{
					return;
				}
				if (!await stepExecutor.RunAllFactories(stageData, 1f, new Func<PlannerProcessData, Task<(PlannerProcessData, bool)>>[] { stageRunner.RunStageThreeAsync }))
				{
					return;
				}
				// The node map is applied through the Unity scheduler because the project session
				// is touched from the editor thread.
				await UnityThreadContinuation.ProcessOnSchedulerAsync(Task.CompletedTask, data.Ticket, data.UnityScheduler, saved =>
				{
					ProjectSourceOfTruth sourceOfTruth = new ProjectSourceOfTruth(data.finalNodeMap);
					projectSession.SetSourceOfTruth(sourceOfTruth);
				});
				Logger.LogFlagged(StringTable.GetString3151(), false);
			});
		}
		catch (Exception error)
		{
			Logger.LogNote(StringTable.ProcessingErrorPrefix() + error?.ToString());
			// On failure the ticket is reset and re-added on the Unity scheduler, and the listener
			// is reset, which cancels the active token.
			await UnityThreadContinuation.ProcessOnSchedulerAsync(Task.CompletedTask, data.Ticket, data.UnityScheduler, saved =>
			{
				Logger.LogDetail(string.Format(StringTable.ProcessingFailedFormat(), error));
				data.Ticket.registry.RefreshGameObjects();
				projectSession.AddTicket(data.Ticket);
				((ITicketListener)this).Reset();
			});
		}
	}
}
