/*
 * Turns a text reply into new script entries by splitting it into blocks. A block yields a
 * NewScriptData only when its first non-blank line matches the file header pattern and its body
 * contains a code block; other blocks are skipped without notice. Namespaces pulled out of a block
 * are put back in front of the code unless the code already matches a check pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Localization;
using ElvoLia;
using ElvoLia.Indexing;

namespace Common;

internal static class ScriptDataExtractor
{
    /// <summary>
    /// The patterns are compiled once and shared by every call.
    /// </summary>
    private static readonly Regex blockSplitter = new Regex(StringTable.MI(), RegexOptions.Compiled);
    private static readonly Regex fileHeaderPattern = new Regex(StringTable.lU(), RegexOptions.Compiled);
    private static readonly Regex codeBlockPattern = new Regex(StringTable.Mi(), RegexOptions.Compiled);

    internal static List<NewScriptData> ExtractScripts(CodebaseContextData? context, string? openAICode)
    {
        var created = new List<NewScriptData>();
        if (string.IsNullOrWhiteSpace(openAICode))
            return created;
        string[] array = blockSplitter.Split(openAICode);
        for (int i = 0; i < array.Length; i++)
        {
            string blocks = array[i];
            if (string.IsNullOrWhiteSpace(blocks))
                continue;
            // The header and code are searched in the returned text; the namespaces from the out
            // argument are used only to re-add them to the code.
            string body = SliceExtractor.ExtractUsings(blocks, out var namespaces);
            string firstLine = body.Split(new string[2]
            {
                StringTable.DG(),
                StringTable.bZ()
            }, StringSplitOptions.None).FirstOrDefault((string line) => !string.IsNullOrWhiteSpace(line)) ?? string.Empty;
            Match fileMatch = fileHeaderPattern.Match(firstLine);
            if (!fileMatch.Success)
                continue;
            // The path is the captured group plus a fixed string-table suffix.
            string relPath = fileMatch.Groups[StringTable.lS()].Value + StringTable.CH();
            Match codeMatch = codeBlockPattern.Match(body);
            if (!codeMatch.Success)
                continue;
            string fileText = codeMatch.Groups[StringTable.MH()].Value;
            if (namespaces != null && namespaces.Count > 0)
            {
                string injected = string.Join(StringTable.bZ(), namespaces);
                if (!Regex.IsMatch(fileText, StringTable.Mh(), RegexOptions.Multiline))
                    fileText = injected + StringTable.bz() + fileText;
            }
            if (!string.IsNullOrWhiteSpace(relPath) && !string.IsNullOrWhiteSpace(fileText))
                created.Add(new NewScriptData(relPath, fileText, null));
        }

        return created;
    }
}
