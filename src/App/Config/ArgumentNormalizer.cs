/*
 * Turns possibly-null configuration inputs into non-null values: each method returns a fresh empty
 * list, array or map on null input, and null strings inside become empty strings. The list and
 * array helpers share one pipeline per element: trim, then lowercase, then drop empties, then drop
 * ordinal duplicates. The map helpers rebuild keys the same way and pass each value list through
 * NormalizeStrings. The wrapper helpers replace a null wrapper with a new one whose flag is false
 * and which carries a fallback value.
 */
using System;
using System.Collections.Generic;
using ElvoLia;
using Localization;

namespace App.Config
{
    internal static class ArgumentNormalizer
    {
        /// <summary>
        /// Only null is changed; whitespace-only and padded strings come back untouched.
        /// </summary>
        internal static string OrEmpty(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Null and "" both give "", and any other string is trimmed, so "  " also ends up as "".
        /// </summary>
        internal static string TrimOrEmpty(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value.Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a new list and leaves the input alone; the order of steps matters, e.g. [" a", "a
        /// ", null] gives ["a", "a"] with the defaults and ["a"] with distinct on, while a null
        /// entry becomes "" and is kept only when skipEmpty is false.
        /// </summary>
        internal static List<string> NormalizeStrings(
            List<string> values,
            bool trim = true,
            bool skipEmpty = true,
            bool distinct = false,
            bool lowercase = false)
        {
            List<string> result = new List<string>();
            if (values == null)
            {
                return result;
            }

            // With distinct off the set stays null and the duplicate check below is skipped; the
            // comparison is ordinal, so "A" and "a" both survive unless lowercase is also on.
            System.Collections.Generic.HashSet<string> seen = distinct
                ? new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
                : null;
            for (var i = 0; i < values.Count; i++)
            {
                var value = values[i] ?? string.Empty;
                if (trim)
                {
                    value = value.Trim();
                }
                if (lowercase)
                {
                    value = value.ToLowerInvariant();
                }
                if (skipEmpty && string.IsNullOrEmpty(value))
                {
                    continue;
                }
                // Add returns false for a value already seen, so the first occurrence wins and the
                // input order is kept.
                if (seen != null && !seen.Add(value))
                {
                    continue;
                }
                result.Add(value);
            }
            return result;
        }

        /// <summary>
        /// Uses a fixed pipeline for every entry: trim, drop empty, ensure a leading separator,
        /// lowercase, then drop the bare separator and duplicates; because the duplicate check runs
        /// after lowercasing, paths differing only in case collapse to the first one.
        /// </summary>
        internal static List<string> NormalizeResourcePaths(List<string> values)
        {
            List<string> result = new List<string>();
            if (values == null)
            {
                return result;
            }

            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < values.Count; i++)
            {
                string value = values[i] ?? string.Empty;
                value = value.Trim();
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // The prefix check is ordinal and happens before lowercasing, so an entry that
                // already starts with the separator gets no second one.
                if (!value.StartsWith(StringTable.Separator(), StringComparison.Ordinal))
                {
                    value = StringTable.Separator() + value;
                }

                value = value.ToLowerInvariant();
                // An entry that was only the separator has no path left and is skipped together
                // with repeats.
                if (value == StringTable.Separator() || !seen.Add(value))
                {
                    continue;
                }

                result.Add(value);
            }

            return result;
        }

        /// <summary>
        /// A null input yields a new wrapper flagged false with empty text; otherwise the passed-in
        /// wrapper itself is what gets returned, with a null Value replaced by "" and trimmed when
        /// asked.
        /// </summary>
        internal static StringC NormalizeStringValue(StringC value, bool trim = false)
        {
            if (value == null)
            {
                return new StringC(false, string.Empty);
            }

            StringC normalized = value;
            if (normalized.Value == null)
            {
                normalized.Value = string.Empty;
            }

            if (trim)
            {
                value.Value = value.Value.Trim();
            }
            return value;
        }

        /// <summary>
        /// Like NormalizeInt and NormalizeLong, this only replaces null with a wrapper flagged
        /// false that holds the fallback; a non-null wrapper is returned as is, even if its own
        /// flag is false.
        /// </summary>
        internal static BoolC NormalizeBool(BoolC value, bool fallback = false)
        {
            return value == null ? new BoolC(false, fallback) : value;
        }

        internal static IntValue NormalizeInt(IntValue value, int fallback = 0)
        {
            return value == null ? new IntValue(false, fallback) : value;
        }

        internal static LongC NormalizeLong(LongC value, long fallback = 0L)
        {
            return value == null ? new LongC(false, fallback) : value;
        }

        /// <summary>
        /// Each key goes null to "", is trimmed, and is dropped if empty; its list goes through
        /// NormalizeStrings with no dedup or lowercasing; keys that match after trimming, such as
        /// "a" and " a ", share one slot and the entry enumerated last overwrites the earlier one.
        /// </summary>
        internal static SerializableDictionary<string, List<string>> NormalizeStringListMap(
            SerializableDictionary<string, List<string>> map,
            bool trimKeys = true,
            bool skipEmptyKeys = true,
            bool trimValues = true,
            bool skipEmptyValues = true)
        {
            SerializableDictionary<string, List<string>> result = new SerializableDictionary<string, List<string>>();
            if (map == null)
            {
                return result;
            }

            foreach (var kvp in map)
            {
                string key = kvp.Key ?? string.Empty;
                if (trimKeys)
                {
                    key = key.Trim();
                }

                if (skipEmptyKeys && string.IsNullOrEmpty(key))
                {
                    continue;
                }

                result[key] = NormalizeStrings(
                    kvp.Value,
                    trimValues,
                    skipEmptyValues);
            }

            return result;
        }

        /// <summary>
        /// Applies the same key rules as NormalizeStringListMap, but values are stored exactly as
        /// given, nulls included.
        /// </summary>
        internal static SerializableDictionary<string, object> NormalizeObjectMap(
            SerializableDictionary<string, object> map,
            bool trimKeys = true,
            bool skipEmptyKeys = true)
        {
            SerializableDictionary<string, object> result = new SerializableDictionary<string, object>();
            if (map == null)
            {
                return result;
            }

            foreach (KeyValuePair<string, object> kvp in map)
            {
                string key = kvp.Key ?? string.Empty;
                if (trimKeys)
                {
                    key = key.Trim();
                }

                if (skipEmptyKeys && string.IsNullOrEmpty(key))
                {
                    continue;
                }

                result[key] = kvp.Value;
            }

            return result;
        }

        /// <summary>
        /// This is the array form of NormalizeStrings, with the same step order; it always returns
        /// a new array, empty for null input.
        /// </summary>
        internal static string[] NormalizeStringArray(
            string[] values,
            bool trim = true,
            bool skipEmpty = true,
            bool distinct = false,
            bool lowercase = false)
        {
            List<string> result = new List<string>();
            if (values == null)
            {
                return result.ToArray();
            }

            System.Collections.Generic.HashSet<string> seen = distinct
                ? new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
                : null;
            for (var i = 0; i < values.Length; i++)
            {
                var value = values[i] ?? string.Empty;
                if (trim)
                {
                    value = value.Trim();
                }
                if (lowercase)
                {
                    value = value.ToLowerInvariant();
                }
                if (skipEmpty && string.IsNullOrEmpty(value))
                {
                    continue;
                }
                if (seen != null && !seen.Add(value))
                {
                    continue;
                }
                result.Add(value);
            }
            return result.ToArray();
        }
    }
}
