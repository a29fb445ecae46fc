/*
 * Creates a new file inside the Unity project from a JSON command payload. The constructor parses
 * the payload at once into MimeType, RelativeName and RawContent, and records any parse failure in
 * ErrorMessage. CanProcess then runs a chain of checks and writes the file, refreshes the
 * AssetDatabase and fills Result only if every check passes. Each failed step sets ErrorMessage
 * and returns false. GetName returns that message before the result message, so callers read the
 * outcome through GetName or GetResult after CanProcess.
 */
#pragma warning disable
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEditor;
using UnityEngine;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Indexing;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using App.Config;
using Localization;
using Logger = TicketProcessing.Logger;

namespace App.Factories
{
    // FileCreateCommand - creates files from a JSON payload with conflict detection and project constraints
    internal sealed class FileCreateCommand : IResultProvider<FileCreateResult>
    {
        private const string CommandName = "file.create";
        private const string TextMimeType = "text/plain";
        private const string BinaryMimeType = "application/octet-stream";

        /// <summary>
        /// The fields carry _FC-suffixed JSON names and SerializeField, so both Json.NET and Unity
        /// serialization keep the parsed input, the result and the error.
        /// </summary>
        [JsonProperty("Payload_FC")] [SerializeField] internal string Payload;
        [JsonProperty("MimeType_FC")] [SerializeField] internal string MimeType;
        [JsonProperty("RelativeName_FC")] [SerializeField] internal string RelativeName;
        [JsonProperty("RawContent_FC")] [SerializeField] internal string RawContent;
        [JsonProperty("Result_FC")] [SerializeField] internal FileCreateResult Result;
        [JsonProperty("ErrorMessage_FC")] [SerializeField] internal string ErrorMessage;

        // Constructor from command payload
        internal FileCreateCommand(string payload)
        {
            // A null payload becomes empty, so ParsePayload reaches its whitespace check and sets
            // the empty-payload error instead of throwing.
            Payload = payload ?? string.Empty;
            MimeType = string.Empty;
            RelativeName = string.Empty;
            // RawContent starts as null rather than empty because null means no content was given,
            // which CanProcess rejects, while an empty string is written as an empty file.
            RawContent = null;
            Result = null;
            ErrorMessage = string.Empty;

            // Parsing runs in the constructor, so ErrorMessage may already be set before
            // CanProcess is called, and CanProcess then returns false at its first check.
            ParsePayload();
        }

        /// <summary>
        /// CanProcess does all of the work: input checks come first, then filesystem checks, and
        /// the write happens only after all of them pass, so an early failure leaves the disk
        /// untouched.
        /// </summary>
        public bool CanProcess(TicketProcessData processData)
        {
            // Check if parsing failed
            if (!string.IsNullOrEmpty(ErrorMessage))
                return false;
            
            // Validate required fields
            if (string.IsNullOrWhiteSpace(RelativeName))
            {
                ErrorMessage = StringTable.Uq();
                return false;
            }
            
            // Get project root for validation
            string projectRoot = GetProjectRoot();
            if (string.IsNullOrEmpty(projectRoot) || !Directory.Exists(projectRoot))
            {
                ErrorMessage = StringTable.UR();
                return false;
            }
            
            // Normalize and validate the relative path
            string normalizedRelative = NormalizeRelativePath(RelativeName);
            if (string.IsNullOrEmpty(normalizedRelative))
            {
                ErrorMessage = StringTable.Ur();
                return false;
            }
            
            // Prevent path traversal
            if (ContainsTraversal(normalizedRelative))
            {
                ErrorMessage = StringTable.US();
                return false;
            }
            
            // Compute target path within project
            string absoluteTargetPath = Path.GetFullPath(Path.Combine(projectRoot, normalizedRelative));
            // Both paths go through GetFullPath so IsUnderRoot compares absolute forms; if
            // RelativeName is rooted, Path.Combine returns it unchanged and only this containment
            // check keeps it inside the project.
            string projectRootFullPath = Path.GetFullPath(projectRoot);
            
            // Ensure target is under project root
            if (!IsUnderRoot(absoluteTargetPath, projectRootFullPath))
            {
                ErrorMessage = StringTable.Us();
                return false;
            }
            
            // Check if file already exists - conflict detection
            if (File.Exists(absoluteTargetPath))
            {
                // An existing file counts as a conflict, so the command creates files and never
                // overwrites one.
                ErrorMessage = StringTable.UT();
                return false;
            }
            
            // Validate content presence
            if (RawContent == null)
            {
                // The content check comes after the path checks, so the missing-content error is
                // reported only for a target path that is otherwise valid.
                ErrorMessage = StringTable.Ut();
                return false;
            }
            
            // Determine mime type
            string normalizedMimeType = NormalizeMimeType(MimeType);
            // Only the two values that NormalizeMimeType recognises get past here; an empty or
            // unknown MIME type fails.
            if (string.IsNullOrEmpty(normalizedMimeType))
            {
                ErrorMessage = StringTable.UU();
                return false;
            }
            
            // Directory creation and the write share one try, so an IO or permission failure in
            // either becomes ErrorMessage instead of escaping to the caller.
            try
            {
                // Ensure Unity folders exist for Assets/ paths
                EnsureDirectory(projectRoot, normalizedRelative, absoluteTargetPath);
                
                // Write file based on mime type
                if (string.Equals(normalizedMimeType, StringTable.Uu(), StringComparison.OrdinalIgnoreCase))
                {
                    // Text file
                    File.WriteAllText(absoluteTargetPath, RawContent, new UTF8Encoding(false));
                }
                else
                {
                    // Binary file - decode base64
                    byte[] binaryContent;
                    try
                    {
                        // Invalid base64 returns before WriteAllBytes, so no file is created,
                        // although folders made by EnsureDirectory stay in place.
                        binaryContent = Convert.FromBase64String(RawContent);
                    }
                    catch (FormatException)
                    {
                        ErrorMessage = StringTable.UV();
                        return false;
                    }
                    File.WriteAllBytes(absoluteTargetPath, binaryContent);
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended to a localized prefix for the caller, and the
                // whole exception is logged separately through the Un format.
                ErrorMessage = StringTable.Uv() + ex.Message;
                Logger.LogNote(string.Format(StringTable.Un(), ErrorMessage, ex));
                return false;
            }
            
            // Refresh AssetDatabase to make file visible
            AssetDatabase.Refresh();
            
            // The message embeds the normalized path; for example, an input of " Assets\Data\a.txt
            // " is reported and returned as "Assets/Data/a.txt".
            Result = new FileCreateResult
            {
                Message = StringTable.UW() + normalizedRelative + StringTable.bH(),
                Path = normalizedRelative.Replace('\\', '/')
            };
            
            return true;
        }

        public string GetName()
        {
            // An error always takes priority over a success message in what GetName reports.
            if (!string.IsNullOrEmpty(ErrorMessage))
                return ErrorMessage;
            return Result?.Message ?? string.Empty;
        }

        public FileCreateResult GetResult() => Result;
        /// <summary>
        /// Accepts two payload shapes: a wrapper whose StringTable.UX() field must equal
        /// StringTable.Ux() and whose arguments sit under StringTable.Uy(), or a bare arguments
        /// object when that field is absent or null.
        /// </summary>
        private void ParsePayload()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Payload))
                {
                    ErrorMessage = StringTable.Uw();
                    return;
                }
                
                JObject root = JObject.Parse(Payload);
                JToken arguments;
                JToken commandToken = root[StringTable.UX()];
                
                // Check if command is wrapped in a command structure
                if (commandToken != null && commandToken.Type != JTokenType.Null)
                {
                    // The command value is trimmed and then compared case-sensitively, so any
                    // other command name is refused before its arguments are read.
                    if (!string.Equals(commandToken.Value<string>()?.Trim(), StringTable.Ux(), StringComparison.Ordinal))
                    {
                        ErrorMessage = StringTable.UY();
                        return;
                    }
                    
                    arguments = root[StringTable.Uy()];
                    if (arguments == null || arguments.Type == JTokenType.Null)
                    {
                        ErrorMessage = StringTable.UZ();
                        return;
                    }
                }
                else
                {
                    arguments = root;
                }
                
                // Parse FileCreateCommand arguments
                MimeType = arguments[StringTable.CF()]?.Value<string>() ?? string.Empty;
                // Missing fields become empty strings rather than null, which leaves CanProcess to
                // report which required value is absent.
                RelativeName = arguments[StringTable.BU()]?.Value<string>() ?? string.Empty;
                
                // The content token has three cases: absent or JSON null gives null content, a
                // string is taken as it is, and any other JSON value is kept as compact JSON text.
                JToken contentToken = arguments[StringTable.pH()];
                if (contentToken == null || contentToken.Type == JTokenType.Null)
                {
                    RawContent = null;
                }
                else if (contentToken.Type == JTokenType.String)
                {
                    // String content is used verbatim, whether it holds plain text or base64 for
                    // the binary MIME type.
                    RawContent = contentToken.Value<string>();
                }
                else
                {
                    // Preserve non-string content as JSON
                    RawContent = contentToken.ToString(Formatting.None);
                }
            }
            catch (JsonReaderException)
            {
                // Malformed JSON is logged together with the raw payload; any other exception is
                // logged through the Un format with the full exception.
                ErrorMessage = StringTable.Uz();
                Logger.LogNote(ErrorMessage + StringTable.Up() + Payload);
            }
            catch (Exception ex)
            {
                ErrorMessage = StringTable.uA();
                Logger.LogNote(string.Format(StringTable.Un(), ErrorMessage, ex));
            }
        }

        /// <summary>
        /// The project root is taken as the parent of Application.dataPath; an empty dataPath or
        /// any exception gives an empty string, which CanProcess rejects.
        /// </summary>
        private static string GetProjectRoot()
        {
            // Get project root from Unity's Application.dataPath
            if (!string.IsNullOrEmpty(Application.dataPath))
            {
                try
                {
                    return Directory.GetParent(Application.dataPath)?.FullName ?? string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only trims and turns backslashes into '/'; for example, " Assets\A\b.txt " becomes
        /// "Assets/A/b.txt". It resolves no segments, which is left to ContainsTraversal and
        /// IsUnderRoot.
        /// </summary>
        private static string NormalizeRelativePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return string.Empty;
            return path.Trim().Replace('\\', '/');
        }

        /// <summary>
        /// Splits on '/' only, relying on backslashes having already been converted, and returns
        /// true at the first segment equal to StringTable.Rb().
        /// </summary>
        private static bool ContainsTraversal(string path)
        {
            string[] segments = path.Split('/');
            foreach (string segment in segments)
            {
                if (segment == StringTable.Rb())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A separator is appended to the root before the prefix test, so with a root of C:\Proj a
        /// target C:\ProjOther\x fails because the prefix is C:\Proj\; the root path itself also
        /// fails. The comparison ignores case.
        /// </summary>
        private static bool IsUnderRoot(string targetPath, string rootPath)
        {
            string normalizedRoot;
            normalizedRoot = Path.GetFullPath(rootPath);
            if (!EndsWithSeparator(normalizedRoot))
                normalizedRoot += Path.DirectorySeparatorChar;
            return Path.GetFullPath(targetPath).StartsWith(normalizedRoot, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Accepts either the platform separator or the alternate one, so a root ending in either
        /// form is not given a second separator.
        /// </summary>
        private static bool EndsWithSeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            char last = path[path.Length - 1];
            return last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar;
        }

        /// <summary>
        /// Matches case-insensitively but returns the canonical StringTable value, so CanProcess
        /// can compare against StringTable.Uu() to choose a text write; the other accepted value
        /// leads to a base64 binary write.
        /// </summary>
        private static string NormalizeMimeType(string mimeType)
        {
            if (string.IsNullOrWhiteSpace(mimeType))
                return string.Empty;
            string trimmed = mimeType.Trim();
            if (string.Equals(trimmed, StringTable.Uu(), StringComparison.OrdinalIgnoreCase))
                return StringTable.Uu();
            if (string.Equals(trimmed, StringTable.ua(), StringComparison.OrdinalIgnoreCase))
                return StringTable.ua();
            return string.Empty;
        }

        /// <summary>
        /// Uses only the directory part of the relative path, so a file at the project root needs
        /// no folder. A directory equal to StringTable.Y() or starting with StringTable.GI() goes
        /// through the AssetDatabase; any other directory is made with Directory.CreateDirectory,
        /// which creates every missing level.
        /// </summary>
        private static void EnsureDirectory(string projectRoot, string relativePath, string absolutePath)
        {
            // Check if this is an Unity Assets path that needs AssetDatabase folder creation
            string directoryPath = Path.GetDirectoryName(relativePath)?.Replace('\\', '/') ?? string.Empty;
            if (string.IsNullOrEmpty(directoryPath))
                return;
            
            if (directoryPath.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase) || 
                string.Equals(directoryPath, StringTable.Y(), StringComparison.OrdinalIgnoreCase))
            {
                // This is within Assets - use AssetDatabase
                EnsureAssetFolder(directoryPath);
            }
            else
            {
                // Outside Assets - use standard filesystem
                string filesystemDirPath = Path.GetDirectoryName(absolutePath);
                if (!string.IsNullOrEmpty(filesystemDirPath))
                    Directory.CreateDirectory(filesystemDirPath);
            }
        }

        /// <summary>
        /// Walks down the folder path one level at a time, joining segments with StringTable.n()
        /// and calling CreateFolder only for missing levels. For a three-segment path where only
        /// the first folder exists, it creates the second under the first, then the third under the
        /// second.
        /// </summary>
        private static void EnsureAssetFolder(string relativeFolderPath)
        {
            if (string.IsNullOrWhiteSpace(relativeFolderPath))
                return;
            if (AssetDatabase.IsValidFolder(relativeFolderPath))
                return;
            
            string[] folderParts = relativeFolderPath.Split('/');
            // Returns without creating anything unless the first segment equals StringTable.Y()
            // exactly, since CreateFolder needs an existing parent to start from.
            if (folderParts.Length == 0 || !string.Equals(folderParts[0], StringTable.Y(), StringComparison.Ordinal))
                return;
            
            string currentFolderPath = folderParts[0];
            for (int idx = 1; idx < folderParts.Length; idx++)
            {
                string nextLevel = currentFolderPath + StringTable.n() + folderParts[idx];
                if (!AssetDatabase.IsValidFolder(nextLevel))
                {
                    AssetDatabase.CreateFolder(currentFolderPath, folderParts[idx]);
                }
                currentFolderPath = nextLevel;
            }
        }
    }
}
