/*
 * Records one prefab file as parallel rows, each pairing an object ID with the child-index path of
 * one transform under the prefab root, with row 0 being the root itself. The building constructor
 * walks a live hierarchy and picks an ID for each row. It reuses a given root ID, or earlier IDs
 * matched by index path, while they are still free. It adds chosen IDs to the caller's ID list and
 * writes an indented text outline of names, IDs and components. ResolveGameObject maps an ID back
 * to a GameObject, either from the prefab asset for Direction.Forward or from a loaded root that
 * it keeps and marks dirty. SaveTo writes a dirty root back to its possibly renamed file and then
 * releases it, while Unload releases it without writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.AssetPaths;
using App.Config;
using App.Factories;
using Execution;
using ElvoLia.Unity;
using Newtonsoft.Json;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class PrefabObjectData
    {
        [JsonProperty("PrefabPath_RP")]
        [SerializeField]
        internal string RelativeFilePath;

        /// <summary>
        /// ObjectIDs[i] names the row whose path is IndexPaths[i], so both lists must keep the same
        /// length and order: lookups find an ID's position and then index IndexPaths with it.
        /// </summary>
        [JsonProperty("ObjectIDs_RP")]
        [SerializeField]
        internal List<string> ObjectIDs;

        /// <summary>
        /// Each entry is the preorder path of child indices from the prefab root:
        /// empty list = root; [2,0] = root's child 2, then that child's child 0.
        /// </summary>
        [JsonProperty("IndexPaths_RP")]
        [SerializeField]
        internal List<IntPath> IndexPaths;

        /// <summary>
        /// Runtime prefab root, set on creation from a live root or when a row is resolved;
        /// may be <see langword="null"/>.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        internal Transform rootTransform;

        /// <summary>
        /// Set when a non-Forward ResolveGameObject hands out a live object, and cleared by SaveTo
        /// and Unload. It is serialized, so a deserialized record can be dirty while rootTransform
        /// is null, in which case SaveTo does nothing.
        /// </summary>
        [JsonProperty("isDirty_RP")]
        [SerializeField]
        private bool isDirty;

        /// <summary>
        /// Builds a fingerprint of a path in child-index space.
        /// </summary>
        internal static string IndexPathKey(IReadOnlyList<int> indexPath)
        {
            // Null and empty paths both map to the empty string, so the root and a missing path
            // share one key; longer paths join their indices with a fixed separator, e.g. [2,0]
            // gives 2, the separator, then 0.
            if (indexPath == null || indexPath.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(EditorCore.a("'\u0002GjuFkfxFk{ztx}GU"), indexPath);
        }

        /// <summary>
        /// Reuses the ID recorded for this row's index path when it is non-empty, not yet given to
        /// another row of this root, and absent from taken; otherwise generates a new ID from the
        /// base name and file path. Example: with old IDs mapping path [1] to A, the row at [1]
        /// gets A unless A is already in taken or was used earlier in this walk.
        /// </summary>
        private static string AllocateUniqueID(string relativeFilePath, string baseName, List<string> taken,
            IDictionary<string, string> oldIdsByPath, List<int> path, HashSet<string> usedNowInRoot)
        {
            if (oldIdsByPath != null)
            {
                // Lookups use TransformPaths.JoinIndexPath, so keys in oldIdsByPath must be built
                // the same way to match.
                var pathKey = TransformPaths.JoinIndexPath(path);
                if (oldIdsByPath.TryGetValue(pathKey, out var previousId)
                    && !string.IsNullOrEmpty(previousId)
                    && !usedNowInRoot.Contains(previousId))
                {
                    if (taken == null || !taken.Contains(previousId))
                    {
                        return previousId;
                    }
                }
            }

            return RegistryIdGenerator.GeneratePrefabId(taken, baseName, relativeFilePath);
        }

        /// <summary>
        /// Delegates with no preferred root ID and no old IDs, so every row gets a newly generated
        /// ID.
        /// </summary>
        internal PrefabObjectData(string relativeFilePath, Transform transform, List<string> ipuniqueIDs, out string
            serializedData)
            : this(relativeFilePath, transform, ipuniqueIDs, null, null, out serializedData)
        {
        }

        /// <summary>
        /// Copies the lists so edits to the clone leave the source untouched, and turns a null path
        /// entry into an empty one, which resolves to the root. rootTransform is shared by
        /// reference, so saving or unloading one copy can release the object the other still points
        /// to.
        /// </summary>
        internal PrefabObjectData(PrefabObjectData clone)
        {
            ObjectIDs = new List<string>();
            IndexPaths = new List<IntPath>();
            RelativeFilePath = clone.RelativeFilePath;
            ObjectIDs = new List<string>(clone.ObjectIDs);
            IndexPaths = clone.IndexPaths
                .Select(x => x == null ? new IntPath(new List<int>()) : new IntPath(new List<int>(x.Items)))
                .ToList();
            rootTransform = clone.rootTransform;
            isDirty = clone.isDirty;
        }

        /// <summary>
        /// Delegates with a preferred root ID but no old IDs by path.
        /// </summary>
        internal PrefabObjectData(string relativeFilePath, Transform transform, List<string> ipuniqueIDs,
            string rootObjectIdToAssign, out string serializedData)
            : this(relativeFilePath, transform, ipuniqueIDs, rootObjectIdToAssign, null, out serializedData)
        {
        }

        /// <param name="oldIdsByIndexPath">Previous IDs keyed by index path; each is reused while still free. <see langword="null"/> to skip (fresh IDs for every row).</param>
        internal PrefabObjectData(string relativeFilePath, Transform transform, List<string> ipuniqueIDs,
            string rootObjectIdToAssign, IDictionary<string, string> oldIdsByIndexPath, out string serializedData)
        {
            // The lists are created before the null check, so a null transform yields an empty
            // record with empty serializedData rather than null lists.
            ObjectIDs = new List<string>();
            IndexPaths = new List<IntPath>();
            RelativeFilePath = relativeFilePath;
            rootTransform = transform;
            serializedData = string.Empty;
            if (transform == null)
            {
                return;
            }

            // Chosen IDs are added to this list, so later rows and later calls sharing the list
            // avoid them; a null argument gets a private list that is then discarded.
            ipuniqueIDs ??= new List<string>();

            // IndexPaths comes from BuildIntPaths, while IDs follow EnumerateIndexedDescendants;
            // row i pairs the two only if both walk the hierarchy in the same order.
            IndexPaths = TransformPaths.BuildIntPaths(transform);
            // Tracks IDs given out in this walk, so one old ID cannot be handed to two rows of the
            // same root even if the old map repeats it.
            var usedNowInRoot = new HashSet<string>();
            var isRootRow = true;
            foreach (var (t, path) in TransformPaths.EnumerateIndexedDescendants(transform))
            {
                // Should not occur if index path collection matches the prefab; still emit a row to keep alignment.
                if (t == null)
                {
                    // A fallback ID is built from the base name "Unknown" and is registered
                    // everywhere a normal ID would be.
                    var fallback = RegistryIdGenerator.GeneratePrefabId(ipuniqueIDs, "Unknown", relativeFilePath);
                    ipuniqueIDs.Add(fallback);
                    ObjectIDs.Add(fallback);
                    usedNowInRoot.Add(fallback);
                    continue;
                }

                var baseName = t.gameObject.name;
                string id;
                if (isRootRow)
                {
                    // The preferred root ID is used only when it is non-empty and not already in
                    // the shared list; passing an ID the caller has already added to ipuniqueIDs
                    // falls through to normal allocation and yields another ID.
                    if (!string.IsNullOrEmpty(rootObjectIdToAssign)
                        && !usedNowInRoot.Contains(rootObjectIdToAssign)
                        && (ipuniqueIDs == null || !ipuniqueIDs.Contains(rootObjectIdToAssign)))
                    {
                        id = rootObjectIdToAssign;
                    }
                    else
                    {
                        id = AllocateUniqueID(relativeFilePath, baseName, ipuniqueIDs, oldIdsByIndexPath, path,
                            usedNowInRoot);
                    }

                    isRootRow = false;
                }
                else
                {
                    id = AllocateUniqueID(relativeFilePath, baseName, ipuniqueIDs, oldIdsByIndexPath, path,
                        usedNowInRoot);
                }

                // Skips IDs already present, so the shared list gains no duplicates.
                if (ipuniqueIDs != null && !ipuniqueIDs.Contains(id))
                {
                    ipuniqueIDs.Add(id);
                }

                ObjectIDs.Add(id);
                usedNowInRoot.Add(id);
            }

            var sb = new StringBuilder();
            // Serialization starts from the empty root path at depth 0 and looks rows up in
            // IndexPaths, so it must run after IndexPaths and ObjectIDs are filled.
            SerializeObjectHierarchy(transform, new List<int>(), 0, sb);
            serializedData = sb.ToString();
        }

        /// <summary>
        /// Used by Json.NET: null lists become empty, and rootTransform stays null until
        /// ResolveGameObject loads a root.
        /// </summary>
        [JsonConstructor]
        internal PrefabObjectData(
            [JsonProperty("PrefabPath_RP")] string relativePath,
            [JsonProperty("ObjectIDs_RP")] List<string> objectIDs,
            [JsonProperty("IndexPaths_RP")] List<IntPath> indexPaths,
            [JsonProperty("isDirty_RP")] bool isDirty)
        {
            RelativeFilePath = relativePath;
            ObjectIDs = objectIDs ?? new List<string>();
            IndexPaths = indexPaths ?? new List<IntPath>();
            this.isDirty = isDirty;
        }

        /// <summary>
        /// Does nothing unless the record is dirty and holds a root; otherwise writes the root to
        /// its file and then releases it.
        /// </summary>
        internal void SaveTo(AssetPathManager prefab)
        {
            if (!isDirty || rootTransform == null)
            {
                return;
            }

            // The flag is cleared before writing, so an overwrite that throws leaves the record
            // marked clean and a later SaveTo will not retry it.
            isDirty = false;
            // RenamePrefabFile may return another path for this root; the stored path changes only
            // when it differs ignoring case, so a change in letter case alone keeps the old
            // spelling.
            var resolvedRelativePath = AssetPathManager.RenamePrefabFile(
                RelativeFilePath, rootTransform.gameObject);
            if (!string.Equals(resolvedRelativePath, RelativeFilePath, StringComparison.OrdinalIgnoreCase))
            {
                RelativeFilePath = resolvedRelativePath;
            }

            prefab.OverwritePrefab(RelativeFilePath, rootTransform.gameObject);
            if (rootTransform != null)
            {
                if (EditorSceneManager.IsPreviewSceneObject(rootTransform.gameObject))
                {
                    // rootTransform from LoadPrefabContents; must unload to avoid orphan preview scenes.
                    PrefabUtility.UnloadPrefabContents(rootTransform.gameObject);
                }

                // A root that is part of a prefab instance is destroyed after its content has been
                // written.
                if (rootTransform != null && PrefabUtility.IsPartOfPrefabInstance(rootTransform.gameObject))
                {
                    UnityEngine.Object.DestroyImmediate(rootTransform.gameObject);
                }

                // The root is forgotten in every case, so the next non-Forward ResolveGameObject
                // loads the prefab again.
                rootTransform = null;
            }
        }

        /// <summary>
        /// Releases the loaded root without writing it and clears the dirty flag; only
        /// preview-scene contents are unloaded, and any other root is just forgotten.
        /// </summary>
        internal void Unload()
        {
            if (rootTransform != null && EditorSceneManager.IsPreviewSceneObject(rootTransform.gameObject))
            {
                PrefabUtility.UnloadPrefabContents(rootTransform.gameObject);
            }

            rootTransform = null;
            isDirty = false;
        }

        /// <summary>
        /// Same reuse rule as the overload above, minus the check against IDs already given out in
        /// the current walk, so only taken guards against reuse.
        /// </summary>
        private static string AllocateUniqueID(string relativeFilePath, string baseName, List<string> taken,
            Dictionary<string, string> oldIdsByPath, List<int> path)
        {
            if (oldIdsByPath != null)
            {
                var pathKey = TransformPaths.JoinIndexPath(path);
                if (oldIdsByPath.TryGetValue(pathKey, out var previousId)
                    && !string.IsNullOrEmpty(previousId))
                {
                    if (taken == null || !taken.Contains(previousId))
                    {
                        return previousId;
                    }
                }
            }

            return RegistryIdGenerator.GeneratePrefabId(taken, baseName, relativeFilePath);
        }

        /// <summary>
        /// Finds the ID's row, then walks that row's child indices from a root: a freshly loaded
        /// prefab asset for Direction.Forward, otherwise a kept editable root. Returns null for an
        /// unknown ID, a failed load or a path that no longer fits the hierarchy.
        /// </summary>
        internal GameObject ResolveGameObject(string objectId, Direction loc)
        {
            var i = ObjectIDs.IndexOf(objectId);
            if (i < 0)
            {
                return null;
            }

            if (loc == Direction.Forward)
            {
                var gitSrcAsset = PrefabHelpers.LoadPrefabAtPath(RelativeFilePath, Direction.Forward);
                if (gitSrcAsset == null)
                {
                    return null;
                }

                // Row 0 is the root, so the asset itself is returned without consulting
                // IndexPaths.
                if (i == 0)
                {
                    return gitSrcAsset;
                }

                // Missing or too few paths are rebuilt from the asset, which replaces the stored
                // paths of every row.
                if (IndexPaths == null || i >= IndexPaths.Count || IndexPaths[i] == null)
                {
                    IndexPaths = TransformPaths.BuildIntPaths(gitSrcAsset.transform);
                }

                // Logs and gives up when even the rebuilt paths have no entry for this row.
                if (i >= IndexPaths.Count || IndexPaths[i] == null)
                {
                    TicketProcessing.Logger.LogDetail(EditorCore.a("%g|m\u0001\u0001ns}SnQZzmjny\u0082u{~Zur\u007fjy¥i{Wsyym`0\n")
                                           + objectId + EditorCore.a("g/P\u007fl}j{hn|ytwmFitjwq~ZOy\u007fz}ln")
                                           + RelativeFilePath + EditorCore.a("¡!?bgy{GIVJJJJJJ"));
                    return null;
                }

                var gt = IndexPaths[i].Items;
                var gitRow = ResolveChildByIndexPathUnder(gitSrcAsset.transform, gt);
                return gitRow != null ? gitRow.gameObject : null;
            }

            if (rootTransform != null && PrefabUtility.IsPartOfPrefabAsset(rootTransform.gameObject))
            {
                // Defensive: never mutate or return asset content through this path.
                rootTransform = null;
            }

            if (rootTransform == null)
            {
                // Loaded with the caller's direction and kept, so later calls and SaveTo work on
                // the same root.
                var liveRoot = PrefabHelpers.LoadPrefabAtPath(RelativeFilePath, loc);
                if (liveRoot == null)
                {
                    return null;
                }

                rootTransform = liveRoot.transform;
            }

            if (IndexPaths == null)
            {
                IndexPaths = new List<IntPath>();
            }

            if (i >= IndexPaths.Count || IndexPaths[i] == null)
            {
                // Rebuilding from the live root replaces every stored path; rows stay correct only
                // if the hierarchy keeps the order it had when the IDs were assigned.
                IndexPaths = TransformPaths.BuildIntPaths(rootTransform);
            }

            if (i >= IndexPaths.Count || IndexPaths[i] == null)
            {
                TicketProcessing.Logger.LogDetail(EditorCore.a("%g|m\u0001\u0001ns}SnQZzmjny\u0082u{~Zur\u007fjy¥i{Wsyym`\\PG\u007fl}j{hn|ytwmFGhiw|s\u007f[O@\\K")
                                       + objectId + EditorCore.a("g/P\u007fl}j{hn|ytwmFitjwq~ZOy\u007fz}ln")
                                       + RelativeFilePath + EditorCore.a("¡!?bgy{@\\H@KKKKK"));
                return null;
            }

            var p = IndexPaths[i];
            var t = ResolveChildByIndexPathUnder(p.Items);
            if (t == null)
            {
                // A path that no longer fits drops the root, so the next call loads it again.
                rootTransform = null;
                return null;
            }

            // Marks the record dirty, so any object handed out here is written back by the next
            // SaveTo.
            isDirty = true;
            return t.gameObject;
        }

        /// <summary>
        /// True only when the ID is one of this record's rows and some asset loads from
        /// RelativeFilePath; it does not check that the row's path still resolves.
        /// </summary>
        internal bool HasObjectAsset(string objectId)
        {
            var containsId = ObjectIDs.Contains(objectId);
            var af = RelativeFilePath;
            return containsId && AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(af) != null;
        }

        /// <summary>
        /// Writes one line per row, depth-first in child order: two spaces of indent per depth,
        /// then the name, the row's ID and the component list. A transform whose path has no row
        /// stops the recursion there, so its whole subtree is left out. Each call searches
        /// IndexPaths linearly for its path.
        /// </summary>
        private void SerializeObjectHierarchy(Transform transform, List<int> path, int depth, StringBuilder sb)
        {
            var pathIndex = IndexPaths.FindIndex(p => p.Items.SequenceEqual(path));
            if (pathIndex < 0)
            {
                return;
            }

            var objectId = ObjectIDs[pathIndex];
            var components = transform.GetComponents<Component>();
            var componentDescriptors = new List<string>();
            foreach (var comp in components)
            {
                // A null component stands for a missing script and gets a placeholder, so the line
                // still shows it.
                if (comp == null)
                {
                    componentDescriptors.Add("<MissingScript>");
                    continue;
                }

                // Transform is skipped because every GameObject has one.
                if (comp is Transform)
                {
                    continue;
                }

                var typeName = comp.GetType().Name;
                // Only MonoBehaviour subclasses go through AddExtension; built-in components keep
                // the bare type name.
                if (comp.GetType().IsSubclassOf(typeof(MonoBehaviour)))
                {
                    typeName = AssetPathManager.AddExtension(typeName);
                }

                componentDescriptors.Add(typeName);
            }

            // ApplyTooltip gets the list before it is joined, so any change it makes to the list
            // shows up in the written line.
            ComponentRegistry.ApplyTooltip(transform.gameObject, componentDescriptors);
            var componentList = componentDescriptors.Count > 0
                ? EditorCore.a("ú") + string.Join(EditorCore.a("gg"), componentDescriptors)
                : EditorCore.a("");

            var indent = new string(' ', depth * 2);
            sb.AppendLine(indent + EditorCore.a("~Z") + transform.name + EditorCore.a("gkt") + objectId
                          + EditorCore.a("Z") + componentList);

            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                // Each child extends its own copy of the parent's path, so siblings never share a
                // list; e.g. child 0 of the root's child 2 gets [2,0].
                var childPath = new List<int>(path) { i };
                SerializeObjectHierarchy(child, childPath, depth + 1, sb);
            }
        }

        /// <summary>
        /// Resolves <paramref name="items"/> from the prefab root; empty items returns the root.
        /// </summary>
        private Transform ResolveChildByIndexPathUnder(List<int> items)
        {
            return ResolveChildByIndexPathUnder(rootTransform, items);
        }

        /// <summary>
        /// Walks one child index per level, and any index below zero or at least childCount returns
        /// null. Example: [2,0] under a root with three children returns child 0 of the root's
        /// child 2, while [3] returns null.
        /// </summary>
        private static Transform ResolveChildByIndexPathUnder(Transform root, List<int> items)
        {
            if (root == null || items == null)
            {
                return null;
            }

            var current = root;
            foreach (var t in items)
            {
                if (t < 0 || t >= current.childCount)
                {
                    return null;
                }

                current = current.GetChild(t);
            }

            return current;
        }
    }
}
