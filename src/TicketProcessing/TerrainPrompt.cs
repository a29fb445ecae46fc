/*
 * Chooses the terrain prompt text to pass on. Outside dev mode both builders return the caller's
 * prompt as given. In dev mode an environment variable can replace the prompt, or the prompt is
 * wrapped in string-table text, and each dev-mode path logs a flagged notice.
 */
using System;
using ElvoLia;

namespace TicketProcessing
{
    internal static class TerrainPrompt
    {
        private const string TerrainPromptOverrideVariable = "NIMBLE_TERRAIN_PROMPT_OVERRIDE";

        internal static string BuildTerrainPrompt(string prompt)
        {
            // Outside dev mode the prompt passes through unchanged.
            if (!GlobalState.Settings.DevMode)
            {
                return prompt;
            }
            // A non-blank environment value takes precedence over building a prompt. A value made
            // only of whitespace is ignored.
            string environmentVariable = Environment.GetEnvironmentVariable("NIMBLE_TERRAIN_PROMPT_OVERRIDE");
            if (!string.IsNullOrWhiteSpace(environmentVariable))
            {
                Logger.LogFlagged(Localization.StringTable.Dk(), softWarning: false);
                return environmentVariable;
            }
            // The caller's prompt appears twice, placed between string-table pieces. Trim removes
            // leading and trailing whitespace that those pieces contribute.
            string text = Localization.StringTable.DL() + prompt + Localization.StringTable.Dl() + prompt;
            Logger.LogFlagged(Localization.StringTable.DM(), softWarning: false);
            return text.Trim();
        }

        /// <summary>
        /// In dev mode the argument is ignored completely, and a fixed trimmed table string is
        /// returned instead.
        /// </summary>
        internal static string FallbackTerrainPrompt(string prompt)
        {
            if (!GlobalState.Settings.DevMode)
            {
                return prompt;
            }
            Logger.LogFlagged(Localization.StringTable.Dm(), softWarning: false);
            return Localization.StringTable.DN().Trim();
        }

        internal static string GetDefaultPrompt()
        {
            return Localization.StringTable.Dn();
        }

        internal static string GetPromptSuffix()
        {
            return Localization.StringTable.DO();
        }
    }
}
