/*
 * Parses the planner's bracketed response text into modification handlers. Add/remove blocks are
 * cut out with a regex, and SplitBlocks pairs each block with the text up to the next block. A
 * block whose content is a ".cs" file name becomes a script assignment. Any other block becomes a
 * component assignment whose properties come from set lines in that trailing text. ExtractTagValue
 * separately pulls the overall-version value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AnimatorExport;
using ElvoLia;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;

namespace App.AssetPaths
{
    internal static class AssignmentParser
    {
        internal static string ExtractTagValue(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
                return null;
                
            // Matches the overall-version header, a semicolon, then a value ending before the next
            // ';' or ']' or the end. IgnoreCase applies to the header name as well.
            var regex = new System.Text.RegularExpressions.Regex(
                $@"(?<action>{NimbleHeaderItem.OverallVersion.ToString()})\s*;\s*(?<Value>.+?)(?=;|\]|$)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

            var matches = regex.Matches(response);

            // Returns the first match whose trimmed value is non-empty. Without Multiline, '$'
            // matches only at the end, so a value followed by a newline and more text needs a ';'
            // or ']' to close it.
            foreach (System.Text.RegularExpressions.Match m in matches)
            {
                var action = m.Groups["action"].Value.Trim();
                var Value = m.Groups["Value"].Value.Trim();

                if (!action.Equals(NimbleHeaderItem.OverallVersion.ToString(), StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(Value))
                    continue;

                return Value;
            }

            return null;
        }

        /// <summary>
        /// Parses add/remove blocks from the planner response into script and component assignments.
        /// </summary>
        internal static List<IModificationHandler> BuildScriptAssignments(Ticket ticket, string response)
        {
            var list = new List<IModificationHandler>();
            if (string.IsNullOrWhiteSpace(response))
                return list;

            // A block runs from an add or remove script header up to the next add/remove/set header or
            // the end of the response, so its content may span several lines.
            var scriptBlocks = new Regex(
                $@"\[\s*(?<action>{NimbleHeaderItem.Add.ToString()}|{NimbleHeaderItem.Remove.ToString()})\s*;\s*({NimbleHeaderItem.Script.ToString()})\s*\](?<content>.*?)(?=(?:\[(?:{NimbleHeaderItem.Add.ToString()}|{NimbleHeaderItem.Remove.ToString()}|{NimbleHeaderItem.Set.ToString()})\s*;\s*[^\[\]]+?\]|$))",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.Singleline);
            var componentAssignmentRegex = new Regex($@"\[\s*(?<action>{NimbleHeaderItem.Set.ToString()})\s*;\s*(?<Component>[^;\[\]]+?)\s*;\s*(?<Field>[^;\[\]]+?)\s*;\s*(?<Value>.+?)(?=\]|$)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

            // Each block is matched again on its own text to read its action and content groups.
            foreach (System.ValueTuple<string, string> segment in SplitBlocks(response, scriptBlocks))
            {
                System.Text.RegularExpressions.Match match = scriptBlocks.Match(segment.Item1);
                if (!match.Success)
                    continue;

                // ActionType (with default = Modify if omitted)
                string actionText = match.Groups[NimbleHeaderItem.action.ToString()].Success
                    ? match.Groups[NimbleHeaderItem.action.ToString()].Value
                    : NimbleHeaderItem.Modify.ToString();
                

                // FilenameOrpath
                string content = match.Groups[NimbleHeaderItem.content.ToString()].Value.Trim();

                // ".cs" content is a script file unless its base name is the component keyword
                // itself, which is handled as a component.
                if(content.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) && !IsNormalizedMatch(content))
                {
                    list.Add(ParseAsScriptModification(ticket, actionText, content));
                    continue;
                }

                list.Add(ParseAsComponentModification(componentAssignmentRegex, actionText, content, segment.Item2));
            }

            return list;
        }

        /// <summary>
        /// Any action other than Remove (compared case-insensitively) counts as an add. The ticket
        /// supplies the script text for the extension-adjusted file name.
        /// </summary>
        private static IModificationHandler ParseAsScriptModification(Ticket ticket, string actionText, string content)
        {
            string fileName = AssetPathManager.AddExtension(content);
            string fullFilePath = ticket.GetScriptModificationText(fileName);
            var add = !actionText.Equals(NimbleHeaderItem.Remove.ToString(), StringComparison.OrdinalIgnoreCase);

            return new ScriptAssignment(fileName, add, fullFilePath, null);
        }
        
        private static IModificationHandler ParseAsComponentModification(Regex propertyRegex, string actionText, string content, string trailingText)
        {
            var output = new ComponentAssignment()
            {
                Name = ComponentHelper.GetScriptBaseName(content),
                RemoveComponent = actionText.Equals(NimbleHeaderItem.Remove.ToString(), StringComparison.OrdinalIgnoreCase),
                NewComponentAdded = false,
                PropertyNames = new List<string>(),
                PropertyValues = new List<string>()
            };
            
            // Every set line in the trailing text is attached to this block's component. The
            // Component capture is not compared with the block's name.
            var propertyMatches = propertyRegex.Matches(trailingText);
            foreach (Match propertyMatch in propertyMatches)
            {
                var property = propertyMatch.Groups["Field"].Value.Trim();
                var value = propertyMatch.Groups["Value"].Value.Trim();

                // Properties recognised as boolean flags are left out of the assignment entirely.
                if (ComponentHelper.IsBooleanFlagValue(property))
                    continue;
                
                value = TrimQuotesIfAny(value);
                // The replacement may rewrite both the value and the property name, so both are
                // passed by reference before being stored.
                TicketTextHelpers.ApplyTypeReplacement(ref value, ref property, null, output.Name);
                
                // PropertyNames and PropertyValues are parallel lists, and index i in one pairs
                // with index i in the other.
                output.PropertyNames.Add(property);
                output.PropertyValues.Add(value);
            }

            // Runs after all parsed properties so the default is applied with the full list in
            // view.
            ComponentHelper.EnsureDefaultProperty(output);
            
            return output;
        }
        
        internal static bool IsNormalizedMatch(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return false;

            // The comparison with the component keyword is case-insensitive.
            return ComponentHelper.GetScriptBaseName(content).Equals(NimbleHeaderItem.Component.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private static string TrimQuotesIfAny(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            s = s.Trim();
            
            // Removes one enclosing pair of straight or curly quotes, e.g. "\"3\"" becomes "3".
            // Mismatched or inner quotes are kept.
            if ((s.StartsWith("\"") && s.EndsWith("\"")) || (s.StartsWith("“") && s.EndsWith("”")))
                return s[1..^1];
            
            return s;
        }
        
        /// <summary>
        /// Splits response into (blockText, trailingTextAfterBlock) pairs.
        /// </summary>
        private static List<(string Block, string After)> SplitBlocks(string s, Regex regex)
        {
            var output = new List<(string, string)>();

            if (string.IsNullOrEmpty(s))
                return output;

            // An empty input or a response with no block headers yields an empty list.
            MatchCollection matches = regex.Matches(s);
            if (matches.Count == 0)
                return output;

            for (int i = 0; i < matches.Count; i++)
            {
                Match m = matches[i];
                int start = m.Index;
                int end = start + m.Length;

                // Determine the start of the NEXT block (for "trailing" capture)
                int nextStart = (i + 1 < matches.Count) ? matches[i + 1].Index : s.Length;

                string block = s.Substring(m.Index, m.Length);
                // Math.Max guards the length against ever going negative.
                string trailing = s.Substring(end, Math.Max(0, nextStart - end));

                output.Add((block, trailing));
            }
            
            return output;
        }
    }
}
