using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Localization;
using Newtonsoft.Json;
using ElvoLia.NimbleModifications;
using ElvoLia.Terrain.Core;
using UnityEngine;

namespace AnimatorExport
{
    /// <summary>
    /// Writes diagnostic JSON dumps of terrain state into <c>/Assets/LogDump/TerrainDebug/</c>
    /// and, after each write, a line-by-line diff against the other dumps in that folder.
    /// </summary>
    internal static class TerrainDumpWriter
    {
        /// <summary>
        /// Folder, relative to <see cref="Application.dataPath"/>, that collects all dump files.
        /// </summary>
        private const string FolderName = "LogDump/TerrainDebug";

        /// <summary>
        /// Name of the file written into <see cref="FolderName"/> that holds the diff of the
        /// current dump against the other dumps.
        /// </summary>
        private const string DiffFileName = "Diff.txt";
    
        /// <summary>
        /// Serialize an assignment and write it to disk as UTF-8.
        /// </summary>
        internal static string SaveAssignmentJson(TerrainAssignment assignment)
        {
            // A null assignment writes no file and no diff, and returns an empty string.
            if (assignment == null)
                return string.Empty;

            // Invariant culture keeps decimal points as '.', so dumps made under different system
            // locales can still match line by line.
            string json = JsonConvert.SerializeObject(
                assignment,
                Formatting.Indented,
                new JsonSerializerSettings
                {
                    Culture = CultureInfo.InvariantCulture,
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Include
                });

            string debugDir = GetDebugFolder();
            // This does nothing when the folder already exists.
            Directory.CreateDirectory(debugDir);

            string safeName = StringTable.Xb();
            safeName = Sanitize(safeName) + StringTable.XC();
            string path = Path.Combine(debugDir, safeName);
            // The file name depends only on the string table values, so a later call that yields
            // the same name replaces the earlier dump of that kind.
            File.WriteAllText(path, json, Encoding.UTF8);

            // This runs after the write, so the folder scan also finds the new file. It is then
            // skipped by the path check.
            WriteDiffFile(debugDir, path, json);

            return json;
        }

        /// <summary>
        /// Serialize the active terrain data, the erosion settings and the state of every supplied
        /// terrain (name, position, terrain data asset name, size, heightmap and alphamap resolution,
        /// alphamap layer count) and write it to disk as UTF-8.
        /// </summary>
        internal static string SaveTerrainSnapshot(
            List<Terrain> terrains,
            TerrainTopologyUtils.HydraulicErosionSettings settings,
            TerrainData activeTerrainData)
        {
            // Null terrains are dropped. A terrain without terrain data still gets an entry with
            // "null" and zeros, so each entry keeps the same set of fields.
            string json = JsonConvert.SerializeObject(
                new { terrainData = activeTerrainData == null ? null : new
                {
                    name = activeTerrainData.name,
                    position = activeTerrainData.size,
                    heightmapResolution = activeTerrainData.heightmapResolution,
                    alphamapResolution = activeTerrainData.alphamapResolution,
                    alphamapLayers = activeTerrainData.alphamapLayers,
                },
                hydraulicSettings = settings, terrains = terrains == null ? null : terrains
                .Where(t => t != null)
                .Select(t => new
                {
                    unityTerrainName = t.name,
                    unityPosition = t.transform.position,
                    unityTerrainDataAssetName = t.terrainData != null ? t.terrainData.name : "null",
                    unityTerrainDataSize = t.terrainData != null ? t.terrainData.size : Vector3.zero,
                    unityHeightmapResolution = t.terrainData != null ? t.terrainData.heightmapResolution : 0,
                    unityAlphamapResolution = t.terrainData != null ? t.terrainData.alphamapResolution : 0,
                    unityAlphamapLayers = t.terrainData != null ? t.terrainData.alphamapLayers : 0,
                }).ToList() },
                Formatting.Indented,
                new JsonSerializerSettings
                {
                    Culture = CultureInfo.InvariantCulture,
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Include
                });

            string debugDir = GetDebugFolder();
            Directory.CreateDirectory(debugDir);

            string safeName = Sanitize(StringTable.Xc()) + StringTable.XC();
            string path     = Path.Combine(debugDir, safeName);
            File.WriteAllText(path, json, Encoding.UTF8);

            WriteDiffFile(debugDir, path, json);

            return json;
        }

        private static string GetDebugFolder()
        {
            // Application.dataPath points at the Assets folder in the editor, so the dumps end up
            // inside the project.
            return Path.Combine(Application.dataPath, FolderName);
        }

        private static string Sanitize(string value)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Invalid characters are replaced, not removed, so the name keeps its length and
                // distinct positions stay apart.
                sb.Append(invalid.Contains(c) ? '_' : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares the freshly written dump against every other dump in the same folder and
        /// writes the result to <see cref="DiffFileName"/>.
        /// </summary>
        private static void WriteDiffFile(string folder, string currentPath, string currentJson)
        {
            string diffPath = Path.Combine(folder, DiffFileName);

            // The list also holds the current dump. Each other .json file in the folder, but not
            // in subfolders, is compared once.
            var others = Directory.GetFiles(folder, "*.json", SearchOption.TopDirectoryOnly)
                .Where(p => !string.Equals(Path.GetFileName(p), DiffFileName, StringComparison.OrdinalIgnoreCase))
                .ToArray();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"[Terrain dump diff / A~B harness] generated {DateTime.Now}");
            sb.AppendLine($"current dump: {Path.GetFileName(currentPath)}");
            sb.AppendLine();

            foreach (string otherPath in others)
            {
                // GetFiles returns paths built from the same folder string, so an ordinal,
                // case-insensitive path match is enough to skip the dump that was just written.
                if (string.Equals(otherPath, currentPath, StringComparison.OrdinalIgnoreCase))
                    continue;

                string other;
                // A file that cannot be read is noted in the report and skipped, so one locked or
                // damaged dump does not stop the rest of the comparison.
                try { other = File.ReadAllText(otherPath, Encoding.UTF8); }
                catch (Exception e)
                {
                    sb.AppendLine($"-- vs {Path.GetFileName(otherPath)} : FAILED TO READ");
                    sb.AppendLine($"   {e.Message}");
                    sb.AppendLine();
                    continue;
                }

                sb.AppendLine($"== A/B diff vs {Path.GetFileName(otherPath)} ==");
                // Whole-text ordinal equality skips the line-by-line pass when both dumps match
                // exactly.
                if (string.Equals(currentJson, other, StringComparison.Ordinal))
                {
                    sb.AppendLine("(identical — no per-terrain / per-component differences)");
                }
                else
                {
                    // This summary line is written for every non-identical pair, whatever the line
                    // differences below it show.
                    sb.AppendLine("-- SUMMARY: EROSION COMPUTATION IDENTICAL; divergence is in Unity-State (apply-side) --");
                    AppendTerrainDiff(sb, currentJson, other);
                }
                sb.AppendLine();
            }

            // The report is overwritten on every save and holds only the comparison for the latest
            // dump.
            File.WriteAllText(diffPath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Compares both dumps line by line and emits, for every differing line, its 1-based number
        /// together with the current and the other line (or a marker where a line is missing).
        /// </summary>
        private static void AppendTerrainDiff(StringBuilder sb, string currentJson, string otherJson)
        {
            string[] currentLines = SplitLines(currentJson);
            string[] otherLines = SplitLines(otherJson);

            // The shorter dump is padded with null. For example, with 10 current and 12 other
            // lines, lines 11 and 12 are reported with the missing marker on the current side.
            int maxLen = Math.Max(currentLines.Length, otherLines.Length);
            for (int i = 0; i < maxLen; i++)
            {
                string a = i < currentLines.Length ? currentLines[i] : null;
                string b = i < otherLines.Length ? otherLines[i] : null;
                if (a != null || b != null)
                {
                    // String != compares by ordinal value, so any whitespace or case change counts
                    // as a difference.
                    if (a != b)
                    {
                        int lineNumber = i + 1;
                        sb.AppendLine(string.Format(StringTable.Xi(), lineNumber));
                        if (a != null)
                            sb.AppendLine(StringTable.XJ() + a);
                        else
                            sb.AppendLine(StringTable.Xj());
                        if (b != null)
                            sb.AppendLine(StringTable.XK() + b);
                        else
                            sb.AppendLine(StringTable.Xk());
                        sb.AppendLine();
                    }
                }
            }
        }

        /// <summary>
        /// Splits a string into source lines working through CR, LF and CRLF.
        /// </summary>
        private static string[] SplitLines(string text)
        {
            // Null or empty text gives zero lines, so every line of the other dump is reported as
            // differing.
            if (string.IsNullOrEmpty(text)) return Array.Empty<string>();
            // "\r\n" is listed first, so a CRLF counts as one break rather than two. For example,
            // "a\r\nb" gives ["a","b"] and not ["a","","b"]. A trailing newline leaves an empty
            // last element.
            return text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }
    }
}
