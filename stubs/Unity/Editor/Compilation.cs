// A plain stand-in for the Unity host: compiler messages and the compilation events (raised where scripts are compiled).
using System;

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

    public static class CompilationPipeline
    {
        public static event Action<string, CompilerMessage[]> assemblyCompilationFinished;
    }
}
