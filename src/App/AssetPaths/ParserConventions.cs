using TicketProcessing;

namespace App.AssetPaths
{
    /// <summary>
    /// The text conventions of an actor's metadata: its sections, header fields, component blocks
    /// and script blocks. A section runs from its "[Name]" line up to the next "[" line.
    /// </summary>
    internal static class NimbleConvention
    {
        internal const string ActorSplitPattern = @"^(?=\[Actor\])";
        internal const string ActorCommonNameExePattern = @"^\[Actor\][ \t]*\r?\n((?:[^\[\n][^\n]*\r?\n?)*)";
        internal const string ParentPattern = @"^\[Components\][ \t]*\r?\n((?:[^\[\n][^\n]*\r?\n?)*)";
        internal const string AppearancePattern = @"^\[Scripts\][ \t]*\r?\n((?:[^\[\n][^\n]*\r?\n?)*)";

        internal const string ActorCommonNameExeName = "Name";
        internal const string InstanceTypeField = "InstanceType";
        internal const string Appearance = "Appearance";
        internal const string ParentIdField = "ParentID";

        /// <summary>
        /// "Component { property = value; ... }": group 1 the component, group 2 its pairs.
        /// </summary>
        internal const string ComponentPattern = @"^[ \t]*([A-Za-z_][\w.]*)[ \t]*\{([^}]*)\}";
        internal const string ComponentPropertyPattern = @"([\w.]+)\s*=\s*([^;]*)";

        internal const string Component = "MeshRenderer";
        internal const string TextureNameProperty = "texture";

        /// <summary>
        /// A new script as a fenced C# block (group 1); a replaced one as "Replace Name:" before
        /// its block (group 1 the name, group 2 the code).
        /// </summary>
        internal const string ScriptPattern = @"```csharp\s*(.*?)```";
        internal const string ReplaceScriptPattern = @"^Replace\s+([\w.]+)\s*:\s*```(?:csharp)?\s*(.*?)```";
    }

    /// <summary>
    /// Keywords of the assignment headers; each name is also the regex group that captures it.
    /// </summary>
    internal enum NimbleHeaderItem
    {
        Add,
        Remove,
        Set,
        Modify,
        Script,
        Component,
        property,
        value,
        content,
        action,
        OverallVersion
    }

    /// <summary>
    /// Names used when a terrain or fallback material is made.
    /// </summary>
    internal static class InternalPaths
    {
        internal const string ShaderUrpLit = "Universal Render Pipeline/Lit";
        internal const string MatClone = " (Clone)";
        internal const string MatWave = "Wave";
        internal const string WarnTerrainRpDefaultMaterialNull = "The render pipeline has no default terrain material.";
        internal const string WarnUrpLitShader = "The URP Lit shader was not found.";
    }

    internal static class NimbleRunningVersion
    {
        internal static string FullVersion() => GlobalState.MajorVersion + "." + GlobalState.PluginVersion;
    }
}
