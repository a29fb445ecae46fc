/*
 * Assembles Ticket objects for the different ways a request can start: a placeholder, a
 * whole-project ticket, a ticket built from user references, and a follow-up that inherits from an
 * earlier ticket. Each path gathers a chat history and ticket ID from a project session, a
 * NimbleRegistry, and a TicketContext that is either built by CreateTicketContext or derived from
 * another context. Every ticket carries an IndexingProcessTask signal. The placeholder and project
 * paths complete it before returning. The reference and follow-up paths return at once and settle
 * it from a background editor task that indexes project scripts, so callers must wait on it before
 * reading the indexed codebase data.
 */
using System;
using ElvoLia;
using ElvoLia.Indexing;
using System.Threading;
using System.Threading.Tasks;
using ElvoLia.Assets;
using System.Collections.Generic;
using ElvoLia.Database.Data;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using ElvoLia.UI;
using AnimatorExport;

namespace App.Factories
{
    internal static class TicketFactory
    {
        /// <summary>
        /// Process data wrapping a placeholder ticket, with CancellationToken.None and the task
        /// scheduler that is current at the call.
        /// </summary>
        internal static TicketProcessData CreateProcessData()
            => new TicketProcessData(CreateEmptyTicket(), CancellationToken.None, TaskScheduler.Current, null, 1f);

        internal static Ticket CreateEmptyTicket()
        {
            var dummy = new Ticket(Localization.StringTable.o(), Localization.StringTable.o(), new ObjectContextGroup(), new ObjectContextGroup(), new FileContextGroup(), Localization.StringTable.o(), new List<string>(), new ChatHistory(), new NimbleRegistry(), TicketProcessingMode.CREATE);

            // No indexing runs for this ticket, so the signal is completed up front and anything
            // waiting on it does not block.
            dummy.IndexingProcessTask.Complete();

            return dummy;
        }

        /// <summary>
        /// Builds a ticket over the whole project synchronously. Indexing runs on the calling
        /// thread and the signal is completed before return, unlike the reference-based paths.
        /// </summary>
        internal static Ticket CreateProjectTicket(bool useLastRegistry = false)
        {
            NimbleRegistry registry = new NimbleRegistry();

            ChatHistory history =
                TicketProcessing.ChatHistoryBuilder.BuildChatHistory(ProjectDatabase.ClearState());

            string lastTicketID = GetOrCreateTicketId(ProjectDatabase.ClearState());

            string currentUserReference = Localization.StringTable.WC();

            HashSet<string> scriptPathsPoints = new HashSet<string>();

            App.AssetPaths.RegistryReport.TryWriteTreeReport(registry, out var filterScriptPaths);

            CreateEmptyTicket();

            // Populate takes the registry by ref, so it may replace the instance; the ticket below
            // receives whatever registry it leaves.
            App.AssetPaths.RegistryPopulator.Populate(ref registry);

            // The context is built from fresh settings rather than a session's, with a sprite
            // perspective of 0.
            TicketContext ticketContext = CreateTicketContext(new ElvoLiaSettings()
                                            {
                                                ProjectDescription = Localization.StringTable.Wc(),
                                                SpritePerspective = 0
                                            });

            // The context groups are passed as null here; the ticket's context is assigned
            // separately below.
            Ticket ticket = new Ticket(lastTicketID, Localization.StringTable.o(), null, null, null, currentUserReference, new List<string>(), history, registry, TicketProcessingMode.CREATE);
            var fullIndexedProject = Common.ScriptIndexer.IndexProjectScripts();

            // A new TicketContext is built from the one created above before the codebase data is
            // attached to it.
            ticket.ticketContext = new TicketContext(ticketContext);
            ticket.ticketContext.codebaseContextData = CodebaseContextData.CreateWithProject(fullIndexedProject, scriptPathsPoints);

            ticket.IndexingProcessTask.Complete();

            ticket.placementContext = new PlacementContext();

            return ticket;
        }

        /// <summary>
        /// Builds a ticket from the user's references and a project session, and returns it while
        /// script indexing still runs on a background editor task.
        /// </summary>
        internal static Ticket CreateTicketFromReferences(string cleanedUserReference,
                                 List<TicketReference> brightChatData,
                                 IProjectSession chatVersion,
                                 TicketProcessingMode ticketCreationMode = TicketProcessingMode.CREATE,
                                 TicketMessageSource ticketMessageSource = TicketMessageSource.User)
        {
            NimbleRegistry registry = new NimbleRegistry();

            HashSet<string> scriptPathsPoints = new HashSet<string>();

            var settings = chatVersion.GetSettings();

            // Binding runs first on the new registry; the formatting and context-group steps below
            // receive that same registry along with the references.
            Common.TicketProcessor.BindTicketReferences(brightChatData, registry);

            string ticketId = App.AssetPaths.TicketTextHelpers.FormatReferenceLines(brightChatData, registry);

            var scriptPaths = App.AssetPaths.TicketTextHelpers.CollectScriptNames(brightChatData);

            var (sceneCO, prefabsCO, filesCO) = Common.TicketProcessor.BuildContextGroups(brightChatData, registry);

            // A null or empty query is replaced by a string table value, so the ticket never
            // receives null here.
            if (string.IsNullOrEmpty(cleanedUserReference))
            {
                cleanedUserReference = Localization.StringTable.o();
            }

            var chatHistory = TicketProcessing.ChatHistoryBuilder.BuildChatHistory(chatVersion);

            var lastTicketId = GetOrCreateTicketId(chatVersion);

            // Prefab resolution runs after the context groups are built and before the ticket
            // context and ticket are created with this registry.
            registry.GameObjectRegistry.ResolvePrefabs();

            // No codebase data is supplied, so CreateTicketContext attaches a new
            // CodebaseContextData, which stays in place until the background step replaces it.
            var ticketContext = CreateTicketContext(settings, useCustomReferencedCO: sceneCO, useCustomReferencedPO: prefabsCO, useCustomReferencedFC: filesCO);

            Ticket t = new Ticket(lastTicketId, cleanedUserReference, sceneCO, prefabsCO, filesCO, ticketId, scriptPaths, chatHistory, registry, ticketCreationMode);

            t.ticketSourceData = new TicketMessageSourceData(ticketMessageSource, new List<string>(), null);

            t.ticketContext = ticketContext;

            // Runs on the editor task. It indexes scripts, restores the context if it was cleared
            // in the meantime, then attaches fresh codebase data. Cancellation checks sit between
            // the steps, so a cancelled run never marks the ticket complete.
            void process(System.Threading.CancellationToken token)
            {
                try
                {
                    var fullIndexedProject = Common.ScriptIndexer.IndexProjectScripts();

                    token.ThrowIfCancellationRequested();

                    if (t.ticketContext == null)
                    {
                        t.ticketContext = ticketContext;
                    }

                    t.ticketContext.codebaseContextData =
                        CodebaseContextData.CreateWithProject(fullIndexedProject, scriptPathsPoints);

                    token.ThrowIfCancellationRequested();

                    t.IndexingProcessTask.Complete();
                }
                catch (OperationCanceledException)
                {
                    t.IndexingProcessTask.Cancel();
                    throw;
                }
                catch (Exception e)
                {
                    t.IndexingProcessTask.Fail(e);
                    throw;
                }
            }

            // The task starts only after the ticket is fully assembled, so the background step
            // sees the final context object.
            t.IndexingProcessTask.Completion = TicketProcessing.EditorTaskRunner.RunAsync(Localization.StringTable.ft(), process, default(CancellationToken));

            return t;
        }

        /// <summary>
        /// Builds a ticket that continues from referenceTicket. Without one, it falls back to
        /// CreateTicketFromReferences with no references and an Assistant source. With one, it
        /// inherits the earlier ticket's registry contents, context groups, script paths and user
        /// references.
        /// </summary>
        internal static Ticket CreateFollowUpTicket(string cleanedUserQuery, IProjectSession version, TicketProcessingMode ticketCreationMode = TicketProcessingMode.CREATE, Ticket referenceTicket = null)
        {
            if (referenceTicket == null)
            {
                return CreateTicketFromReferences(cleanedUserQuery, new List<TicketReference>(), version, ticketCreationMode, TicketMessageSource.Assistant);
            }

            cleanedUserQuery = cleanedUserQuery ?? string.Empty;

            var newChat = TicketProcessing.ChatHistoryBuilder.BuildChatHistory(version);

            var currentTicketID = GetOrCreateTicketId(version);

            // The registry is built from the earlier ticket's, so the new ticket holds its own
            // NimbleRegistry instance rather than the earlier one.
            NimbleRegistry newRegistry = new NimbleRegistry(referenceTicket.registry);

            // The three context groups are read from the earlier ticket's context and passed to
            // the new ticket as they are.
            var prefabContext = referenceTicket.ticketContext.prefabsContext.userReferencePrefabContextGroup;
            var sceneContext = referenceTicket.ticketContext.sceneContext.userReferenceSceneContextGroup;
            var fileContext = referenceTicket.ticketContext.filesContext.userReferenceFileContextGroup;

            var scriptPaths = new List<string>(referenceTicket.referencedScriptPaths);

            var t = new Ticket(currentTicketID, cleanedUserQuery, sceneContext, prefabContext, fileContext, referenceTicket.userReferences ?? string.Empty, scriptPaths, newChat, newRegistry, ticketCreationMode);

            // Extends the chain of earlier ticket IDs with the reference ticket's own ID; for
            // example, if it recorded [A] and its ID is B, the new ticket records [A, B].
            var pastMessages = new List<string>(referenceTicket.ticketSourceData.previousSameMessageTicketIDs)
                               {
                                   referenceTicket.ID
                               };

            t.ticketSourceData = new TicketMessageSourceData(TicketMessageSource.Assistant, pastMessages, null);

            t.ticketContext = new TicketContext(referenceTicket.ticketContext);

            // This snapshot is taken before the background task starts. It is used to rebuild the
            // context or codebase data if either is null when the task runs.
            var itemContext = new TicketContext(t.ticketContext);
            void process(System.Threading.CancellationToken token)
            {
                try
                {
                    var fullIndexedProject = Common.ScriptIndexer.IndexProjectScripts();

                    token.ThrowIfCancellationRequested();

                    if (t.ticketContext == null)
                    {
                        t.ticketContext = new TicketContext(itemContext);
                    }

                    if (t.ticketContext.codebaseContextData == null)
                    {
                        t.ticketContext.codebaseContextData = new CodebaseContextData(itemContext.codebaseContextData);
                    }

                    // Only the indexed project is refreshed; the rest of the inherited codebase
                    // data is kept.
                    t.ticketContext.codebaseContextData.FullIndexedProject = fullIndexedProject;

                    token.ThrowIfCancellationRequested();

                    t.IndexingProcessTask.Complete();
                }
                catch (OperationCanceledException)
                {
                    t.IndexingProcessTask.Cancel();
                    throw;
                }
                catch (Exception e)
                {
                    t.IndexingProcessTask.Fail(e);
                    throw;
                }
            }

            t.IndexingProcessTask.Completion = TicketProcessing.EditorTaskRunner.RunAsync(Localization.StringTable.ft(), process, default(CancellationToken));

            return t;
        }

        /// <summary>
        /// Returns the session's current ticket ID. When the session has no tickets, or its stored
        /// value is null or empty, it creates a new GUID, passes it to GetTicketLabel and returns
        /// it. A null session yields an empty string.
        /// </summary>
        private static string GetOrCreateTicketId(IProjectSession session)
        {
            if (session == null) { return string.Empty; }

            string lastTicketID;

            if (session.CountTickets() == 0)
            {
                string newID = System.Guid.NewGuid().ToString();
                session.GetTicketLabel(newID);
                return newID;
            }
            else
            {
                lastTicketID = session.GetVersion();

                if (string.IsNullOrEmpty(lastTicketID))
                {
                    string newID = System.Guid.NewGuid().ToString();
                    session.GetTicketLabel(newID);
                    return newID;
                }
                else
                {
                    return lastTicketID;
                }
            }
        }

        /// <summary>
        /// Builds a TicketContext from settings plus optional codebase data and context groups.
        /// Project meta comes from the render pipeline detector and the environment info. Each
        /// context group is a new instance built from the supplied group, which is null when none
        /// is given.
        /// </summary>
        private static TicketContext CreateTicketContext(ElvoLiaSettings settings, CodebaseContextData customReferencedCCD = null, ObjectContextGroup useCustomReferencedCO = null, ObjectContextGroup useCustomReferencedPO = null, FileContextGroup useCustomReferencedFC = null)
        {
            var dimension = RenderPipelineDetector.GetDefaultModeLabel();

            ProjectMetaContext meta = new ProjectMetaContext
            {
                projectDescription = settings.ProjectDescription ?? string.Empty,
                projectSetup = Common.IndexUtils.BuildEnvironmentInfo(),
                projectDimension = dimension,
                spritePerspective = settings.SpritePerspective,
                projectDimensionTechnical = dimension ?? string.Empty,
                projectDimensionUI = RenderPipelineDetector.GetModeDisplayName(),
                renderPipelineInfo = RenderPipelineDetector.DetectActiveRenderPipeline()
            };

            // Missing codebase data becomes a new object, so the returned context always carries
            // one.
            customReferencedCCD = customReferencedCCD ?? new CodebaseContextData();

            SceneContext scene = new SceneContext
            {
                userReferenceSceneContextGroup = new ObjectContextGroup(useCustomReferencedCO)
            };

            PrefabsContext prefabs = new PrefabsContext
            {
                userReferencePrefabContextGroup = new ObjectContextGroup(useCustomReferencedPO)
            };

            FilesContext filesContext = new FilesContext
            {
                userReferenceFileContextGroup = new FileContextGroup(useCustomReferencedFC)
            };

            return new TicketContext(meta, customReferencedCCD, scene, prefabs, filesContext);
        }
    }
}
