/*
 * Runs the stages of ticket processing. Each stage is an async method that takes the shared
 * TicketProcessData, sends one request through the processing client, checks the cancellation
 * token after the await, and writes its results back into the data or the ticket. Every stage
 * returns the same data object paired with true, so a stage can only report failure by throwing,
 * for example the OperationCanceledException from ThrowIfCancellationRequested. Results reach the
 * ticket through AddResponse, and the project session is handed the ticket again when its visible
 * state changes. A private helper runs up to three custom texture requests, starting them at
 * staggered times and giving each a timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.AssetPaths;
using Common;
using App.Factories;
using AnimatorExport;
using Localization;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using Newtonsoft.Json;
using UnityEngine;

namespace TicketProcessing {
    /// <summary>
    /// Holds no state of its own beyond the two collaborators, so one instance can serve many
    /// tickets; all per-ticket state lives in the TicketProcessData passed to each stage.
    /// </summary>
    internal class TicketPipelineStages {
        readonly IProcessingClient processingClient;
        readonly IProjectSession projectSession;

        internal TicketPipelineStages( IProcessingClient processingClient, IProjectSession projectSession ) {
            this.processingClient = processingClient;
            this.projectSession = projectSession;
        }

        /// <summary>
        /// Returns at once, still reporting success, while the ticket has pending user input
        /// requests, so no download or plan summary happens until they are resolved.
        /// </summary>
        internal async Task<(TicketProcessData data, bool success)> ProcessUnifiedPlanAsync( TicketProcessData data ) {
            if ( data.Ticket.UserInputRequests.Count > 0 ) {
                return (data, true);
            }

            Logger.LogInfo( StringTable.zt(), 1 );
            var payload = await processingClient.DownloadUnifiedPayload( data.Ticket, StringTable.zU() );
            data.CancellationToken.ThrowIfCancellationRequested();
            // Planning covers meshes, audio clips and materials from the one downloaded payload
            // before anything is registered, so both registration calls below see the complete
            // plans.
            data.PlannedMeshes = DownloadPlanner.PlanMeshes( payload );
            data.PlannedAudioClips = DownloadPlanner.PlanAudioClips( payload );
            data.MaterialDataHolders = DownloadPlanner.PlanMaterials( payload );
            TicketAssetLoader.AddAssetEntries( data, data.MaterialDataHolders );
            AssetFileImporter.AddPlannedAssets( data.Ticket.AssetBasket, data.PlannedMeshes, data.PlannedAudioClips );
            Logger.LogVerbose( StringTable.zu(), 1 );
            Logger.LogInfo( StringTable.zV(), 1 );
            var summary = await processingClient.GetPlanSummary( data.Ticket, StringTable.zv() );
            Logger.LogVerbose( StringTable.zW(), 1 );
            data.CancellationToken.ThrowIfCancellationRequested();
            // A missing summary or missing summary text becomes an empty string, which makes
            // SendPreliminaryResponse skip posting.
            data.UnifiedPlanSummaryResponse = summary?.PlanSummaryResponse?.Trim() ?? string.Empty;
            SendPreliminaryResponse( data );
            return (data, true);
        }

        /// <summary>
        /// Posts the stored plan summary as a preliminary response, then clears it so a second call
        /// posts nothing. The ticket is passed to the session again only when AddResponse returns
        /// true.
        /// </summary>
        internal void SendPreliminaryResponse( TicketProcessData data ) {
            if ( string.IsNullOrWhiteSpace( data.UnifiedPlanSummaryResponse ) )
                return;
            if ( data.Ticket.AddResponse( data.UnifiedPlanSummaryResponse, TextResponseType.PRELIMINARY, StringTable.CT() ) )
                projectSession.AddTicket( data.Ticket );
            data.UnifiedPlanSummaryResponse = string.Empty;
        }

        internal async Task<(TicketProcessData data, bool success)> LoadProjectContextAsync( TicketProcessData data ) {
            Logger.LogInfo( StringTable.zJ(), 1 );
            var history = data.Ticket.ChatHistory;
            // The response is only logged; this stage's lasting effect is the registry pruning and
            // the animator name collection that follow.
            var response = await processingClient.ExecuteTicketStep( data, StringTable.zj(), history );
            data.CancellationToken.ThrowIfCancellationRequested();
            Logger.LogVerbose( StringTable.zK() + response + StringTable.bZ(), 1 );
            // data.Sync is held only around the pruning and is released in finally, so an
            // exception from RemoveUnreferencedRegistryEntries cannot leave it taken.
            await data.Sync.WaitAsync();

            try {
                IndexUtils.RemoveUnreferencedRegistryEntries( data.Ticket.ticketContext, data.Ticket.registry );
            }
            finally {
                data.Sync.Release();
            }

            // Runs after pruning, so the collected animator controller names come from the
            // registry without the removed entries.
            data.ProjectAnimatorControllerPairs = AnimatorConversions.CollectAnimatorControllerNames( data.Ticket.registry );
            return (data, true);
        }

        internal async Task<(TicketProcessData data, bool success)> EvaluatePromptAsync( TicketProcessData data ) {
            Logger.LogInfo( StringTable.zk(), 1 );
            var history = data.Ticket.ChatHistory;
            var evaluationTask = processingClient.EvaluatePrompt( data, StringTable.zL(), history );
            var evaluation = await evaluationTask;
            data.CancellationToken.ThrowIfCancellationRequested();
            data.PromptEvaluation = evaluation;

            // The null-conditional also covers a null evaluation; a non-blank override replaces
            // the user's prompt in trimmed form.
            if ( !string.IsNullOrWhiteSpace( data.PromptEvaluation?.PromptOverride ) )
                data.Ticket.userPrompt = data.PromptEvaluation.PromptOverride.Trim();

            if ( data.PromptEvaluation == null )
                Logger.LogDetail( StringTable.zl() );
            data.Ticket.TicketDisplayData.PromptEvaluationComplete = true;
            // With no evaluation the ticket is marked as not chit-chat, but it is still marked as
            // evaluated.
            data.Ticket.TicketDisplayData.PromptEvaluationIsChitChat = data.PromptEvaluation?.IsChitChat ?? false;
            // The evaluation task has already completed at this point; the callback hands the
            // ticket to the session again and raises the display update so the new flags are
            // shown.
            await UnityThreadContinuation.ProcessAsync( evaluationTask, data, _ => {
                projectSession.AddTicket( data.Ticket );
                TicketEvents.RaiseTicketDisplayStatusUpdate( data.Ticket );
            } );
            // evaluation may be null here, as in the lines above.
            Logger.LogVerbose( StringTable.zM() + evaluation?.GetPrintString(), 1 );
            return (data, true);
        }

        internal async Task<(TicketProcessData data, bool success)> CategorizePromptAsync( TicketProcessData data ) {
            Logger.LogInfo( StringTable.zG(), 1 );
            var history = data.Ticket.ChatHistory;
            var response = await processingClient.SummarizeTicket( data, StringTable.zg(), history );
            data.CancellationToken.ThrowIfCancellationRequested();

            // Stays null when the response is blank or fails to deserialize; the parse error is
            // only logged, and FromCategorizer is then given null.
            PromptCategorizer categorizer = null;
            if ( !string.IsNullOrWhiteSpace( response ) ) {
                try {
                    categorizer = JsonConvert.DeserializeObject<PromptCategorizer>( response );
                }
                catch ( Exception e ) {
                    Logger.LogNote( string.Format( StringTable.zH(), e ) );
                }
            }

            data.PromptCategorizer = PromptCategorizationData.FromCategorizer( categorizer );
            var previousMode = data.Ticket.processingMode;
            var mode = ResponseTextExtractor.ResolveProcessingMode( data.PromptCategorizer, previousMode );

            // Only an actual change of processing mode is logged as a transition, stored on the
            // ticket and pushed to the session and display.
            if ( mode != previousMode ) {
                Logger.LogFlagged( string.Format( StringTable.zh(), previousMode, mode,
                    ResponseTextExtractor.BuildModeMessage( data.PromptCategorizer, previousMode ) ), false );
                data.Ticket.processingMode = mode;
                await UnityThreadContinuation.ProcessAsync( Task.CompletedTask, data, _ => {
                    projectSession.AddTicket( data.Ticket );
                    TicketEvents.RaiseTicketDisplayStatusUpdate( data.Ticket );
                } );
            }

            // Logged in every case and built against the previous mode, even when the mode was
            // just changed above.
            Logger.LogFlagged( StringTable.zI() + ResponseTextExtractor.BuildModeMessage( data.PromptCategorizer, previousMode ), false );
            Logger.LogVerbose( StringTable.zi() + data.PromptCategorizer.ToPromptText(), 1 );
            return (data, true);
        }

        internal async Task<(TicketProcessData data, bool success)> GeneratePreliminaryResponseAsync( TicketProcessData data ) {
            Logger.LogInfo( StringTable.zm(), 1 );
            var history = data.Ticket.ChatHistory;
            var response = await processingClient.ValidateTicket( data, StringTable.zN(), history );
            data.CancellationToken.ThrowIfCancellationRequested();
            // Unlike SendPreliminaryResponse, the AddResponse result is ignored here and the
            // ticket is not handed to the session again.
            data.Ticket.AddResponse( response, TextResponseType.PRELIMINARY, StringTable.zN() );
            Logger.LogVerbose( StringTable.zn() + response, 1 );
            return (data, true);
        }

        internal async Task<(TicketProcessData data, bool success)> GenerateChatResponseAsync( TicketProcessData data ) {
            // Checked before the request as well, so a cancelled ticket does not start the final
            // chat call.
            data.CancellationToken.ThrowIfCancellationRequested();
            var history = data.Ticket.ChatHistory;
            Logger.LogInfo( StringTable.zO(), 1 );
            var response = await processingClient.FinalizeTicket( data, StringTable.zo(), history );
            data.CancellationToken.ThrowIfCancellationRequested();
            data.Ticket.AddResponse( response, TextResponseType.CHAT, StringTable.zo() );
            Logger.LogVerbose( StringTable.zP() + response, 1 );
            return (data, true);
        }

        internal async Task<(TicketProcessData data, bool success)> GenerateFinalResponseAsync( TicketProcessData data ) {
            Logger.LogInfo( StringTable.zp(), 1 );
            var history = data.Ticket.ChatHistory;
            var response = await processingClient.ApplyTicketChanges( data, StringTable.zQ(), history );
            data.CancellationToken.ThrowIfCancellationRequested();
            Logger.LogVerbose( StringTable.zq() + response + StringTable.bZ(), 1 );
            // The text is transformed first and then split into two parts; the first part is only
            // logged, and the second, with marker tokens removed, becomes the ticket's FINAL
            // response.
            response = TicketTextHelpers.ReplaceSegment( response );
            TicketTextHelpers.ReadDefaultedPair( response, out var first, out var second );
            Logger.LogFlagged( StringTable.zR() + first, false );
            Logger.LogFlagged( StringTable.zr() + second, false );
            data.Ticket.AddResponse( TicketTextHelpers.RemoveMarkerTokens( second ), TextResponseType.FINAL, StringTable.zQ() );
            return (data, true);
        }

        /// <summary>
        /// Returns one ImageData for each texture request that finished within its one-minute
        /// timeout; timed-out requests yield null and are dropped at the end.
        /// </summary>
        private async Task<List<ImageData>> LoadCustomTexturesAsync( TicketProcessData data ) {
            var textureTasks = new List<Task<ImageData>>();

            List<CustomTextureTask> customTasks;
            if ( !data.CancellationToken.IsCancellationRequested ) {
                // Copies the task list only when not yet cancelled; after cancellation the empty
                // list leads to an empty result through WhenAll on no tasks.
                customTasks = data.CustomTextureTasks.ToList();
            }
            else {
                customTasks = new List<CustomTextureTask>();
            }

            var started = 0;
            var timeout = TimeSpan.FromMinutes( 1 );

            foreach ( var customTask in customTasks ) {
                // Excluded names are skipped without counting toward the limit of three.
                if ( GlobalState.IsExcludedName( customTask.Name ) )
                    continue;

                // With five eligible tasks, three start, each two seconds after the previous one;
                // the fourth reaches this check, logs the limit and stops the loop.
                if ( started >= 3 ) {
                    Logger.LogUnityInfo( string.Format( StringTable.zS(), 3 ) );
                    break;
                }

                Logger.LogUnityInfo( StringTable.zs() + customTask.Name + StringTable.zT() + customTask.Appearance );
                // A per-iteration local, so each lambda captures its own 1-based number for the
                // request label instead of the shared counter.
                var index = ++started;

                textureTasks.Add( Task.Run( async () => {
                    var request = processingClient.QueryTicketResult( data.Ticket, customTask.Appearance,
                        TicketTextHelpers.GetModeSymbol( data.Ticket.ticketContext.projectMetaContext.spritePerspective ),
                        string.Format( StringTable.acv(), index ) );

                    // Races the request against a one-minute delay; if the delay wins, the request
                    // is not awaited here.
                    var finished = await Task.WhenAny( request, Task.Delay( timeout ) );
                    // Throwing inside Task.Run faults that task, and the await on WhenAll below
                    // rethrows the cancellation.
                    data.CancellationToken.ThrowIfCancellationRequested();

                    if ( finished == request ) {
                        var name = customTask.Name;
                        var texture = await request;
                        return new ImageData( name, texture );
                    }

                    data.CancellationToken.ThrowIfCancellationRequested();
                    Logger.LogUnityWarning( StringTable.acW() + customTask.Name );
                    return null;
                } ) );

                // Once every entry in the list has been started, the loop exits without the
                // trailing pause; if any names were skipped, the count is not reached and the
                // pause still runs after the last start.
                if ( started >= customTasks.Count )
                    break;

                await Task.Delay( TimeSpan.FromSeconds( 2 ) );
            }

            var images = await Task.WhenAll( textureTasks );
            // Removes the null results left by timed-out requests.
            return images.Where( image => image != null ).ToList();
        }
    }
}
