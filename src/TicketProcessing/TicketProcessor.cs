/*
 * Runs a ticket through asynchronous pipeline stages and records its state in the project session.
 * HandleTicket either stores an already-cancelled ticket at once or starts background work that
 * applies results through TicketResultApplier and then passes UnityThreadContinuation a callback
 * that stores the ticket. ProcessWithFactoriesAsync runs stage factories together and, when
 * ResolveResults rejects their outcomes, finishes the ticket and returns false.
 * ExecuteWithCancellationAsync wraps a stage so that cancellation or an error cancels the ticket's
 * registry key. Its finally block then marks a cancelled in-progress ticket as done and locks
 * further user input.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using AnimatorExport;
using Localization;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.UI;

namespace TicketProcessing
{
	internal class TicketProcessor
	{
		private readonly IProjectSession _projectSession;
		private readonly TicketResultApplier _resultApplier;
		private readonly TicketPipelineStages _pipelineStages;
		private readonly ElvoLiaEditor _elvoLiaEditor;
		private readonly IProcessingClient _processingClient;
		private readonly TicketErrorHandler _errorHandler;
		private readonly CancellationRegistry _cancellationRegistry;

		internal TicketProcessor(IProjectSession projectSession, TicketPipelineStages pipelineStages, ElvoLiaEditor elvoLiaEditor, IProcessingClient processingClient, CancellationRegistry cancellationRegistry)
		{
			_projectSession = projectSession;
			_resultApplier = new TicketResultApplier(projectSession, elvoLiaEditor);
			_pipelineStages = pipelineStages;
			_elvoLiaEditor = elvoLiaEditor;
			_processingClient = processingClient;
			_errorHandler = new TicketErrorHandler(projectSession);
			_cancellationRegistry = cancellationRegistry;
		}


		/// <summary>
		/// Is a void because we want to run this in the background
		/// </summary>
		internal void HandleTicket(TicketProcessData ticketProcessData)
		{
            // A ticket cancelled before work starts has its indexing cancelled and is saved as it
            // stands, and the editor, if present, is told the response is complete, so no
            // background task is started.
            if(ticketProcessData.Ticket.TicketDisplayData.WasCanceled || ticketProcessData.CancellationToken.IsCancellationRequested)
            {
	            ticketProcessData.Ticket.IndexingProcessTask?.Cancel();
                _projectSession.AddTicket(ticketProcessData.Ticket);
                _elvoLiaEditor?.MarkNimbleResponseAsCompleted();
                return;
            }

            // Indexing is cancelled on this path too, before result processing begins.
            ticketProcessData.Ticket.IndexingProcessTask?.Cancel();

            //Run in the background so it's not blocking the user
            Task.Run(async () => {
	            try
	            {
		            // Checked again inside the task because cancellation can arrive between
		            // scheduling and the task starting.
		            if (ticketProcessData.CancellationToken.IsCancellationRequested || ticketProcessData.Ticket.TicketDisplayData.WasCanceled)
			            return;

		            await _resultApplier.ProcessTicketAsync(ticketProcessData, _processingClient);

		            await UnityThreadContinuation.ProcessAsync(Task.CompletedTask, ticketProcessData, success =>
		            {
			            _projectSession.AddTicket(ticketProcessData.Ticket);
		            });
	            }
	            catch (Exception e)
	            {
		            // Nothing awaits this task, so exceptions are logged here and go no further.
		            Logger.LogNote(StringTable.acw() + e);
	            }
            });
		}

        /// <summary>
        /// Every factory is invoked before any is awaited, so their tasks run concurrently. At
        /// least one factory is needed, since ResolveResults reads the last result. The given
        /// progress is written to the ticket only when every result has non-null data and a true
        /// flag.
        /// </summary>
        internal async Task<bool> ProcessWithFactoriesAsync(TicketProcessData ticketProcessData, float progress, params Func<TicketProcessData, Task<(TicketProcessData, bool)>>[] taskFactories)
        {
			ticketProcessData.CancellationToken.ThrowIfCancellationRequested();

			var tasks = new List<Task<(TicketProcessData, bool)>>(taskFactories.Length);
			foreach (var tf in taskFactories)
				tasks.Add(tf(ticketProcessData));

			var results = await Task.WhenAll(tasks);

			if (!ResolveResults(results, _projectSession, progress))
			{
				_resultApplier.FinishTicket(ticketProcessData, _pipelineStages);
				return false;
			}

			return true;
		}

		internal async Task<bool> WaitForIndexingAsync(TicketProcessData ticketProcessData)
		{
			// Task.Delay with -1 never completes unless the token is cancelled, so WhenAny returns
			// when indexing ends or cancellation is requested, whichever comes first.
			var completedTask = await Task.WhenAny(
				ticketProcessData.Ticket.IndexingProcessTask.GetTask(),
				Task.Delay(-1, ticketProcessData.CancellationToken));

			ticketProcessData.CancellationToken.ThrowIfCancellationRequested();

			// If indexing finished first, awaiting it rethrows any exception it faulted with; a
			// cancellation has already thrown on the line above.
			await completedTask;

			return true;
		}

		internal async Task<bool> GenerateResponseAsync(TicketProcessData ticketProcessData)
		{
			ticketProcessData.CancellationToken.ThrowIfCancellationRequested();

			// The token is checked before and after the request, so a cancel during the call skips
			// response parsing.
			var result = await _processingClient.RefineTicket(ticketProcessData,
				StringTable.cd(), ticketProcessData.Ticket.ChatHistory);

			ticketProcessData.CancellationToken.ThrowIfCancellationRequested();

			TicketResponseProcessor.ProcessResponseJson(result, ticketProcessData);
			return true;
		}

        internal async Task ExecuteWithCancellationAsync(TicketProcessData ticketProcessData,
	        Func<TicketProcessData, CancellationToken, Task> action)
        {
	        try
	        {
		        await action(ticketProcessData, ticketProcessData.CancellationToken);
			}
			catch (OperationCanceledException)
			{
				//This is the most important we end the ticket
				_cancellationRegistry.CancelKey(ticketProcessData.Ticket.ID);
			}
			catch (Exception exception)
	        {
		        // Errors other than cancellation cancel the key, reach the error handler, schedule
		        // the ticket's finishing and are then rethrown so the caller still sees them.
		        Logger.LogNote(StringTable.zy() + exception);
				_cancellationRegistry.CancelKey(ticketProcessData.Ticket.ID);
				_errorHandler.HandleError(ticketProcessData.Ticket, exception);

                await UnityThreadContinuation.ProcessOnSchedulerAsync(Task.CompletedTask, ticketProcessData.Ticket, ticketProcessData.UnityScheduler, success => {
                    _resultApplier.FinishTicket(ticketProcessData, _pipelineStages);

                    Logger.LogDetail(string.Format(StringTable.CY(), exception));
                });

                throw;
			}
			finally
			{
				if (ticketProcessData?.Ticket != null &&
				    (ticketProcessData.CancellationToken.IsCancellationRequested || ticketProcessData.Ticket.TicketDisplayData?.WasCanceled == true))
				{
					// Prefers the session's stored ticket with the same ID over this instance,
					// falling back to this instance when none is found.
					var latest = _projectSession.FindTicket(ticketProcessData.Ticket.ID) ?? ticketProcessData.Ticket;

					if (latest.Status == TicketStatus.IN_PROGRESS || latest.TicketDisplayData?.WasCanceled == true)
					{
						latest.TicketDisplayData ??= new TicketDisplayData();
						latest.TicketDisplayData.WasCanceled = true;
						latest.UserInputRequestsLocked = true;

						// Only an IN_PROGRESS ticket is moved to DONE; any other status is left as it
						// stands.
						if (latest.Status == TicketStatus.IN_PROGRESS)
							latest.Status = TicketStatus.DONE;

						_projectSession.AddTicket(latest);
					}
				}
			}
		}
		/// <summary>
		/// Logs once when the array itself is null, otherwise once for each pair whose value is
		/// null, naming it.
		/// </summary>
		private static void LogMissingSuspects(params (string, object)[] suspects)
		{
			if (suspects == null)
			{
				Logger.LogNote(StringTable.CX());
				return;
			}
			foreach (var (targetName, result) in suspects)
			{
				if (result == null)
				{
					Logger.LogNote(StringTable.Cx() + targetName);
				}
			}
		}

		internal static bool ResolveResults(
	        (TicketProcessData ticketProcessData, bool flag)[] arrayOfData,
	        IProjectSession session,
	        float progress)
        {
	        // The progress goes onto the last entry's ticket. With three results all true, the
	        // third entry's ticket gets the progress; a null data or false flag in any entry
	        // returns false first.
	        var latestData = arrayOfData[arrayOfData.Length - 1].ticketProcessData;

			foreach (var (data, flag) in arrayOfData)
			{
				if (data == null)
				{
					Logger.LogDetail(StringTable.Cw());
					return false;
				}

				if (!flag)
					return false;
			}
			return AllTrue(latestData, session, progress, true);
		}

		private static bool AllTrue(
			TicketProcessData ticketProcessData,
			IProjectSession session,
			float progress,
			bool boolean)
		{
			// Only a true argument writes progress and saves the ticket; ResolveResults always
			// passes true.
			if (boolean)
			{
				ticketProcessData.Ticket.Progress = progress;
				session.AddTicket(ticketProcessData.Ticket);
				return true;
			}

			return false;
		}
	}
}
