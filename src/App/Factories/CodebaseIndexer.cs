/*
 * Builds a codebase context on a background editor task: project scripts are indexed, then parsed
 * into a system map on the same data object. A completion signal reports success, cancellation or
 * failure. Both objects are returned before the work ends, so callers must wait on the signal
 * before reading the data.
 */
using ElvoLia.Indexing;
using System.Threading;

namespace App.Factories
{
    internal static class CodebaseIndexer
    {
        internal static (CodebaseContextData, Common.CompletionSignal) StartCodebaseIndexing()
        {
            CodebaseContextData _data = new CodebaseContextData();
            
            Common.CompletionSignal _task = new Common.CompletionSignal();

            _task.Completion = TicketProcessing.EditorTaskRunner.RunAsync(Localization.StringTable.ft(), (token) =>
            {
                try
                {
                    _data.FullIndexedProject = Common.ScriptIndexer.IndexProjectScripts();
                    token.ThrowIfCancellationRequested();

                    _data.SystemMap = Common.ScriptIndexer.ParseScriptNodes(_data.FullIndexedProject);
                    token.ThrowIfCancellationRequested();

                    TicketProcessing.Logger.LogFlagged(Localization.StringTable.acJ(), false);
                    // The signal completes only after both steps have filled the data object.
                    _task.Complete();
                }
                catch (System.OperationCanceledException)
                {
                    _task.Cancel();
                    // Rethrowing after settling the signal lets the runner's own task end
                    // cancelled or faulted too.
                    throw;
                }
                catch (System.Exception e)
                {
                    _task.Fail(e);
                    throw;
                }
            }, default(CancellationToken));
            return (_data, _task);
        }
    }
}
