/*
 * Splits text into distinct lowercase words at every character that is not a letter or digit, at
 * changes between letters and digits, and at camel-case boundaries, keeping first-seen order.
 * Example: "HTTPServer2_main.cs" gives http, server, 2, main, cs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Config
{
    internal static class WordSplitter
    {
        internal static List<string> SplitWords(string text)
        {
            var tokens = new List<string>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return tokens;
            }

            var seen = new HashSet<string>(StringComparer.Ordinal);
            var current = new StringBuilder();

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!char.IsLetterOrDigit(c))
                {
                    FlushToken(tokens, seen, current);
                    continue;
                }

                if (IsCamelCaseBoundary(text, i, current.Length))
                {
                    FlushToken(tokens, seen, current);
                }

                current.Append(char.ToLowerInvariant(c));
            }

            FlushToken(tokens, seen, current);
            return tokens;
        }

        /// <summary>
        /// Breaks before a digit that follows a letter or the reverse, before an uppercase letter
        /// that follows a lowercase letter, and before the last capital of a run when a lowercase
        /// letter follows, such as the S in HTTPServer.
        /// </summary>
        private static bool IsCamelCaseBoundary(string text, int index, int currentTokenLength)
        {
            // The start of the text or an empty buffer is never a boundary, because there is
            // nothing to flush.
            if (currentTokenLength == 0 || index <= 0)
            {
                return false;
            }

            char current = text[index];
            char previous = text[index - 1];
            if (!char.IsLetterOrDigit(previous))
            {
                return false;
            }

            bool currentIsDigit = char.IsDigit(current);
            bool previousIsDigit = char.IsDigit(previous);
            if (currentIsDigit != previousIsDigit)
            {
                return true;
            }

            if (!char.IsUpper(current))
            {
                return false;
            }

            if (char.IsLower(previous) || char.IsDigit(previous))
            {
                return true;
            }

            return char.IsUpper(previous)
                && index + 1 < text.Length
                && char.IsLower(text[index + 1]);
        }

        /// <summary>
        /// Empties the buffer and adds its text only if it has not been seen before, so repeated
        /// words appear once: "a-A-a" gives [a].
        /// </summary>
        private static void FlushToken(
            List<string> tokens,
            HashSet<string> seen,
            StringBuilder current)
        {
            if (current.Length == 0)
            {
                return;
            }

            string token = current.ToString();
            current.Length = 0;
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            if (seen.Add(token))
            {
                tokens.Add(token);
            }
        }
    }
}
