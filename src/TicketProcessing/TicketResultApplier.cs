/*
 * Applies a ticket's processed server response. ProcessTicketAsync first checks for an earlier
 * error or a cancellation. Otherwise it merges planned assets, loads the asset basket and forces a
 * synchronous asset refresh, after which BuildActionsAsync turns script, project-settings, scene,
 * terrain, particle and animator data into the ticket's action list. Whichever branch runs, the
 * method then goes on to the subscription step, which stores the subscription, saves the ticket,
 * resets stale tickets and may schedule an automatic run. Status changes and editor-side work are
 * passed as callbacks to UnityThreadContinuation.ProcessAsync together with an already completed
 * task.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvoLia;
using ElvoLia.Database.Data;
using UnityEditor;
using UnityEngine;

namespace TicketProcessing
{
    /// <summary>
    /// Turns the server response of a ticket into actions and updates the ticket state.
    /// </summary>
    internal class TicketResultApplier
    {
        #region fields
        /// <summary>
        /// Receives the subscription and the saved ticket, and is also passed to the stale-ticket
        /// reset and to the automatic action run.
        /// </summary>
        private readonly AnimatorExport.IProjectSession session;
        /// <summary>
        /// May be null, so FinishTicket signals it only through a null-conditional call.
        /// </summary>
        private readonly ElvoLia.UI.ElvoLiaEditor editor;
        /// <summary>
        /// Limit handed to TicketOperations.ResetStaleTickets each time ProcessTicketAsync saves a
        /// ticket.
        /// </summary>
        private const int TicketResetLimit = 3;
        #endregion
        #region constructors
        
        /// <summary>
        /// Creates a new ticket processor.
        /// </summary>
        /// <param name="projectSession">The project session.</param>
        /// <param name="editor">The editor window.</param>
        internal TicketResultApplier(
            AnimatorExport.IProjectSession projectSession,
            ElvoLia.UI.ElvoLiaEditor editor)
        {
            session = projectSession;
            this.editor = editor;
        }

        #endregion
        #region methods
        
        /// <summary>
        /// Short completion path: saves the ticket into the session, tells the editor (when one was
        /// given) that the response is complete, and raises the actions-generated event for the
        /// ticket.
        /// </summary>
        internal void FinishTicket(ElvoLia.TicketProcessData ticketProcessData, TicketPipelineStages ticketProcessor)
        {
            session.AddTicket(ticketProcessData.Ticket);
            editor?.MarkNimbleResponseAsCompleted();
            TicketEvents.RaiseTicketActionsGenerated(ticketProcessData.Ticket);
        }
        
        /// <summary>
        /// Processes the server response of a ticket.
        /// </summary>
        /// <param name="ticketProcessData">The ticket process data.</param>
        /// <param name="client">The processing client.</param>
        internal async Task ProcessTicketAsync(
            ElvoLia.TicketProcessData ticketProcessData, 
            IProcessingClient client
        )
        {
            #region define context

            ElvoLia.Tickets.Ticket ticket = ticketProcessData.Ticket;
            // Stays null until the subscription step fills it, whichever branch ran before.
            ElvoLia.Database.Data.UserSubscriptionData subscription = null;

            // A ticket counts as cancelled when the token was signalled or its display data says
            // it was cancelled; missing display data counts as not cancelled.
            bool IsCancelled()
            {
                if (!ticketProcessData.CancellationToken.IsCancellationRequested)
                {
                    return ticket.TicketDisplayData?.WasCanceled ?? false;
                }

                return true;
            }

            // Logs the message after a fixed prefix, then sets the ticket to DONE. Every
            // cancellation exit uses this helper, so a cancelled ticket ends as DONE rather than
            // ERROR.
            async Task ShowStatusAsync(string message)
            {
                Logger.LogDetail(Localization.StringTable.acy() + message);
                await UnityThreadContinuation.ProcessAsync(
                    Task.CompletedTask,
                    ticketProcessData,
                    (_) =>
                    {
                        ticket.Status = ElvoLia.Tickets.TicketStatus.DONE;
                    });
            }

            #endregion

            // A ticket already in ERROR skips all parsing; its status is written as ERROR again
            // and control falls through to the subscription step.
            if (ticket.Status == ElvoLia.Tickets.TicketStatus.ERROR)
            {
                Logger.LogNote(Localization.StringTable.aAc());
                await UnityThreadContinuation.ProcessAsync(
                    Task.CompletedTask,
                    ticketProcessData,
                    (_) =>
                    {
                        ticket.Status = ElvoLia.Tickets.TicketStatus.ERROR;
                    });
            }
            else if (IsCancelled())
            {
                #region server query

                await ShowStatusAsync(Localization.StringTable.aAD());

                #endregion
            }
            else
            {
                #region parse response

                // Set only by OperationCanceledException, so the cancellation message is shown
                // after the catch blocks rather than inside them.
                bool canceled = false;
                try
                {
                    // Runs first, before the basket loads additional files.
                    MergePlannedAssets(ticketProcessData);

                #region load additional files

                    // Cancellation is checked after each long step (basket load, then refresh), so
                    // a cancel request stops the pipeline at the next checkpoint with a
                    // step-specific message instead of mid-step.
                    await ticket.AssetBasket.ProcessBasketAsync(ticketProcessData);
                    if (IsCancelled())
                    {
                        await ShowStatusAsync(Localization.StringTable.aAd());
                    }
                    else
                    {

                #endregion

                #region script patch

                        await UnityThreadContinuation.ProcessAsync(
                            Task.CompletedTask,
                            ticketProcessData,
                            (_) =>
                            {
                                // ForceSynchronousImport makes Refresh finish importing before it
                                // returns, so the import is complete before the cancellation check
                                // and the action building that follow.
                                AssetDatabase.Refresh(ImportAssetOptions.ForceSynchronousImport | ImportAssetOptions.ForceUpdate);
                            });
                        if (IsCancelled())
                        {
                            await ShowStatusAsync(Localization.StringTable.aAE());
                        }
                        else
                        {

                #endregion

                #region finish parsing

                            // BuildActionsAsync catches and logs errors from its parsing sections,
                            // so a bad section yields fewer actions rather than an ERROR status.
                            await BuildActionsAsync(ticketProcessData);
                            // Only a ticket still IN_PROGRESS is moved on. If it has no actions
                            // it becomes DONE, otherwise UNFINISHED, which marks it as having
                            // actions left to run.
                            if (ticket.Status == ElvoLia.Tickets.TicketStatus.IN_PROGRESS)
                            {
                                await UnityThreadContinuation.ProcessAsync(
                                    Task.CompletedTask,
                                    ticketProcessData,
                                    (_) =>
                                    {
                                        if (!ticket.HasActions())
                                        {
                                            ticket.Status = ElvoLia.Tickets.TicketStatus.DONE;
                                            return;
                                        }
                                        
                                        ticket.Status = ElvoLia.Tickets.TicketStatus.UNFINISHED;
                                    });
                            }

                #endregion
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    canceled = true;
                }
                catch (Exception e)
                {
                    // Any other failure during basket loading, refresh or action building is
                    // logged with the exception text and sets the ticket to ERROR; the
                    // subscription step still runs afterwards.
                    Logger.LogDetail(
                        string.Format(
                        Localization.StringTable.aAe(),
                        e));
                    await UnityThreadContinuation.ProcessAsync(
                        Task.CompletedTask,
                        ticketProcessData,
                        (_) =>
                        {
                            ticket.Status = ElvoLia.Tickets.TicketStatus.ERROR;
                        });
                }

                if (canceled)
                {
                    await ShowStatusAsync(Localization.StringTable.aAF());
                }

                #endregion
            }

            #region premium status

            // Fetched for every ticket after success, error or cancellation; the call is awaited
            // before the callback, so the callback only applies the result.
            subscription = await client.GetUserSubscription(ticket.ID);

            await UnityThreadContinuation.ProcessAsync(
                Task.CompletedTask,
                ticketProcessData,
                (_) =>
                {
                    session.SetSubscription(subscription);

                    // Automatic running needs both the global evaluation-and-autorun switch and
                    // the project's AutomaticRun setting.
                    bool autoRun = GlobalState.Settings.IncludeEvaluationAndAutorun
                                   && session.GetSettings().AutomaticRun;

                    // Without automatic running, an UNFINISHED ticket is marked done here, before
                    // it is saved.
                    if (!autoRun
                        && ticket.Status == ElvoLia.Tickets.TicketStatus.UNFINISHED)
                    {
                        ticket.MarkDone();
                    }

                    #region db update
                    // Saving happens only after the status has settled, and the stale-ticket reset
                    // that follows uses TicketResetLimit (3).
                    session.AddTicket(ticket);
                    TicketOperations.ResetStaleTickets(
                        session,
                        ticket,
                        TicketResetLimit);
                    // A run is scheduled only when autoRun is on, the ticket is still UNFINISHED
                    // and the editor is not in play mode; for example, autoRun on with a DONE
                    // ticket returns here.
                    if (!autoRun
                        || ticket.Status != ElvoLia.Tickets.TicketStatus.UNFINISHED
                        || Application.isPlaying)
                    {
                        return;
                    }

                    // delayCall invokes the handler once after the editor's current update, so the
                    // action run starts outside this callback.
                    EditorApplication.delayCall += async () =>
                    {
                        await global::App.AssetPaths.ActionRunner.RunAsync(
                            session,
                            ticket,
                            ticketProcessData.fileUtils);
                    };

                    #endregion
                });

            #endregion
        }

        /// <summary>
        /// Builds all actions inside one callback. Sections are gathered into one list in a fixed
        /// order: project settings, ordered scene patches, terrain assignment, particle enrichment
        /// and animator actions, then script actions. A failure in the first group is logged, and
        /// the list keeps whatever was added before the failing section. Script actions are
        /// attempted in a separate try, so they are still added after such a failure. Finally the
        /// list is set on the ticket, script setups are linked, scene objects are refreshed and the
        /// ticket is flagged to ping on display.
        /// </summary>
        private async Task BuildActionsAsync(
            ElvoLia.TicketProcessData ticketProcessData)
        {
            await UnityThreadContinuation.ProcessAsync(
                    Task.CompletedTask,
                    ticketProcessData,
                    (_) =>
                    {
                        // Runs outside both try blocks, so an exception here is not caught by this
                        // method's handlers.
                        ApplyMaterialTextures(ticketProcessData);
                        
                        // Parse editor scripts into C# script code changes.
                        List<ElvoLia.Tickets.NimbleAction> list = new();
                        try
                        {
                            if (ticketProcessData.ScriptBuilderResponses != null
                                && ticketProcessData.ScriptBuilderResponses.Count > 0)
                            {
                                // Script responses become ScriptModifications on the ticket, not
                                // entries in the action list; a null or empty response set leaves
                                // the existing value untouched.
                                System.Collections.Generic.List<ElvoLia.ScriptModification> mods =
                                    global::App.AssetPaths.ScriptBuilder
                                        .BuildFromScripts(
                                            ticketProcessData.Ticket.ticketContext.codebaseContextData,
                                            ticketProcessData.ScriptBuilderResponses);
                                ticketProcessData.Ticket.ScriptModifications = mods;
                            }
                            
                            // Parse out project settings modifications.
                            if (!string.IsNullOrEmpty(
                                    ticketProcessData.ProjectBuilderResponse))
                            {
                                list.AddRange(
                                    global::App.AssetPaths.TicketActionBuilder.BuildActions(
                                        ticketProcessData));
                            }
                            
                            // Parse out scene patches.
                            if (ticketProcessData.ScenePatch != null)
                            {
                                System.Collections.Generic.List<ElvoLia.ObjectModificationExe> scenePatches =
                                    ElvoLia.Parsing.ScenePatchParser
                                        .ParseObjectModificationExes(
                                            ticketProcessData.Ticket,
                                            ticketProcessData.ScenePatch);
                                if (scenePatches.Count > 0)
                                {
                                    // Patches pass through OrderModifications before actions are
                                    // created, so the action order follows that ordering rather
                                    // than the parse order.
                                    System.Collections.Generic.List<global::Execution.IObjectLocator> nimbleUpdates =
                                        global::App.AssetPaths.TicketActionBuilder.OrderModifications(
                                            scenePatches.Cast<global::Execution.IObjectLocator>()
                                                .ToList());
                                    list.AddRange(
                                        global::App.AssetPaths.TicketActionBuilder.CreateActions(
                                            nimbleUpdates,
                                            ticketProcessData));
                                }
                            }
                            
                            // Receives the list built so far, after the scene-patch actions have
                            // been added.
                            TicketOperations.ApplyTerrainAssignment(
                                ticketProcessData,
                                list);
                            
                           // Parse out particle system changes
                            if (ticketProcessData.ParticleSystemIDsToModifications != null
                                && ticketProcessData.ParticleSystemIDsToModifications.Count
                                > 0)
                            {
                                // The list is replaced by the enricher's result, so the later
                                // steps and the ticket use the returned list.
                                list = global::App.AssetPaths.ActionEnricher
                                    .AttachParticleSystemModifications(
                                        list,
                                        ticketProcessData.ParticleSystemIDsToModifications);
                            }
                            
                            global::App.AssetPaths.AnimatorActionFactory
                                .AddAnimatorActions(
                                    ticketProcessData,
                                    list);
                        }
                        catch (Exception e2)
                        {
                            Logger.LogUnityError(
                                Localization.StringTable.aAb() + e2.Message
                                + Localization.StringTable.bZ() + e2.StackTrace);
                        }

                        // The ticket holds the gathered list before BuildScriptActions is called
                        // with that ticket.
                        ticketProcessData.Ticket.Actions = list;
                        try
                        {
                            var staticActions = 
                                global::App.AssetPaths.TicketActionBuilder.BuildScriptActions(
                                    ticketProcessData.Ticket,
                                    ticketProcessData.fileUtils);
                            // Script actions are appended last; if building them fails, the list
                            // still reaches SetActions without them.
                            list.AddRange(
                                staticActions);
                        }
                        catch (Exception e)
                        {
                            Logger.LogUnityError(
                                Localization.StringTable.aAC() + e.Message
                                + Localization.StringTable.bZ()+ e.StackTrace);
                        }

                        ticketProcessData.Ticket.SetActions(
                            list);

                        // Runs only after the final list has been set on the ticket.
                        TicketScriptLinker.LinkScriptSetups(
                            ticketProcessData);
                        ticketProcessData.Ticket.registry.RefreshGameObjects();
                        ticketProcessData.Ticket.PingOnDisplay = true;
                    });
        }

        /// <summary>
        /// Delegates to TicketOperations; ProcessTicketAsync calls it before the basket loads.
        /// </summary>
        private void MergePlannedAssets(ElvoLia.TicketProcessData ticketProcessData)
        {
            TicketOperations.MergeAnimatorPlannedAssets(ticketProcessData);
        }

        /// <summary>
        /// Called at the start of BuildActionsAsync, before any action section is built.
        /// </summary>
        private void ApplyMaterialTextures(ElvoLia.TicketProcessData ticketProcessData)
        {
            global::Common.MaterialTextureSync.ApplyMaterialTextures(ticketProcessData);
        }
        #endregion
    }
}
