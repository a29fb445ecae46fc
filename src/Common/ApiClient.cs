/*
 * Builds a node graph from indexed script files and repairs such graphs so they have one anchor
 * and no cycles. EntryCollection lists the files when it is constructed. Load groups them through
 * IndexMapParser and then logs and validates the grouping, which ApplyOverrides reads.
 * NodeGraphResolver.ValidateGraph edits each node's MajorDependencyNodeIDs and Children in place
 * in a fixed order and returns its repairs as log lines. Nodes are keyed by display name in
 * map.Nodes and by ID in an index that is rebuilt between steps.
 */
using System.Linq;

namespace Common
{
	/// <summary>
	/// Items is the flat file list used for index bounds and node creation; GroupedItems maps a
	/// group name to its ordered entries.
	/// </summary>
	internal class EntryCollection
	{
		/// <summary>
		/// Both fields are kept out of Unity serialization and the Inspector.
		/// </summary>
		[System.NonSerialized]
		[UnityEngine.HideInInspector]
		internal System.Collections.Generic.List<ScriptFile> Items = new System.Collections.Generic.List<ScriptFile> ();

		/// <summary>
		/// Group keys ignore case here, but Load replaces this instance with the parser's result.
		/// </summary>
		[System.NonSerialized]
		[UnityEngine.HideInInspector]
		internal System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ScriptFile>> GroupedItems = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ScriptFile>> (System.StringComparer.OrdinalIgnoreCase);

		internal EntryCollection ()
		{
			Items = ScriptIndexer.ListScriptFiles ();
		}

		/// <summary>
		/// Sets Priority to each entry's position in the group (0, 1, 2 for three entries) and
		/// applies labels keyed by FileName. Blank labels are logged but still assigned, and an
		/// unknown group changes nothing.
		/// </summary>
		internal
    
		void ApplyOverrides (string group, System.Collections.Generic.Dictionary<string, string> labels)
		{
			System.Collections.Generic.List<ScriptFile> entries;
			if (GroupedItems.TryGetValue (group, out entries)) {
				int priority = 0;
				foreach (ScriptFile entry in entries) {
					entry.Priority = priority;
					if (labels.TryGetValue (entry.FileName, out string label)) {
						if (string.IsNullOrWhiteSpace (label)) {
							global::TicketProcessing.Logger.LogNote (Localization.StringTable.mh () + entry.FileName + Localization.StringTable.mI ());
						}

						entry.Label = label;
					}

					priority++;
				}
			}
		}

		/// <summary>
		/// Makes one node per item, not per group; a blank label is logged, but the node is still
		/// created.
		/// </summary>
		internal ElvoLia.Planning.NodeMap BuildNodeMap ()
		{
			ElvoLia.Planning.NodeMap map = new ElvoLia.Planning.NodeMap ();
			foreach (ScriptFile entry in Items) {
				if (string.IsNullOrWhiteSpace (entry.Label)) {
					global::TicketProcessing.Logger.LogNote (Localization.StringTable.le () + entry.FileName + Localization.StringTable.mi ());
				}

				ElvoLia.Planning.NimbleNode node = new ElvoLia.Planning.NimbleNode (entry.FileName, entry.Label);
				map.AddNode (node);
			}

			return map;
		}

		/// <summary>Group the entries by the parsed index map</summary>
		internal void Load (string source)
		{
			// LogSummary and Validate read GroupedItems, so they must run after this assignment.
			GroupedItems = global::App.AssetPaths.IndexMapParser.MapIndexedTargets (source, Items);
			LogSummary ();
			Validate ();
		}

		/// <summary>Check that the grouped entries cover every index exactly once</summary>
		/// <returns>0 is a success, -1 is a failure (there are missing or overlapping nodes in the atomic list)</returns>
		internal int Validate ()
		{
			// Returns 0 only when the grouped indexes cover 1..Items.Count exactly once. For 3
			// items with A:[1,2] and B:[2], seen is {1,2}, duplicates {2} and missing {3}, so -1
			// is returned. An index of 0 or 4 returns -1 at once.
			int failure = -1;
			System.Collections.Generic.HashSet<int> seen = new System.Collections.Generic.HashSet<int> ();
			System.Collections.Generic.HashSet<int> duplicates = new System.Collections.Generic.HashSet<int> ();
			foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<ScriptFile>> kvp in GroupedItems) {
				foreach (ScriptFile x in kvp.Value) {
					if (x.Index < 1 || x.Index > Items.Count) {
						global::TicketProcessing.Logger.LogDetail (string.Format (Localization.StringTable.mJ (), x.Index, kvp.Key, Items.Count));
						return failure;
					}

					if (!seen.Add (x.Index)) {
						duplicates.Add (x.Index);
					}
				}
			}

			System.Collections.Generic.List<int> missing = new System.Collections.Generic.List<int> ();
			for (int i = 1; i <= Items.Count; i++) {
				if (!seen.Contains (i)) {
					missing.Add (i);
				}
			}

			if (missing.Count == 0 && duplicates.Count == 0) {
				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mj (), false);
				return 0;
			} else {
				global::TicketProcessing.Logger.LogDetail (Localization.StringTable.mK () + string.Join (Localization.StringTable.CI (), missing) + Localization.StringTable.mk () + string.Join (Localization.StringTable.CI (), duplicates));
				return failure;
			}
		}

		/// <summary>Count the entries recorded for the specified group</summary>
		internal int CountForGroup (string group)
		{
			System.Collections.Generic.List<ScriptFile> entries;
			if (GroupedItems.TryGetValue (group, out entries)) {
				return entries.Count;
			}

			return 0;
		}

		/// <summary>Sum the line counts of all entries</summary>
		internal int TotalWeight ()
		{
			int total = 0;
			foreach (ScriptFile entry in Items) {
				total += entry.CountLines ();
			}

			return total;
		}

		internal void LogSummary ()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder ();
			builder.AppendLine (Localization.StringTable.mL ());
			builder.AppendLine ();
			// Each group adds its name and its entries' indexes in group order.
			foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<ScriptFile>> kvp in GroupedItems) {
				builder.AppendLine (Localization.StringTable.CA () + kvp.Key + Localization.StringTable.ml ());
				builder.AppendLine (string.Join (Localization.StringTable.CI (), kvp.Value.ConvertAll (x => x.Index.ToString ())));
				builder.AppendLine ();
			}

			string summary = builder.ToString ();
			global::TicketProcessing.Logger.LogFlagged (string.Format (Localization.StringTable.mM (), GroupedItems.Count, summary), false);
		}

		/// <summary>
		/// Approximates 3.5 characters per token, truncated: 100 characters give 28.
		/// </summary>
		internal static int EstimateTokenCount (string text)
		{
			return (int)(text.Length / 3.5f);
		}
	}

	internal static
    
    class NodeGraphResolver
	{
		/// <summary>
		/// Runs the repair steps in an order each step relies on: root, edge cleanup, anchor,
		/// orphans, cycles, children, reachability. anchorName names both the root and the
		/// preferred anchor, and a null map or Nodes yields one log line.
		/// </summary>
		internal static System.Collections.Generic.List<string> ValidateGraph (ElvoLia.Planning.NodeMap map, string anchorName = "")
		{
			if (string.IsNullOrEmpty (anchorName)) {
				anchorName = global::TicketProcessing.GlobalState.Text55;
			}

			System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string> ();
			if (map?.Nodes == null) {
				log.Add (Localization.StringTable.mm ());
				return log;
			}

			// Repairing IDs and Majors
			System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId = IndexById (map);
			ElvoLia.Planning.NimbleNode rootNode = ResolveRootNode (map, anchorName, byId, log);
			// Rebuilt because ResolveRootNode may have added a node.
			byId = IndexById (map);
			ClearRootDependencies (rootNode, log);
			// Cleanup runs before anchor selection so that nodes left with no valid edges count as
			// dependency-free.
			CleanDependencyIds (map, byId, log);

			ElvoLia.Planning.NimbleNode iterateNode = SelectAnchorNode (map, anchorName, log);
			LinkOrphansToAnchor (map, iterateNode, log);
			byId = IndexById (map);
			// Cycle breaking follows orphan linking, so it can fall back to the anchor for any
			// node it empties.
			BreakCycles (map, iterateNode.ID, byId, log);

			// Recalculate the child table so that it is synchronised with the MajorDependencyNodeIDs
			RebuildChildren (map, byId);
			// CollectReachable walks Children, so the table must be rebuilt first; the second
			// rebuild picks up the anchor edges added here.
			LinkUnreachableToAnchor (map, iterateNode, log);

			// Recalculate the child table so that it is synchronised with the MajorDependencyNodeIDs
			RebuildChildren (map, byId);
			return log;
		}

		/// <summary>
		/// Replaces each node's dependency IDs with the IDs of nodes whose DisplayName matches an
		/// entry in MajorDependencyNodeNames. Unknown names are dropped, and the first matching
		/// node wins.
		/// </summary>
		internal static void SyncDependencyIds (System.Collections.Generic.List<ElvoLia.Planning.NimbleNode> nodes)
		{
			foreach (ElvoLia.Planning.NimbleNode node in nodes) {
				node.MajorDependencyNodeIDs = node.MajorDependencyNodeIDs ?? new System.Collections.Generic.List<string> ();
				node.MajorDependencyNodeNames = node.MajorDependencyNodeNames ?? new System.Collections.Generic.List<string> ();
				node.MajorDependencyNodeIDs.Clear ();

				// Re-translate from human-readable names to machine-readable IDs strictly based on the name map only
				foreach (string name in node.MajorDependencyNodeNames) {
					ElvoLia.Planning.NimbleNode refNode = nodes.FirstOrDefault (x => x.DisplayName == name);
					if (refNode != null) {
						node.MajorDependencyNodeIDs.Add (refNode.ID);
					}
				}
			}
		}

		/// <summary>
		/// Skips nodes with empty IDs; on duplicate IDs, the first node enumerated stays indexed.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> IndexById (ElvoLia.Planning.NodeMap map)
		{
			System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId = new System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> (System.StringComparer.Ordinal);
			foreach (ElvoLia.Planning.NimbleNode node in map.Nodes.Values) {
				if (!string.IsNullOrEmpty (node.ID) && !byId.ContainsKey (node.ID)) {
					byId.Add (node.ID, node);
				}
			}

			return byId;
		}

		/// <summary>
		/// Uses the node keyed by rootName if one exists. Otherwise it uses the first node the
		/// dictionary yields with no dependencies. Failing both, it adds a new node under its
		/// display name and logs that.
		/// </summary>
		private static ElvoLia.Planning.NimbleNode ResolveRootNode (ElvoLia.Planning.NodeMap map, string rootName, System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId, System.Collections.Generic.List<string> log)
		{
			if (map.Nodes.TryGetValue (rootName, out ElvoLia.Planning.NimbleNode named)) {
				named.MajorDependencyNodeIDs = named.MajorDependencyNodeIDs ?? new System.Collections.Generic.List<string> ();
				named.MajorDependencyNodeNames = named.MajorDependencyNodeNames ?? new System.Collections.Generic.List<string> ();
				return named;
			}

			ElvoLia.Planning.NimbleNode top = map.Nodes.Values.FirstOrDefault (x => x.MajorDependencyNodeIDs == null || x.MajorDependencyNodeIDs.Count == 0);
			if (top != null) {
				return top; // Top node
			}

			ElvoLia.Planning.NimbleNode created = new ElvoLia.Planning.NimbleNode (rootName, Localization.StringTable.mN ());
			created.MajorDependencyNodeIDs = new System.Collections.Generic.List<string> ();
			created.MajorDependencyNodeNames = new System.Collections.Generic.List<string> ();
			map.Nodes [created.DisplayName] = created;
			log.Add (Localization.StringTable.mn () + created.DisplayName + Localization.StringTable.bH ());
			return created;
		}

		private static void ClearRootDependencies (ElvoLia.Planning.NimbleNode root, System.Collections.Generic.List<string> log)
		{
			root.MajorDependencyNodeIDs = root.MajorDependencyNodeIDs ?? new System.Collections.Generic.List<string> ();
			if (root.MajorDependencyNodeIDs.Count > 0) {
				root.MajorDependencyNodeIDs.Clear (); // The root node has no prerequisites.
				log.Add (Localization.StringTable.mO () + root.DisplayName + Localization.StringTable.mo ());
			}
		}

		/// <summary>
		/// Among dependency-free nodes, prefers the exact anchorName, then the ordinal-first name.
		/// With none, it takes the ordinal-first node of the whole map.
		/// </summary>
		private static ElvoLia.Planning.NimbleNode SelectAnchorNode (ElvoLia.Planning.NodeMap map, string anchorName, System.Collections.Generic.List<string> log)
		{
			// Try the named node among the nodes without dependencies first
			var builds = map.Nodes.Values.Where (x => ((x.MajorDependencyNodeIDs == null || x.MajorDependencyNodeIDs.Count == 0)))
				.ToList ();

			ElvoLia.Planning.NimbleNode exact = builds.FirstOrDefault(n => n.DisplayName == anchorName);

			if (exact != null) {
				return exact;
			}
			// Otherwise take the first one by name
			ElvoLia.Planning.NimbleNode selected = builds.Count > 0
				? builds.OrderBy (n => n.DisplayName, System.StringComparer.Ordinal).First ()
				: map.Nodes.Values.OrderBy (n => n.DisplayName, System.StringComparer.Ordinal).First ();

			// Only log when the selected node differs from the requested name
			if (selected.DisplayName != anchorName) {
				log.Add (Localization.StringTable.mP () + selected.DisplayName + Localization.StringTable.bH ());
			}

			return selected;
		}

		/// <summary>
		/// Every other dependency-free node, including a root that is not the anchor, gets the
		/// anchor as its sole dependency.
		/// </summary>
		private static void LinkOrphansToAnchor (ElvoLia.Planning.NodeMap map, ElvoLia.Planning.NimbleNode anchor, System.Collections.Generic.List<string> log)
		{
			foreach (ElvoLia.Planning.NimbleNode n in map.Nodes.Values) {
				if (n == anchor) {
					continue;
				}

				n.MajorDependencyNodeIDs = n.MajorDependencyNodeIDs ?? new System.Collections.Generic.List<string> ();
				if (n.MajorDependencyNodeIDs.Count == 0) {
					n.MajorDependencyNodeIDs.Add (anchor.ID);
					log.Add (Localization.StringTable.mp () + n.DisplayName + Localization.StringTable.mQ () + anchor.DisplayName + Localization.StringTable.mq ());
				}
			}
		}

		/// <summary>
		/// Trims IDs and drops empty ones, self-references and unknown IDs, logging the last two.
		/// Duplicates collapse in the set: for node a, [" b ", "b", "a"] becomes ["b"].
		/// </summary>
		private static void CleanDependencyIds (ElvoLia.Planning.NodeMap map, System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId, System.Collections.Generic.List<string> log)
		{
			// Clear and repair any broken edges
			foreach (ElvoLia.Planning.NimbleNode n in map.Nodes.Values) {
				n.MajorDependencyNodeIDs = n.MajorDependencyNodeIDs ?? new System.Collections.Generic.List<string> ();
				System.Collections.Generic.HashSet<string> kept = new System.Collections.Generic.HashSet<string> (System.StringComparer.Ordinal);
				foreach (string depId in n.MajorDependencyNodeIDs) {
					string depTrimmed = (depId ?? string.Empty).Trim ();
					if (string.IsNullOrEmpty (depTrimmed)) {
						continue;
					}

					if (depTrimmed == n.ID) {
						log.Add (Localization.StringTable.mR () + n.DisplayName + Localization.StringTable.bH ());
						continue;
					}

					if (!byId.ContainsKey (depTrimmed)) {
						log.Add (Localization.StringTable.mr () + n.DisplayName + Localization.StringTable.hC () + depTrimmed + Localization.StringTable.bH ());
						continue;
					}

					kept.Add (depTrimmed);
				}

				n.MajorDependencyNodeIDs = kept.ToList ();
			}
		}

		/// <summary>
		/// Status 0 means unvisited, 1 means on the current path and 2 means finished. The ToList
		/// snapshot lets visits edit nodes safely.
		/// </summary>
		private static void BreakCycles (ElvoLia.Planning.NodeMap map, string anchorId, System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId, System.Collections.Generic.List<string> log)
		{
			// Topological sorting and ring breaks
			System.Collections.Generic.Dictionary<string, int> status = new System.Collections.Generic.Dictionary<string, int> (System.StringComparer.Ordinal);
			foreach (ElvoLia.Planning.NimbleNode n in map.Nodes.Values) {
				status [n.ID] = 0;
			}

			foreach (ElvoLia.Planning.NimbleNode item in map.Nodes.Values.ToList ()) {
				if (status [item.ID] == 0) {
					VisitForCycles (map, item.ID, anchorId, byId, status, log);
				}
			}
		}

		/// <summary>
		/// Depth-first over dependency edges; an edge to a status-1 node closes a cycle and is
		/// removed. For A→B and B→A, visiting A then B finds B→A, removes it, and links B to the
		/// anchor.
		/// </summary>
		private static void VisitForCycles (
			ElvoLia.Planning.NodeMap map,
			string nodeId,
			string anchorId,
			System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId,
			System.Collections.Generic.Dictionary<string, int> status,
			System.Collections.Generic.List<string> log
		)
		{
			status [nodeId] = 1; // Visiting
			ElvoLia.Planning.NimbleNode cur = byId [nodeId];

			// A snapshot is needed because the loop body removes edges from this list.
			foreach (string depId in cur.MajorDependencyNodeIDs.ToList ()) {
				if (!byId.ContainsKey (depId)) {
					continue;
				}

				int depStatus = status [depId];
				if (depStatus == 0) {
					VisitForCycles (map, depId, anchorId, byId, status, log);
					continue;
				}

				if (depStatus == 1) {
					// Found a circular dependency! Edge Breaking!
					cur.MajorDependencyNodeIDs.Remove (depId);
					string targetName = byId [depId].DisplayName;
					log.Add (Localization.StringTable.mS () + cur.DisplayName + Localization.StringTable.hC () + targetName + Localization.StringTable.ms ());
					// A node left with no dependencies is re-attached to the anchor, unless it is
					// the anchor itself.
					if (cur.MajorDependencyNodeIDs.Count == 0 && nodeId != anchorId) {
						cur.MajorDependencyNodeIDs.Add (anchorId);
						log.Add (Localization.StringTable.mT () + cur.DisplayName + Localization.StringTable.mt ());
					}
				}
			}

			status [nodeId] = 2; // Visited
		}

		/// <summary>
		/// Children hold dependents by display name: if B depends on A, A lists B. Clearing first
		/// drops stale entries, and Contains prevents duplicates.
		/// </summary>
		private static void RebuildChildren (ElvoLia.Planning.NodeMap map, System.Collections.Generic.Dictionary<string, ElvoLia.Planning.NimbleNode> byId)
		{
			foreach (ElvoLia.Planning.NimbleNode n in map.Nodes.Values) {
				n.Children.Clear ();
			}

			foreach (ElvoLia.Planning.NimbleNode child in map.Nodes.Values) {
				foreach (string depId in child.MajorDependencyNodeIDs) {
					if (byId.TryGetValue (depId, out ElvoLia.Planning.NimbleNode parent) && !parent.Children.Contains (child.DisplayName)) {
						parent.Children.Add (child.DisplayName);
					}
				}
			}
		}

		/// <summary>
		/// Nodes not reachable from the anchor through Children, and not already depending on it,
		/// get the anchor added as a dependency.
		/// </summary>
		private static void LinkUnreachableToAnchor (
			ElvoLia.Planning.NodeMap map,
			ElvoLia.Planning.NimbleNode anchor,
			System.Collections.Generic.List<string> log
		)
		{
			System.Collections.Generic.HashSet<string> reachableFromIterate = CollectReachable (map, anchor.DisplayName);
			foreach (ElvoLia.Planning.NimbleNode n in map.Nodes.Values) {
				if (reachableFromIterate.Contains (n.DisplayName)) {
					continue;
				}

				if (n.MajorDependencyNodeIDs.Contains (anchor.ID, System.StringComparer.Ordinal)) {
					continue;
				}

				n.MajorDependencyNodeIDs.Add (anchor.ID);
				log.Add (Localization.StringTable.mU () + n.DisplayName + Localization.StringTable.mu ());
			}
		}

		/// <summary>
		/// Iterative depth-first walk by display name. An absent start yields an empty set, and
		/// child names missing from the map are skipped.
		/// </summary>
		private static System.Collections.Generic.HashSet<string> CollectReachable (ElvoLia.Planning.NodeMap map, string startName)
		{
			System.Collections.Generic.HashSet<string> visited = new System.Collections.Generic.HashSet<string> (System.StringComparer.Ordinal);
			if (!map.Nodes.ContainsKey (startName)) {
				return visited;
			}

			System.Collections.Generic.Stack<string> stack = new System.Collections.Generic.Stack<string> ();
			stack.Push (startName);
			while (stack.Count > 0) {
				string top = stack.Pop ();
				if (!visited.Add (top)) {
					continue;
				}

				if (!map.Nodes.TryGetValue (top, out ElvoLia.Planning.NimbleNode cur)) {
					continue;
				}

				foreach (string childName in cur.Children) {
					if (map.Nodes.ContainsKey (childName)) {
						stack.Push (childName);
					}
				}
			}

			return visited;
		}
	}
}
