namespace ElvoLia.Managers.Log
{
    /// <summary>
    /// Texts of the script compile check and the material texture sync.
    /// </summary>
    internal static class Log
    {
        internal const string AssetCompileDefaultAssemblyName = "Assembly-CSharp";
        internal const string AssetCompileUnityEditorAssemblyName = "Assembly-CSharp-Editor";
        internal const string AssetCompileErrorTitle = "Compile error";
        internal const string AssetCompileErrorMissingAssembly = "Assembly not found: ";
        internal const string AssetCompileErrorMissingAssemblySuffix = ".";
        internal const string AssetCompileErrorMissingAssemblyDefinition = "The assembly has no definition.";
        internal const string AssetCompileSourcesErrorTitle = "Sources error";
        internal const string AssetCompileErrorMissingAssemblySources = "The assembly has no sources.";
        internal const string AssetCompileMessageTitle = "Compile message";
        internal const string AssetCompileReadSourceError = "Could not read source ";
        internal const string AssetCompileReadSourceErrorSuffix = ": ";
        internal const string AssetCompileReferenceTitle = "Reference";
        internal const string AssetCompileMissingReferencePath = "Reference not found: ";
        internal const string AssetCompileMissingReferencePathSuffix = ".";
        internal const string AssetCompileNoLocation = "no location";
        internal const string AssetCompileDiagnosticLocationFormat = "{0}({1},{2})";
        internal const string AssetCompileUnknownDiagnostic = "Unknown diagnostic";
        internal const string AssetCompileDiagnosticSeparator = ": ";
        internal const string AssetCompileLocationPrefix = " [";
        internal const string AssetCompileLocationSuffix = "]";
        internal const string AssetMaterialEmissionMapAlias = "_EmissiveMap";
    }
}
