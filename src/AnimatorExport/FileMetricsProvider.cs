/*
 * Supplies two per-file metrics for search nodes through the converter interface: the byte size of
 * an existing file, and the line count of files whose extension is in a fixed case-insensitive
 * set. Both methods reject null nodes, non-file nodes and blank asset paths first, resolve the
 * path to a full path, and report failure as a false flag with zero instead of throwing. One
 * shared instance is exposed, and the constructor is private.
 */
using System;
using System.IO;
using System.Collections.Generic;
using App.Config;
using Localization;
using ElvoLia;
using ElvoLia.Interactors.Commands;

namespace AnimatorExport
{
    internal sealed class FileMetricsProvider : ILongIntConverter
    {
        /// <summary>
        /// Compared against the output of Path.GetExtension, ignoring case, so a file gets a line
        /// count only when its extension equals one of these entries apart from case.
        /// </summary>
        private static readonly HashSet<string> LineCountExtensions = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        {
            StringTable.XC(), StringTable.aCX(), StringTable.aCx(), StringTable.aCY(), StringTable.aCy(),
            StringTable.aCZ(), StringTable.aCz(), StringTable.CH(), StringTable.acA(), StringTable.aca(),
            StringTable.acB(), StringTable.acb(), StringTable.acC(), StringTable.hH(), StringTable.acc()
        };

        internal static readonly FileMetricsProvider Instance = new FileMetricsProvider();

        private FileMetricsProvider()
        {
        }

        /// <summary>
        /// A relative asset path is resolved against the process working directory by
        /// Path.GetFullPath, so the result depends on that directory.
        /// </summary>
        public LongC ToLongValue(FileSearchNode node)
        {
            if (node == null || node.Kind != FileNodeKind.File
                || string.IsNullOrWhiteSpace(node.AssetPath))
            {
                return new LongC(false, 0L);
            }

            try
            {
                string fullPath = Path.GetFullPath(node.AssetPath);
                if (!File.Exists(fullPath))
                {
                    return new LongC(false, 0L);
                }

                long size = new FileInfo(fullPath).Length;
                return new LongC(true, size);
            }
            catch
            {
                // Any exception from resolving the path or reading file information, such as a
                // malformed path or denied access, becomes an invalid result.
                return new LongC(false, 0L);
            }
        }

        public IntValue ToIntValue(FileSearchNode node)
        {
            if (node == null || node.Kind != FileNodeKind.File
                || string.IsNullOrWhiteSpace(node.AssetPath))
            {
                return new IntValue(false, 0);
            }

            // The extension is checked before any disk access, so files with unlisted extensions
            // are rejected without touching the file system.
            string extension = Path.GetExtension(node.AssetPath);
            if (string.IsNullOrWhiteSpace(extension) || !LineCountExtensions.Contains(extension))
            {
                return new IntValue(false, 0);
            }

            try
            {
                string fullPath = Path.GetFullPath(node.AssetPath);
                if (!File.Exists(fullPath))
                {
                    return new IntValue(false, 0);
                }

                int lines = 0;
                // ReadLine treats \n, \r and \r\n as terminators, so a trailing newline adds no
                // extra line: "a\nb\n" counts 2 and an empty file counts 0.
                using (var reader = new StreamReader(fullPath))
                {
                    while (reader.ReadLine() != null)
                    {
                        lines++;
                    }
                }

                return new IntValue(true, lines);
            }
            catch
            {
                return new IntValue(false, 0);
            }
        }
    }
}
