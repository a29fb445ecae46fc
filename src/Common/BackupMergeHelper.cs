/*
 * Merges lists of ScriptNode and SliceSet index entries, and provides helpers for slices, string
 * lists, editor environment details and registry pruning. ScriptIndexMerger folds one list into
 * another one entry at a time through AddScriptNode and AddSliceSet. Entries are matched by script
 * name and class, then combined, inserted next to the match or appended. IndexUtils supplies the
 * SliceSet copying, slice coalescing and pruning those lists rely on. It also subtracts string
 * lists, builds an environment description from Unity editor settings, filters paths, and drops
 * registry entries that the scene, prefab and file context groups no longer reference. In the
 * merge methods, null inputs are logged through TicketProcessing.Logger and do not throw.
 */
using System.Collections.Generic;
using System.Linq;
using ElvoLia.Indexing;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Stateless; each method either changes and returns the mergeInto list it was given or returns
    /// a freshly built list, so callers should always keep the returned list.
    /// </summary>
    internal static class ScriptIndexMerger
    {
        #region Source Node Files

        /// <summary>
        /// Folds each node of mergeFrom into mergeInto in order via AddScriptNode, changing and
        /// returning mergeInto itself. When only one argument is null the other is returned as is,
        /// with no copy; when both are null the result is null.
        /// </summary>
        internal static List<ScriptNode> MergeScriptNodeLists(List<ScriptNode> mergeInto, List<ScriptNode> mergeFrom)
        {
            // a null list should be a programing error
            if (mergeInto == null || mergeFrom == null)
            {
                TicketProcessing.Logger.LogNote($"Trying to merge a null script node script");
                
                //if one is null, return nonNull one
                return mergeInto ?? mergeFrom;
            }
            
            // Walking a ToList snapshot keeps the loop valid even when both arguments are the same
            // list, since AddScriptNode adds to mergeInto.
            foreach (var node in mergeFrom.ToList())
            {
                mergeInto = AddScriptNode(mergeInto, node);
            }

            return mergeInto;
        }
        
        /// <summary>
        /// Unlike the ScriptNode overload, this never adds to or reorders the caller's lists. The
        /// result is a new list of SliceSet copies from CloneSliceSets, into which copies of
        /// mergeFrom's sets are folded in order by AddSliceSet; with one side null, a copy of the
        /// other is returned.
        /// </summary>
        internal static List<SliceSet> MergeScriptNodeLists(List<SliceSet> mergeInto, List<SliceSet> mergeFrom)
        {
            var mergeIntoIsNull = mergeInto == null;
            var mergeFromIsNull = mergeFrom == null;
            
            // If mergeInto is null, return mergeFrom
            // should present a log, because this is a programing error
            if (mergeIntoIsNull)
            {
                TicketProcessing.Logger.LogNote($"Trying to merge a null slice group into a nonNull one");
                if (!mergeFromIsNull)
                {
                    return IndexUtils.CloneSliceSets(mergeFrom);
                }
            }
            
            // if mergeFrom is null, return mergeInto
            // should present a log, because this is a programing error
            if (mergeFromIsNull)
            {
                TicketProcessing.Logger.LogNote($"Trying to merge a nonNull slice into a null one");
                if (!mergeIntoIsNull)
                {
                    return IndexUtils.CloneSliceSets(mergeInto);
                }
            }
            
            //if they are both null, there is nothing to merge, so return null.
            if (mergeIntoIsNull || mergeFromIsNull)
            {
                // Only reached when both lists are null, in which case both notes above have been
                // logged.
                return null;
            }
            
            var result = IndexUtils.CloneSliceSets(mergeInto);
            // mergeFrom is cloned as well, so the sets AddSliceSet inserts into result are new
            // SliceSet objects and not the caller's.
            foreach (var sliceSet in IndexUtils.CloneSliceSets(mergeFrom))
            {
                result = AddSliceSet(result, sliceSet);
            }
            return result;
        }
        
        internal static List<ScriptNode> AddScriptNode(List<ScriptNode> mergeInto,ScriptNode mergeFrom)
        {
            if (mergeInto == null || mergeFrom == null)
            {
                TicketProcessing.Logger.LogNote($"Trying to merge a null script node into a nonNull one");
                return mergeInto;
            }
            
            var backupScriptIndex = mergeInto.FindIndex(node =>
                node.scriptName == mergeFrom.scriptName);

            // this means, the script already exists inside this timeline, so we should merge them together
            if (backupScriptIndex != -1)
            {
                var existingNode = mergeInto[backupScriptIndex];
                
                // this means we should amend the existing one
                if (existingNode.@class == mergeFrom.@class)
                {
                    mergeInto[backupScriptIndex] = existingNode.Merge(mergeFrom);
                    return mergeInto;
                }
                
                // this means we should just put it underneath.
                // So if we merge source B into output A, we get a file who B comes after A. B should 'overriding' A
                mergeInto.Insert(backupScriptIndex + 1, mergeFrom);
                return mergeInto;
            }

            mergeInto.Add(mergeFrom);
            return mergeInto;
        }

        /// <summary>
        /// Folds one SliceSet into mergeInto in place. A set whose script name matches after
        /// AssetPathManager.AddExtension is applied to both sides, and whose ClassName is equal,
        /// absorbs mergeFrom's exposed slices. Otherwise mergeFrom itself, not a copy, is inserted
        /// after the last set with the same raw ScriptName or appended, which keeps the sets of one
        /// script next to each other.
        /// </summary>
        internal static List<SliceSet> AddSliceSet(List<SliceSet> mergeInto, SliceSet mergeFrom)
        {
            if (mergeInto == null || mergeFrom == null)
            {
                TicketProcessing.Logger.LogNote($"Trying to merge a null slice set into a nonNull one");
                return mergeInto;
            }

            if (!mergeFrom.IsValid()) //this means that we don't have exposed slices
            {
                return mergeInto;
            }
            
            //this list should always be one element.
            var match = mergeInto.FirstOrDefault(set => 
                App.AssetPaths.AssetPathManager.AddExtension(set.ScriptName) == App.AssetPaths.AssetPathManager.AddExtension(mergeFrom.ScriptName) && set.ClassName == mergeFrom.ClassName);

            // this means we should update the backup entry
            if (match != null)
            {
                // A matched set may carry a null slice list, so one is created before the loop
                // below adds to it.
                if (match.ExposedSlices == null)
                {
                    match.ExposedSlices = new List<Slice>();
                }
                
                // Each incoming slice is keyed by SliceSpan.x. An existing slice with the same x
                // is replaced only when the new y is at least as large; otherwise the incoming one
                // is dropped. A new x is inserted before the first existing slice with a larger x,
                // or appended. Slices added earlier in this loop take part in later lookups.
                // Example: existing (1,5),(10,12); incoming (1,8) replaces (1,5), (1,3) is
                // dropped, (7,9) goes to index 1 and (20,22) is appended.
                foreach (var newExposedSlice in mergeFrom.ExposedSlices)
                {
                    var isBackupSliceSet =
                        match.ExposedSlices.FirstOrDefault(existing => existing.SliceSpan.x == newExposedSlice.SliceSpan.x);

                    if (isBackupSliceSet != null)
                    {
                        //this means that the new slice is at least as large as the existing one, so it replaces it
                        if(newExposedSlice.SliceSpan.y >= isBackupSliceSet.SliceSpan.y)
                        {
                            var index = match.ExposedSlices.IndexOf(isBackupSliceSet);
                            match.ExposedSlices[index] = newExposedSlice;
                        }
                        // Both outcomes skip the insertion below, so this path never adds a second
                        // slice with an x that is already present.
                        continue;
                    }
                    
                    //we should put this in the correct position, correspondingly to its SliceSpan
                    var insertIndex = match.ExposedSlices.FindIndex(existing =>
                        existing.SliceSpan.x > newExposedSlice.SliceSpan.x ||
                        (existing.SliceSpan.x == newExposedSlice.SliceSpan.x && existing.SliceSpan.y > newExposedSlice.SliceSpan.y));
                    
                    if (insertIndex >= 0)
                    {
                        match.ExposedSlices.Insert(insertIndex, newExposedSlice);
                    }
                    else
                    {
                        match.ExposedSlices.Add(newExposedSlice);
                    }
                }

                return mergeInto;
            }

            // This lookup compares raw ScriptName and ignores ClassName, so a new class of a
            // script that is already listed lands right after that script's last set.
            var scriptInsertIndex = mergeInto.FindLastIndex(set => set.ScriptName == mergeFrom.ScriptName);
            if (scriptInsertIndex >= 0)
            {
                mergeInto.Insert(scriptInsertIndex + 1, mergeFrom);
            }
            else
            {
                mergeInto.Add(mergeFrom);
            }

            
            return mergeInto;
        }
        
        #endregion
    }
    
    internal static class IndexUtils
    {
        /// <summary>
        /// Concatenates backupTypePaths then backupTypeCodes, skipping null or empty ones, and
        /// removes whatever OriginalObjects already holds. Example: original [a], paths [a,b],
        /// codes [b,c] gives [b,c]. With original empty, the combined list comes back with repeats,
        /// e.g. [a,b,b,c]. With both backup lists empty, the result is OriginalObjects itself, not
        /// an empty list.
        /// </summary>
        internal static List<string> MergeStringLists(List<string> OriginalObjects, List<string> backupTypePaths, List<string> backupTypeCodes)
        {
            var combined = new List<string>();
            
            if (backupTypePaths != null && backupTypePaths.Count > 0)
            {
                combined.AddRange(backupTypePaths);
            }

            if (backupTypeCodes != null && backupTypeCodes.Count > 0)
            {
                combined.AddRange(backupTypeCodes);
            }

            return ExceptExcludedStrings(OriginalObjects, combined);
        }

        /// <summary>
        /// Returns the distinct elements of MergingObjects that are not in OriginalObjects.
        /// If either list is null or empty, the other list is returned.
        /// </summary>
        /// <param name="OriginalObjects">The list of original objects that is passed in</param>
        /// <param name="MergingObjects">The list of objects that is compared against the OriginalObjects</param>
        /// <returns></returns>
        internal static List<string> ExceptExcludedStrings(List<string> OriginalObjects, List<string> MergingObjects)
        {
            if (OriginalObjects == null || OriginalObjects.Count == 0)
            {
                return MergingObjects;
            }

            if (MergingObjects == null || MergingObjects.Count == 0)
            {
                return OriginalObjects;
            }

            // Membership uses ordinal, case-sensitive comparison, and Distinct then removes
            // repeats among the remaining values; the early returns above hand back the argument
            // list itself with no deduplication.
            var existingInOriginalObjects = new HashSet<string>(OriginalObjects, System.StringComparer.Ordinal);
            return MergingObjects
                .Where(x => !existingInOriginalObjects.Contains(x))
                .Distinct()
                .ToList();
        }
        
        #region Source
        
        /// <summary>
        /// Builds a new list with one SliceSet copy-constructor result per element; the argument
        /// must not be null, since the foreach would throw.
        /// </summary>
        internal static List<SliceSet> CloneSliceSets(List<SliceSet> sliceSets)
        {
            var safeCopy = new List<SliceSet>();
            foreach (var sliceSet in sliceSets)
            {
                safeCopy.Add(new SliceSet(sliceSet));
            }

            return safeCopy;
        }
        
        /// <summary>
        /// reorders the slices of every slice set that has exposed slices
        /// </summary>
        /// <param name="sliceSets"></param>
        /// <returns></returns>
        internal static List<SliceSet> CompactSliceSets(List<SliceSet> sliceSets)
        {
            // Null or empty input yields a new empty list, not null; otherwise the same list is
            // returned after its non-empty sets are reordered in place.
            if(sliceSets == null || sliceSets.Count == 0)
            {
                return new List<SliceSet>();
            }

            foreach (var sliceSet in sliceSets)
            {
                if(sliceSet.ExposedSlices == null || sliceSet.ExposedSlices.Count == 0) continue;
                sliceSet.ReorderSlices();
            }

            return sliceSets;
        }

        /// <summary>
        /// Drops every set that lacks at least one non-null exposed slice whose Validate() returns
        /// true. For the sets it keeps, it coalesces their exposed slices through the
        /// List&lt;Slice&gt; overload of CloneSliceSets and then calls ReorderSlices. The input
        /// list is changed in place and returned; null or empty input gives a new empty list.
        /// </summary>
        internal static List<SliceSet> RemoveEmptySliceSets(List<SliceSet> sliceSets)
        {
            if(sliceSets == null || sliceSets.Count == 0)
            {
                return new List<SliceSet>();
            }
            
            // Collect those that have no exposed slices (only hidden ones)
            var emptySliceSets = new List<SliceSet>();
            
            foreach (var sliceSet in sliceSets)
            {
                if (sliceSet.ExposedSlices == null || sliceSet.ExposedSlices.Count == 0 ||
                    !sliceSet.ExposedSlices.Any(slice => slice?.Validate() ?? false))
                {
                    // Removal waits for the second loop because removing from sliceSets while this
                    // foreach walks it would make the List enumeration throw.
                    emptySliceSets.Add(sliceSet);
                    continue;
                }


                // Overload resolution picks the List<Slice> version, which merges touching or
                // overlapping slices into combined ones.
                sliceSet.ExposedSlices = CloneSliceSets(sliceSet.ExposedSlices);
                sliceSet.ReorderSlices();
            }

            foreach (var emptySliceSet in emptySliceSets)
            {
                sliceSets.Remove(emptySliceSet);
            }
            
            return sliceSets;
        }
        
        /// <summary>
        /// Coalesces slices. After sorting by FirstLine, any slice that starts no later than one
        /// line after the current run's end joins that run: its Code is appended after a newline
        /// and the run's end becomes the larger LastLine. Each run keeps the SymbolID of its first
        /// slice. Example: (1-4),(5-8),(12-15) becomes (1-8) and (12-15). Null and lists of zero or
        /// one slice are returned unchanged.
        /// </summary>
        internal static List<Slice> CloneSliceSets(List<Slice> exposedSlices)
        {
            if (exposedSlices == null || exposedSlices.Count <= 1)
                return exposedSlices;

            // OrderBy is stable, so slices sharing a FirstLine keep their input order when their
            // code is joined.
            var ordered = exposedSlices.OrderBy(slice => slice.FirstLine).ToList();

            var mergedSlices = new List<Slice>();
            var currentStart = ordered[0].FirstLine;
            var currentEnd = ordered[0].LastLine;
            var currentBuilder = new System.Text.StringBuilder(ordered[0].Code);
            var currentSymbolID = ordered[0].SymbolID;


            for (var i = 1; i < ordered.Count; i++)
            {
                var next = ordered[i];

                //this means we don't leave any new lines
                if (next.FirstLine <= currentEnd + 1)
                {
                    currentEnd = System.Math.Max(currentEnd, next.LastLine);
                    currentBuilder.AppendLine().Append(next.Code);
                }
                else
                {
                    // A gap of at least one line closes the current run and starts a new one from
                    // next.
                    var mergedCode = currentBuilder.ToString();
                    mergedSlices.Add(
                        new Slice(new Vector2Int(currentStart, currentEnd), mergedCode, currentSymbolID));
                    currentStart = next.FirstLine;
                    currentEnd = next.LastLine;
                    currentBuilder = new System.Text.StringBuilder(next.Code);
                    currentSymbolID = next.SymbolID;
                }
            }
                
            // The last run is never closed inside the loop, so it is emitted here.
            mergedSlices.Add(
                new Slice(new Vector2Int(currentStart, currentEnd), currentBuilder.ToString(), currentSymbolID));
            
            exposedSlices = mergedSlices;
            return exposedSlices;
        }
        
        #endregion

        /// <summary>
        /// Needs the Unity editor, because it reads EditorUserBuildSettings and GetColorSpaceName
        /// uses AssetDatabase. Joins, in this order, the Unity version, render pipeline display
        /// name, rendering mode, active build target, mode display name and colour space, each
        /// preceded by a string-table piece and closed by a final one.
        /// </summary>
        internal static string BuildEnvironmentInfo()
        {
            string unityVersion = UnityEngine.Application.unityVersion;
            var renderPipelineInfo = App.Factories.RenderPipelineDetector.DetectActiveRenderPipeline();
            var modeDisplayName = App.Factories.RenderPipelineDetector.GetModeDisplayName();
            var colorSpace = GetColorSpaceName();
            var buildTargetPlatform = UnityEditor.EditorUserBuildSettings.activeBuildTarget.ToString();
            
            return 
                Localization.StringTable.Ld()+ unityVersion + 
                Localization.StringTable.LE() + renderPipelineInfo.DisplayName + 
                Localization.StringTable.LE() + renderPipelineInfo.RenderingMode +
                Localization.StringTable.LE() + buildTargetPlatform +
                Localization.StringTable.Le() + modeDisplayName + 
                Localization.StringTable.LF() + colorSpace +
                Localization.StringTable.HP();
        }

        private static string GetColorSpaceName()
        {
            // Loads the assets at a path taken from the string table and, through
            // SerializedObject, reads an integer property named by another table entry from the
            // first of them.
            Object[] playerSettings = UnityEditor.AssetDatabase.LoadAllAssetsAtPath(Localization.StringTable.Lf());
            if (playerSettings?.Length > 0 && playerSettings[0] != null)
            {
                var playerSerializedObject = new UnityEditor.SerializedObject(playerSettings[0]);
                var colorSpaceProp = playerSerializedObject.FindProperty(Localization.StringTable.LG());
                if (colorSpaceProp is not null)
                {
                    // Values 0, 1 and 2 map to fixed table entries; any other value is formatted
                    // into a table template, so the number still shows in the output.
                    switch (colorSpaceProp.intValue)
                    {
                        case 0:
                            return Localization.StringTable.Lg();
                        case 1:
                            return Localization.StringTable.LH();
                        case 2:
                            return Localization.StringTable.Lh();
                        default:
                            return string.Format(Localization.StringTable.LI(), colorSpaceProp.intValue);
                    }
                }
            }

            // Reached when nothing loads, the first asset is null, or the property is not found.
            return Localization.StringTable.LD();
        }
        
        /// <summary>
        /// True when the path contains both of two table strings, or any one of three others; a
        /// null or empty path is false. Matching is by case-sensitive substring.
        /// </summary>
        internal static bool IsTargetFileName(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;

            return (path.Contains(Localization.StringTable.Ed()) && path.Contains(Localization.StringTable.EE())) ||
                   path.Contains(Localization.StringTable.Li()) || path.Contains(Localization.StringTable.LJ()) || path.Contains(Localization.StringTable.Lj());            
        }
        
        /// <summary>
        /// Prunes registry entries that the current context no longer refers to, in three passes:
        /// game objects against scene IDs, prefabs against prefab IDs, and files and directories
        /// against file IDs. Live IDs come from every non-null group plus the user reference group.
        /// Null or empty IDs are skipped, and comparison is ordinal.
        /// </summary>
        internal static void RemoveUnreferencedRegistryEntries(TicketContext context, ElvoLia.Tickets.NimbleRegistry registry)
        {
            var liveGameObjectIds = new HashSet<string>(System.StringComparer.Ordinal);

            foreach (var group in context.sceneContext.groups)
            {
                if (group == null)
                {
                    continue;
                }

                foreach (var objectId in group.GetUniqueIds())
                {
                    if (!string.IsNullOrEmpty(objectId))
                    {
                        liveGameObjectIds.Add(objectId);
                    }
                }
            }

            var userReferenceSceneGroup = context.sceneContext.userReferenceSceneContextGroup;
            if (userReferenceSceneGroup != null)
            {
                foreach (var objectId in userReferenceSceneGroup.GetUniqueIds())
                {
                    if (!string.IsNullOrEmpty(objectId))
                    {
                        liveGameObjectIds.Add(objectId);
                    }
                }
            }

            var gameObjectRegistry = registry.GameObjectRegistry;
            // Walks a copy of the ID collection so RemoveExistingObject can change the registry
            // during the loop.
            foreach (var gameObjectId in new List<string>(gameObjectRegistry.ExistingGameObjectIds))
            {
                if (!liveGameObjectIds.Contains(gameObjectId))
                {
                    gameObjectRegistry.RemoveExistingObject(gameObjectId);
                }
            }

            var liveGroupedPrefabIds = new HashSet<string>(System.StringComparer.Ordinal);

            foreach (var group in context.prefabsContext.groups)
            {
                if (group == null)
                {
                    continue;
                }

                foreach (var objectId in group.GetUniqueIds())
                {
                    if (!string.IsNullOrEmpty(objectId))
                    {
                        liveGroupedPrefabIds.Add(objectId);
                    }
                }
            }

            var userReferencePrefabGroup = context.prefabsContext.userReferencePrefabContextGroup;
            if (userReferencePrefabGroup != null)
            {
                var groupObjects = userReferencePrefabGroup.GetUniqueIds();
                foreach (var objectId in groupObjects)
                {
                    if (!string.IsNullOrEmpty(objectId))
                    {
                        liveGroupedPrefabIds.Add(objectId);
                    }
                }
            }

            var missingTopIdsToDelete = new List<string>();
            // A prefab entry survives when any of its ObjectIDs is live; otherwise it is removed
            // by its first ID. Entries with no IDs or an empty first ID are left alone. Example:
            // IDs [p1,c1,c2] with only c2 live is kept.
            foreach (var prefabData in gameObjectRegistry.PrefabDatas)
            {
                if (prefabData?.ObjectIDs == null || prefabData.ObjectIDs.Count == 0)
                {
                    continue;
                }
                
                var topId = prefabData.ObjectIDs[0];
                if (string.IsNullOrEmpty(topId))
                {
                    continue;
                }

                var isHeldByContext = false;
                for (var i = 0; i < prefabData.ObjectIDs.Count; i++)
                {
                    var contextRootId = prefabData.ObjectIDs[i];
                    if (!string.IsNullOrEmpty(contextRootId) && liveGroupedPrefabIds.Contains(contextRootId))
                    {
                        isHeldByContext = true;
                        break;
                    }
                }

                if (!isHeldByContext)
                {
                    missingTopIdsToDelete.Add(topId);
                }
            }

            // Removal waits until the scan is done, so PrefabDatas is not altered while it is
            // being enumerated.
            foreach (var topId in missingTopIdsToDelete)
            {
                gameObjectRegistry.RemovePrefabsById(topId);
            }

            var liveFileIds = new HashSet<string>(System.StringComparer.Ordinal);

            foreach (var group in context.filesContext.groups)
            {
                if (group?.FileKnowledges == null)
                {
                    continue;
                }

                foreach (var fileKnowledge in group.FileKnowledges)
                {
                    var fileId = fileKnowledge?.Id;
                    if (fileId == null || string.IsNullOrEmpty(fileId.Value))
                    {
                        continue;
                    }

                    liveFileIds.Add(fileId.Value);
                }
            }

            var userReferenceFileGroup = context.filesContext.userReferenceFileContextGroup;
            if (userReferenceFileGroup?.FileKnowledges != null)
            {
                foreach (var fileKnowledge in userReferenceFileGroup.FileKnowledges)
                {
                    var fileId = fileKnowledge?.Id;
                    if (fileId == null || string.IsNullOrEmpty(fileId.Value))
                    {
                        continue;
                    }

                    liveFileIds.Add(fileId.Value);
                }
            }

            var fileRegistry = registry.FileRegistry;
            foreach (var fileId in new List<string>(fileRegistry.allKnownFileIds))
            {
                if (!liveFileIds.Contains(fileId))
                {
                    fileRegistry.RemoveById(fileId);
                }
            }

            var directoryRegistry = registry.DirectoryRegistry;
            // Directory IDs are checked against the same file-ID set gathered above, again over a
            // copy so removal can change the registry.
            foreach (var directoryId in new List<string>(directoryRegistry.allKnownDirectoryIds))
            {
                if (!liveFileIds.Contains(directoryId))
                {
                    directoryRegistry.RemoveById(directoryId);
                }
            }
        }
    }
}
