/*
 * Wraps the project's node map and applies text updates to it. ParseProjectText splits the text
 * into bracketed sections and passes each one to ProcesCSVSection, which routes it by name to the
 * modified, new or delete loader. Each loader turns the lines into NodeRecord entries through
 * GetProjectDataFromLines and then edits ProjectNodeMap.Nodes in place. After all sections run,
 * dependency IDs that match no node key are swapped for the ID of a node with that display name,
 * or dropped. ToString and PrintProject dump the nodes for inspection.
 */
using AnimatorExport;
using ElvoLia.Planning;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class ProjectSourceOfTruth
    {
        [JsonProperty("ProjectNodeMap_PSOT")]
        [SerializeField]
        internal NodeMap ProjectNodeMap;

        [JsonConstructor]
        internal ProjectSourceOfTruth([JsonProperty("ProjectNodeMap_PSOT")] NodeMap nodeMap)
        {
            ProjectNodeMap = nodeMap;
        }

        /// <summary>
        /// Throws if other is null, since ProjectNodeMap is read without a check.
        /// </summary>
        internal ProjectSourceOfTruth(ProjectSourceOfTruth other)
        {
            ProjectNodeMap = new NodeMap(other.ProjectNodeMap);
        }

        [ContextMenu("Print project")]
        internal void PrintProject()
        { 
            Logger.LogUnityWarning(ToString());
        }

        /// <summary>
        /// Appends each node's own text followed by a newline, in the map's enumeration order; an
        /// empty map gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string print = string.Empty;
            foreach (var node in ProjectNodeMap.Nodes)
            {
                print += node.Value.ToString();
                print += Environment.NewLine;
            }
            return print;
        }


        /// <summary>
        /// Expects lines such as "[New_ProjectNodes]" followed by "--Name:Enemy" and
        /// "--Description:Chases player". Each section is applied as soon as it is read, and
        /// nothing is rolled back, so a failure in a later section leaves earlier changes in place.
        /// </summary>
        public bool ParseProjectText(string CSV)
        {
            if (string.IsNullOrWhiteSpace(CSV))
            {
                return false;
            }

            // Splitting on both CR and LF with empty entries removed handles CRLF endings and
            // drops blank lines; whitespace-only lines still need the check below.
            var lines = CSV.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            string currentCsvSection = null;
            var sectionLines = new List<string>();

            foreach (var rawLine in lines)
            {
                var line = rawLine.Trim();
                if (string.IsNullOrEmpty(line))
                    continue;

                // A header is any trimmed line that begins with '[' and ends with ']'; the lines
                // gathered so far belong to the previous header and must be processed before the
                // shared list is cleared.
                if (line.StartsWith(@"[") && line.EndsWith(@"]"))
                {
                    // New section found
                    if (sectionLines.Count > 0)
                    {
                        ProcesCSVSection(currentCsvSection, sectionLines);
                    }

                    sectionLines.Clear();

                    // Trimming with the bracket characters strips every leading and trailing
                    // bracket, then spaces, so "[ New_ProjectNodes ]" yields "New_ProjectNodes".
                    currentCsvSection = line.Trim(new[] { '[', ']' }).Trim();
                    continue;
                }

                sectionLines.Add(line);
            }

            // Process the last section
            if (sectionLines.Count > 0)
            {
                ProcesCSVSection(currentCsvSection, sectionLines);
            }


            // Covers every node in the map, not only those touched by this text, so display-name
            // dependencies from any section are turned into keys.
            foreach (var node in ProjectNodeMap.Nodes.Values)
            {
                // Iterates a copy because the body removes from and appends to the same list,
                // which would break enumeration of the original.
                foreach (var dependencyNodeID in new List<string>(node.MajorDependencyNodeIDs))
                {
                    if (ProjectNodeMap.Nodes.ContainsKey(dependencyNodeID))
                    {
                        continue;
                    }

                    // Try to find node by name
                    Logger.LogUnityInfo("Unable to find node, trying to find match by name: " + dependencyNodeID);
                    // The unmatched string is removed first and then replaced, at the end of the
                    // list, by the ID of the first node whose DisplayName equals it. For example,
                    // "Player" with no such key but a node named Player keyed "n7" becomes "n7"; a
                    // string matching neither is simply dropped.
                    node.MajorDependencyNodeIDs.Remove(dependencyNodeID);
                    var n = ProjectNodeMap.Nodes.Values.FirstOrDefault((x) => x.DisplayName == dependencyNodeID);
                    if (n != null)
                    {
                        node.MajorDependencyNodeIDs.Add(n.ID);
                    }
                }
            }

            // Reports only whether the final section had lines: text ending in a header with
            // nothing after it returns false even though earlier sections were applied.
            return sectionLines.Count > 0;
        }


        /// <summary>
        /// Lines that appear before any header arrive with a null name and are ignored; names match
        /// exactly and case-sensitively, and an unknown section is logged and its lines discarded.
        /// </summary>
        private void ProcesCSVSection(string currentCsvSection, List<string> lines)
        {
            if (string.IsNullOrEmpty(currentCsvSection) || lines.Count == 0)
            {
                return;
            }

            Logger.LogStatus($"Attempting to load: [" + currentCsvSection + "] with records: " + lines.Count, 1);

            if (currentCsvSection == @"Modified_ProjectNodes")
            {
                LoadModifiedProjectNodesFromCSV(lines);
            }
            else if (currentCsvSection == @"New_ProjectNodes")
            {
                LoadNewProjectNodesFromCSV(lines);
            }
            else if (currentCsvSection == @"Delete_ProjectNodes")
            {
                LoadDeleteProjectNodesFromCSV(lines);
            }
            else
            {
                Logger.LogUnityWarning("Unknown Section: [" + currentCsvSection + "]");
            }
        }

        /// <summary>
        /// Applies records to existing nodes by ID and changes only what each record supplies. A
        /// non-empty name or description overwrites, any scripts replace the whole script list, and
        /// dependencies replace the list or clear it. A record with only "--ID:n3" and
        /// "--Description:Jumps" changes n3's description alone.
        /// </summary>
        private void LoadModifiedProjectNodesFromCSV(List<string> lines)
        {
            if (GetProjectDataFromLines(@"Modified_ProjectNodes", out List<NodeRecord> updatedNodes, lines))
            {
                foreach (var updatedNode in updatedNodes)
                {
                    Logger.LogStatus("Cached: " + JsonConvert.SerializeObject(updatedNode), 1);

                    if (!string.IsNullOrWhiteSpace(updatedNode.NodeId) && ProjectNodeMap.TryGetNode(updatedNode.NodeId, out NimbleNode node))
                    {
                        if (!string.IsNullOrEmpty(updatedNode.DisplayName))
                        {
                            node.DisplayName = updatedNode.DisplayName;
                        }

                        if (updatedNode.Scripts.Count > 0)
                        {
                            node.Scripts = new List<string>(updatedNode.Scripts);
                        }

                        if (!string.IsNullOrEmpty(updatedNode.Description))
                        {
                            node.Description = updatedNode.Description;
                        }

                        if (updatedNode.Dependencies.Count > 0)
                        {
                            Logger.LogStatus(updatedNode.Dependencies.First(), 1);
                        }

                        if (updatedNode.Dependencies.Count > 0)
                        {
                            // Only the first entry is checked, so "[Clear]" followed by "n2"
                            // clears the list and ignores "n2".
                            if (updatedNode.Dependencies.First() == @"[Clear]")
                            {
                                node.MajorDependencyNodeIDs.Clear();
                            }
                            else
                            {
                                node.MajorDependencyNodeIDs = new List<string>(updatedNode.Dependencies);
                            }

                        }

                        if (node.MajorDependencyNodeIDs.Count > 0)
                        {
                            Logger.LogStatus(node.MajorDependencyNodeIDs.First(), 1);
                        }
                    }
                    else
                    {
                        // Skips a record with an unknown or blank ID; later records in the
                        // section are still applied.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Each record becomes a fresh node keyed by that node's ID property, and any --ID line in
        /// the text is ignored. Dependencies on other new nodes must therefore use display names,
        /// which the pass in ParseProjectText resolves.
        /// </summary>
        private void LoadNewProjectNodesFromCSV(List<string> lines)
        {
            if (GetProjectDataFromLines(@"New_ProjectNodes", out List<NodeRecord> addNodes, lines))
            {
                foreach (var add in addNodes)
                {
                    var n = new NimbleNode(add.DisplayName, add.Description);
                    if (add.Scripts.Count > 0)
                    {
                        n.Scripts = new List<string>(add.Scripts);
                    }

                    if (add.Dependencies.Count > 0)
                    {
                        if (add.Dependencies.First() == @"[Clear]")
                        {
                            n.MajorDependencyNodeIDs.Clear();
                        }
                        else
                        {
                            n.MajorDependencyNodeIDs = new List<string>(add.Dependencies);
                        }
                    }

                    Logger.LogStatus(@"Attempting to add node: " + add.DisplayName + ": " + add.Description, 1);
                    ProjectNodeMap.Nodes.Add(n.ID, n);
                }
            }
            else
            {
                // GetProjectDataFromLines returns false only after catching an exception while
                // reading the lines.
                Logger.LogStatus("NodeMap New_ProjectNodes section found but unable to read properly", 1);
            }
        }

        /// <summary>
        /// Removes nodes by the ID each record carries. Other nodes' dependencies on a removed ID
        /// are not edited here; the pass in ParseProjectText drops them unless some node's display
        /// name equals that ID.
        /// </summary>
        private void LoadDeleteProjectNodesFromCSV(List<string> lines)
        {
            if (GetProjectDataFromLines(@"Delete_ProjectNodes", out List<NodeRecord> deleteNodes, lines))
            {
                Logger.LogStatus(@"Attempting to delete: " + deleteNodes.Count.ToString(), 1);
                foreach (var del in deleteNodes)
                {
                    ProjectNodeMap.Nodes.Remove(del.NodeId);
                }
            }
        }

        /// <summary>
        /// Splits a section's lines into records: a new one starts at each "--Name:" line in
        /// New_ProjectNodes and at each "--ID:" line in the modified and delete sections. Other
        /// known prefixes fill the current record, creating one if none exists, and unknown lines
        /// are skipped. For example, "--ID:n1", "--Description:A", "--ID:n2" gives two records.
        /// Repeated name, ID or description lines overwrite, while scripts and dependencies
        /// accumulate.
        /// </summary>
        bool GetProjectDataFromLines(string csvSection, out List<NodeRecord> projectData, List<string> lines)
        {
            projectData = new List<NodeRecord>();
            NodeRecord data = null;
            try
            {
                foreach (var line in lines)
                {
                    // The name and script prefixes match case-sensitively, while the ID,
                    // description and dependency prefixes ignore case; each value is trimmed after
                    // its prefix.
                    if (line.StartsWith(@"--Name:"))
                    {
                        if (csvSection == @"New_ProjectNodes")
                        {
                            if (data != null)
                            {
                                Logger.LogStatus(JsonConvert.SerializeObject(data), 1);
                                projectData.Add(data);
                            }

                            data = new NodeRecord();
                        }

                        if (data == null)
                            data = new NodeRecord();
                        data.DisplayName = line.Substring(@"--Name:".Length).Trim();
                    }
                    else if (line.StartsWith(@"--ID:", StringComparison.OrdinalIgnoreCase))
                    {
                        if (csvSection == @"Modified_ProjectNodes" || csvSection == @"Delete_ProjectNodes")
                        {
                            if (data != null)
                            {
                                Logger.LogStatus(data.NodeId + ": " + data.DisplayName + ": " + data.Description, 1);
                                projectData.Add(data);
                            }

                            data = new NodeRecord();
                        }

                        if (data == null)
                            data = new NodeRecord();
                        data.NodeId = line.Substring(@"--ID:".Length).Trim();
                    }
                    else if (line.StartsWith(@"--AssociatedScript:"))
                    {
                        if (data == null)
                            data = new NodeRecord();
                        data.Scripts.Add(line.Substring(@"--AssociatedScript:".Length).Trim());
                    }
                    else if (line.StartsWith(@"--Description:", StringComparison.OrdinalIgnoreCase))
                    {
                        if (data == null)
                            data = new NodeRecord();
                        data.Description = line.Substring(@"--Description:".Length).Trim();
                    }
                    else if (line.StartsWith(@"--DependentNode:", StringComparison.OrdinalIgnoreCase))
                    {
                        if (data == null)
                            data = new NodeRecord();
                        string id = line.Substring(@"--DependentNode:".Length).Trim();
                        data.Dependencies.Add(id);
                    }
                }

                // Add the last entry
                if (data != null)
                {
                    // The record being built when the lines run out has no later boundary line to
                    // close it, so it is added here.
                    projectData.Add(data);
                }

                return true;
            }
            catch
            {
                // Any exception logs the raw section and returns false; callers then skip the
                // section and discard records already built.
                Logger.LogUnityError(@"Section contents : " + JsonConvert.SerializeObject(lines));
            }

            return false;
        }
    }
}
