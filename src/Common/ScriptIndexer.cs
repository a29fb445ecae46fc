/*
 * Builds and queries a JSON index of the project's C# classes, and narrows or widens the class
 * nodes and slice sets that a ticket or crawl task works with. IndexProjectScripts parses every
 * script outside the excluded folders with Roslyn and emits a ScriptNodeContainer of class nodes,
 * each holding fields, methods, usings, called functions and referenced scripts. Callers store
 * that JSON as FullIndexedProject, and ExpandClassTargets, ParseScriptNodes and FilterScriptNodes
 * deserialize it again on every call. LoadTicketNodes builds slice sets from snapshot pointers
 * first and then expands with extra targets, so nodes already collected are kept and not
 * duplicated. The two discard methods trim SystemMap and SourceView in place and always re-compact
 * the slice views afterwards.
 */
using System;
using System.Linq;
using System.IO;
using ElvoLia;
using ElvoLia.Indexing;
using App.AssetPaths;
using System.Collections.Generic;
using Newtonsoft.Json;
using Debug = UnityEngine.Debug;
using Logger = TicketProcessing.Logger;
using UnityEngine;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Common
{
    internal static class ScriptIndexer
    {
        // ═══════════════════════════════════════════════════════════════
        //  FOCUS-EXPANSION HELPERS — pure C#, NO GPT CALLS
        // ═══════════════════════════════════════════════════════════════

        /// <summary>
        /// Loads the slice sets for the snapshot pointers of the query, then
        /// widens the collected class nodes with the query's expand targets.
        /// </summary>
        internal static void LoadTicketNodes(TicketProcessData ticketData, ScriptQueryConfig queryConfig, out List<ScriptNode> monoBehaviourClasses,
            out List<SliceSet> sliceSet)
        {
            // Runs first so that classes found while slicing are already in the list, where
            // ExpandClassTargets skips them instead of adding duplicates.
            LoadSlicesFromTicket(ticketData, queryConfig, out monoBehaviourClasses, out sliceSet);
            // The returned list is the same instance that was passed in, with new matches
            // appended.
            monoBehaviourClasses = ExpandClassTargets(ticketData.Ticket.ticketContext.codebaseContextData, queryConfig.ExpandTargets, monoBehaviourClasses);
        }

        /// <summary>
        ///  Mutates provided <see cref="ElvoLia.Indexing.CodebaseContextData" /> by applying the specified <see cref="DiscardContextQuery" />
        ///  to remove SystemMap class nodes and exposed slices for the targeted script/class  pairs.
        /// </summary>
        /// <param name="codebaseContextData">Reference to the shared codebase context state.  Modified in place.</param>
        /// <param name="discardQuery">Query describing which nodes and views should be discarded.</param>
        internal static void ApplyDiscardQuery(
            ref CodebaseContextData codebaseContextData,
            DiscardContextQuery discardQuery)
        {
            // A null query changes nothing, not even the compaction at the end.
            if (discardQuery == null)
                return;

            // SystemMap nodes are removed by class name alone, case-insensitively, so every node
            // named "Player" goes regardless of its script.
            if (discardQuery.DiscardSystemMapClassTargets?.Count > 0)
            {
                codebaseContextData.SystemMap.RemoveAll(node =>
                    discardQuery.DiscardSystemMapClassTargets.Contains(
                        node.@class, StringComparer.OrdinalIgnoreCase));
            }

            if (discardQuery.DiscardSourceViewTargets != null)
            {
                foreach (var target in discardQuery.DiscardSourceViewTargets)
                {
                    // Only the first slice set matching script and class (case-insensitive) is
                    // edited, so any duplicate entries for the same pair stay untouched.
                    SliceSet existing = codebaseContextData.SourceView.FirstOrDefault(
                        s => string.Equals(s.ScriptName, target.ScriptName, StringComparison.OrdinalIgnoreCase) &&
                             string.Equals(s.ClassName, target.ClassName, StringComparison.OrdinalIgnoreCase));

                    if (existing == null) continue;

                    // DiscardAll takes precedence and drops the whole slice set, ignoring any
                    // DiscardSlices listed with it.
                    if (target.DiscardAll)
                    {
                        codebaseContextData.SourceView.Remove(existing);
                        continue;
                    }

                    if (target.DiscardSlices?.Count > 0)
                    {
                        foreach (var span in target.DiscardSlices)
                        {
                            // An exact span match is tried first; only when it removes nothing
                            // does the next step fall back to matching the start coordinate.
                            int removed = existing.ExposedSlices.RemoveAll(
                                s => s.SliceSpan == span);
                            if (removed == 0)
                            {
                                // Fallback example: discarding span (10,40) when only (10,55) is
                                // exposed removes nothing exactly, then removes every exposed
                                // slice whose x is 10, including (10,55).
                                existing.ExposedSlices.RemoveAll(
                                    s => s.SliceSpan.x == span.x);
                            }
                        }
                    }
                }
            }

            // Compaction runs whenever the query is non-null, even if no target matched;
            // CumulativeSourceView is compacted but never has entries removed here.
            codebaseContextData.SourceView = IndexUtils
                .CompactSliceSets(codebaseContextData.SourceView);
            codebaseContextData.CumulativeSourceView = IndexUtils
                .CompactSliceSets(codebaseContextData.CumulativeSourceView);
        }

        /// <summary>
        ///  Mutates provided <see cref="CrawlTaskData" /> by applying the specified <see cref="DiscardContextQuery" />
        ///  to remove SystemMap class nodes and exposed slices for the targeted script/class  pairs.
        /// </summary>
        /// <param name="crawlTaskData">Reference to the crawl task state. Modified in place.</param>
        /// <param name="discardQuery">Query describing which nodes and views should be discarded.</param>
        internal static void ApplyCrawlDiscardQuery(
            ref CrawlTaskData crawlTaskData,
            DiscardContextQuery discardQuery)
        {
            // Same steps as ApplyDiscardQuery, applied to the crawl task's own SystemMap and slice
            // views instead of the shared codebase context.
            if (discardQuery == null)
                return;

            if (discardQuery.DiscardSystemMapClassTargets?.Count > 0)
            {
                // Class names match case-insensitively and without regard to script, so one name
                // can remove several nodes.
                crawlTaskData.SystemMap.RemoveAll(node =>
                    discardQuery.DiscardSystemMapClassTargets.Contains(
                        node.@class, StringComparer.OrdinalIgnoreCase));
            }

            if (discardQuery.DiscardSourceViewTargets != null)
            {
                foreach (var target in discardQuery.DiscardSourceViewTargets)
                {
                    // Only the first slice set for each script/class pair is touched.
                    SliceSet existing = crawlTaskData.SourceView.FirstOrDefault(
                        s => string.Equals(s.ScriptName, target.ScriptName, StringComparison.OrdinalIgnoreCase) &&
                             string.Equals(s.ClassName, target.ClassName, StringComparison.OrdinalIgnoreCase));

                    if (existing == null) continue;

                    if (target.DiscardAll)
                    {
                        crawlTaskData.SourceView.Remove(existing);
                        continue;
                    }

                    if (target.DiscardSlices?.Count > 0)
                    {
                        foreach (var span in target.DiscardSlices)
                        {
                            // If no exposed slice equals the span exactly, the next call removes
                            // all slices sharing its start x, which may drop more than one.
                            int removed = existing.ExposedSlices.RemoveAll(
                                s => s.SliceSpan == span);
                            if (removed == 0)
                            {
                                existing.ExposedSlices.RemoveAll(
                                    s => s.SliceSpan.x == span.x);
                            }
                        }
                    }
                }
            }

            // Both views are re-compacted on every non-null query, whether or not anything was
            // removed.
            crawlTaskData.SourceView = IndexUtils
                .CompactSliceSets(crawlTaskData.SourceView);
            crawlTaskData.CumulativeSourceView = IndexUtils
                .CompactSliceSets(crawlTaskData.CumulativeSourceView);
        }

        /// <summary>
        /// Thin wrapper that feeds only the query's snapshot pointers into BuildSliceSets; both out
        /// lists are new instances.
        /// </summary>
        internal static void LoadSlicesFromTicket(
            TicketProcessData ticketData,
            ScriptQueryConfig queryConfig,
            out List<ScriptNode> monoBehaviourClasses,
            out List<SliceSet> sliceSet)
        {
            BuildSliceSets(
                ticketData,
                queryConfig.SnapshotPointers,
                out monoBehaviourClasses,
                out sliceSet);
        }

        /// <summary>
        /// Turns each script file into a target carrying only a script name, so every class
        /// declared in that file is matched.
        /// </summary>
        internal static List<ScriptNode> ExpandScriptClasses(
            CodebaseContextData codebaseContext,
            List<ScriptFile> scriptFiles)
        {
            List<ExpandClassTarget> classArray  = new ();
            foreach (var scriptFile in scriptFiles)
            {
                var expandClassTarget = new ExpandClassTarget()
                {
                    ScriptName = AssetPathManager.AddExtension(scriptFile.FileName)
                };
            
                classArray.Add(expandClassTarget);
            }
            
            // Starts from an empty list, so the result holds only indexed classes from the given
            // files, each script/class pair once.
            return ExpandClassTargets(codebaseContext,classArray ,new List<ScriptNode>());
        }
        
        /// <summary>
        /// Adds to <paramref name="primaryClasses"/> every indexed class node that matches
        /// one of the targets by script name and/or class name, skipping nodes already present.
        /// </summary>
        internal static List<ScriptNode> ExpandClassTargets(
            CodebaseContextData codebaseContext,
            List<ExpandClassTarget> rawHits,
            List<ScriptNode> primaryClasses)
        {
            // The full index is deserialized again on each call; a null or empty container yields
            // no matches and leaves primaryClasses unchanged.
            List<ScriptNode> allClasses = JsonConvert
                .DeserializeObject<ScriptNodeContainer>(codebaseContext.FullIndexedProject)?.nodes
                ?? new List<ScriptNode>();

            foreach (var cs in rawHits)
            {
                IEnumerable<ScriptNode> matched;
                
                // With a script name, matching is by file; the class name then only narrows within
                // that file when it is present.
                if (!string.IsNullOrEmpty(cs.ScriptName))
                {
                    // The extension is added so a target "Player" matches an indexed scriptName of
                    // "Player.cs", compared case-insensitively.
                    string scriptNameWithExtension = AssetPathManager.AddExtension(cs.ScriptName) ?? "";
                    
                    // Class names compare ordinally (case-sensitive) while script names do not,
                    // e.g. "player.CS" matches but class "playerController" does not match
                    // "PlayerController".
                    matched = allClasses.Where(cn => cn.scriptName.Equals(scriptNameWithExtension, StringComparison.OrdinalIgnoreCase)
                                                     && (string.IsNullOrEmpty(cs.ClassName) || cn.@class.Equals(cs.ClassName, StringComparison.Ordinal)));

                }
                else if (!string.IsNullOrEmpty(cs.ClassName))
                {
                    
                    // Without a script name, every indexed class with that exact name is taken
                    // from any file.
                    matched = allClasses.Where(cn => cn.@class.Equals(cs.ClassName, StringComparison.Ordinal));
                }
                else
                {
                    // Targets with neither name are skipped rather than matching everything.
                    continue;
                }
                
                foreach (ScriptNode matchedNode in matched)
                {
                    
                    // Duplicates use the same comparison rules as matching: script name
                    // case-insensitive, class name ordinal.
                    bool alreadyExists = primaryClasses.Any(cl => cl.scriptName.Equals(matchedNode.scriptName, StringComparison.OrdinalIgnoreCase)
                                                                      && cl.@class.Equals(matchedNode.@class, StringComparison.Ordinal)
                        );

                    if (!alreadyExists)
                    {
                        // Appends in place, so the caller's list is modified as well as returned.
                        primaryClasses.Add(matchedNode);
                    }
                }
            }

            return primaryClasses;
        }

        /// <summary>
        /// Builds one slice set per <see cref="ClassSnapshotsPointer" /> and collects
        /// the class nodes encountered along the way.
        /// </summary>
        internal static void BuildSliceSets(
            TicketProcessData ticketData,
            List<ClassSnapshotsPointer> primaryFocusClasses,
            out List<ScriptNode> monoBehaviourClasses,
            out List<SliceSet> sliceSet)
        {
            // monoBehaviourClasses is shared across every pointer by reference, so SliceExtractor
            // can add nodes from all of them into one list.
            monoBehaviourClasses = new();
            sliceSet = new();

            foreach (var primaryFocusClass in primaryFocusClasses)
            {
                SliceSet sliceSetClass = SliceExtractor.BuildSliceSet(ticketData.fileUtils, primaryFocusClass, ref monoBehaviourClasses);
                // Slice sets keep the order of the pointers, one entry per pointer even if two
                // pointers name the same class.
                sliceSet.Add(sliceSetClass);
            }
        }

        /// <summary>
        /// Parses every project script with Roslyn, builds the class nodes
        /// and returns the indexing snapshot as a JSON string.
        /// </summary>
        internal static string IndexProjectScripts()
        {
            // Timed only for the log line after serialization input is ready.
            var sw = Stopwatch.StartNew();

            // Forward slashes keep the exclude prefixes comparable with enumerated paths, which
            // IsUnderAny also normalizes.
            string projectRoot = Application.dataPath.Replace('\\', '/').TrimEnd('/');
            // Prefix matching means "/FMOD" also covers "/FMODPlugins" and any other folder whose
            // name starts with FMOD.
            string[] excludeFolders = new[]
            {
                projectRoot + "/ElvoLia",
                projectRoot + "/Telvenor",
                projectRoot + "/FMOD",
                projectRoot + "/FMODPlugins"
            };

            // Files are enumerated sequentially, then read and parsed in parallel; without
            // AsOrdered, PLINQ does not keep the enumeration order.
            var sources = Directory
                .EnumerateFiles(projectRoot, "*.cs", SearchOption.AllDirectories)
                .Where(f => !IsUnderAny(f, excludeFolders))
                .ToList()
                .AsParallel()
                .Select(path =>
                {
                    string code = File.ReadAllText(path);
                    var tree = CSharpSyntaxTree.ParseText(code, path: path);
                    return (path, tree, code);
                })
                .ToList();

            var refs = new[]
            {
                MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(MonoBehaviour).Assembly.Location)
            };

            // A single compilation over all trees lets the semantic model resolve calls between
            // project scripts; it carries only two metadata references, so symbols from other
            // assemblies may not resolve and those calls are dropped.
            var compilation = CSharpCompilation.Create(
                    "Assembly-CSharp",
                    null,
                    null,
                    null)
                .AddReferences(refs)
                .AddSyntaxTrees(sources.Select(s => s.tree));

            // Semantic models are created up front so the parallel loop below only reads from this
            // dictionary.
            var semanticModels = sources.ToDictionary(
                x => x.tree,
                x => compilation.GetSemanticModel(x.tree, ignoreAccessibility: false));

            // The dependency map is keyed by path; lookups below use the asset path from
            // AssetPathManager.ToAssetPath.
            var referencedScripts = ReferenceGraphBuilder.BuildDependencyMap(
                sources.Select(s => (s.path, s.code)));

            // A concurrent bag collects nodes from parallel workers, so node order in the output
            // JSON can differ between runs.
            var bag = new ConcurrentBag<ScriptNode>();

            Parallel.ForEach(sources, src =>
            {
                var tree = src.tree;
                var normalized = AssetPathManager.ToAssetPath(src.path);
                var semanticModel = semanticModels[tree];

                var root = tree.GetCompilationUnitRoot();
                var usings = ReadUsings(tree);
                // DescendantNodes also yields nested classes, each becoming its own node with the
                // same script name.
                var classNodes = root.DescendantNodes().OfType<ClassDeclarationSyntax>();
                var scriptName = Path.GetFileName(normalized);
                // Scripts missing from the dependency map get null rather than an empty list.
                var knownUsings = referencedScripts.TryGetValue(normalized, out var scriptRefs) ? scriptRefs.ToList() : null;

                foreach (var classNode in classNodes)
                {
                    // Only the class's own base list text is checked, so a class deriving from a
                    // MonoBehaviour subclass with another name gets false.
                    var references = classNode.BaseList?.Types.Any(t => t.ToString().Contains("MonoBehaviour")) == true;
                    var classRefs = ReadFieldNames(classNode);
                    var methods = ReadMethodInfos(classNode, semanticModel);

                    // Empty field, method and using lists are stored as null, so consumers must
                    // handle null instead of empty collections.
                    bag.Add(new ScriptNode
                    {
                        scriptName = scriptName,
                        scriptPath = normalized ,
                        @class = classNode.Identifier.Text,
                        isMonoBehaviour = references,
                        exposedFields = classRefs.Any() ? classRefs : null,
                        methods = methods.Any() ? methods : null,
                        usings = usings.Any() ? usings : null,
                        referencedScripts = knownUsings
                    });
                }
            });

            var nodeList = bag.ToList();
            sw.Stop();
            Logger.LogFlagged($"Snapshot generated in memory: {nodeList.Count} class(es), {sw.Elapsed.TotalMilliseconds:F0}ms", false);

            var container = new ScriptNodeContainer { nodes = nodeList };
            return JsonConvert.SerializeObject(container, Formatting.Indented);
        }

        /// <summary>
        /// Returns an empty list for JSON that deserializes to null.
        /// </summary>
        internal static List<ScriptNode> ParseScriptNodes(string json)
        {
            var container = JsonConvert.DeserializeObject<ScriptNodeContainer>(json);
            return container?.nodes ?? new List<ScriptNode>();
        }
        
        internal static List<ScriptNode> FilterScriptNodes(string json, HashSet<string> unityClasses,  List<string> fileHints)
        {
            var container = JsonConvert.DeserializeObject<ScriptNodeContainer>(json);
            var nodes = container?.nodes ?? new List<ScriptNode>();
            // Hints are reduced to file names, so "Assets/Scripts/Player.cs" and "Player.cs" both
            // match scriptName "Player.cs", case-insensitively.
            var fileSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (fileHints != null)
            {
                foreach (var f in fileHints)
                {
                    if (!string.IsNullOrWhiteSpace(f))
                        fileSet.Add(Path.GetFileName(f));
                }
            }

            // A node is kept if its class is in unityClasses or its script file is hinted; null
            // nodes are dropped, and unityClasses uses whatever comparer the caller built it with.
            var filteredNodes = nodes.Where(n =>
                n != null &&
                ((unityClasses != null && unityClasses.Contains(n.@class)) ||
                 fileSet.Contains(n.scriptName))).ToList();

            return filteredNodes;
        }

        /// <summary>
        /// Lists the project's script files outside the excluded folders, sorted by path.
        /// </summary>
        internal static List<ScriptFile> ListScriptFiles()
        {
            string projectRoot = Application.dataPath.Replace('\\', '/').TrimEnd('/');
            // Exclusion list differs from IndexProjectScripts: it covers a string-table folder
            // suffix and FMODPlugins, but not the plain FMOD or other literal folders.
            string[] excludeFolders = new[]
            {
                projectRoot + Localization.StringTable.lz(),
                projectRoot + "/FMODPlugins"
            };

            var files = Directory
                .EnumerateFiles(projectRoot, "*.cs", SearchOption.AllDirectories)
                .Where(f => !IsUnderAny(f, excludeFolders));

            var scriptFiles = new List<ScriptFile>(256);
            foreach (var file in files)
            {
                // The number passed is one more than the count kept so far, so numbering follows
                // kept files in enumeration order, not the final sorted order.
                var scriptFile = new ScriptFile(AssetPathManager.ToAssetPath(file), scriptFiles.Count + 1);
                // Only files whose IsLoaded is false are kept in the list.
                if (!scriptFile.IsLoaded)
                {
                    scriptFiles.Add(scriptFile);
                }
            }

            // Sorting is case-insensitive by script path, so numbers assigned above no longer
            // appear in ascending order after the sort.
            scriptFiles.Sort((left, right) => string.Compare(left.ScriptPath, right.ScriptPath, StringComparison.OrdinalIgnoreCase));
            return scriptFiles;
        }
        
        private static bool IsUnderAny(string filePath, string[] parentFolders)
        {
            // Empty paths or an empty folder list never count as excluded.
            if (string.IsNullOrEmpty(filePath) || parentFolders == null || parentFolders.Length == 0)
                return false;

            var normalizedFile = filePath.Replace('\\', '/');
            foreach (var parent in parentFolders)
            {
                // Plain prefix test on the normalized path, so a sibling folder sharing the prefix
                // is excluded too.
                if (normalizedFile.StartsWith(parent, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        internal static List<string> ReadUsings(SyntaxTree tree)
        {
            // Only compilation-unit-level usings are read; usings inside namespace blocks are not
            // included.
            return tree.GetCompilationUnitRoot().Usings
                .Select(u => u.ToString().Trim())
                .ToList();
        }

        /// <summary>
        /// Returns every declared field of the class as "Type name".
        /// </summary>
        internal static List<string> ReadFieldNames(ClassDeclarationSyntax classNode)
        {
            // Each declarator becomes its own entry, e.g. "int a, b;" yields "int a" and "int b";
            // the type text is taken as written in source.
            return classNode.Members
                .OfType<FieldDeclarationSyntax>()
                .SelectMany(field => field.Declaration.Variables
                    .Select(variable => $"{field.Declaration.Type} {variable.Identifier.Text}"))
                .Distinct()
                .ToList();
        }

        internal static List<string> ReadSerializedFieldNames(ClassDeclarationSyntax classNode)
        {
            var results = new List<string>();

            foreach (var field in classNode.Members.OfType<FieldDeclarationSyntax>())
            {
                // A field counts if it is public or carries any attribute whose name contains
                // "SerializeField", so "UnityEngine.SerializeField" also qualifies.
                bool isPublic = field.Modifiers.Any(m => m.IsKind(Microsoft.CodeAnalysis.CSharp.SyntaxKind.PublicKeyword));
                bool hasSerialize = field.AttributeLists
                    .SelectMany(al => al.Attributes)
                    .Any(attr => attr.Name.ToString().Contains("SerializeField"));

                if (isPublic || hasSerialize)
                {
                    var type = field.Declaration.Type.ToString();
                    foreach (var variable in field.Declaration.Variables)
                    {
                        var name = variable.Identifier.Text;
                        results.Add($"{type} {name}");
                    }
                }
            }

            // Distinct removes repeated "Type name" strings, such as the same declaration in two
            // partial parts.
            return results.Distinct().ToList();
        }

        /// <summary>
        /// Gets the <see cref="SliceSet"/> (if available) for the target ScriptName + Class.
        /// from a previously fetched json feed.
        /// </summary>
        internal static SliceSet FindSliceSet(List<SliceSet> sliceSets, string classScriptName, string primaryClassName)
        {
            if (sliceSets == null)
            {
                // Only a null list takes this branch; an empty list proceeds and returns null from
                // the search.
                Logger.LogNote($"Warning Couldn't fetch slice set from json feed because sliceSets == {sliceSets == null}");

                return null;
            }

            // The extension is added to both sides of the comparison so "Player" and "Player.cs"
            // compare equal; unlike ExpandClassTargets, both names here are case-sensitive.
            classScriptName = AssetPathManager.AddExtension(classScriptName);
        
            Logger.LogFlagged($"FetchSliceSetFromJsonFeed for the following classScriptName -- {classScriptName}, with the following classeName -- {primaryClassName}. Count of Slice sets -- {sliceSets.Count}", false);
            
            // First match wins if several slice sets share the same script and class.
            SliceSet match = sliceSets.FirstOrDefault(s =>
                string.Equals(AssetPathManager.AddExtension(s.ScriptName), classScriptName, StringComparison.Ordinal) &&
                string.Equals(s.ClassName, primaryClassName, StringComparison.Ordinal));
            
            Logger.LogFlagged($"FetchSliceSetFromJsonFeed -- {match?.SliceSetPointer}", false);
            
            return match;
        }

        /// <summary>
        /// Gets all declared methods with minimal call metadata.
        /// </summary>
        internal static List<ElvoLia.Indexing.MethodInfo> ReadMethodInfos(ClassDeclarationSyntax classNode, SemanticModel semanticModel = null)
        {
            var results = new List<ElvoLia.Indexing.MethodInfo>();
            // The bare field identifiers used to decide which names a method body accesses.
            var fieldNames = classNode.Members
                .OfType<FieldDeclarationSyntax>()
                .SelectMany(f => f.Declaration.Variables)
                .Select(v => v.Identifier.Text)
                .ToList();

            var classVarNames = ReadFieldNames(classNode);
            // The last word of each "Type name" entry is the same field name again, so the set
            // holds each field identifier once.
            var knownIdentifiers = new HashSet<string>(
                fieldNames.Concat(classVarNames.Select(v => v.Split(' ').LastOrDefault()))
                    .Distinct());

            // Only method declarations get entries; constructors, properties and accessors are not
            // listed, though calls inside lambdas or local functions in a method count for that
            // method.
            foreach (var methodNode in classNode.Members.OfType<MethodDeclarationSyntax>())
            {
                // Passing no semantic model switches call extraction to plain text names.
                var calls = GetMethodCalledFunctions(methodNode, semanticModel);
                var accesses = GetMethodAccesses(methodNode, knownIdentifiers);

                var info = new ElvoLia.Indexing.MethodInfo
                {
                    name = methodNode.Identifier.Text,
                    calls = calls.Any() ? calls : null,
                    accesses = accesses.Any() ? accesses : null,
                    event_listeners = null
                };
                        
                results.Add(info);
            }

            return results;
        }

        private static List<string> GetMethodAccesses(MethodDeclarationSyntax methodNode, HashSet<string> referencedRel)
        {
            // Any identifier spelled like a field counts, so a local or parameter with a field's
            // name is also reported as an access.
            return methodNode.DescendantNodes().OfType<IdentifierNameSyntax>()
                .Select(id => id.Identifier.Text)
                .Where(name => referencedRel.Contains(name)).Distinct()
                .ToList();
        }

        /// <summary>
        /// Lightweight invocation parser for a method body.
        /// Resolves simple identifier calls (Foo()) and member access calls (Field.Method()) using semantic analysis.
        /// </summary>
        private static List<string> GetMethodCalledFunctions(MethodDeclarationSyntax methodNode, SemanticModel semanticModel = null)
        {
            // A set keeps each call string once, however often it is invoked in the method.
            var calls = new HashSet<string>();
            // The enclosing type's symbol is used only to rewrite calls on its own name to "this".
            var classSymbol = semanticModel == null ? null : methodNode.FirstAncestorOrSelf<TypeDeclarationSyntax>() is var classDecl ? semanticModel.GetDeclaredSymbol(classDecl) : null;
            var invocations = methodNode.DescendantNodes().OfType<InvocationExpressionSyntax>();

            foreach (var invocation in invocations)
            {
                if (semanticModel == null)
                {
                    string expressionText = invocation.Expression.ToString();
                    // Text containing "::", such as a global-qualified call, is kept whole.
                    if (expressionText.Contains("::"))
                    {
                        calls.Add(expressionText);
                    }
                    else
                    {
                        // Without a semantic model: use last token in expression
                        var fallback = expressionText.Split('.').Last();
                        // Example: "player.rb.AddForce" becomes "AddForce", losing the owner.
                        calls.Add(fallback);
                    }

                    continue;
                }

                // Invocations whose expression does not resolve to one method symbol (unresolved
                // or ambiguous) are skipped and not recorded.
                var symbolInfo = semanticModel.GetSymbolInfo(invocation.Expression);
                if (symbolInfo.Symbol is IMethodSymbol methodSymbol)
                {
                    string methodName = methodSymbol.Name + "();";

                    string owner;
                    if (methodSymbol.IsStatic)
                    {
                        // Static calls are attributed to the declaring type, e.g. Mathf.Abs(x)
                        // gives "Mathf::Abs();".
                        owner = methodSymbol.ContainingType.Name;
                    }
                    else if (invocation.Expression is MemberAccessExpressionSyntax memberAccess)
                    {
                        // Instance calls keep the receiver's source text, e.g.
                        // "player.rb.AddForce(f)" gives "player.rb::AddForce();".
                        owner = memberAccess.Expression.ToString();
                    }
                    else
                    {
                        // An unqualified instance call such as Foo() gives "this::Foo();".
                        owner = "this";
                    }

                    // If the object is the current class, replace with "this"
                    if (owner == classSymbol?.Name)
                    {
                        owner = "this";
                    }

                    // Every recorded call has the form "owner::Name();" so text-mode and
                    // semantic-mode results can be told apart.
                    calls.Add(owner + "::" + methodName);
                }
            }

            return calls.ToList();
        }

        /// <summary>
        /// Returns the distinct identifier names used in the method body.
        /// </summary>
        private static List<string> GetMethodCalledFunctionNames(MethodDeclarationSyntax methodNode)
        {
            // Collects every identifier in the body, including locals, types and parameters, not
            // only method names.
            return methodNode.DescendantNodes().OfType<IdentifierNameSyntax>()
                .Select(id => id.Identifier.Text)
                .Distinct()
                .ToList();
        }
    }
}
