// A plain stand-in for the Unity host: compiler messages and the compilation events (raised where scripts are compiled).
using System;
using System.IO;
using System.Linq;

namespace UnityEditor.Compilation
{
    public enum CompilerMessageType
    {
        Error,
        Warning
    }

    public struct CompilerMessage
    {
        public string message;
        public string file;
        public CompilerMessageType type;
    }

    public enum AssembliesType
    {
        Editor,
        Player
    }

    public class ScriptCompilerOptions
    {
        public bool AllowUnsafeCode;
        public string LanguageVersion = "latest";
    }

    /// <summary>One of the project's script assemblies: its scripts and the assemblies they compile against.</summary>
    public class Assembly
    {
        public string name;
        public string[] sourceFiles;
        public string[] allReferences;
        public string[] defines;
        public ScriptCompilerOptions compilerOptions = new ScriptCompilerOptions();
    }

    public static class CompilationPipeline
    {
        private const string PlayerAssembly = "Assembly-CSharp";
        private const string EditorAssembly = "Assembly-CSharp-Editor";

        public static event Action<string, CompilerMessage[]> assemblyCompilationFinished;

        /// <summary>
        /// The project's two script assemblies, as Unity makes them without assembly definitions:
        /// the scripts under an Editor folder form the editor assembly, the others the player one.
        /// Both compile against the runtime's assemblies and the engine's (this stand-in).
        /// </summary>
        public static Assembly[] GetAssemblies(AssembliesType assembliesType)
        {
            string[] scripts = Directory.Exists(UnityEngine.Application.dataPath)
                ? Directory.GetFiles(UnityEngine.Application.dataPath, "*.cs", SearchOption.AllDirectories)
                : new string[0];
            string[] references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? string.Empty)
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Append(typeof(UnityEngine.Object).Assembly.Location)
                .Distinct()
                .ToArray();
            var player = new Assembly { name = PlayerAssembly, sourceFiles = scripts.Where(s => !IsEditorScript(s)).ToArray(), allReferences = references, defines = new string[0] };
            if (assembliesType == AssembliesType.Player)
                return new[] { player };
            var editor = new Assembly { name = EditorAssembly, sourceFiles = scripts.Where(IsEditorScript).ToArray(), allReferences = references, defines = new[] { "UNITY_EDITOR" } };
            return new[] { player, editor };
        }

        public static string[] GetDefinesFromAssemblyName(string assemblyName)
        {
            return assemblyName == EditorAssembly ? new[] { "UNITY_EDITOR" } : new string[0];
        }

        public static string GetAssemblyNameFromScriptPath(string sourceFilePath)
        {
            return (IsEditorScript(sourceFilePath) ? EditorAssembly : PlayerAssembly) + ".dll";
        }

        private static bool IsEditorScript(string path)
        {
            string normalized = path.Replace('\\', '/');
            return normalized.Contains("/Editor/") || normalized.StartsWith("Editor/");
        }
    }
}
