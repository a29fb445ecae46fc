/*
 * Exports the ticket's scene hierarchy as JSON, with an optional character cap read from the
 * payload. The constructor parses the payload at once, and any parse failure sets ErrorMessage,
 * which makes both processing methods return false right away. CanProcess builds the JSON
 * synchronously. ProcessAsync builds it through the Unity scheduler, checks cancellation
 * throughout, and then wraps the result through EditorTaskRunner. Result holds either a truncated
 * tuple or a full result object. GetName returns the error text or the indented serialized Result.
 */
using App.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal sealed class SceneHierarchyJsonCommand : IResultProvider<object>, IAsyncResultProvider<object>
    {
        /// <summary>
        /// This name is passed to EditorTaskRunner.RunAsync when the result is wrapped.
        /// </summary>
        private const string CommandName = "scene.hierarchy_json";

        [JsonProperty("Payload_SHJC"), SerializeField]
        internal string Payload;

        /// <summary>
        /// Zero or any negative value disables truncation, because only values greater than 0
        /// trigger it.
        /// </summary>
        [JsonProperty("MaxCharacters_SHJC"), SerializeField]
        internal int MaxCharacters;

        /// <summary>
        /// Holds either a Tuple of (timestamp, true, limit, truncated text) or a
        /// SceneHierarchyJsonCommandResult holding the full token.
        /// </summary>
        [JsonProperty("Result_SHJC"), SerializeField]
        internal object Result;

        /// <summary>
        /// A non-empty value blocks both processing methods and replaces the JSON output of
        /// GetName.
        /// </summary>
        [JsonProperty("ErrorMessage_SHJC"), SerializeField]
        internal string ErrorMessage;

        internal SceneHierarchyJsonCommand(string payload)
        {
            Payload = payload ?? string.Empty;
            MaxCharacters = 0;
            Result = null;
            ErrorMessage = string.Empty;

            // Defaults are set before parsing, so a failed parse still leaves MaxCharacters at 0
            // and Result null.
            ParsePayload();
        }

        public bool CanProcess(TicketProcessData data)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            try
            {
                if (data == null)
                {
                    ErrorMessage = "[ERROR] Invalid scene.hierarchy_json command: missing ticket process data.";
                    return false;
                }

                // The hierarchy is built from the ticket data with a fixed numeric argument.
                JToken dd = SceneHierarchyAndPrefabsJsonBuilder.BuildFilteredJson(data, 300000000);

                if (dd is null)
                {
                    ErrorMessage = "[ERROR] Invalid scene.hierarchy_json command: scene hierarchy result was null.";
                    return false;
                }

                // The token is rendered without indentation so the length check uses compact JSON.
                // For example, with MaxCharacters 100 and a 250-character string, Result becomes a
                // tuple holding true, 100 and the first 100 characters. A string of 100 or fewer
                // characters keeps the full token instead.
                if (MaxCharacters > 0)
                {
                    string ddd = dd.ToString(Formatting.None);

                    if (ddd.Length > MaxCharacters)
                    {
                        Result = new Tuple<string, bool, int, string>(
                            DateTime.UtcNow.ToString("o"), true, MaxCharacters, ddd.Substring(0, MaxCharacters));
                        return true;
                    }
                }

                Result = new SceneHierarchyJsonCommandResult
                {
                    ExportedAtUtc = DateTime.UtcNow.ToString("o"),
                    SceneHierarchyJson = dd
                };

                return true;
            }
            catch (Exception exception)
            {
                ErrorMessage =
                    "[ERROR] Invalid scene.hierarchy_json command: failed to build scene hierarchy JSON. " +
                    exception.Message;

                TicketProcessing.Logger.LogNote($"{ErrorMessage} Exception: {exception}");
                return false;
            }
        }

        /// <summary>
        /// Cancellation is checked before the build, inside the scheduled delegate and after the
        /// await, so a cancelled token is reported even once the build has finished.
        /// </summary>
        public async Task<bool> ProcessAsync(TicketProcessData data)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            try
            {
                if (data == null)
                {
                    ErrorMessage = "[ERROR] Invalid scene.hierarchy_json command: missing ticket process data.";
                    return false;
                }

                data.CancellationToken.ThrowIfCancellationRequested();

                // The build runs through RunOnScheduler using data.UnityScheduler instead of on
                // the calling context.
                JToken sceneHierarchyJson =
                    await TicketProcessing.EditorTaskRunner.RunOnScheduler(
                        data.UnityScheduler,
                        () =>
                        {
                            data.CancellationToken.ThrowIfCancellationRequested();
                            return SceneHierarchyAndPrefabsJsonBuilder.BuildFilteredJson(data, 300000000);
                        },
                        data.CancellationToken);

                data.CancellationToken.ThrowIfCancellationRequested();

                if (sceneHierarchyJson is null)
                {
                    ErrorMessage =
                        "[ERROR] Invalid scene.hierarchy_json command: scene hierarchy result was null.";

                    return false;
                }

                // Wrapping goes through RunAsync under CommandName, so the size check and
                // truncation in CreateResult also honour the token.
                Result = await TicketProcessing.EditorTaskRunner.RunAsync(
                    CommandName,
                    cancellationToken =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        return CreateResult(sceneHierarchyJson);
                    },
                    data.CancellationToken);

                return true;
            }
            catch (OperationCanceledException)
            {
                ErrorMessage =
                    "[ERROR] Invalid scene.hierarchy_json command: cancelled.";

                return false;
            }
            catch (Exception exception)
            {
                ErrorMessage =
                    "[ERROR] Invalid scene.hierarchy_json command: failed to build scene hierarchy JSON. " +
                    exception.Message;

                TicketProcessing.Logger.LogNote($"{ErrorMessage} Exception: {exception}");
                return false;
            }
        }

        /// <summary>
        /// Json.NET writes a truncated tuple's fields as Item1 to Item4.
        /// </summary>
        public string GetName()
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return ErrorMessage;
            }

            return JsonConvert.SerializeObject(Result, Formatting.Indented);
        }

        public object GetResult() => Result;

        /// <summary>
        /// An empty or whitespace payload keeps MaxCharacters at 0. A payload that parses but has
        /// no Params section also falls back to 0 through the null-conditional chain.
        /// </summary>
        private void ParsePayload()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Payload))
                {
                    return;
                }

                SceneHierarchyJsonCommandPayload d =
                    JsonConvert.DeserializeObject<SceneHierarchyJsonCommandPayload>(Payload);

                MaxCharacters = d?.Params?.MaxCharacters ?? 0;
            }
            catch (JsonReaderException)
            {
                ErrorMessage =
                    "[ERROR] Invalid scene.hierarchy_json command: malformed JSON payload.";

                TicketProcessing.Logger.LogNote(ErrorMessage + " Raw JSON: " + Payload);
            }
            catch (Exception exception)
            {
                ErrorMessage =
                    "[ERROR] Invalid scene.hierarchy_json command: could not parse payload. " +
                    exception.Message;

                TicketProcessing.Logger.LogNote($"{ErrorMessage} Exception: {exception}");
            }
        }

        /// <summary>
        /// Applies the same truncation rule as CanProcess. Tokens whose compact text exceeds
        /// MaxCharacters become the tuple form, and all others are returned whole with a UTC
        /// timestamp in round-trip format.
        /// </summary>
        private object CreateResult(JToken token)
        {
            if (MaxCharacters > 0)
            {
                string dd = token.ToString(Formatting.None);

                if (dd.Length > MaxCharacters)
                {
                    return new Tuple<string, bool, int, string>(
                        DateTime.UtcNow.ToString("o"),
                        true,
                        MaxCharacters,
                        dd.Substring(0, MaxCharacters));
                }
            }

            return new SceneHierarchyJsonCommandResult
            {
                ExportedAtUtc = DateTime.UtcNow.ToString("o"),
                SceneHierarchyJson = token
            };
        }
    }
}
