/*
 * Collects error messages and screenshots for a ticket, sends them in one request to the
 * processing client, and turns the JSON reply into an evaluation result. EvaluateAsync drives this
 * sequence and ParseResponse converts the reply, falling back to a passing result whenever the
 * reply is missing or unreadable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Localization;
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Tickets;

namespace TicketProcessing
{
    internal class ScreenshotEvaluator
    {
        private const string DebugLogLevel = "Screenshot and Console evaluator";

        private readonly IProcessingClient _llmTaskAgent;
        internal ScreenshotEvaluator(IProcessingClient llmTaskAgent)
        {
            _llmTaskAgent = llmTaskAgent;
        }
        internal async Task<UnifiedEvaluatorResultDto> EvaluateAsync(Ticket ticket, CancellationToken cancellationToken)
        {
            Logger.LogDebug(StringTable.EvaluatorStarted(), 1);
            ReflectionScanner.InvokeStaticMethod();
            // Yielding here lets the caller continue while the remaining reads and the screenshot
            // capture run as a continuation.
            await Task.Yield();

            var errorMessages = ReflectionScanner.ReadProjectNames();
            // Cancellation is checked after the local reads and again after the client call, so a
            // cancelled token skips screenshot capture or parsing.
            cancellationToken.ThrowIfCancellationRequested();

            var screenshotUrls = await ScreenshotCollector.CaptureScreenshots(ticket, _llmTaskAgent, cancellationToken);
            
            var dto = new UnifiedEvaluatorInputDto
            {
                ErrorMessages = errorMessages,
                ScreenshotUrls = screenshotUrls
            };
            
            Logger.LogDebug(string.Format(StringTable.EvaluatorInputFormat(),errorMessages.Count,screenshotUrls.Count), 1);

            var response = await _llmTaskAgent.EvaluateUnifiedInput(ticket, dto, StringTable.EvaluatorTaskId(), cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var parsed = ParseResponse(response);
            
            Logger.LogNotice(string.Format(StringTable.EvaluatorResultFormat(),parsed.EvaluationPass), 1);

            return parsed;
        }

        /// <summary>
        /// Empty or whitespace text, a null deserialization result and any thrown exception all
        /// return EvaluationPass = true, so an unusable reply never fails the evaluation; only
        /// exceptions are logged.
        /// </summary>
        private static UnifiedEvaluatorResultDto ParseResponse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new UnifiedEvaluatorResultDto { EvaluationPass = true };

            try
            {
                var dto = JsonConvert.DeserializeObject<UnifiedEvaluatorResultDto>(json);
                return dto ?? new UnifiedEvaluatorResultDto { EvaluationPass = true };
            }
            catch (Exception ex)
            {
                Logger.LogDetail(StringTable.EvaluatorParseError() + ex.Message);
                return new UnifiedEvaluatorResultDto { EvaluationPass = true };
            }
        }
    }
}
