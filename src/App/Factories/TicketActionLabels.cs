/*
 * Produces the NimbleActionLabel for one modification step, made of an operation text, a target
 * name, a kind text and a fixed detail string. Each helper switches on the concrete locator type.
 * ObjectModificationExe, ScriptModificationExe and AnimatorControllerModificationExe each get
 * their own case, and any other locator gets a default. Object kind and name are resolved through
 * the ticket's registry, so the results depend on what that registry can find.
 */
using ElvoLia.Tickets;
using UnityEngine;
using UnityEditor;
using ElvoLia;
using ElvoLia.NimbleModifications;

namespace App.Factories
{
    internal static class TicketActionLabels
    {
        internal static NimbleActionLabel BuildActionLabel(Ticket ticket, Execution.IObjectLocator locator)
        {
            OperationType operationType = GetOperationType(locator);
            string operationText = GetOperationText(operationType);
            string kindText = GetKindText(ticket, locator, operationType);
            string targetName = GetTargetName(ticket.registry, locator);
            // The detail is always the same string table value and is not derived from the
            // locator.
            string detail = Localization.StringTable.o();

            return new NimbleActionLabel(operationText, targetName, detail, kindText);
        }

        /// <summary>
        /// Reads the operation from the three known locator types; any other locator is treated as
        /// MODIFY.
        /// </summary>
        private static OperationType GetOperationType(Execution.IObjectLocator locator)
        {
            switch (locator)
            {
                case ObjectModificationExe objExe: return objExe.OperationType;
                case ScriptModificationExe scriptExe: return scriptExe.OperationType;
                case AnimatorControllerModificationExe animExe: return animExe.OperationType;
                default: return OperationType.MODIFY;
            }
        }

        /// <summary>
        /// Maps the operation to its text. DELETE and DELETE_AFTER_CUT share one label, and any
        /// other value uses a fallback.
        /// </summary>
        private static string GetOperationText(OperationType operationType)
        {
            switch (operationType)
            {
                case OperationType.CREATE:
                    return TicketProcessing.GlobalState.Text117;
                case OperationType.MODIFY:
                    return TicketProcessing.GlobalState.Text119;
                case OperationType.DELETE:
                case OperationType.DELETE_AFTER_CUT:
                    return TicketProcessing.GlobalState.Text121;
                default:
                    return Localization.StringTable.Tg();
            }
        }

        /// <summary>
        /// For CREATE, the kind comes from the requested settings, and a prefab flag of True gives
        /// the prefab text. For MODIFY and the delete operations, the existing object is looked up
        /// and PrefabUtility decides, with Regular and Variant assets counting as prefabs.
        /// </summary>
        private static string GetKindText(Ticket ticket, Execution.IObjectLocator locator, OperationType operationType)
        {
            switch (operationType)
            {
                case OperationType.CREATE:
                    switch (locator)
                    {
                        case ObjectModificationExe objExe:
                            return objExe.ObjectSettings.IsPrefab == BooleanSetState.True ?
                                TicketProcessing.GlobalState.Text19 :
                                TicketProcessing.GlobalState.Text17;

                        case ScriptModificationExe _:
                            return TicketProcessing.GlobalState.Text18;

                        case AnimatorControllerModificationExe _:
                            return TicketProcessing.GlobalState.Text20;

                        default:
                            return TicketProcessing.GlobalState.Text17;
                    }

                case OperationType.MODIFY:
                case OperationType.DELETE:
                case OperationType.DELETE_AFTER_CUT:
                    switch (locator)
                    {
                        case ObjectModificationExe objExe:
                            // A null target ID, or an object the registry cannot find, falls back
                            // to the plain object text rather than the prefab text.
                            if (objExe.TargetObjectId != null)
                            {
                                var go = ticket.registry.GameObjectRegistry.FindObjectById(objExe.TargetObjectId, Direction.Forward);

                                if (go != null)
                                {
                                    var type = PrefabUtility.GetPrefabAssetType(go);

                                    return (type == PrefabAssetType.Regular || type == PrefabAssetType.Variant) ?
                                        TicketProcessing.GlobalState.Text19 :
                                        TicketProcessing.GlobalState.Text17;
                                }
                            }
                            return TicketProcessing.GlobalState.Text17;

                        case ScriptModificationExe _:
                            return TicketProcessing.GlobalState.Text18;

                        case AnimatorControllerModificationExe _:
                            return TicketProcessing.GlobalState.Text20;

                        default:
                            return TicketProcessing.GlobalState.Text17;
                    }

                default:
                    return TicketProcessing.GlobalState.Text17;
            }
        }

        /// <summary>
        /// Object steps use GetObjectTargetName. Scripts use the first assignment's name without
        /// its extension. Animator controllers use the file name or, failing that, the raw
        /// controller ID.
        /// </summary>
        private static string GetTargetName(NimbleRegistry registry, Execution.IObjectLocator locator)
        {
            switch (locator)
            {
                case ObjectModificationExe objExe:
                    return GetObjectTargetName(registry, objExe);

                case ScriptModificationExe scriptExe:
                    // Only the first assignment is read; if it is not a ScriptAssignment, a
                    // fallback string is returned.
                    var assignment = scriptExe.NimbleAssignments[0] as ScriptAssignment;
                    if (assignment != null)
                    {
                        return App.AssetPaths.AssetPathManager.StripExtension(assignment.Name);
                    }

                    return Localization.StringTable.Wa();

                case AnimatorControllerModificationExe animExe:
                    // An entry that is missing, or whose path is empty or whitespace, falls back
                    // to the controller ID itself.
                    var entry = registry.FileRegistry.GetById(animExe.TargetAnimatorControllerId);
                    if (entry != null && !string.IsNullOrWhiteSpace(entry.FullFilePath))
                    {
                        return System.IO.Path.GetFileNameWithoutExtension(entry.FullFilePath);
                    }

                    return animExe.TargetAnimatorControllerId;

                default:
                    return Localization.StringTable.Tg();
            }
        }

        /// <summary>
        /// For operations on an existing object, the live object's name wins. CREATE and
        /// DELETE_AFTER_CUT skip the lookup and use the name in ObjectSettings. A failed lookup
        /// also falls through to that name, and an empty name gives a fallback string.
        /// </summary>
        private static string GetObjectTargetName(NimbleRegistry registry, ObjectModificationExe modification)
        {
            if (modification.OperationType != OperationType.CREATE && modification.OperationType != OperationType.DELETE_AFTER_CUT)
            {
                // Logs the ID being looked up; a miss is logged in detail below before falling
                // through to the settings name.
                TicketProcessing.Logger.LogFlagged(Localization.StringTable.WB() + modification.TargetObjectId, false);

                var sceneObject = registry.FindGameObject(modification.TargetObjectId, Direction.Forward);
                if (sceneObject != null)
                {
                    return sceneObject.name;
                }
                else
                {
                    TicketProcessing.Logger.LogDetail(Localization.StringTable.Wb() + modification.TargetObjectId);
                }
            }

            if (string.IsNullOrEmpty(modification.ObjectSettings.Name))
            {
                return Localization.StringTable.qa();
            }

            return modification.ObjectSettings.Name;
        }
    }
}
