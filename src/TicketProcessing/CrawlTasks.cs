/*
 * Runs up to five crawl steps for one ticket. Each step asks the processing client for pages and
 * folds the parsed result into this crawl's data and into the ticket's shared codebase context.
 * RunCrawl changes and returns the same CrawlTaskData, together with a flag that is false if any
 * step's outcome check failed or the ticket entered the error state. Shared state is merged only
 * while ticketProcess.Sync is held.
 */
using System;
using System.Threading.Tasks;
using Common;
using Localization;
using ElvoLia;
using ElvoLia.Indexing;
using ElvoLia.Tickets;

namespace TicketProcessing
{
    internal static class CrawlTasks
    {
        internal static async Task<(CrawlTaskData data, bool success)> RunCrawl(
            CrawlTaskData data,
            IProcessingClient llmTaskAgent,
            TicketProcessData ticketProcess,
            int crawlNumber)
        {
            // CrawlIndex runs from 0 to 4, so CrawlPages is called at most five times per crawl.
            const int minInstructions = 5;
            // AND-accumulated across steps, so one failed outcome check makes the returned flag
            // false.
            var hasLoopedToConclusion = true;
            data.CrawlIndex = 0;
        
            while (data.CrawlIndex < minInstructions)
            {
                // Checked before each request so a ticket already in error stops the crawl without
                // another client call; the result is false whatever earlier steps returned.
                if (ticketProcess.Ticket.Status == TicketStatus.ERROR)
                    return (data,false);
                var instruction = data.BuildTaskPrompt(true);
                var taskid = string.Format(StringTable.CrawlTaskIdFormat(), crawlNumber, data.CrawlIndex);
                Logger.LogError(string.Format(StringTable.CrawlStepLogFormat(),crawlNumber, data.CrawlIndex, data.CrawlTaskDescription)+instruction, 1);
                var intentTask = llmTaskAgent.CrawlPages(ticketProcess.Ticket, instruction, taskid, data.CrawlIndex, data.ToCrawlerMessages());

                var intent = await intentTask;
                
                // A failed check lowers the final flag but does not stop the remaining steps.
                hasLoopedToConclusion &= UnityThreadContinuation.CheckTaskOutcome(intentTask, ticketProcess.Ticket);
                
                // The client call or the outcome check may have put the ticket into error, so this
                // re-check comes before any shared state is touched.
                if (ticketProcess.Ticket.Status == TicketStatus.ERROR)
                    return (data,false);
                
                // Splits the response into a print query and a discard query; the returned bool
                // later decides whether the crawl stops early.
                var shouldParseIntent = QueryParser.Parse(intent, out var printDto, out var discardDto);

                ScriptIndexer.LoadTicketNodes(ticketProcess, printDto, out var systemMap,
                    out var printSliceSets);

                // The lock covers every merge and is released in finally even if a merge throws.
                await ticketProcess.Sync.WaitAsync();
                try
                {
                    data.CumulativeSourceView = ScriptIndexMerger.MergeScriptNodeLists(data.CumulativeSourceView, printSliceSets);
                    // The discard runs after the cumulative view merge but before SystemMap and
                    // SourceView receive this step's nodes.
                    ScriptIndexer.ApplyCrawlDiscardQuery(ref data, discardDto);
                    data.SystemMap = ScriptIndexMerger.MergeScriptNodeLists(data.SystemMap, systemMap);
                    data.SourceView = ScriptIndexMerger.MergeScriptNodeLists(data.SourceView, printSliceSets);
                    
                    var codebaseContextData = ticketProcess.Ticket.ticketContext.codebaseContextData;
                    ScriptIndexer.ApplyDiscardQuery(ref codebaseContextData, discardDto);
                    codebaseContextData.MergeNodesAndViews(systemMap, printSliceSets, null);
                    
                    // The context is edited in a local through ref calls and written back to the
                    // ticket before the lock is released.
                    ticketProcess.Ticket.ticketContext.codebaseContextData = codebaseContextData;
                }
                finally
                {
                    // Release the mutex when done
                    ticketProcess.Sync.Release();
                }

                data.AddMessage(data.CrawlTaskDescription, intent);
                
                // A parseable response ends the crawl only from the second step on; a parseable
                // reply at step 0 still leads to step 1.
                if (shouldParseIntent && data.CrawlIndex != 0)
                    break;

                if (data.CrawlIndex >= minInstructions)
                {
                    Logger.LogDetail(
                        StringTable.CrawlLimitWarningStart() + data.CrawlIndex + StringTable.CrawlLimitWarningEnd());
                    break;
                }

                //garbage
                intentTask = null;
                intent = null;
                discardDto = null;
                systemMap = null;
                printSliceSets = null;
                
                data.CrawlIndex++;
            }
            
            return (data,hasLoopedToConclusion);
        }
    }
}
