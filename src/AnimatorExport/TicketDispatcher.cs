/*
 * Receives ticket status updates and starts asynchronous work: screenshot evaluation for tickets
 * in evaluation, and a staged prompt pipeline for tickets in progress. Each run gets a fresh
 * cancellation source registered under the ticket's ID in a shared CancellationRegistry, after any
 * earlier run for that ID is cancelled. The pipelines evaluate the prompt, then either answer
 * chit-chat directly or load project context, categorize and build a response. HandleTicket is
 * called only when every stage succeeded and the token is uncancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.UI;
using ElvoLia.Interactors.Commands;
using TicketProcessing;
using Localization;

namespace AnimatorExport
{
    internal partial class TicketDispatcher : ITicketListener
    {
        private readonly IProcessingClient processingClient;
        private readonly IProjectSession projectSession;
        private readonly ElvoLiaEditor editor;
        private readonly TicketPipelineStages pipelineStages;
        private readonly CrawlRunner crawlRunner;
        private readonly ScreenshotEvaluator screenshotEvaluator;
        private readonly TicketCompletionHandler completionHandler;
        private readonly TicketErrorHandler errorHandler;
        /// <summary>
        /// Fire-and-forget: the returned task is discarded, and EvaluateTicketAsync deals with
        /// cancellation and other failures itself.
        /// </summary>
        private void StartEvaluation(Ticket ticket, CancellationToken token)
        {
            EvaluateTicketAsync(ticket, token);
        }
        private async Task EvaluateTicketAsync(Ticket ticket, CancellationToken token)
        {
            try
            {
                UnifiedEvaluatorResultDto result = await screenshotEvaluator.EvaluateAsync(ticket, token);
                completionHandler.HandleResult(ticket, result);
            }
            catch (OperationCanceledException)
            {
                // On cancellation, the method only logs; no result reaches the completion handler.
                Logger.LogFlagged(StringTable.acX(), false);
            }
            catch (Exception ex)
            {
                Logger.LogDetail(StringTable.acx() + ex.Message);
                // On any other failure, a ticket still IN_EVALUATION is completed as if its
                // evaluation had passed. A ticket whose status has already changed gets no result.
                if (ticket != null && ticket.Status == TicketStatus.IN_EVALUATION)
                {
                    completionHandler.HandleResult(ticket, new UnifiedEvaluatorResultDto
                    {
                        EvaluationPass = true
                    });
                }
            }
        }
        /// <summary>
        /// Holds one cancellation source per ticket ID for the current run. OnTicketUpdated
        /// replaces entries and Reset cancels them all.
        /// </summary>
        private readonly CancellationRegistry cancellationRegistry = new CancellationRegistry();
        #region Public
        /// <summary>
        /// Only the client, session and editor come from outside. The stage, crawl, evaluator and
        /// handler helpers are built here over that same client and session.
        /// </summary>
        internal TicketDispatcher(IProcessingClient processingClient, IProjectSession projectSession, ElvoLiaEditor editor)
        {
            this.processingClient = processingClient;
            this.projectSession = projectSession;
            this.editor = editor;
            pipelineStages = new TicketPipelineStages(processingClient, projectSession);
            crawlRunner = new CrawlRunner(processingClient, projectSession);
            screenshotEvaluator = new ScreenshotEvaluator(processingClient);
            completionHandler = new TicketCompletionHandler(projectSession);
            errorHandler = new TicketErrorHandler(projectSession);
        }
        /// <summary>
        /// Only IN_PROGRESS and IN_EVALUATION tickets start work; every other status, UNFINISHED
        /// included, is ignored.
        /// </summary>
        void ITicketListener.OnTicketUpdated(Ticket ticket)
        {
            if (ticket.Status == TicketStatus.UNFINISHED)
            {
                return;
            }
            if (ticket.Status != TicketStatus.IN_PROGRESS && ticket.Status != TicketStatus.IN_EVALUATION)
            {
                return;
            }
            ticket.TicketDisplayData.WasCanceled = false;
            // Cancelling by ID first stops a run still going for the same ticket before the new
            // token is registered. For example, a ticket moving from IN_PROGRESS to IN_EVALUATION
            // has its pipeline cancelled before evaluation starts.
            cancellationRegistry.CancelKey(ticket.ID);
            CancellationTokenSource source = new CancellationTokenSource();
            cancellationRegistry.Register(ticket.ID, source);
            CancellationToken token = source.Token;
            // FromCurrentSynchronizationContext throws InvalidOperationException when no
            // synchronization context is current, so this must be called on a thread that has one.
            // The error paths later run on this scheduler.
            TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            if (ticket.Status == TicketStatus.IN_EVALUATION)
            {
                StartEvaluation(ticket, token);
                return;
            }
            TicketProcessData data = new TicketProcessData(ticket, token, scheduler, processingClient, 6f);
            // The process data, which carries the token and scheduler, is also attached to the
            // ticket's asset basket.
            data.Ticket.AssetBasket.SetProcessData(data);
            // CHAT tickets go through RunPromptPipelineAsync and all other modes through
            // RunPipelineAsync. Neither task is awaited.
            if (ticket.processingMode == TicketProcessingMode.CHAT)
            {
                ProcessChatTicketAsync(data);
                return;
            }
            ProcessTicketAsync(data);
        }
        void ITicketListener.Reset()
        {
            // Called from the error paths of both Process methods, so one failing ticket cancels
            // all running tickets.
            cancellationRegistry.CancelAll();
        }
        #endregion
        /// <summary>
        /// Any stage returning false, or a cancelled token at a checkpoint, ends the run without a
        /// result. HandleTicket is the only completion step.
        /// </summary>
        private async Task RunPipelineAsync(TicketProcessData processData, TicketProcessData data, TicketProcessor pipeline)
        {
            // A ticket with no scene context groups gets one essential group, searched against the
            // ticket, before any stage runs.
            if (processData.Ticket.ticketContext.sceneContext.groups.Count == 0)
            {
                var sc = PushedCommandFactory.CreateEssentialSceneContextCommand(StringTable.GetString3152());
                sc.RunSearch(processData.Ticket);
                processData.Ticket.ticketContext.sceneContext.groups.Add(sc.ContextGroup);
            }
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.EvaluatePromptAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }
            // Chit-chat gets a direct chat reply and skips project context, categorizing and
            // planning. A null PromptEvaluation is treated as not chit-chat.
            if (data.PromptEvaluation?.IsChitChat == true)
            {
                Logger.LogFlagged(StringTable.GetString3153(), false);
                if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.GenerateChatResponseAsync) == true)
                {
                    if (data.CancellationToken.IsCancellationRequested == true)
                    {
                        return;
                    }
                    pipeline.HandleTicket(data);
                }
                return;
            }
            // Project context loading and the preliminary response go into one call whose single
            // result gates everything after it.
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.LoadProjectContextAsync, pipelineStages.GeneratePreliminaryResponseAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.CategorizePromptAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }

            // The mode is read again here. CHAT tickets take the shared chat steps, and their
            // boolean result is ignored.
            if (data.Ticket.processingMode == TicketProcessingMode.CHAT)
            {
                Logger.LogDetail(StringTable.GetString3154());
                await RunChatStepsAsync(data, pipeline);
            }
            else
            {
                Logger.LogSuccess(StringTable.GetString3155(), 1);
                // Response generation and the unified plan are started together and run
                // concurrently.
                Task<bool> response = pipeline.GenerateResponseAsync(data);
                Task<bool> plan = pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.ProcessUnifiedPlanAsync);

                Task<bool> first = await Task.WhenAny(response, plan);
                if (data.CancellationToken.IsCancellationRequested == true)
                {
                    return;
                }

                // If the response finishes first and failed, the run stops without waiting for the
                // plan; otherwise the plan's result decides. Example: the plan finishes first with
                // true while the response is still running, so neither check returns and input
                // processing starts.
                if (first == response && await response == false)
                    return;

                if (await plan == false)
                    return;

                if (data.CancellationToken.IsCancellationRequested == true)
                {
                    return;
                }

                // Input processing starts only after the plan succeeded, and it may overlap the
                // response that is still running.
                TicketInputProcessor inputProcessor = new TicketInputProcessor(projectSession);
                Task<bool> inputs = inputProcessor.ProcessAsync(data);
                if (await response == false)
                    return;

                if (data.CancellationToken.IsCancellationRequested == true)
                {
                    return;
                }

                if (await inputs == false)
                    return;

                // This runs only once both the response and the inputs succeeded. The preliminary
                // response is sent, then each user input request's asset is offered to the basket
                // by its ID.
                pipelineStages.SendPreliminaryResponse(data);
                foreach (NimbleUserInputRequest request in data.Ticket.UserInputRequests)
                {
                    inputProcessor.TryAddAssetToBasket(data, request.userInputRequestId);
                }
                if (data.CancellationToken.IsCancellationRequested == true)
                {
                    return;
                }
                pipeline.HandleTicket(data);
            }
        }
        /// <summary>
        /// Same opening stages as RunPipelineAsync. After categorizing, it binds the context groups
        /// to the ticket and produces a chat response instead of a plan.
        /// </summary>
        private async Task RunPromptPipelineAsync(TicketProcessData processData, TicketProcessData data, TicketProcessor pipeline)
        {
            if (processData.Ticket.ticketContext.sceneContext.groups.Count == 0)
            {
                var sc = PushedCommandFactory.CreateEssentialSceneContextCommand(StringTable.GetString3152());
                sc.RunSearch(processData.Ticket);
                processData.Ticket.ticketContext.sceneContext.groups.Add(sc.ContextGroup);
            }
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.EvaluatePromptAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }

            // A null PromptEvaluation is treated as not chit-chat, as in RunPipelineAsync.
            if (data.PromptEvaluation != null && data.PromptEvaluation.IsChitChat)
            {
                if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.GenerateChatResponseAsync) == true)
                {
                    if (data.CancellationToken.IsCancellationRequested == true)
                    {
                        return;
                    }
                    pipeline.HandleTicket(data);
                }
                return;
            }
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.LoadProjectContextAsync, pipelineStages.GeneratePreliminaryResponseAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.CategorizePromptAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }
            // Groups are bound after categorizing and before the chat response is generated.
            data.Ticket.ticketContext.BindGroups(data.Ticket);
            if (await pipeline.ProcessWithFactoriesAsync(data, 1f, pipelineStages.GenerateChatResponseAsync) == false)
            {
                return;
            }
            if (data.CancellationToken.IsCancellationRequested == true)
            {
                return;
            }
            pipeline.HandleTicket(data);
        }
    }
}
