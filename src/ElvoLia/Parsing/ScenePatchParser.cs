/*
 * Turns scene patch data (a tree of changes, each with a target id, loose JSON properties and
 * component entries) into a flat list of object modification records. The public entry point walks
 * the tree depth first; each change becomes one record holding its operation type, object settings
 * read from the properties, and component or script assignments. Children inherit their parent's
 * target id as a fallback parent. Parsing also has a side effect: any block found in a change's
 * properties is registered in the ticket's registry. The JSON readers are lenient, accepting alias
 * keys, string or object shapes, and string booleans, and writing numbers in invariant-culture
 * form.
 */
using AnimatorExport;
using App.AssetPaths;
using Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia.Assets;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Parsing
{
    internal static class ScenePatchParser
    {
        /// <summary>
        /// Returns an empty list, never null, when the patch, its change list, or the list's
        /// contents are missing. Records appear in pre-order: each root change is followed by all
        /// of its descendants before the next root.
        /// </summary>
        internal static List<ObjectModificationExe> ParseObjectModificationExes(Ticket ticket, ScenePatchData? scenePatch)
        {
            List<ObjectModificationExe> exes = new List<ObjectModificationExe>();

            if (scenePatch?.Changes == null || scenePatch.Changes.Count == 0)
                return exes;

            foreach (ScenePatchChangeData rootChange in scenePatch.Changes)
                ParseChangeFlat(ticket, rootChange, string.Empty, exes);

            return exes;
        }

        private static void ParseChangeFlat(Ticket ticket, ScenePatchChangeData change, string parentTargetId, List<ObjectModificationExe> exes)
        {
            // The parent's record is added before its children are visited. That keeps a parent
            // ahead of its children in the output list.
            ObjectModificationExe? currentModificationExe = ParseChange(ticket, change, parentTargetId);
            if (currentModificationExe != null)
                exes.Add(currentModificationExe);

            if (change?.Children == null || change.Children.Count == 0)
                return;

            // If the parent was skipped (null change or no target id), its children get an empty
            // inherited parent rather than a grandparent's id.
            string nextParentTarget = currentModificationExe?.TargetObjectId ?? string.Empty;
            foreach (ScenePatchChangeData child in change.Children)
                ParseChangeFlat(ticket, child, nextParentTarget, exes);
        }

        private static ObjectModificationExe? ParseChange(Ticket ticket, ScenePatchChangeData change, string parentTargetId)
        {
            if (change == null)
                return null;

            // The operation type is settled in three steps. First the action string sets it. Then
            // a truthy "delete" property upgrades it to DELETE, unless it is already
            // DELETE_AFTER_CUT. Last, a DELETE whose properties parse as a block with cut-into
            // targets becomes DELETE_AFTER_CUT. Example: action "create" with properties
            // {"delete":"True"} becomes DELETE.
            OperationType operationType = ParseOperationType(change.Action);

            if (operationType != OperationType.DELETE_AFTER_CUT && TryGetBool(change.Properties, "delete", out bool deleteFlag) && deleteFlag)
                operationType = OperationType.DELETE;

            // This runs after the delete-flag step, so a property-driven delete can also end up as
            // DELETE_AFTER_CUT.
            if (operationType == OperationType.DELETE && HasCutIntoTargets(change.Properties))
                operationType = OperationType.DELETE_AFTER_CUT;

            string targetId = ResolveTargetId(change, operationType);
            // A change without a target id yields no record. Its children are still visited, but
            // with an empty inherited parent.
            if (string.IsNullOrWhiteSpace(targetId))
            {
                Logger.LogDetail("ScenePatchParser: Skipping change because target id was missing.");
                return null;
            }

            ObjectSettings settings = ParseObjectSettings(change);

            // If the settings name ended up blank, the change's own name is used again (trimmed),
            // or else an empty string. This keeps Name non-null.
            if (string.IsNullOrWhiteSpace(settings.Name))
                settings.Name = !string.IsNullOrWhiteSpace(change.Name) ? change.Name.Trim() : string.Empty;

            // The inherited parent applies only when neither the change's ParentId nor a "parent"
            // property supplied one. An explicit parent always wins over tree position.
            if (string.IsNullOrWhiteSpace(settings.ParentID) && !string.IsNullOrWhiteSpace(parentTargetId))
                settings.ParentID = parentTargetId;

            ObjectModificationExe modificationExe = new ObjectModificationExe(targetId, settings, operationType);
            // Assignments are added in the order ParseAssignments returns them: the Transform
            // assignment first, if any, then components in their listed order.
            List<IModificationHandler> assignments = ParseAssignments(ticket, change);
            foreach (IModificationHandler assignment in assignments)
                modificationExe.AddAssignment(assignment);

            return modificationExe;
        }

        /// <summary>
        /// Matching ignores case and surrounding whitespace. An empty, unknown or missing action
        /// falls back to MODIFY, so "Create " yields CREATE and "rename" yields MODIFY.
        /// </summary>
        private static OperationType ParseOperationType(string? action)
        {
            string normalized = NormalizeToken(action);

            return normalized switch
            {
                "delete_after_cut" or "deleteaftercut" => OperationType.DELETE_AFTER_CUT,
                "delete" or "remove" => OperationType.DELETE,
                "create" => OperationType.CREATE,
                "modify" or "update" => OperationType.MODIFY,
                _ => OperationType.MODIFY
            };
        }

        /// <summary>
        /// True only when the properties parse as a block whose CutIntoTargetObjects list has at
        /// least one entry. A missing list or a failed parse counts as false.
        /// </summary>
        private static bool HasCutIntoTargets(JObject? properties)
        {
            if (properties == null)
                return false;

            if (!BlockJsonParser.ParseBlock(properties, out NimbleBlock? block) || block == null)
                return false;

            return block.CutIntoTargetObjects != null && block.CutIntoTargetObjects.Count > 0;
        }

        /// <summary>
        /// Returns the trimmed TargetId, or an empty string when it is null or whitespace. The
        /// caller treats an empty result as a reason to skip the change.
        /// </summary>
        private static string ResolveTargetId(ScenePatchChangeData change, OperationType operationType)
        {
            if (change == null)
                return string.Empty;

            if (!string.IsNullOrWhiteSpace(change.TargetId))
                return change.TargetId.Trim();

            return string.Empty;
        }

        /// <summary>
        /// Later assignments override earlier ones. For example, the change's Name is replaced by a
        /// "name" property, and the change's ParentId is replaced by a valid "parent" property.
        /// Settings whose keys are absent keep the defaults of a new ObjectSettings.
        /// </summary>
        private static ObjectSettings ParseObjectSettings(ScenePatchChangeData change)
        {
            ObjectSettings settings = new ObjectSettings();
            if (change == null)
                return settings;

            if (!string.IsNullOrWhiteSpace(change.Name))
                settings.Name = change.Name.Trim();

            if (!string.IsNullOrWhiteSpace(change.ParentId))
                settings.ParentID = change.ParentId.Trim();

            JObject? properties = change.Properties;
            if (properties == null)
                return settings;

            if (JsonTokenReader.TryGetString(properties, "name", out string value))
                settings.Name = value;

            if (JsonTokenReader.TryGetString(properties, "tag", out string tagValue))
                settings.Tag = tagValue;

            if (TryGetLayer(properties, out string layerValue))
                settings.Layer = layerValue;

            // "activeSelf" takes precedence. "active" is read only when "activeSelf" is absent or
            // is not a boolean or boolean string.
            if (TryGetBool(properties, "activeSelf", out bool activeSelf))
                settings.Active = activeSelf ? BooleanSetState.True : BooleanSetState.False;
            else if (TryGetBool(properties, "active", out bool activeAlias))
                settings.Active = activeAlias ? BooleanSetState.True : BooleanSetState.False;

            // The three aliases are tried in order, and the first one that reads as a boolean
            // wins. An unparseable "prefab" value does not block the "isPrefab" or "is_prefab"
            // keys.
            if (TryGetBool(properties, "prefab", out bool prefabValue) || TryGetBool(properties, "isPrefab", out prefabValue) || TryGetBool(properties, "is_prefab", out prefabValue))
                settings.IsPrefab = prefabValue ? BooleanSetState.True : BooleanSetState.False;

            if (TryGetSourceSettings(properties, out ObjectSourceSettings? sourceSettings))
                settings.SetSource(sourceSettings.ID, sourceSettings.WithoutChildren);

            if (TryGetBool(properties, "focus", out bool focusValue))
                settings.Focus = focusValue;

            if (TryGetParentId(properties, out string? parentId))
                settings.ParentID = parentId;

            if (TryParsePlacement(properties, out ObjectPlacementSettings? placementSettings))
                settings.Placement = placementSettings;

            if (TryParseWorldRotationOverride(properties, out Vector3C worldRotationOverrideValue))
                settings.Rotation.WorldRotationOverride = worldRotationOverrideValue;

            // Any string found is stored with its flag set to true, including an empty one.
            if (JsonTokenReader.TryGetString(properties, "LookAtTargetXZ", out string lookAtTarget))
                settings.Rotation.LookAtTargetXZ = new StringC(true, lookAtTarget);

            return settings;
        }

        private static List<IModificationHandler> ParseAssignments(Ticket ticket, ScenePatchChangeData change)
        {
            List<IModificationHandler> assignments = new List<IModificationHandler>();
            if (change == null)
                return assignments;

            // Runs before anything else for the change. It registers the block as a side effect
            // whether or not any assignments come out of the change.
            RegisterParsedBlock(ticket, change.Properties);

            ComponentAssignment? transformAssignment = BuildTransformAssignment(change.Properties);
            if (transformAssignment != null)
                assignments.Add(transformAssignment);

            // A change with only transform properties and no component list still returns the
            // Transform assignment.
            if (change.Components == null || change.Components.Count == 0)
                return assignments;

            foreach (ScenePatchComponentData component in change.Components)
            {
                IModificationHandler? assignment = ParseComponentOrScriptAssignment(ticket, component);
                if (assignment != null)
                    assignments.Add(assignment);
            }

            return assignments;
        }

        /// <summary>
        /// The block is added to the registry before the collision check. So even on a collision
        /// the block itself is registered; only the file entry update is skipped.
        /// </summary>
        private static void RegisterParsedBlock(Ticket ticket, JObject? properties)
        {
            if (properties == null)
                return;

            if (!BlockJsonParser.ParseBlock(properties, out NimbleBlock block))
                return;

            ticket.registry.AddBlock(block);

            NimbleRegistryEntry existing = ticket.registry.FileRegistry.GetById(block.Id);
            // An existing entry counts as a collision only if it has a non-blank file type other
            // than "block" (compared without case). An entry with a blank type or "block" type is
            // upserted over.
            if (existing != null &&
                !string.IsNullOrWhiteSpace(existing.FileType) &&
                !string.Equals(existing.FileType, "block", StringComparison.OrdinalIgnoreCase))
            {
                Logger.LogDetail($"ScenePatchParser: Block id collision for '{block.Id}'. Existing fileType='{existing.FileType}', skipping block registry update.");
                return;
            }

            NimbleRegistryEntry? entry = ticket.registry.UpsertFileEntry(block.Id, "block", "mesh");
            if (entry != null)
                entry.VirtualDataJson = block.PayloadJson ?? string.Empty;
        }

        /// <summary>
        /// Builds a Transform assignment from the top-level "position", "rotation" and "scale"
        /// keys. It returns null unless at least one of them produced a non-blank value, so callers
        /// can add the result without an empty Transform entry.
        /// </summary>
        private static ComponentAssignment? BuildTransformAssignment(JObject? properties)
        {
            if (properties == null)
                return null;

            ComponentAssignment assignment = new ComponentAssignment
            {
                Name = "Transform",
                RemoveComponent = false
            };

            if (JsonTokenReader.TryGetToken(properties, "position", out JToken? positionToken))
                AddProperty(assignment, "position", positionToken);

            if (JsonTokenReader.TryGetToken(properties, "rotation", out JToken? rotationToken))
                AddProperty(assignment, "rotation", rotationToken);

            if (JsonTokenReader.TryGetToken(properties, "scale", out JToken? scaleToken))
                AddProperty(assignment, "scale", scaleToken);

            return assignment.PropertyNames.Count > 0 ? assignment : null;
        }

        private static IModificationHandler? ParseComponentOrScriptAssignment(Ticket ticket, ScenePatchComponentData component)
        {
            if (component == null || string.IsNullOrWhiteSpace(component.Type))
                return null;

            // Only "delete" or "remove" (any case) mark removal. Other actions, including
            // "delete_after_cut", add or update the component.
            bool removeComponent = IsDeleteAction(component.Action);
            string type = component.Type.Trim();

            string? scriptFilename = null;

            // A type ending in ".cs" is taken as a script file name directly, unless
            // AssignmentParser.IsNormalizedMatch claims it. Every other type is first looked up as
            // a script in the file registry.
            if (type.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) &&
                !AssignmentParser.IsNormalizedMatch(type))
            {
                scriptFilename = AssetPathManager.AddExtension(type);
            }
            else
            {
                FileRegistry fileRegistry = ticket.registry.FileRegistry;
                // The lookup tries the registry id first. Next it tries files on disk whose type
                // is "cs" and whose file name without extension equals the type, ignoring case.
                // Example: type "PlayerMover" matches a disk entry with full path
                // ".../PlayerMover.cs".
                NimbleRegistryEntry? scriptEntry = fileRegistry.GetById(type);

                if (scriptEntry == null && fileRegistry.FilesOnDisk != null)
                {
                    scriptEntry = fileRegistry.FilesOnDisk.FirstOrDefault(candidate =>
                        candidate != null &&
                        string.Equals(candidate.FileType, "cs", StringComparison.OrdinalIgnoreCase) &&
                        !string.IsNullOrWhiteSpace(candidate.FullFilePath) &&
                        string.Equals(Path.GetFileNameWithoutExtension(candidate.FullFilePath), type, StringComparison.OrdinalIgnoreCase));
                }

                // A registry hit counts as a script only if its file type is "cs" and it has a
                // path. Otherwise the type falls through to a plain component assignment.
                if (scriptEntry != null &&
                    string.Equals(scriptEntry.FileType, "cs", StringComparison.OrdinalIgnoreCase) &&
                    !string.IsNullOrWhiteSpace(scriptEntry.FullFilePath))
                {
                    scriptFilename = AssetPathManager.AddExtension(Path.GetFileName(scriptEntry.FullFilePath));
                }
            }

            if (scriptFilename != null)
            {
                string? scriptSourcePath = ticket?.GetScriptModificationText(scriptFilename);
                // For scripts, the second argument is the inverse of the removal flag. The script
                // modification text comes from the ticket, keyed by the file name.
                return new ScriptAssignment(scriptFilename, !removeComponent, scriptSourcePath, null);
            }

            // When no script matched, the type is treated as a component name reduced by
            // ComponentHelper.GetScriptBaseName.
            ComponentAssignment assignment = new ComponentAssignment
            {
                Name = ComponentHelper.GetScriptBaseName(type),
                RemoveComponent = removeComponent
            };

            // A removal carries no property values. Keys that ComponentHelper identifies as
            // boolean flag values are skipped, not written as properties.
            if (!removeComponent && component.Values != null)
            {
                foreach (JProperty property in component.Values.Properties())
                {
                    if (ComponentHelper.IsBooleanFlagValue(property.Name))
                        continue;

                    AddProperty(assignment, property.Name, property.Value);
                }
            }

            // Called for both removals and updates, after all listed values have been added.
            ComponentHelper.EnsureDefaultProperty(assignment);

            return assignment;
        }

        /// <summary>
        /// Drops null, JSON null and blank values, and blank names. The name is trimmed, then
        /// ApplyTypeReplacement may rewrite both name and value. A name that matches an existing
        /// one (ignoring case) is dropped, so the first occurrence wins: "Position" after
        /// "position" is ignored.
        /// </summary>
        private static void AddProperty(ComponentAssignment assignment, string? propertyName, JToken? valueToken)
        {
            if (assignment == null || string.IsNullOrWhiteSpace(propertyName) || valueToken == null || valueToken.Type == JTokenType.Null)
                return;

            string value = TokenToPropertyValue(valueToken);
            if (string.IsNullOrWhiteSpace(value))
                return;

            string fixedPropertyName = propertyName.Trim();
            TicketTextHelpers.ApplyTypeReplacement(ref value, ref fixedPropertyName, null, assignment.Name);
            if (assignment.PropertyNames.Any(name => name.Equals(fixedPropertyName, StringComparison.OrdinalIgnoreCase)))
                return;

            assignment.PropertyNames.Add(fixedPropertyName);
            assignment.PropertyValues.Add(value);
        }

        /// <summary>
        /// Builds placement from either a "placement" key or a top-level world position override.
        /// Returns false only when neither yields anything usable.
        /// </summary>
        private static bool TryParsePlacement(JObject properties, out ObjectPlacementSettings? placement)
        {
            placement = null;
            if (properties == null)
                return false;

            bool hasPlacementToken = JsonTokenReader.TryGetToken(properties, "placement", out JToken? placementToken);
            // The top-level override is read up front because every branch below may fall back to
            // it.
            bool hasPlacementWorldOverride =
                TryParsePlacementWorldPosOverride(properties, out Vector3C worldOverride);

            if (!hasPlacementToken)
            {
                if (!hasPlacementWorldOverride)
                    return false;

                placement = new ObjectPlacementSettings
                {
                    PlacementWorldPosOverride = worldOverride
                };

                return true;
            }

            // String form: the text goes to ObjectPlacementSettings.TryParse. If that fails but a
            // top-level override exists, a default placement carrying just the override is
            // returned instead of failing.
            if (placementToken.Type == JTokenType.String)
            {
                if (!ObjectPlacementSettings.TryParse(placementToken.Value<string>(), out placement))
                {
                    if (!hasPlacementWorldOverride)
                        return false;

                    placement = new ObjectPlacementSettings();
                }

                if (hasPlacementWorldOverride)
                    placement.PlacementWorldPosOverride = worldOverride;

                return true;
            }

            // A "placement" token that is neither a string nor an object (for example a number or
            // array) is treated as if it were absent.
            if (placementToken is not JObject placementObject)
            {
                if (!hasPlacementWorldOverride)
                    return false;

                placement = new ObjectPlacementSettings
                {
                    PlacementWorldPosOverride = worldOverride
                };

                return true;
            }

            // Mode stays Absolute only when there is no "mode" string. With an unparseable string,
            // mode is whatever TryParseMode leaves in its out argument.
            ObjectPlacementMode mode = ObjectPlacementMode.Absolute;
            if (JsonTokenReader.TryGetString(placementObject, "mode", out string modeValue))
                ObjectPlacementSettings.TryParseMode(modeValue, out mode);

            string targetObjectId = string.Empty;
            // Target accepts either a plain string id (trimmed) or an object with an "id" string.
            // Anything else leaves it empty.
            if (JsonTokenReader.TryGetToken(placementObject, "target", out JToken? targetToken))
            {
                if (targetToken.Type == JTokenType.String)
                {
                    targetObjectId = targetToken.Value<string>()?.Trim() ?? string.Empty;
                }
                else if (targetToken is JObject targetObject && JsonTokenReader.TryGetString(targetObject, "id", out string value))
                {
                    targetObjectId = value;
                }
            }

            float verticalOffset = 0f;
            Vector3 hitOffset = Vector3.zero;

            // "offset" as a vector sets the hit offset; as a single number it sets the vertical
            // offset instead.
            if (JsonTokenReader.TryGetToken(placementObject, "offset", out JToken offsetToken))
            {
                if (JsonTokenReader.TryGetVector3(offsetToken, out Vector3 offsetVector))
                {
                    hitOffset = offsetVector;
                }
                else if (JsonTokenReader.TryGetFloat(offsetToken, out float offsetFloat))
                {
                    verticalOffset = offsetFloat;
                }
            }

            // An explicit "verticalOffset" overrides a numeric "offset". Example:
            // {"offset":0.5,"verticalOffset":2} gives VerticalOffset 2 and HitOffset zero.
            if (JsonTokenReader.TryGetToken(placementObject, "verticalOffset", out JToken verticalOffsetToken) &&
                JsonTokenReader.TryGetFloat(verticalOffsetToken, out float verticalOffsetValue))
            {
                verticalOffset = verticalOffsetValue;
            }

            placement = new ObjectPlacementSettings
            {
                Mode = mode,
                VerticalOffset = verticalOffset,
                TargetObjectId = targetObjectId,
                HitOffset = hitOffset
            };

            // An override inside the placement object takes precedence over the top-level one.
            if (TryParsePlacementWorldPosOverride(placementObject, out Vector3C placementWorldOverride))
                placement.PlacementWorldPosOverride = placementWorldOverride;
            else if (hasPlacementWorldOverride)
                placement.PlacementWorldPosOverride = worldOverride;

            return true;
        }

        /// <summary>
        /// Returns a false-flagged zero vector when nothing parses. The alias key is still tried
        /// when the primary key exists but its value cannot be read.
        /// </summary>
        private static bool TryParsePlacementWorldPosOverride(JObject properties, out Vector3C placementWorldPosOverride)
        {
            placementWorldPosOverride = new Vector3C(false, Vector3.zero);
            if (properties == null)
                return false;

            if (JsonTokenReader.TryGetToken(properties, "placementWorldPosOverride", out JToken? primaryToken) &&
                TryParsePlacementWorldPosOverrideToken(primaryToken, out placementWorldPosOverride))
                return true;

            if (JsonTokenReader.TryGetToken(properties, "PlacementWorldPosOverride_PBOP", out JToken? aliasToken) &&
                TryParsePlacementWorldPosOverrideToken(aliasToken, out placementWorldPosOverride))
                return true;

            return false;
        }

        /// <summary>
        /// Same lookup order as the placement override: the primary key first, then the alias, even
        /// if the primary key was present but unreadable.
        /// </summary>
        private static bool TryParseWorldRotationOverride(JObject properties, out Vector3C worldRotationOverride)
        {
            worldRotationOverride = new Vector3C(false, Vector3.zero);
            if (properties == null)
                return false;

            if (JsonTokenReader.TryGetToken(properties, "worldRotationOverride", out JToken? primaryToken) &&
                TryParseWorldRotationOverrideToken(primaryToken, out worldRotationOverride))
                return true;

            if (JsonTokenReader.TryGetToken(properties, "WorldRotationOverride_PBOR", out JToken? aliasToken) &&
                TryParseWorldRotationOverrideToken(aliasToken, out worldRotationOverride))
                return true;

            return false;
        }

        private static bool TryParseWorldRotationOverrideToken(JToken? token, out Vector3C worldRotationOverride)
        {
            worldRotationOverride = new Vector3C(false, Vector3.zero);
            if (token == null)
                return false;

            // A token readable as a vector is wrapped with its flag set to true.
            if (JsonTokenReader.TryGetVector3(token, out Vector3 vector))
            {
                worldRotationOverride = new Vector3C(true, vector);
                return true;
            }

            if (token.Type != JTokenType.Object)
                return false;

            // An object that is not a plain vector is deserialized directly into Vector3C, so the
            // flag and vector come from the JSON itself rather than being forced true.
            Vector3C? parsedVector = token.ToObject<Vector3C>();
            if (parsedVector == null)
                return false;

            worldRotationOverride = parsedVector;
            return true;
        }

        private static bool TryParsePlacementWorldPosOverrideToken(JToken? token, out Vector3C placementWorldPosOverride)
        {
            placementWorldPosOverride = new Vector3C(false, Vector3.zero);
            if (token == null)
                return false;

            // Same two shapes as the rotation override token: a vector gets a true flag, and other
            // objects are deserialized as Vector3C.
            if (JsonTokenReader.TryGetVector3(token, out Vector3 vector))
            {
                placementWorldPosOverride = new Vector3C(true, vector);
                return true;
            }

            if (token.Type != JTokenType.Object)
                return false;

            Vector3C? parsedVector = token.ToObject<Vector3C>();
            if (parsedVector == null)
                return false;

            placementWorldPosOverride = parsedVector;
            return true;
        }

        private static bool TryGetSourceSettings(JObject? properties, out ObjectSourceSettings? sourceSettings)
        {
            sourceSettings = null;
            if (properties == null)
                return false;

            if (!JsonTokenReader.TryGetToken(properties, "source", out JToken? sourceToken))
                return false;

            // The string form always means with children (withoutChildren false). A blank id
            // string counts as no source.
            if (sourceToken.Type == JTokenType.String)
            {
                string sourceId = sourceToken.Value<string>()?.Trim() ?? string.Empty;
                if (string.IsNullOrWhiteSpace(sourceId))
                    return false;

                sourceSettings = new ObjectSourceSettings(sourceId, false);
                return true;
            }

            if (sourceToken is not JObject sourceObject)
                return false;

            // The object form needs a non-blank "id". A "withoutChildren" that is missing or
            // unreadable defaults to false.
            if (!JsonTokenReader.TryGetString(sourceObject, "id", out string id) || string.IsNullOrWhiteSpace(id))
                return false;

            bool withoutChildren = false;
            if (TryGetBool(sourceObject, "withoutChildren", out bool withoutChildrenValue))
                withoutChildren = withoutChildrenValue;

            sourceSettings = new ObjectSourceSettings(id, withoutChildren);
            return true;
        }

        /// <summary>
        /// Accepts "parent" as a string or as an object with an "id". It returns false for blank
        /// ids, so a blank parent never overwrites an earlier ParentID.
        /// </summary>
        private static bool TryGetParentId(JObject properties, out string? parentId)
        {
            parentId = string.Empty;

            if (!JsonTokenReader.TryGetToken(properties, "parent", out JToken? parentToken))
                return false;

            if (parentToken.Type == JTokenType.String)
            {
                parentId = parentToken.Value<string>()?.Trim() ?? string.Empty;
                return !string.IsNullOrWhiteSpace(parentId);
            }

            if (parentToken is JObject parentObject &&
                JsonTokenReader.TryGetString(parentObject, "id", out string value))
            {
                parentId = value;
                return !string.IsNullOrWhiteSpace(parentId);
            }

            return false;
        }

        private static bool TryGetLayer(JObject properties, out string layer)
        {
            layer = string.Empty;

            if (!JsonTokenReader.TryGetToken(properties, "layer", out JToken? layerToken))
                return false;

            if (layerToken.Type == JTokenType.String)
            {
                layer = layerToken.Value<string>()?.Trim() ?? string.Empty;
                return !string.IsNullOrWhiteSpace(layer);
            }

            // Numeric layers are converted to invariant text. An integer 8 gives "8", and a float
            // 8.0 also gives "8" through the double's invariant formatting.
            if (layerToken.Type == JTokenType.Integer || layerToken.Type == JTokenType.Float)
            {
                layer = ToInvariantString(((JValue)layerToken).Value);
                return !string.IsNullOrWhiteSpace(layer);
            }

            return false;
        }

        /// <summary>
        /// Accepts a JSON boolean, or a string that bool.TryParse reads ("true"/"False", any case,
        /// with surrounding whitespace allowed). Numbers such as 1 or 0 are rejected, and value
        /// stays false on every failure.
        /// </summary>
        private static bool TryGetBool(JObject obj, string name, out bool value)
        {
            value = false;
            if (!JsonTokenReader.TryGetToken(obj, name, out JToken? token))
                return false;

            if (token.Type == JTokenType.Boolean)
            {
                value = token.Value<bool>();
                return true;
            }

            return token.Type == JTokenType.String && bool.TryParse(token.Value<string>(), out value);
        }

        /// <summary>
        /// Converts a JSON value to the property text stored on an assignment. Null gives an empty
        /// string, which AddProperty then discards.
        /// </summary>
        private static string TokenToPropertyValue(JToken? token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return string.Empty;

            if (token.Type == JTokenType.Boolean)
                return token.Value<bool>() ? "true" : "false";

            if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
                return ToInvariantString(((JValue)token).Value);

            if (token.Type == JTokenType.String)
                return token.Value<string>() ?? string.Empty;

            // Arrays are handled before the vector checks, so [1,2,3] becomes "1, 2, 3" rather
            // than "(1, 2, 3)". Null and blank elements are dropped: [1,null,2.5] gives "1, 2.5".
            if (token is JArray tokenArray)
            {
                List<string> values = new List<string>();
                foreach (JToken item in tokenArray)
                {
                    string value = TokenToPropertyValue(item);
                    if (!string.IsNullOrWhiteSpace(value))
                        values.Add(value);
                }

                return string.Join(", ", values);
            }

            // Only tokens of other kinds (such as objects) reach the vector readers. A token that
            // none of them can read is written as compact JSON.
            if (JsonTokenReader.TryGetVector3(token, out Vector3 vector3))
                return Vector3ToString(vector3);

            if (JsonTokenReader.TryGetVector2(token, out Vector2 vector2))
                return Vector2ToString(vector2);

            return token.ToString(Formatting.None);
        }

        private static bool IsDeleteAction(string? action)
        {
            string normalized = NormalizeToken(action);
            return normalized is "delete" or "remove";
        }

        /// <summary>
        /// Null or whitespace becomes an empty string; anything else is trimmed and lower-cased
        /// with invariant culture.
        /// </summary>
        private static string NormalizeToken(string? token)
        {
            return string.IsNullOrWhiteSpace(token)
                ? string.Empty
                : token.Trim().ToLowerInvariant();
        }

        private static string Vector3ToString(Vector3 vector)
        {
            return $"({FormatFloat(vector.x)}, {FormatFloat(vector.y)}, {FormatFloat(vector.z)})";
        }

        private static string Vector2ToString(Vector2 vector)
        {
            return $"({FormatFloat(vector.x)}, {FormatFloat(vector.y)})";
        }

        /// <summary>
        /// G9 keeps enough digits to round-trip a float, and the invariant culture always uses a
        /// dot. For example, 0.1f becomes "0.100000001".
        /// </summary>
        private static string FormatFloat(float value)
        {
            return value.ToString("G9", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formattable values use the invariant culture, so 1.5 is always "1.5" and never "1,5" in
        /// comma-decimal locales.
        /// </summary>
        private static string ToInvariantString(object? value)
        {
            if (value == null)
                return string.Empty;

            if (value is IFormattable formattable)
                return formattable.ToString(null, CultureInfo.InvariantCulture);

            return value.ToString() ?? string.Empty;
        }
    }
}
