/*
 * Splits one block of content into three sections. ParseSections pulls the block out with a
 * regular expression and sends each line to a list according to the most recent marker line;
 * ParsedSections holds the joined results.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Localization;

namespace App.AssetPaths
{
    internal class ParsedSections
    {
        internal string FirstSection;
        internal string SecondSection;
        internal string ThirdSection;

        /// <summary>
        /// True when at least one section has text.
        /// </summary>
        internal bool HasContent()
        {
            return !string.IsNullOrEmpty(FirstSection)
                || !string.IsNullOrEmpty(SecondSection)
                || !string.IsNullOrEmpty(ThirdSection);
        }
    }

    internal static class SectionParser
    {
        /// <summary>
        /// Returns null when the pattern does not match or its first group has no lines. content
        /// must not be null, because Regex.Match throws on null input.
        /// </summary>
        internal static ParsedSections ParseSections(string content)
        {
            Match match = Regex.Match(content, StringTable.Pt(), RegexOptions.Singleline);
            if (!match.Success)
                return null;

            string[] lines = match.Groups[1].Value.Trim().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0)
                return null;

            var sections = new ParsedSections();
            string current = string.Empty;
            var first = new List<string>();
            var second = new List<string>();
            var third = new List<string>();

            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // A marker line only switches the current section; its own text, including
                // anything after the marker, is not kept. Lines before the first marker belong to
                // no section and are dropped.
                if (line.StartsWith(StringTable.PU(), StringComparison.OrdinalIgnoreCase))
                    current = StringTable.eB();
                else if (line.StartsWith(StringTable.Pu(), StringComparison.OrdinalIgnoreCase))
                    current = StringTable.PV();
                else if (line.StartsWith(StringTable.Pv(), StringComparison.OrdinalIgnoreCase))
                    current = StringTable.PW();
                else if (current == StringTable.eB())
                    first.Add(line);
                else if (current == StringTable.PV())
                    second.Add(line);
                else if (current == StringTable.PW())
                    third.Add(line);
            }

            // Each section is its lines joined with StringTable.bZ(); a section with no lines
            // becomes an empty string.
            sections.FirstSection = string.Join(StringTable.bZ(), first);
            sections.SecondSection = string.Join(StringTable.bZ(), second);
            sections.ThirdSection = string.Join(StringTable.bZ(), third);
            return sections;
        }
    }
}
