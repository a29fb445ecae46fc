/*
 * Finds scene GameObjects for a SearchScene command and turns them into an ObjectContextGroup.
 * Search areas become root objects: the active scene's roots by default, or objects looked up by
 * id. Their hierarchies are collected to MaxDepth and filtered by an optional box, then by Unity
 * Search queries. Explicitly named targets are merged in after those filters without passing
 * through them. Objects are compared by instance id throughout, and knowledge entries take their
 * ids from the registry, which registers any object that lacks one. When an earlier group is
 * given, it is merged into the new one and knowledge for the explicit targets is added where
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.Config;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEditor;
using UnityEditor.Search;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.Factories
{
    internal static class SceneSearch
    {
        internal static bool RunSearch(SearchScene command, ElvoLia.Tickets.NimbleRegistry registry, ObjectContextGroup existingContext = null)
        {
            if (command == null || command.Arguments == null)
                return false;

            command.ClearResult();
            if (existingContext != null)
                existingContext.Key();
            // ContextGroup is replaced with an empty group before resolution, so a failed search
            // leaves an empty group rather than the previous one.
            command.ContextGroup = new ObjectContextGroup();
            if (!TryResolveSearchRootObjects(command.Arguments.SearchAreas, registry, out var rootObjects))
            {
                // A false here has three outcomes: a selector beginning with the ObjectPath prefix
                // gives the not-found message, and a missing registry gives the unavailable
                // message. Otherwise, such as an unknown object id with a working registry, no
                // message is assigned here.
                if (HasSearchAreaSelectors(command.Arguments.SearchAreas))
                    command.ErrorMessage = StringTable.SearchAreaSelectorNotFound();
                else if (registry == null || registry.GameObjectRegistry == null)
                    command.ErrorMessage = StringTable.GameObjectRegistryNotAvailable();
                return false;
            }

            List<GameObject> candidateObjects = KnowledgeBuilder.CollectHierarchy(rootObjects, command.Arguments.MaxDepth);
            candidateObjects = FilterCandidatesByBounds(candidateObjects, command.Arguments.Bounds);
            // With no queries, the bounded candidates pass through unless explicit targets were
            // given; in that case only those targets end up in the result.
            List<GameObject> searchResults = FilterSearchQueryResults(
                command.Arguments.SearchQueries,
                candidateObjects,
                HasTargets(command.Arguments.Targets));
            List<GameObject> explicitTargetObjects = ResolveTargetObjects(command.Arguments.Targets, registry);
            // Search matches come first in the merged order; explicit targets are appended after
            // them and were never filtered by area, depth or bounds.
            List<GameObject> objects = MergeGameObjectLists(searchResults, explicitTargetObjects);

            command.ContextGroup = KnowledgeBuilder.BuildObjectContextGroup(
                objects,
                registry,
                command.Arguments,
                obj => GetGlobalObjectId(obj, registry));
            if (existingContext != null)
            {
                // The earlier group is folded into the new one, then knowledge for the explicit
                // targets is appended where its Id is not yet present.
                command.ContextGroup.Merge(existingContext, null);
                RemoveIgnoredKnowledgeInLookupObjects(command.ContextGroup, explicitTargetObjects, registry, command.Arguments);
            }
            return true;
        }

        /// <summary>
        /// Returns the registry id of obj, registering the object first when it has none, so
        /// objects without an id still get one; a null object yields an empty string.
        /// </summary>
        private static string GetGlobalObjectId(GameObject obj, ElvoLia.Tickets.NimbleRegistry registry)
        {
            if (obj == null)
                return string.Empty;

            string id = registry.GameObjectRegistry.GetIdForObject(obj);
            if (string.IsNullOrWhiteSpace(id))
                return registry.GameObjectRegistry.RegisterExistingObject(obj, null);
            return id;
        }

        /// <summary>
        /// The first selector that cannot be resolved returns false, and the caller then ignores
        /// whatever roots were already gathered. For example, an empty selector followed by an id
        /// the registry cannot find adds the active scene roots and then fails.
        /// </summary>
        private static bool TryResolveSearchRootObjects(List<string> searchAreaIds, ElvoLia.Tickets.NimbleRegistry registry, out List<GameObject> rootObjects)
        {
            rootObjects = new List<GameObject>();
            // No selectors at all means searching the whole active scene.
            if (searchAreaIds == null || searchAreaIds.Count == 0)
            {
                Scene fallbackScene = SceneManager.GetActiveScene();
                rootObjects.AddRange(fallbackScene.GetRootGameObjects());
                return true;
            }

            for (int i = 0; i < searchAreaIds.Count; i++)
            {
                // A null or blank selector is treated the same as the active-scene selector, which
                // is matched case-insensitively.
                string selector = searchAreaIds[i] == null ? string.Empty : searchAreaIds[i].Trim();
                if (string.IsNullOrEmpty(selector) || string.Equals(selector, StringTable.SearchAreaSelectorActiveScene(), StringComparison.OrdinalIgnoreCase))
                {
                    Scene fallbackScene = SceneManager.GetActiveScene();
                    rootObjects.AddRange(fallbackScene.GetRootGameObjects());
                }
                else if (selector.StartsWith(StringTable.SearchAreaSelectorSceneIdPrefix(), StringComparison.OrdinalIgnoreCase))
                {
                    // The prefix is stripped and the remainder trimmed before the id lookup, so
                    // spaces after the prefix are allowed.
                    string sceneId = selector.Substring(StringTable.SearchAreaSelectorSceneIdPrefix().Length).Trim();
                    if (!TryAppendSceneObjectById(sceneId, registry, rootObjects))
                        return false;
                }
                else if (selector.StartsWith(StringTable.ObjectPath(), StringComparison.OrdinalIgnoreCase) || !TryAppendSceneObjectById(selector, registry, rootObjects))
                {
                    // Reached for selectors starting with the ObjectPath prefix, which are
                    // rejected without a lookup, and for any other text that is not found as a
                    // registry object id.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reports true only when some selector begins with the ObjectPath prefix; RunSearch uses
        /// it to choose the not-found message.
        /// </summary>
        private static bool HasSearchAreaSelectors(List<string> searchAreaIds)
        {
            if (searchAreaIds == null)
                return false;

            for (int i = 0; i < searchAreaIds.Count; i++)
            {
                string selector = searchAreaIds[i] == null ? string.Empty : searchAreaIds[i].Trim();
                if (selector.StartsWith(StringTable.ObjectPath(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Appends the object registered under objectId as a search root; an empty id, a missing
        /// registry or an unknown id returns false and appends nothing.
        /// </summary>
        private static bool TryAppendSceneObjectById(string objectId, ElvoLia.Tickets.NimbleRegistry registry, List<GameObject> rootObjects)
        {
            if (string.IsNullOrEmpty(objectId))
                return false;

            if (registry == null || registry.GameObjectRegistry == null)
                return false;

            GameObject objectInScene = registry.GameObjectRegistry.FindObjectById(objectId);
            if (objectInScene == null)
                return false;

            rootObjects.Add(objectInScene);
            return true;
        }

        /// <summary>
        /// Keeps a candidate when a collider on it overlaps the box, when its position lies inside
        /// the box, or when the combined bounds of its own renderers intersect the box. A null
        /// candidate list gives an empty list, and null bounds give an unfiltered copy.
        /// </summary>
        private static List<GameObject> FilterCandidatesByBounds(List<GameObject> candidateObjects, SearchBoundsArguments boundsArguments)
        {
            if (candidateObjects == null)
                return new List<GameObject>();

            if (boundsArguments == null)
                return new List<GameObject>(candidateObjects);

            Bounds searchBounds = new Bounds(boundsArguments.Center, boundsArguments.Size);
            // Physics.OverlapBox takes half extents while Physics2D.OverlapBoxAll takes the full
            // size, so both forms are kept; a Size of (4, 2, 6) gives half extents (2, 1, 3).
            Vector3 halfExtent = boundsArguments.Size * 0.5f;
            HashSet<int> overlapObjectIds = new HashSet<int>();

            // The physics queries cover the whole scene; their hits are used only as a set of
            // instance ids to test candidates against.
            Collider[] overlapColliders = Physics.OverlapBox(boundsArguments.Center, halfExtent);
            for (int i = 0; i < overlapColliders.Length; i++)
            {
                if (overlapColliders[i] != null)
                    overlapObjectIds.Add(overlapColliders[i].gameObject.GetInstanceID());
            }

            // The Vector3 arguments convert to Vector2 here, dropping z, and the box is unrotated.
            Collider2D[] overlap2DColliders = Physics2D.OverlapBoxAll(boundsArguments.Center, boundsArguments.Size, 0.0f);
            for (int i = 0; i < overlap2DColliders.Length; i++)
            {
                if (overlap2DColliders[i] != null)
                    overlapObjectIds.Add(overlap2DColliders[i].gameObject.GetInstanceID());
            }

            List<GameObject> filteredObjects = new List<GameObject>(candidateObjects.Count);
            for (int i = 0; i < candidateObjects.Count; i++)
            {
                GameObject candidateObject = candidateObjects[i];
                if (candidateObject == null)
                    continue;

                if (overlapObjectIds.Contains(candidateObject.GetInstanceID()))
                {
                    filteredObjects.Add(candidateObject);
                    continue;
                }

                if (searchBounds.Contains(candidateObject.transform.position))
                {
                    filteredObjects.Add(candidateObject);
                    continue;
                }

                Bounds candidateBounds;
                // Only renderers on the candidate itself are considered, not those on its
                // children; an object with none is dropped at this point.
                if (!TryGetRenderBounds(candidateObject, out candidateBounds))
                    continue;

                if (candidateBounds.Intersects(searchBounds))
                    filteredObjects.Add(candidateObject);
            }

            return filteredObjects;
        }

        private static bool TryGetRenderBounds(GameObject targetObject, out Bounds bounds)
        {
            return TryGetRenderBounds(targetObject.GetComponents<Renderer>(), out bounds);
        }

        private static bool TryGetRenderBounds(Renderer[] renderers, out Bounds bounds)
        {
            // Returns false, with default bounds, when there are no renderers or all of them are
            // null.
            bounds = default(Bounds);
            if (renderers == null || renderers.Length == 0)
                return false;

            bool hasBounds = false;
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer renderer = renderers[i];
                if (renderer == null)
                    continue;

                // The first non-null renderer seeds the bounds, because starting from
                // default(Bounds), a zero-size box at the origin, would stretch every result to
                // include the origin.
                if (!hasBounds)
                {
                    bounds = renderer.bounds;
                    hasBounds = true;
                    continue;
                }

                bounds.Encapsulate(renderer.bounds);
            }

            return hasBounds;
        }

        private static List<GameObject> FilterSearchQueryResults(
            List<string> searchQueries,
            List<GameObject> candidateObjects,
            bool hasTargets)
        {
            if (searchQueries == null || searchQueries.Count == 0)
            {
                if (hasTargets)
                    return new List<GameObject>();

                return new List<GameObject>(candidateObjects);
            }

            return RunSearches(searchQueries, candidateObjects);
        }

        private static bool HasTargets(List<string> targets)
        {
            return targets != null && targets.Count > 0;
        }

        /// <summary>
        /// Returns the candidates matched by any query in the candidates' original order; matching
        /// on instance ids lets Search results be checked against the candidate set with a set
        /// lookup.
        /// </summary>
        private static List<GameObject> RunSearches(List<string> queries, List<GameObject> candidateObjects)
        {
            HashSet<int> candidateObjectIds = new HashSet<int>();
            for (int i = 0; i < candidateObjects.Count; i++)
            {
                candidateObjectIds.Add(candidateObjects[i].GetInstanceID());
            }

            HashSet<int> matchedObjectIds = RunSearchesByObjectId(queries, candidateObjectIds);
            List<GameObject> matchedObjects = new List<GameObject>();
            for (int i = 0; i < candidateObjects.Count; i++)
            {
                GameObject candidateObject = candidateObjects[i];
                int objectId = candidateObject.GetInstanceID();
                if (!matchedObjectIds.Contains(objectId))
                    continue;

                matchedObjects.Add(candidateObject);
            }

            return matchedObjects;
        }

        /// <summary>
        /// Blank ids and ids the registry cannot find are skipped without error; duplicates are
        /// left for MergeGameObjectLists to remove.
        /// </summary>
        private static List<GameObject> ResolveTargetObjects(List<string> targetIds, ElvoLia.Tickets.NimbleRegistry registry)
        {
            List<GameObject> resolvedObjects = new List<GameObject>();
            if (targetIds == null || registry == null || registry.GameObjectRegistry == null)
                return resolvedObjects;

            for (int i = 0; i < targetIds.Count; i++)
            {
                string id = string.IsNullOrWhiteSpace(targetIds[i]) ? string.Empty : targetIds[i].Trim();
                if (string.IsNullOrEmpty(id))
                    continue;

                GameObject resolvedObject = registry.GameObjectRegistry.FindObjectById(id);
                if (resolvedObject != null)
                    resolvedObjects.Add(resolvedObject);
            }

            return resolvedObjects;
        }

        /// <summary>
        /// Concatenates both lists without nulls and without repeating an instance id, keeping the
        /// primary list's order first: primary [A, B] and secondary [B, C] give [A, B, C].
        /// </summary>
        private static List<GameObject> MergeGameObjectLists(List<GameObject> primaryObjects, List<GameObject> secondaryObjects)
        {
            List<GameObject> mergedObjects = new List<GameObject>();
            HashSet<int> seenObjectIds = new HashSet<int>();
            AppendUniqueGameObjects(mergedObjects, seenObjectIds, primaryObjects);
            AppendUniqueGameObjects(mergedObjects, seenObjectIds, secondaryObjects);
            return mergedObjects;
        }

        private static void AppendUniqueGameObjects(List<GameObject> destination, HashSet<int> dedupeIds, List<GameObject> source)
        {
            if (source == null)
                return;

            for (int i = 0; i < source.Count; i++)
            {
                GameObject gameObject = source[i];
                if (gameObject == null)
                    continue;

                int objectId = gameObject.GetInstanceID();
                // HashSet.Add returns false for an id already present, which is how repeats are
                // skipped.
                if (!dedupeIds.Add(objectId))
                    continue;

                destination.Add(gameObject);
            }
        }

        /// <summary>
        /// Only adds entries. It builds a separate context group for the explicit targets and
        /// appends a copy of each of its knowledge entries whose Id is not already in the target
        /// group.
        /// </summary>
        private static void RemoveIgnoredKnowledgeInLookupObjects(ObjectContextGroup targetObjectContextGroup, List<GameObject> targetObjects, ElvoLia.Tickets.NimbleRegistry registry, SearchArguments arguments)
        {
            if (targetObjectContextGroup == null || targetObjects == null || targetObjects.Count == 0)
                return;

            ObjectContextGroup targetContextGroup = KnowledgeBuilder.BuildObjectContextGroup(
                targetObjects,
                registry,
                arguments,
                obj => GetGlobalObjectId(obj, registry));

            // Ids are compared ordinally, and entries with an empty Id are ignored on both sides.
            HashSet<string> targetKnowledgeIds = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < targetObjectContextGroup.ObjectKnowledges.Count; i++)
            {
                string objectId = targetObjectContextGroup.ObjectKnowledges[i].Id;
                if (string.IsNullOrEmpty(objectId))
                    continue;

                targetKnowledgeIds.Add(objectId);
            }

            for (int i = 0; i < targetContextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge objectKnowledge = targetContextGroup.ObjectKnowledges[i];
                if (objectKnowledge == null || string.IsNullOrEmpty(objectKnowledge.Id))
                    continue;

                if (targetKnowledgeIds.Contains(objectKnowledge.Id))
                    continue;

                targetObjectContextGroup.ObjectKnowledges.Add(new ObjectKnowledge(objectKnowledge));
                // The new Id is recorded so a second entry with the same Id is not copied twice.
                targetKnowledgeIds.Add(objectKnowledge.Id);
            }
        }

        /// <summary>
        /// Queries are combined with OR: an object matched by any query counts once. Each search
        /// runs synchronously, and its context is disposed before the next query starts.
        /// </summary>
        private static HashSet<int> RunSearchesByObjectId(List<string> queries, HashSet<int> candidateObjectIds)
        {
            HashSet<int> matchedObjectIds = new HashSet<int>();
            List<string> resolvedQueries = ResolveQueryTerms(queries);

            for (int i = 0; i < resolvedQueries.Count; i++)
            {
                using (SearchContext context = SearchService.CreateContext(resolvedQueries[i], SearchFlags.Synchronous))
                {
                    IEnumerable<SearchItem> results = SearchService.GetItems(context, SearchFlags.Synchronous);
                    foreach (SearchItem item in results)
                    {
                        GameObject gameObject = TryResolveSearchItemGameObject(item);
                        if (gameObject == null)
                            continue;

                        int objectId = gameObject.GetInstanceID();
                        // Search can return objects outside the candidate set, so only candidate
                        // ids are kept.
                        if (!candidateObjectIds.Contains(objectId))
                            continue;

                        matchedObjectIds.Add(objectId);
                    }
                }
            }

            return matchedObjectIds;
        }

        /// <summary>
        /// Trims each non-blank query and prepends the scene filter unless the query already starts
        /// with the scene prefix (compared case-insensitively), so every query sent to Search
        /// carries one or the other.
        /// </summary>
        private static List<string> ResolveQueryTerms(List<string> queries)
        {
            List<string> resolvedQueries = new List<string>();
            if (queries == null)
                return resolvedQueries;

            for (int i = 0; i < queries.Count; i++)
            {
                string query = queries[i];
                if (string.IsNullOrWhiteSpace(query))
                    continue;

                query = query.Trim();
                if (query.StartsWith(StringTable.SearchQueryPrefixScene(), StringComparison.OrdinalIgnoreCase))
                {
                    resolvedQueries.Add(query);
                    continue;
                }

                resolvedQueries.Add(StringTable.SearchQuerySceneFilter() + query);
            }

            return resolvedQueries;
        }

        /// <summary>
        /// Tries successive ways to reach a GameObject from a Search item: conversion to
        /// GameObject, then to Component, then a general Object cast, then the item id parsed as an
        /// instance id, then as a GlobalObjectId. A component resolves to its owning GameObject,
        /// and null is returned when every route fails.
        /// </summary>
        private static GameObject TryResolveSearchItemGameObject(SearchItem searchItem)
        {
            GameObject asGameObject = searchItem.ToObject<GameObject>();
            if (asGameObject != null)
                return asGameObject;

            Component asComponent = searchItem.ToObject<Component>();
            if (asComponent != null)
                return asComponent.gameObject;

            UnityEngine.Object asObject = searchItem.ToObject<UnityEngine.Object>();
            GameObject assetGameObject = asObject as GameObject;
            // Casting to object makes this a plain reference check, bypassing the overloaded
            // UnityEngine.Object equality that reports destroyed objects as null.
            if ((object)assetGameObject != null)
                return assetGameObject;

            Component assetComponent = asObject as Component;
            if ((object)assetComponent != null)
                return assetComponent.gameObject;

            int instanceId;
            // The id is parsed with the invariant culture, so the result does not depend on the
            // editor's locale.
            if (int.TryParse(searchItem.id, NumberStyles.Integer, CultureInfo.InvariantCulture, out instanceId))
            {
                UnityEngine.Object instanceObject = EditorUtility.InstanceIDToObject(instanceId);
                GameObject instanceGameObject = instanceObject as GameObject;
                if ((object)instanceGameObject != null)
                    return instanceGameObject;

                Component instanceComponent = instanceObject as Component;
                if ((object)instanceComponent != null)
                    return instanceComponent.gameObject;
            }

            GlobalObjectId globalObjectId;
            if (GlobalObjectId.TryParse(searchItem.id, out globalObjectId))
            {
                UnityEngine.Object globalObject = GlobalObjectId.GlobalObjectIdentifierToObjectSlow(globalObjectId);
                GameObject globalGameObject = globalObject as GameObject;
                if ((object)globalGameObject != null)
                    return globalGameObject;

                Component globalComponent = globalObject as Component;
                if ((object)globalComponent != null)
                    return globalComponent.gameObject;
            }

            return null;
        }
    }
}
