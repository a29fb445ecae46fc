/*
 * Turns named-field text into two query objects: expand targets and snapshot pointers fill a
 * ScriptQueryConfig, and discard targets fill a DiscardContextQuery. Parse has
 * TicketTextHelpers.ParseNamedFields split the text into five raw sections, then hands each
 * section to its own line parser. Four of those parsers read lines that start with a dash, and the
 * expand and snapshot parsers also read "Class: script.cs, class" header lines through one shared
 * regex. The boolean result comes from the editor/runtime section and from whether the other four
 * sections are empty.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using App.AssetPaths;
using ElvoLia.Indexing;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Common
{
    internal static class QueryParser
    {
        /// <summary>
        /// Both out objects are created before any other work, so they are never null, even on the
        /// early return. The result is true for blank text, for an editor/runtime result of 1, or
        /// when all four list sections are null or empty.
        /// </summary>
        internal static bool Parse(
            string advancedArgs,
            out ScriptQueryConfig foundSliceSets,
            out DiscardContextQuery discardContextQuery)
        {
            foundSliceSets = new ScriptQueryConfig();
            discardContextQuery = new DiscardContextQuery();

            if (string.IsNullOrWhiteSpace(advancedArgs))
            {
                return true;
            }

            var sections = TicketTextHelpers.ParseNamedFields(
                advancedArgs,
                out string expandStr,
                out string boilerplateStr,
                out string discardStr,
                out string discardSvStr,
                out string discardDisp);

            var expand = ParseExpandSection(expandStr);
            var boilerplateKeep = ParseBoilerplateSection(boilerplateStr);
            var discardLegacy = ParseDiscardSection(discardStr);
            var discardSv = ParseDiscardSourceViewSection(discardSvStr);
            // Yields -1, 0 or 1; it feeds only the flag below and the logger, and neither query
            // object stores it.
            int discardDispRes = ParseDiscardDisposableSection(discardDisp);

            bool needsContextOnly = discardDispRes == 1;
            // IsNullOrEmpty means a whitespace-only section still counts as present here, even
            // though its parser returns an empty list. Example: with only an editor/runtime
            // section reading "runtime", discardDispRes is 0, but the four sections are empty, so
            // the result is true.
            if (string.IsNullOrEmpty(expandStr) && string.IsNullOrEmpty(boilerplateStr) && string.IsNullOrEmpty(discardStr) && string.IsNullOrEmpty(discardSvStr))
            {
                needsContextOnly = true;
            }

            UnsupportedLogger.LogUnsupported(expand, boilerplateKeep, discardLegacy, discardSv, discardDispRes, sections);

            foundSliceSets.ExpandTargets = expand;
            foundSliceSets.SnapshotPointers = boilerplateKeep;
            discardContextQuery.DiscardSystemMapClassTargets = discardLegacy;
            discardContextQuery.DiscardSourceViewTargets = discardSv;

            return needsContextOnly;
        }

        /// <summary>
        /// Each header starts a new pointer, and the dash lines that follow become its symbols;
        /// dash lines before any header and all other lines are dropped. Example: "Class:
        /// Player.cs, Player" then "- Move(float x)" gives script "Player", class "Player" and one
        /// symbol named "Move" if ClassifyDeclaration returns 1, otherwise "Move(float x)".
        /// </summary>
        private static List<ClassSnapshotsPointer> ParseBoilerplateSection(string sectionValue)
        {
            if (string.IsNullOrWhiteSpace(sectionValue))
            {
                return new List<ClassSnapshotsPointer>();
            }

            var results = new List<ClassSnapshotsPointer>();
            ClassSnapshotsPointer currentPointer = null;

            string[] lines = sectionValue.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                Match classMatch = TargetHeaderRegex.Match(line);
                if (classMatch.Success) {
                    currentPointer = new ClassSnapshotsPointer {
                        ScriptName = classMatch.Groups["script"].Value,
                        ClassName = classMatch.Groups["class"].Value
                    };
                    results.Add(currentPointer);
                } else {
                    string trimmed = line.Trim();
                    if (trimmed.StartsWith("-") && currentPointer != null) {
                        // The leading dash is dropped whether or not a space follows it.
                        string symText = trimmed.Substring(1).Trim();
                        int symType = DeclarationClassifier.ClassifyDeclaration(symText);
                        // Only type 1 is cut at the first '('; a '(' at index 0 leaves the text
                        // whole, since IndexOf must exceed 0.
                        string name = symType == 1 ? (symText.IndexOf('(') > 0 ? symText.Substring(0, symText.IndexOf('(')) : symText) : symText;
                        currentPointer.Symbols.Add(new ReadSymbol { Name = name, SymType = symType });
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Headers give targets with a script and a class; a bare dash line gives a target whose
        /// script name is null and whose class is the dash text. Dash lines here stand alone rather
        /// than attaching to the preceding header, and duplicates are kept.
        /// </summary>
        private static List<ExpandClassTarget> ParseExpandSection(string sectionValue)
        {
            if (string.IsNullOrWhiteSpace(sectionValue))
            {
                return new List<ExpandClassTarget>();
            }

            var results = new List<ExpandClassTarget>();
            ExpandClassTarget currentTarget = null;

            string[] lines = sectionValue.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                Match classMatch = TargetHeaderRegex.Match(line);
                if (classMatch.Success) {
                    currentTarget = new ExpandClassTarget {
                        ScriptName = classMatch.Groups["script"].Value,
                        ClassName = classMatch.Groups["class"].Value
                    };
                    results.Add(currentTarget);
                } else {
                    string trimmed = line.Trim();
                    // Fallback for loose class names without script name prefixes inside expand section
                    if (trimmed.StartsWith("-"))
                    {
                        string className = trimmed.Substring(1).Trim();
                        if (!string.IsNullOrEmpty(className))
                        {
                            currentTarget = new ExpandClassTarget { ScriptName = null, ClassName = className };
                            results.Add(currentTarget);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Reads "- Script.cs:Class [start-end]" or "[all]" lines; lines without '[' are skipped,
        /// and the class is null when there is no colon. Example: "- Enemy.cs:Boss [12 - 40]" gives
        /// script "Enemy", class "Boss" and slice (12, 40).
        /// </summary>
        private static List<DiscardSourceViewTarget> ParseDiscardSourceViewSection(string sectionValue)
        {
            if (string.IsNullOrWhiteSpace(sectionValue))
            {
                return new List<DiscardSourceViewTarget>();
            }

            var results = new List<DiscardSourceViewTarget>();

            string[] lines = sectionValue.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith("-"))
                {
                    string content = trimmed.Substring(1).Trim();

                    int bracketIndex = content.IndexOf('[');
                    if (bracketIndex >= 0)
                    {
                        string targetSide = content.Substring(0, bracketIndex).Trim();
                        string rangesSide = content.Substring(bracketIndex + 1).TrimEnd(']').Trim();

                        // A split limit of 2 keeps any later colons in the class name; spaces
                        // beside the colon are not trimmed away.
                        string[] targetParts = targetSide.Split(new[] { ':' }, 2);
                        string scriptName = targetParts[0].EndsWith(".cs", StringComparison.OrdinalIgnoreCase)
                            ? targetParts[0].Substring(0, targetParts[0].Length - 3)
                            : targetParts[0];
                        string className = targetParts.Length > 1 ? targetParts[1] : null;

                        var target = new DiscardSourceViewTarget
                        {
                            ScriptName = scriptName,
                            ClassName = className
                        };

                        if (string.Equals(rangesSide, "all", StringComparison.OrdinalIgnoreCase))
                        {
                            target.DiscardAll = true;
                        }
                        else
                        {
                            // Spaces are removed and only the first '-' splits, so "12 - 40"
                            // parses, while a leading minus sign leaves an empty first part and
                            // fails TryParse.
                            string[] rangeParts = rangesSide.Replace(" ", string.Empty).Split(new[] { '-' }, 2);
                            if (rangeParts.Length == 2 &&
                                int.TryParse(rangeParts[0], out int start) &&
                                int.TryParse(rangeParts[1], out int end))
                            {
                                target.DiscardSlices.Add(new Vector2Int(start, end));
                            }
                        }

                        // A target whose range failed to parse is still added, with no slice and
                        // DiscardAll unset.
                        results.Add(target);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Keeps the text after each leading dash as written and drops empty entries; header lines
        /// don't start with a dash, so they are ignored.
        /// </summary>
        private static List<string> ParseDiscardSection(string sectionValue)
        {
            if (string.IsNullOrWhiteSpace(sectionValue))
            {
                return new List<string>();
            }

            var results = new List<string>();
            string[] lines = sectionValue.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith("-"))
                {
                    string content = trimmed.Substring(1).Trim();
                    if (!string.IsNullOrEmpty(content))
                    {
                        results.Add(content);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Maps the section to 1 when "editor" occurs first, 0 when "runtime" occurs first, and -1
        /// when neither appears or the text is blank. Matching is a case-insensitive substring
        /// search, so a word that merely contains either term also counts. Example: "Runtime then
        /// editor" finds runtime at 0 and editor at 13, so the result is 0.
        /// </summary>
        private static int ParseDiscardDisposableSection(string sectionValue)
        {
            if (string.IsNullOrWhiteSpace(sectionValue))
            {
                return -1;
            }

            int editorIndex = sectionValue.IndexOf("editor", StringComparison.OrdinalIgnoreCase);
            int runtimeIndex = sectionValue.IndexOf("runtime", StringComparison.OrdinalIgnoreCase);

            if (editorIndex == -1 && runtimeIndex == -1)
            {
                return -1;
            }

            if (editorIndex == -1)
            {
                return 0;
            }

            if (runtimeIndex == -1)
            {
                return 1;
            }

            return editorIndex < runtimeIndex ? 1 : 0;
        }

        /// <summary>
        /// The lazy script group stops before an optional ".cs", so "Class: Foo.cs, Bar" gives
        /// script "Foo" and class "Bar". The class must be a single token that ends the line, so
        /// any text after it makes the header fail to match.
        /// </summary>
        private static readonly Regex TargetHeaderRegex = new Regex(
            @"^\s*Class:\s*(?<script>[^,]+?)(?:\.cs)?\s*,\s*(?<class>\S+)\s*$",
            RegexOptions.Compiled);
    }
}
