/*
 * Tracks a ticket id and an evaluation counter as two key=value lines stored through Logger under
 * TicketStatePath. RegenerateTicket reads that state, bumps or resets the counter according to the
 * configured regeneration mode, and writes it back. ReadTicketState accepts values placed on the
 * following line and clamps the counter to at least 1, and WriteTicketState produces the format
 * the reader accepts.
 */
using System;
using ElvoLia;
using UnityEditor;

namespace TicketProcessing
{
    internal static class TicketRegeneration
    {
        /// <summary>
        /// Both ReadTicketState and WriteTicketState keep LastEvaluationIndex at 1 or above.
        /// </summary>
        internal struct TicketState
        {
            internal string TicketId;

            internal int LastEvaluationIndex;
        }

        private const string TicketIdKey = "TicketId";

        private const string LastEvaluationIndexKey = "LastEvaluationIndex";

        /// <summary>
        /// RegenerateAll leaves the stored state untouched. RegenerateTicketOnly increments the
        /// counter, and any other mode resets it to 1. For example, a stored 3 becomes 4 or 1. The
        /// ticket id is written back unchanged.
        /// </summary>
        internal static void RegenerateTicket()
        {
            TicketRegenerationMode mode = GlobalState.Settings.RegenerationMode;
            if (mode == TicketRegenerationMode.RegenerateAll)
            {
                return;
            }
            TicketState state = ReadTicketState();
            state.LastEvaluationIndex = ((mode == TicketRegenerationMode.RegenerateTicketOnly) ? (state.LastEvaluationIndex + 1) : 1);
            WriteTicketState(state);
        }

        internal static TicketState ReadTicketState()
        {
            // With no stored text, the defaults hold: TicketId null and LastEvaluationIndex 1.
            string text = Logger.ReadSetting(Logger.TicketStatePath);
            TicketState result = default(TicketState);
            result.TicketId = null;
            result.LastEvaluationIndex = 1;
            if (string.IsNullOrWhiteSpace(text))
            {
                return result;
            }
            // Line endings are normalized first, so CRLF and LF text split the same way.
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            string ticketPrefix = "TicketId=";
            string indexPrefix = "LastEvaluationIndex=";
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // A later occurrence of a key overrides an earlier one. Lines without either
                // prefix are skipped.
                if (line.StartsWith(ticketPrefix, StringComparison.Ordinal))
                {
                    string ticketId = line.Substring(ticketPrefix.Length).Trim();
                    if (!string.IsNullOrWhiteSpace(ticketId))
                    {
                        result.TicketId = ticketId;
                    }
                    else if (i + 1 < lines.Length && !lines[i + 1].Trim().StartsWith(indexPrefix, StringComparison.Ordinal))
                    {
                        string nextLine = lines[i + 1].Trim();
                        result.TicketId = (string.IsNullOrWhiteSpace(nextLine) ? null : nextLine);
                    }
                    continue;
                }
                if (!line.StartsWith(indexPrefix, StringComparison.Ordinal))
                {
                    continue;
                }
                string indexText = line.Substring(indexPrefix.Length).Trim();
                // The index gets the same next-line fallback. Text that is not an integer, such as
                // "x", leaves the earlier value in place.
                if (string.IsNullOrWhiteSpace(indexText) && i + 1 < lines.Length)
                {
                    indexText = lines[i + 1].Trim();
                }
                int index;
                if (int.TryParse(indexText, out index))
                {
                    result.LastEvaluationIndex = index;
                }
            }
            // Stored values of 0 or below, such as -5, are raised to 1.
            if (result.LastEvaluationIndex < 1)
            {
                result.LastEvaluationIndex = 1;
            }
            if (string.IsNullOrWhiteSpace(result.TicketId))
            {
                result.TicketId = null;
            }
            return result;
        }

        internal static void WriteTicketState(TicketState state)
        {
            if (state.LastEvaluationIndex < 1)
            {
                state.LastEvaluationIndex = 1;
            }
            // A null id is written as "TicketId=", which ReadTicketState reads back as null, so
            // the round trip keeps the id null.
            string content = $"{"TicketId"}={state.TicketId ?? string.Empty}{Environment.NewLine}{"LastEvaluationIndex"}={state.LastEvaluationIndex}{Environment.NewLine}";
            Logger.LogHighlight(Logger.TicketStatePath, content);
        }
    }
}
