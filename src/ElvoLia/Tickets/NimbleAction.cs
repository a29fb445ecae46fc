using System;
using App.Factories;
using Execution;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// One change a ticket proposes, as the user runs it from the chat log: its label, the id of
    /// the scene object it targets and the modification that carries it out. The modification is
    /// kept in the field of its kind, so that each kind serializes with its own fields; Exe is
    /// whichever is set.
    /// </summary>
    [Serializable]
    internal sealed class NimbleAction
    {
        [JsonProperty("actionId")]
        [SerializeField]
        internal string actionId;

        [JsonProperty("label")]
        [SerializeField]
        internal NimbleActionLabel label;

        [JsonProperty("targetGameObjectId")]
        [SerializeField]
        internal string targetGameObjectId;

        [JsonProperty("HasExecuted")]
        [SerializeField]
        internal bool HasExecuted;

        [JsonProperty("objectModificationExe")]
        [SerializeField]
        internal ObjectModificationExe _objectModificationExe;

        [JsonProperty("scriptModificationExe")]
        [SerializeField]
        internal ScriptModificationExe _scriptModificationExe;

        [JsonProperty("animatorControllerModificationExe")]
        [SerializeField]
        internal AnimatorControllerModificationExe _animatorControllerModificationExe;

        /// <summary>
        /// Shown as a spinner while the action's work goes on; not saved.
        /// </summary>
        [NonSerialized, JsonIgnore]
        internal bool IsLoading;

        [JsonIgnore]
        internal IObjectLocator Exe
            => (IObjectLocator)_objectModificationExe ?? (IObjectLocator)_scriptModificationExe ?? _animatorControllerModificationExe;

        [JsonConstructor]
        private NimbleAction()
        {
        }

        /// <summary>
        /// An action with a label only, which has nothing to run.
        /// </summary>
        internal NimbleAction(NimbleActionLabel label)
        {
            this.actionId = Guid.NewGuid().ToString();
            this.label = label ?? new NimbleActionLabel();
            this.targetGameObjectId = string.Empty;
        }

        internal NimbleAction(NimbleActionLabel label, string targetGameObjectId, IObjectLocator exe)
            : this(label)
        {
            this.targetGameObjectId = targetGameObjectId;
            this._objectModificationExe = exe as ObjectModificationExe;
            this._scriptModificationExe = exe as ScriptModificationExe;
            this._animatorControllerModificationExe = exe as AnimatorControllerModificationExe;
        }

        /// <summary>
        /// Deep copy with the same id; the modification is copied too.
        /// </summary>
        internal NimbleAction(NimbleAction other)
        {
            this.actionId = other.actionId;
            this.label = other.label == null ? null : new NimbleActionLabel(other.label);
            this.targetGameObjectId = other.targetGameObjectId;
            this.HasExecuted = other.HasExecuted;
            this.IsLoading = other.IsLoading;
            this._objectModificationExe = other._objectModificationExe == null ? null : new ObjectModificationExe(other._objectModificationExe);
            this._scriptModificationExe = other._scriptModificationExe == null ? null : new ScriptModificationExe(other._scriptModificationExe);
            this._animatorControllerModificationExe = other._animatorControllerModificationExe == null ? null : new AnimatorControllerModificationExe(other._animatorControllerModificationExe);
        }

        /// <summary>
        /// Whether the modification has completed the phase; false without a modification.
        /// </summary>
        internal bool HasCompletedPhase(Capabilities phase)
        {
            int completed = _objectModificationExe?.CompletedExecutionPhases
                ?? _scriptModificationExe?.CompletedExecutionPhases
                ?? _animatorControllerModificationExe?.CompletedExecutionPhases
                ?? 0;
            return Exe != null && (completed & (int)phase) == (int)phase;
        }

        /// <summary>
        /// After a run that changed scripts the action waits for the project to reload: it shows
        /// as loading, and the ticket is stored so the action can be read back from the session.
        /// </summary>
        internal void RebuildActionData(Ticket ticket, AnimatorExport.IProjectSession session)
        {
            IsLoading = true;
            _pendingTicketId = ticket?.ID;
            _pendingSession = session;
            if (ticket != null)
            {
                session?.AddTicket(ticket);
            }
        }

        /// <summary>
        /// Takes the stored copy of this action from the session when a rebuild is pending.
        /// </summary>
        internal void TryReloadActionFromCache()
        {
            if (!IsLoading || _pendingSession == null || string.IsNullOrEmpty(_pendingTicketId))
            {
                return;
            }

            NimbleAction cached = _pendingSession.FindTicket(_pendingTicketId)?.FindAction(actionId);
            if (cached != null && !ReferenceEquals(cached, this))
            {
                HasExecuted = cached.HasExecuted;
                _objectModificationExe = cached._objectModificationExe;
                _scriptModificationExe = cached._scriptModificationExe;
                _animatorControllerModificationExe = cached._animatorControllerModificationExe;
            }

            IsLoading = false;
            _pendingSession = null;
            _pendingTicketId = null;
        }

        [NonSerialized, JsonIgnore]
        private string _pendingTicketId;

        [NonSerialized, JsonIgnore]
        private AnimatorExport.IProjectSession _pendingSession;
    }
}
