/*
 * Runs the chat step sequence and wraps the two ticket entry points in a session, cancellation
 * handling and error recovery. ProcessChatTicketAsync and ProcessTicketAsync differ only in the
 * pipeline body they hand to TicketProcessor.ExecuteWithCancellationAsync and in one extra log
 * line. On an exception, both run the error handler and Reset on the ticket's scheduler, then
 * rethrow.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElvoLia;
using ElvoLia.Tickets;
using TicketProcessing;
using Localization;
namespace AnimatorExport
{
    internal partial class TicketDispatcher : ITicketListener
    {
        /// <summary>
        /// Returns true only after HandleTicket has run. If a stage returns false or the ticket's
        /// token is cancelled at any checkpoint, it returns false without handling the ticket. The
        /// preliminary response is started before the cancellation checks, so it may still be
        /// running when the method returns early.
        /// </summary>
        private async Task<bool> RunChatStepsAsync(TicketProcessData data, TicketProcessor pipeline)
        {
            Task<bool> preliminary = pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.GeneratePreliminaryResponseAsync);
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return false;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return false;
            }
            if (await preliminary == false)
            {
                return false;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return false;
            }
            // The chat response stage starts only after the preliminary stage has finished with
            // true, not alongside it.
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.GenerateChatResponseAsync) == false)
            {
                return false;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return false;
            }
            pipeline.HandleTicket(data);
            return true;
        }
        private async Task ProcessChatTicketAsync(TicketProcessData data)
        {
            try
            {
                // The session is disposed when the pipeline finishes or throws, before the catch
                // block runs.
                using (TicketSession session = TicketSessionManager.Create(data, processingClient, data.CancellationToken, ToggleState.On))
                {
                    Logger.LogFlagged(StringTable.acY(), false);
                    TicketProcessor pipeline = new TicketProcessor(projectSession, pipelineStages, editor, processingClient, cancellationRegistry);
                    await pipeline.ExecuteWithCancellationAsync(data, new Func<TicketProcessData, CancellationToken, Task>(delegate (TicketProcessData processData, CancellationToken token)
                    {
                        // Both the processData supplied by the processor and the captured data are
                        // passed on. The body checks data.CancellationToken rather than the token
                        // argument.
                        return RunPromptPipelineAsync(processData, data, pipeline);
                    }));
                }
            }
            catch (Exception ex)
            {
                Exception error = ex;
                Logger.LogNote(StringTable.zy() + error);
                // The error handler and Reset are run on the scheduler captured in
                // OnTicketUpdated. Reset cancels every registered ticket's token, not only this
                // ticket's.
                await UnityThreadContinuation.ProcessOnSchedulerAsync(Task.CompletedTask, data.Ticket, data.UnityScheduler, delegate (bool completed)
                {
                    errorHandler.HandleError(data.Ticket, error);
                    ((ITicketListener)this).Reset();
                });
                // Rethrowing faults the returned task, but only after the scheduled recovery has
                // been awaited.
                throw;
            }
        }
        private async Task ProcessTicketAsync(TicketProcessData data)
        {
            try
            {
                using (TicketSession session = TicketSessionManager.Create(data, processingClient, data.CancellationToken, ToggleState.On))
                {
                    TicketProcessor pipeline = new TicketProcessor(projectSession, pipelineStages, editor, processingClient, cancellationRegistry);
                    await pipeline.ExecuteWithCancellationAsync(data, new Func<TicketProcessData, CancellationToken, Task>(delegate (TicketProcessData processData, CancellationToken token)
                    {
                        return RunPipelineAsync(processData, data, pipeline);
                    }));
                }
            }
            catch (Exception ex)
            {
                Exception error = ex;
                Logger.LogNote(StringTable.zy() + error);
                await UnityThreadContinuation.ProcessOnSchedulerAsync(Task.CompletedTask, data.Ticket, data.UnityScheduler, delegate (bool completed)
                {
                    errorHandler.HandleError(data.Ticket, error);
                    ((ITicketListener)this).Reset();
                });
                throw;
            }
        }
    }
}
