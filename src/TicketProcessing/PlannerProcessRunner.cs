using ElvoLia;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TicketProcessing;
/// <summary>
/// Runs planner steps for a ticket.
/// </summary>
internal class PlannerProcessRunner
{
    private readonly IProcessingClient processingClient;

    internal PlannerProcessRunner(IProcessingClient client) => processingClient = client;

    /// <summary>
    /// Runs a step; if it throws, the failure is logged and reported through the ticket's scheduler.
    /// </summary>
    internal async Task RunGuarded(PlannerProcessData data, Func<PlannerProcessData, CancellationToken, Task> work)
    {
        FailureLogger failureLogger = new();
        try
        {
            await work(data, data.CancellationToken);
        }
        catch (Exception ex)
        {
            // Stored on the logger so the Report callback can include the exception when the
            // scheduler invokes it.
            failureLogger.Error = ex;
            Logger.LogNote(Localization.StringTable.zy() + $"{failureLogger.Error}");
            await UnityThreadContinuation.ProcessOnSchedulerAsync(Task.CompletedTask, data.Ticket, data.UnityScheduler, failureLogger.Report);
        }
    }

    /// <summary>
    ///     Starts every task factory and waits for all of the tasks to complete.
    /// </summary>
    /// <param name="taskFactories">An array of delegates, each taking a <see cref="PlannerProcessData"/> and returning a task.</param>
    /// <param name="data">The <see cref="PlannerProcessData"/> containing the data to be processed.</param>
    /// <param name="timeout">Not used.</param>
    /// <returns><see langword="true"/> once all tasks have completed; a failing task makes the returned task fail.</returns>
    internal async Task<bool> RunAllFactories(PlannerProcessData data, float timeout, params Func<PlannerProcessData, Task<(PlannerProcessData, bool)>>[] taskFactories)
    {
        // Checked once before any factory starts; factories already started are not stopped by
        // later cancellation here.
        data.CancellationToken.ThrowIfCancellationRequested();

        var tasks = new List<Task<(PlannerProcessData data, bool result)>>(taskFactories.Length);
        foreach (var factory in taskFactories)
        {
            // Each factory runs synchronously up to its first await, so a factory that throws
            // before returning a task stops the loop and leaves earlier tasks running unobserved.
            tasks.Add(factory(data));
        }

        // WhenAll waits for every task even after one fails, then throws the first failure; the
        // true below is reached only when none failed.
        await Task.WhenAll(tasks);

        return true;
    }

    /// <summary>
    /// Waits for the indexing task to complete unless the operation is cancelled first.
    /// </summary>
    /// <param name="data">The <see cref="PlannerProcessData"/> containing the indexing task and cancellation token.</param>
    /// <returns><see langword="true"/> once the indexing task has completed.</returns>
    internal async Task<bool> AwaitIndexing(PlannerProcessData data)
    {
        if (data == null) Logger.LogNote(Localization.StringTable.zZ());

        if (data.IndexingTask == null) Logger.LogNote(Localization.StringTable.zz());

        var indexingTask = data.IndexingTask.GetTask();
        // Task.Delay with an infinite span ends only when the token is cancelled, so WhenAny
        // returns either when indexing finishes or on cancellation, without cancelling the
        // indexing task itself.
        await Task.WhenAny(indexingTask, Task.Delay(Timeout.InfiniteTimeSpan, data.CancellationToken));
        // Throws only if cancellation won the race; otherwise indexing has completed.
        data.CancellationToken.ThrowIfCancellationRequested();
        // Awaiting again rethrows any exception from the indexing task, which WhenAny does not
        // surface.
        await indexingTask;

        return true;
    }

    private sealed class FailureLogger
    {
        public Exception Error;

        internal void Report(bool result)
        {
            Logger.LogDetail(string.Format(Localization.StringTable.zY(), Error));
        }
    }
}
