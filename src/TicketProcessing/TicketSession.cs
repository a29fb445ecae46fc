/*
 * Bundles one ticket's process data, processing client, cancellation token and priority for
 * TicketSessionManager, which decides when the session runs. Status queries such as IsActive,
 * IsCurrent and DescribeState forward to the manager's lock-guarded state. Dispose withdraws the
 * session from the manager so that scheduling moves on.
 */
using ElvoLia;
using System;
using System.Threading;

namespace TicketProcessing
{
    internal sealed class TicketSession : IDisposable
    {
        private readonly TicketProcessData processData;

        private readonly IProcessingClient processor;

        private readonly CancellationToken cancellationToken;

        private readonly ToggleState priority;

        /// <summary>
        /// This is 0 while the session is live and 1 once disposed. It is an int so that
        /// Interlocked.Exchange can flip it atomically.
        /// </summary>
        private int disposed;

        internal TicketSession(TicketProcessData processData, IProcessingClient processor, CancellationToken cancellationToken, ToggleState priority)
        {
            this.processData = processData;
            this.processor = processor;
            this.cancellationToken = cancellationToken;
            this.priority = priority;
        }

        internal TicketProcessData GetProcessData()
        {
            return processData;
        }

        internal IProcessingClient GetProcessor()
        {
            return processor;
        }

        internal CancellationToken GetCancellationToken()
        {
            return cancellationToken;
        }

        internal ToggleState GetPriority()
        {
            return priority;
        }

        internal bool IsDisposed()
        {
            return disposed != 0;
        }

        /// <summary>
        /// A session is active only if it is not disposed and is still in the manager's list.
        /// </summary>
        internal bool IsActive()
        {
            return !IsDisposed() && TicketSessionManager.Contains(this);
        }

        internal string GetTicketId()
        {
            // Returns an empty string when the data or its ticket is null, which keeps the
            // manager's description strings free of null.
            return processData?.Ticket?.ID ?? string.Empty;
        }

        internal string GetCurrentTicketId()
        {
            return TicketSessionManager.GetCurrentTicketId();
        }

        internal bool IsCurrent()
        {
            return TicketSessionManager.IsCurrentSession(this);
        }

        internal string DescribeState()
        {
            return TicketSessionManager.Describe(this);
        }

        public void Dispose()
        {
            // Only the first Dispose call, across all threads, reaches the manager. The removal
            // triggers rescheduling, which cancels this session's run if it was the current one.
            if (Interlocked.Exchange(ref disposed, 1) != 0)
            {
                return;
            }
            TicketSessionManager.Remove(this);
        }
    }
}
