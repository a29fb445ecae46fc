/*
 * Holds two commands that run on a JSON payload, plus the argument types used for search requests.
 * ScriptCompileCheckCommand and ScriptFetchCommand each keep the payload string they are built
 * with and parse it inside CanProcess. A successful call sets Result and a failing call sets
 * ErrorMessage. GetName then returns the error text, or else the indented JSON of Result. The
 * compile check resolves scripts through ticketData.fileUtils, compiles them grouped by assembly,
 * and files the kept diagnostics under the script they name or in an unattributed list. The search
 * argument types re-run list normalization in their copy and JSON constructors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.AssetPaths;
using App.Config;
using Common;
using Localization;
using TicketProcessing;
using Newtonsoft.Json;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Serialized output of the compile check. ErrorsInScripts starts empty, so a run with no
    /// attributable errors still writes an empty array. UnattributedErrors stays null, and is
    /// therefore left out of the JSON, unless BuildCompileCheckResult has at least one entry for
    /// it.
    /// </summary>
    [Serializable]
    internal sealed class ScriptCompileCheckCommandResult
    {
        [JsonProperty("unattributedErrors", NullValueHandling = NullValueHandling.Ignore)]
        [UnityEngine.SerializeField]
        internal List<string> UnattributedErrors;

        [JsonProperty("errorsInScripts")]
        [UnityEngine.SerializeField]
        internal List<ScriptCompileCheckErrorsInScript> ErrorsInScripts = new List<ScriptCompileCheckErrorsInScript>();
    }

    /// <summary>
    /// One script's block in the result. Errors holds formatted diagnostics in the order they were
    /// met. scriptPath and source are omitted from the JSON when they are null.
    /// </summary>
    [Serializable]
    internal sealed class ScriptCompileCheckErrorsInScript
    {
        [JsonProperty("scriptName")]
        [UnityEngine.SerializeField]
        internal string ScriptName;

        [JsonProperty("scriptPath", NullValueHandling = NullValueHandling.Ignore)]
        [UnityEngine.SerializeField]
        internal string ScriptPath;

        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        [UnityEngine.SerializeField]
        internal string Source;

        [JsonProperty("errors")]
        [UnityEngine.SerializeField]
        internal List<string> Errors = new List<string>();
    }

    /// <summary>
    /// Compiles the scripts listed in its payload and reports diagnostics per script. Its three
    /// state fields serialize under keys with an _SCC suffix.
    /// </summary>
    [Serializable]
    internal sealed class ScriptCompileCheckCommand : IResultProvider<ScriptCompileCheckCommandResult>
    {
        [JsonProperty("Payload_SCC")] [UnityEngine.SerializeField] internal string Payload;
        [JsonProperty("Result_SCC")] [UnityEngine.SerializeField] internal ScriptCompileCheckCommandResult Result;
        [JsonProperty("ErrorMessage_SCC")] [UnityEngine.SerializeField] internal string ErrorMessage;

        /// <summary>
        /// A null payload becomes an empty string, which CanProcess treats as a request with no
        /// scripts and answers with an empty result.
        /// </summary>
        internal ScriptCompileCheckCommand(string payloadJson)
        {
            Payload = payloadJson ?? string.Empty;
            Result = null;
            ErrorMessage = null;
        }

        /// <summary>
        /// Returns true after building Result, including the no-script case. Returns false, with
        /// ErrorMessage set, when fileUtils is absent or any step throws.
        /// </summary>
        public bool CanProcess(TicketProcessData ticketData)
        {
            try
            {
                // A whitespace payload and the JSON literal null both fall back to an empty
                // request instead of failing.
                var request = string.IsNullOrWhiteSpace(Payload)
                    ? new ScriptCompileCheckRequest()
                    : JsonConvert.DeserializeObject<ScriptCompileCheckRequest>(Payload) ?? new ScriptCompileCheckRequest();

                // With nothing to compile, an empty Result is returned before fileUtils is
                // checked, so this case succeeds even without ticket data.
                if (request.Scripts == null || request.Scripts.Count == 0)
                {
                    Result = new ScriptCompileCheckCommandResult();
                    return true;
                }

                if (ticketData?.fileUtils == null)
                {
                    ErrorMessage = StringTable.ScriptCompileCheckFileUtilsMissing();
                    return false;
                }

                // Known paths go through NormalizeScriptPath with no name, so they match entry
                // keys built the same way later. Unlike the dictionaries below, this set compares
                // ordinally and so case-sensitively.
                var knownScriptPaths = new HashSet<string>(
                    (request.KnownScriptPaths ?? Enumerable.Empty<string>()).Select(path => NormalizeScriptPath(null, path)),
                    StringComparer.Ordinal);
                var unattributedErrors = new List<string>();
                var preparedScripts = new List<KeyedScriptEntry>();

                foreach (var scriptEntry in request.Scripts)
                {
                    // Null entries and entries with blank contents are dropped silently and add no
                    // unattributed error.
                    if (scriptEntry == null || string.IsNullOrWhiteSpace(scriptEntry.Contents))
                    {
                        continue;
                    }

                    // The name and local path pair is resolved to a file path. An empty answer
                    // means the script can't be grouped or compiled, so it is reported as
                    // unattributed and skipped.
                    var compileScriptPath = ticketData.fileUtils.ResolveFilePathInCache(scriptEntry.ScriptName, scriptEntry.LocalPath);
                    if (string.IsNullOrEmpty(compileScriptPath))
                    {
                        unattributedErrors.Add(StringTable.ScriptCompileCheckCouldNotResolvePrefix() + scriptEntry.ScriptName + StringTable.ScriptCompileCheckCouldNotResolveSeparator() + scriptEntry.LocalPath + StringTable.ScriptHeaderSuffix());
                        continue;
                    }

                    // Key is the asset-path form of the resolved path. It drives both the assembly
                    // grouping below and the later matching of diagnostics to entries.
                    preparedScripts.Add(new KeyedScriptEntry
                    {
                        Entry = scriptEntry,
                        Key = AssetPathManager.ToAssetPath(compileScriptPath)
                    });
                }

                var allCompileErrors = new List<DiagnosticEntry>();
                // Scripts are grouped by the assembly name ResolveAssemblyName returns for their
                // key, and each group is compiled in one call. For example, three entries where
                // two share an assembly lead to two CompileScriptAssembly calls.
                foreach (var preparedScriptGroup in preparedScripts.GroupBy(entry => AssemblyCompiler.ResolveAssemblyName(entry.Key)))
                {
                    // Keys compare case-insensitively here, so entries whose keys differ only in
                    // case collapse to one, and the later entry's contents win.
                    var scriptContentsByPath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var preparedScript in preparedScriptGroup)
                    {
                        scriptContentsByPath[preparedScript.Key] = preparedScript.Entry.Contents;
                    }

                    var compileErrors = AssemblyCompiler.CompileScriptAssembly(preparedScriptGroup.Key, scriptContentsByPath);
                    // Only diagnostics whose Category is SlotKind.SlotD are kept; every other
                    // category is discarded before attribution.
                    allCompileErrors.AddRange(compileErrors.Where(error => error.Category == SlotKind.SlotD));
                }

                // The unattributedErrors list built above is handed over, and blank-label
                // diagnostics are appended to it.
                Result = BuildCompileCheckResult(preparedScripts, knownScriptPaths, allCompileErrors, unattributedErrors);
                return true;
            }
            catch (Exception exception)
            {
                // Any exception, malformed payload JSON included, ends here. Result is not
                // assigned on this path, so it keeps whatever value it had before.
                ErrorMessage = StringTable.ScriptCompileCheckCompileFailedPrefix() + exception.Message;
                Logger.LogNote(ErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns the command's output text: the error message if one is set, else the indented
        /// JSON of Result, else an empty string when neither exists.
        /// </summary>
        public string GetName()
        {
            // ErrorMessage takes precedence, so a message left from an earlier failed call hides
            // any Result set later.
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return ErrorMessage;
            }

            return Result != null ? JsonConvert.SerializeObject(Result, Formatting.Indented) : string.Empty;
        }

        public ScriptCompileCheckCommandResult GetResult()
        {
            return Result;
        }

        /// <summary>
        /// Builds one block per distinct normalized Label path, in first-seen order. For example,
        /// diagnostics labelled A, B, A and blank give a block for A with two errors, a block for B
        /// with one, and one unattributed entry.
        /// </summary>
        private static ScriptCompileCheckCommandResult BuildCompileCheckResult(
            List<KeyedScriptEntry> preparedScripts,
            HashSet<string> knownScriptPaths,
            List<DiagnosticEntry> allCompileErrors,
            List<string> unattributedErrors)
        {
            // Later entries with a case-insensitively equal key overwrite earlier ones, so the
            // last submitted entry describes that path.
            var scriptByPath = new Dictionary<string, KeyedScriptEntry>(StringComparer.OrdinalIgnoreCase);
            foreach (var preparedScript in preparedScripts)
            {
                scriptByPath[preparedScript.Key] = preparedScript;
            }

            var result = new ScriptCompileCheckCommandResult();
            var errorsByPath = new Dictionary<string, ScriptCompileCheckErrorsInScript>(StringComparer.OrdinalIgnoreCase);

            foreach (var compileError in allCompileErrors)
            {
                // A diagnostic without a Label can't be tied to a file, so its formatted text
                // joins the unattributed list passed in by the caller.
                if (string.IsNullOrWhiteSpace(compileError.Label))
                {
                    unattributedErrors.Add(compileError.ToString());
                    continue;
                }

                // The lookup only matches a submitted script when NormalizeAssetPath returns the
                // same form that ToAssetPath gave the keys.
                var normalizedErrorPath = AssetPathManager.NormalizeAssetPath(compileError.Label);
                if (!errorsByPath.TryGetValue(normalizedErrorPath, out var scriptErrors))
                {
                    scriptErrors = BuildScriptCompileCheckErrorsInScript(
                        normalizedErrorPath,
                        scriptByPath,
                        knownScriptPaths);
                    errorsByPath[normalizedErrorPath] = scriptErrors;
                    result.ErrorsInScripts.Add(scriptErrors);
                }

                scriptErrors.Errors.Add(compileError.ToString());
            }

            // An empty unattributed list is not attached, so the field stays null and is omitted
            // from the JSON.
            if (unattributedErrors.Count > 0)
            {
                result.UnattributedErrors = unattributedErrors;
            }

            return result;
        }

        /// <summary>
        /// A submitted script supplies its own name, local path and contents. Any other file takes
        /// its name from the path and its source from disk. In both cases the source is left null
        /// when the normalized path is in knownScriptPaths.
        /// </summary>
        private static ScriptCompileCheckErrorsInScript BuildScriptCompileCheckErrorsInScript(
            string errorPath,
            Dictionary<string, KeyedScriptEntry> preparedScriptsByPath,
            HashSet<string> knownScriptPaths)
        {
            if (preparedScriptsByPath.TryGetValue(errorPath, out var preparedScript))
            {
                // A blank local path gives a null ScriptPath, which drops that key from the JSON.
                return new ScriptCompileCheckErrorsInScript
                {
                    ScriptName = preparedScript.Entry.ScriptName,
                    ScriptPath = string.IsNullOrWhiteSpace(preparedScript.Entry.LocalPath) ? null : preparedScript.Entry.LocalPath,
                    Source = knownScriptPaths.Contains(NormalizeScriptPath(preparedScript.Entry.ScriptName, preparedScript.Entry.LocalPath)) ? null : preparedScript.Entry.Contents
                };
            }

            // Here ScriptName keeps the file extension, unlike ScriptFetchCommand, which strips
            // it.
            var scriptName = Path.GetFileName(errorPath);
            string source = null;
            if (!knownScriptPaths.Contains(NormalizeScriptPath(scriptName, errorPath)))
            {
                // A read failure is only logged. The block is still returned with a null Source,
                // so its errors are not lost.
                try
                {
                    source = File.ReadAllText(AssetPathManager.ResolveFullPath(errorPath));
                }
                catch (Exception exception)
                {
                    Logger.LogDetail(StringTable.ScriptCompileCheckCouldNotReadPrefix() + errorPath + StringTable.ScriptCompileCheckCouldNotReadSeparator() + exception.Message);
                }
            }

            return new ScriptCompileCheckErrorsInScript
            {
                ScriptName = scriptName,
                ScriptPath = errorPath,
                Source = source
            };
        }

        /// <summary>
        /// Produces the comparison key for knownScriptPaths. A blank path falls back to the trimmed
        /// script name. Otherwise the key is the normalized asset path with its outer slashes
        /// trimmed and the StringTable assets prefix removed case-insensitively, if present.
        /// </summary>
        private static string NormalizeScriptPath(string scriptName, string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath))
            {
                return (scriptName ?? string.Empty).Trim();
            }

            var normalizedPath = AssetPathManager.NormalizeAssetPath(localPath).Trim('/');
            if (!normalizedPath.StartsWith(StringTable.AssetsPrefix(), StringComparison.OrdinalIgnoreCase))
            {
                return normalizedPath;
            }

            return normalizedPath.Substring(StringTable.AssetsPrefix().Length);
        }

        /// <summary>
        /// Payload shape. Scripts lists the entries to compile, and KnownScriptPaths lists paths
        /// whose source the result leaves out.
        /// </summary>
        [Serializable]
        private sealed class ScriptCompileCheckRequest
        {
            [JsonProperty("scripts")]
            internal List<ScriptCompileCheckScriptEntry> Scripts;

            [JsonProperty("knownScriptPaths")]
            internal List<string> KnownScriptPaths;
        }

        [Serializable]
        private sealed class ScriptCompileCheckScriptEntry
        {
            [JsonProperty("scriptName")]
            internal string ScriptName;

            [JsonProperty("localPath")]
            internal string LocalPath;

            [JsonProperty("contents")]
            internal string Contents;
        }

        /// <summary>
        /// Pairs a submitted entry with the asset path its resolved file maps to.
        /// </summary>
        private sealed class KeyedScriptEntry
        {
            internal ScriptCompileCheckScriptEntry Entry;
            internal string Key;
        }
    }

    [Serializable]
    internal sealed class ScriptFetchCommandResult
    {
        [JsonProperty("scriptName")]
        [UnityEngine.SerializeField]
        internal string ScriptName;

        [JsonProperty("scriptPath")]
        [UnityEngine.SerializeField]
        internal string ScriptPath;

        [JsonProperty("source")]
        [UnityEngine.SerializeField]
        internal string Source;
    }

    /// <summary>
    /// Reads one script's text through ticketData.fileUtils by name and reports its name, path and
    /// source. It uses the same Result and ErrorMessage contract as the compile check.
    /// </summary>
    [Serializable]
    internal sealed class ScriptFetchCommand : IResultProvider<ScriptFetchCommandResult>
    {
        [JsonProperty("Payload_SFC")] [UnityEngine.SerializeField] internal string Payload;
        [JsonProperty("Result_SFC")] [UnityEngine.SerializeField] internal ScriptFetchCommandResult Result;
        [JsonProperty("ErrorMessage_SFC")] [UnityEngine.SerializeField] internal string ErrorMessage;

        internal ScriptFetchCommand(string payloadJson)
        {
            Payload = payloadJson ?? string.Empty;
            Result = null;
            ErrorMessage = null;
        }

        public bool CanProcess(TicketProcessData ticketData)
        {
            try
            {
                var request = string.IsNullOrWhiteSpace(Payload)
                    ? new ScriptFetchRequest()
                    : JsonConvert.DeserializeObject<ScriptFetchRequest>(Payload) ?? new ScriptFetchRequest();

                // Both inputs are trimmed. A path with no name supplies the name as the file name
                // without its extension; for example, "Scripts/Player.cs" gives "Player".
                var scriptName = request.ScriptName?.Trim();
                var scriptPath = request.ScriptPath?.Trim();
                if (string.IsNullOrWhiteSpace(scriptName) && !string.IsNullOrWhiteSpace(scriptPath))
                {
                    scriptName = Path.GetFileNameWithoutExtension(scriptPath);
                }

                if (string.IsNullOrWhiteSpace(scriptName))
                {
                    ErrorMessage = StringTable.ScriptFetchRequiresEither();
                    return false;
                }

                if (ticketData?.fileUtils == null)
                {
                    ErrorMessage = StringTable.ScriptFetchFileUtilsMissing();
                    return false;
                }

                // Only the name is passed to the read, so a supplied scriptPath does not take part
                // in the read. Blank contents count as a missing file.
                var contents = ticketData.fileUtils.ReadFileText(scriptName, null);
                if (string.IsNullOrWhiteSpace(contents))
                {
                    ErrorMessage = StringTable.ScriptFetchMissingFileForPrefix() + scriptName + StringTable.ScriptFetchMissingFileForSuffix();
                    return false;
                }

                // A supplied path is echoed back trimmed, without being checked against the file
                // read. Only when it is absent is the path looked up, and a failed lookup leaves
                // ScriptPath as an empty string.
                var resolvedPath = scriptPath;
                if (string.IsNullOrWhiteSpace(resolvedPath))
                {
                    var path = ticketData.fileUtils.FindExistingFile(scriptName, null);
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        resolvedPath = AssetPathManager.ToAssetPath(path);
                    }
                }

                Result = new ScriptFetchCommandResult
                {
                    ScriptName = scriptName,
                    ScriptPath = resolvedPath ?? string.Empty,
                    Source = contents
                };

                return true;
            }
            catch (Exception exception)
            {
                // Exceptions become ErrorMessage, are logged, and leave Result unassigned by this
                // call.
                ErrorMessage = StringTable.ScriptFetchFailedPrefix() + exception.Message;
                Logger.LogNote(ErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Same contract as the compile check: the error text first, then the indented JSON of
        /// Result, else an empty string.
        /// </summary>
        public string GetName()
        {
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return ErrorMessage;
            }

            return Result != null ? JsonConvert.SerializeObject(Result, Formatting.Indented) : string.Empty;
        }

        public ScriptFetchCommandResult GetResult()
        {
            return Result;
        }

        [Serializable]
        private sealed class ScriptFetchRequest
        {
            [JsonProperty("scriptName")]
            internal string ScriptName;

            [JsonProperty("scriptPath")]
            internal string ScriptPath;
        }
    }

    /// <summary>
    /// Search settings. The parameterless constructor sets MaxDepth to -1 and FloatDecimals to 2,
    /// and leaves Bounds, Targets and Include null.
    /// </summary>
    [Serializable]
    internal class SearchArguments
    {
        [JsonProperty("SearchQueries_SA")]
        [UnityEngine.SerializeField]internal List<string> SearchQueries;

        [JsonProperty("SearchArea_SA")]
        [UnityEngine.SerializeField]internal List<string> SearchAreas;

        [JsonProperty("MaxDepth_SA")]
        [UnityEngine.SerializeField]internal int MaxDepth;

        [JsonProperty("FloatDecimals_SA")]
        [UnityEngine.SerializeField]internal int FloatDecimals;

        [JsonProperty("Bounds_SA")]
        [UnityEngine.SerializeField]internal SearchBoundsArguments Bounds;

        [JsonProperty("Targets_SA")]
        [UnityEngine.SerializeField]internal List<string> Targets;

        [JsonProperty("Include_SA")]
        [UnityEngine.SerializeField]internal SearchIncludeArguments Include;

        /// <summary>
        /// Object-initializer construction goes through here and skips NormalizeLists, so lists
        /// assigned in an initializer keep exactly the values given.
        /// </summary>
        internal SearchArguments()
        {
            SearchQueries = new List<string>();
            SearchAreas = new List<string>();
            MaxDepth = -1;
            FloatDecimals = 2;
            Bounds = null;
            Targets = null;
            Include = null;
        }

        /// <summary>
        /// SearchQueries reuses the source list when it is non-null, while the other lists and
        /// nested objects are copied. All lists are then normalized.
        /// </summary>
        internal SearchArguments(SearchArguments args)
        {
            SearchQueries = args.SearchQueries ?? new List<string>();
            SearchAreas = args.SearchAreas == null ? new List<string>() : new List<string>(args.SearchAreas);
            MaxDepth = args.MaxDepth;
            FloatDecimals = args.FloatDecimals;
            Bounds = args.Bounds == null ? null : new SearchBoundsArguments(args.Bounds);
            Targets = args.Targets == null ? null : new List<string>(args.Targets);
            Include = args.Include == null ? null : new SearchIncludeArguments(args.Include);
            NormalizeLists();
        }

        /// <summary>
        /// Used for JSON deserialization. Missing query and area lists become empty lists while
        /// Targets stays null. A missing MaxDepth or FloatDecimals arrives as 0, not the -1 and 2
        /// defaults.
        /// </summary>
        [JsonConstructor]
        internal SearchArguments(
            [JsonProperty("SearchQueries_SA")] List<string> searchQueries,
            [JsonProperty("SearchArea_SA")] List<string> searchAreas,
            [JsonProperty("MaxDepth_SA")] int maxDepth,
            [JsonProperty("FloatDecimals_SA")] int floatDecimals,
            [JsonProperty("Bounds_SA")] SearchBoundsArguments bounds,
            [JsonProperty("Targets_SA")] List<string> targets,
            [JsonProperty("Include_SA")] SearchIncludeArguments include)
        {
            SearchQueries = searchQueries ?? new List<string>();
            SearchAreas = searchAreas ?? new List<string>();
            MaxDepth = maxDepth;
            FloatDecimals = floatDecimals;
            Bounds = bounds;
            Targets = targets;
            Include = include;
            NormalizeLists();
        }

        /// <summary>
        /// Each list field is replaced by the value NormalizeStrings returns with the same flag
        /// set, and Include's lists are normalized too.
        /// </summary>
        internal void NormalizeLists()
        {
            SearchQueries = ArgumentNormalizer.NormalizeStrings(SearchQueries, true, true, true, false);
            SearchAreas = ArgumentNormalizer.NormalizeStrings(SearchAreas, true, true, true, false);
            Targets = ArgumentNormalizer.NormalizeStrings(Targets, true, true, true, false);
            Include?.NormalizeLists();
        }
    }

    /// <summary>
    /// A search box given as center and size, both zero vectors by default.
    /// </summary>
    [Serializable]
    internal class SearchBoundsArguments
    {
        [JsonProperty("Center_SBA")]
        [UnityEngine.SerializeField]
        internal UnityEngine.Vector3 Center;

        [JsonProperty("Size_SBA")]
        [UnityEngine.SerializeField]
        internal UnityEngine.Vector3 Size;

        internal SearchBoundsArguments()
        {
            Center = UnityEngine.Vector3.zero;
            Size = UnityEngine.Vector3.zero;
        }

        /// <summary>
        /// A null source yields zero vectors instead of throwing.
        /// </summary>
        internal SearchBoundsArguments(SearchBoundsArguments args)
        {
            if (args == null)
            {
                Center = UnityEngine.Vector3.zero;
                Size = UnityEngine.Vector3.zero;
                return;
            }

            Center = args.Center;
            Size = args.Size;
        }

        [JsonConstructor]
        internal SearchBoundsArguments(
            [JsonProperty("Center_SBA")] UnityEngine.Vector3 center,
            [JsonProperty("Size_SBA")] UnityEngine.Vector3 size)
        {
            Center = center;
            Size = size;
        }
    }

    /// <summary>
    /// Settings names and a map from component name to a list of field names.
    /// </summary>
    [Serializable]
    internal class SearchIncludeArguments
    {
        [JsonProperty("Settings_SIA")]
        [UnityEngine.SerializeField]
        internal List<string> Settings;

        [JsonProperty("Components_SIA")]
        [UnityEngine.SerializeField]
        internal SerializableDictionary<string, List<string>> Components;

        internal SearchIncludeArguments()
        {
            Settings = new List<string>();
            Components = new SerializableDictionary<string, List<string>>();
        }

        /// <summary>
        /// A null source yields empty collections. Otherwise Components is normalized here and
        /// again inside NormalizeLists.
        /// </summary>
        internal SearchIncludeArguments(SearchIncludeArguments args)
        {
            if (args == null)
            {
                Settings = new List<string>();
                Components = new SerializableDictionary<string, List<string>>();
                return;
            }

            Settings = args.Settings == null ? new List<string>() : new List<string>(args.Settings);
            Components = ArgumentNormalizer.NormalizeStringListMap(args.Components, true, true, true, true);
            NormalizeLists();
        }

        /// <summary>
        /// Unlike the other constructors, null inputs go straight to the normalizer, so the fields
        /// end up as whatever it returns for null.
        /// </summary>
        [JsonConstructor]
        internal SearchIncludeArguments(
            [JsonProperty("Settings_SIA")] List<string> settings,
            [JsonProperty("Components_SIA")] SerializableDictionary<string, List<string>> components)
        {
            Settings = settings;
            Components = components;
            NormalizeLists();
        }

        internal void NormalizeLists()
        {
            // Settings uses a different flag set from the lists in SearchArguments, with the third
            // flag off.
            Settings = ArgumentNormalizer.NormalizeStrings(Settings, true, true, false, false);
            Components = ArgumentNormalizer.NormalizeStringListMap(Components, true, true, true, true);
        }
    }
}
