/*
 * Maps named blocks of text to script files chosen by 1-based index lists. MapIndexedTargets gets
 * key/value blocks from TicketTextHelpers.BuildBlockDictionary, and ParseIndexList turns each
 * value into sorted, distinct numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using Localization;
using TicketProcessing;

namespace App.AssetPaths
{
    internal static class IndexMapParser
    {
        /// <summary>
        /// Each trimmed key gets the files at its indices in ascending order; index 3 picks
        /// files[2]. Out-of-range indices are logged and skipped. Keys compare case-insensitively,
        /// so a key that matches an earlier one after trimming or ignoring case replaces its entry.
        /// No blocks gives an empty dictionary.
        /// </summary>
        internal static Dictionary<string, List<ScriptFile>> MapIndexedTargets(string text, List<ScriptFile> files)
        {
            var result = new Dictionary<string, List<ScriptFile>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> blocks = TicketTextHelpers.BuildBlockDictionary(text);
            if (blocks == null || blocks.Count == 0)
                return result;

            foreach (KeyValuePair<string, string> pair in blocks)
            {
                string key = (pair.Key ?? string.Empty).Trim();
                List<int> indices = ParseIndexList(pair.Value ?? string.Empty);
                var mapped = new List<ScriptFile>(indices.Count);
                foreach (int index in indices)
                {
                    if (index < 1 || index > files.Count)
                        Logger.LogDetail(string.Format(StringTable.Ps(), index, key));
                    else
                        mapped.Add(files[index - 1]);
                }
                result[key] = mapped;
            }

            return result;
        }

        internal static List<int> ParseIndexList(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return new List<int>();

            var indices = new SortedSet<int>();
            // Each regex match is either a range (groups 1 and 2) or a single number (group 3). A
            // reversed range is swapped, so 5 and 2 add 2 through 5. The SortedSet drops
            // duplicates and keeps ascending order.
            foreach (Match match in new Regex(StringTable.PT(), RegexOptions.Compiled).Matches(text))
            {
                if (match.Groups[1].Success && match.Groups[2].Success)
                {
                    int start = int.Parse(match.Groups[1].Value);
                    int end = int.Parse(match.Groups[2].Value);
                    if (end < start)
                    {
                        int swap = end;
                        end = start;
                        start = swap;
                    }
                    for (int i = start; i <= end; i++)
                        indices.Add(i);
                }
                else if (match.Groups[3].Success)
                {
                    indices.Add(int.Parse(match.Groups[3].Value));
                }
            }

            return indices.ToList();
        }
    }
}
