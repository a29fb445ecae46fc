/*
 * Holds per-ticket execution state and the context objects that are passed to modification
 * handlers. TicketTracker ties a ticket to its asset path registry and keeps the filtered list of
 * actions loaded for a run. It also counts how many not-yet-embedded object modifications point at
 * each target id, and it holds a dictionary of game objects by id. ExecutionContext carries the
 * source object, target id, object name, registry and owning ticket. The constructors that take an
 * IObjectLocator fill in the target id and name only when given an ObjectModificationExe.
 */
using UnityEngine;
using ElvoLia.Tickets;
using App.AssetPaths;
using App.Factories;
using Localization;

namespace Execution
{
    internal sealed class TicketTracker
    {
        private readonly Ticket _ticket;
        private readonly AssetPathManager _registry;

        internal Ticket GetTicket() => _ticket;
        internal AssetPathManager GetRegistry() => _registry;
        /// <summary>
        /// Returns the dictionary itself rather than a copy, so entries added or removed by callers
        /// are what TryGetGameObject sees.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, GameObject> GetGameObjects() => _gameObjects;
        internal System.Collections.Generic.IReadOnlyList<NimbleAction> GetActions() => _actions;
        internal bool IsCommitted() => _committed;
        internal void SetCommitted(bool committed) => _committed = committed;
        private readonly System.Collections.Generic.List<NimbleAction> _actions = new System.Collections.Generic.List<NimbleAction>();
        /// <summary>
        /// Ordinal comparison means ids that differ only in case count as separate targets.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, int> _targetReferenceCounts = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.Ordinal);
        private bool _committed;
        private readonly System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> _gameObjects =
            new System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>(System.StringComparer.Ordinal);

        internal TicketTracker(Ticket ticket, AssetPathManager registry)
        {
            _ticket = ticket ?? throw new System.ArgumentNullException(StringTable.Bi());
            _registry = registry ?? throw new System.ArgumentNullException(StringTable.BJ());
        }     

        /// <summary>
        /// Clears the previous actions and counts first, so each call replaces rather than adds,
        /// and null actions leave both empty. A null or empty filter admits every action whose exe
        /// is not null; otherwise only actions whose exe label is in the set are kept.
        /// </summary>
        internal void LoadActions
            (System.Collections.Generic.IEnumerable<NimbleAction> actions, 
             System.Collections.Generic.HashSet<string> exeIdFilter = null)
        {
            _actions.Clear();
            _targetReferenceCounts.Clear();

            if (actions == null)
                return;

            var hasFilter = exeIdFilter != null && exeIdFilter.Count > 0;

            foreach (var action in actions)
            {
                var exe = action?.Exe;

                if (exe != null && (!hasFilter || exeIdFilter.Contains(exe.GetLabel())))
                {
                    _actions.Add(action);
                    CountTargetReference(action);
                }
            }
        }

        internal bool TryGetGameObject(string objectId, out UnityEngine.GameObject gameObject) => GetGameObjects().TryGetValue(objectId, out gameObject);

        /// <summary>
        /// Example: with counts {"A": 1}, asking about "A" with own target "A" gives false, because
        /// the single count is the asker's own, while own target "B" gives true. With a count of 2
        /// for "A", both give true. Empty or uncounted ids give false.
        /// </summary>
        internal bool IsReferencedElsewhere(string targetId, string ownTargetId) =>
    !string.IsNullOrEmpty(targetId) && _targetReferenceCounts.TryGetValue(targetId, out var count) && (!string.Equals(targetId, ownTargetId, System.StringComparison.Ordinal) || count > 1);

        /// <summary>
        /// Scans the ticket's full Actions list rather than the filtered _actions. It looks for any
        /// non-DELETE object modification on the target whose Embed phase is not yet complete.
        /// </summary>
        internal bool HasPendingModification(string targetId)
        {
            if (string.IsNullOrEmpty(targetId))
                return false;

            var actions = GetTicket()?.Actions;
            if (actions == null)
                return false;

            for (int index = 0; index < actions.Count; index++)
            {
                var action = actions[index];
                var objectExe = action?.Exe as ElvoLia.ObjectModificationExe;

                if (objectExe != null &&
                    string.Equals(objectExe.TargetObjectId, targetId, System.StringComparison.Ordinal) &&
                    objectExe.OperationType != ElvoLia.OperationType.DELETE &&
                    !action.HasCompletedPhase(Capabilities.Embed))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts only ObjectModificationExe actions that have a non-empty target and have not
        /// completed Embed. This matches the test in HasPendingModification, except that DELETE
        /// operations are counted here.
        /// </summary>
        private void CountTargetReference(NimbleAction action)
        {
            if (!(action.Exe is ElvoLia.ObjectModificationExe objectExe))
                return;

            var targetId = objectExe.TargetObjectId;
            if (string.IsNullOrEmpty(targetId))
                return;

            var isEmbedded = action.HasCompletedPhase(Capabilities.Embed);
            if (isEmbedded)
                return;

            if (_targetReferenceCounts.TryGetValue(targetId, out var count))
                _targetReferenceCounts[targetId] = count + 1;
            else
                _targetReferenceCounts[targetId] = 1;
        }
    }

    internal class ExecutionContext
    {
        /// <summary>
        /// Every field is marked NonSerialized, so a context is left out of Unity serialization and
        /// has to be rebuilt where it is needed.
        /// </summary>
        [System.NonSerialized]
        internal UnityEngine.GameObject SourceObject;
        [System.NonSerialized]
        internal string ObjectName;
        [System.NonSerialized]
        internal string TargetObjectId;
        [System.NonSerialized]
        internal AssetPathManager Registry;
        [System.NonSerialized]
        internal Ticket OwnerTicket;

        /// <summary>
        /// This constructor and the one taking only a source object and an IObjectLocator leave
        /// Registry and OwnerTicket null; only the five-argument and four-argument forms set them.
        /// </summary>
        internal ExecutionContext(GameObject sourceObject, string targetObjectId, string objectName)
        {
            SourceObject = sourceObject;
            TargetObjectId = targetObjectId;
            ObjectName = objectName;
        }

        internal ExecutionContext(GameObject sourceObject, string targetObjectId, string objectName, AssetPathManager registry, Ticket ownerTicket)
        {
            SourceObject = sourceObject;
            TargetObjectId = targetObjectId;
            ObjectName = objectName;
            Registry = registry;
            OwnerTicket = ownerTicket;
        }

        internal ExecutionContext(GameObject sourceObject, IObjectLocator exe)
        {
            SourceObject = sourceObject;
            
            //If the object expuses an id to target then we record them here.
            if (exe is ElvoLia.ObjectModificationExe objectExe)
            {
                TargetObjectId = objectExe.TargetObjectId;
                ObjectName = objectExe.ObjectSettings.Name;
            }
        }

        internal ExecutionContext(GameObject sourceObject, IObjectLocator exe, AssetPathManager registry, Ticket ownerTicket)
        {
            SourceObject = sourceObject;
            if (exe is ElvoLia.ObjectModificationExe objectExe)
            {
                TargetObjectId = objectExe.TargetObjectId;
                ObjectName = objectExe.ObjectSettings.Name;
            } 
            Registry = registry;
            OwnerTicket = ownerTicket;
        }
    }
}
