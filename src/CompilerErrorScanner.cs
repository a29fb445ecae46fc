using System.Collections.Generic;
using System.IO;
using System.Linq;
using Localization;
using UnityEditor;
using UnityEditor.Compilation;
using UnityEngine;

/// <summary>
/// Loaded whenever the editor reloads scripts, so the static constructor below always registers the
/// compile hook.
/// </summary>
[InitializeOnLoad]
public static class CompilerErrorScanner
{
    private static readonly List<string> WatchedFolders = new List<string>
    {
        StringTable.x()
    };
    
    static CompilerErrorScanner()
    {
        // Subscribes to the end of every assembly compilation
        CompilationPipeline.assemblyCompilationFinished += OnAssemblyCompilationFinished;
    }

    /// <summary>
    /// Source files under a watched folder that produce a compile error are deleted from the
    /// project. Errors with no file are ignored.
    /// </summary>
    private static void OnAssemblyCompilationFinished(string assemblyPath, CompilerMessage[] messages)
    {
        foreach (var message in messages)
        {
            if (message.type == CompilerMessageType.Error) // Errors only
            {
                if (string.IsNullOrEmpty(message.file))
                {
                    continue;
                }
                // Checks whether the error comes from a watched folder
                bool isInWatchedFolder = false;

                foreach (var folder in WatchedFolders)
                {
                    string folderFullPath = Path.Combine(App.Config.PathProvider.GetRootPath(), folder);

                    // Both paths are cut to start at the same segment before comparing, so
                    // absolute path prefixes that differ do not block the match.
                    string errorFilePath = StartStringFrom(Path.GetFullPath(message.file).Replace('\\', '/'), StringTable.Y());
                    // Normalizes the paths so that they compare alike
                    string normalizedFolder = Path.GetFullPath(folderFullPath).Replace('\\', '/');
                    normalizedFolder = StartStringFrom(normalizedFolder, StringTable.Y());

                    if (errorFilePath.StartsWith(normalizedFolder.TrimEnd('/') + '/'))
                    {
                        isInWatchedFolder = true;
                        break;
                    }
                }

                if (isInWatchedFolder)
                {
                    // Deletes the file from the project
                    AssetDatabase.DeleteAsset(ToProjectRelativePath(message.file));
                }
            }
        }
    }
    /// <summary>
    /// Returns the path from the first segment equal to the word onward. It returns the input
    /// unchanged when the input or the word is empty, or when no segment matches.
    /// </summary>
    public static string StartStringFrom(string input, string wordToStart)
    {
        if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(wordToStart))
            return input;

        // Splits the input into segments at '/'
        string[] segments = input.Split('/');

        // Finds the index of the segment to start from
        int startIndex = System.Array.IndexOf(segments, wordToStart);

        // When no segment matches, the input is returned unchanged
        if (startIndex == -1)
            return input;

        // Returns the path from the matched segment onward
        return string.Join(StringTable.n(), segments.Skip(startIndex));
    }

    private static string ToProjectRelativePath(string path)
    {
        // Turns the absolute path into one relative to the Unity project
        string normalizedPath = path.Replace('\\', '/');
        string projectPath = Application.dataPath.Replace('\\', '/');
        // Strips the final segment from the data path to get the project root; assumes the data
        // path ends with that segment text.
        projectPath = projectPath.Substring(0, projectPath.Length - StringTable.Y().Length);

        if (normalizedPath.StartsWith(projectPath))
            return StringTable.Y() + normalizedPath.Substring(projectPath.Length);

        return path;
    }
}
