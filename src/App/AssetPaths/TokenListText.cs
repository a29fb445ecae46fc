/*
 * Parses and builds short text forms of named tokens. SplitTopLevel splits on commas outside
 * parentheses. ParseKeyedList uses it for "key: a, b" lists, and ParseFilter uses it for
 * "Name(k=v, ...)" forms. FormatTokens and JoinWithSeparator build strings from a name and its
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Localization;

namespace App.AssetPaths
{
    internal static class TokenListText
    {
        /// <summary>
        /// Splits at the first colon into a trimmed key and its top-level items; with no colon the
        /// whole trimmed text is the key and the list is empty. text must not be null.
        /// </summary>
        internal static (string, List<string>) ParseKeyedList(string text)
        {
            int colon = text.IndexOf(':');
            if (colon < 0)
                return (text.Trim(), new List<string>());

            string key = text.Substring(0, colon).Trim();
            List<string> items = SplitTopLevel(text.Substring(colon + 1));
            return (key, items);
        }

        internal static List<string> SplitTopLevel(string text)
        {
            var result = new List<string>();
            if (string.IsNullOrWhiteSpace(text))
                return result;

            var sb = new StringBuilder();
            int depth = 0;
            // Depth counts open parentheses, so commas inside them stay in the item: "a(b,c), d"
            // gives "a(b,c)" and "d". Depth never drops below zero, so a stray ')' does not hide
            // later commas.
            foreach (char c in text)
            {
                if (c == '(')
                {
                    depth++;
                    sb.Append(c);
                }
                else if (c == ')')
                {
                    depth = Math.Max(0, depth - 1);
                    sb.Append(c);
                }
                else if (c == ',' && depth == 0)
                {
                    string part = sb.ToString().Trim();
                    // Empty items, such as the one between the commas in "a,,b", are dropped.
                    if (part.Length > 0)
                        result.Add(part);
                    sb.Clear();
                }
                else
                {
                    sb.Append(c);
                }
            }

            string last = sb.ToString().Trim();
            if (last.Length > 0)
                result.Add(last);

            for (int i = 0; i < result.Count; i++)
                result[i] = result[i].Trim();

            return result;
        }

        /// <summary>
        /// Returns success, the name and its properties. Blank input, text starting with
        /// StringTable.LU() or StringTable.Lu(), and an empty name before '(' all fail with nulls.
        /// Text with no '(' succeeds, with the whole text as the name and an empty dictionary.
        /// </summary>
        internal static (bool, string, Dictionary<string, string>) ParseFilter(string text)
        {
            string trimmed = text?.Trim();
            if (string.IsNullOrEmpty(trimmed))
                return (false, null, null);

            if (trimmed.StartsWith(StringTable.LU(), StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith(StringTable.Lu(), StringComparison.OrdinalIgnoreCase))
                return (false, null, null);

            int open = trimmed.IndexOf('(');
            if (open < 0)
                return (true, trimmed.Trim(), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));

            string name = trimmed.Substring(0, open).Trim();
            if (string.IsNullOrEmpty(name))
                return (false, null, null);

            int close = trimmed.LastIndexOf(')');
            // With no ')' after the '(' the arguments run to the end of the text, so "Light(a=1"
            // still yields a=1.
            if (close < open)
                close = trimmed.Length;

            List<string> args = SplitTopLevel(trimmed.Substring(open + 1, Math.Max(0, close - (open + 1))));
            var properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                // Only key=value arguments with text on both sides are kept, such as
                // "intensity=2"; a later duplicate key overwrites the earlier one.
                int eq = arg.IndexOf('=');
                if (eq > 0 && eq < arg.Length - 1)
                {
                    string key = arg.Substring(0, eq).Trim();
                    string value = arg.Substring(eq + 1).Trim();
                    if (key.Length != 0 && value.Length != 0)
                        properties[key] = value;
                }
            }

            return (true, name, properties);
        }

        /// <summary>
        /// Builds the name, then StringTable.Pl(), then the key/value pairs joined by
        /// StringTable.CI(), then StringTable.EE(). Keys are sorted ignoring case, so the output
        /// does not depend on dictionary order. With no properties only the name is returned.
        /// </summary>
        internal static string FormatTokens(string name, Dictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
                return name;

            IEnumerable<string> pairs = properties
                .OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase)
                .Select(p => p.Key + StringTable.aCT() + p.Value);
            return name + StringTable.Pl() + string.Join(StringTable.CI(), pairs) + StringTable.EE();
        }

        /// <summary>
        /// StringTable.o() stands in for a blank name or an empty item list. The StringTable.kF()
        /// separator and the tail are added only when the tail is non-empty.
        /// </summary>
        internal static string JoinWithSeparator(string name, List<string> items)
        {
            string head = string.IsNullOrWhiteSpace(name) ? StringTable.o() : name.Trim();
            string tail = items != null && items.Count > 0 ? string.Join(StringTable.CI(), items) : StringTable.o();
            if (!string.IsNullOrEmpty(tail))
                return head + StringTable.kF() + tail;
            return head;
        }
    }
}
