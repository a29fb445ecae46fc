/*
 * Gathers Unity GameObjects and turns them into an ObjectContextGroup for search results.
 * CollectHierarchy expands the given roots depth-first up to a depth limit, deduplicating by
 * instance ID. BuildObjectContextGroup then makes one ObjectKnowledge per distinct object:
 * settings named in the include list and component member values chosen by the filter from
 * SearchFilterBuilder are captured only when requested. Member values are read through
 * ObjectPathAccessor and formatted by RowValueFormatter at the group's float precision. Object and
 * parent IDs come from the caller's idResolver, and the editor-only Selection and PrefabUtility
 * APIs are used directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.Interactors.Commands;
using App.Factories;
using App.AssetPaths;
using Localization;
using Component = UnityEngine.Component;
using GameObject = UnityEngine.GameObject;

namespace App.Config
{
    internal static class KnowledgeBuilder
    {
        /// <summary>
        /// Expands each root in list order, parents before children, with one visited set shared
        /// across roots, so an object reached twice appears once at its first visit; a depth of 0
        /// keeps only the roots, 1 adds direct children, and any negative depth means no limit.
        /// </summary>
        internal static List<GameObject> CollectHierarchy(List<GameObject> listOfGameObjects, int depth)
        {
            List<GameObject> result = new List<GameObject>();
            HashSet<int> visited = new HashSet<int>();

            for (int i = 0; i < listOfGameObjects.Count; i++)
            {
                Collect(listOfGameObjects[i], 0, depth, result, visited);
            }
            return result;
        }

        internal static ObjectContextGroup BuildObjectContextGroup(
            List<GameObject> objects,
            NimbleRegistry registry,
            SearchArguments args, Func<GameObject, string> idResolver)
        {
            ObjectContextGroup knowledge = new ObjectContextGroup();
            HashSet<string> include = GetIncludedSettings(args);
            ComponentSearchFilter justification = GetObjectFilter(args);
            // The resolved precision is stored in the group's hidden rendering settings and also
            // passed to every component formatter, so both use the same decimals.
            int floatDecimals = args == null
                ? 2
                : ContextGroupRenderingSettings.NormalizeFloatDecimals(args.FloatDecimals);
            knowledge.HiddenRenderingSettings.FloatDecimals = floatDecimals;
            // An empty include set skips all settings work, and a filter without rules skips all
            // component work.
            bool shouldCaptureObjectSettings = include.Count > 0;
            bool shouldCaptureJustification = justification.HasRules();
            // Selection is read once per group and only when settings are requested; int.MinValue
            // marks the case with no active object, and then no collected object reports itself as
            // focused.
            int focusedInstanceId = shouldCaptureObjectSettings
                ? (UnityEditor.Selection.activeGameObject == null
                    ? int.MinValue
                    : UnityEditor.Selection.activeGameObject.GetInstanceID())
                : int.MinValue;
            HashSet<int> collectedInstanceIds = new HashSet<int>();

            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                int instanceId = go.GetInstanceID();
                // Repeated objects are skipped by instance ID, so the output keeps
                // first-occurrence order.
                if (!collectedInstanceIds.Add(instanceId))
                {
                    continue;
                }

                knowledge.ObjectKnowledges.Add(BuildObjectKnowledge(
                    go,
                    registry,
                    focusedInstanceId,
                    include,
                    justification,
                    floatDecimals,
                    shouldCaptureObjectSettings,
                    shouldCaptureJustification,
                    idResolver));
            }

            return knowledge;
        }

        /// <summary>
        /// Builds a case-insensitive set of trimmed, non-blank names, so " Tag " and "tag" count
        /// once and match the StringTable keys in BuildObjectSettings whatever their case.
        /// </summary>
        internal static HashSet<string> GetIncludedSettings(SearchArguments args)
        {
            HashSet<string> include = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (args.Include == null || args.Include.Settings == null)
            {
                return include;
            }

            for (int i = 0; i < args.Include.Settings.Count; i++)
            {
                string value = args.Include.Settings[i];
                if (!string.IsNullOrWhiteSpace(value))
                {
                    include.Add(value.Trim());
                }
            }

            return include;
        }

        internal static ComponentSearchFilter GetObjectFilter(SearchArguments args)
        {
            return SearchFilterBuilder.BuildFilter(args);
        }

        /// <summary>
        /// The prefab-asset test runs first, so a parentless prefab asset root is a Prefab, not a
        /// SceneRoot.
        /// </summary>
        internal static ObjectKind GetObjectKind(GameObject go)
        {
            if (UnityEditor.PrefabUtility.IsPartOfPrefabAsset(go))
            {
                return ObjectKind.Prefab;
            }

            if (go.transform.parent == null)
            {
                return ObjectKind.SceneRoot;
            }

            return ObjectKind.GameObject;
        }

        /// <summary>
        /// Only requested fields are filled, each flagged true; the rest keep whatever the new
        /// ObjectSettingsKnowledge holds.
        /// </summary>
        internal static ObjectSettingsKnowledge BuildObjectSettings(
            GameObject go,
            int focusedInstanceId,
            HashSet<string> include)
        {
            ObjectSettingsKnowledge settings = new ObjectSettingsKnowledge();
            if (include.Contains(StringTable.Kind()))
            {
                settings.Kind = new IntValue(true, (int)GetObjectKind(go));
            }

            if (include.Contains(StringTable.Tag()))
            {
                settings.Tag = new StringC(true, go.tag);
            }

            if (include.Contains(StringTable.Layer()))
            {
                // LayerToName gives an empty string for an unnamed layer, and then the layer
                // number is written in invariant culture, e.g. "12".
                string rawLayerName = UnityEngine.LayerMask.LayerToName(go.layer);
                if (string.IsNullOrEmpty(rawLayerName))
                {
                    rawLayerName = go.layer.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                settings.Layer = new StringC(true, rawLayerName);
            }

            if (include.Contains(StringTable.IsFocused()))
            {
                // This is true only for the object whose instance ID equals the one read from
                // Selection.
                settings.IsFocused = new BoolC(true, focusedInstanceId == go.GetInstanceID());
            }

            if (include.Contains(StringTable.ObjectType()))
            {
                settings.ObjectType = new IntValue(true, (int)GetObjectSettingsType(go));
            }

            if (include.Contains(StringTable.IsStatic()))
            {
                settings.IsStatic = new BoolC(true, go.isStatic);
            }

            return settings;
        }
        
        /// <summary>
        /// A prefab asset whose type is none of the four listed cases falls through to the instance
        /// test and then to GameObject.
        /// </summary>
        internal static ObjectSettingsObjectType GetObjectSettingsType(GameObject go)
        {
            if (UnityEditor.PrefabUtility.IsPartOfPrefabAsset(go))
            {
                UnityEditor.PrefabAssetType prefabAssetType = UnityEditor.PrefabUtility.GetPrefabAssetType(go);
                switch (prefabAssetType)
                {
                    case UnityEditor.PrefabAssetType.Regular:
                        return ObjectSettingsObjectType.PrefabAsset;
                    case UnityEditor.PrefabAssetType.Model:
                        return ObjectSettingsObjectType.PrefabAssetModel;
                    case UnityEditor.PrefabAssetType.Variant:
                        return ObjectSettingsObjectType.PrefabAssetVariant;
                    case UnityEditor.PrefabAssetType.MissingAsset:
                        return ObjectSettingsObjectType.PrefabAssetMissingAsset;
                }
            }

            if (UnityEditor.PrefabUtility.IsPartOfPrefabInstance(go))
            {
                return ObjectSettingsObjectType.PrefabInstance;
            }

            return ObjectSettingsObjectType.GameObject;
        }

        /// <summary>
        /// For each component, a null slot is labeled with NullLabel, and TryGetRule may skip it.
        /// memberIndex counts only kept components with the same short type name: two kept
        /// BoxColliders get 0 and 1, but if the first is filtered out the second gets 0. The
        /// counter is keyed by Name alone, so same-named types from different namespaces share it.
        /// </summary>
        internal static List<ComponentKnowledge> BuildComponentKnowledges(GameObject go, NimbleRegistry registry, ComponentSearchFilter justification, int floatDecimals)
        {
            Component[] components = go.GetComponents<Component>();
            List<ComponentKnowledge> result = new List<ComponentKnowledge>(components.Length);
            Dictionary<string, int> typeCounters = new Dictionary<string, int>(StringComparer.Ordinal);

            for (int i = 0; i < components.Length; i++)
            {
                Component comp = components[i];
                string typeName = comp == null ? StringTable.NullLabel() : comp.GetType().Name;

                ComponentSearchRule selectedMembers;
                if (!SearchFilterBuilder.TryGetRule(
                        comp,
                        typeName,
                        justification,
                        out selectedMembers))
                {
                    continue;
                }

                int memberIndex;
                if (!typeCounters.TryGetValue(typeName, out memberIndex))
                {
                    memberIndex = 0;
                }

                List<string> members = SearchFilterBuilder.GetMemberNames(
                    comp,
                    typeName,
                    justification,
                    selectedMembers);

                result.Add(new ComponentKnowledge(
                    typeName,
                    memberIndex,
                    BuildComponentProperties(comp, typeName, members, registry, floatDecimals)));
                typeCounters[typeName] = memberIndex + 1;
            }

            return result;
        }

        /// <summary>
        /// Results are keyed by the original member labels. A member whose lookup throws is left
        /// out, and a null value is written as the Null constant only when the path exists, so
        /// missing members and null members stay distinguishable.
        /// </summary>
        internal static SerializableDictionary<string, object> BuildComponentProperties(
            Component comp,
            string typeName,
            List<string> members,
            NimbleRegistry registry,
            int floatDecimals)
        {
            SerializableDictionary<string, object> output = new SerializableDictionary<string, object>();
            if (comp == null || members == null || members.Count == 0)
            {
                return output;
            }

            for (int i = 0; i < members.Count; i++)
            {
                string memberLabel = members[i];
                // Prefixes the type name unless the label already starts with it
                // (case-insensitive), then normalizes the full path.
                string normalizedMemberPath = PathNormalizer.Normalize(memberLabel.StartsWith(typeName + StringTable.Separator(), StringComparison.OrdinalIgnoreCase)
                    ? memberLabel
                    : typeName + StringTable.Separator() + memberLabel);
                // The local path is the normalized path with the leading type name and separator
                // removed.
                string localMemberPath = normalizedMemberPath.StartsWith(typeName + StringTable.Separator(), StringComparison.OrdinalIgnoreCase)
                    ? normalizedMemberPath.Substring(typeName.Length + 1)
                    : normalizedMemberPath;
                // Transform members are looked up on the GameObject using the full path, while
                // other components are probed directly with the local path.
                object target = comp is Transform ? comp.gameObject : comp;
                string probePath = comp is Transform ? normalizedMemberPath : localMemberPath;

                object value;
                try
                {
                    value = ObjectPathAccessor.ResolveMemberPath(target, probePath);
                }
                catch
                {
                    continue;
                }

                if (value == null)
                {
                    // A null value is recorded only when the path exists on the target.
                    bool exists = ObjectPathAccessor.HasMemberPath(target, probePath);
                    if (exists)
                    {
                        output[memberLabel] = StringTable.Null();
                    }
                    continue;
                }

                output[memberLabel] = RowValueFormatter.FormatValue(value, registry, floatDecimals);
            }

            return output;
        }
        
        /// <summary>
        /// The visited check comes before the depth check, so an object is recorded at the depth of
        /// its first visit; an object at the limit is added but its children are not walked.
        /// </summary>
        private static void Collect(GameObject current, int depth, int depthLimit, List<GameObject> result, HashSet<int> visited)
        {
            if (current == null) return;

            int id = current.GetInstanceID();

            if (!visited.Add(id))
            {
                return;
            }

            result.Add(current);

            if (depthLimit >= 0 && depth >= depthLimit)
            {
                return;
            }

            var trans = current.transform;

            for (int i = 0; i < trans.childCount; i++)
            {
                Collect(trans.GetChild(i).gameObject, depth + 1, depthLimit, result, visited);
            }
        }

        /// <summary>
        /// When capture is off, settings and components are empty placeholders, while geometry is
        /// always a new empty VisualGeometryData and the GameObject itself is attached.
        /// </summary>
        private static ObjectKnowledge BuildObjectKnowledge(
            GameObject go,
            NimbleRegistry registry,
            int focusedInstanceId,
            HashSet<string> include,
            ComponentSearchFilter justification,
            int floatDecimals,
            bool captureObjectSettings,
            bool captureJustification,
            Func<GameObject, string> idResolver)
        {
            return new ObjectKnowledge(
                idResolver(go),
                go.name,
                ResolveParentGoRef(go, idResolver),
                captureObjectSettings ? BuildObjectSettings(go, focusedInstanceId, include) : new ObjectSettingsKnowledge(),
                captureJustification ? BuildComponentKnowledges(go, registry, justification, floatDecimals) : new List<ComponentKnowledge>(),
                new VisualGeometryData(),
                go
            );
        }

        /// <summary>
        /// A parentless object, or one whose parent resolves to an empty ID, gets a wrapper flagged
        /// false with empty text.
        /// </summary>
        private static StringC ResolveParentGoRef(GameObject go, Func<GameObject, string> idResolver)
        {
            Transform parent = go.transform.parent;
            if (parent == null)
            {
                return new StringC(false, string.Empty);
            }

            string parentId = idResolver(parent.gameObject);
            if (string.IsNullOrEmpty(parentId))
            {
                return new StringC(false, string.Empty);
            }

            return new StringC(true, parentId);
        }
    }
}
