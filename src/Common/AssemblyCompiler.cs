/*
 * Compiles a Unity script assembly in memory with Roslyn and reports only its errors, as
 * DiagnosticEntry arrays; no binary is emitted. Caller-supplied source text replaces the disk copy
 * of a listed file or is added as an extra file. CompileScriptAssembly finds the assembly through
 * Unity's CompilationPipeline and maps its sources, references, defines and compiler options into
 * a ScriptInfo, which it hands to CompileAssembly. Setup problems come back as entries rather than
 * exceptions. ResolveAssemblyName maps a script path to an assembly name, and JoinIssueMessages
 * flattens entries into text.
 */
namespace Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using App.AssetPaths;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using UnityEditor.Compilation;
    using ElvoLia.Managers.Log;

    internal static class AssemblyCompiler
    {
        /// <summary>
        /// Used when only the assembly name is known; assemblyFiles maps paths to their current
        /// text and is passed on unchanged.
        /// </summary>
        internal static DiagnosticEntry[] CompileScriptAssembly(
            string assemblyName,
            IDictionary<string, string> assemblyFiles)
        {
            // Editor assemblies are searched before player assemblies, so a name present in both
            // resolves to the editor one.
            var assembly = CompilationPipeline.GetAssemblies(AssembliesType.Editor)
                               .FirstOrDefault(i => i.name == assemblyName) ??
                           CompilationPipeline.GetAssemblies(AssembliesType.Player)
                               .FirstOrDefault(i => i.name == assemblyName);

            if (assembly == null)
            {
                return CreateFeedback(Log.AssetCompileErrorTitle, Log.AssetCompileErrorMissingAssembly + assemblyName + Log.AssetCompileErrorMissingAssemblySuffix);
            }

            // Defines fall back to the pipeline's defines for the name, then to an empty array.
            // Unsafe code is allowed only when compiler options exist and permit it, and a null
            // language version leaves the parser on its default.
            return CompileAssembly(new ScriptInfo
            {
                Identifier = assembly.name,
                Items = assembly.sourceFiles,
                Names = assembly.allReferences,
                Aliases = assembly.defines ?? CompilationPipeline.GetDefinesFromAssemblyName(assembly.name) ??
                          Array.Empty<string>(),
                Text = assembly.compilerOptions?.LanguageVersion,
                Enabled = assembly.compilerOptions != null && assembly.compilerOptions.AllowUnsafeCode,
            }, assemblyFiles);
        }

        /// <summary>
        /// Parses each source into a syntax tree, adds the reference files that exist as metadata,
        /// and builds a library compilation only to read its errors. A failed source read stops
        /// before compiling, while a missing reference is only reported and compilation still runs
        /// without it.
        /// </summary>
        internal static DiagnosticEntry[] CompileAssembly(
            ScriptInfo assemblyDefinition,
            IDictionary<string, string> assemblyFiles)
        {
            if (assemblyDefinition == null || string.IsNullOrWhiteSpace(assemblyDefinition.Identifier))
            {
                return CreateFeedback(Log.AssetCompileErrorTitle, Log.AssetCompileErrorMissingAssemblyDefinition);
            }

            if (assemblyFiles == null || assemblyFiles.Count == 0)
            {
                return CreateFeedback(Log.AssetCompileSourcesErrorTitle, Log.AssetCompileErrorMissingAssemblySources);
            }

            // Both maps are keyed by resolved full path, ignoring case, so two keys that resolve
            // to the same path share one entry and the last one enumerated wins; sourceName keeps
            // the asset-path form that diagnostics show as the file path.
            var sourceText = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var sourceName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in assemblyFiles)
            {
                var normalized = AssetPathManager.ResolveFullPath(file.Key);
                sourceText[normalized] = file.Value;
                sourceName[normalized] = AssetPathManager.NormalizeAssetPath(file.Key);
            }

            var parseOptions = CreateParseOptions(assemblyDefinition.Text, assemblyDefinition.Aliases);
            var trees = new List<SyntaxTree>();
            // Holds the in-memory files not yet matched to a listed source; whatever is left after
            // the loop is a file the assembly does not list, and it is appended afterwards.
            var unloaded = new HashSet<string>(sourceText.Keys, StringComparer.OrdinalIgnoreCase);
            var diagnostics = new List<DiagnosticEntry>();
            foreach (var source in assemblyDefinition.Items ?? Array.Empty<string>())
            {
                var normalized = AssetPathManager.ResolveFullPath(source);
                // Remove both tests membership and marks the file as used, so the in-memory text
                // is parsed in place of the disk copy.
                if (unloaded.Remove(normalized))
                {
                    trees.Add(CSharpSyntaxTree.ParseText(sourceText[normalized], parseOptions, sourceName[normalized]));
                }
                else
                {
                    // Other listed sources are read from disk under their original path; a read
                    // failure becomes an entry titled Log.AssetCompileMessageTitle, which later
                    // stops the compile.
                    try
                    {
                        trees.Add(CSharpSyntaxTree.ParseText(File.ReadAllText(source), parseOptions, source));
                    }
                    catch (Exception exception)
                    {
                        diagnostics.Add(new DiagnosticEntry
                        {
                            Category = SlotKind.SlotD,
                            Name = Log.AssetCompileMessageTitle,
                            Path = Log.AssetCompileReadSourceError + source + Log.AssetCompileReadSourceErrorSuffix + exception.Message,
                            Label = source,
                        });
                    }
                }
            }

            foreach (var source in unloaded)
            {
                trees.Add(CSharpSyntaxTree.ParseText(sourceText[source], parseOptions, sourceName[source]));
            }

            var metadataReferences = new List<MetadataReference>();
            foreach (var reference in assemblyDefinition.Names ?? Array.Empty<string>())
            {
                if (!File.Exists(reference))
                {
                    diagnostics.Add(new DiagnosticEntry
                    {
                        Category = SlotKind.SlotD,
                        Name = Log.AssetCompileReferenceTitle,
                        Path = Log.AssetCompileMissingReferencePath + reference + Log.AssetCompileMissingReferencePathSuffix,
                    });
                    continue;
                }

                metadataReferences.Add(MetadataReference.CreateFromFile(reference));
            }

            // Only source read errors, recognised by their title, abort here; missing-reference
            // entries fall through and are returned along with the compiler errors.
            if (diagnostics.Any(i => i.Name == Log.AssetCompileMessageTitle))
            {
                return diagnostics.ToArray();
            }

            var compilation = CSharpCompilation.Create(
                    assemblyDefinition.Identifier,
                    trees,
                    metadataReferences,
                    new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                        .WithAllowUnsafe(assemblyDefinition.Enabled));

            // Warnings and infos are dropped; each error keeps its Roslyn id as Name and its
            // message as Path.
            var acceptedDiagnostics = compilation.GetDiagnostics()
                .Where(i => i.Severity == DiagnosticSeverity.Error)
                .Select(i =>
                {
                    var feedback = new DiagnosticEntry
                    {
                        Category = SlotKind.SlotD,
                        Name = i.Id,
                        Path = i.GetMessage(),
                    };

                    try
                    {
                        if (i.Location != Location.None && i.Location.IsInSource)
                        {
                            var span = i.Location.GetMappedLineSpan();
                            feedback.Label = span.Path;
                            feedback.Line = span.StartLinePosition.Line + 1;
                            feedback.Column = span.StartLinePosition.Character + 1;
                        }
                    }
                    catch
                    {
                    }

                    return feedback;
                });

            // Setup entries come first, then compiler errors; ToArray is what runs the compilation
            // query.
            return diagnostics.Concat(acceptedDiagnostics).ToArray();
        }

        /// <summary>
        /// A blank path gets the default name. Otherwise Unity's pipeline is asked first, and if it
        /// throws or returns nothing, an Editor folder in the path selects the editor assembly
        /// name.
        /// </summary>
        internal static string ResolveAssemblyName(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return Log.AssetCompileDefaultAssemblyName;
            }

            filePath = AssetPathManager.NormalizeSlashes(filePath);

            string assemblyFile = null;
            try
            {
                assemblyFile = CompilationPipeline.GetAssemblyNameFromScriptPath(filePath);
            }
            catch
            {
                // ignored
            }

            if (!string.IsNullOrWhiteSpace(assemblyFile))
            {
                // The pipeline returns a file name such as "Assembly-CSharp.dll", so the extension
                // is stripped to give "Assembly-CSharp".
                return Path.GetFileNameWithoutExtension(assemblyFile);
            }

            // Both checks are needed: "Assets/Tools/Editor/A.cs" matches the "/Editor/" search,
            // but "Editor/A.cs" has no leading slash and matches only the prefix check.
            return filePath.IndexOf("/Editor/", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   filePath.StartsWith("Editor/", StringComparison.OrdinalIgnoreCase)
                ? Log.AssetCompileUnityEditorAssemblyName
                : Log.AssetCompileDefaultAssemblyName;
        }

        /// <summary>
        /// Formats only SlotKind.SlotD entries, one per line, as title, separator, message and
        /// location; null input yields an empty string, and null entries are skipped.
        /// </summary>
        internal static string JoinIssueMessages(IEnumerable<DiagnosticEntry> diagnostics)
        {
            if (diagnostics == null)
            {
                return string.Empty;
            }

            return string.Join(
                Environment.NewLine,
                diagnostics
                    .Where(i => i != null && i.Category == SlotKind.SlotD)
                    .Select(i =>
                    {
                        // Entries without a Label, such as those from CreateFeedback, get
                        // Log.AssetCompileNoLocation instead of a line and column.
                        var location = string.IsNullOrEmpty(i.Label)
                            ? Log.AssetCompileNoLocation
                            : string.Format(Log.AssetCompileDiagnosticLocationFormat, i.Label, i.Line, i.Column);
                        var title = string.IsNullOrWhiteSpace(i.Name) ? Log.AssetCompileUnknownDiagnostic : i.Name;
                        return title + Log.AssetCompileDiagnosticSeparator + i.Path + Log.AssetCompileLocationPrefix + location + Log.AssetCompileLocationSuffix;
                    }));
        }

        /// <summary>
        /// Passes the defines to the parser as preprocessor symbols and parses documentation
        /// comments. A blank or unparseable version, or an exception while parsing it, falls back
        /// to LanguageVersion.Default.
        /// </summary>
        private static CSharpParseOptions CreateParseOptions(string languageVersion, string[] defines)
        {
            var version = LanguageVersion.Default;
            try
            {
                if (!string.IsNullOrWhiteSpace(languageVersion) &&
                    LanguageVersionFacts.TryParse(languageVersion, out var parsedVersion))
                {
                    version = parsedVersion;
                }
            }
            catch
            {
                version = LanguageVersion.Default;
            }

            return new CSharpParseOptions(version, DocumentationMode.Parse, SourceCodeKind.Regular, defines);
        }

        /// <summary>
        /// Wraps one SlotKind.SlotD entry without a location, for failures found before any
        /// compilation.
        /// </summary>
        private static DiagnosticEntry[] CreateFeedback(string title, string message)
        {
            return new[]
            {
                new DiagnosticEntry
                {
                    Category = SlotKind.SlotD,
                    Name = title,
                    Path = message,
                },
            };
        }
    }
}
