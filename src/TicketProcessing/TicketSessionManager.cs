/*
 * Keeps a lock-guarded list of ticket sessions and treats at most one of them as current. Every
 * Create, every Remove and every completed run calls Reschedule. Reschedule picks the newest
 * runnable session, preferring those whose priority is On; if that is not the session already
 * running, it cancels the current run and starts the pick through its processor. The current
 * session, its linked cancellation source and its task are set and cleared together, and a
 * completion advances the schedule only when its task is still the current one.
 */
using ElvoLia;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TicketProcessing
{
    internal static class TicketSessionManager
    {
        /// <summary>
        /// Guards every static field. Reschedule, Start and StopCurrent take no lock themselves and
        /// rely on their callers holding this one.
        /// </summary>
        private static readonly object gate = new object();

        /// <summary>
        /// Kept in insertion order, so the newest session is at the end, which is where SelectNext
        /// starts searching.
        /// </summary>
        private static readonly List<TicketSession> sessions = new List<TicketSession>();

        private static TicketSession current;

        private static CancellationTokenSource currentCancellation;

        private static Task currentTask;

        internal static string GetCurrentTicketId()
        {
            lock (gate)
            {
                return current?.GetTicketId() ?? string.Empty;
            }
        }

        internal static TicketSession Create(TicketProcessData context, IProcessingClient processor, CancellationToken ct, ToggleState level)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (processor == null)
            {
                throw new ArgumentNullException("processor");
            }
            // The session is built outside the lock. The add and the rescheduling then happen
            // together under it, so a new session can take over at once from one that is already
            // running.
            TicketSession session = new TicketSession(context, processor, ct, level);
            lock (gate)
            {
                sessions.Add(session);
                Reschedule();
            }
            return session;
        }

        internal static bool Contains(TicketSession session)
        {
            lock (gate)
            {
                return sessions.Contains(session);
            }
        }

        internal static bool IsCurrentSession(TicketSession session)
        {
            lock (gate)
            {
                return current == session;
            }
        }

        internal static string Describe(TicketSession session)
        {
            lock (gate)
            {
                // The order of the checks matters: a session that is gone reads "dropped" even if
                // some other session is running.
                if (session == null || session.IsDisposed() || !sessions.Contains(session))
                {
                    return "dropped";
                }
                if (current == session)
                {
                    return "processing " + session.GetTicketId() + "...";
                }
                if (current != null)
                {
                    return "waiting for " + current.GetTicketId() + "...";
                }
                return "running soon";
            }
        }

        internal static void Remove(TicketSession session)
        {
            lock (gate)
            {
                sessions.Remove(session);
                Reschedule();
            }
        }

        /// <summary>
        /// A selection that is already current and still running is left alone. In every other case
        /// the current run is cancelled and the selection is started fresh. The processor call and
        /// the Cancel callbacks run while the gate is held.
        /// </summary>
        private static void Reschedule()
        {
            TicketSession next = SelectNext();
            bool isRunning = currentTask != null && !currentTask.IsCompleted;
            if (current == next && isRunning)
            {
                return;
            }
            StopCurrent();
            if (next != null)
            {
                Start(next);
            }
        }

        /// <summary>
        /// Two passes: first the newest runnable session with priority On, then the newest runnable
        /// session of any priority. For sessions [A On, B Off, C Off], A is chosen over the newer
        /// C.
        /// </summary>
        private static TicketSession SelectNext()
        {
            for (int i = sessions.Count - 1; i >= 0; i--)
            {
                TicketSession session = sessions[i];
                if (IsRunnable(session) && session.GetPriority() == ToggleState.On)
                {
                    return session;
                }
            }
            for (int j = sessions.Count - 1; j >= 0; j--)
            {
                TicketSession candidate = sessions[j];
                if (IsRunnable(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// A session is runnable if it exists, is not disposed, and its own token has not been
        /// cancelled.
        /// </summary>
        private static bool IsRunnable(TicketSession session)
        {
            if (session != null && !session.IsDisposed())
            {
                return !session.GetCancellationToken().IsCancellationRequested;
            }
            return false;
        }

        private static void Start(TicketSession session)
        {
            current = session;
            // The linked source lets the run be stopped either by the session's token or by
            // StopCurrent.
            currentCancellation = CancellationTokenSource.CreateLinkedTokenSource(session.GetCancellationToken());
            // The task returned by the processor's StopTicketProcessing call is treated as the
            // run. Its completion is what moves the schedule on.
            currentTask = session.GetProcessor().StopTicketProcessing(session.GetProcessData(), currentCancellation.Token);
            // The continuation runs on success, fault and cancellation alike. Because lock is
            // reentrant on the same thread, a continuation that runs inline can still enter the
            // gate.
            currentTask.ContinueWith(OnProcessingCompleted, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        private static void StopCurrent()
        {
            // The fields are cleared before Cancel runs. The cancelled task's completion then
            // finds currentTask different from itself and does not reschedule a second time.
            CancellationTokenSource cancellation = currentCancellation;
            currentCancellation = null;
            current = null;
            currentTask = null;
            if (cancellation != null)
            {
                try
                {
                    cancellation.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
                finally
                {
                    cancellation.Dispose();
                }
            }
        }

        /// <summary>
        /// A fault is logged before the lock is taken. A cancelled task has no Exception, so a
        /// cancelled run is not logged.
        /// </summary>
        private static void OnProcessingCompleted(Task task)
        {
            if (task.Exception != null)
            {
                Logger.LogDetail("Event processor failed: " + task.Exception.GetBaseException().Message);
            }
            lock (gate)
            {
                // A completion from a run that was already replaced or stopped is ignored, so it
                // cannot clear the newer current run.
                if (currentTask != task)
                {
                    return;
                }
                currentCancellation?.Dispose();
                currentCancellation = null;
                current = null;
                currentTask = null;
                Reschedule();
            }
        }
    }
}
