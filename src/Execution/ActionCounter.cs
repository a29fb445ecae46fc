namespace Execution
{
    /// <summary>
    /// Counts the edits made to the project's ticket store since the editor started.
    /// </summary>
    internal static class ActionCounter
    {
        private static int _count;

        internal static void Increment()
        {
            _count++;
        }

        /// <summary>
        /// The actions of a log that have run, so that undoing the log would revert them.
        /// </summary>
        internal static int OnlyCountActionsInLog(System.Collections.Generic.IEnumerable<ElvoLia.Tickets.NimbleAction> actions, AnimatorExport.IProjectSession session)
        {
            int count = 0;
            if (actions == null)
            {
                return count;
            }

            foreach (ElvoLia.Tickets.NimbleAction action in actions)
            {
                if (action?.Exe != null && action.HasExecuted)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// The session's tickets that the actions reach: those holding one of the actions or an
        /// action on one of their targets.
        /// </summary>
        internal static int FilterOutAllTicketsOutOfScope(System.Collections.Generic.IEnumerable<ElvoLia.Tickets.NimbleAction> actions, AnimatorExport.IProjectSession session)
        {
            var ids = new System.Collections.Generic.HashSet<string>();
            var targets = new System.Collections.Generic.HashSet<string>();
            foreach (ElvoLia.Tickets.NimbleAction action in actions ?? System.Linq.Enumerable.Empty<ElvoLia.Tickets.NimbleAction>())
            {
                if (action == null)
                {
                    continue;
                }

                ids.Add(action.actionId ?? string.Empty);
                if (!string.IsNullOrEmpty(action.targetGameObjectId))
                {
                    targets.Add(action.targetGameObjectId);
                }
            }

            int count = 0;
            foreach (ElvoLia.Tickets.Ticket ticket in session?.GetTickets() ?? new System.Collections.Generic.List<ElvoLia.Tickets.Ticket>())
            {
                if (ticket?.Actions == null || ticket.ActionsWiped)
                {
                    continue;
                }

                if (ticket.Actions.Exists(a => a != null && (ids.Contains(a.actionId ?? string.Empty) || targets.Contains(a.targetGameObjectId ?? string.Empty))))
                {
                    count++;
                }
            }

            return count;
        }
    }
}
