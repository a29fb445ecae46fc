/*
 * Turns the serialized properties of components into JSON, writing scene and asset references as
 * registry IDs. PrefabHierarchyUtils merges both prefab data lists and treats each entry's first
 * object ID as its root. It walks each root's children by child-index path to map Unity instance
 * IDs to prefab object IDs. SerializedPropertyJsonUtils walks a component's top-level visible
 * properties, recursing through arrays and nested structs. It resolves object references through
 * that map and then the registry. Callers build the map with BuildPrefabInstanceIdMap first and
 * pass it to the JSON builders, which also accept null.
 */
using System;
using System.Collections.Generic;
using App.AssetPaths;
using App.Factories;
using Newtonsoft.Json.Linq;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;

namespace ElvoLia.Interactors
{
    internal static class PrefabHierarchyUtils
    {
        /// <summary>
        /// Returns one live root object per distinct first ObjectID, in the order of PrefabDatas
        /// followed by CreatedPrefabDatas. For example, two entries both starting with "A" give a
        /// single root. An entry is skipped when it has no IDs, an empty first ID or an already
        /// seen root, or when the registry finds no object for that ID.
        /// </summary>
        internal static List<GameObject> GetPrefabRoots(NimbleRegistry registry)
        {
            List<GameObject> roots = new List<GameObject>();
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            List<PrefabObjectData> prefabDatas = GetAllPrefabDatas(registry);

            for (int i = 0; i < prefabDatas.Count; i++)
            {
                PrefabObjectData prefabData = prefabDatas[i];

                if (prefabData?.ObjectIDs == null || prefabData.ObjectIDs.Count == 0)
                {
                    continue;
                }

                // The first ObjectID is taken as the root's ID, and BuildPrefabInstanceIdMap
                // starts its path walk from this object with an empty index path.
                string rootObjectId = prefabData.ObjectIDs[0];
                // HashSet.Add returns false for an ID seen before, so a repeated root is skipped
                // without a separate lookup. The comparison is ordinal and case-sensitive.
                if (string.IsNullOrEmpty(rootObjectId) || !seen.Add(rootObjectId))
                {
                    continue;
                }

                GameObject rootObject = registry.GameObjectRegistry.FindObjectById(rootObjectId, Direction.Forward);
                if (rootObject != null)
                {
                    roots.Add(rootObject);
                }
            }

            return roots;
        }

        /// <summary>
        /// Runs the same root selection as GetPrefabRoots, then maps every descendant whose index
        /// path appears in that prefab's data. Assignment goes through the indexer, so if one
        /// instance is reached from two roots, the ID from the later root wins.
        /// </summary>
        internal static Dictionary<int, string> BuildPrefabInstanceIdMap(NimbleRegistry registry)
        {
            Dictionary<int, string> instanceIdMap = new Dictionary<int, string>();
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            List<PrefabObjectData> prefabDatas = GetAllPrefabDatas(registry);

            for (int i = 0; i < prefabDatas.Count; i++)
            {
                PrefabObjectData prefabData = prefabDatas[i];

                if (prefabData?.ObjectIDs == null || prefabData.ObjectIDs.Count == 0)
                {
                    continue;
                }

                string rootObjectId = prefabData.ObjectIDs[0];
                if (string.IsNullOrEmpty(rootObjectId) || !seen.Add(rootObjectId))
                {
                    continue;
                }

                GameObject rootObject = registry.GameObjectRegistry.FindObjectById(rootObjectId, Direction.Forward);
                if (rootObject == null)
                {
                    continue;
                }

                Dictionary<string, string> idByPath = BuildPrefabIdByPath(prefabData);
                // The empty list is the root's own path, and each child adds its index to it.
                PopulatePrefabInstanceIdMapRecursive(
                    rootObject.transform,
                    new List<int>(),
                    idByPath,
                    instanceIdMap);
            }

            return instanceIdMap;
        }

        /// <summary>
        /// Checks the prefab map first, then the registry's ID for the object, and returns an empty
        /// string when neither yields an ID. Callers treat an empty string as unresolved. A null
        /// map is allowed, but registry must be non-null whenever the map misses.
        /// </summary>
        internal static string ResolveObjectId(
            GameObject gameObject,
            NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            if (gameObject == null)
            {
                return string.Empty;
            }

            if (prefabIdByInstanceId != null &&
                prefabIdByInstanceId.TryGetValue(gameObject.GetInstanceID(), out string prefabObjectId) &&
                !string.IsNullOrEmpty(prefabObjectId))
            {
                return prefabObjectId;
            }

            return registry.GameObjectRegistry.GetIdForObject(gameObject) ?? string.Empty;
        }

        /// <summary>
        /// Copies both lists into a new list, PrefabDatas first, so callers cannot modify the
        /// registry's own lists. A null list is skipped.
        /// </summary>
        private static List<PrefabObjectData> GetAllPrefabDatas(NimbleRegistry registry)
        {
            List<PrefabObjectData> prefabDatas = new List<PrefabObjectData>();

            if (registry.GameObjectRegistry.PrefabDatas != null)
            {
                prefabDatas.AddRange(registry.GameObjectRegistry.PrefabDatas);
            }

            if (registry.GameObjectRegistry.CreatedPrefabDatas != null)
            {
                prefabDatas.AddRange(registry.GameObjectRegistry.CreatedPrefabDatas);
            }

            return prefabDatas;
        }

        /// <summary>
        /// Pairs ObjectIDs[i] with IndexPaths[i] only up to the shorter list. For example, 3 IDs
        /// and 2 paths give at most 2 entries. A null IndexPaths element passes null Items to
        /// IndexPathKey.
        /// </summary>
        private static Dictionary<string, string> BuildPrefabIdByPath(PrefabObjectData prefabData)
        {
            Dictionary<string, string> idByPath = new Dictionary<string, string>(StringComparer.Ordinal);

            if (prefabData?.ObjectIDs == null || prefabData.IndexPaths == null)
            {
                return idByPath;
            }

            int count = Math.Min(prefabData.ObjectIDs.Count, prefabData.IndexPaths.Count);

            for (int i = 0; i < count; i++)
            {
                string path = PrefabObjectData.IndexPathKey(prefabData.IndexPaths[i]?.Items);
                string objectId = prefabData.ObjectIDs[i];

                // An empty ID is skipped. For a repeated path the first ID is kept, because
                // ContainsKey blocks any later overwrite.
                if (string.IsNullOrEmpty(objectId) || idByPath.ContainsKey(path))
                {
                    continue;
                }

                idByPath[path] = objectId;
            }

            return idByPath;
        }

        /// <summary>
        /// Depth-first walk in which path holds the child indices from the root. For example, the
        /// root's third child's second child has path [2, 1].
        /// </summary>
        private static void PopulatePrefabInstanceIdMapRecursive(
            Transform node,
            List<int> path,
            Dictionary<string, string> idByPath,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            if (node == null)
            {
                return;
            }

            // The key is built with the same IndexPathKey as in BuildPrefabIdByPath, so a node
            // matches exactly when its child-index path equals a stored path.
            string currentPath = PrefabObjectData.IndexPathKey(path);
            if (idByPath.TryGetValue(currentPath, out string objectId) && !string.IsNullOrEmpty(objectId))
            {
                // Nodes with no entry stay out of the map, and ResolveObjectId then falls back to
                // the registry lookup for them.
                prefabIdByInstanceId[node.gameObject.GetInstanceID()] = objectId;
            }

            for (int childIndex = 0; childIndex < node.childCount; childIndex++)
            {
                Transform child = node.GetChild(childIndex);
                if (child == null)
                {
                    continue;
                }

                // Each child gets its own copy of the path, so sibling calls never share or mutate
                // one list.
                List<int> childPath = new List<int>(path) {childIndex};
                PopulatePrefabInstanceIdMapRecursive(child, childPath, idByPath, prefabIdByInstanceId);
            }
        }
    }

    internal static class SerializedPropertyJsonUtils
    {
        /// <summary>
        /// A null component, as a missing script shows up in the component list, yields type
        /// "MissingComponent" with null values. Otherwise the type's FullName is used, falling back
        /// to Name when FullName is null.
        /// </summary>
        internal static JObject BuildComponentNode(
            Component component,
            NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            if (component == null)
            {
                return new JObject
                {
                    ["type"] = "MissingComponent",
                    ["values"] = JValue.CreateNull()
                };
            }

            Type componentType = component.GetType();
            string componentTypeName = componentType.FullName ?? componentType.Name;
            JObject values = BuildComponentValues(component, registry, prefabIdByInstanceId);

            return new JObject
            {
                ["type"] = componentTypeName,
                ["values"] = values
            };
        }

        internal static JObject BuildComponentValues(
            Component component,
            NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            JObject values = new JObject();

            SerializedObject serializedObject;
            // If the SerializedObject constructor throws, the exception is swallowed and an empty
            // object is returned, so one bad component does not stop the caller's export.
            try
            {
                serializedObject = new SerializedObject(component);
            }
            catch
            {
                return values;
            }

            SerializedProperty iterator = serializedObject.GetIterator();
            // The first NextVisible(true) steps into the root's children. Later calls pass false
            // so nested children are skipped, and the depth check below is a second guard that
            // keeps only top-level fields.
            bool enterChildren = true;
            while (iterator.NextVisible(enterChildren))
            {
                enterChildren = false;

                if (iterator.depth != 0)
                {
                    continue;
                }

                // m_Script is dropped, so only the component's data fields reach the output.
                if (string.Equals(iterator.name, "m_Script", StringComparison.Ordinal))
                {
                    continue;
                }

                string propertyName = NormalizePropertyName(iterator.name);
                // Copy is needed because iterator keeps advancing after this call. If two raw
                // names normalize to the same key, the later value overwrites the earlier one.
                values[propertyName] = BuildPropertyValue(iterator.Copy(), registry, prefabIdByInstanceId);
            }

            return values;
        }

        internal static JToken BuildPropertyValue(
            SerializedProperty property,
            NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            if (property == null)
            {
                return JValue.CreateNull();
            }

            // Strings report isArray as true, so they are excluded here to come out as plain text
            // rather than as arrays of characters.
            if (property.isArray && property.propertyType != SerializedPropertyType.String)
            {
                JArray array = new JArray();

                for (int i = 0; i < property.arraySize; i++)
                {
                    array.Add(BuildPropertyValue(property.GetArrayElementAtIndex(i), registry, prefabIdByInstanceId));
                }

                return array;
            }

            switch (property.propertyType)
            {
                case SerializedPropertyType.Boolean:
                    return property.boolValue;
                case SerializedPropertyType.Integer:
                    // longValue is used so that 64-bit integers fit, and floats are read as
                    // doubles.
                    return property.longValue;
                case SerializedPropertyType.Float:
                    return property.doubleValue;
                case SerializedPropertyType.String:
                    return property.stringValue;
                case SerializedPropertyType.Enum:
                    // Enums come out as their member name when one matches, and as the raw index
                    // otherwise.
                    return ToEnumValue(property);
                case SerializedPropertyType.LayerMask:
                    return property.intValue;
                case SerializedPropertyType.Color:
                    return new JObject
                    {
                        ["r"] = property.colorValue.r,
                        ["g"] = property.colorValue.g,
                        ["b"] = property.colorValue.b,
                        ["a"] = property.colorValue.a
                    };
                case SerializedPropertyType.Vector2:
                    return new JObject
                    {
                        ["x"] = property.vector2Value.x,
                        ["y"] = property.vector2Value.y
                    };
                case SerializedPropertyType.Vector3:
                    return BuildVector3Json(property.vector3Value);
                case SerializedPropertyType.Vector4:
                    return new JObject
                    {
                        ["x"] = property.vector4Value.x,
                        ["y"] = property.vector4Value.y,
                        ["z"] = property.vector4Value.z,
                        ["w"] = property.vector4Value.w
                    };
                case SerializedPropertyType.Quaternion:
                    return new JObject
                    {
                        ["x"] = property.quaternionValue.x,
                        ["y"] = property.quaternionValue.y,
                        ["z"] = property.quaternionValue.z,
                        ["w"] = property.quaternionValue.w
                    };
                case SerializedPropertyType.Rect:
                    return new JObject
                    {
                        ["x"] = property.rectValue.x,
                        ["y"] = property.rectValue.y,
                        ["width"] = property.rectValue.width,
                        ["height"] = property.rectValue.height
                    };
                case SerializedPropertyType.Bounds:
                    return BuildBoundsJson(property.boundsValue);
                case SerializedPropertyType.Vector2Int:
                    return new JObject
                    {
                        ["x"] = property.vector2IntValue.x,
                        ["y"] = property.vector2IntValue.y
                    };
                case SerializedPropertyType.Vector3Int:
                    return new JObject
                    {
                        ["x"] = property.vector3IntValue.x,
                        ["y"] = property.vector3IntValue.y,
                        ["z"] = property.vector3IntValue.z
                    };
                case SerializedPropertyType.ObjectReference:
                    // References become a ref ID, an asset ID with name, a bare name or null, as
                    // worked out in BuildObjectReferenceValue.
                    return BuildObjectReferenceValue(property.objectReferenceValue, registry, prefabIdByInstanceId);
                case SerializedPropertyType.Generic:
                    // Nested serializable structs and classes recurse through BuildGenericObject.
                    // Types not listed in this switch become null.
                    return BuildGenericObject(property, registry, prefabIdByInstanceId);
                default:
                    return JValue.CreateNull();
            }
        }

        /// <summary>
        /// Iterates from a copy so the caller's property is not moved. It stops at the end
        /// property, which is the next sibling, and keeps only direct children at depth + 1. Deeper
        /// levels are reached through BuildPropertyValue's recursion.
        /// </summary>
        internal static JObject BuildGenericObject(
            SerializedProperty property,
            NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            JObject node = new JObject();

            if (property == null || !property.hasVisibleChildren)
            {
                return node;
            }

            SerializedProperty iterator = property.Copy();
            SerializedProperty end = iterator.GetEndProperty();
            bool enterChildren = true;

            while (iterator.NextVisible(enterChildren) && !SerializedProperty.EqualContents(iterator, end))
            {
                enterChildren = false;

                if (iterator.depth != property.depth + 1)
                {
                    continue;
                }

                string childName = NormalizePropertyName(iterator.name);
                node[childName] = BuildPropertyValue(iterator.Copy(), registry, prefabIdByInstanceId);
            }

            return node;
        }

        /// <summary>
        /// Tries GameObject IDs, then the owning GameObject's ID for a component, then a registered
        /// asset under Assets/, then the object's name, and finally null. A component reference
        /// keeps only its GameObject's ID, so two components on one object give the same output.
        /// </summary>
        internal static JToken BuildObjectReferenceValue(
            UnityEngine.Object reference,
            NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            if (reference == null)
            {
                return JValue.CreateNull();
            }

            if (reference is GameObject gameObject)
            {
                string gameObjectId = PrefabHierarchyUtils.ResolveObjectId(gameObject, registry, prefabIdByInstanceId);
                if (!string.IsNullOrEmpty(gameObjectId))
                {
                    return new JObject
                    {
                        ["ref"] = gameObjectId
                    };
                }
            }

            if (reference is Component componentReference)
            {
                string componentOwnerGameObjectId = PrefabHierarchyUtils.ResolveObjectId(
                    componentReference.gameObject,
                    registry,
                    prefabIdByInstanceId);

                if (!string.IsNullOrEmpty(componentOwnerGameObjectId))
                {
                    return new JObject
                    {
                        ["ref"] = componentOwnerGameObjectId
                    };
                }
            }

            string assetPath = AssetDatabase.GetAssetPath(reference);
            // Only paths under the project's Assets folder are matched, ignoring case. Any other
            // path, or an object with no asset path, falls through to the name.
            if (!string.IsNullOrEmpty(assetPath) && assetPath.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase))
            {
                // The asset path is turned into a full path with normalized slashes before
                // FileRegistry looks it up.
                string stableFileName = AssetPathManager.NormalizeSlashes(AssetPathManager.ResolveFullPath(assetPath));
                NimbleRegistryEntry registryEntry = registry.FileRegistry.GetByPath(stableFileName);

                // An asset with no registry entry, or an entry with an empty Id, falls through to
                // the name-only result.
                if (registryEntry != null && !string.IsNullOrEmpty(registryEntry.Id))
                {
                    JObject assetReference = new JObject
                    {
                        ["id"] = registryEntry.Id
                    };

                    if (!string.IsNullOrEmpty(reference.name))
                    {
                        assetReference["name"] = reference.name;
                    }

                    return assetReference;
                }
            }

            if (!string.IsNullOrEmpty(reference.name))
            {
                return new JValue(reference.name);
            }

            return JValue.CreateNull();
        }

        /// <summary>
        /// Returns the enum name when enumValueIndex is inside enumNames. Otherwise it returns the
        /// index itself, for example -1 when the stored value matches no listed name.
        /// </summary>
        internal static JToken ToEnumValue(SerializedProperty property)
        {
            if (property == null)
            {
                return JValue.CreateNull();
            }

            int enumIndex = property.enumValueIndex;
            if (property.enumNames != null && enumIndex >= 0 && enumIndex < property.enumNames.Length)
            {
                return property.enumNames[enumIndex];
            }

            return enumIndex;
        }

        /// <summary>
        /// Strips a leading "m_" in any case when more text follows, then lowercases the first
        /// character. For example, "m_LocalPosition" gives "localPosition", "M_Foo" gives "foo",
        /// "Speed" gives "speed", and "m_" alone stays "m_".
        /// </summary>
        internal static string NormalizePropertyName(string rawPropertyName)
        {
            if (string.IsNullOrEmpty(rawPropertyName))
            {
                return string.Empty;
            }

            string normalized = rawPropertyName;
            if (normalized.StartsWith("m_", StringComparison.OrdinalIgnoreCase) && normalized.Length > 2)
            {
                normalized = normalized.Substring(2);
            }

            if (normalized.Length == 0)
            {
                return normalized;
            }

            return char.ToLowerInvariant(normalized[0]) + normalized.Substring(1);
        }

        internal static JObject BuildVector3Json(Vector3 value)
        {
            return new JObject
            {
                ["x"] = value.x,
                ["y"] = value.y,
                ["z"] = value.z
            };
        }

        /// <summary>
        /// Bounds are written as center and size, each as an x, y, z object, not as min and max
        /// corners.
        /// </summary>
        internal static JObject BuildBoundsJson(Bounds value)
        {
            return new JObject
            {
                ["center"] = BuildVector3Json(value.center),
                ["size"] = BuildVector3Json(value.size)
            };
        }
    }
}
