/*
 * Builds a file dependency map from C# sources. All texts are parsed and compiled together with
 * Roslyn so names resolve across files. Each file's syntax nodes outside using directives are then
 * bound to symbols, and the files declaring those symbols are collected. Keys and values are
 * normalized paths compared without case, with the Unity data folder prefix replaced by a
 * string-table prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Localization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UnityEngine;

namespace Common;

internal static class ReferenceGraphBuilder
{
    internal static Dictionary<string, HashSet<string>> BuildDependencyMap(IEnumerable<(string FilePath, string SourceText)> files)
    {
        // Each tree keeps its file path, which comes back later through a symbol's declaring
        // syntax reference.
        List<SyntaxTree> trees = files.Select(file => CSharpSyntaxTree.ParseText(file.SourceText, null, file.FilePath, null, default(CancellationToken))).ToList();
        // Only the core library is referenced, so types from other assemblies do not resolve and
        // are filtered out below.
        List<MetadataReference> list = new List<MetadataReference>
        {
            MetadataReference.CreateFromFile(typeof(object).Assembly.Location)
        };
        CSharpCompilation compilation = CSharpCompilation.Create("ElvoLia_Codebase_ReferenceAnalysis", trees, list, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
        Dictionary<SyntaxTree, SemanticModel> semanticModelsByTree = trees.ToDictionary(tree => tree, tree => compilation.GetSemanticModel(tree, false));
        // Backslashes become slashes here as in NormalizePath, so the prefix test compares like
        // with like.
        string projectRoot = UnityEngine.Application.dataPath.Replace('\\', '/');
        Dictionary<string, HashSet<string>> result = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        foreach (SyntaxTree tree in trees)
        {
            SemanticModel model = semanticModelsByTree[tree];
            CompilationUnitSyntax root = tree.GetCompilationUnitRoot();
            string treePath = NormalizePath(tree.FilePath);
            HashSet<string> dependencies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SyntaxNode node in root.DescendantNodes())
            {
                if (!IsInUsingDirective(node))
                {
                    ISymbol symbol = null;
                    // Attributes bind through their type, invocations to the called method, and
                    // member accesses and plain identifiers to whatever they name.
                    if (node is AttributeSyntax syntax)
                        symbol = model.GetTypeInfo(syntax).Type as INamedTypeSymbol;
                    else if (node is InvocationExpressionSyntax syntax2)
                        symbol = model.GetSymbolInfo(syntax2).Symbol as IMethodSymbol;
                    else if (node is MemberAccessExpressionSyntax syntax3)
                        symbol = model.GetSymbolInfo(syntax3).Symbol;
                    else if (node is IdentifierNameSyntax syntax4)
                        symbol = model.GetSymbolInfo(syntax4).Symbol;
                    // Property getter and setter symbols are replaced by their property.
                    symbol = ResolveAccessorOwner(symbol);
                    if (!IsTrackedSymbol(symbol))
                        continue;
                    SyntaxReference syntaxReference = symbol.DeclaringSyntaxReferences.FirstOrDefault();
                    // Symbols declared only in metadata have no source reference and are skipped;
                    // for partial declarations only the first reference's file counts.
                    if (syntaxReference == null)
                        continue;
                    string dependencyPath = NormalizePath(syntaxReference.SyntaxTree?.FilePath);
                    // A file never lists itself, and the set keeps one entry per path.
                    if (!string.IsNullOrEmpty(dependencyPath) && !string.Equals(treePath, dependencyPath, StringComparison.OrdinalIgnoreCase))
                        dependencies.Add(dependencyPath);
                }
            }
            // Two inputs that normalize to the same path leave only the later file's set.
            result[treePath] = dependencies;
        }
        return result;

        // Example: with data path C:/Proj/Assets, C:\Proj\Assets\A.cs becomes the string-table
        // prefix followed by /A.cs; other paths only get slashes fixed, and empty input gives
        // null.
        string NormalizePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string normalized = path.Replace('\\', '/');
            if (normalized.StartsWith(projectRoot, StringComparison.OrdinalIgnoreCase))
                return StringTable.Y() + normalized.Substring(projectRoot.Length);
            return normalized;
        }
    }

    internal static bool IsInUsingDirective(SyntaxNode node)
    {
        // True when any ancestor is a using directive, so names written there are not counted.
        return node.Ancestors().OfType<UsingDirectiveSyntax>().Any<UsingDirectiveSyntax>();
    }

    /// <summary>
    /// Error types are rejected before the final test because they are also named types, which
    /// would otherwise pass.
    /// </summary>
    internal static bool IsTrackedSymbol(ISymbol symbol)
    {
        if (symbol == null)
            return false;
        if (symbol is INamespaceSymbol)
            return false;
        if (symbol.Kind == SymbolKind.Alias)
            return false;
        if (symbol is ITypeParameterSymbol)
            return false;
        if (symbol.Kind == SymbolKind.ErrorType)
            return false;
        return symbol is IMethodSymbol
            || symbol is IFieldSymbol
            || symbol is IPropertySymbol
            || symbol is IEventSymbol
            || symbol is INamedTypeSymbol;
    }

    internal static ISymbol ResolveAccessorOwner(ISymbol symbol)
    {
        if (!(symbol is IMethodSymbol methodSymbol))
            return symbol;
        // If AssociatedSymbol is null, the accessor itself is kept.
        if (methodSymbol.MethodKind == MethodKind.PropertyGet || methodSymbol.MethodKind == MethodKind.PropertySet)
            return methodSymbol.AssociatedSymbol ?? methodSymbol;
        return symbol;
    }
}
