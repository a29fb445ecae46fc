/*
 * Turns Unity scene and prefab objects into a nested JSON tree. Each node carries an id, name,
 * active flag, tag, layer, local transform, serialized components, children, world-space geometry
 * and an optional prefab flag. The filtered path gathers the objects named by a ticket's scene and
 * prefab context groups, removes duplicates by GameObject, and nests each one under its directly
 * selected parent, or under a synthetic root when its parent is not selected. A second path walks
 * whole hierarchies from given roots and optional prefab roots. A streaming reader rebuilds the
 * same node shape from JSON text and returns null once any piece grows past a character budget.
 */
using System;
using System.Collections.Generic;
using Execution;
using ElvoLia.Indexing;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TicketProcessing;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ElvoLia.Interactors
{
    internal static class SceneHierarchyAndPrefabsJsonBuilder
    {
        /// <summary>
        /// Entry point for the ticket-driven path: it needs a ticket with a registry, gathers
        /// selections from the ticket's context, builds the tree and enforces the size budget. It
        /// logs a note and returns null when the data, ticket or registry is missing. An empty
        /// context still yields a synthetic root with no children.
        /// </summary>
        internal static JToken BuildFilteredJson(TicketProcessData data, int maxCharacters = 300000000)
        {
            if (data == null || data.Ticket == null || data.Ticket.registry == null)
            {
                TicketProcessing.Logger.LogNote("UnifiedBuilder: BuildFilteredJson missing registry.");
                return null;
            }

            // Maps GameObject instance ids to prefab ids. It is built once here and passed down,
            // so ResolveObjectId and IsPrefabObject use the same lookup for every object.
            Dictionary<int, string> prefabInstanceIds =
                PrefabHierarchyUtils.BuildPrefabInstanceIdMap(data.Ticket.registry);
            // The list keeps first-seen order for output, while the dictionary gives constant-time
            // lookups for deduplication and parent checks. Both must always hold the same
            // selections.
            List<FilteredObjectSelection> selections = new List<FilteredObjectSelection>();
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject =
                new Dictionary<GameObject, FilteredObjectSelection>();
            AddFilteredObjectsFromTicketContext(selections, selectionByObject, data.Ticket.ticketContext,
                data.Ticket.registry, prefabInstanceIds);
            JToken filtered = BuildFilteredJson(selections, selectionByObject, data.Ticket.registry, prefabInstanceIds);

            // Size is measured on the indented text, so whitespace counts toward the limit. With
            // the default of 300,000,000 characters, a tree whose indented form is one character
            // longer throws instead of returning.
            if (filtered.ToString(Formatting.Indented).Length > maxCharacters)
            {
                throw new InvalidOperationException($"Json exceeded max data size of {maxCharacters} characters.");
            }

            return filtered;
        }

        /// <summary>
        /// Emits a top-level node for each selection whose direct parent is not selected. Selected
        /// children are reached through BuildFilteredGameObjectNode's recursion instead, so each
        /// selected object appears once. A selected grandchild whose parent is unselected becomes
        /// its own top-level entry even when the grandparent is selected, because only the direct
        /// parent is checked.
        /// </summary>
        private static JObject BuildFilteredJson(List<FilteredObjectSelection> selections,
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject, NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            JObject syntheticRoot = CreateSyntheticRootNode();
            JArray children = syntheticRoot["children"] as JArray;
            // Returning the bare synthetic root keeps the result shape the same when nothing was
            // selected.
            if (selections == null || selectionByObject == null || selections.Count == 0 || children == null)
            {
                return syntheticRoot;
            }

            for (int i = 0; i < selections.Count; i++)
            {
                FilteredObjectSelection selection = selections[i];
                if (selection == null || selection.GameObject == null ||
                    HasSelectedParent(selection.GameObject, selectionByObject))
                {
                    continue;
                }

                children.Add(BuildFilteredGameObjectNode(selection, selectionByObject, registry, prefabIdByInstanceId));
            }

            return syntheticRoot;
        }

        /// <summary>
        /// The order of the four sources sets the output order: scene groups, then the scene's user
        /// reference group, then prefab groups, then the prefab user reference group. Prefab
        /// sources pass true for isPrefab, so every object they contribute gets the prefab flag.
        /// </summary>
        private static void AddFilteredObjectsFromTicketContext(List<FilteredObjectSelection> selections,
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject, TicketContext ticketContext,
            NimbleRegistry registry, Dictionary<int, string> prefabIdByInstanceId)
        {
            if (ticketContext == null)
            {
                return;
            }

            SceneContext sceneContext = ticketContext.sceneContext;
            if (sceneContext != null)
            {
                AddFilteredObjectsFromContextGroups(selections, selectionByObject, sceneContext.groups, registry,
                    prefabIdByInstanceId, false);
                AddFilteredObjectsFromContextGroup(selections, selectionByObject,
                    sceneContext.userReferenceSceneContextGroup, registry, prefabIdByInstanceId, false);
            }

            PrefabsContext prefabsContext = ticketContext.prefabsContext;
            if (prefabsContext != null)
            {
                AddFilteredObjectsFromContextGroups(selections, selectionByObject, prefabsContext.groups, registry,
                    prefabIdByInstanceId, true);
                AddFilteredObjectsFromContextGroup(selections, selectionByObject,
                    prefabsContext.userReferencePrefabContextGroup, registry, prefabIdByInstanceId, true);
            }
        }

        private static void AddFilteredObjectsFromContextGroups(List<FilteredObjectSelection> selections,
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject, List<ObjectContextGroup> contextGroups,
            NimbleRegistry registry, Dictionary<int, string> prefabIdByInstanceId, bool isPrefab)
        {
            if (contextGroups == null)
            {
                return;
            }

            for (int i = 0; i < contextGroups.Count; i++)
            {
                AddFilteredObjectsFromContextGroup(selections, selectionByObject, contextGroups[i], registry,
                    prefabIdByInstanceId, isPrefab);
            }
        }

        /// <summary>
        /// Adds one selection per distinct GameObject in the group. The id prefers the prefab map,
        /// then the registry, and falls back to the knowledge's own Id. Knowledge without an Id or
        /// without a live GameObject is dropped. A GameObject already selected from an earlier
        /// group keeps its first id and list position, but its prefab flag is ORed in, so a scene
        /// group followed by a prefab group marks it as a prefab.
        /// </summary>
        private static void AddFilteredObjectsFromContextGroup(List<FilteredObjectSelection> selections,
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject, ObjectContextGroup contextGroup,
            NimbleRegistry registry, Dictionary<int, string> prefabIdByInstanceId, bool isPrefab)
        {
            if (selections == null || selectionByObject == null || contextGroup == null || registry == null)
            {
                return;
            }

            contextGroup.Key();
            if (contextGroup.ObjectKnowledges == null)
            {
                return;
            }

            for (int i = 0; i < contextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge knowledge = contextGroup.ObjectKnowledges[i];
                if (knowledge == null || string.IsNullOrEmpty(knowledge.Id))
                {
                    continue;
                }

                // Knowledge that no longer resolves to a GameObject through the registry is
                // skipped, since every later step needs the GameObject.
                GameObject gameObject = knowledge.GetGameObject(registry.GameObjectRegistry);
                if (gameObject == null)
                {
                    continue;
                }

                string objectId = ResolveObjectId(gameObject, registry, prefabIdByInstanceId);
                if (string.IsNullOrEmpty(objectId))
                {
                    objectId = knowledge.Id;
                }
                if (string.IsNullOrEmpty(objectId))
                {
                    continue;
                }

                // Prefab status comes either from the caller's group kind or from the object's
                // instance id mapping to a non-empty prefab id.
                bool gameObjectIsPrefab = isPrefab || IsPrefabObject(gameObject, prefabIdByInstanceId);
                if (selectionByObject.TryGetValue(gameObject, out FilteredObjectSelection selection))
                {
                    selection.IsPrefab |= gameObjectIsPrefab;
                    continue;
                }

                FilteredObjectSelection newSelection = new FilteredObjectSelection
                {
                    GameObject = gameObject,
                    ObjectId = objectId,
                    IsPrefab = gameObjectIsPrefab
                };
                selections.Add(newSelection);
                selectionByObject[gameObject] = newSelection;
            }
        }

        /// <summary>
        /// Checks only the immediate parent. Root objects have no parent and always count as
        /// unselected.
        /// </summary>
        private static bool HasSelectedParent(GameObject gameObject,
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject)
        {
            if (gameObject == null || selectionByObject == null || gameObject.transform.parent == null)
            {
                return false;
            }

            return selectionByObject.ContainsKey(gameObject.transform.parent.gameObject);
        }

        /// <summary>
        /// Works like BuildGameObjectNode, but the recursion visits only children that are
        /// themselves selected, so an unselected object cuts off its branch. Components are
        /// serialized in full for every emitted node. The stored ObjectId is used when present;
        /// otherwise the id is resolved again.
        /// </summary>
        private static JObject BuildFilteredGameObjectNode(FilteredObjectSelection selection,
            Dictionary<GameObject, FilteredObjectSelection> selectionByObject, NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            GameObject gameObject = selection.GameObject;
            string objectId = !string.IsNullOrEmpty(selection.ObjectId)
                ? selection.ObjectId
                : ResolveObjectId(gameObject, registry, prefabIdByInstanceId);
            JArray components = new JArray();
            // GetComponents with the Component type also returns the Transform itself.
            Component[] componentArray = gameObject.GetComponents<Component>();
            for (int i = 0; i < componentArray.Length; i++)
            {
                components.Add(SerializedPropertyJsonUtils.BuildComponentNode(componentArray[i], registry,
                    prefabIdByInstanceId));
            }

            JArray children = new JArray();
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child == null)
                {
                    continue;
                }

                // An unselected child is omitted together with its whole subtree.
                if (selectionByObject.TryGetValue(child.gameObject, out FilteredObjectSelection childSelection))
                {
                    children.Add(BuildFilteredGameObjectNode(childSelection, selectionByObject, registry,
                        prefabIdByInstanceId));
                }
            }

            // Position, rotation and scale are local to the parent transform, while geometryData
            // holds world-space values.
            JObject result = new JObject
            {
                ["id"] = objectId,
                ["name"] = gameObject.name,
                ["activeSelf"] = gameObject.activeSelf,
                ["tag"] = gameObject.tag,
                ["layer"] = gameObject.layer,
                ["position"] = KnowledgeJsonValuePrinter.BuildVector3Json(gameObject.transform.localPosition),
                ["rotation"] = KnowledgeJsonValuePrinter.BuildVector3Json(gameObject.transform.localEulerAngles),
                ["scale"] = KnowledgeJsonValuePrinter.BuildVector3Json(gameObject.transform.localScale),
                ["components"] = components,
                ["children"] = children
            };

            JObject geometryData = BuildGeometryData(gameObject);
            if (geometryData != null)
            {
                result["geometryData"] = geometryData;
            }

            // The prefab key is added only when true, so scene objects show no key rather than
            // false.
            if (selection.IsPrefab)
            {
                result["prefab"] = true;
            }

            return result;
        }

        /// <summary>
        /// Record for one selected GameObject: the id chosen when it was first selected, and
        /// whether any source marked it as a prefab.
        /// </summary>
        private sealed class FilteredObjectSelection
        {
            internal GameObject GameObject;
            internal string ObjectId;
            internal bool IsPrefab;
        }

        /// <summary>
        /// Unfiltered variant: serializes each non-null root with its full subtree. When requested,
        /// it then adds every prefab root from the registry, with the prefab flag set on it and on
        /// all its descendants. The wrapper node has the same fields as CreateSyntheticRootNode,
        /// but it is returned as indented text rather than a token and with no size check.
        /// </summary>
        private static string BuildJson(IEnumerable<GameObject> rootObjects, NimbleRegistry registry,
            bool includePrefabRoots)
        {
            Dictionary<int, string> prefabInstanceIds = PrefabHierarchyUtils.BuildPrefabInstanceIdMap(registry);
            JArray children = new JArray();
            if (rootObjects != null)
            {
                foreach (GameObject rootObject in rootObjects)
                {
                    if (rootObject == null)
                    {
                        continue;
                    }

                    children.Add(BuildGameObjectNode(rootObject, registry, false, prefabInstanceIds));
                }
            }

            if (includePrefabRoots)
            {
                List<GameObject> prefabRoots = PrefabHierarchyUtils.GetPrefabRoots(registry);
                for (int i = 0; i < prefabRoots.Count; i++)
                {
                    GameObject prefabRoot = prefabRoots[i];
                    if (prefabRoot == null)
                    {
                        continue;
                    }

                    children.Add(BuildGameObjectNode(prefabRoot, registry, true, prefabInstanceIds));
                }
            }

            JObject syntheticRoot = new JObject
            {
                ["id"] = GlobalState.Text35,
                ["name"] = GlobalState.Text35,
                ["activeSelf"] = true,
                ["tag"] = "Untagged",
                ["layer"] = 0,
                ["components"] = new JArray(),
                ["children"] = children
            };

            return syntheticRoot.ToString(Formatting.Indented);
        }

        /// <summary>
        /// Expects the reader to be just past the opening brace of the top-level object. If the
        /// first property is roots holding an array, each array entry becomes a child of a
        /// synthetic root. Any other first property means the object is itself a node, and reading
        /// continues from that property. Returns null for an empty object, for a first token that
        /// is not a property name, or when input ends early.
        /// </summary>
        private static JToken ReadRootObject(JsonTextReader reader, int maxCharacters)
        {
            if (!reader.Read())
            {
                return null;
            }

            if (reader.TokenType == JsonToken.EndObject)
            {
                return null;
            }

            if (reader.TokenType != JsonToken.PropertyName)
            {
                return null;
            }

            string firstPropertyName = reader.Value as string ?? string.Empty;
            if (!reader.Read())
            {
                return null;
            }

            // The comparison is ordinal, so Roots or ROOTS is read as an ordinary node property,
            // which ReadSceneNodeProperty skips as unknown.
            if (string.Equals(firstPropertyName, "roots", StringComparison.Ordinal) && reader.TokenType == JsonToken.StartArray)
            {
                return ReadSyntheticRootFromRootArray(reader, maxCharacters);
            }

            return ReadSceneNodeObjectFromFirstProperty(reader, firstPropertyName, maxCharacters);
        }

        /// <summary>
        /// Builds the synthetic root from the roots array. Non-object entries are skipped and
        /// malformed or oversized entries are dropped. The first entry that would push the whole
        /// root past the budget is removed and ends reading. Returns null if the array is never
        /// closed or no entry survived. For example, a budget below the empty root's own length
        /// returns null before anything is read.
        /// </summary>
        private static JObject ReadSyntheticRootFromRootArray(JsonTextReader reader, int maxCharacters)
        {
            JObject syntheticRoot = CreateSyntheticRootNode();
            JArray children = syntheticRoot["children"] as JArray;
            bool closed = false;

            if (JsonLength(syntheticRoot) > maxCharacters)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndArray)
                {
                    closed = true;
                    break;
                }

                if (reader.TokenType != JsonToken.StartObject)
                {
                    reader.Skip();
                    continue;
                }

                // This is the depth of the node's StartObject. Its matching EndObject has the same
                // depth, which the recovery loop below uses to find where a failed node ends.
                int nodeDepth = reader.Depth;
                JObject node = ReadSceneNodeObject(reader, maxCharacters);
                if (node == null)
                {
                    // If the node failed partway, this advances to that node's own closing brace
                    // so the next Read lands on the following array entry. If the node failed only
                    // on its final size check, the reader is already there and the loop does not
                    // run.
                    while ((reader.TokenType != JsonToken.EndObject || reader.Depth != nodeDepth) && reader.Read())
                    {
                    }
                    continue;
                }

                children.Add(node);
                // The check covers the whole root, so the budget is shared across all entries
                // rather than applied to each one.
                if (JsonLength(syntheticRoot) > maxCharacters)
                {
                    children.Remove(node);
                    // Consumes the rest of the roots array so the reader ends past it. The result
                    // reports whether the closing bracket was found, which decides whether the
                    // trimmed root is returned.
                    closed = SkipRemainingArray(reader);
                    break;
                }
            }

            if (!closed || children == null || children.Count <= 0)
            {
                return null;
            }

            return syntheticRoot;
        }

        /// <summary>
        /// Reads the properties of one node after its StartObject. Scalar values leave the reader
        /// on the value, and object or array values leave it on their end token, so the next Read
        /// moves to the next property or to the closing brace. Any failing property, or a node
        /// longer than the budget, makes the whole node null.
        /// </summary>
        private static JObject ReadSceneNodeObject(JsonTextReader reader, int maxCharacters)
        {
            JObject node = new JObject();
            bool closed = false;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndObject)
                {
                    closed = true;
                    break;
                }

                if (reader.TokenType != JsonToken.PropertyName)
                {
                    continue;
                }

                string propertyName = reader.Value as string ?? string.Empty;
                if (!reader.Read())
                {
                    return null;
                }

                if (!ReadSceneNodeProperty(node, propertyName, reader, maxCharacters))
                {
                    return null;
                }
            }

            if (!closed || JsonLength(node) > maxCharacters)
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// Same loop as ReadSceneNodeObject, used when the caller has already consumed the first
        /// property name and the reader sits on its value.
        /// </summary>
        private static JObject ReadSceneNodeObjectFromFirstProperty(JsonTextReader reader, string firstPropertyName,
            int maxCharacters)
        {
            JObject node = new JObject();
            if (!ReadSceneNodeProperty(node, firstPropertyName, reader, maxCharacters))
            {
                return null;
            }

            bool closed = false;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndObject)
                {
                    closed = true;
                    break;
                }

                if (reader.TokenType != JsonToken.PropertyName)
                {
                    continue;
                }

                string propertyName = reader.Value as string ?? string.Empty;
                if (!reader.Read())
                {
                    return null;
                }

                if (!ReadSceneNodeProperty(node, propertyName, reader, maxCharacters))
                {
                    return null;
                }
            }

            if (!closed || JsonLength(node) > maxCharacters)
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// Copies known node keys and checks the compact length of the node after each one.
        /// Components and children must be arrays and are read with their own per-element budget
        /// check. Unknown keys are skipped, and a repeated key overwrites the earlier value.
        /// Entries inside children are read whole by JToken.ReadFrom, so their own unknown keys are
        /// kept.
        /// </summary>
        private static bool ReadSceneNodeProperty(JObject node, string propertyName, JsonTextReader reader,
            int maxCharacters)
        {
            switch (propertyName)
            {
                case "id":
                    node["id"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "name":
                    node["name"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "activeSelf":
                    node["activeSelf"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "tag":
                    node["tag"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "layer":
                    node["layer"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "position":
                    node["position"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "rotation":
                    node["rotation"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "scale":
                    node["scale"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "prefab":
                    node["prefab"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "geometryData":
                    node["geometryData"] = ReadTokenValue(reader);
                    return JsonLength(node) <= maxCharacters;
                case "components":
                    // A components or children value that is not an array fails the whole node
                    // rather than being skipped.
                    if (reader.TokenType != JsonToken.StartArray)
                    {
                        return false;
                    }
                    node["components"] = ReadArrayToken(reader, maxCharacters);
                    return node["components"] != null;
                case "children":
                    if (reader.TokenType != JsonToken.StartArray)
                    {
                        return false;
                    }
                    node["children"] = ReadArrayToken(reader, maxCharacters);
                    return node["children"] != null;
                default:
                    reader.Skip();
                    return true;
            }
        }

        /// <summary>
        /// The reader must be on StartArray. Each element is read whole, and the array's compact
        /// length is checked after every add. Returns null at the first element that exceeds the
        /// budget, or when input ends before the closing bracket.
        /// </summary>
        private static JArray ReadArrayToken(JsonTextReader reader, int maxCharacters)
        {
            JArray array = new JArray();
            bool closed = false;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndArray)
                {
                    closed = true;
                    break;
                }

                array.Add(JToken.ReadFrom(reader));
                if (JsonLength(array) > maxCharacters)
                {
                    return null;
                }
            }

            if (!closed)
            {
                return null;
            }

            return array;
        }

        /// <summary>
        /// Containers are read whole, leaving the reader on their end token. Scalars are wrapped
        /// from the reader's current value without advancing, and a JSON null becomes an explicit
        /// null token.
        /// </summary>
        private static JToken ReadTokenValue(JsonTextReader reader)
        {
            if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
            {
                return JToken.ReadFrom(reader);
            }

            return reader.Value == null ? JValue.CreateNull() : JToken.FromObject(reader.Value);
        }

        /// <summary>
        /// Wrapper node for top-level entries. Its id and name share the same GlobalState value,
        /// and it has no transform or geometry keys.
        /// </summary>
        private static JObject CreateSyntheticRootNode()
        {
            return new JObject
            {
                ["id"] = GlobalState.Text35,
                ["name"] = GlobalState.Text35,
                ["activeSelf"] = true,
                ["tag"] = "Untagged",
                ["layer"] = 0,
                ["components"] = new JArray(),
                ["children"] = new JArray()
            };
        }

        /// <summary>
        /// Measures compact text, unlike the indented measure in the public BuildFilteredJson, so
        /// the same tree measures shorter here. Each call serializes the whole token again.
        /// </summary>
        private static int JsonLength(JToken token)
        {
            return token == null ? 0 : token.ToString(Formatting.None).Length;
        }

        /// <summary>
        /// Reads to the closing bracket of the array the reader is inside. Each nested StartArray
        /// raises the depth and each EndArray lowers it, so only an EndArray at depth zero ends the
        /// loop. Objects need no counting because any arrays inside them are balanced. Returns
        /// false if input ends first.
        /// </summary>
        private static bool SkipRemainingArray(JsonTextReader reader)
        {
            int depth = 0;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.StartArray)
                {
                    depth++;
                    continue;
                }

                if (reader.TokenType != JsonToken.EndArray)
                {
                    continue;
                }

                if (depth == 0)
                {
                    return true;
                }

                depth--;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty list rather than null when the active scene is invalid, not loaded or
        /// has no roots, so callers can iterate without checks.
        /// </summary>
        private static List<GameObject> GetActiveSceneRootObjects()
        {
            Scene activeScene = SceneManager.GetActiveScene();
            if (!activeScene.IsValid() || !activeScene.isLoaded || activeScene.rootCount <= 0)
            {
                return new List<GameObject>(0);
            }

            // The capacity matches rootCount, so GetRootGameObjects fills the list without growing
            // it.
            List<GameObject> rootObjects = new List<GameObject>(activeScene.rootCount);
            activeScene.GetRootGameObjects(rootObjects);
            return rootObjects;
        }

        /// <summary>
        /// Recursively serializes an object and all of its children. The isPrefab flag passed in is
        /// copied to every descendant, so a prefab root marks its entire subtree.
        /// </summary>
        private static JObject BuildGameObjectNode(GameObject gameObject, NimbleRegistry registry, bool isPrefab,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            string objectId = ResolveObjectId(gameObject, registry, prefabIdByInstanceId);

            JArray components = new JArray();
            Component[] componentArray = gameObject.GetComponents<Component>();
            for (int i = 0; i < componentArray.Length; i++)
            {
                components.Add(SerializedPropertyJsonUtils.BuildComponentNode(componentArray[i], registry,
                    prefabIdByInstanceId));
            }

            JArray children = new JArray();
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child == null)
                {
                    continue;
                }

                children.Add(BuildGameObjectNode(child.gameObject, registry, isPrefab, prefabIdByInstanceId));
            }

            JObject result = new JObject
            {
                ["id"] = objectId,
                ["name"] = gameObject.name,
                ["activeSelf"] = gameObject.activeSelf,
                ["tag"] = gameObject.tag,
                ["layer"] = gameObject.layer,
                ["position"] = KnowledgeJsonValuePrinter.BuildVector3Json(gameObject.transform.localPosition),
                ["rotation"] = KnowledgeJsonValuePrinter.BuildVector3Json(gameObject.transform.localEulerAngles),
                ["scale"] = KnowledgeJsonValuePrinter.BuildVector3Json(gameObject.transform.localScale),
                ["components"] = components,
                ["children"] = children
            };

            JObject geometryData = BuildGeometryData(gameObject);
            if (geometryData != null)
            {
                result["geometryData"] = geometryData;
            }

            if (isPrefab)
            {
                result["prefab"] = true;
            }

            return result;
        }

        /// <summary>
        /// Describes the object's local bounds in world terms with a bottom-centre pivot. Example:
        /// local bounds with centre (1,2,3) and extents (0.5,0.5,0.5) give min.y 1.5 and pivotLocal
        /// (1,1.5,3), and the offset back to the transform origin is (-1,-1.5,-3). With lossyScale
        /// (2,-1,1), the size (1,1,1) becomes (2,1,1). Objects without bounds fall back to a
        /// zero-size box at the transform position.
        /// </summary>
        private static JObject BuildGeometryData(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return null;
            }

            Transform transform = gameObject.transform;
            if (!GeometryUtil.GetObjectLocalBounds(gameObject, out Bounds localBounds))
            {
                return BuildZeroSizeGeometryData(transform);
            }

            localBounds = GeometryUtil.SnapBoundsToZero(localBounds);
            // The pivot is the centre of the bottom face of the bounds: x and z come from the
            // centre, y from the minimum.
            Vector3 pivotLocal = new Vector3(localBounds.center.x, localBounds.min.y, localBounds.center.z);
            Vector3 pivotWorldPosition = GeometryUtil.SnapVector3ToZero(transform.TransformPoint(pivotLocal));
            // The size stays along the object's local axes, scaled by the magnitude of the world
            // scale so mirrored axes do not give negative sizes. Rotation is reported separately.
            Vector3 boundsSize = GeometryUtil.SnapVector3ToZero(Vector3.Scale(localBounds.size, Abs(transform.lossyScale)));
            // Negating the pivot gives the vector from the bounds pivot back to the transform
            // origin, in local space.
            Vector3 unityPivotLocalOffsetFromBoundsPivot = GeometryUtil.SnapVector3ToZero(-pivotLocal);
            Vector3 worldRotation = GeometryUtil.NormalizeVector3Angles(transform.rotation.eulerAngles);

            return new JObject
            {
                ["bounds"] = new JObject
                {
                    ["pivotWorldPosition"] = KnowledgeJsonValuePrinter.BuildVector3Json(pivotWorldPosition),
                    ["size"] = KnowledgeJsonValuePrinter.BuildVector3Json(boundsSize),
                    ["worldRotation"] = KnowledgeJsonValuePrinter.BuildVector3Json(worldRotation)
                },
                ["unityPivotLocalOffsetFromBoundsPivot"] =
                    KnowledgeJsonValuePrinter.BuildVector3Json(unityPivotLocalOffsetFromBoundsPivot)
            };
        }

        /// <summary>
        /// The pivot here is the transform's own world position, so the offset to it is zero.
        /// </summary>
        private static JObject BuildZeroSizeGeometryData(Transform transform)
        {
            Vector3 pivotWorldPosition = GeometryUtil.SnapVector3ToZero(transform.position);
            Vector3 worldRotation = GeometryUtil.NormalizeVector3Angles(transform.eulerAngles);

            return new JObject
            {
                ["bounds"] = new JObject
                {
                    ["pivotWorldPosition"] = KnowledgeJsonValuePrinter.BuildVector3Json(pivotWorldPosition),
                    ["size"] = KnowledgeJsonValuePrinter.BuildVector3Json(Vector3.zero),
                    ["worldRotation"] = KnowledgeJsonValuePrinter.BuildVector3Json(worldRotation)
                },
                ["unityPivotLocalOffsetFromBoundsPivot"] =
                    KnowledgeJsonValuePrinter.BuildVector3Json(Vector3.zero)
            };
        }

        /// <summary>
        /// Used for lossyScale, which is negative on mirrored axes.
        /// </summary>
        private static Vector3 Abs(Vector3 value)
        {
            return new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));
        }

        /// <summary>
        /// True only when the instance id maps to a non-empty prefab id. A null map or a null
        /// object gives false.
        /// </summary>
        private static bool IsPrefabObject(GameObject gameObject, Dictionary<int, string> prefabIdByInstanceId)
        {
            return gameObject != null && prefabIdByInstanceId != null &&
                   prefabIdByInstanceId.TryGetValue(gameObject.GetInstanceID(), out string prefabId) &&
                   !string.IsNullOrEmpty(prefabId);
        }

        /// <summary>
        /// The prefab map takes precedence over the registry, so prefab-linked objects keep their
        /// prefab id. Returns empty, never null, when neither source has an id, which lets callers
        /// fall back to another id.
        /// </summary>
        private static string ResolveObjectId(GameObject gameObject, NimbleRegistry registry,
            Dictionary<int, string> prefabIdByInstanceId)
        {
            if (gameObject == null)
            {
                return string.Empty;
            }

            if (prefabIdByInstanceId != null && prefabIdByInstanceId.TryGetValue(gameObject.GetInstanceID(), out string prefabId) &&
                !string.IsNullOrEmpty(prefabId))
            {
                return prefabId;
            }

            return registry.GameObjectRegistry.GetIdForObject(gameObject) ?? string.Empty;
        }
    }
}
