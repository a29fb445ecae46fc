/*
 * Re-links each node's script paths to asset GUIDs and files on disk, then repairs the node graph.
 * BindScripts first uses HasStaleScripts to find any empty path, missing file or recovered GUID,
 * and only then runs BindNodeScripts over every node and NodeGraphResolver.ValidateGraph. Scripts
 * and ScriptGUIDs are paired by index, and MissingScriptGUIDs carries unbound GUIDs between
 * passes.
 */
using System.Linq;

namespace App.AssetPaths
{
	internal static class ScriptBinder
	{
		/// <summary>
		/// Returns the map with true when scripts were rebound and the graph validated, with false
		/// when nothing was stale, and (null, false) for a null map. An empty anchorName falls back
		/// to GlobalState.Text55.
		/// </summary>
		internal static System.ValueTuple<ElvoLia.Planning.NodeMap, bool> BindScripts (ElvoLia.Planning.NodeMap map, AssetPathManager paths, string anchorName = "")
		{
			if (string.IsNullOrEmpty (anchorName)) {
				anchorName = global::TicketProcessing.GlobalState.Text55;
			}

			if (map == null) {
				return (null, false);
			}

			// HasStaleScripts also pads ScriptGUIDs and creates MissingScriptGUIDs, so nodes are
			// normalized even on this early return.
			if (!HasStaleScripts (map, paths)) {
				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mV (), false);
				return (map, false);
			}

			global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mv (), false);
			BindAllScripts (map, paths);
			System.Collections.Generic.List<string> log = global::Common.NodeGraphResolver.ValidateGraph (map, anchorName);
			if (log.Count > 0) {
				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mW () + string.Join (Localization.StringTable.mw (), log), false);
			}

			return (map, true);
		}

		internal static void BindAllScripts (ElvoLia.Planning.NodeMap map, AssetPathManager paths)
		{
			if (map?.Nodes == null) {
				return;
			}

			foreach (ElvoLia.Planning.NimbleNode node in map.Nodes.Values) {
				BindNodeScripts (node, paths);
			}
		}

		/// <summary>
		/// Stops at the first script that needs rebinding: an empty path, a GUID listed as missing
		/// that now resolves, or a path whose file is absent. Nodes without scripts are skipped,
		/// and map.Nodes must be non-null.
		/// </summary>
		private static bool HasStaleScripts (ElvoLia.Planning.NodeMap map, AssetPathManager paths)
		{
			foreach (ElvoLia.Planning.NimbleNode node in map.Nodes.Values) {
				if (node.Scripts == null || node.Scripts.Count == 0) {
					continue;
				}

				if (node.ScriptGUIDs == null) {
					node.ScriptGUIDs = new System.Collections.Generic.List<string> (node.Scripts.Count);
				}

				PadToCount (node.ScriptGUIDs, node.Scripts.Count, string.Empty);
				System.Collections.Generic.List<string> missingScriptGuids = node.MissingScriptGUIDs ?? (node.MissingScriptGUIDs = new System.Collections.Generic.List<string> ());
				for (int i = 0; i < node.Scripts.Count; i++) {
					string path = node.Scripts [i];
					if (string.IsNullOrEmpty (path)) {
						return true;
					}

					string guid = node.ScriptGUIDs [i] ?? string.Empty;
					// Only a GUID already recorded as missing is re-tested, so a script that has
					// become findable marks the map stale.
					if (!string.IsNullOrEmpty (guid) && missingScriptGuids.Contains (guid, System.StringComparer.Ordinal)) {
						if (ScriptMatchesGuid (guid, path)) {
							return true;
						}
					}

					string diskPath = AssetPathManager.ResolveFullPath (path);
					if (!System.IO.File.Exists (diskPath)) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>Check whether the GUID resolves to the given path or the path exists on disk</summary>
		internal static bool ScriptMatchesGuid (string guid, string path)
		{
			string resolved = UnityEditor.AssetDatabase.GUIDToAssetPath (guid);
			if (!string.IsNullOrEmpty (resolved) && string.Equals (resolved, path, System.StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			string localPath = AssetPathManager.ResolveFullPath (path);
			if (System.IO.File.Exists (localPath)) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds Scripts and ScriptGUIDs as new lists. Each script first tries its GUID through
		/// AssetDatabase. If that fails, it tries the stored path on disk and looks up that path's
		/// GUID. If both fail, its GUID goes into MissingScriptGUIDs, and a script that reaches
		/// that step adds nothing to the new lists, so it drops out of the node.
		/// </summary>
		internal static void BindNodeScripts (ElvoLia.Planning.NimbleNode node, AssetPathManager paths)
		{
			if (node == null) {
				return;
			}

			if (node.Scripts == null || node.Scripts.Count == 0) {
				return;
			}

			if (node.ScriptGUIDs == null) {
				node.ScriptGUIDs = new System.Collections.Generic.List<string> (node.Scripts.Count);
			}

			PadToCount (node.ScriptGUIDs, node.Scripts.Count, string.Empty);
			if (node.MissingScriptGUIDs == null) {
				node.MissingScriptGUIDs = new System.Collections.Generic.List<string> ();
			}

			System.Collections.Generic.List<string> resolvedScripts = new System.Collections.Generic.List<string> (node.Scripts.Count);
			System.Collections.Generic.List<string> resolvedGuids = new System.Collections.Generic.List<string> (node.Scripts.Count);
			global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mX (), false);
			for (int i = 0; i < node.Scripts.Count; i++) {
				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mx () + node.Scripts [i], false);
				string original = NormalizePath (node.Scripts [i]);
				string originalGuid = node.ScriptGUIDs [i] ?? string.Empty;
				// The GUID's current path is kept even when the file is absent; only a present
				// file clears the missing entry and skips the later steps.
				if (!string.IsNullOrEmpty (originalGuid)) {
					string originalByGuid = UnityEditor.AssetDatabase.GUIDToAssetPath (originalGuid);
					if (!string.IsNullOrEmpty (originalByGuid)) {
						resolvedScripts.Add (NormalizePath (originalByGuid));
						resolvedGuids.Add (originalGuid);
						if (System.IO.File.Exists (AssetPathManager.ResolveFullPath (originalByGuid))) {
							node.MissingScriptGUIDs.Remove (originalGuid);
							continue;
						}
					}
				}

				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.mY (), false);
				if (!string.IsNullOrEmpty (original)) {
					string originalFull = System.IO.Path.IsPathRooted (original) ? original : AssetPathManager.ResolveFullPath (original);
					if (System.IO.File.Exists (originalFull)) {
						string relUnderAssets = NormalizePath (originalFull);
						string relGuidUnresolved = UnityEditor.AssetDatabase.AssetPathToGUID (relUnderAssets) ?? string.Empty;
						resolvedScripts.Add (relUnderAssets);
						resolvedGuids.Add (relGuidUnresolved);
						node.MissingScriptGUIDs.Remove (relGuidUnresolved);
						continue;
					}
				}

				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.my (), false);
				// A script with no stored GUID that also fails the path check is dropped without a
				// missing entry or log.
				if (!string.IsNullOrEmpty (originalGuid)) {
					if (!node.MissingScriptGUIDs.Contains (originalGuid, System.StringComparer.Ordinal)) {
						node.MissingScriptGUIDs.Add (originalGuid);
					}

					global::TicketProcessing.Logger.LogDetail (Localization.StringTable.hD () + node.DisplayName + Localization.StringTable.mZ () + originalGuid + Localization.StringTable.mz () + original + Localization.StringTable.bH ());
				}

				global::TicketProcessing.Logger.LogFlagged (Localization.StringTable.NA (), false);
			}

			// Every step adds to both lists or to neither, so the replacements stay equal in
			// length.
			node.Scripts = resolvedScripts;
			node.ScriptGUIDs = resolvedGuids;
		}

		/// <summary>
		/// Keeps only the last path segment for AddExtension; a path ending in a separator yields
		/// an empty string.
		/// </summary>
		private static string ToScriptFileName (string path)
		{
			string fileName = System.IO.Path.GetFileName (path);
			if (string.IsNullOrEmpty (fileName)) {
				return string.Empty;
			}

			return AssetPathManager.AddExtension (fileName);
		}

		/// <summary>
		/// Rooted paths become asset paths and backslashes become slashes, e.g. Assets\Scripts\A.cs
		/// becomes Assets/Scripts/A.cs; null or empty input is returned as is.
		/// </summary>
		private static string NormalizePath (string path)
		{
			if (string.IsNullOrEmpty (path)) {
				return path;
			}

			if (System.IO.Path.IsPathRooted (path)) {
				path = AssetPathManager.ToAssetPath (path);
			}

			return path.Replace ('\\', '/');
		}

		/// <summary>
		/// Exactly one candidate matching ClassDeclarationPattern wins outright. Several matches
		/// narrow the pool, and none keeps it whole. The pool is then ranked by case-insensitive
		/// common prefix with requested: for Assets/Player.cs, Assets/Plan.cs scores 10 and
		/// Assets/Player.cs 16.
		/// </summary>
		private static string PickBestCandidate (string scriptPath, string requested, System.Collections.Generic.List<string> candidates)
		{
			System.Collections.Generic.List<string> realClasses = FilterClassFiles (candidates);
			if (realClasses.Count == 1) {
				return realClasses [0];
			}

			if (realClasses.Count > 1) {
				candidates = realClasses;
			}

			if (!string.IsNullOrEmpty (requested)) {
				string best = null;
				// Starting below zero lets the first candidate win even with no shared prefix, and
				// ties keep the earlier one.
				int bestScore = -1;
				string requestedLower = requested.ToLowerInvariant ();
				foreach (string candidate in candidates) {
					string candidateLower = candidate.ToLowerInvariant ();
					int score = CommonPrefixLength (requestedLower, candidateLower);
					if (score > bestScore) {
						bestScore = score;
						best = candidate;
					}
				}

				if (!string.IsNullOrEmpty (best)) {
					return best;
				}
			}

			return null;
		}

		private static System.Collections.Generic.List<string> FilterClassFiles (System.Collections.Generic.List<string> candidates)
		{
			System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string> ();
			foreach (string candidate in candidates) {
				try {
					string absPath = AssetPathManager.ResolveFullPath (candidate);
					if (!System.IO.File.Exists (absPath)) {
						continue;
					}

					string src = System.IO.File.ReadAllText (absPath);
					if (ClassDeclarationPattern.Match (src).Success) {
						result.Add (candidate);
					}
				} catch {
					// Individual candidate fails to read → Skip without interfering with overall fallback.
					}
			}

			return result;
		}

		/// <summary>
		/// Built once at type initialization from the string table pattern and compiled for
		/// repeated matching.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex ClassDeclarationPattern = new System.Text.RegularExpressions.Regex (Localization.StringTable.Na (), System.Text.RegularExpressions.RegexOptions.Compiled);

		/// <summary>
		/// Counts equal leading characters up to the shorter length: plan and play give 3.
		/// </summary>
		private static int CommonPrefixLength (string first, string second)
		{
			int score = 0;
			int limit = System.Math.Min (first.Length, second.Length);
			while (score < limit && first [score] == second [score]) {
				score++;
			}

			return score;
		}

		/// <summary>
		/// Same conversion as NormalizePath.
		/// </summary>
		private static string NormalizeScriptPath (string path)
		{
			if (string.IsNullOrEmpty (path)) {
				return path;
			}

			if (System.IO.Path.IsPathRooted (path)) {
				path = AssetPathManager.ToAssetPath (path);
			}

			return path.Replace ('\\', '/');
		}

		/// <summary>
		/// Appends filler until the list has count items; a longer list is never trimmed, and a
		/// null list is ignored.
		/// </summary>
		private static void PadToCount<T> (System.Collections.Generic.List<T> list, int count, T filler = default (T))
		{
			if (list == null) {
				return;
			}

			while (list.Count < count) {
				list.Add (filler);
			}
		}
	}
}
