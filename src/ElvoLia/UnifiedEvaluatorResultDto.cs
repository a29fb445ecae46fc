/*
 * Holds an evaluator verdict that passes by default. The follow-up prompt is written only when it
 * is non-null.
 */
using System;
using Newtonsoft.Json;

namespace ElvoLia
{
    [Serializable]
    internal class UnifiedEvaluatorResultDto
    {
        [JsonProperty("followUpPrompt", NullValueHandling = NullValueHandling.Ignore)]
        public string FollowUpPrompt = null;

        [JsonProperty("evaluationPass")]
        public bool EvaluationPass = true;
    }
}
