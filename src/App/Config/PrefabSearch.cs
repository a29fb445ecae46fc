/*
 * Answers a prefab search command by filling its ContextGroup with object knowledge, drawing on
 * prefab assets and the prefab data held by a NimbleRegistry. FillSearchContext is the entry
 * point. A search with no areas, queries, includes or targets and an unlimited depth yields a
 * light overview of every known prefab. Any other search resolves its area ids to prefab
 * transforms, walks their hierarchies, keeps name or component matches, and adds explicitly
 * targeted objects. Objects and ids are linked through PrefabObjectData, whose ObjectIDs and
 * IndexPaths lists run in parallel: the id at a position belongs to the transform reached by
 * following the child-index path at the same position from the prefab root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.AssetPaths;
using App.Factories;
using Localization;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;

namespace App.Config
{
    /// <summary>
    /// Stateless helpers; each call rebuilds its lookups from the registry and the asset database.
    /// </summary>
    internal static class PrefabSearch
    {
        /// <summary>
        /// Returns false only when the command or its arguments are null or a search area cannot be
        /// resolved; otherwise the command always ends with a non-null ContextGroup. The optional
        /// extraGroup is merged into the result in both the overview and the search path.
        /// </summary>
        internal static bool FillSearchContext(ElvoLia.Interactors.Commands.SearchPrefabs command, ElvoLia.Tickets.NimbleRegistry registry, ElvoLia.Interactors.Commands.ObjectContextGroup extraGroup = null)
        {
            if (command == null || command.Arguments == null)
            {
                return false;
            }

            // Reset first, so a command that fails later in area resolution is left with an empty
            // group rather than one from an earlier run.
            command.ContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup();

            if (IsEmptySearch(command.Arguments))
            {
                // The overview group replaces the empty group, and the method returns before any
                // area, query or target work.
                command.ContextGroup = BuildOverviewGroup(registry);
                if (extraGroup != null)
                {
                    command.ContextGroup.Merge(extraGroup, null);
                }

                return true;
            }

            List<PrefabEntry> areas;
            // A single unresolvable area id aborts the whole search; no area at all means every
            // project prefab is searched.
            if (!TryCollectSearchAreas(command.Arguments.SearchAreas, registry, out areas))
            {
                return false;
            }

            // Each entry's SearchRoot, not its prefab root, is where the hierarchy walk starts, so
            // an area id can narrow the search to a subtree.
            List<GameObject> roots = new List<GameObject>(areas.Count);
            for (int i = 0; i < areas.Count; i++)
            {
                roots.Add(areas[i].SearchRoot);
            }

            // MaxDepth is passed through unchanged; IsEmptySearch treats -1 as unlimited.
            List<GameObject> hierarchy = KnowledgeBuilder.CollectHierarchy(roots, command.Arguments.MaxDepth);

            // When targets are given and there are no queries, the query step yields nothing, so
            // only the targets are returned. Without targets, an absence of queries keeps the
            // whole collected hierarchy.
            List<GameObject> matches = FilterByQueries(command.Arguments.SearchQueries, hierarchy, HasTargets(command.Arguments));
            List<GameObject> targets = ResolveTargets(command.Arguments.Targets, registry, areas);
            // Query matches come first, followed by any targets not already matched, with
            // duplicates removed by instance id.
            List<GameObject> found = MergeUnique(matches, targets);
            // Any found object whose root has no registry id gets its root registered from the
            // object's asset path. This happens before the context group is built, and that build
            // resolves ids per item through ResolveObjectId.
            found.ForEach((item) =>
                      {
                          if (string.IsNullOrEmpty(registry.GameObjectRegistry.GetIdForObject(item.transform.root.gameObject)))
                          {
                              registry.GameObjectRegistry.RegisterExistingPrefab(AssetDatabase.GetAssetPath(item), item.transform.root, null);
                          }
                      });

            command.ContextGroup = KnowledgeBuilder.BuildObjectContextGroup(found, registry, command.Arguments, (item) => ResolveObjectId(item, registry));

            // Target knowledges are appended only when an extra group is given. The merge happens
            // first so that targets whose ids the extra group already holds are skipped.
            if (extraGroup != null)
            {
                command.ContextGroup.Merge(extraGroup, null);
                AppendTargetKnowledges(command.ContextGroup, targets, registry, command.Arguments);
            }

            return true;
        }

        /// <summary>
        /// Maps a GameObject to its registry id. A prefab root asks the registry directly. A child
        /// object is located by its child-index path inside the matching PrefabObjectData, and its
        /// id is read from ObjectIDs at the same position. Returns an empty string whenever any
        /// step fails.
        /// </summary>
        private static string ResolveObjectId(GameObject target, NimbleRegistry registry)
        {
            if (target == null)
            {
                return string.Empty;
            }

            GameObject root = target.transform.root.gameObject;
            if (root == target)
            {
                return registry.GetGameObjectId(target);
            }

            PrefabObjectData data = FindPrefabData(registry.GameObjectRegistry, root);
            if (data == null)
            {
                return string.Empty;
            }

            Transform rootTransform = root.transform;
            // Makes IndexPaths line up with ObjectIDs before positions are compared, because both
            // lists are indexed by the same position.
            EnsureIndexPaths(data, rootTransform);

            // For example, the second child of the root's first child gives [0, 1].
            List<int> indexPath = GetIndexPath(target.transform, rootTransform);
            if (indexPath == null)
            {
                return string.Empty;
            }

            // A miss can mean the stored paths are stale after hierarchy changes, so the paths are
            // rebuilt from the live root once and the search is retried. The rebuilt paths are
            // stored back on the shared data.
            int position = FindIndexPathPosition(data.IndexPaths, indexPath);
            if (position < 0)
            {
                data.IndexPaths = TransformPaths.BuildIntPaths(rootTransform);
                position = FindIndexPathPosition(data.IndexPaths, indexPath);
            }

            // A rebuilt path list can hold more entries than ObjectIDs, so the position is
            // bounds-checked against the id list as well.
            if (position < 0 || data.ObjectIDs == null || position >= data.ObjectIDs.Count)
            {
                return string.Empty;
            }

            return data.ObjectIDs[position] ?? string.Empty;
        }

        /// <summary>
        /// True only when nothing narrows or shapes the search: no areas, no non-blank queries, no
        /// includes, no non-blank targets, and MaxDepth exactly -1. A null argument set counts as
        /// not empty.
        /// </summary>
        private static bool IsEmptySearch(SearchArguments arguments)
        {
            if (arguments == null)
            {
                return false;
            }

            bool hasAreas = arguments.SearchAreas.Count > 0;
            bool hasQueries = HasQueries(arguments.SearchQueries);
            bool hasIncludes = HasIncludes(arguments);
            bool hasTargets = HasTargets(arguments);
            bool unlimitedDepth = arguments.MaxDepth == -1;

            return !hasAreas && !hasQueries && !hasIncludes && !hasTargets && unlimitedDepth;
        }

        /// <summary>
        /// Includes count only when Settings or Components has at least one entry; an Include
        /// object with both lists empty or null does not.
        /// </summary>
        private static bool HasIncludes(SearchArguments arguments)
        {
            if (arguments == null || arguments.Include == null)
            {
                return false;
            }

            if (arguments.Include.Settings != null && arguments.Include.Settings.Count > 0)
            {
                return true;
            }

            if (arguments.Include.Components != null && arguments.Include.Components.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Whitespace-only target strings are ignored, so a list such as ["", "  "] counts as no
        /// targets.
        /// </summary>
        private static bool HasTargets(SearchArguments arguments)
        {
            if (arguments == null || arguments.Targets == null)
            {
                return false;
            }

            for (int i = 0; i < arguments.Targets.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(arguments.Targets[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lists every registered prefab, deduplicated by path, with its root id, name and loaded
        /// asset. Settings, components and geometry are left empty to keep the overview light.
        /// Falls back to a full project asset scan when the registry holds no prefab data.
        /// </summary>
        private static ObjectContextGroup BuildOverviewGroup(NimbleRegistry registry)
        {
            ObjectContextGroup group = new ObjectContextGroup();
            
            List< PrefabObjectData > datas = CollectPrefabDatas( registry );
            if (datas.Count == 0)
            {
                return BuildOverviewFromAssets(registry);
            }

            for (int i = 0; i < datas.Count; i++)
            {
                PrefabObjectData data = datas[i];
                // Kept for safety, though CollectPrefabDatas already skips null entries.
                if (data == null)
                {
                    continue;
                }

                string id = GetRootObjectId(data);
                // The asset is loaded twice here, once for the name and once for the knowledge; if
                // loading fails, the name falls back to the file name and the asset is null.
                string name = GetPrefabName(data.RelativeFilePath);
                GameObject asset = LoadPrefabAsset(data.RelativeFilePath);

                group.ObjectKnowledges.Add(new ObjectKnowledge(id, name, new StringC(false, string.Empty), new ObjectSettingsKnowledge(), new List<ComponentKnowledge>(), new VisualGeometryData(), asset));
            }

            return group;
        }

        /// <summary>
        /// Used when the registry knows no prefabs. Builds full knowledge for each asset found by
        /// the StringTable filter and folder, in ordinal path order so the output is stable between
        /// runs.
        /// </summary>
        private static ObjectContextGroup BuildOverviewFromAssets(NimbleRegistry registry)
        {
            ObjectContextGroup group = new ObjectContextGroup();
            
            string[] guids = AssetDatabase.FindAssets(StringTable.tJ(), new string[] { StringTable.Y() });
            string[] paths = new string[guids.Length];
            for (int i = 0; i < guids.Length; i++)
            {
                paths[i] = AssetDatabase.GUIDToAssetPath(guids[i]);
            }

            // The ordinal sort makes the order independent of culture and of the order returned by
            // the asset database.
            Array.Sort(paths, StringComparer.Ordinal);

            for (int j = 0; j < paths.Length; j++)
            {
                string path = paths[j];
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                ObjectKnowledge knowledge = KnowledgeFactory.CreateObjectKnowledge(LoadPrefabAsset(path), registry);
                
                group.ObjectKnowledges.Add(knowledge);
            }
            
            return group;
        }
        
        /// <summary>
        /// Registry PrefabDatas are read before CreatedPrefabDatas, so when both hold the same path
        /// (compared case-insensitively) the PrefabDatas entry is kept. FindPrefabData checks the
        /// two lists in the opposite order.
        /// </summary>
        private static List<PrefabObjectData> CollectPrefabDatas(NimbleRegistry registry)
        {
            List<PrefabObjectData> result = new List<PrefabObjectData>();
            HashSet<string> seenPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (registry == null || registry.GameObjectRegistry == null)
            {
                return result;
            }

            // Both calls share seenPaths, so deduplication applies across the two lists and not
            // just within each.
            AddUniquePrefabDatas(registry.GameObjectRegistry.PrefabDatas, result, seenPaths);
            AddUniquePrefabDatas(registry.GameObjectRegistry.CreatedPrefabDatas, result, seenPaths);

            return result;
        }

        /// <summary>
        /// Skips null entries and entries without a path; HashSet.Add returning false marks a path
        /// already seen.
        /// </summary>
        private static void AddUniquePrefabDatas(List<PrefabObjectData> source, List<PrefabObjectData> result, HashSet<string> seenPaths)
        {
            if (source == null)
            {
                return;
            }

            for (int i = 0; i < source.Count; i++)
            {
                PrefabObjectData data = source[i];
                if (data == null || string.IsNullOrEmpty(data.RelativeFilePath))
                {
                    continue;
                }

                if (!seenPaths.Add(data.RelativeFilePath))
                {
                    continue;
                }

                result.Add(data);
            }
        }

        /// <summary>
        /// The root id is the id whose index path is null or empty, since an empty path addresses
        /// the root itself. Only the first min(IndexPaths, ObjectIDs) positions are examined.
        /// </summary>
        private static string GetRootObjectId(PrefabObjectData data)
        {
            if (data == null || data.IndexPaths == null || data.ObjectIDs == null)
            {
                return string.Empty;
            }

            int count = Math.Min(data.IndexPaths.Count, data.ObjectIDs.Count);
            for (int i = 0; i < count; i++)
            {
                IntPath path = data.IndexPaths[i];
                if (path == null || path.Items == null || path.Items.Count == 0)
                {
                    return data.ObjectIDs[i] ?? string.Empty;
                }
            }

            // Fallback when no root path exists: the first non-empty id at any position is taken.
            for (int i = 0; i < count; i++)
            {
                string id = data.ObjectIDs[i];
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Prefers the loaded asset's name. Without an asset it uses the file name without
        /// extension, so a path ending in "Crate.prefab" yields "Crate".
        /// </summary>
        private static string GetPrefabName(string path)
        {
            GameObject asset = LoadPrefabAsset(path);
            if (asset != null)
            {
                return asset.name;
            }

            return Path.GetFileNameWithoutExtension(path);
        }

        private static GameObject LoadPrefabAsset(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return AssetDatabase.LoadAssetAtPath<GameObject>(path);
        }

        /// <summary>
        /// Wraps one area id as a one-element list; a blank or null id becomes an empty list, which
        /// means every project prefab.
        /// </summary>
        internal static bool TryCollectSearchArea(string area, NimbleRegistry registry, out List<PrefabEntry> entries)
        {
            return TryCollectSearchAreas(string.IsNullOrWhiteSpace(area) ? new List<string>() : new List<string>() { area }, registry, out entries);
        }

        /// <summary>
        /// An empty or null list fills entries with every project prefab and succeeds. Otherwise
        /// blank items are skipped, and the first area that fails to resolve makes the whole call
        /// fail, leaving any entries already added in place.
        /// </summary>
        internal static bool TryCollectSearchAreas(List<string> areas, NimbleRegistry registry, out List<PrefabEntry> entries)
        {
            entries = new List<PrefabEntry>();
            if (areas == null || areas.Count == 0)
            {
                AddAllProjectPrefabs(entries);
                return true;
            }

            for (int i = 0; i < areas.Count; i++)
            {
                string text = areas[i] == null ? string.Empty : areas[i].Trim();
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }

                // A case-insensitive StringTable prefix is stripped before lookup, so an area
                // written with or without that prefix resolves to the same id.
                if (!TryAddSearchArea(text.StartsWith(StringTable.tj(), StringComparison.OrdinalIgnoreCase) ? text.Substring(StringTable.tj().Length).Trim() : text.Trim(), registry, entries))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the first registry prefab whose ObjectIDs contain the id, loads its asset and
        /// walks its stored index path to the area transform. Stops at that first matching prefab
        /// whether or not the load and walk succeed. An id that no prefab contains returns false.
        /// </summary>
        private static bool TryAddSearchArea(string id, NimbleRegistry registry, List<PrefabEntry> entries)
        {
            if (string.IsNullOrEmpty(id) || registry == null || registry.GameObjectRegistry == null)
            {
                return false;
            }

            List<PrefabObjectData> datas = CollectPrefabDatas(registry);
            for (int i = 0; i < datas.Count; i++)
            {
                PrefabObjectData data = datas[i];
                if (!TryFindIndexPath(data, id, out IntPath indexPath))
                {
                    continue;
                }

                GameObject prefab = LoadPrefabSafe(data.RelativeFilePath);
                if (prefab == null)
                {
                    return false;
                }

                // A null index path resolves to the prefab root itself.
                Transform area = FindByIndexPath(prefab.transform, indexPath == null ? null : indexPath.Items);
                if (area == null)
                {
                    // The stored path no longer fits the asset's hierarchy. This is logged and the
                    // loaded prefab is released, with any exception from the release ignored.
                    TicketProcessing.Logger.LogNote(StringTable.tK() + id + StringTable.tk() + data.RelativeFilePath + StringTable.bH());
                    try
                    {
                        PrefabUtility.UnloadPrefabContents(prefab);
                    }
                    catch
                    {
                    }

                    return false;
                }

                // SearchRoot is the area transform, while Instance keeps the prefab root so other
                // lookups can still walk index paths from the top.
                entries.Add( new PrefabEntry(area.gameObject, prefab, data ) );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear search for an exact, case-sensitive id match; on success indexPath may still be
        /// null when the stored path is null.
        /// </summary>
        private static bool TryFindIndexPath(PrefabObjectData data, string id, out IntPath indexPath)
        {
            indexPath = null;
            if (data == null || data.IndexPaths == null || data.ObjectIDs == null || string.IsNullOrEmpty(id))
            {
                return false;
            }

            int count = Math.Min(data.IndexPaths.Count, data.ObjectIDs.Count);
            for (int h = 0; h < count; h++)
            {
                if (!string.Equals(data.ObjectIDs[h], id, StringComparison.Ordinal))
                {
                    continue;
                }

                indexPath = data.IndexPaths[h];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null instead of throwing on load errors and logs the path and exception through
        /// the StringTable format.
        /// </summary>
        private static GameObject LoadPrefabSafe(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                return AssetDatabase.LoadAssetAtPath<GameObject>(path);
            }
            catch (Exception exception)
            {
                TicketProcessing.Logger.LogNote(string.Format(StringTable.tL(), path, exception));
                return null;
            }
        }

        /// <summary>
        /// Adds an entry for each registered prefab, or for every project prefab when the registry
        /// has none; null entries or a null registry add nothing.
        /// </summary>
        private static void AddAllPrefabEntries(NimbleRegistry registry, List<PrefabEntry> entries)
        {
            if (entries == null)
            {
                return;
            }
            
            if (registry == null)
            {
                return;
            }

            List<PrefabObjectData> datas = CollectPrefabDatas(registry);
            if (datas.Count == 0)
            {
                AddAllProjectPrefabs(entries);
                return;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                AddPrefabEntry(datas[i], entries);
            }
        }

        /// <summary>
        /// Ties one search area to its prefab. SearchRoot is where hierarchy collection begins,
        /// Instance is the loaded prefab root that index paths are resolved against, and Data is
        /// the registry record, which is null for prefabs found only by the project scan.
        /// </summary>
        internal sealed class PrefabEntry
        {
            internal readonly GameObject SearchRoot;
            internal readonly GameObject Instance;
            internal readonly PrefabObjectData Data;

            internal PrefabEntry(GameObject initialRoot, GameObject loadedRoot, PrefabObjectData prefabObjectData)
            {
                SearchRoot = initialRoot;
                Instance = loadedRoot;
                Data = prefabObjectData;
            }
        }

        /// <summary>
        /// Scans the project with the StringTable filter and folder. Prefabs that fail to load are
        /// skipped, and entries carry no registry data, so ids cannot be looked up through them.
        /// </summary>
        private static void AddAllProjectPrefabs(List<PrefabEntry> entries)
        {
            if (entries == null)
            {
                return;
            }

            string[] guids = AssetDatabase.FindAssets(StringTable.tJ(), new string[] { StringTable.Y() });
            string[] paths = new string[guids.Length];
            for (int i = 0; i < guids.Length; i++)
            {
                paths[i] = AssetDatabase.GUIDToAssetPath(guids[i]);
            }

            // Sorted ordinally so the searched prefabs come in a deterministic order.
            Array.Sort(paths, StringComparer.Ordinal);

            for (int i = 0; i < paths.Length; i++)
            {
                string path = paths[i];
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                GameObject prefab = LoadPrefabSafe(path);
                if (prefab == null)
                {
                    continue;
                }

                entries.Add(new PrefabEntry(prefab, prefab, null));
            }
        }

        /// <summary>
        /// Adds a whole-prefab entry for one registry record; records without a path or whose asset
        /// fails to load add nothing.
        /// </summary>
        private static void AddPrefabEntry(PrefabObjectData data, List<PrefabEntry> entries)
        {
            if (data == null || string.IsNullOrEmpty(data.RelativeFilePath))
            {
                return;
            }

            GameObject prefab = LoadPrefabSafe(data.RelativeFilePath);
            if (prefab == null)
            {
                return;
            }

            entries.Add(new PrefabEntry(prefab, prefab, data));
        }

        /// <summary>
        /// Maps a GameObject instance id to its registry id by walking every stored index path of
        /// every entry. When two paths reach the same object, the first id seen wins.
        /// </summary>
        private static Dictionary<int, string> BuildInstanceIdLookup(List<PrefabEntry> entries)
        {
            Dictionary<int, string> lookup = new Dictionary<int, string>();
            if (entries == null)
            {
                return lookup;
            }

            for (int i = 0; i < entries.Count; i++)
            {
                PrefabEntry entry = entries[i];
                if (entry == null || entry.Instance == null || entry.Data == null)
                {
                    continue;
                }

                List<IntPath> paths = entry.Data.IndexPaths;
                List<string> ids = entry.Data.ObjectIDs;
                if (paths == null || ids == null)
                {
                    continue;
                }

                int count = Math.Min(paths.Count, ids.Count);
                for (int j = 0; j < count; j++)
                {
                    IntPath path = paths[j];
                    string id = ids[j];
                    if (path == null || string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Paths that no longer fit the loaded hierarchy return null here and are
                    // skipped, not treated as errors.
                    Transform found = FindByIndexPath(entry.Instance.transform, path.Items);
                    if (found == null)
                    {
                        continue;
                    }

                    int instanceId = found.gameObject.GetInstanceID();
                    if (!lookup.ContainsKey(instanceId))
                    {
                        lookup.Add( instanceId, id );
                    }
                }
            }

            return lookup;
        }

        /// <summary>
        /// The reverse of BuildInstanceIdLookup: registry id to GameObject, with exact ordinal keys
        /// and the first occurrence of an id kept.
        /// </summary>
        private static Dictionary<string, GameObject> BuildIdLookup(List<PrefabEntry> entries)
        {
            Dictionary<string, GameObject> lookup = new Dictionary<string, GameObject>(StringComparer.Ordinal);
            if (entries == null)
            {
                return lookup;
            }

            for (int i = 0; i < entries.Count; i++)
            {
                AddEntryIds(entries[i], lookup);
            }

            return lookup;
        }

        /// <summary>
        /// Adds each id of one entry that is not already present. Entries without an instance or
        /// data, for example those from the project scan, add nothing.
        /// </summary>
        private static void AddEntryIds(PrefabEntry entry, Dictionary<string, GameObject> lookup)
        {
            if (entry == null || entry.Instance == null || entry.Data == null || lookup == null)
            {
                return;
            }

            List<IntPath> paths = entry.Data.IndexPaths;
            List<string> ids = entry.Data.ObjectIDs;
            if (paths == null || ids == null)
            {
                return;
            }

            int count = Math.Min(paths.Count, ids.Count);
            for (int j = 0; j < count; j++)
            {
                IntPath path = paths[j];
                string id = ids[j];
                if (path == null || string.IsNullOrEmpty(id) || lookup.ContainsKey(id))
                {
                    continue;
                }

                Transform found = FindByIndexPath(entry.Instance.transform, path.Items);
                if (found == null)
                {
                    continue;
                }

                lookup.Add( id, found.gameObject );
            }
        }

        /// <summary>
        /// Resolves target ids against the already loaded entries first. Ids not found there fall
        /// back to a registry scan that loads the owning prefab and appends it to entries.
        /// Unresolvable ids are dropped silently, and the result keeps input order.
        /// </summary>
        private static List<GameObject> ResolveTargets(List<string> targetIds, NimbleRegistry registry, List<PrefabEntry> entries)
        {
            List<GameObject> result = new List<GameObject>();
            if (targetIds == null || registry == null || entries == null)
            {
                return result;
            }

            Dictionary<string, GameObject> lookup = BuildIdLookup(entries);
            for (int i = 0; i < targetIds.Count; i++)
            {
                string id = string.IsNullOrWhiteSpace(targetIds[i]) ? string.Empty : targetIds[i].Trim();
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                if (lookup.TryGetValue(id, out GameObject target))
                {
                    result.Add(target);
                    continue;
                }

                if (!TryResolveTarget(id, registry, entries, out target) || target == null)
                {
                    continue;
                }

                result.Add(target);
                // This relies on TryResolveTarget having just appended the new entry at the end of
                // the list. Indexing the new entry lets later ids in the same prefab resolve from
                // the lookup without loading the prefab again.
                AddEntryIds(entries[entries.Count - 1], lookup);
            }

            return result;
        }

        /// <summary>
        /// Like TryAddSearchArea, but the entry added spans the whole prefab and the out value is
        /// the object at the id's path. Stops at the first prefab whose ids contain the given id.
        /// </summary>
        private static bool TryResolveTarget(string id, NimbleRegistry registry, List<PrefabEntry> entries, out GameObject target)
        {
            target = null;
            if (string.IsNullOrEmpty(id) || registry == null || registry.GameObjectRegistry == null || entries == null)
            {
                return false;
            }

            List<PrefabObjectData> datas = CollectPrefabDatas(registry);
            for (int i = 0; i < datas.Count; i++)
            {
                PrefabObjectData data = datas[i];
                if (!TryFindIndexPath(data, id, out IntPath indexPath))
                {
                    continue;
                }

                GameObject prefab = LoadPrefabSafe(data.RelativeFilePath);
                if (prefab == null)
                {
                    return false;
                }

                Transform found = FindByIndexPath(prefab.transform, indexPath != null ? indexPath.Items : null);
                if (found == null)
                {
                    // A stale path is logged and the lookup fails; unlike the area case, the
                    // loaded prefab is not released here.
                    TicketProcessing.Logger.LogNote(StringTable.tl() + id + StringTable.tk() + data.RelativeFilePath + StringTable.bH());
                    return false;
                }

                entries.Add(new PrefabEntry(prefab, prefab, data));
                target = found.gameObject;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows child indexes from the root, one level per item. For example, [1, 3] is the
        /// fourth child of the root's second child. An empty or null path returns the root, and any
        /// index out of range returns null.
        /// </summary>
        private static Transform FindByIndexPath(Transform root, List<int> indexPath)
        {
            if (root == null)
            {
                return null;
            }

            if (indexPath == null || indexPath.Count == 0)
            {
                return root;
            }

            Transform current = root;
            for (int i = 0; i < indexPath.Count; i++)
            {
                int index = indexPath[i];
                if (index < 0 || index >= current.childCount)
                {
                    return null;
                }

                current = current.GetChild(index);
            }

            return current;
        }

        /// <summary>
        /// Returns the id mapped to the object's instance id, or an empty string when the object,
        /// the lookup or the mapping is missing.
        /// </summary>
        private static string LookUpId(GameObject target, Dictionary<int, string> lookup)
        {
            if (target == null || lookup == null)
            {
                return string.Empty;
            }

            if (!lookup.TryGetValue(target.GetInstanceID(), out string id))
            {
                return string.Empty;
            }

            return id;
        }


        /// <summary>
        /// The first list keeps priority: its order is preserved and objects from the second list
        /// are appended only if their instance id has not appeared yet.
        /// </summary>
        private static List<GameObject> MergeUnique(List<GameObject> first, List<GameObject> second)
        {
            List<GameObject> result = new List<GameObject>();
            HashSet<int> seen = new HashSet<int>();
            AddUnique(result, seen, first);
            AddUnique(result, seen, second);

            return result;
        }

        /// <summary>
        /// Null objects are skipped before their instance id is read.
        /// </summary>
        private static void AddUnique(List<GameObject> result, HashSet<int> seen, List<GameObject> source)
        {
            if (source == null)
            {
                return;
            }

            for (int i = 0; i < source.Count; i++)
            {
                GameObject obj = source[i];
                if (obj == null)
                {
                    continue;
                }

                int instanceId = obj.GetInstanceID();
                if (!seen.Add(instanceId))
                {
                    continue;
                }

                result.Add(obj);
            }
        }

        /// <summary>
        /// Builds knowledge for the target objects and appends each one whose id is not already in
        /// the group. Targets with an empty id are never added, and duplicates among the targets
        /// themselves are added once.
        /// </summary>
        private static void AppendTargetKnowledges(ObjectContextGroup group, List<GameObject> targets, NimbleRegistry registry, SearchArguments arguments)
        {
            if (group == null || targets == null || targets.Count == 0)
            {
                return;
            }

            ObjectContextGroup targetGroup = KnowledgeBuilder.BuildObjectContextGroup( targets, registry, arguments, (item) => ResolveObjectId( item, registry ) );
            HashSet<string> knownIds = new HashSet<string>(StringComparer.Ordinal);
            for (int j = 0; j < group.ObjectKnowledges.Count; j++)
            {
                string id = group.ObjectKnowledges[j].Id;
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                knownIds.Add(id);
            }

            for (int j = 0; j < targetGroup.ObjectKnowledges.Count; j++)
            {
                ObjectKnowledge knowledge = targetGroup.ObjectKnowledges[j];
                if (knowledge == null || string.IsNullOrEmpty(knowledge.Id) || knownIds.Contains(knowledge.Id))
                {
                    continue;
                }

                // The group receives a new ObjectKnowledge constructed from the target-group one
                // rather than the instance held by targetGroup.
                group.ObjectKnowledges.Add(new ObjectKnowledge(knowledge));
                knownIds.Add(knowledge.Id);
            }
        }

        /// <summary>
        /// With no usable query, returns either nothing or a new list holding all of the source,
        /// depending on the flag; the source list is never returned itself.
        /// </summary>
        private static List<GameObject> FilterByQueries(List<string> queries, List<GameObject> source, bool emptyWhenNoQueries)
        {
            if (!HasQueries(queries))
            {
                return emptyWhenNoQueries ? new List<GameObject>() : new List<GameObject>(source);
            }

            return MatchQueries(queries, source);
        }

        /// <summary>
        /// Keeps source order. A candidate passes when at least one query matches it fully.
        /// </summary>
        private static List<GameObject> MatchQueries(List<string> queries, List<GameObject> source)
        {
            List<GameObject> results = new List<GameObject>();
            for (int i = 0; i < source.Count; i++)
            {
                GameObject candidate = source[i];
                if (MatchesAnyQuery(candidate, queries))
                {
                    results.Add(candidate);
                }
            }

            return results;
        }

        /// <summary>
        /// True when at least one query has non-whitespace text.
        /// </summary>
        private static bool HasQueries(List<string> queries)
        {
            if (queries == null)
            {
                return false;
            }

            for (int i = 0; i < queries.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(queries[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Queries are ORed together: each query is split into clauses that must all match, and the
        /// first query that fully matches wins. Blank queries are skipped rather than matching
        /// everything.
        /// </summary>
        private static bool MatchesAnyQuery(GameObject target, List<string> queries)
        {
            if (queries == null)
            {
                return false;
            }

            for (int i = 0; i < queries.Count; i++)
            {
                List<string> clauses = ParseClauses(queries[i]);
                if (clauses.Count == 0)
                {
                    continue;
                }

                if (MatchesAllClauses(target, clauses))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Flattens the clauses of every query into one list with no grouping per query.
        /// </summary>
        private static List<string> ParseAllClauses(List<string> queries)
        {
            List<string> output = new List<string>();
            if (queries == null)
            {
                return output;
            }

            for (int i = 0; i < queries.Count; i++)
            {
                output.AddRange( ParseClauses( queries[i] ) );
            }

            return output;
        }

        /// <summary>
        /// Splits on spaces. A token equal to either StringTable keyword, compared
        /// case-insensitively, is joined with the token after it and no space, so "K foo bar" with
        /// keyword K gives "Kfoo" and "bar". A keyword at the very end stays a lone clause.
        /// </summary>
        private static List<string> ParseClauses(string query)
        {
            List<string> output = new List<string>();
            if (string.IsNullOrWhiteSpace(query))
            {
                return output;
            }

            string[] tokens = query.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < tokens.Length; i++)
            {
                string token = tokens[i];
                if (string.Equals(token, StringTable.tM(), StringComparison.OrdinalIgnoreCase) || string.Equals(token, StringTable.tm(), StringComparison.OrdinalIgnoreCase))
                {
                    if (i + 1 < tokens.Length)
                    {
                        output.Add(token + tokens[i + 1]);
                        i++;
                        continue;
                    }
                }

                output.Add(token);
            }

            return output;
        }

        /// <summary>
        /// Clauses are ANDed; an empty clause list matches any object.
        /// </summary>
        private static bool MatchesAllClauses(GameObject target, List<string> clauses)
        {
            for (int i = 0; i < clauses.Count; i++)
            {
                if (!MatchesClause(target, clauses[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A clause with the first keyword prefix matches on component type names, one with the
        /// second keyword prefix matches on the object name, and any other clause is a
        /// case-insensitive substring match on the name. A keyword clause with no value after it
        /// matches no component, while a bare name keyword matches every name.
        /// </summary>
        private static bool MatchesClause(GameObject gameObject, string clause)
        {
            if (string.IsNullOrWhiteSpace(clause))
            {
                return true;
            }

            if (clause.StartsWith(StringTable.tM(), StringComparison.OrdinalIgnoreCase))
            {
                string value = clause.Substring(StringTable.tM().Length).Trim();
                return HasMatchingComponent(gameObject, value);
            }

            if (clause.StartsWith(StringTable.tm(), StringComparison.OrdinalIgnoreCase))
            {
                string nameValue = clause.Substring(StringTable.tm().Length).Trim();
                return gameObject.name.IndexOf(nameValue, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return gameObject.name.IndexOf(clause, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Case-insensitive substring match on each component's type name. A null component, such
        /// as a missing script, is compared using a StringTable placeholder name instead.
        /// </summary>
        private static bool HasMatchingComponent(GameObject gameObject, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            Component[] components = gameObject.GetComponents<Component>();
            for (int i = 0; i < components.Length; i++)
            {
                string componentName = components[i] == null ? StringTable.CN() : components[i].GetType().Name;
                if (componentName.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the registry record for a prefab root, preferring created records over existing
        /// ones. Matching by live root transform is tried first; asset path matching is used only
        /// when no root match exists.
        /// </summary>
        private static PrefabObjectData FindPrefabData(GameObjectRegistry objectRegistry, GameObject root)
        {
            if (objectRegistry == null || root == null)
            {
                return null;
            }

            PrefabObjectData created;
            if (TryFindByRoot(objectRegistry.CreatedPrefabDatas, root, out created))
            {
                return created;
            }

            PrefabObjectData existing;
            if (TryFindByRoot(objectRegistry.PrefabDatas, root, out existing))
            {
                return existing;
            }

            // Only reached when neither list holds this exact root object, for example for a
            // loaded asset root rather than the registered transform.
            string assetPath = GetPrefabAssetPath(root);
            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            if (TryFindByPath(objectRegistry.CreatedPrefabDatas, assetPath, out created))
            {
                return created;
            }

            if (TryFindByPath(objectRegistry.PrefabDatas, assetPath, out existing))
            {
                return existing;
            }

            return null;
        }

        private static bool TryFindByRoot(List<PrefabObjectData> datas, GameObject root, out PrefabObjectData result)
        {
            result = null;
            if (datas == null)
            {
                return false;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                PrefabObjectData data = datas[i];
                if (data != null && data.rootTransform != null && data.rootTransform.gameObject == root)
                {
                    result = data;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stored paths are slash-normalized and compared case-insensitively with the already
        /// normalized asset path.
        /// </summary>
        private static bool TryFindByPath(List<PrefabObjectData> datas, string assetPath, out PrefabObjectData result)
        {
            result = null;
            if (datas == null || string.IsNullOrEmpty(assetPath))
            {
                return false;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                PrefabObjectData data = datas[i];
                if (data == null || string.IsNullOrEmpty(data.RelativeFilePath))
                {
                    continue;
                }

                if (!string.Equals(AssetPathManager.NormalizeSlashes(data.RelativeFilePath), assetPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                result = data;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefab asset parts use their own asset path, instance parts use the source asset of
        /// their nearest instance root, and anything else falls back to its asset path. The result
        /// is slash-normalized, or empty when there is no path.
        /// </summary>
        private static string GetPrefabAssetPath(GameObject target)
        {
            if (target == null)
            {
                return string.Empty;
            }

            string assetPath = null;
            if (PrefabUtility.IsPartOfPrefabAsset(target))
            {
                assetPath = AssetDatabase.GetAssetPath(target);
            }
            else if (PrefabUtility.IsPartOfPrefabInstance(target))
            {
                assetPath = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(target);
            }
            else
            {
                assetPath = AssetDatabase.GetAssetPath(target);
            }

            if (!string.IsNullOrEmpty(assetPath))
            {
                return AssetPathManager.NormalizeSlashes(assetPath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Records the sibling index of each level while climbing toward the root, then reverses
        /// the list. For example, a grandchild at index 0 under a child at index 2 yields [2, 0].
        /// Returns null when the target is not under the given root and an empty list when it is
        /// the root.
        /// </summary>
        private static List<int> GetIndexPath(Transform target, Transform root)
        {
            if (target == null || root == null)
            {
                return null;
            }

            if (target == root)
            {
                return new List<int>();
            }

            List<int> indexPath = new List<int>();
            Transform current = target;
            while (current != null && current != root)
            {
                Transform parent = current.parent;
                if (parent == null)
                {
                    return null;
                }

                indexPath.Add(current.GetSiblingIndex());
                current = parent;
            }

            // The loop can also end on a null transform, so reaching the root must be confirmed
            // before the path is trusted.
            if (current != root)
            {
                return null;
            }

            indexPath.Reverse();
            return indexPath;
        }

        /// <summary>
        /// Rebuilds the stored paths from the live hierarchy whenever their count no longer equals
        /// the id count. Data without ids is left untouched.
        /// </summary>
        private static void EnsureIndexPaths(PrefabObjectData data, Transform root)
        {
            if (data == null || root == null || data.ObjectIDs == null)
            {
                return;
            }

            if (data.IndexPaths == null || data.IndexPaths.Count != data.ObjectIDs.Count)
            {
                data.IndexPaths = TransformPaths.BuildIntPaths( root );
            }
        }

        /// <summary>
        /// Returns the position of the first stored path equal to the given one, element by
        /// element, or -1 if none is found. A null stored path is treated as the root path and
        /// matches only an empty search path.
        /// </summary>
        private static int FindIndexPathPosition(List<IntPath> paths, List<int> indexPath)
        {
            if (paths == null || indexPath == null)
            {
                return -1;
            }

            for (int i = 0; i < paths.Count; i++)
            {
                List<int> items = paths[i]?.Items;
                if (items == null)
                {
                    if (indexPath.Count == 0)
                    {
                        return i;
                    }

                    continue;
                }

                if (items.Count != indexPath.Count)
                {
                    continue;
                }

                bool same = true;
                for (int k = 0; k < indexPath.Count; k++)
                {
                    if (items[k] != indexPath[k])
                    {
                        same = false;
                        break;
                    }
                }

                if (same)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
