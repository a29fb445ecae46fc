/*
 * Exports the project's asset tree as a gzip-compressed, Base64-encoded JSON string for the
 * "assets.list" command. The constructor parses the request payload and accepts it only when its
 * compression option normalizes to "gzip". Any setup or processing failure is stored in
 * ErrorMessage, and once it is set both processing entry points return false. CanProcess builds
 * the tree directly on the calling thread. ProcessAsync first takes asset snapshots through the
 * ticket's Unity scheduler, then builds, counts and compresses the tree in a runner task. GetName
 * and GetResult read back whatever the last step left in ErrorMessage or Result.
 */
using App.Config;
using Newtonsoft.Json;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TicketProcessing;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// The command's own state, including any error and the compressed result, carries JSON
    /// property names, so it can itself be serialized.
    /// </summary>
    [System.Serializable]
    internal sealed class AssetsList : IResultProvider<object>, IAsyncResultProvider<object>
    {
        /// <summary>
        /// Passed as the task name to EditorTaskRunner.RunAsync and used in the setup error
        /// message.
        /// </summary>
        private const string CommandName = "assets.list";
        /// <summary>
        /// The only compression value accepted. It is compared ordinally after NormalizeCompression
        /// has trimmed and lowercased the request value.
        /// </summary>
        private const string CompressionGzip = "gzip";

        [JsonProperty("Payload_AL")]
        [SerializeField] internal string Payload;

        [JsonProperty("Compression_AL")]
        [SerializeField] internal string Compression;

        /// <summary>
        /// Holds an AssetsListCompressedResult after a successful run and stays null otherwise.
        /// </summary>
        [JsonProperty("Result_AL")]
        [SerializeField] internal object Result;

        /// <summary>
        /// Empty means no error so far. Once it is set, CanProcess and ProcessAsync refuse to run
        /// and GetName returns this text instead of the result.
        /// </summary>
        [JsonProperty("ErrorMessage_AL")]
        [SerializeField] internal string ErrorMessage;

        internal AssetsList(string payload)
        {
            // A null payload becomes empty, so ProcessSetup reports it as empty instead of passing
            // null to the deserializer.
            Payload = payload ?? string.Empty;
            Compression = string.Empty;
            Result = null;
            ErrorMessage = string.Empty;
            // Validation runs here, so a bad payload is already recorded in ErrorMessage before
            // any processing call.
            ProcessSetup();
        }

        public bool CanProcess(TicketProcessData ticket)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            try
            {
                // BuildTree reads the assets itself, so this path does all the work on whatever
                // thread calls CanProcess.
                System.Collections.Generic.List<AssetTreeBuilder.Node> roots = AssetTreeBuilder.BuildTree();
                AssetsListResult fullResult = new AssetsListResult
                {
                    ExportedAtUtc = System.DateTime.UtcNow.ToString("O"),
                    Count = AssetTreeBuilder.CountNodes(roots),
                    Roots = roots
                };
                // Only the compressed string is kept; the uncompressed tree and its count are not
                // stored on this object.
                Result = new AssetsListCompressedResult { Compressed = Compress(fullResult) };
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure becomes a message and is logged with the full exception, and Result
                // keeps its previous value.
                ErrorMessage = "Error processing ticket: " + ex.Message;
                TicketProcessing.Logger.LogNote($"{ErrorMessage}\n{ex}");
                return false;
            }
        }

        public async Task<bool> ProcessAsync(TicketProcessData ticket)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            try
            {
                // Snapshot capture runs through the ticket's Unity scheduler, and only the
                // resulting plain snapshot list is handed to the background step below.
                System.Collections.Generic.List<AssetTreeBuilder.AssetPathSnapshot> snapshots
                    = await EditorTaskRunner.RunOnScheduler<System.Collections.Generic.List<AssetTreeBuilder.AssetPathSnapshot>>(
                        ticket.UnityScheduler,
                        AssetTreeBuilder.GetAssetSnapshots,
                        ticket.CancellationToken);

                AssetsListCompressedResult compressedResult = await EditorTaskRunner.RunAsync<AssetsListCompressedResult>(
                    CommandName,
                    token =>
                    {
                        // Checks for cancellation once before the tree build and compression,
                        // which then run without further checks.
                        token.ThrowIfCancellationRequested();
                        // BuildNodeTree works from the captured snapshots instead of querying the
                        // assets again.
                        System.Collections.Generic.List<AssetTreeBuilder.Node> localRoots = AssetTreeBuilder.BuildNodeTree(snapshots);
                        AssetsListResult fullResult = new AssetsListResult
                        {
                            ExportedAtUtc = System.DateTime.UtcNow.ToString("O"),
                            Count = AssetTreeBuilder.CountNodes(localRoots),
                            Roots = localRoots
                        };
                        return new AssetsListCompressedResult { Compressed = Compress(fullResult) };
                    },
                    ticket.CancellationToken);

                // Result is assigned only after both awaited steps finish, so a canceled or failed
                // run leaves it untouched.
                Result = compressedResult;
                return true;
            }
            catch (System.OperationCanceledException)
            {
                // Cancellation gets its own message and, unlike other exceptions, is not logged.
                ErrorMessage = "Main-thread operation was canceled or the editor server is shutting down.";
                return false;
            }
            catch (System.Exception ex)
            {
                ErrorMessage = "Error processing ticket: " + ex.Message;
                TicketProcessing.Logger.LogNote($"{ErrorMessage}\n{ex}");
                return false;
            }
        }

        /// <summary>
        /// Returns the error text if one is set. Otherwise it returns Result as indented JSON,
        /// which wraps the Base64 string of the compressed tree. Before any successful run Result
        /// is null, and Newtonsoft serializes it as "null".
        /// </summary>
        public string GetName()
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return ErrorMessage;
            }
            return JsonConvert.SerializeObject(Result, Formatting.Indented);
        }

        public object GetResult()
        {
            return Result;
        }

        private void ProcessSetup()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Payload))
                {
                    ErrorMessage = "Invalid payload: Payload is empty";
                    return;
                }

                AssetsListPayload request = JsonConvert.DeserializeObject<AssetsListPayload>(Payload);
                // A nested Params.Compression wins over a top-level Compression. For example,
                // {"Params":{"Compression":" GZip "}} normalizes to "gzip" and passes the check
                // below.
                string rawCompression = request?.Params?.Compression ?? request?.Compression;
                Compression = NormalizeCompression(rawCompression);

                // A missing, blank or different value such as "deflate" fails this check and
                // records an error, which blocks processing.
                if (!string.Equals(Compression, CompressionGzip, System.StringComparison.Ordinal))
                {
                    ErrorMessage = "Invalid payload: Payload is empty";
                    return;
                }
            }
            catch (JsonReaderException)
            {
                // Malformed JSON logs the raw payload text alongside the message.
                ErrorMessage = $"Error deserializing payload JSON";
                TicketProcessing.Logger.LogNote($"{ErrorMessage}\n{Payload}");
            }
            catch (System.Exception ex)
            {
                ErrorMessage = $"Error Configuring {CommandName} command";
                TicketProcessing.Logger.LogNote($"{ErrorMessage}\n{ex}");
            }
        }

        /// <summary>
        /// Null or whitespace yields an empty string. Anything else is trimmed and lowercased
        /// invariantly, so " GZIP " becomes "gzip".
        /// </summary>
        private static string NormalizeCompression(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            return value.Trim().ToLowerInvariant();
        }

        private static string Compress(AssetsListResult value)
        {
            string json = JsonConvert.SerializeObject(value, Formatting.None);
            byte[] raw = Encoding.UTF8.GetBytes(json);

            using (MemoryStream output = new MemoryStream())
            {
                // The inner using disposes the GZipStream before ToArray is called, which flushes
                // the remaining compressed data and the gzip footer; reading output inside this
                // block would give an incomplete stream. MemoryStream.ToArray still works after
                // the stream has been closed.
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(raw, 0, raw.Length);
                }
                // Base64 turns the binary gzip bytes into text that can travel inside the JSON
                // result.
                return System.Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
