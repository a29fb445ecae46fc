/*
 * Runs a code-finding crawl for a FindCodeCommand. It first waits for any pending indexing work,
 * then turns the command's script-name patterns into a set of matching file paths, narrows the
 * indexed project to those scripts and runs a crawl with the command's task description. Both
 * waits go through WithCancellation. A cancellation or any other exception during either wait is
 * reported on the command as an error message, the result gets an empty Context, and the method
 * returns false. Otherwise the returned bool is the crawl's own success flag.
 */
using ElvoLia;
using ElvoLia.Indexing;
using ElvoLia.Interactors.Commands;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Localization;
using TicketProcessing;

namespace App.Factories
{
   internal class CodeFinder
     {
        internal static async Task<bool> FindCodeAsync(
          FindCodeCommand command,
          TicketProcessData processData,
          CancellationToken cancellationToken)
        {
          // Null-conditional access means a missing Ticket or indexing process skips the wait and
          // goes straight to the crawl.
          Task indexingTask = processData.Ticket?.IndexingProcessTask?.GetTask();
          if (indexingTask != null)
          {
            try
            {
              await TaskCancellationExtensions.WithCancellation(indexingTask, cancellationToken);
            }
            catch (OperationCanceledException)
            {
              command.ErrorMessage = StringTable.Cancelled();
              command.Result = new FindCodeCommandResult()
              {
                Context = string.Empty
              };
              return false;
            }
            catch (Exception ex)
            {
              command.ErrorMessage = StringTable.IndexingErrorOccured();
              command.Result = new FindCodeCommandResult()
              {
                Context = string.Empty
              };
              // The error message and the exception are passed as the two format arguments, so the
              // log note carries both.
              Logger.LogNote(string.Format(StringTable.FindCodeCommandError(), command.ErrorMessage, ex));
              return false;
            }
          }
          CodebaseContextData codebaseContextData = processData.Ticket.ticketContext.codebaseContextData;
          List<string> stringList = new List<string>();
          foreach (string parameterScriptName in command.Arguments.ParameterScriptNames)
            stringList.AddRange(processData.fileUtils.FindMatchingFiles(parameterScriptName));
          // Several patterns can match the same file, so the HashSet drops duplicate paths before
          // the script nodes are filtered.
          HashSet<string> paths = new HashSet<string>(stringList);
          List<ScriptNode> scripts = ScriptIndexer.FilterScriptNodes(codebaseContextData.FullIndexedProject, paths, processData.Ticket.referencedScriptPaths);
          string taskDescription = command.Arguments.TaskDescription;
          CrawlTaskData crawlTaskData = new CrawlTaskData(true, taskDescription, scripts);
          // Each crawl draws its own index from the shared codebase context data.
          int crawlerIndex = codebaseContextData.TakeNextCrawlerIndex();
          Task<(CrawlTaskData, bool)> crawlTask = CrawlTasks.RunCrawl(crawlTaskData, processData.GenerativeService, processData, crawlerIndex);
          try
          {
            return (await TaskCancellationExtensions.WithCancellation(crawlTask, cancellationToken)).Item2;
          }
          catch (OperationCanceledException)
          {
            command.ErrorMessage = StringTable.Cancelled();
            command.Result = new FindCodeCommandResult()
            {
              Context = string.Empty
            };
            return false;
          }
          catch (Exception ex)
          {
            command.ErrorMessage = StringTable.FindCodeCommandErrorOccured();
            command.Result = new FindCodeCommandResult()
            {
              Context = string.Empty
            };
            Logger.LogNote(string.Format(StringTable.FindCodeCommandError(), command.ErrorMessage, ex));
            return false;
          }
        }
     }
}
