/*
 * Wraps one animator controller assignment in a serializable execution step whose phases run in a
 * fixed order, tracked as bits in an integer mask. Each IObjectLocator phase method first asks
 * CanHandleCommand for its single Capabilities flag. That check passes only when the flag is not
 * yet set and every lower-valued bit already is, so phases complete in ascending flag order. The
 * method then sets the flag. Only the Text phase (FindEntry) does real work: it opens an undo
 * group on the controller, applies the assignment and records the undo index. CountEntries later
 * reverts to the earliest recorded index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEditor.Animations;
using Execution;
using AnimatorExport;
using App.Factories;
using App.AssetPaths;
using Localization;

namespace ElvoLia
{
    /// <summary>
    /// Each serialized member carries an _ACME-suffixed JSON name, which the JSON constructor's
    /// parameters must match.
    /// </summary>
    [Serializable]
    internal class AnimatorControllerModificationExe : IObjectLocator
    {
        /// <summary>
        /// The main constructor sets this to a new GUID. It is returned as the locator label and
        /// appended to the undo group name in FindEntry.
        /// </summary>
        [JsonProperty("ExeId_ACME")]
        [SerializeField]
        internal string ExeId;

        [JsonProperty("OperationType_ACME")]
        [SerializeField]
        internal OperationType OperationType;

        /// <summary>
        /// Bitmask of finished phases, one bit per Capabilities flag, read by CanHandleCommand and
        /// set by HandleCommand.
        /// </summary>
        [JsonProperty("CompletedExecutionPhases_ACME")]
        [SerializeField]
        internal int CompletedExecutionPhases;

        /// <summary>
        /// Undo group indices recorded by FindEntry, used by CountEntries to revert.
        /// </summary>
        [JsonProperty("UndoGroupIndices_ACME")]
        [SerializeField]
        internal List<int> UndoGroupIndices;

        [JsonProperty("TargetAnimatorControllerId_ACME")]
        [SerializeField]
        internal string TargetAnimatorControllerId;

        [JsonProperty("AnimatorControllerAssetPath_ACME")]
        [SerializeField]
        internal string AnimatorControllerAssetPath;

        [JsonProperty("AnimatorControllerAssignment_ACME")]
        [SerializeField]
        internal NimbleModifications.AnimatorControllerAssignment _animatorControllerAssignment;

        /// <summary>
        /// Builds a new one-element list on every access; the element is null after the assignment
        /// has been cleared.
        /// </summary>
        [JsonIgnore]
        internal IReadOnlyList<IModificationHandler> NimbleAssignments => new List<IModificationHandler>
            { _animatorControllerAssignment };

        internal void SetAssignment(IModificationHandler nimbleAssignment)
        {
            // Only the AnimatorControllerAssignment type is accepted; any other handler, including
            // null, throws.
            if (nimbleAssignment is NimbleModifications.AnimatorControllerAssignment anim)
            {
                _animatorControllerAssignment = anim;
                return;
            }
            throw new ArgumentException(StringTable.InvalidAssignmentAddAttemptException());
        }

        /// <summary>
        /// Drops the assignment and returns true. Afterwards FindEntry and GetEntryCount return
        /// NoAssignmentCode, and IsEntryEmpty and IsAvailable return false.
        /// </summary>
        internal bool GetLabel()
        {
            _animatorControllerAssignment = null;
            return true;
        }

        /// <summary>
        /// OperationType is fixed here, at construction. If no controller loads from the path at
        /// this moment, the step is marked as creating one. Otherwise it is marked as modifying
        /// an asset that already exists.
        /// </summary>
        internal AnimatorControllerModificationExe(string targetAnimatorControllerId, 
            string animatorControllerAssetPath, Animations.AnimatorControllerModification animatorControllerModification)
        {
            ExeId = Guid.NewGuid().ToString();
            OperationType = AssetDatabase.LoadAssetAtPath<AnimatorController>(
                    AssetPathManager.ToAssetPath(animatorControllerAssetPath)) == null
                ? OperationType.CREATE
                : OperationType.MODIFY;
            CompletedExecutionPhases = 0;
            UndoGroupIndices = new List<int>();

            TargetAnimatorControllerId = targetAnimatorControllerId;
            // A null path becomes empty, which makes FindEntry skip loading an asset and open the
            // undo group with a null target.
            AnimatorControllerAssetPath = animatorControllerAssetPath ?? string.Empty;

            _animatorControllerAssignment = new NimbleModifications.AnimatorControllerAssignment(
                TargetAnimatorControllerId, animatorControllerModification
            );
        }

        /// <summary>
        /// Used by Newtonsoft.Json when deserializing; the integer operation type is cast straight
        /// to the enum, and a missing undo list becomes empty.
        /// </summary>
        [JsonConstructor]
        internal AnimatorControllerModificationExe(
            [JsonProperty("ExeId_ACME")] string exeId,
            [JsonProperty("OperationType_ACME")] int operationType,
            [JsonProperty("UndoGroupIndices_ACME")]
            List<int> undoGroupIndices,
            [JsonProperty("TargetAnimatorControllerId_ACME")]
            string targetAnimatorControllerId,
            [JsonProperty("AnimatorControllerAssetPath_ACME")]
            string animatorControllerAssetPath,
            [JsonProperty("AnimatorControllerAssignment_ACME")]
            NimbleModifications.AnimatorControllerAssignment animatorControllerAssignment)
        {
            ExeId = exeId;
            OperationType = (OperationType)operationType;
            CompletedExecutionPhases = 0;
            UndoGroupIndices = undoGroupIndices ?? new List<int>();

            TargetAnimatorControllerId = targetAnimatorControllerId;
            AnimatorControllerAssetPath = animatorControllerAssetPath ?? string.Empty;
            _animatorControllerAssignment = animatorControllerAssignment;
        }

        /// <summary>
        /// Copies into a new undo index list and builds a new assignment from the original's, so
        /// adding indices to the copy leaves the original's list unchanged.
        /// </summary>
        internal AnimatorControllerModificationExe(AnimatorControllerModificationExe original)
        {
            ExeId = original.ExeId;
            OperationType = original.OperationType;
            CompletedExecutionPhases = original.CompletedExecutionPhases;
            UndoGroupIndices = original.UndoGroupIndices != null
                ? new List<int>(original.UndoGroupIndices)
                : new List<int>();

            TargetAnimatorControllerId = original.TargetAnimatorControllerId;
            AnimatorControllerAssetPath = original.AnimatorControllerAssetPath ?? string.Empty;
            _animatorControllerAssignment = original._animatorControllerAssignment != null
                ? new NimbleModifications.AnimatorControllerAssignment(original._animatorControllerAssignment)
                : null;
        }

        private bool Completed(Capabilities value)
        {
            // True only when every bit of value is already set in the mask.
            return ((CompletedExecutionPhases & (int)value) == (int)value);
        }

        /// <summary>
        /// Accepts a single flag only if it is unfinished and every lower bit is finished. Example:
        /// for flag 4, the mask must contain 1 and 2 but not 4.
        /// </summary>
        public bool CanHandleCommand(Capabilities value)
        {
            var intValue = (int)value;
            // Rejects zero, negatives and values with more than one bit. Example: 6 & 5 = 4, which
            // is not zero, so 6 is rejected.
            if (intValue <= 0 || (intValue & (intValue - 1)) != 0)
            {
                return false;
            }

            if (Completed(value))
            {
                return false;
            }

            // For a single-bit value, value minus one sets every lower bit. Example: 8 - 1 = 7
            // covers flags 1, 2 and 4.
            var earlierPhasesCompleteValue = intValue - 1;
            return ((CompletedExecutionPhases & earlierPhasesCompleteValue) == earlierPhasesCompleteValue);
        }

        public void HandleCommand(Capabilities value)
        {
            // Sets the bit with no ordering check; setting a bit twice has no further effect.
            CompletedExecutionPhases |= (int)value;
        }

        public void Reset()
        {
            // Clears phase progress only; recorded undo indices are kept.
            CompletedExecutionPhases = 0;
        }

        string IObjectLocator.GetLabel()
        {
            return ExeId;
        }

        OperationResult IObjectLocator.FindEntry(TicketTracker requester)
        {
            // Text phase: opens an undo group named from the string table plus ExeId, targeting
            // the controller at the stored path when it loads.
            if (!CanHandleCommand(Capabilities.Text))
            {
                return OperationResult.Rejected;
            }

            AnimatorController targetAsset = null;
            if (!string.IsNullOrEmpty(AnimatorControllerAssetPath))
            {
                targetAsset = AssetDatabase.LoadAssetAtPath<AnimatorController>(
                    AssetPathManager.ToAssetPath(AnimatorControllerAssetPath));
            }

            var resultIndex =
                ObjectUtility.BeginUndoGroup(
                    $"{StringTable.WriteToAnimatorControllerUndoLabel()}{ExeId}", 
                    targetAsset);

            // Without an assignment the undo index is still recorded, but the Text bit stays
            // unset, so later phases stay blocked.
            if (_animatorControllerAssignment == null)
            {
                TryPushingUndoGroupIndex(resultIndex);
                return new OperationResult(OperationResult.NoAssignmentCode);
            }

            _animatorControllerAssignment.Apply(new ExecutionContext(null, this, requester.GetRegistry(), requester.GetTicket()));
            // The index is recorded and the phase marked only after Apply returns; if Apply
            // throws, neither happens.
            TryPushingUndoGroupIndex(resultIndex);
            HandleCommand(Capabilities.Text);
            return OperationResult.Succeeded;
        }

        /// <summary>
        /// This and the following phase methods do no work of their own; each only enforces its
        /// place in the order and sets its bit.
        /// </summary>
        OperationResult IObjectLocator.LoadEntry(TicketTracker requester, bool batchMode)
        {
            if (!CanHandleCommand(Capabilities.Markup))
            {
                return OperationResult.Rejected;
            }

            HandleCommand(Capabilities.Markup);
            return OperationResult.Succeeded;
        }

        (GameObject, OperationResult) IObjectLocator.FindEntryWithObject(TicketTracker requester, bool batchMode)
        {
            if (!CanHandleCommand(Capabilities.Image))
            {
                return (null, OperationResult.Rejected);
            }

            HandleCommand(Capabilities.Image);
            return (null, OperationResult.Succeeded);
        }

        (GameObject, OperationResult) IObjectLocator.ResolveEntryWithObject(TicketTracker requester, bool batchMode)
        {
            if (!CanHandleCommand(Capabilities.Audio))
            {
                return (null, OperationResult.Rejected);
            }

            HandleCommand(Capabilities.Audio);
            return (null, OperationResult.Succeeded);
        }

        OperationResult IObjectLocator.ResolveEntry(TicketTracker requester)
        {
            if (!CanHandleCommand(Capabilities.Video))
            {
                return OperationResult.Rejected;
            }

            HandleCommand(Capabilities.Video);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.TryLoadEntry(TicketTracker requester, bool batchMode)
        {
            if (!CanHandleCommand(Capabilities.Table))
            {
                return OperationResult.Rejected;
            }

            HandleCommand(Capabilities.Table);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.LoadEntryOnly(TicketTracker requester)
        {
            if (!CanHandleCommand(Capabilities.Link))
            {
                return OperationResult.Rejected;
            }

            HandleCommand(Capabilities.Link);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.TryLoadEntryOnly(TicketTracker requester)
        {
            if (!CanHandleCommand(Capabilities.Code))
            {
                return OperationResult.Rejected;
            }

            HandleCommand(Capabilities.Code);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.CreateEntry(TicketTracker requester, bool batchMode)
        {
            if (!CanHandleCommand(Capabilities.Embed))
            {
                return OperationResult.Rejected;
            }

            HandleCommand(Capabilities.Embed);
            return OperationResult.Succeeded;
        }

        OperationResult IObjectLocator.TryCreateEntry(TicketTracker requester, bool batchMode)
        {
            // Always rejected and never sets its flag; because CanHandleCommand needs all lower
            // bits, phases with higher flag values depend on this.
            return OperationResult.Rejected;
        }

        /// <summary>
        /// Returns a status code rather than a count: the assignment executes, then its flags
        /// reset.
        /// </summary>
        int IObjectLocator.GetEntryCount(TicketTracker requester)
        {
            if (_animatorControllerAssignment == null) return OperationResult.NoAssignmentCode;

            var data = new ExecutionContext(null, this, requester.GetRegistry(), requester.GetTicket());
            _animatorControllerAssignment.Execute(data);
            _animatorControllerAssignment.ResetFlags();

            return OperationResult.PassCode;
        }

        int IObjectLocator.CountEntries(TicketTracker requester, bool batchMode)
        {
            // Passes the smallest recorded index to RevokeUndo. Example: with indices 12 and 15 it
            // reverts to 12. Phase bits are not cleared.
            if (UndoGroupIndices is { Count: > 0 })
            {
                ObjectUtility.RevokeUndo(UndoGroupIndices.Min());
            }
            
            if (UndoGroupIndices is { Count: > 0 })
            {
                UndoGroupIndices.Clear();
            }

            return OperationResult.PassCode;
        }

        private void TryPushingUndoGroupIndex(int undoIndex)
        {
            // Negative indices are ignored, so neither the undo event nor the list sees them.
            if (undoIndex < 0)
            {
                return;
            }

            ObjectUtility.PushUndoGroupEvent(undoIndex);
            (UndoGroupIndices ??= new List<int>()).Add(undoIndex);
        }

        bool IObjectLocator.IsEntryEmpty(TicketTracker requester)
        {
            // No assignment means nothing to revert, so this reports false.
            if (_animatorControllerAssignment == null) return false;
            var data = new ExecutionContext(null, this, requester.GetRegistry(), requester.GetTicket());
            return _animatorControllerAssignment.CanRevert(data);
        }

        bool IObjectLocator.IsAvailable(TicketTracker requester)
        {
            if (_animatorControllerAssignment == null) return false;
            var data = new ExecutionContext(null, this, requester.GetRegistry(), requester.GetTicket());
            return _animatorControllerAssignment.CanApply(data);
        }

        /// <summary>
        /// The controller id is framed by localized text from the string table.
        /// </summary>
        string IObjectLocator.GetEntryDescription(TicketTracker requester) => $"{StringTable.ExecutionUnitNounStart()}{TargetAnimatorControllerId}{StringTable.ExecutionUnitNounEnd()}";
    }
}
