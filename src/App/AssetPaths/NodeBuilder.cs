/*
 * Builds NimbleNode objects from a map of raw node strings by pulling three optional parts out of
 * each value with regular expressions: a parenthesized list of dependency names, a bracketed list
 * of line indexes matched against ScriptFile.Priority, and a description after ">". After every
 * node is built, the whole list goes to NodeGraphResolver.SyncDependencyIds before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using ElvoLia.Planning;
using TicketProcessing;

namespace App.AssetPaths
{
    internal class NodeBuilder
    {
        internal static List<NimbleNode> BuildNodes(
            Dictionary<string, string> rawNodes,
            List<ScriptFile> allNimbleLines)
        {
            List<NimbleNode> dependencyLines = new List<NimbleNode>();

            // Only the first parenthesized group counts; names may hold word characters and
            // hyphens, so "(a,b-c)" yields "a" and "b-c".
            Regex dependencyRegex = new Regex(@"\(((?:[\w-]+,?)*)\)", RegexOptions.Multiline | RegexOptions.Compiled);
            // The lookahead rejects a bracket list directly followed by "(", so "[1,2](x)" is not
            // read as line indexes.
            Regex lineIndexRegex = new Regex(@"\[((?:\d+,?)*)\](?!\()", RegexOptions.Multiline | RegexOptions.Compiled);
            // Takes the text after the first ">" up to the end of that line, because "." does not
            // match a newline.
            Regex descRegex = new Regex(@">(.*)", RegexOptions.Multiline | RegexOptions.Compiled);

            foreach (KeyValuePair<string, string> kvp in rawNodes)
            {
                string key = kvp.Key ?? string.Empty;
                // A null value becomes empty, so every match below fails and the node gets no
                // dependencies, lines or description.
                string val = kvp.Value ?? string.Empty;

                NimbleNode node = new NimbleNode(key, val);

                Match depMatch = dependencyRegex.Match(val);
                if (depMatch.Success)
                {
                    string[] parts = depMatch.Groups[1].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Duplicates are dropped case-sensitively, so "(a,a,A)" adds "a" and "A".
                    IEnumerable<string> dependencyNodeNames = parts
                        .Select(x => x.Trim())
                        .Where(x => !string.IsNullOrEmpty(x))
                        .Distinct(StringComparer.Ordinal);

                    foreach (string depName in dependencyNodeNames)
                    {
                        node.MajorDependencyNodeNames.Add(depName);
                    }
                }

                Match lineMatch = lineIndexRegex.Match(val);
                if (lineMatch.Success)
                {
                    List<int> allowedLineIds = IndexMapParser.ParseIndexList(lineMatch.Groups[1].Value);

                    foreach (int lineId in allowedLineIds)
                    {
                        // Count is only an upper bound: with 5 lines, index 6 is skipped, while 5
                        // is still looked up by Priority rather than by position.
                        if (lineId > allNimbleLines.Count)
                        {
                            Logger.LogDetail($"Line [{lineId}] from Node ({key}) exceeds dialogue line count ({allNimbleLines.Count})");
                            continue;
                        }

                        ScriptFile dialogueLine = allNimbleLines.Find(x => x.Priority == lineId);
                        if (dialogueLine == null)
                        {
                            Logger.LogDetail($"No Dialogue Line with index {lineId} from Node ({key}) exists");
                            continue;
                        }

                        node.AddScriptFile(dialogueLine);
                    }
                }

                Match descMatch = descRegex.Match(val);
                if (descMatch.Success)
                {
                    string description = descMatch.Groups[1].Value.Trim();
                    node.Description = description;
                }

                dependencyLines.Add(node);
            }

            // Runs once, after the loop, so it sees every node.
            NodeGraphResolver.SyncDependencyIds(dependencyLines);

            return dependencyLines;
        }
    }
}
