/*
 * Builds lists of ScriptModification from three sources: a text response split into named blocks,
 * scripts already created in memory, and the slices listed in the context's SourceView, read from
 * disk. Each builder returns an empty list instead of null when its input is missing. Names pass
 * through AssetPathManager.AddExtension before a NewScriptData is made. A separate helper turns
 * slice sets into ScriptActionExe entries, one per usable set.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using App.Config;
using Common;
using ElvoLia;
using ElvoLia.Indexing;
using ElvoLia.Tickets;
using TicketProcessing;

namespace App.AssetPaths;
internal static class ScriptBuilder
{
    /// <summary>
    /// Both extractors read the same block, so the result lists slice-based modifications first and
    /// new-script modifications after them, each in extractor order.
    /// </summary>
    internal static List<ScriptModification> BuildFromPayload(CodebaseContextData contextData, string llmResponse)
    {
        var modificationList = new List<ScriptModification>();

        if (string.IsNullOrWhiteSpace(llmResponse))
            return modificationList;

        // The response is split into blocks keyed by header; only the block under
        // GlobalState.Text99 is used, and a response without that header yields an empty list.
        var readDataBlocks = TicketTextHelpers.BuildBlockDictionary(llmResponse);
        var sourceDataHeader = GlobalState.Text99;
        if (readDataBlocks.ContainsKey(sourceDataHeader) is false)
            return modificationList;

        var sourceScriptSlices = SliceExtractor.ExtractSlices(contextData, readDataBlocks[sourceDataHeader]);
        foreach (var file in sourceScriptSlices)
        {
            var modification = new ScriptModification(file);
            modificationList.Add(modification);
        }

        var newSourceFiles = ScriptDataExtractor.ExtractScripts(contextData, readDataBlocks[sourceDataHeader]);
        foreach (var file in newSourceFiles)
        {
            var modification = new ScriptModification(file);
            modificationList.Add(modification);
        }

        return modificationList;
    }

    /// <summary>
    /// Scripts that are null or have a blank name or blank contents are skipped rather than failing
    /// the whole batch. The name is trimmed before the extension is added, and the local path is
    /// passed through unchanged.
    /// </summary>
    internal static List<ScriptModification> BuildFromScripts(CodebaseContextData contextData, List<NimbleScript> createdScripts)
    {
        var modificationList = new List<ScriptModification>();

        if (createdScripts == null || createdScripts.Count == 0)
            return modificationList;

        foreach (var script in createdScripts)
        {
            if (script == null || string.IsNullOrWhiteSpace(script.ScriptName) || string.IsNullOrWhiteSpace(script.Contents))
                continue;

            var mappedPath = AssetPathManager.AddExtension(script.ScriptName.Trim());
            var newFile = new NewScriptData(mappedPath, script.Contents, script.LocalPath);
            modificationList.Add(new ScriptModification(newFile));
        }

        return modificationList;
    }

    /// <summary>
    /// Reads each distinct SourceView entry from disk under the root path and wraps its text as a
    /// new script. Entries keep their SourceView order, and entries that cannot be read are logged
    /// and left out.
    /// </summary>
    internal static List<ScriptModification> BuildFromSourceView(CodebaseContextData contextData)
    {
        var modificationList = new List<ScriptModification>();
        if (contextData?.SourceView == null)
            return modificationList;

        var dataIO = new AssetPathManager(PathProvider.GetRootPath());
        var processedFileKeys = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        for (var i = 0; i < contextData.SourceView.Count; i++)
        {
            var slice = contextData.SourceView[i];
            if (slice == null || string.IsNullOrWhiteSpace(slice.ScriptName))
                continue;

            var scriptName = AssetPathManager.AddExtension(slice.ScriptName.Trim());
            // The dedupe key is the local path when one is given, otherwise the extended script
            // name, compared ignoring case. The key is recorded before the file is read, so a
            // later duplicate is skipped even if the first read failed.
            var fileKey = string.IsNullOrWhiteSpace(slice.LocalPath) ? scriptName : slice.LocalPath;

            if (string.IsNullOrWhiteSpace(scriptName) || processedFileKeys.Add(fileKey) is false)
                continue;

            // A slice without a local path is looked up by name alone; with a path, the file is
            // read at that location.
            var fileContents = string.IsNullOrWhiteSpace(slice.LocalPath)
                ? dataIO.ReadFileText(scriptName, null)
                : dataIO.ReadFileTextAt(scriptName, slice.LocalPath);

            // A null result means the file could not be found; an empty file still produces a
            // modification.
            if (fileContents == null)
            {
                Logger.LogDetail("ElvoLia: Unable to map script '" + scriptName + "' to a file path.");
                continue;
            }

            var newFile = new NewScriptData(scriptName, fileContents, slice.LocalPath);
            modificationList.Add(new ScriptModification(newFile));
        }

        return modificationList;
    }

    private static List<ScriptActionExe> ConvertUnityActionStatements(string script)
    {
        var exes = new List<ScriptActionExe>();

        var methodMatches = Regex.Matches(
               script,
               @"\b([A-Za-z_]\w*)\.Actions\s*\.\s*(Add|RemoveAt|Clear)\s*\(( ["": ])" +
               @"(?:[^()]* | \(( ["": ]) (?: [^()]* | \(( ["" :]) [^()]* \) )* \) )*" +
               @"\)\s* ;",
               RegexOptions.IgnorePatternWhitespace);

        Logger.LogFlagged(string.Format("ACTION METHOD MATCHES {0}", methodMatches.Count), false);

        foreach (Match match in methodMatches)
        {
            var instance = match.Groups[3].Value.Trim();
            var code = match.Groups[4].Value.Trim();

            var methodLHS = Regex.Match(instance, @"(\w+)\.Actions\.(\w+)");
            if (!methodLHS.Success)
            {
                Logger.LogFlagged("Invalid LHS " + instance, false);
                continue;
            }

            var instanceName = TicketTextHelpers.CutAtMarkers(methodLHS.Groups[1].Value.Trim());
            exes.Add(new ScriptActionExe(ScriptActionType.WRITEALL) { ScriptData = new ScriptData { name = instanceName, code = code } });
        }

        return exes;
    }

    /// <summary>
    /// Produces one action per slice set, in input order; null sets and sets with no exposed slices
    /// are logged and skipped.
    /// </summary>
    internal static List<ScriptActionExe> ConvertSliceSetToActionStatements(List<SliceSet> sliceSets)
    {
        var compilerData = new List<ScriptActionExe>();

        foreach (var sliceSet in sliceSets)
        {
            if (sliceSet == null || sliceSet.ExposedSlices.Count == 0)
            {
                Logger.LogFlagged("SliceSet is null from request.", false);
                continue;
            }

            var exeAction = new ScriptActionExe(sliceSet);
            compilerData.Add(exeAction);
        }

        return compilerData;
    }

    private static List<ScriptActionExe> ConvertToUnityExecutives(string code)
    {
        var actionTypes = new List<ScriptActionExe>();
        var statementMatches = Regex.Matches(code, @"[^.;]*\.Bind\s*\([^;]*;");
        
        foreach (Match statement in statementMatches)
        {
            var calls = statement.Groups[2].Value.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var c in calls)
            {
                var method = c.Trim();

                if (method.StartsWith("Update"))
                {
                    actionTypes.Add(new ScriptActionExe(ScriptActionType.BIND));
                }
                else if (method.StartsWith("FixedUpdate"))
                {
                    actionTypes.Add(new ScriptActionExe(ScriptActionType.BIND));
                }
            }
        }

        actionTypes = FilterExecutives(actionTypes);
        return actionTypes;
    }
    
    private static List<ScriptActionExe> FilterExecutives(List<ScriptActionExe> existing)
    {
        var methodCounts = new Dictionary<string, ScriptActionExe>();
        var dataCounts = new Dictionary<string, ScriptActionExe>();
        
        var dataExecutives = new List<ScriptActionExe>();

        foreach (var kvp in methodCounts)
            dataExecutives.Add(kvp.Value);

        foreach (var kvp in dataCounts)
            dataExecutives.Add(kvp.Value);

        return dataExecutives;
    }
}
