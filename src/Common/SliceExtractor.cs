/*
 * Turns a text response into slice sets matched against known ones, and builds slice sets from C#
 * source files. ExtractSlices splits the response into sections and strips each section's using
 * block. It reads a header from the first non-blank part to find the matching set in the context,
 * turns every code match into a Slice, and then copies symbol IDs across from that set.
 * BuildSliceSet reads and parses a script with Roslyn and picks a class. It can record a
 * ScriptNode, then cuts one Slice per method, property or field named in the pointer's symbols,
 * with line markers describing the class layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using App.AssetPaths;
using Localization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using ElvoLia.Indexing;
using TicketProcessing;
using UnityEngine;

namespace Common
{
    internal static class SliceExtractor
    {
        /// <summary>
        /// Compiled once and shared by every call. Its groups named by StringTable.lS() and
        /// StringTable.ls() give the script and class name used to look up the source set.
        /// </summary>
        private static readonly Regex SliceHeaderRegex =
            new(StringTable.lU(),
                RegexOptions.Compiled);

        /// <summary>
        /// Returns an empty list for null or blank input. A section is silently dropped when its
        /// header does not match, no known set has that script and class, or it yields no slices.
        /// </summary>
        internal static List<SliceSet> ExtractSlices(CodebaseContextData context, string response)
        {
            var sliceSets = new List<SliceSet>();
            if (string.IsNullOrWhiteSpace(response)) return sliceSets;

            // Blank pieces are filtered out so that separators next to each other, or at either
            // end, do not produce empty sections for header matching.
            var sections = new Regex(StringTable.MI())
                .Split(response)
                .Where(section => !string.IsNullOrWhiteSpace(section));

            var sliceRegex = new Regex(StringTable.MJ(),
                RegexOptions.Compiled);

            foreach (var line in sections)
            {
                // The using block is cut out first, so the header is taken from the first
                // non-blank part of what remains; the cut usings travel with the new set.
                var body = ExtractUsings(line, out var listExposedUsingsToAppend);
                // If every part is blank this falls back to an empty string rather than null, so
                // Match is never handed null.
                var importLine = body.Split(
                        new[]
                        {
                            StringTable.DG(),
                            StringTable.bZ()
                        },
                        StringSplitOptions.None)
                    .FirstOrDefault(part => !string.IsNullOrWhiteSpace(part)) ?? string.Empty;

                var headerMatch = SliceHeaderRegex.Match(importLine);
                if (!headerMatch.Success) continue;
                var scriptName = headerMatch.Groups[StringTable.lS()].Value;
                var className = headerMatch.Groups[StringTable.ls()].Value;
                // The current SourceView is searched first and CumulativeSourceView only as a
                // fallback, so a set present in both resolves to the current one.
                var sourceSet = FindSliceSet(context.SourceView, scriptName, className);
                if (sourceSet == null)
                {
                    sourceSet = FindSliceSet(context.CumulativeSourceView, scriptName, className);
                    if (sourceSet == null) continue;
                }

                // The new set shares the source set's pointer but starts with no slices; its
                // slices come only from this section's body.
                var sliceSet = new SliceSet(sourceSet.SliceSetPointer);
                sliceSet.ExposedUsings = listExposedUsingsToAppend;

                var matches = sliceRegex.Matches(body);
                foreach (Match match in matches)
                {
                    Vector2Int span;
                    // Both line groups must have matched to give a range. int.Parse throws if a
                    // captured value is not a valid Int32, which ends the whole call rather than
                    // skipping the slice.
                    if (match.Groups[StringTable.Mj()].Success &&
                        match.Groups[StringTable.MK()].Success)
                    {
                        int start =
                            int.Parse(match.Groups[StringTable.Mj()]
                                .Value);
                        int end =
                            int.Parse(match.Groups[StringTable.MK()]
                                .Value);
                        span = new Vector2Int(start, end);
                    }
                    else
                    {
                        // Both ends get NoneSentinel when either line number is missing;
                        // ResolveSymbols then compares this span like any other.
                        span = new Vector2Int(TicketProcessing.GlobalState.NoneSentinel, TicketProcessing.GlobalState.NoneSentinel);
                    }

                    var code = match.Groups[StringTable.MH()]
                        .Value;
                    // The symbol starts as null and is filled in by ResolveSymbols below.
                    sliceSet.ExposedSlices.Add(
                        new Slice(span, code, null));
                }

                // Must run after all slices are added, because it walks target.ExposedSlices once.
                ResolveSymbols(sourceSet, sliceSet);

                if (sliceSet.ExposedSlices.Count > 0)
                {
                    sliceSets.Add(sliceSet);
                }
            }

            return sliceSets;
        }

        /// <summary>
        /// Only the first match supplies the using statements, but Replace removes every match from
        /// the returned text. With no match the text comes back unchanged and the list is empty.
        /// </summary>
        internal static string ExtractUsings(string text, out List<string> usings)
        {
            var usingsRegex = new Regex(StringTable.Mk(),
                RegexOptions.Compiled |
                RegexOptions.IgnoreCase);

            var match = usingsRegex.Match(text);
            var usingsBlock = StringTable.o();
            usings = new List<string>();
            if (match.Success)
            {
                // Reads the same group key (StringTable.MH()) that ExtractSlices uses for slice
                // code, then trims surrounding CR and LF characters before the block is split into
                // statements.
                usingsBlock = match.Groups[StringTable.MH()].Value.Trim('\r', '\n');
                Logger.LogSuccess(StringTable.ML() + usingsBlock, 1);
                Logger.LogSuccess(StringTable.Ml() + text, 1);
                text = usingsRegex.Replace(text, StringTable.o());
                Logger.LogSuccess(StringTable.MM() + text, 1);
                TicketTextHelpers.SplitDirectiveStatements(usingsBlock, out var statements);
                usings = statements;
            }

            return text;
        }

        /// <summary>
        /// For each target slice, an exact span match in the source is tried first, then a match on
        /// start line only. For example, target (12,20) against source (12,18) fails the exact test
        /// but matches on x = 12, so the symbol is copied and a hint is logged. An unmatched slice
        /// whose IsNew is false keeps its current SymbolID; one whose IsNew is true gets a fresh
        /// ReadSymbol with an empty ID and a declaration kind classified from its code.
        /// </summary>
        private static void ResolveSymbols(SliceSet source, SliceSet target)
        {
            Logger.LogSuccess(string.Format(StringTable.Mm(), target.ExposedSlices.Count), 1);
            foreach (var slice in target.ExposedSlices)
            {
                var match = source.ExposedSlices.FirstOrDefault(existing =>
                    existing.SliceSpan.Equals(slice.SliceSpan));
                if (match == null)
                {
                    match = source.ExposedSlices.FirstOrDefault(existing =>
                        existing.SliceSpan.x.Equals(slice.SliceSpan.x));
                    if (match != null) Logger.LogHint(StringTable.MN());
                }

                if (match != null)
                {
                    slice.SymbolID = new ReadSymbol(match.SymbolID);
                    Logger.LogSuccess(string.Format(StringTable.Mn(), slice.SliceSpan, slice.SymbolID, source), 1);
                }
                else if (!slice.IsNew)
                {
                    Logger.LogHint(string.Format(
                        StringTable.MO(),
                        slice.SliceSpan, source));
                }
                else
                {
                    Logger.LogSuccess(string.Format(
                        StringTable.Mo(),
                        slice.SliceSpan), 1);
                    slice.SymbolID = new ReadSymbol(string.Empty, DeclarationClassifier.ClassifyDeclaration(slice.Code));
                }
            }
        }

        /// <summary>
        /// Script names are compared case-insensitively after both pass through AddExtension, and
        /// class names case-insensitively as they are. The first set that matches wins, and null is
        /// returned when none does.
        /// </summary>
        private static SliceSet FindSliceSet(List<SliceSet> sliceSets, string scriptName, string className)
        {
            return sliceSets.FirstOrDefault(set => AssetPathManager.AddExtension(set.ScriptName)
                                                       .Equals(AssetPathManager.AddExtension(scriptName),
                                                           StringComparison.OrdinalIgnoreCase)
                                                   && set.ClassName
                                                       .Equals(className,
                                                           StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Passes a null list, so the ScriptNode-building step in the main overload is skipped.
        /// </summary>
        internal static SliceSet BuildSliceSet(AssetPathManager assetPaths, ClassSnapshotsPointer pointer)
        {
            List<ScriptNode> scriptNodes = null;
            return BuildSliceSet(assetPaths, pointer, ref scriptNodes);
        }

        /// <summary>
        /// Returns null when the script text is empty or no class is found. A ScriptNode is
        /// appended only when the caller passes a non-null list.
        /// </summary>
        internal static SliceSet BuildSliceSet(
            AssetPathManager assetPaths,
            ClassSnapshotsPointer pointer,
            ref List<ScriptNode> scriptNodes)
        {
            var methodList = new StringBuilder();
            foreach (var symbol in pointer.Symbols)
            {
                if (symbol.SymType ==
                    1)
                {
                    methodList.AppendLine(StringTable.MP() + symbol.Name);
                }
            }

            // This normalized name is used for reading, path lookup, the ScriptNode and the logs
            // alike.
            var scriptName = AssetPathManager.AddExtension(pointer.ScriptName);
            var scriptText = assetPaths.ReadFileText(scriptName, null);
            if (string.IsNullOrEmpty(scriptText))
            {
                Logger.LogHint(StringTable.Mp() + scriptName + StringTable.MQ());

                return null;
            }

            // Stays null when no existing file is found; ToLocalPath then yields a null LocalPath.
            string scriptPath = null;
            var filePath = assetPaths.FindExistingFile(scriptName, null);
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                scriptPath = AssetPathManager.ToAssetPath(filePath);
            }

            var syntaxTree = CSharpSyntaxTree.ParseText(scriptText, null, StringTable.o());
            // FindClass falls back to other classes when the name does not match, so the chosen
            // class may differ from the one requested. That mismatch is logged below, and the
            // found class's own name is used from then on.
            var classDeclaration = FindClass(syntaxTree.GetCompilationUnitRoot(),
                pointer.ClassName);
            if (classDeclaration == null)
            {
                Logger.LogDetail(StringTable.Mq() +
                                 AssetPathManager.StripExtension(pointer.ClassName) +
                                 StringTable.MR() +
                                 scriptName +
                                 StringTable.HP());
                return null;
            }

            var className = classDeclaration.Identifier.Text;

            if (!string.Equals(pointer.ClassName, className,
                    StringComparison.Ordinal))
            {
                Logger.LogDetail(StringTable.Mr() +
                                 className +
                                 StringTable.MS() +
                                 AssetPathManager.StripExtension(pointer.ClassName) +
                                 StringTable.Ms() +
                                 scriptName +
                                 StringTable.HP());
            }

            if (scriptNodes != null)
            {
                var scriptNode = new ScriptNode
                {
                    scriptName = scriptName,
                    scriptPath = scriptPath,
                    @class = className,
                    isMonoBehaviour = classDeclaration.BaseList
                            ?.Types.Any(baseType => baseType.ToString()
                                .Contains(StringTable.SF()))
                        ?? false,
                    exposedFields = ScriptIndexer.ReadSerializedFieldNames(classDeclaration),
                    methods = ScriptIndexer.ReadMethodInfos(classDeclaration, null),
                    usings = ScriptIndexer.ReadUsings(syntaxTree)
                };

                scriptNodes.Add(scriptNode);
            }

            // The markers cover every member of the class, not just the requested symbols.
            var lineMarkers = BuildLineMarkers(syntaxTree, classDeclaration);

            var sliceSet = new SliceSet(pointer, lineMarkers);
            sliceSet.LocalPath = ToLocalPath(scriptPath);
            sliceSet.ClassName = className;
            sliceSet.ExposedUsings = ScriptIndexer.ReadUsings(syntaxTree);
            // Symbols with no matching member are skipped without a log. SymType 1 looks only at
            // methods, where the first overload with that name wins. Any other value tries
            // properties, then fields, where a match on any variable takes the whole
            // multi-variable declaration.
            foreach (var symbol in pointer.Symbols)
            {
                var code = StringTable.o();
                SyntaxNode member = null;
                if (symbol.SymType ==
                    1)
                {
                    member = classDeclaration.Members.OfType<MethodDeclarationSyntax>()
                        .FirstOrDefault(n => n.Identifier.Text == symbol.Name);
                }
                else
                {
                    member = classDeclaration.Members.OfType<PropertyDeclarationSyntax>()
                        .FirstOrDefault(n => n.Identifier.Text == symbol.Name);
                    member ??= classDeclaration.Members.OfType<FieldDeclarationSyntax>()
                        .FirstOrDefault(n => n.Declaration.Variables.Any(v => v.Identifier.Text == symbol.Name));
                }

                if (member != null)
                {
                    // FullSpan includes leading trivia (comments and indentation above the member)
                    // and trailing trivia up to and including the line break.
                    var fullSpan = member.FullSpan;

                    var lineSpan = syntaxTree.GetLineSpan(fullSpan);
                    var startLine = lineSpan.StartLinePosition.Line + 1;
                    var endLine = lineSpan.EndLinePosition.Line;
                    var span = new Vector2Int(startLine, endLine);
                    code = syntaxTree.GetText()
                        .GetSubText(fullSpan).ToString();
                    // Drops the line break carried by the trailing trivia so the slice text ends
                    // on the member's last line.
                    if (code.EndsWith(Environment.NewLine))
                    {
                        code = code.Substring(0, code.Length -
                                                 Environment.NewLine.Length);
                    }

                    var slice = new Slice(span, code, symbol);

                    sliceSet.ExposedSlices.Add(slice);
                }
            }

            return sliceSet;
        }

        /// <summary>
        /// Returns null for a blank path or one not starting with StringTable.GI(), which is
        /// checked case-insensitively after slashes are normalized. Otherwise it returns the
        /// remainder after that prefix.
        /// </summary>
        private static string ToLocalPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            path = AssetPathManager.NormalizeSlashes(path);
            if (!path.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return path.Substring(StringTable.GI().Length);
        }

        /// <summary>
        /// Tries the classes in this order: one named exactly as requested or as its StripExtension
        /// form, then a lone class, then the first whose base list contains StringTable.SF(), then
        /// the first in the document. DescendantNodes includes nested classes, so any of these
        /// steps can pick one.
        /// </summary>
        private static ClassDeclarationSyntax FindClass(
            CompilationUnitSyntax root,
            string requestedClassName)
        {
            var classes = root.DescendantNodes()
                .OfType<ClassDeclarationSyntax>()
                .ToList();

            if (classes.Count == 0)
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(requestedClassName))
            {
                var normalizedClassName = AssetPathManager.StripExtension(requestedClassName);
                var byName = classes.FirstOrDefault(candidate =>
                    string.Equals(candidate.Identifier.Text, requestedClassName, StringComparison.Ordinal)
                    || string.Equals(candidate.Identifier.Text, normalizedClassName, StringComparison.Ordinal));
                if (byName != null)
                {
                    return byName;
                }
            }

            if (classes.Count == 1)
            {
                return classes[0];
            }

            var marked = classes.FirstOrDefault(candidate => candidate.BaseList?.Types.Any(baseType =>
                baseType.ToString().Contains(StringTable.SF())) ?? false);
            if (marked != null)
            {
                return marked;
            }

            return classes[0];
        }

        /// <summary>
        /// Each marker is the smallest or largest 1-based start line of its member kind, or
        /// NoneSentinel when the class has no member of that kind. The queries are lazy, so each is
        /// enumerated again for Min and for Max.
        /// </summary>
        private static LineMarkers BuildLineMarkers(SyntaxTree tree, ClassDeclarationSyntax classDeclaration)
        {
            var methodLines = classDeclaration.Members.OfType<MethodDeclarationSyntax>()
                .Select(n => GetStartLine(tree, n));
            var constructorLines = classDeclaration.Members.OfType<ConstructorDeclarationSyntax>()
                .Select(n => GetStartLine(tree, n));
            var fieldLines = classDeclaration.Members.OfType<FieldDeclarationSyntax>()
                .Select(n => GetStartLine(tree, n));
            var propertyLines = classDeclaration.Members.OfType<PropertyDeclarationSyntax>()
                .Select(n => GetStartLine(tree, n));

            var eventLines = classDeclaration.Members.Where(member =>
                    member is EventFieldDeclarationSyntax or EventDeclarationSyntax)
                .Select(n => GetStartLine(tree, n));

            var firstMethod = methodLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Min();
            var lastMethod = methodLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Max();
            var firstConstructor = constructorLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Min();
            var firstField = fieldLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Min();
            var lastField = fieldLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Max();
            var firstProperty = propertyLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Min();
            var lastProperty = propertyLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Max();
            var firstEvent = eventLines.DefaultIfEmpty(TicketProcessing.GlobalState.NoneSentinel).Min();
            // Brace lines are taken from the token's own span, without trivia, and made 1-based.
            var openBraceSpan = tree.GetLineSpan(classDeclaration.OpenBraceToken.Span);
            var openBraceLine = openBraceSpan.StartLinePosition.Line + 1;
            var closeBraceSpan = tree.GetLineSpan(classDeclaration.CloseBraceToken.Span);
            var closeBraceLine = closeBraceSpan.StartLinePosition.Line + 1;
            return LineMarkerFactory.Create(firstMethod, lastMethod, firstField, lastField, firstProperty, lastProperty, firstConstructor, firstEvent, openBraceLine, closeBraceLine);
        }

        private static int GetStartLine(SyntaxTree tree, SyntaxNode node)
        {
            var firstToken = node.GetFirstToken();
            var position = firstToken.LeadingTrivia.Count > 0
                ? firstToken.LeadingTrivia.First()
                    .SpanStart
                : node.SpanStart;
            var lineSpan = tree.GetLineSpan(new TextSpan(position, 0));
            var line = lineSpan.StartLinePosition.Line + 1;
            return line;
        }
    }
}
