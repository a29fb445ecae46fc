/*
 * Screenshot command whose state comes from a JSON string parsed by CommandFactory, from a copy of
 * another instance, or from Json.NET through the JsonConstructor. Each of these paths leaves
 * Arguments and Result non-null. A parse failure resets the fields to empty defaults and records
 * ErrorMessage. CanProcess refuses any instance with an error. Otherwise it hands this object and
 * the ticket's registry to SceneCapture.CaptureScene and returns that call's result. GetName shows
 * Result's summary or the error.
 */
using System;
using App.Config;
using App.Factories;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal class SceneScreenshot : IResultProvider<object>
    {
        /// <summary>
        /// The suffixed JSON names match the JsonConstructor parameters, so serialized instances
        /// round-trip through that constructor.
        /// </summary>
        [JsonProperty("Command_SSc")] [SerializeField] internal string Command;
        [JsonProperty("Arguments_SSc")] [SerializeField] internal ScreenshotArguments Arguments;
        [JsonProperty("Result_SSc")] [SerializeField] internal CaptureResult Result;
        [JsonProperty("ErrorMessage_SSc")] [SerializeField] internal string ErrorMessage;

        /// <summary>
        /// Constructor that takes a string, parses it and builds a SceneScreenshot Class
        /// </summary>
        /// <param name="input">Json string</param>
        internal SceneScreenshot(string input)
        {
            try
            {
                // Any failure inside the factory lands in one of the catch blocks below, which
                // leave an empty but usable object whose ErrorMessage makes CanProcess return
                // false.
                var cmd = CommandFactory.CreateSceneScreenshot(input);

                Command = cmd.Command;
                Arguments = new ScreenshotArguments(cmd.Arguments);
                Result = new CaptureResult(cmd.Result);
                ErrorMessage = cmd.ErrorMessage;
            }
            catch (JsonSerializationException)
            {
                // Serialization and reader errors both report invalid JSON and log the raw input
                // for diagnosis.
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = "[ElvoLia] Invalid JSON payload.";

                TicketProcessing.Logger.LogNote(ErrorMessage + "\nProvided Payload: " + input);
            }
            catch (JsonReaderException)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = "[ElvoLia] Invalid JSON payload.";

                TicketProcessing.Logger.LogNote(ErrorMessage + "\nProvided Payload: " + input);
            }
            catch (ArgumentException e)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                // Argument errors keep the exception message in ErrorMessage, so the caller sees
                // the reason through GetName.
                ErrorMessage = @"[ElvoLia] Json Parse Error: " + e.Message;

                TicketProcessing.Logger.LogNote(ErrorMessage + "\nProvided Payload: " + input);
            }
            catch (Exception e)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                // The catch-all hides the details from ErrorMessage and logs the full exception
                // without the payload.
                ErrorMessage = @"[ElvoLia] Message Parse Error";

                TicketProcessing.Logger.LogNote($"{ErrorMessage}: {e}");
            }
        }

        internal SceneScreenshot(SceneScreenshot input)
        {
            // A null source yields empty defaults with no error, so the copy is treated as
            // processable.
            if (input == null)
            {
                Command = string.Empty;
                Arguments = new ScreenshotArguments();
                Result = new CaptureResult();
                ErrorMessage = string.Empty;
                return;
            }
            Command = input.Command;
            Arguments = new ScreenshotArguments(input.Arguments);
            Result = new CaptureResult(input.Result);
            ErrorMessage = input.ErrorMessage;
        }

        [JsonConstructor] internal SceneScreenshot(
            [JsonProperty("Command_SSc")] string command, 
            [JsonProperty("Arguments_SSc")]ScreenshotArguments arguments, 
            [JsonProperty("Result_SSc")] CaptureResult result, 
            [JsonProperty("ErrorMessage_SSc")] string errorMessage = null)
        {
            Command = command;
            // Missing arguments or results in the JSON become empty instances, and a missing error
            // message becomes empty, meaning no error.
            Arguments = arguments ?? new ScreenshotArguments();
            Result = result ?? new CaptureResult();
            ErrorMessage = errorMessage ?? string.Empty;
        }

        /// <summary>
        /// Responsible for executing the command
        /// </summary>
        public bool CanProcess(TicketProcessData process)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return false;
            }

            // Passes this instance itself, not a copy, together with the ticket's registry; the
            // capture call's outcome is returned unchanged.
            return SceneCapture.CaptureScene(this, process.Ticket.registry);
        }
        
        /// <summary>
        /// Returns the capture result as a string or an Error Message
        /// </summary>
        public string GetName() => string.IsNullOrEmpty(ErrorMessage) ? Result.BuildSummary() : ErrorMessage;

        /// <summary>
        /// Returns the capture result
        /// </summary>
        public object GetResult() => Result;
    }
}
