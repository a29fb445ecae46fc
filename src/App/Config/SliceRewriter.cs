/*
 * Writes proposed code slices into an existing script file and saves generated scripts.
 * ApplySliceSet finds the script and class among the indexed slice sets, rebuilds the destination
 * slice set from its pointer and copies each matching destination span onto the proposed slice. It
 * then reads the file, rewrites it and writes it back. RewriteSource applies the slices one after
 * another through ApplySlice and feeds each changed edit to a SlotCostTracker, so later spans
 * shift by the lines earlier edits added or removed. Missing using lines are added last, and
 * SaveCode with WriteCode handles standalone files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ElvoLia.Indexing;
using Common;
using TicketProcessing;
using App.AssetPaths;
using Localization;

namespace App.Config {

    internal class SliceRewriter {

        /// <summary>
        /// Resolves folders, existing files and extensions, and is also passed to SliceSet
        /// validation and to SliceExtractor.
        /// </summary>
        private readonly AssetPathManager assetPaths;

        internal SliceRewriter(AssetPathManager paths) {
            assetPaths = paths;
        }

        /// <summary>
        /// Returns 1999 when the destination cannot be found, validated, matched or read. Otherwise
        /// it returns 2000 if the rewrite left the text identical and 2001 if it changed; the file
        /// is written in both of these cases.
        /// </summary>
        internal int ApplySliceSet(List<SliceSet> sliceSets, SliceSet proposed) {
            SliceSet source = new SliceSet(proposed);
            SliceSet located = ScriptIndexer.FindSliceSet(sliceSets, source.ScriptName, source.ClassName);
            Logger.LogFlagged("[Locate Script]" + source.ScriptName + "->" + source.ClassName, false);

            if(located == null || located.SliceSetPointer == null) {
                Logger.LogUnityError("Error! Proposed unnknown destination file [" + AssetPathManager.AddExtension(source.ScriptName) + "]");
                Logger.LogNote("Locating a destination for code (" + source.ScriptName + "->" + source.ClassName + ") was unsucessful.");
                return 1999;
            }

            SliceSet destination = SliceExtractor.BuildSliceSet(assetPaths, located.SliceSetPointer);
            Logger.LogFlagged("Destination file->[SliceSetPointer.txt]" + located.SliceSetPointer.ToString(), false);

            if(destination == null || destination.Validate(assetPaths) == false) {
                Logger.LogNote("Error! Destination file resolution failed for [" + source.ScriptName + "->" + source.ClassName + "] using pointer (" + located.SliceSetPointer.ToString() + ")");
                return 1999;
            }

            // Destination slices are replaced by IndexUtils.CloneSliceSets' result before their
            // spans are read.
            destination.ExposedSlices = IndexUtils.CloneSliceSets(destination.ExposedSlices);

            // Spans come from the destination slice with the same SymbolID, so the proposed slice
            // edits the lines the destination records for that symbol; an unmatched slice keeps
            // its own span and is only logged.
            if(destination != null && destination.ExposedSlices.Count > 0) {
                foreach(Slice slice in source.ExposedSlices) {
                    Slice match = destination.ExposedSlices.FirstOrDefault(candidate => candidate.SymbolID.IsSameAs(slice.SymbolID));

                    if(match != null) {
                        slice.SliceSpan = match.SliceSpan;
                    } else {
                        Logger.LogNote(string.Format("Error! No slice matched (Symbol Type[{0}]) in [{1}", slice.SliceSpan, source.ScriptName));
                    }
                }
            } else if(source.ExposedSlices.Count != 0) {
                // Proposed slices with no destination slices to match against abort the whole set;
                // when both sides are empty the run continues and only usings may change.
                Logger.LogNote("Error! No code slice matched at Destination for [" + source.ScriptName + "], failed to resolve assemblage procedure.");
                return 1999;
            }

            if(TryReadDestination(source, out string filePath, out string content) == false) {
                return 1999;
            }

            string original = content;
            content = RewriteSource(content, source, located, destination);
            File.WriteAllText(filePath, content);

            // The comparison is against the text read from disk, not against what was just
            // written.
            return string.Equals(original, content) == true ? 2000 : 2001;
        }

        /// <summary>
        /// Usings are merged from the destination, source and located sets, and ReorderSlices fixes
        /// slice order before any edit. The tracker starts from the original line count and the
        /// destination's important lines, then learns of each changed edit, so SumUpTo can shift
        /// the spans of slices applied later.
        /// </summary>
        internal string RewriteSource(string code, SliceSet source,
            SliceSet located, SliceSet destination) {

            List<string> usings = IndexUtils.MergeStringLists(destination.ExposedUsings, source.ExposedUsings, located.ExposedUsings);
            source.ReorderSlices();

            SlotCostTracker boundaries = new SlotCostTracker(code.Split(new string[] { StringTable.DG(), StringTable.bZ() },
                StringSplitOptions.None).Length, destination.ImportantLines);

            foreach(Slice slice in source.ExposedSlices) {
                // Null or invalid slices are skipped with a note and a warning; the remaining
                // slices still apply.
                if(slice == null || slice.Validate() == false) {
                    Logger.LogNote("CodeSlice @ (" + (slice == null ? string.Empty : slice.SliceSpan.ToString()) + ") has no symbol id in " + source.ScriptName + ", continuing without this slice.");
                    Logger.LogUnityWarning("(Invalid] slice specified by " + source.ScriptName + ", check [ScriptMappingSystem.txt]");
                    continue;
                }

                SliceEdit edit = ApplySlice(ref code, slice, boundaries);

                // Unchanged edits are not recorded, since they shift nothing.
                if(edit.Changed == true) {
                    boundaries.Record(edit);
                }
            }

            // Usings go in after all slices, because inserting lines near the top first would move
            // every span without the tracker knowing.
            AddUsings(ref code, usings);
            return code;
        }

        private SliceEdit ApplySlice(ref string source, Slice slice, SlotCostTracker tracker) {
            slice.Code = TicketTextHelpers.NormalizeBlankLines(slice.Code);
            // Output keeps StringTable.DG() as the separator when the source contains it and uses
            // StringTable.bZ() otherwise; splitting accepts either.
            string newLine = source.Contains(StringTable.DG()) == true ? StringTable.DG() : StringTable.bZ();

            List<string> lines = source.Split(new string[] { StringTable.DG(), StringTable.bZ() },
                StringSplitOptions.None).ToList();

            List<string> sliceLines = slice.Code.Split(new string[] { StringTable.DG(), StringTable.bZ() },
                StringSplitOptions.None).ToList();

            int start, end, offset;

            if(slice.IsNew == true) {
                end = start = tracker.EstimateLimit(slice.SymbolID.SymType);
                int slot = tracker.EstimateSlot(slice.SymbolID.SymType);
                // For a new slice, offset only appears in the log line; the position comes from
                // EstimateLimit alone.
                offset = tracker.SumUpTo(slot);
            } else {
                offset = tracker.SumUpTo(slice.LastLine);
                int first = slice.SliceSpan.x + offset;
                int last = slice.SliceSpan.y + offset;
                start = first - 1;
                end = last;
            }

            // Clamping keeps both indices inside the line list and end no lower than start, so an
            // out-of-range span becomes an insertion or a shorter replacement instead of throwing.
            start = Math.Max(0, Math.Min(start, lines.Count));
            end = Math.Max(start, Math.Min(end, lines.Count));

            if(end < start) {
                end = start;
            }

            IEnumerable<string> before = lines.Take(start);
            IEnumerable<string> after = lines.Skip(end);

            List<string> result = new List<string>();
            result.AddRange(before);

            if(slice.IsNew == true) {
                Logger.LogFlagged(string.Format("[New Slice] Inserting at Line {0} (SymCount:{1}) ->\n{2} to: {3}", start, offset, slice.Code, source), false);

                // A blank line is added before a new slice unless the preceding line is already
                // blank, and after it only when both the following line and the slice's last line
                // hold text.
                if(before.Any() == true && string.IsNullOrWhiteSpace(before.Last().Trim()) == false) {
                    result.Add(string.Empty);
                }

                result.AddRange(sliceLines);

                if(after.Any() == true && string.IsNullOrWhiteSpace(after.First().Trim()) == false
                    && sliceLines.Any() == true && string.IsNullOrWhiteSpace(sliceLines.Last().Trim()) == false) {
                    result.Add(string.Empty);
                }
            } else {
                Logger.LogFlagged("[Old Slice] Updating " + string.Format("Span ({0})->[{1}]", 
                    slice.SliceSpan.ToString(), offset) + string.Format(" Replacing ({0} - {1}) with ->\n\t({2}) ",
                    start, end, source), false);

                result.AddRange(sliceLines);
            }

            result.AddRange(after);
            string joined = string.Join(newLine, result);
            bool changed = string.Equals(source, joined) == false;

            // Delta is the change in line count; for example, a 5-line span replaced by 7 lines
            // gives 2, which is recorded so later slices can be shifted.
            int delta = joined.Split(new string[] { StringTable.DG(), StringTable.bZ() },
                StringSplitOptions.None).Length - lines.Count;

            int count = before.Count() + sliceLines.Count;
            source = joined;
            // EndLine is the slice's unshifted span end, while LineCount counts every line up to
            // the end of the inserted text.
            return new SliceEdit(slice.SliceSpan.y, delta, count, changed, slice.SymbolID.SymType, slice.IsNew);
        }

        /// <summary>
        /// Without an explicit path, the entry folder for the script name is used. Returns the
        /// written path, or an empty string when nothing was written.
        /// </summary>
        internal string SaveCode(string scriptName, string code, string filePath = null) {

            if(string.IsNullOrWhiteSpace(filePath) == true) {
                filePath = assetPaths.GetEntryFolder(scriptName);
            }

            return WriteCode(scriptName, code, filePath);
        }

        private string WriteCode(string scriptName, string code, string filePath) {
            scriptName = AssetPathManager.AddExtension(scriptName);

            // This fallback is looked up with the extension already added to the script name.
            if(string.IsNullOrWhiteSpace(filePath.Trim()) == true) {
                filePath = assetPaths.GetEntryFolder(scriptName);
            }

            if(string.IsNullOrWhiteSpace(filePath.Trim()) == true) {
                Logger.LogNote("Failed to resolve destination for " + scriptName + ". Root: " + assetPaths.CacheDirectory + ". Last: " + GlobalState.Text42);
                return string.Empty;
            }

            filePath = AssetPathManager.NormalizeSlashes(filePath);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // A missing file counts as holding StringTable.o() for the no-change check below.
            string existing = StringTable.o();

            if(File.Exists(filePath) == true) {
                existing = File.ReadAllText(filePath);
            }

            string directory = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);

            // If the folder holds a file whose name differs only in letter case, the write goes to
            // a sibling name with _Lvl2 before the extension, e.g. Foo.cs becomes Foo_Lvl2.cs.
            bool hasCaseVariant = Directory.EnumerateFiles(directory)
                .Select(Path.GetFileName)
                .FirstOrDefault(name => name.Equals(fileName, StringComparison.OrdinalIgnoreCase) &&
                          !name.Equals(fileName, StringComparison.Ordinal)) != null;

            if(hasCaseVariant == true) {
                string baseName = Path.GetFileNameWithoutExtension(fileName);
                string extension = Path.GetExtension(fileName);
                string renamed = baseName + "_Lvl2" + extension;
                filePath = Path.Combine(directory, renamed);
            }

            // Unchanged content is not rewritten and returns an empty string, the same value a
            // failure returns.
            if(string.Equals(existing, code) == true) {
                return string.Empty;
            }

            File.WriteAllText(filePath, code);
            File.SetLastWriteTimeUtc(filePath, DateTime.UtcNow);
            return filePath;
        }

        /// <summary>
        /// Both outputs start as StringTable.o(), so they are set on every failure path. Returns
        /// true only when the set validates, the script resolves to a path and that file exists.
        /// </summary>
        private bool TryReadDestination(SliceSet sliceSet, out string filePath, out string content) {
            filePath = StringTable.o();
            content = StringTable.o();

            if(sliceSet == null || sliceSet.Validate(assetPaths) == false) {
                return false;
            }

            filePath = assetPaths.FindExistingFile(sliceSet.ScriptName, null);

            if(string.IsNullOrWhiteSpace(filePath) == true) {
                Logger.LogNote("File ["+sliceSet.ScriptName+"] [invalid called]. This is unexpected, check script mapping");
                Logger.LogUnityWarning($"@File [" + sliceSet.ScriptName + "] unresolvable script instruction");
                return false;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            if(File.Exists(filePath) == true) {
                content = File.ReadAllText(filePath);
            } else {
                Logger.LogNote("(BACKUP) File ["+ sliceSet.ScriptName +"] [*does not exist]" + filePath + ". This is unexpected" );
                Logger.LogUnityWarning($"@File [" + sliceSet.ScriptName + "] of * destination available to this system");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the first line that, trimmed, starts with StringTable.pf() and ends with
        /// StringTable.ia(), then walks down over further such lines and blank lines and stops at
        /// the first other text, so lastUsing is the last such line in that block. Each wanted line
        /// not already present anywhere in the file, compared trimmed and ordinal, goes right after
        /// it in list order. Returns true only if the text changed.
        /// </summary>
        private bool AddUsings(ref string source, List<string> usings) {

            if(usings == null ||usings.Count == 0)  {
                return false;
            }

            string newLine = source.Contains(StringTable.DG()) == true ? StringTable.DG() : StringTable.bZ();

            List<string> lines = source.Split(new string[] { StringTable.DG(), StringTable.bZ() },
                StringSplitOptions.None).ToList();

            int firstUsing = -1;

            for(int index = 0; index < lines.Count; index++) {
                string line = lines[index].Trim();

                if(line.StartsWith(StringTable.pf()) == true && line.EndsWith(StringTable.ia()) == true) {
                    firstUsing = index;
                    break;
                }
            }

            if(firstUsing < 0) {
                Logger.LogNote("Unable to identify 1) a namespace or 2) a class and its definition location in given Class Definition");
                return false;
            }

            int lastUsing = firstUsing;

            for(int index = firstUsing + 1; index < lines.Count; index++) {
                string line = lines[index].Trim();

                if(line.StartsWith(StringTable.pf()) == true && line.EndsWith(StringTable.ia()) == true) {
                    lastUsing = index;
                    continue;
                }

                if(string.IsNullOrEmpty(line) == false) {
                    break;
                }
            }

            foreach(string usingLine in usings) {
                if(lines.Any(line => line.Trim().Equals(usingLine, StringComparison.Ordinal)) == false) {
                    // The pre-increment moves the insertion point past the line just added, so the
                    // new lines keep their list order.
                    lines.Insert(++lastUsing, usingLine);
                    Logger.LogFlagged("[Add Used Dependencies Impl.] Adding using decleration [" + usingLine + "]", false);
                }
            }

            string joined = string.Join(newLine, lines);

            if(string.Equals(source, joined) == true) {
                Logger.LogFlagged("[Add Used Dependencies] NO-OP state detected, the using map was not changed.", false);
                return false;
            }

            source = joined;
            return true;
        }

        /// <summary>
        /// One applied slice as passed to SlotCostTracker.Record: where the old span ended, how
        /// many lines were added or removed, where the new text ends, the symbol type, and whether
        /// it was an insertion.
        /// </summary>
        internal struct SliceEdit {

            internal int EndLine;
            internal int LineDelta;
            internal int LineCount;
            internal bool Changed;
            internal int SymbolType;
            internal bool IsNew;

            internal SliceEdit(int endLine, int lineDelta, int lineCount, bool changed, int symbolType, bool isNew) {
                EndLine = endLine;
                LineDelta = lineDelta;
                LineCount = lineCount;
                Changed = changed;
                SymbolType = symbolType;
                IsNew = isNew;
            }
        }
    }
}
