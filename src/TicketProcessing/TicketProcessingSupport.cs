/*
 * Runs ticket work in the Unity editor and finishes it up. EditorTaskRunner runs work on the
 * thread pool or sends it to the main thread, and links each call's token to a shared source that
 * is cancelled on assembly reload, on quit and when leaving edit or play mode.
 * TicketCompletionHandler marks a ticket done and can forward a follow-up prompt to the assistant.
 * TicketScriptLinker attaches parsed script member setups to the ticket's modification actions.
 * SpriteLoader, UnityThreadContinuation and CancellationRegistry load sprites with fallbacks, run
 * completion callbacks on the Unity thread, and track cancellation sources per ticket.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using App.Factories;
using Execution;
using Localization;
using ElvoLia;
using ElvoLia.Interactors;
using ElvoLia.Tickets;
using ElvoLia.UI;
using UnityEditor;
using UnityEngine;

namespace TicketProcessing
{
    /// <summary>
    /// InitializeOnLoad runs the static constructor when the editor loads and after every domain
    /// reload, so the static fields are reset and the event hooks are added again each time; the
    /// main thread id and sync context are captured during that run.
    /// </summary>
    [InitializeOnLoad]
    internal static class EditorTaskRunner
    {
        /// <summary>
        /// Guards ActiveTokenSources and the swap of _domainReloadCts, so that CancelAll never sees
        /// a half-updated pair.
        /// </summary>
        private static readonly object Gate = new object();
        /// <summary>
        /// Holds only the sources made by CreateLinkedToken for RunAsync; sources from
        /// RunOnScheduler are never listed and are reached by CancelAll only through the domain
        /// token.
        /// </summary>
        private static readonly List<CancellationTokenSource> ActiveTokenSources = new List<CancellationTokenSource>();
        private static readonly int MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// Can be null if no context was installed when the initializer ran, and RunOnScheduler
        /// then uses EditorApplication.delayCall instead of Post.
        /// </summary>
        private static readonly SynchronizationContext MainSyncContext = SynchronizationContext.Current;
        /// <summary>
        /// Parent of every linked source; CancelAll cancels it and puts a fresh one in its place so
        /// later calls link to a token that is not yet cancelled.
        /// </summary>
        private static CancellationTokenSource _domainReloadCts = new CancellationTokenSource();

        static EditorTaskRunner()
        {
            AssemblyReloadEvents.beforeAssemblyReload += CancelAll;
            EditorApplication.quitting += CancelAll;
            EditorApplication.playModeStateChanged += OnPlayModeStateChanged;
        }

        /// <summary>
        /// Wraps the action as a function that returns null, so the Task&lt;object&gt; from the
        /// generic overload serves as a plain Task.
        /// </summary>
        internal static Task RunAsync(string ticketId, Action<CancellationToken> core, CancellationToken externalToken = default)
        {
            return RunAsync(ticketId, (ct) =>
            {
                core(ct);
                return (object)null;
            }, externalToken);
        }

        /// <summary>
        /// The token is checked before and after core, so a result produced after cancellation is
        /// thrown away and the caller gets OperationCanceledException instead; other exceptions
        /// from core fault the returned task. The finally block always unlists and disposes the
        /// linked source.
        /// </summary>
        internal static Task<T> RunAsync<T>(string ticketId, Func<CancellationToken, T> core, CancellationToken externalToken = default)
        {
            var cts = CreateLinkedToken(externalToken);

            // An already-cancelled token never reaches Task.Run; CreateCanceledTask takes the
            // source out of the list and disposes it.
            if (cts.Token.IsCancellationRequested)
            {
                return CreateCanceledTask<T>(cts);
            }

            return Task.Run(() =>
            {
                try
                {
                    // Catches a cancellation that arrived between creating the source and the pool
                    // thread starting.
                    cts.Token.ThrowIfCancellationRequested();

                    var result = core(cts.Token);

                    cts.Token.ThrowIfCancellationRequested();
                    return result;
                }
                catch (OperationCanceledException)
                {
                    // Called when Cancel() is called
                    Logger.LogFlagged(StringTable.TicketExeCancelledMidway() + ticketId, false);
                    // Rethrown after logging so that callers awaiting the task still see the
                    // cancellation.
                    throw;
                }
                finally
                {
                    // CancelAll may have cleared the list already; removing an entry that is gone
                    // does nothing.
                    lock (Gate)
                    {
                        ActiveTokenSources.Remove(cts);
                    }

                    // CancelAll may still hold this source in its snapshot and call Cancel after
                    // this Dispose, which is why it swallows errors from Cancel.
                    cts.Dispose();
                }
            });
        }

        /// <summary>
        /// Runs action on the Unity main thread and returns a task for its result, by one of five
        /// routes: cancelled at once, inline when already on the main thread, through the given
        /// scheduler, through delayCall when no context was captured, or else through Post on the
        /// captured context.
        /// </summary>
        internal static Task<T> RunOnScheduler<T>(TaskScheduler unityScheduler, Func<T> action, CancellationToken externalToken = default)
        {
            var cts = LinkedToken(externalToken);
            var token = cts.Token;

            // Early exit for cancellation
            if (token.IsCancellationRequested)
            {
                // CancelToken only disposes, because LinkedToken never added this source to
                // ActiveTokenSources.
                return CancelToken<T>(cts);
            }

            // Fast path: If we are already on the Unity thread, execute immediately!
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                // On the inline route, exceptions and cancellation become a finished task rather
                // than being thrown at the caller, and the source is disposed at once because
                // nothing else keeps it.
                try
                {
                    token.ThrowIfCancellationRequested();
                    return Task.FromResult(action());
                }
                catch (OperationCanceledException)
                {
                    var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                    tcs.TrySetCanceled(token);
                    return tcs.Task;
                }
                catch (Exception ex)
                {
                    var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                    tcs.SetException(ex);
                    return tcs.Task;
                }
                finally
                {
                    cts.Dispose();
                }
            }

            // The thread-pool default scheduler is skipped because it would not run the callback
            // on the main thread.
            if (unityScheduler != null && unityScheduler != TaskScheduler.Default)
            {
                return QueueOnUnityAsync(cts, (callback) =>
                {
                    // CancellationToken.None is passed so StartNew never cancels by itself;
                    // cancellation is handled by the token registration inside QueueOnUnityAsync.
                    Task.Factory.StartNew(
                        () => callback(),
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        unityScheduler);
                }, action);
            }

            // Fallback: Relying on EditorApplication.delayCall ensures execution during 
            // blocking operations like EditorUtility.DisplayProgressBar if we are on the main thread
            if (MainSyncContext == null)
            {
                return QueueOnUnityAsync(cts, (callback) =>
                {
                    EditorApplication.delayCall += () => callback();
                }, action);
            }

            return QueueOnUnityAsync(cts, (callback) =>
            {
                // Post hands the callback to the context captured on the main thread at load time.
                MainSyncContext.Post(
                    _ => callback(),
                    null);
            }, action);
        }

        /// <summary>
        /// Takes the snapshot and swaps the domain source under the lock, but cancels outside it,
        /// so callbacks registered on these tokens, such as the one in QueueOnUnityAsync, never run
        /// while Gate is held.
        /// </summary>
        internal static void CancelAll()
        {
            CancellationTokenSource[] tokensToCancel;
            CancellationTokenSource oldDomainCts;

            lock (Gate)
            {
                tokensToCancel = new List<CancellationTokenSource>(ActiveTokenSources).ToArray();
                ActiveTokenSources.Clear();

                oldDomainCts = _domainReloadCts;
                // The new source is in place before the old one is cancelled, so a RunAsync call
                // that races with this one links to a live token instead of one that is already
                // cancelled.
                _domainReloadCts = new CancellationTokenSource();
            }

            // Cancelling the old domain source cascades to every source linked to it, including
            // the unlisted ones from RunOnScheduler.
            try { oldDomainCts.Cancel(); } catch { /* swallow errors from cancellation if in between domain reloads */ }
            try { oldDomainCts.Dispose(); } catch { /* swallow errors from dispose if in between domain reloads */ }

            foreach (var cts in tokensToCancel)
            {
                try { cts.Cancel(); } catch { /* swallow errors from cancellation if token sources were already disposed or in a race condition with another cancellation request */ }
            }
        }

        /// <summary>
        /// Builds a task that completes either when the posted callback runs action or when the
        /// token fires, whichever comes first; the Try* setters turn the second one into a no-op.
        /// The two int flags, flipped with Interlocked, make each dispose run at most once even
        /// when both paths reach it on different threads.
        /// </summary>
        private static Task<T> QueueOnUnityAsync<T>(
            CancellationTokenSource linkedCts,
            Action<Action> postCallback,
            Func<T> action)
        {
            // RunContinuationsAsynchronously stops awaiting code from running inline inside the
            // posted callback or inside a thread's Cancel call.
            var tcs = new TaskCompletionSource<T>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            int disposeCompleted = 0;
            int disposeRegistration = 0;

            CancellationToken token = linkedCts.Token;
            var registration = default(CancellationTokenRegistration);

            // If the token fires before the callback runs, the task is cancelled and the linked
            // source disposed right away; the registration stays until the posted callback later
            // sees the finished task and disposes it.
            registration = token.Register(() =>
            {
                tcs.TrySetCanceled(token);
                CleanupLinkedCts();
            });

            // Register runs the callback at once on a token that is already cancelled, so the task
            // can be finished here; in that case nothing is posted.
            if (tcs.Task.IsCompleted)
            {
                CleanupRegistration();
                return tcs.Task;
            }

            try
            {
                postCallback(() =>
                {
                    // Prevents double execution if already cancelled by token/domain reload
                    if (tcs.Task.IsCompleted)
                    {
                        CleanupRegistration();
                        return;
                    }
                    try
                    {
                        // The token can fire between the IsCompleted check above and this line, so
                        // it is checked again before action runs.
                        token.ThrowIfCancellationRequested();
                        tcs.TrySetResult(action());
                    }
                    catch (OperationCanceledException)
                    {
                        tcs.TrySetCanceled(token);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex); 
                    }
                    finally
                    {
                        // Cleanup disposes the registration first and then the linked source,
                        // whether action succeeded, threw or was cancelled.
                        CleanupTcs();
                    }
                });
            }
            catch (Exception ex)
            {
                // If posting throws, for example when the scheduler refuses the task, the callback
                // will never run, so the task is faulted and both resources are released here.
                tcs.TrySetException(ex);
                CleanupTcs();
            }

            return tcs.Task;

            void CleanupLinkedCts()
            {
                // Interlocked.Exchange returns the old value, so only the first caller sees 0:
                // when the token callback and the posted callback both get here, the second does
                // nothing.
                if (Interlocked.Exchange(ref disposeCompleted, 1) == 0)
                {
                    linkedCts.Dispose();
                }
            }

            void CleanupRegistration()
            {
                if (Interlocked.Exchange(ref disposeRegistration, 1) == 0)
                {
                    registration.Dispose();
                }
            }

            void CleanupTcs()
            {
                CleanupRegistration();
                CleanupLinkedCts();
            }
        }

        /// <summary>
        /// Creates a tokenized source that can either cancel or be cancelled by the calling objects.
        /// Tokenized sources are stored in ActiveTokenSources and are cancelled when the domain reloads.
        /// </summary>
        private static CancellationTokenSource CreateLinkedToken(CancellationToken externalToken)
        {
            // Reading _domainReloadCts and adding to the list under one lock keeps them consistent
            // with the swap in CancelAll.
            lock (Gate)
            {
                var linked = CancellationTokenSource.CreateLinkedTokenSource(
                    externalToken,
                    _domainReloadCts.Token);

                ActiveTokenSources.Add(linked);
                return linked;
            }
        }

        /// <summary>
        /// Same link as CreateLinkedToken, but the source is not listed; it is disposed by
        /// CancelToken, by the inline route or by QueueOnUnityAsync's cleanup.
        /// </summary>
        private static CancellationTokenSource LinkedToken(CancellationToken externalToken)
        {
            lock (Gate)
            {
                return CancellationTokenSource.CreateLinkedTokenSource(
                    externalToken,
                    _domainReloadCts.Token);
            }
        }

        private static Task<T> CreateCanceledTask<T>(CancellationTokenSource cts)
        {
            var token = cts.Token;

            lock (Gate)
            {
                ActiveTokenSources.Remove(cts);
            }

            cts.Dispose();
            // The token is read before Dispose because the Token property of a disposed source
            // throws.
            return Task.FromCanceled<T>(token);
        }

        private static Task<T> CancelToken<T>(CancellationTokenSource cts)
        {
            var token = cts.Token;
            cts.Dispose();
            return Task.FromCanceled<T>(token);
        }

        /// <summary>
        /// Leaving edit mode and leaving play mode both cancel all running ticket work.
        /// </summary>
        private static void OnPlayModeStateChanged(PlayModeStateChange state)
        {
            if (state == PlayModeStateChange.ExitingEditMode ||
                state == PlayModeStateChange.ExitingPlayMode)
            {
                CancelAll();
            }
        }
    }


    /// <summary>
    /// Completes a ticket against the project session given at construction.
    /// </summary>
    internal class TicketCompletionHandler
    {
        private readonly IProjectSession _projectSession;

        internal TicketCompletionHandler(IProjectSession session)
        {
            _projectSession = session;
        }

        /// <summary>
        /// The ticket is always marked DONE, stored and shown first, even when evaluation fails. A
        /// null result counts as a success with the no-check notice; a result with EvaluationPass
        /// false logs failure and forwards the follow-up prompt only when it is not blank.
        /// </summary>
        internal void HandleResult(Ticket ticket, UnifiedEvaluatorResultDto result)
        {
            FinalizeSuccessfulTicket(ticket);

            // The property pattern matches only a non-null result whose EvaluationPass is false.
            if (result is { EvaluationPass: false })
            {
                if (!string.IsNullOrWhiteSpace(result.FollowUpPrompt))
                {
                    SendSupportAssistantAfterAction(ticket, result.FollowUpPrompt);
                }

                Logger.LogNotice(StringTable.TicketExeEvaluateFailed(), 1);
                return;
            }

            Logger.LogNotice(result == null ? StringTable.TicketExeEvaluateSuccessNoCheck() : StringTable.TicketExeEvaluateSuccess(), 1);
        }

        private void FinalizeSuccessfulTicket(Ticket ticket)
        {
            ticket.Status = TicketStatus.DONE;
            _projectSession.AddTicket(ticket);
            TicketEvents.RaiseTicketDisplayStatusUpdate(ticket);
        }

        private static void SendSupportAssistantAfterAction(Ticket ticket, string followUpPrompt)
        {
            // A send that returns false is only logged at detail level; the ticket stays DONE.
            if (!ElvoLiaEditor.TrySendAssistantMessageFromBackend(followUpPrompt, TicketProcessingMode.CREATE, ticket))
            {
                Logger.LogDetail(StringTable.TicketExeLlmSupportAfterCreateFailed());
            }
        }
    }

    internal static class TicketScriptLinker
    {
        /// <summary>
        /// Parses the setup section into assignments and attaches each to an action in
        /// ticket.Actions, trying in turn: a modification whose target matches the ID, a script
        /// modification found by name, and a registry lookup to a concrete object id, creating a
        /// MODIFY action when none exists. Null data, a null ticket, a blank section, no
        /// assignments or null actions end the call with no change.
        /// </summary>
        internal static void LinkScriptSetups(TicketProcessData data)
        {
            if (data == null)
                return;

            Ticket ticket = data.Ticket;
            if (ticket == null)
                return;

            if (string.IsNullOrWhiteSpace(data.ScriptRefSetupSection))
                return;

            List<ScriptMemberSetup> assignments = ScriptMemberParser.ParseMemberSetups(data.ScriptRefSetupSection);
            if (assignments == null || assignments.Count == 0)
                return;

            var registry = ticket.registry;
            var actions = ticket.Actions;
            if (actions == null) return;

            foreach (ScriptMemberSetup assignment in assignments)
            {
                // Assignments without an ID cannot be matched and are skipped.
                if (assignment == null || string.IsNullOrWhiteSpace(assignment.ID))
                    continue;

                ObjectModificationExe targetAction =
                    TicketOperations.FindModificationByTargetId(ticket, actions, assignment.ID);

                if (targetAction != null)
                {
                    if (!string.IsNullOrWhiteSpace(targetAction.TargetObjectId))
                    {
                        // The assignment's targetID is rewritten to the action's concrete object
                        // id when the action has one.
                        assignment.targetID = targetAction.TargetObjectId;
                    }

                    // The list is created on first use, and Contains skips an assignment already
                    // present in it.
                    targetAction._scriptMemberAssignments ??= new List<ScriptMemberSetup>();
                    if (!targetAction._scriptMemberAssignments.Contains(assignment))
                    {
                        targetAction._scriptMemberAssignments.Add(assignment);
                    }
                }
                else if (TicketOperations.FindScriptModificationByName(actions, assignment.ID) is { } scriptMod)
                {
                    scriptMod._scriptMemberAssignments ??= new List<ScriptMemberSetup>();
                    if (!scriptMod._scriptMemberAssignments.Contains(assignment))
                    {
                        scriptMod._scriptMemberAssignments.Add(assignment);
                    }
                }
                else if (TryResolveConcreteTargetId(registry, assignment.ID, out GameObject resolvedGameObject, out string resolvedTargetId))
                {
                    assignment.targetID = resolvedTargetId;

                    ObjectModificationExe resolvedTargetAction =
                        TicketOperations.FindModificationByTargetId(ticket, actions, resolvedTargetId);

                    // The new action copies the object's current name and activeSelf into its
                    // settings.
                    if (resolvedTargetAction == null)
                    {
                        var resolvedSettings = new ObjectSettings
                        {
                            Name = resolvedGameObject.name,
                            Active = resolvedGameObject.activeSelf ? BooleanSetState.True : BooleanSetState.False
                        };

                        resolvedTargetAction = new ObjectModificationExe(
                            resolvedTargetId,
                            resolvedSettings,
                            OperationType.MODIFY);

                        NimbleActionLabel actionLabel =
                            TicketActionLabels.BuildActionLabel(ticket, resolvedTargetAction);

                        actions.Add(new NimbleAction(actionLabel, resolvedTargetId, resolvedTargetAction));
                        Logger.LogFlagged(StringTable.TicketExeScriptAssignResolvedCreated() + resolvedGameObject.name + StringTable.TicketExeScriptAssignResolvedCreated2() + resolvedTargetId + StringTable.TicketExeScriptAssignResolvedCreated3(), false);
                    }

                    resolvedTargetAction._scriptMemberAssignments ??= new List<ScriptMemberSetup>();
                    if (!resolvedTargetAction._scriptMemberAssignments.Contains(assignment))
                    {
                        resolvedTargetAction._scriptMemberAssignments.Add(assignment);
                    }
                }
                else
                {
                    // Assignments that no route resolves are logged and dropped.
                    Logger.LogDetail(StringTable.TicketExeScriptAssignLookupFailed1() + assignment.ID + StringTable.TicketExeScriptAssignLookupFailed2());
                }
            }
        }

        /// <summary>
        /// Returns true only when both a GameObject and a non-blank id are found; the out values
        /// are reset first, so on false they hold null and an empty string.
        /// </summary>
        private static bool TryResolveConcreteTargetId(
            NimbleRegistry registry,
            string registryId,
            out GameObject resolvedGameObject,
            out string resolvedTargetId)
        {
            resolvedGameObject = null;
            resolvedTargetId = string.Empty;

            if (string.IsNullOrWhiteSpace(registryId))
                return false;

            resolvedGameObject = registry.FindGameObject(registryId, Direction.Neutral);
            if (resolvedGameObject == null)
                return false;

            resolvedTargetId = registry.GetGameObjectId(resolvedGameObject);
            if (string.IsNullOrWhiteSpace(resolvedTargetId))
                return false;

            return true;
        }
    }

    internal static class SpriteLoader
    {
        /// <summary>
        /// Tries Resources first, then the asset path manager with the icon alias appended to the
        /// name, then the recovery icon from Resources; the result can still be null if all three
        /// fail.
        /// </summary>
        internal static Sprite LoadSprite(string name)
        {
            return Resources.Load<Sprite>(name)
                   ?? new AssetPathManager(PathProvider.GetRootPath()).LoadSprite(name + StringTable.IconSaveAlias())
                   ?? Resources.Load<Sprite>(StringTable.AssistantIconRecovery()); // FIX FOR A MISSING ICON
        }

        /// <summary>
        /// Returns image unchanged for a null name or the recovery id. Otherwise it makes sure a
        /// SpriteRenderer exists, sets the sprite when one loads or logs an error, and always sets
        /// the sorting layer, which defaults to an empty name, then marks the renderer dirty.
        /// </summary>
        internal static GameObject ApplySprite(GameObject image, string assetName,
            string sortLayerName = "")
        {
            if (assetName == StringTable.RecoveryMetaObjectId() || assetName == null)
                return image;

            SpriteRenderer spriteCom = ObjectUtility.GetOrAddComponent<SpriteRenderer>(image);
            Sprite iconSprite = LoadSprite(assetName);
            if (iconSprite != null)
            {
                spriteCom.sprite = iconSprite;
            }
            else
            {
                Logger.LogUnityError(StringTable.AssetLibIconTargetFailed() + assetName + StringTable.AssetLibIconTargetGenerated());
            }

            spriteCom.sortingLayerName = sortLayerName;
            ObjectUtility.MarkDirty(spriteCom, false);
            return image;
        }
    }

    internal static class UnityThreadContinuation
    {
        internal static async Task<bool> ProcessAsync(Task task, TicketProcessData data, Action<bool> onCompleted)
        {
            return await ProcessOnSchedulerAsync(task, data.Ticket, data.UnityScheduler, onCompleted);
        }

        /// <summary>
        /// The task's state is read without awaiting it, so a task that has not finished counts as
        /// succeeded. onCompleted is called only on success, always with true, and the returned
        /// value matches the outcome.
        /// </summary>
        internal static async Task<bool> ProcessOnSchedulerAsync(Task task, Ticket ticket, TaskScheduler unityScheduler, Action<bool> onCompleted)
        {
            bool succeeded = CheckTaskOutcome(task, ticket);
            if (succeeded)
            {
                await ScheduleOnUnity(unityScheduler, () => onCompleted(succeeded));
            }

            return succeeded;
        }

        /// <summary>
        /// Ignores its arguments and always reports success without calling onCompleted.
        /// </summary>
        internal static bool SkipProcess(Task task, TicketProcessData data, Action<bool> onCompleted)
        {
            return true;
        }

        internal static bool CheckTaskOutcome(Task task, Ticket ticket)
        {
            if (task.IsFaulted)
            {
                Logger.LogDetail(StringTable.TicketExeTaskFaulted());
                // Both reads use ?. because a faulted task is logged even if Exception is null.
                Logger.LogFlagged(task.Exception?.StackTrace, false);
                Logger.LogFlagged(task.Exception?.Flatten().Message, false);
                return false;
            }

            if (task.IsCanceled)
            {
                Logger.LogDetail(StringTable.TicketExeTaskCancelled());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prefers the given scheduler; if it is null or StartNew throws, the action runs from
        /// delayCall, and the returned task takes the action's exception.
        /// </summary>
        private static Task ScheduleOnUnity(TaskScheduler unityScheduler, Action action)
        {
            if (unityScheduler != null)
            {
                try
                {
                    return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, unityScheduler);
                }
                catch
                {
                    // fall back to delayCall
                }
            }

            var tcs = new TaskCompletionSource<bool>();
            EditorApplication.delayCall += () =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            };
            return tcs.Task;
        }
    }

    /// <summary>
    /// Keeps one global cancellation source plus one source per ticket id. Every cancel path goes
    /// through TryCancelToken, which cancels and then disposes, so a source passed to this class
    /// cannot be used again once it has been cancelled here.
    /// </summary>
    internal class CancellationRegistry
    {
        private System.Threading.CancellationTokenSource _handledGlobalCts;
        internal void ReplaceActive(System.Threading.CancellationTokenSource cts)
        {
            CancelActive();
            _handledGlobalCts = cts;
        }
        internal void Register(string ticketID, System.Threading.CancellationTokenSource cts)
        {
            // Any earlier source for the same ticket is cancelled first: Register("A", s1) then
            // Register("A", s2) cancels and disposes s1 and stores s2. A null ticketID skips
            // CancelKey but makes the dictionary assignment throw.
            CancelKey(ticketID);
            CurrentActiveTask[ticketID] = cts;
        }
        internal void CancelActive()
        {
            if (_handledGlobalCts == null) return;

            TryCancelToken(_handledGlobalCts);
            _handledGlobalCts = null;

            Logger.LogFlagged(StringTable.TicketExeCancelRequested(), false);
        }
        internal void CancelKey(string ticketID)
        {
            if (string.IsNullOrEmpty(ticketID))
            {
                return;
            }

            if (CurrentActiveTask.TryGetValue(ticketID, out var tokenSource))
            {
                CurrentActiveTask.Remove(ticketID);
                TryCancelToken(tokenSource);
                Logger.LogFlagged(StringTable.TicketExeCancelRequested1(), false);
            }
        }
        internal void CancelAll()
        {
            // The values are copied before Clear so the loop does not walk a collection that is
            // being changed.
            var cancellations = new List<System.Threading.CancellationTokenSource>(CurrentActiveTask.Values);
            CurrentActiveTask.Clear();

            foreach (var cts in cancellations)
            {
                TryCancelToken(cts);
            }

            // The global source is cancelled last, after every per-ticket source.
            CancelActive();
        }

        private static void TryCancelToken(System.Threading.CancellationTokenSource cts)
        {
            if (cts == null) return;
            try { cts.Cancel(); } catch { }
            try { cts.Dispose(); } catch { }
        }
        /// <summary>
        /// Maps a ticket id to the source of its running work; an entry is removed when it is
        /// cancelled.
        /// </summary>
        private readonly Dictionary<string, System.Threading.CancellationTokenSource> CurrentActiveTask =
            new Dictionary<string, System.Threading.CancellationTokenSource>();
    }
}
