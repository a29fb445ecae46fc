/*
 * Editor helpers for object modifications. One clears the prefab flag when terrain assignments are
 * present. The other runs a named assignment's Revert on a temporary object that copies the
 * target's local transform, then writes that transform back onto the target as an undoable change.
 */
using System.Collections.Generic;
using App.AssetPaths;
using Execution;
using ElvoLia;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;

namespace AnimatorExport
{
    internal static class ObjectModificationApplier
    {
        /// <summary>
        /// Leaves the settings untouched unless NimbleAssignments holds at least one
        /// TerrainAssignment.
        /// </summary>
        internal static void DisablePrefabForTerrain(ObjectModificationExe modification)
        {
            if (!System.Linq.Enumerable.Any(System.Linq.Enumerable.OfType<TerrainAssignment>(modification.NimbleAssignments)))
            {
                return;
            }
            modification.ObjectSettings.IsPrefab = BooleanSetState.False;
            TicketProcessing.Logger.LogDetail(Localization.StringTable.wV());
        }
        internal static void ApplyComponentAssignments(GameObject target, List<ComponentAssignment> assignments, IObjectLocator locator, AssetPathManager assetPaths, Ticket ticket)
        {
            if (assignments == null || assignments.Count == 0 || target == null)
            {
                return;
            }

            GameObject pieceRoot = new GameObject();
            pieceRoot.transform.localPosition = target.transform.localPosition;
            pieceRoot.transform.localRotation = target.transform.localRotation;
            pieceRoot.transform.localScale = target.transform.localScale;

            // Only the first assignment whose name matches, ignoring case, is used; the rest of
            // the list is ignored.
            var renderAssignment = assignments.Find(x => x != null && !string.IsNullOrWhiteSpace(x.Name) && x.Name.Equals(Localization.StringTable.Cm(), System.StringComparison.OrdinalIgnoreCase));
            if (renderAssignment == null)
            {
                Object.DestroyImmediate(pieceRoot);
                return;
            }
            ((IModificationHandler)renderAssignment).Revert(new ExecutionContext(pieceRoot, locator, assetPaths, ticket));
            // Clears undo entries recorded against the scratch object, which is destroyed at the
            // end of the method.
            Undo.ClearUndo(pieceRoot);

            // Recorded before the three writes so that they can be undone.
            ObjectUtility.RecordUndo(target.transform, Localization.StringTable.wv());
            target.transform.localPosition = pieceRoot.transform.localPosition;
            target.transform.localRotation = pieceRoot.transform.localRotation;
            target.transform.localScale = pieceRoot.transform.localScale;

            Object.DestroyImmediate(pieceRoot);
        }
    }
}
