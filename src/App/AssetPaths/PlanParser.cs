/*
 * Reads sections out of markdown plan text, working from heading depth counted by leading '#'
 * characters. ParseMeshes first collects the lines under mesh headings inside an "Asset Plans"
 * heading, then turns the bullet lines among them into PlannedMesh objects. ParseAudioClips reads
 * "name: description" bullets under an audio heading. ExtractSection returns the raw text under
 * the first heading that contains a given phrase.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Localization;
using ElvoLia.Parsing;
using TicketProcessing;

namespace App.AssetPaths
{
    internal static class PlanParser
    {
        /// <summary>
        /// Returns the meshes in the order they appear, or an empty list for blank input.
        /// </summary>
        internal static List<PlannedMesh> ParseMeshes(string markdown)
        {
            var parsed = new List<PlannedMesh>();
            if (string.IsNullOrWhiteSpace(markdown))
                return parsed;

            // The split drops blank lines, so they never end a section.
            var lines = markdown.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            bool inAssetPlans = false;
            bool inMeshes = false;
            int assetPlansIndent = 0;
            bool currentIsMinor = false;
            var entries = new List<PlanLine>();

            foreach (var line in lines)
            {
                string trimmed = line.Trim();
                if (string.IsNullOrEmpty(trimmed))
                    continue;

                // Heading depth is the count of leading '#' characters: "## Meshes" has depth 2
                // and title "Meshes".
                if (trimmed.StartsWith("#"))
                {
                    int indent = 0;
                    while (indent < trimmed.Length && trimmed[indent] == '#')
                        indent++;
                    string title = trimmed.Substring(indent).Trim();

                    if (!inAssetPlans)
                    {
                        // Lines before the "Asset Plans" heading are ignored, and its depth is
                        // kept so the parser can tell where that section ends.
                        if (title.Equals("Asset Plans", StringComparison.OrdinalIgnoreCase))
                        {
                            inAssetPlans = true;
                            assetPlansIndent = indent;
                        }
                        continue;
                    }
                    else
                    {
                        // A heading at the same or a shallower depth closes Asset Plans and stops
                        // the scan, so later sections are never read.
                        if (indent <= assetPlansIndent)
                            break; // leaving Asset Plans

                        // Entries under "Meshes" are marked minor and entries under "Major Meshes"
                        // are not; any other subheading stops collection until the next mesh
                        // heading.
                        if (title.Equals("Meshes", StringComparison.OrdinalIgnoreCase) ||
                            title.Equals("Major Meshes", StringComparison.OrdinalIgnoreCase))
                        {
                            inMeshes = true;
                            currentIsMinor = title.Equals("Meshes", StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            inMeshes = false;
                            currentIsMinor = false;
                        }
                        continue;
                    }
                }

                if (!inAssetPlans || !inMeshes)
                    continue;

                // Every non-heading line in a mesh section is kept with its minor flag; only
                // bullets are used in the second pass.
                entries.Add(new PlanLine { Text = trimmed, IsMinor = currentIsMinor });
            }

            if (entries.Count == 0)
                return parsed;

            PlannedMesh current = null;
            foreach (var entry in entries)
            {
                string text = entry.Text;
                bool isMinor = entry.IsMinor;

                // Lines not starting with '-' are ignored. A plain bullet starts a new mesh and
                // adds the previous one to the list. A "Description:" bullet sets the open mesh's
                // description, and an "IsCharacter:" bullet sets its flag and closes it.
                if (text.StartsWith("-", StringComparison.Ordinal))
                {
                    var inner = text.Substring(1).Trim();
                    if (string.IsNullOrEmpty(inner)) continue;

                    if (inner.StartsWith("Description:", StringComparison.OrdinalIgnoreCase))
                    {
                        if (current != null)
                            current.Description = inner.Substring("Description:".Length).Trim();
                    }
                    else if (inner.StartsWith("IsCharacter:", StringComparison.OrdinalIgnoreCase))
                    {
                        if (current != null)
                        {
                            var isCharStr = inner.Substring("IsCharacter:".Length).Trim();
                            // Only "True", in any letter case, sets IsCharacter; any other text
                            // leaves it false. Once the mesh is closed, a following "Description:"
                            // line has no open mesh and is dropped.
                            current.IsCharacter = isCharStr.Equals("True", StringComparison.OrdinalIgnoreCase);
                            parsed.Add(current);
                            current = null;
                        }
                    }
                    else
                    {
                        if (current != null)
                            parsed.Add(current);
                        current = new PlannedMesh { Name = inner, IsMinor = isMinor };
                    }
                }
            }

            // A mesh with no IsCharacter line is still added when the next name bullet appears or
            // the entries run out.
            if (current != null)
                parsed.Add(current);

            Logger.LogFlagged("PlannedAssetParser: parsed structure", false);
            foreach (var p in parsed)
            {
                Logger.LogFlagged(
                    $"Name={p.Name}, Description={p.Description}, IsCharacter={p.IsCharacter}",
                    false);
            }

            return parsed;
        }
        /// <summary>
        /// Collects clips from bullet lines under the first heading titled "Audio", "Audio Clips"
        /// or "Audio-Only Reuse", ignoring case. Deeper subheadings are passed over without ending
        /// the section; a heading at the same or a shallower depth stops the scan.
        /// </summary>
        internal static List<PlannedAudioClip> ParseAudioClips(string markdown)
        {
            var result = new List<PlannedAudioClip>();
            if (string.IsNullOrWhiteSpace(markdown))
                return result;

            var lines = markdown.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            bool inAudio = false;
            int audioIndent = 0;

            foreach (var line in lines)
            {
                string trimmed = line.Trim();
                if (string.IsNullOrEmpty(trimmed))
                    continue;

                if (trimmed.StartsWith("#"))
                {
                    int indent = 0;
                    while (indent < trimmed.Length && trimmed[indent] == '#')
                        indent++;
                    string title = trimmed.Substring(indent).Trim();

                    if (!inAudio)
                    {
                        if (title.Equals("Audio", StringComparison.OrdinalIgnoreCase) ||
                            title.Equals("Audio Clips", StringComparison.OrdinalIgnoreCase) ||
                            title.Equals("Audio-Only Reuse", StringComparison.OrdinalIgnoreCase))
                        {
                            inAudio = true;
                            audioIndent = indent;
                        }
                        continue;
                    }
                    else
                    {
                        if (indent <= audioIndent)
                            break;

                        continue;
                    }
                }

                if (!inAudio)
                    continue;

                if (trimmed.StartsWith("-", StringComparison.Ordinal))
                {
                    string inner = trimmed.Substring(1).Trim();
                    if (string.IsNullOrEmpty(inner))
                        continue;

                    string name = inner;
                    string description = string.Empty;
                    // The bullet is split at its first colon: "- Door: creaks open" gives Name
                    // "Door" and Description "creaks open". Without a colon, the whole text is the
                    // name and the description is empty.
                    int colonIndex = inner.IndexOf(':');
                    if (colonIndex >= 0)
                    {
                        name = inner.Substring(0, colonIndex).Trim();
                        description = inner.Substring(colonIndex + 1).Trim();
                    }

                    // A bullet whose name part is blank, such as "- : text", is skipped.
                    if (string.IsNullOrWhiteSpace(name))
                        continue;

                    result.Add(new PlannedAudioClip
                    {
                        Name = name,
                        Description = description
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the trimmed text between the first heading containing StringTable.pa() (ignoring
        /// case) and the next heading of any depth. Returns an empty string when no such heading
        /// exists.
        /// </summary>
        internal static string ExtractSection(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return string.Empty;

            // StringSplitOptions.None keeps blank lines so paragraph breaks inside the section
            // survive; "\r\n" is split as one line ending so it yields no extra blank.
            var lines = content.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            bool inSection = false;
            var sb = new StringBuilder();

            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (string.IsNullOrEmpty(line))
                {
                    // Blank lines inside the section are kept as empty lines.
                    if (inSection)
                        sb.AppendLine();
                    continue;
                }

                if (line.StartsWith("#"))
                {
                    if (inSection)
                        break;

                    if (line.IndexOf(StringTable.pa(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        inSection = true;
                    }
                    continue;
                }

                if (inSection)
                {
                    // Lines are appended from raw rather than the trimmed line, so trailing
                    // whitespace is removed but leading indentation is kept.
                    sb.AppendLine(raw.TrimEnd());
                }
            }

            // The final Trim removes blank lines at the start and end of the section.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// A collected mesh-section line, with whether it came from under the minor "Meshes"
        /// heading.
        /// </summary>
        private struct PlanLine
        {
            internal string Text;
            internal bool IsMinor;
        }
    }
}
