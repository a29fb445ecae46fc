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
        // Suscribirnos al evento de finalización de todas las compilaciones de assemblies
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
            if (message.type == CompilerMessageType.Error) // Solo errores
            {
                if (string.IsNullOrEmpty(message.file))
                {
                    continue;
                }
                // Verificamos si el error viene de la carpeta que deseas eliminar
                bool esDeCarpetaInvalida = false;

                foreach (var carpeta in WatchedFolders)
                {
                    string rutaCompletaCarpeta = Path.Combine(App.Config.PathProvider.GetRootPath(), carpeta);

                    // Both paths are cut to start at the same segment before comparing, so
                    // absolute path prefixes that differ do not block the match.
                    string cadena = StartStringFrom(Path.GetFullPath(message.file).Replace('\\', '/'), StringTable.Y());
                    // Normalizamos las rutas para evitar problemas de comparación
                    string carpetaNormalizada = Path.GetFullPath(rutaCompletaCarpeta).Replace('\\', '/');
                    carpetaNormalizada = StartStringFrom(carpetaNormalizada, StringTable.Y());

                    if (cadena.StartsWith(carpetaNormalizada.TrimEnd('/') + '/'))
                    {
                        esDeCarpetaInvalida = true;
                        break;
                    }
                }

                if (esDeCarpetaInvalida)
                {
                    // Elimina el archivo del proyecto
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

        // Separamos el input en palabras usando '/' como delimitador
        string[] Split = input.Split('/');

        // Buscamos el índice de la palabra que será el punto de inicio
        int startIndex = System.Array.IndexOf(Split, wordToStart);

        // Si la palabra no se encuentra, devolvemos el input original
        if (startIndex == -1)
            return input;

        // Devolvemos la porción de la cadena a partir de la palabra encontrada
        return string.Join(StringTable.n(), Split.Skip(startIndex));
    }

    private static string ToProjectRelativePath(string path)
    {
        // Convertimos el path absoluto a relativo al proyecto de Unity
        string normalizada = path.Replace('\\', '/');
        string projectPath = Application.dataPath.Replace('\\', '/');
        // Strips the final segment from the data path to get the project root; assumes the data
        // path ends with that segment text.
        projectPath = projectPath.Substring(0, projectPath.Length - StringTable.Y().Length);

        if (normalizada.StartsWith(projectPath))
            return StringTable.Y() + normalizada.Substring(projectPath.Length);

        return path;
    }
}
