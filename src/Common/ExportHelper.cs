/*
 * Turns lists of ScriptFile records into report text keyed by block name. BuildSummaryText writes
 * one numbered line per script. BuildReportChunks joins each block's script sources into delimited
 * regions and splits a block into several outputs near 1,365,000 characters. It shares its buffer,
 * chunk index and running length with SaveChunk by ref, so SaveChunk both stores a chunk and
 * resets the caller's state. BuildScriptReports matches each file to a ScriptNode, renders a
 * runtime view for it, and also stores that view on the file's Tag. Both dictionary builders use
 * case-insensitive keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ElvoLia.Indexing;
using TicketProcessing;

namespace Common
{
    internal static class ReportBuilder
    {
        /// <summary>
        /// Entries are numbered from one, so the third file gets 3. A leading SCRIPT_FILE_PREFIX,
        /// matched without regard to case, is cut off before the path is formatted.
        /// </summary>
        internal static string BuildSummaryText(List<ScriptFile> collectedCode)
        {
            var parts = new StringBuilder();
            parts.AppendLine(NimbleConstants.FULLY_EXTRACTED_SOURCE_CODE);
            parts.AppendLine();

            for (int i = 0; i < collectedCode.Count; i++)
            {
                var scriptName = collectedCode[i].ScriptPath;
                if (scriptName.StartsWith(NimbleConstants.SCRIPT_FILE_PREFIX, StringComparison.OrdinalIgnoreCase))
                {
                    scriptName = scriptName.Substring(NimbleConstants.SCRIPT_FILE_PREFIX.Length);
                }

                parts.AppendLine(string.Format(NimbleConstants.SOURCE_CODE_INDEXING_REGION, i + 1, scriptName));
            }

            var content = parts.ToString();
            // The whole summary is logged along with the file count before it is returned.
            Logger.LogFlagged(string.Format(NimbleConstants.EXPORT_BLOCK_SUCCESS_LOG, collectedCode.Count, content), false);
            return content;
        }

        internal static Dictionary<string, string> BuildReportChunks(Dictionary<string, List<ScriptFile>> indexBlocks)
        {
            var chunkOutputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var block in indexBlocks)
            {
                var currentPayload = new StringBuilder();
                int chunkIndex = 1;
                int currentLength = 0;

                currentPayload.AppendLine(NimbleConstants.SOURCE_CODE_FILES_FROM + block.Key + NimbleConstants.SOURCE_CODE_FILES_FROM_ENDING);
                currentPayload.AppendLine();

                // The bound is the total across all blocks, not just this block's count. With
                // blocks of 3 and 4 files it is 7, so an index of 7 passes in either block, while
                // 0 or 8 is logged and skipped.
                var knownScripts = indexBlocks.Values.Sum(x => x.Count);
                foreach (var region in block.Value)
                {
                    if (region.Index < 1 || region.Index > knownScripts)
                    {
                        Logger.LogDetail(string.Format(NimbleConstants.SOURCE_CODE_LINE_NUMBER_OUT_OF_RANGE, region.Index, block.Key));
                        continue;
                    }

                    var regionBlock = NimbleConstants.REGION_BLOCK_START + region.ScriptPath + NimbleConstants.MORE_LINES + region.Source + NimbleConstants.REGION_BLOCK_END + region.ScriptPath + NimbleConstants.FILE_ENDING;
                    
                    // A chunk is closed before a region that would push it past 1,365,000
                    // characters, but only if the chunk already holds a region. A single oversized
                    // region therefore goes into a chunk of its own and no empty chunk is written.
                    // The running length counts regions only, not the header. Example: 1,300,000
                    // plus a 100,000-character region triggers a save, and the region opens the
                    // next chunk.
                    if (currentLength + regionBlock.Length > 1365000 && currentLength > 0)
                    {
                        SaveChunk(chunkOutputs, block.Key, currentPayload, ref chunkIndex, ref currentLength);
                        // SaveChunk has cleared the buffer, so each later chunk gets its own
                        // header.
                        currentPayload.AppendLine(NimbleConstants.SOURCE_CODE_FILES_FROM + block.Key + NimbleConstants.SOURCE_CODE_FILES_FROM_ENDING);
                        currentPayload.AppendLine();
                    }

                    currentPayload.Append(regionBlock);
                    currentLength = currentLength + regionBlock.Length;
                }

                // Flushes the remainder. A block with no valid regions still holds its header, so
                // it yields a header-only entry.
                SaveChunk(chunkOutputs, block.Key, currentPayload, ref chunkIndex, ref currentLength);
            }

            return chunkOutputs;
        }
        
        internal static Dictionary<string, string> BuildScriptReports(Dictionary<string, List<ScriptFile>> indexBlocks, CodebaseContextData codebaseContext)
        {
            var builder = new StringBuilder();
            var chunkOutputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var blockObject in indexBlocks)
            {
                var foundScripts = blockObject.Value;
                // A count mismatch is only logged; every found script is still processed.
                List<ScriptNode> matchingScripts = ScriptIndexer.ExpandScriptClasses(codebaseContext, blockObject.Value);
                
                if (foundScripts.Count != matchingScripts.Count)
                {
                    Logger.LogDetail(string.Format(NimbleConstants.NODE_COUNT_MISMATCH_ERROR, blockObject.Key, foundScripts.Count, matchingScripts.Count));
                }

                foreach (var entry in foundScripts)
                {
                    // Matches on exact, case-sensitive name equality and takes the first hit. If
                    // nothing matches, a list holding null is passed on.
                    var matchedNode = matchingScripts.FirstOrDefault(x => x.scriptName == entry.FileName);
                    var nodeContext = ScriptReportBuilder.BuildRuntimeView(new List<ScriptNode> { matchedNode });
                    
                    // Writes the rendered view back onto the input file object, so callers see it
                    // on Tag after the call.
                    entry.Tag = nodeContext;
                    builder.AppendLine(string.Format(NimbleConstants.AI_SCRIPT_CONTEXT_FILE_FORMAT, entry.FileName, entry.Priority));
                    builder.AppendLine($"{NimbleConstants.AI_SCRIPT_CONTEXT_DEPENDENCY_LIST}{entry.Label}");
                    builder.AppendLine(nodeContext);
                    builder.AppendLine();
                }

                var content = builder.ToString();
                // The builder is reused across blocks and cleared here, so each block's entry
                // holds only its own files.
                builder.Clear();
                chunkOutputs[blockObject.Key] = content;
            }

            return chunkOutputs;
        }

        /// <summary>
        /// Does nothing for an empty buffer, so no chunk index is used up. Otherwise it stores the
        /// text and resets the caller's buffer and length. It then advances the index, so the first
        /// chunk is keyed by the bare block key and later ones by CHUNK_NAME_FORMAT with 2, 3 and
        /// so on.
        /// </summary>
        private static void SaveChunk(Dictionary<string, string> chunks, string blockKey, StringBuilder currentPayload, ref int chunkIndex, ref int currentLength)
        {
            if (currentPayload.Length == 0)
            {
                return;
            }
            
            string chunkName = chunkIndex == 1 ? blockKey : string.Format(NimbleConstants.CHUNK_NAME_FORMAT, blockKey, chunkIndex);
            chunks[chunkName] = currentPayload.ToString();
            currentPayload.Clear();
            currentLength = 0;
            chunkIndex++;
        }
    }
    
    internal sealed class DiagnosticEntry
    {
        internal SlotKind Category { get; set; }

        internal string Name { get; set; }

        internal string Path { get; set; }

        internal string Label { get; set; }

        internal int Line { get; set; }

        internal int Column { get; set; }

        /// <summary>
        /// With no Label, the no-lines text is used and Line and Column are left out.
        /// </summary>
        public override string ToString()
        {
            var scriptInfo = string.IsNullOrEmpty(this.Label)
                ? NimbleConstants.SOURCE_CODE_NO_LINES
                : string.Format(NimbleConstants.REFERENCE_LINES_FORMAT, this.Label, this.Line, this.Column);

            return string.Format(NimbleConstants.FORMATTED_INFO_LAYOUT, Category, Name, Path, scriptInfo);
        }
    }
    
    internal sealed class ScriptInfo
    {
        internal string Identifier;
        internal string[] Items;
        internal string[] Names;
        internal string[] Aliases;
        internal string Text;
        internal bool Enabled;
    }
}
