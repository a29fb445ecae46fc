/*
 * Recomputes each plan node's minor dependencies from script references and reports whether any
 * node's set of dependency names changed. DependenciesChanged first snapshots the map with the
 * NodeMap copy constructor and clears the minor lists. It then indexes nodes by normalized script
 * key and by unique file name, gathers per-script reference sets from
 * ScriptIndexer.ParseScriptNodes, and resolves each reference to a node, first by key and then by
 * file name. Nodes are edited in place, and the snapshot serves only the final comparison.
 * NormalizeScriptKey and GetScriptFileName produce the keys every lookup uses, and ScriptFile
 * loads one script's source text when constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.AssetPaths;
using Localization;
using ElvoLia.Indexing;
using ElvoLia.Planning;
using TicketProcessing;
using UnityEditor;

namespace Common
{
    internal static class DependencyResolver
    {
        /// <summary>
        /// Rebuilds the minor dependencies of every node from the script references
        /// and reports whether they differ from before.
        /// </summary>
        internal static bool DependenciesChanged(NodeMap map, string scriptsRoot)
        {
            // These guards return false before the map is touched, so existing dependency lists
            // stay as they were.
            if (map == null || map.Nodes == null || map.Nodes.Count == 0)
            {
                Logger.LogDetail(StringTable.mf());
                return false;
            }
            if (string.IsNullOrWhiteSpace(scriptsRoot))
            {
                Logger.LogDetail(StringTable.mG());
                return false;
            }

            List<ScriptNode> scriptNodes = ScriptIndexer.ParseScriptNodes(scriptsRoot);
            if (scriptNodes == null || scriptNodes.Count == 0)
            {
                Logger.LogDetail(StringTable.mg());
                return false;
            }

            // The snapshot must be taken before the lists are cleared below, since it is the only
            // record of the old dependencies.
            NodeMap previous = new NodeMap(map);
            var nodesByScript = new Dictionary<string, NimbleNode>(StringComparer.OrdinalIgnoreCase);

            foreach (NimbleNode node in map.Nodes.Values)
            {
                // Existing lists are cleared rather than replaced, and missing ones are created,
                // so every node, including one without scripts, has empty non-null lists before
                // resolution.
                node.MinorDependencyNodeIDs?.Clear();
                node.MinorDependencyNodeNames?.Clear();
                node.MinorDependencyNodeIDs ??= new List<string>();
                node.MinorDependencyNodeNames ??= new List<string>();

                if (node.Scripts != null)
                {
                    foreach (string script in node.Scripts)
                    {
                        string key = NormalizeScriptKey(script);
                        if (!string.IsNullOrEmpty(key) && !nodesByScript.ContainsKey(key))
                        {
                            // When two nodes list the same script key, the first one enumerated
                            // owns it and later ones are ignored.
                            nodesByScript.Add(key, node);
                        }
                    }
                }
            }

            // Only file names that belong to a single script can be matched by name.
            Dictionary<string, NimbleNode> nodesByFileName = nodesByScript.Keys
                .GroupBy(GetScriptFileName, StringComparer.OrdinalIgnoreCase)
                .Where(group => group.Count() == 1)
                .ToDictionary(group => group.Key, group => nodesByScript[group.First()], StringComparer.OrdinalIgnoreCase);

            // Keyed case-insensitively by normalized path, and index entries with the same key
            // merge into one set. When a path normalizes to null, the script name passed through
            // AddExtension is used as the key instead.
            var referencesByScript = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (ScriptNode scriptNode in scriptNodes)
            {
                string scriptKey = NormalizeScriptKey(scriptNode.scriptPath);
                if (string.IsNullOrEmpty(scriptKey))
                {
                    scriptKey = AssetPathManager.AddExtension(scriptNode.scriptName);
                }

                if (!referencesByScript.TryGetValue(scriptKey, out HashSet<string> references))
                {
                    references = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    referencesByScript[scriptKey] = references;
                }

                if (scriptNode.referencedScripts != null)
                {
                    foreach (string reference in scriptNode.referencedScripts)
                    {
                        // References get the same normalization and the same AddExtension
                        // fallback, so they can match keys in nodesByScript.
                        string referenceKey = NormalizeScriptKey(reference);
                        if (string.IsNullOrEmpty(referenceKey))
                        {
                            referenceKey = AssetPathManager.AddExtension(reference);
                        }
                        references.Add(referenceKey);
                    }
                }
            }

            foreach (NimbleNode node in map.Nodes.Values)
            {
                // Nodes without scripts keep the empty lists from the clearing pass.
                if (node.Scripts == null || node.Scripts.Count == 0) continue;

                // The sets drop duplicates when several scripts reference the same node; names use
                // the default comparer here, while the final comparison ignores case.
                var dependencyNames = new HashSet<string>();
                var dependencyIds = new HashSet<string>();

                foreach (string script in node.Scripts)
                {
                    string scriptKey = NormalizeScriptKey(script);
                    if (string.IsNullOrWhiteSpace(scriptKey) || !referencesByScript.TryGetValue(scriptKey, out HashSet<string> references))
                    {
                        continue;
                    }

                    foreach (string reference in references)
                    {
                        NimbleNode dependency = null;
                        // Only references starting with the GI() prefix are tried as full keys.
                        // Other references, and keys no node owns, fall back to the file-name map,
                        // which holds only names no other script shares: with keys "A/Foo.cs" and
                        // "B/Foo.cs", a bare "Foo.cs" resolves to nothing.
                        if (reference.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase))
                        {
                            nodesByScript.TryGetValue(reference, out dependency);
                        }
                        if (dependency == null)
                        {
                            string fileName = GetScriptFileName(reference);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                nodesByFileName.TryGetValue(fileName, out dependency);
                            }
                        }
                        // A node's references to its own scripts are not recorded as dependencies.
                        if (dependency != null && dependency != node)
                        {
                            dependencyNames.Add(dependency.DisplayName);
                            dependencyIds.Add(dependency.ID);
                        }
                    }
                }

                node.MinorDependencyNodeNames ??= new List<string>();
                node.MinorDependencyNodeIDs ??= new List<string>();
                // Appends to the lists emptied earlier; HashSet enumeration order is not fixed,
                // which the set-based comparison below tolerates.
                node.MinorDependencyNodeNames.AddRange(dependencyNames);
                node.MinorDependencyNodeIDs.AddRange(dependencyIds);
            }

            foreach (KeyValuePair<string, NimbleNode> pair in map.Nodes)
            {
                // A key absent from the snapshot counts as a change.
                if (!previous.Nodes.TryGetValue(pair.Key, out NimbleNode before))
                {
                    return true;
                }

                List<string> oldNames = before.MinorDependencyNodeNames ?? new List<string>();
                List<string> newNames = pair.Value.MinorDependencyNodeNames ?? new List<string>();
                // Only names are compared, ignoring case and order: old ["A","b"] and new
                // ["B","a"] count as unchanged. Changes to IDs alone are not reported.
                var oldSet = new HashSet<string>(oldNames, StringComparer.OrdinalIgnoreCase);
                var newSet = new HashSet<string>(newNames, StringComparer.OrdinalIgnoreCase);
                if (!oldSet.SetEquals(newSet))
                {
                    return true;
                }
            }

            // Catches nodes that existed before but are gone now, which the loop above cannot see.
            if (previous.Nodes.Count > map.Nodes.Count)
            {
                return true;
            }
            return false;
        }

        internal static string NormalizeScriptKey(string path)
        {
            // Blank paths give null, which callers treat as having no key.
            if (string.IsNullOrWhiteSpace(path)) return null;

            path = AssetPathManager.NormalizeSlashes(path);
            // After slash normalization, paths starting with the GI() prefix are returned as they
            // are. Other fully qualified paths are converted with ToAssetPath, and relative ones
            // are returned unchanged.
            if (path.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            if (Path.IsPathFullyQualified(path))
            {
                return AssetPathManager.ToAssetPath(path);
            }
            return path;
        }

        internal static string GetScriptFileName(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;

            // The file name is the last segment after slash normalization; "A/B/Foo.cs" gives
            // "Foo.cs".
            return Path.GetFileName(AssetPathManager.NormalizeSlashes(path));
        }
    }

    /// <summary>
    /// One script file with its loaded source; the constructor sets only FileName, ScriptPath,
    /// Index and Source, leaving the other fields at their defaults.
    /// </summary>
    internal class ScriptFile
    {
        internal string FileName;
        internal string Label;
        internal string ScriptPath;
        internal int Index;
        internal int Priority;
        internal string Source;
        internal bool IsLoaded;
        internal string Tag;

        internal string GetGuid()
        {
            // Looks the GUID up through Unity's AssetDatabase using the normalized script path.
            return AssetDatabase.AssetPathToGUID(ScriptPath);
        }

        internal int CountLines()
        {
            // Returns the EstimateTokenCount value for Source, not a count of line breaks.
            return EntryCollection.EstimateTokenCount(Source);
        }

        internal ScriptFile(string path, int index)
        {
            // FileName is the last path segment passed through AddExtension, while ScriptPath
            // keeps the full normalized path.
            FileName = AssetPathManager.AddExtension(Path.GetFileName(path));
            ScriptPath = AssetPathManager.NormalizeSlashes(path);
            Index = index;

            string fullPath = AssetPathManager.ResolveFullPath(ScriptPath);
            // The file is read once, here. A missing file leaves Source empty, and an empty source
            // from either cause is logged with the resolved full path.
            Source = File.Exists(fullPath) ? File.ReadAllText(fullPath) : string.Empty;
            if (string.IsNullOrEmpty(Source))
            {
                Logger.LogDetail(StringTable.mH() + fullPath);
            }
        }
    }
}
