/*
 * Lists every GameObject in the active Unity scene as a tree of hierarchy nodes and stores it in
 * Result, either as plain data or as gzip-compressed, Base64-encoded JSON. The constructor parses
 * the JSON payload once to choose the compression mode. A parse or mode error goes into
 * ErrorMessage, and then both CanProcess and ProcessAsync return false without touching the scene.
 * CanProcess does the whole job in one synchronous call. ProcessAsync reads the scene on the Unity
 * scheduler, then builds the result in a separate editor-task step. GetName returns the indented
 * JSON of Result, or the error text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using App.Config;
using ElvoLia.Indexing;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal sealed class SceneListGameObjects : IResultProvider<object>, IAsyncResultProvider<object>
    {
        private const string CommandName = "scene.list_gameobjects";
        /// <summary>
        /// These must stay lowercase, because NormalizeCompression trims and lowercases the parsed
        /// value before IsSupportedCompression compares it ordinally.
        /// </summary>
        private const string CompressionGzip = "gzip";
        private const string CompressionNone = "none";

        [JsonProperty("Payload_SLGO")][SerializeField] internal string Payload;
        [JsonProperty("Compression_SLGO")][SerializeField] internal string Compression;
        /// <summary>
        /// Typed as object because it holds either a SceneListGameObjectsResult or, for gzip, a
        /// SceneListGameObjectsCompressedResult.
        /// </summary>
        [JsonProperty("Result_SLGO")][SerializeField] internal object Result;
        /// <summary>
        /// Empty means no error; any non-empty value blocks both processing methods and replaces
        /// the JSON in GetName.
        /// </summary>
        [JsonProperty("ErrorMessage_SLGO")][SerializeField] internal string ErrorMessage;

        internal SceneListGameObjects(string payload)
        {
            // A null payload becomes empty, which ParsePayload treats as "no options", so
            // compression stays "none".
            Payload = payload ?? string.Empty;
            Compression = CompressionNone;
            Result = null;
            ErrorMessage = string.Empty;
            // Runs last so that the Compression and ErrorMessage it sets override the defaults
            // above.
            ParsePayload();
        }

        public bool CanProcess(TicketProcessData process)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            try
            {
                // Calls the scene API directly on the caller's thread, whereas ProcessAsync routes
                // this read through the Unity scheduler.
                var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                var hierarchy = GameObjectNameCollector.GetAllGameObjectHierarchyNodesInActiveScene();
                var baseResult = new SceneListGameObjectsResult
                {
                    SceneName = scene.name,
                    ScenePath = scene.path,
                    ExportedAtUtc = DateTime.UtcNow.ToString("O"),
                    Count = CountNodes(hierarchy),
                    Roots = hierarchy
                };

                // Compression is already normalized, so "gzip" wraps the compressed string and
                // "none" returns the plain tree.
                Result = string.Equals(Compression, CompressionGzip, StringComparison.OrdinalIgnoreCase)
                    ? new SceneListGameObjectsCompressedResult
                    {
                        Compressed = CompressPayload(baseResult)
                    }
                    : baseResult;

                return true;
            }
            catch (Exception e)
            {
                ErrorMessage = "[ElvoLia] List GameObjects Error: " + e.Message;
                TicketProcessing.Logger.LogNote($"{ErrorMessage}: {e}");
                return false;
            }
        }

        public async Task<bool> ProcessAsync(TicketProcessData process)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            try
            {
                // Only the scene read runs on the Unity scheduler; the snapshot carries its values
                // into the next step.
                var snapshot = await TicketProcessing.EditorTaskRunner.RunOnScheduler<SceneListGameObjectsSnapshot>(
                    process.UnityScheduler,
                    CaptureSnapshot,
                    process.CancellationToken);

                Result = await TicketProcessing.EditorTaskRunner.RunAsync<object>(
                    nameof(SceneListGameObjects),
                    token =>
                    {
                        // Stops before building or compressing if cancellation was requested while
                        // the snapshot was being taken.
                        token.ThrowIfCancellationRequested();

                        var baseResult = new SceneListGameObjectsResult
                        {
                            SceneName = snapshot.SceneName,
                            ScenePath = snapshot.ScenePath,
                            ExportedAtUtc = DateTime.UtcNow.ToString("O"),
                            Count = CountNodes(snapshot.Roots),
                            Roots = snapshot.Roots
                        };

                        return string.Equals(Compression, CompressionGzip, StringComparison.OrdinalIgnoreCase)
                            ? new SceneListGameObjectsCompressedResult
                            {
                                Compressed = CompressPayload(baseResult)
                            }
                            : baseResult;
                    },
                    process.CancellationToken);

                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is recorded as an error so GetName reports it, but unlike other
                // failures it is not logged.
                ErrorMessage = "[ElvoLia] List GameObjects process cancelled.";
                return false;
            }
            catch (Exception e)
            {
                ErrorMessage = "[ElvoLia] List GameObjects Error: " + e.Message;
                TicketProcessing.Logger.LogNote($"{ErrorMessage}: {e}");
                return false;
            }
        }

        /// <summary>
        /// Result is serialized on every call, so a gzip result shows up as a wrapper holding one
        /// Base64 string.
        /// </summary>
        public string GetName() => string.IsNullOrEmpty(ErrorMessage)
            ? JsonConvert.SerializeObject(Result, Formatting.Indented)
            : ErrorMessage;

        public object GetResult() => Result;

        private void ParsePayload()
        {
            try
            {
                // A blank payload keeps the constructor's "none" default and sets no error.
                if (string.IsNullOrWhiteSpace(Payload)) return;

                var model = JsonConvert.DeserializeObject<SceneListGameObjectsPayload>(Payload);
                // A nested Params.Compression takes precedence over the top-level Compression; if
                // both are null, NormalizeCompression falls back to "none".
                var compression = model?.Params?.Compression ?? model?.Compression;
                Compression = NormalizeCompression(compression);

                // For example, " GZip " normalizes to "gzip" and passes, while "zip" fails and
                // blocks processing.
                if (!IsSupportedCompression(Compression))
                {
                    ErrorMessage = "[ElvoLia] Unsupported compression mode. Expected 'none' or 'gzip'.";
                }
            }
            catch (JsonReaderException)
            {
                // Malformed JSON text logs the raw payload; other failures below log the exception
                // instead.
                ErrorMessage = "[ElvoLia] Invalid JSON payload.";
                TicketProcessing.Logger.LogNote(ErrorMessage + "\nProvided Payload: " + Payload);
            }
            catch (Exception e)
            {
                ErrorMessage = "[ElvoLia] Failed to parse call payload.";
                TicketProcessing.Logger.LogNote($"{ErrorMessage}: {e}");
            }
        }

        private static string NormalizeCompression(string value)
        {
            // Whitespace or null input means "none"; any other value is trimmed and lowercased but
            // not validated here.
            return !string.IsNullOrWhiteSpace(value)
                ? value.Trim().ToLowerInvariant()
                : CompressionNone;
        }

        private static bool IsSupportedCompression(string value)
        {
            return string.Equals(value, CompressionNone, StringComparison.Ordinal) ||
                   string.Equals(value, CompressionGzip, StringComparison.Ordinal);
        }

        private static SceneListGameObjectsSnapshot CaptureSnapshot()
        {
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            return new SceneListGameObjectsSnapshot
            {
                SceneName = scene.name,
                ScenePath = scene.path,
                Roots = GameObjectNameCollector.GetAllGameObjectHierarchyNodesInActiveScene()
            };
        }

        private static string CompressPayload(SceneListGameObjectsResult result)
        {
            // Compact JSON keeps the compressed output small; the bytes are UTF-8 before gzip and
            // Base64 after.
            var json = JsonConvert.SerializeObject(result, Formatting.None);
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);

            using (var ms = new System.IO.MemoryStream())
            {
                // The inner using disposes the GZipStream before ms.ToArray, which flushes the
                // final gzip block and footer; reading the stream earlier would give truncated
                // data.
                using (var gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Each node counts itself plus all of its descendants, and null child lists count zero.
        /// For example, two roots where one has three leaf children gives 2 + 3 = 5.
        /// </summary>
        private static int CountNodes(IReadOnlyList<GameObjectNameCollector.HierarchyNode> nodes)
        {
            if (nodes == null) return 0;

            var count = 0;
            foreach (var node in nodes)
            {
                count++;
                count += CountNodes(node.Children);
            }

            return count;
        }

        /// <summary>
        /// Holds only what must be read on the Unity scheduler, so the later RunAsync step can
        /// build the result from it.
        /// </summary>
        private sealed class SceneListGameObjectsSnapshot
        {
            internal string SceneName;
            internal string ScenePath;
            internal List<GameObjectNameCollector.HierarchyNode> Roots;
        }
    }
}
