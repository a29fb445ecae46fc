/*
 * Carries one script modification through a ticket's phased execution as an IObjectLocator.
 * CompletedExecutionPhases is a bit mask. Each explicit interface method checks CanHandleCommand
 * for its own Capabilities flag and returns Rejected if that phase is out of turn or already done;
 * otherwise it does its work and sets the flag with HandleCommand. As a result the phases can only
 * complete in the order of their flag values. Only the Text phase applies the script assignment,
 * and only the Embed phase binds script members and refreshes the registry's game objects.
 * GetEntryCount, IsEntryEmpty and IsAvailable query the assignment without reading or changing the
 * mask.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Config;
using App.Factories;
using AnimatorExport;
using Execution;
using Localization;

namespace ElvoLia
{
    [System.Serializable]
    internal class ScriptModificationExe : IObjectLocator
    {
        /// <summary>
        /// Returned by GetLabel, which is the value TicketTracker.LoadActions checks against its id
        /// filter.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ExeId_SME")]
        [SerializeField]
        internal string ExeId;
        [Newtonsoft.Json.JsonProperty("OperationType_SME")]
        [SerializeField]
        internal OperationType OperationType;
        [Newtonsoft.Json.JsonProperty("CompletedExecutionPhases_SME")]
        [SerializeField]
        internal int CompletedExecutionPhases;

        [Newtonsoft.Json.JsonProperty("ScriptAssignment_SME")]
        [SerializeField]
        internal NimbleModifications.ScriptAssignment _scriptAssignment;
        /// <summary>
        /// Unity data saved under the field name _scriptReferenceAssignments still loads into this
        /// field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_scriptReferenceAssignments")]
        [Newtonsoft.Json.JsonProperty("ScriptMemberAssignments_SME")]
        [SerializeField]
        internal List<Interactors.ScriptMemberSetup> _scriptMemberAssignments;


        /// <summary>
        /// The operations for script module.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        internal IReadOnlyList<IModificationHandler> NimbleAssignments => new List<IModificationHandler> { _scriptAssignment };

        /// <summary>
        /// Only a ScriptAssignment is accepted. Any other handler, including null, throws
        /// ArgumentException and leaves the current assignment unchanged.
        /// </summary>
        internal void SetAssignment(IModificationHandler nimbleAssignment)
        {
            if (nimbleAssignment is NimbleModifications.ScriptAssignment scriptAssignment)
            {
                _scriptAssignment = scriptAssignment;
                return;
            }

            throw new System.ArgumentException(StringTable.Zq());
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        internal bool ClearAssignment()
        {
            _scriptAssignment = null;
            return true;
        }

        /// <summary>
        /// A new instance gets a new GUID as ExeId and starts with no phases completed.
        /// </summary>
        internal ScriptModificationExe(OperationType operationType, ScriptModification scriptModification)
        {
            ExeId = System.Guid.NewGuid().ToString();
            OperationType = operationType;
            CompletedExecutionPhases = 0;

            // The assignment is built enabled only for MODIFY and CREATE; any other operation type
            // builds it disabled.
            bool enabled = operationType == OperationType.MODIFY || operationType == OperationType.CREATE;

            _scriptAssignment = new NimbleModifications.ScriptAssignment(scriptModification, enabled);
            _scriptMemberAssignments = new List<Interactors.ScriptMemberSetup>();
        }

        [Newtonsoft.Json.JsonConstructor]
        internal ScriptModificationExe([Newtonsoft.Json.JsonProperty("ExeId_SME")] string exeId,
                                       [Newtonsoft.Json.JsonProperty("OperationType_SME")] int operationType,
                                       [Newtonsoft.Json.JsonProperty("ScriptAssignment_SME")] NimbleModifications.ScriptAssignment scriptAssignment,
                                       [Newtonsoft.Json.JsonProperty("ScriptMemberAssignments_SME")] List<Interactors.ScriptMemberSetup> scriptMemberAssignments)
        {
            ExeId = exeId;
            OperationType = (OperationType)operationType;
            CompletedExecutionPhases = 0;

            // The script assignment is stored as read, while a missing member list is replaced by
            // an empty one.
            _scriptAssignment = scriptAssignment;
            _scriptMemberAssignments = scriptMemberAssignments ?? new List<Interactors.ScriptMemberSetup>();
        }

        /// <summary>
        /// Keeps the same ExeId and completed phases and builds a new ScriptAssignment from the
        /// other's. The member setups go into a new list, so adding or removing entries here does
        /// not change other's list. other must not be null, since its members are read directly.
        /// </summary>
        internal ScriptModificationExe(ScriptModificationExe other)
        {
            ExeId = other.ExeId;
            OperationType = other.OperationType;
            CompletedExecutionPhases = other.CompletedExecutionPhases;

            _scriptAssignment = new NimbleModifications.ScriptAssignment(other._scriptAssignment);
            _scriptMemberAssignments = other._scriptMemberAssignments != null
                ? new List<Interactors.ScriptMemberSetup>(other._scriptMemberAssignments)
                : new List<Interactors.ScriptMemberSetup>();
        }

        /// <summary>
        /// Checks if the given phase is currently set in CompletedExecutionPhases.
        /// Returns true if the phase has been completed.
        /// </summary>
        private bool HasPhase(Capabilities phase)
        {
            // Example: with a completed mask of 0b0111, phase 4 gives 0b0100 == 0b0100, so true;
            // phase 8 gives 0, so false.
            return (CompletedExecutionPhases & (int)phase) == (int)phase;
        }


        /// <summary>
        /// Determines if the specified execution phase should currently be executed.
        /// A phase should execute when:
        /// 1. It is a single phase (a power of 2).
        /// 2. It has not been completed yet.
        /// 3. All earlier phases have been completed.
        /// </summary>
        public bool CanHandleCommand(Capabilities phase)
        {
            // Example: for phase 4, 4 & 3 is 0, so it is a single bit, and the lower mask 3 needs
            // both lower bits set: completed 0b011 passes and 0b001 fails. For value 6, 6 & 5 is
            // 4, so it is rejected as a combined flag.
            int phaseValue = (int)phase;

            // Invalid, none or combined phases should never execute.
            if (phaseValue <= 0 || (phaseValue & (phaseValue - 1)) != 0)
            {
                return false;
            }

            // If this exact phase has already been completed, it should not execute again.
            if (HasPhase(phase))
            {
                return false;
            }

            // All lower phases must be completed.
            int previousPhasesMask = phaseValue - 1;

            return (CompletedExecutionPhases & previousPhasesMask) == previousPhasesMask;
        }

        /// <summary>
        /// Marks an execution phase as completed for this exe.
        /// </summary>
        public void HandleCommand(Capabilities phase)
        {
            // This is a bitwise OR, so repeating a call changes nothing and a combined flag marks
            // several phases at once. It does no order check itself, so callers check
            // CanHandleCommand first.
            CompletedExecutionPhases |= (int)phase;
        }

        /// <summary>
        /// Clears all completed execution phases for this exe.
        /// </summary>
        public void Reset()
        {
            // After a reset, only the lowest phase passes CanHandleCommand again.
            CompletedExecutionPhases = 0;
        }

        #region NimbleCycle Methods

        string IObjectLocator.GetLabel()
        {
            return ExeId;
        }

        /// <summary>
        /// Each assignment is applied with a context whose target id and object name stay null,
        /// because this exe is not an ObjectModificationExe. The result code is 2002 if any
        /// application reported SCRIPT_MODIFIED and 2000 otherwise, and the phase is marked done in
        /// both cases.
        /// </summary>
        OperationResult IObjectLocator.FindEntry(TicketTracker phase)
        {
            if (!CanHandleCommand(Capabilities.Text))
                return OperationResult.Rejected;

            var expanded = false;
            foreach (var op in NimbleAssignments)
            {
                // owner unknown at exe level; use ownerless execution context.
                var result = op.Apply(new ExecutionContext(null, this, phase.GetRegistry(), phase.GetTicket()));
                if (result == NimbleModifications.ModificationResult.SCRIPT_MODIFIED)
                    expanded = true;
            }

            HandleCommand(Capabilities.Text);
            return new OperationResult(expanded ? 2002 : 2000, false, true);
        }

        /// <summary>
        /// This and the following phase methods up to CreateEntry do no work of their own. Each
        /// only enforces turn order and records its flag, so that later phases, which need all
        /// lower bits set, can run.
        /// </summary>
        OperationResult IObjectLocator.LoadEntry(TicketTracker phase, bool fromResume)
        {
            if (!CanHandleCommand(Capabilities.Markup))
                return OperationResult.Rejected;

            HandleCommand(Capabilities.Markup);
            return OperationResult.Succeeded;
        }

        (UnityEngine.GameObject, OperationResult) IObjectLocator.FindEntryWithObject(TicketTracker phase, bool fromResume)
        {
            if (!CanHandleCommand(Capabilities.Image))
                return (null, OperationResult.Rejected);

            HandleCommand(Capabilities.Image);
            return (null, OperationResult.Succeeded);
        }

        (UnityEngine.GameObject, OperationResult) IObjectLocator.ResolveEntryWithObject(TicketTracker phase, bool fromResume)
        {
            if (!CanHandleCommand(Capabilities.Audio))
                return (null, OperationResult.Rejected);

            HandleCommand(Capabilities.Audio);
            return (null, OperationResult.Succeeded);
        }

        OperationResult IObjectLocator.ResolveEntry(TicketTracker phase)
        {
            if (!CanHandleCommand(Capabilities.Video))
                return OperationResult.Rejected;

            HandleCommand(Capabilities.Video);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.TryLoadEntry(TicketTracker phase, bool fromResume)
        {
            if (!CanHandleCommand(Capabilities.Table))
                return OperationResult.Rejected;

            HandleCommand(Capabilities.Table);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.LoadEntryOnly(TicketTracker phase)
        {
            if (!CanHandleCommand(Capabilities.Link))
                return OperationResult.Rejected;

            HandleCommand(Capabilities.Link);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.TryLoadEntryOnly(TicketTracker phase)
        {
            if (!CanHandleCommand(Capabilities.Code))
                return OperationResult.Rejected;

            HandleCommand(Capabilities.Code);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Each non-null member setup is bound against the ticket. The binder's result is ignored,
        /// so a failed bind does not stop the phase. The registry's game objects are refreshed only
        /// after every binding, and then the phase is marked.
        /// </summary>
        OperationResult IObjectLocator.CreateEntry(TicketTracker phase, bool fromResume)
        {
            if (!CanHandleCommand(Capabilities.Embed))
                return OperationResult.Rejected;

            if (_scriptMemberAssignments != null)
            {
                foreach (var scriptReferenceAssignment in _scriptMemberAssignments)
                {
                    if (scriptReferenceAssignment != null)
                        ScriptMemberBinder.TryBindScriptMember(phase.GetTicket(), scriptReferenceAssignment);
                }
            }

            phase.GetTicket().registry.RefreshGameObjects();

            HandleCommand(Capabilities.Embed);

            return OperationResult.Succeeded;
        }

        /// <summary>
        /// Always returns Rejected, without checking or setting any phase flag.
        /// </summary>
        OperationResult IObjectLocator.TryCreateEntry(TicketTracker phase, bool fromResume)
        {
            return OperationResult.Rejected;
        }

        /// <summary>
        /// Runs each assignment through Execute rather than Apply, with no phase check and no flag
        /// set. It returns the same codes as FindEntry: 2002 if any run reported SCRIPT_MODIFIED,
        /// otherwise 2000.
        /// </summary>
        int IObjectLocator.GetEntryCount(TicketTracker phase)
        {
            var ctx = new ExecutionContext(null, this, phase.GetRegistry(), phase.GetTicket());
            var expanded = false;

            foreach (var op in NimbleAssignments)
            {
                if (op.Execute(ctx) == NimbleModifications.ModificationResult.SCRIPT_MODIFIED)
                    expanded = true;
            }

            return expanded ? 2002 : 2000;
        }

        /// <summary>
        /// Always 2000, whatever the state.
        /// </summary>
        int IObjectLocator.CountEntries(TicketTracker phase, bool fromResume)
        {
            return 2000;
        }

        /// <summary>
        /// Returns false when there is no assignment; otherwise the answer comes from the
        /// assignment's CanRevert, given a context with no target id or object name.
        /// </summary>
        bool IObjectLocator.IsEntryEmpty(TicketTracker phase)
        {
            if (_scriptAssignment == null)
                return false;

            var executionContext = new ExecutionContext(null, this, phase.GetRegistry(), phase.GetTicket());

            return ((IModificationHandler)_scriptAssignment).CanRevert(executionContext);
        }

        /// <summary>
        /// Mirrors IsEntryEmpty, but asks CanApply instead.
        /// </summary>
        bool IObjectLocator.IsAvailable(TicketTracker phase)
        {
            if (_scriptAssignment == null)
                return false;

            var executionContext = new ExecutionContext(null, this, phase.GetRegistry(), phase.GetTicket());

            return ((IModificationHandler)_scriptAssignment).CanApply(executionContext);
        }

        string IObjectLocator.GetEntryDescription(TicketTracker phase)
        {
            // NimbleAssignments always holds exactly one element, so the count formatted here is
            // always 1.
            return string.Format(StringTable.Zx(), NimbleAssignments.Count);
        }
        #endregion
    }
}
