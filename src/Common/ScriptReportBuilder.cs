/*
 * Renders indexed script data and code slices as plain-text reports. Two builders walk ScriptNode
 * lists: one prints each script's fields and method names on single lines, and the other lists
 * each method with its calls, accesses and event listeners. Both read every list through SafeCopy,
 * which takes a retried array snapshot, so null or unreadable lists read as empty. Two more
 * builders clone SliceSet lists and print a "Class:" header per set, followed by each slice's line
 * range and code.
 */
using System;
using System.Collections.Generic;
using App.AssetPaths;
using ElvoLia.Indexing;
using UnityEngine;

namespace Common
{
    internal static class ScriptReportBuilder
    {
        /// <summary>
        /// Example output for a MonoBehaviour named Player with one field and two methods: "-
        /// Player [MonoBehaviour]", "  Fields: speed", "  Methods: Move(), Jump()". Null scripts
        /// and null methods are skipped, and a null or empty list returns the fixed message instead
        /// of an empty string.
        /// </summary>
        internal static string BuildRuntimeView(List<ScriptNode> scriptNodes)
        {
            ScriptNode[] scripts = SafeCopy(scriptNodes);
            if (scripts.Length == 0)
            {
                return "No indexed scripts found.";
            }

            var sb = new System.Text.StringBuilder();

            foreach (var script in scripts)
            {
                if (script == null)
                {
                    continue;
                }

                sb.AppendLine($"- {script.scriptName}{ScriptSuffix(script.isMonoBehaviour)}");

                string[] fields = SafeCopy(script.exposedFields);
                if (fields.Length > 0)
                {
                    sb.AppendLine($"  Fields: {string.Join(", ", fields)}");
                }

                MethodInfo[] methods = SafeCopy(script.methods);
                if (methods.Length > 0)
                {
                    IEnumerable<string> methodNames = System.Linq.Enumerable.Select(
                        System.Linq.Enumerable.Where(methods, m => m != null),
                        m => m.name + "()");
                    sb.AppendLine($"  Methods: {string.Join(", ", methodNames)}");
                }

                sb.AppendLine();
            }

            // TrimEnd removes the blank line appended after the last script, together with the
            // final newline.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Prints the same per-script lines as BuildRuntimeView, but each method gets its own
        /// entry, followed by indented Calls, Accesses and Event Listeners lines that appear only
        /// when that list has items.
        /// </summary>
        internal static string BuildDetailedSummary(List<ScriptNode> scriptNodes)
        {
            ScriptNode[] scripts = SafeCopy(scriptNodes);
            if (scripts.Length == 0)
            {
                return "No indexed scripts found.";
            }

            var sb = new System.Text.StringBuilder();

            foreach (var script in scripts)
            {
                if (script == null)
                {
                    continue;
                }

                sb.AppendLine($"- {script.scriptName}{ScriptSuffix(script.isMonoBehaviour)}");

                string[] fields = SafeCopy(script.exposedFields);
                if (fields.Length > 0)
                {
                    sb.AppendLine($"  Fields: {string.Join(", ", fields)}");
                }

                MethodInfo[] methods = SafeCopy(script.methods);
                if (methods.Length > 0)
                {
                    sb.AppendLine("  Methods:");

                    foreach (var method in methods)
                    {
                        if (method == null)
                        {
                            continue;
                        }

                        sb.AppendLine($"    - {method.name}()");

                        string[] calls = SafeCopy(method.calls);
                        if (calls.Length > 0)
                        {
                            sb.AppendLine($"      Calls: {string.Join(", ", calls)}");
                        }

                        string[] accesses = SafeCopy(method.accesses);
                        if (accesses.Length > 0)
                        {
                            sb.AppendLine($"      Accesses: {string.Join(", ", accesses)}");
                        }

                        string[] eventListeners = SafeCopy(method.event_listeners);
                        if (eventListeners.Length > 0)
                        {
                            sb.AppendLine($"      Event Listeners: {string.Join(", ", eventListeners)}");
                        }
                    }
                }

                sb.AppendLine();
            }

            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Returns an array snapshot so callers can iterate without touching the list again.
        /// ToArray is tried up to three times when it throws InvalidOperationException or
        /// ArgumentOutOfRangeException, and any other exception propagates. After three failures,
        /// as with null or empty input, an empty array comes back, so that data silently reads as
        /// absent.
        /// </summary>
        private static T[] SafeCopy<T>(List<T> source)
        {
            if (source == null || source.Count == 0)
            {
                return Array.Empty<T>();
            }

            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    return source.ToArray();
                }
                catch (InvalidOperationException)
                {
                    // Collection changed while copying; retry.
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Collection changed while copying; retry.
                }
            }

            return Array.Empty<T>();
        }

        private static string ScriptSuffix(bool isMonoBehaviour)
        {
            return isMonoBehaviour ? " [MonoBehaviour]" : string.Empty;
        }

        internal static string BuildSliceReport(List<SliceSet> exposedSlices, bool includeUsings = false)
        {
            if (exposedSlices == null || exposedSlices.Count == 0)
            {
                return "";
            }

            // Create a deep copy of the slices hierarchy to ensure we don't mutate the cached data.
            var discardedSlices = IndexUtils.CloneSliceSets(exposedSlices);

            var sb = new System.Text.StringBuilder();
            bool first = true;

            foreach (var set in discardedSlices)
            {
                if (!first)
                {
                    sb.AppendLine();
                    sb.AppendLine();
                }
                first = false;
                
                sb.AppendLine(FormatHeader(set));

                if (includeUsings && set.ExposedUsings != null && set.ExposedUsings.Count > 0)
                {
                    sb.AppendLine("--- Usings ---");
                    foreach (var u in set.ExposedUsings)
                    {
                        sb.AppendLine(u);
                    }
                    sb.AppendLine("--------------");
                }

                foreach (var slice in set.ExposedSlices)
                {
                    sb.AppendLine($"// L{slice.FirstLine}-{slice.LastLine}");
                    sb.AppendLine(slice.Code);
                    sb.AppendLine("--------------");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gives the same output as BuildSliceReport, except that the cloned list first goes
        /// through IndexUtils.RemoveEmptySliceSets, so any set it drops produces no header.
        /// </summary>
        internal static string BuildNormalizedSliceReport(List<SliceSet> exposedSlices, bool includeUsings = false)
        {
            if (exposedSlices == null || exposedSlices.Count == 0)
            {
                return "";
            }

            // Create a deep copy of the slices hierarchy to ensure we don't mutate the cached data.
            var discardedSlices = IndexUtils.RemoveEmptySliceSets(IndexUtils.CloneSliceSets(exposedSlices));

            var sb = new System.Text.StringBuilder();
            bool first = true;

            foreach (var set in discardedSlices)
            {
                if (!first)
                {
                    sb.AppendLine();
                    sb.AppendLine();
                }
                first = false;
                
                sb.AppendLine(FormatHeader(set));

                if (includeUsings && set.ExposedUsings != null && set.ExposedUsings.Count > 0)
                {
                    sb.AppendLine("--- Usings ---");
                    foreach (var u in set.ExposedUsings)
                    {
                        sb.AppendLine(u);
                    }
                    sb.AppendLine("--------------");
                }

                foreach (var slice in set.ExposedSlices)
                {
                    sb.AppendLine($"// L{slice.FirstLine}-{slice.LastLine}");
                    sb.AppendLine(slice.Code);
                    sb.AppendLine("--------------");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The script name goes through AssetPathManager.AddExtension and the class name through
        /// StripExtension; the " (path: ...)" suffix is added only when LocalPath has
        /// non-whitespace text.
        /// </summary>
        private static string FormatHeader(SliceSet set)
        {
            string result = $"Class: {AssetPathManager.AddExtension(set.ScriptName)}, {AssetPathManager.StripExtension(set.ClassName)}";
            if (!string.IsNullOrWhiteSpace(set.LocalPath))
            {
                result += $" (path: {set.LocalPath})";
            }
            return result;
        }
    }
}
