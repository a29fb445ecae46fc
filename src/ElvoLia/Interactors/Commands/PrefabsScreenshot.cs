using App.Config;
using App.Factories;
using Localization;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal class PrefabsScreenshot : IResultProvider<object>
    {
        [JsonProperty("Command_PSc"), SerializeField]
        internal string Command;

        [JsonProperty("Arguments_PSc"), SerializeField]
        internal ScreenshotArguments Arguments;

        [JsonProperty("Result_PSc"), SerializeField]
        internal CaptureResult Result;

        [JsonProperty("ErrorMessage_PSc"), SerializeField]
        internal string ErrorMessage;

        /// <summary>
        /// Parsing failures never throw. They leave non-null Arguments and Result, record an error
        /// message that blocks CanProcess, and log the raw input.
        /// </summary>
        internal PrefabsScreenshot(string payload)
        {
            try
            {
                PrefabsScreenshot dd = CommandFactory.CreatePrefabsScreenshot(payload);

                Command = dd.Command;
                // Arguments and Result are wrapped in new instances from the parsed command rather
                // than shared with it.
                Arguments = new ScreenshotArguments(dd.Arguments);
                Result = new CaptureResult(dd.Result);
                ErrorMessage = dd.ErrorMessage;
            }
            catch (JsonSerializationException)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = StringTable.uM();

                TicketProcessing.Logger.LogNote(ErrorMessage + StringTable.Up() + payload);
            }
            catch (JsonReaderException)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = StringTable.um();

                TicketProcessing.Logger.LogNote(ErrorMessage + StringTable.Up() + payload);
            }
            catch (ArgumentException dd)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = StringTable.uc() + dd.Message;

                TicketProcessing.Logger.LogNote(ErrorMessage + StringTable.Up() + payload);
            }
            catch (Exception dd)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = StringTable.uN();

                TicketProcessing.Logger.LogNote(string.Format(StringTable.Un(), ErrorMessage, dd));
            }
        }

        /// <summary>
        /// A null source yields empty defaults with no error, so the copy can still run. Otherwise
        /// Arguments and Result are copied into new instances.
        /// </summary>
        internal PrefabsScreenshot(PrefabsScreenshot other)
        {
            if (other == null)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = string.Empty;
                return;
            }

            Command = other.Command;
            Arguments = new ScreenshotArguments(other.Arguments);
            Result = new CaptureResult(other.Result);
            ErrorMessage = other.ErrorMessage;
        }

        [JsonConstructor]
        internal PrefabsScreenshot(
            [JsonProperty("Command_PSc")] string command,
            [JsonProperty("Arguments_PSc")] ScreenshotArguments arguments,
            [JsonProperty("Result_PSc")] CaptureResult result,
            [JsonProperty("ErrorMessage_PSc")] string errorMessage = null)
        {
            Command = command;
            // Missing JSON members become defaults, so later code can call Result.BuildSummary
            // without null checks.
            Arguments = arguments ?? new ScreenshotArguments();
            Result = result ?? new CaptureResult();
            ErrorMessage = errorMessage ?? string.Empty;
        }

        public bool CanProcess(TicketProcessData data)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            return PrefabCapture.CapturePrefabs(this, data.Ticket.registry);
        }

        public string GetName()
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return ErrorMessage;
            }

            return Result.BuildSummary();
        }

        public object GetResult() => Result;
    }
}
