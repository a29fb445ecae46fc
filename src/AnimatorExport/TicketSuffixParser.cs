/*
 * Checks whether a value ends in a separator followed by digits and, if so, returns the trimmed
 * text before the last separator as the prefix.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEditor;

namespace AnimatorExport
{
    internal static class TicketSuffixParser
    {
        internal static bool TrySplitNumericSuffix(string value, out string prefix)
        {
            prefix = string.Empty;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var trimmed = value.Trim();
            var separatorIndex = trimmed.LastIndexOf(Localization.StringTable.wn(), StringComparison.Ordinal);
            // Digits are checked from separatorIndex + 2 on: for a 9-character trimmed string with
            // the separator at 5, indices 7 and 8 must be digits.
            if (separatorIndex <= 0 || separatorIndex + 2 >= trimmed.Length)
            {
                return false;
            }

            for (var index = separatorIndex + 2; index < trimmed.Length; index++)
            {
                if (!char.IsDigit(trimmed[index]))
                {
                    return false;
                }
            }

            prefix = trimmed.Substring(0, separatorIndex);
            return !string.IsNullOrWhiteSpace(prefix);
        }
    }
}
