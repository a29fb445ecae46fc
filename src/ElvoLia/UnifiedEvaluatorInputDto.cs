/*
 * Holds evaluator input listing error messages and screenshot URLs. Both lists start empty, so
 * callers can add to them without null checks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ElvoLia
{
    [Serializable]
    internal class UnifiedEvaluatorInputDto
    {
        [JsonProperty("errorMessages")]
        public List<string> ErrorMessages = new List<string>();

        [JsonProperty("screenshotUrls")]
        public List<string> ScreenshotUrls = new List<string>();
    }
}
