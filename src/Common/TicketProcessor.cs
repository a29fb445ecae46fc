/*
 * Moves a session's tickets toward background indexing and turns ticket references into context
 * groups. ProcessTickets notifies the listener for tickets in evaluation. For tickets in progress,
 * it skips cancelled or context-less ones and otherwise makes sure a CompletionSignal exists. It
 * then either completes that signal at once, when indexed data is already present, or starts an
 * editor task that indexes, parses and completes it. The listener is told right away, without
 * waiting for that task. BindTicketReferences and BuildContextGroups both route each reference by
 * whether it carries a GameObject or only a script path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AnimatorExport;
using App.Factories;
using ElvoLia.Indexing;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using ElvoLia.UI;
using Newtonsoft.Json;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;
using Object = System.Object;

namespace Common
{
    internal static class TicketProcessor
    {
        internal static void ProcessTicketSource(IProjectSession session, ITicketListener listener)
        {
            if (session == null)
            {
                return;
            }

            // A null ticket list from the session is handled by ProcessTickets' own guard.
            ProcessTickets(session.GetTickets(), listener);
        }

        internal static void ProcessTickets(IReadOnlyList<Ticket> tickets, ITicketListener listener)
        {
            if (tickets == null || listener == null)
            {
                return;
            }

            // Tickets with any status other than these two are left alone.
            foreach (var ticket in tickets)
            {
                if (ticket.Status == TicketStatus.IN_EVALUATION)
                {
                    Logger.LogFlagged($"{NimbleConstants.TICKET_ALREADY_IN_EVALUATION}{ticket.ID}", false);
                    listener.OnTicketUpdated(ticket);
                }
                else if (ticket.Status == TicketStatus.IN_PROGRESS)
                {
                    if (ticket.TicketDisplayData.WasCanceled)
                    {
                        Logger.LogDetail($"{NimbleConstants.SKIP_CANCELED_TICKET}{ticket.ID}");
                        continue;
                    }
                    
                    if (ticket.ticketContext == null)
                    {
                        Logger.LogNote($"{NimbleConstants.TICKET_CONTEXT_NULL}{ticket.ID}{NimbleConstants.SKIP_PROCESSING_SUFFIX}");
                        continue;
                    }
                    
                    // Only a non-empty FullIndexedProject counts as already indexed. A context
                    // object without it is reindexed.
                    bool hasExistingIndexedProject = ticket.ticketContext.codebaseContextData != null &&
                                                      !string.IsNullOrEmpty(ticket.ticketContext.codebaseContextData.FullIndexedProject);
                    
                    // An existing signal is reused, so earlier waiters still observe this run.
                    if (ticket.IndexingProcessTask == null)
                    {
                        ticket.IndexingProcessTask = new CompletionSignal();
                    }
                    
                    if (hasExistingIndexedProject)
                    {
                        ticket.IndexingProcessTask.Complete();
                    }
                    else
                    {
                        // Parsing uses the index just built, so the order matters. Cancellation is
                        // checked after each step. If the ticket already had a context object, it
                        // is filled in place. A cancel after indexing therefore leaves
                        // FullIndexedProject set on it, and it is reassigned to the ticket only
                        // after both steps finish.
                        ticket.IndexingProcessTask.Completion = EditorTaskRunner.RunAsync(NimbleConstants.TICKET_INDEXING_TASK_NAME, cancellationToken =>
                        {
                            try
                            {
                                var codebaseContext = ticket.ticketContext.codebaseContextData ?? new CodebaseContextData();
                                
                                codebaseContext.FullIndexedProject = ScriptIndexer.IndexProjectScripts();
                                cancellationToken.ThrowIfCancellationRequested();
                                
                                codebaseContext.SystemMap = ScriptIndexer.ParseScriptNodes(codebaseContext.FullIndexedProject);
                                cancellationToken.ThrowIfCancellationRequested();
                                
                                ticket.ticketContext.codebaseContextData = codebaseContext;
                                ticket.IndexingProcessTask.Complete();
                            }
                            catch (OperationCanceledException)
                            {
                                // The signal is marked cancelled or failed before rethrowing, so
                                // both the signal and the task report the outcome.
                                ticket.IndexingProcessTask.Cancel();
                                throw;
                            }
                            catch (Exception ex)
                            {
                                ticket.IndexingProcessTask.Fail(ex);
                                throw;
                            }
                        }, default(CancellationToken));
                        
                    }
                    
                    // Runs for both branches, so the listener may see the ticket while indexing is
                    // still running.
                    Logger.LogFlagged($"{NimbleConstants.CREATING_CONTEXTS_IN_BACKGROUND}{ticket.ID}", false);
                    listener.OnTicketUpdated(ticket);
                }
            }
        }

        internal static void BindTicketReferences(List<TicketReference> references, NimbleRegistry registry)
        {
            if (references == null || registry == null)
            {
                return;
            }
            foreach (var reference in references)
            {
                if (reference == null)
                {
                    continue;
                }
                // Unity's overloaded equality makes a destroyed object compare equal to null, so
                // such a reference is handled by its script path instead.
                GameObject gameObject = reference.gameObject;
                if (gameObject == null)
                {
                    // Both lookups are called only for their effect on the registry; their return
                    // values are not used.
                    KnowledgeFactory.GetFileRegistryId(reference.scriptPath, registry);
                }
                else
                {

                    KnowledgeFactory.GetObjectRegistryId(gameObject, registry);
                }
            }
        }
        
        internal static (ObjectContextGroup objects, ObjectContextGroup objectPrefabs, FileContextGroup files) BuildContextGroups(List<TicketReference> references, NimbleRegistry registry)
        {
            var fileKnowledgeList = new List<FileKnowledge>();
            var sceneObjectKnowledge = new List<ObjectKnowledge>();
            var prefabObjectKnowledge = new List<ObjectKnowledge>();

            // There is no null check on the list or its entries here, so both must be non-null.
            // References with neither an object nor a path are skipped.
            foreach (var reference in references)
            {
                GameObject go = reference.gameObject;
                if (go == null && string.IsNullOrWhiteSpace(reference.scriptPath))
                {
                    continue;
                }

                if (go == null)
                {
                    fileKnowledgeList.Add(KnowledgeFactory.CreateFileKnowledge(reference.scriptPath, registry));
                    continue;
                }

                var knowledge = KnowledgeFactory.CreateObjectKnowledge(go, registry);
                (PrefabUtility.IsPartOfPrefabAsset(go) ? prefabObjectKnowledge : sceneObjectKnowledge).Add(knowledge);
            }

            string objectContextName = NimbleConstants.OBJECT_TICKET_CONTEXT_ID;
            string objectPrefabContextName = NimbleConstants.OBJECT_PREFAB_TICKET_CONTEXT_ID;
            string fileContextGroupName = NimbleConstants.FILE_TICKET_CONTEXT_ID;

            var createContextTicketContext = new TicketContext();
            // Group ids come from a throwaway TicketContext. The prefab group gets the objects id
            // as its second argument, and the files group gets both earlier ids, so ids must be
            // made in this order.
            var objectsGroupName = createContextTicketContext.NewGroupId(objectContextName, Array.Empty<string>());
            var objectPrefabsGroupName = createContextTicketContext.NewGroupId(objectPrefabContextName, new []{objectsGroupName});
            var filesGroupName = createContextTicketContext.NewGroupId(fileContextGroupName, new []{objectsGroupName, objectPrefabsGroupName});
            createContextTicketContext = null;

            var objectsGroup = new ObjectContextGroup(objectsGroupName, new ContextGroupRenderingSettings(), objectContextName, sceneObjectKnowledge, true);
            var objectPrefabsGroup = new ObjectContextGroup(objectPrefabsGroupName, new ContextGroupRenderingSettings(), objectPrefabContextName, prefabObjectKnowledge, true);
            var filesGroup = new FileContextGroup(filesGroupName, new ContextGroupRenderingSettings(), fileContextGroupName, fileKnowledgeList);
            
            // Without a registry or its GameObjectRegistry, the groups are returned unbound.
            // Otherwise scene and prefab groups are bound first, then their scripts.
            if (registry != null && registry.GameObjectRegistry != null)
            {
                global::Execution.GameObjectBinder.BindSceneGroup(objectsGroup, registry.GameObjectRegistry);
                global::Execution.GameObjectBinder.BindPrefabGroup(objectPrefabsGroup, registry.GameObjectRegistry);
                
                global::Execution.ScriptBinder.BindScripts(objectsGroup, registry.GameObjectRegistry);
                global::Execution.ScriptBinder.BindScripts(objectPrefabsGroup, registry.GameObjectRegistry);
            }
            
            return (objectsGroup, objectPrefabsGroup, filesGroup);
        }
    }
}
