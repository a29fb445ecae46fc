/*
 * Turns actor metadata text into texture tasks, component assignments and script modifications,
 * all by running regex patterns from NimbleConvention. BuildTextureTasks splits the text into
 * actor sections, and ProcessMetaData parses each section. ProcessMetaData pulls out a header
 * block, a component block and a script block through the three Match*Section methods. Those
 * blocks then go to ProcessHeader, ProcessComponents and ParseScriptAssignments. Script changes
 * are not returned. They are appended to the ticket passed in, so a non-null ticket is changed as
 * a side effect of parsing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ElvoLia;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;

namespace App.AssetPaths
{
    internal static class TicketParser
    {
        /// <summary>
        /// One entry per actor section of the metadata. Keeps only entries that have both a texture
        /// name and an appearance. Any entry missing either one is dropped.
        /// </summary>
        internal static List<CustomTextureTask> BuildTextureTasks(this Ticket ticket, string metaData)
        {
            var customTextures = new List<CustomTextureTask>();

            // Multiline lets the split pattern anchor at line starts, so each element is one
            // actor's section of text.
            var modNames = new List<string>(Regex.Split(metaData, NimbleConvention.ActorSplitPattern, RegexOptions.Multiline));

            foreach (var modName in modNames) {
                // This call parses the section with the real ticket, so any scripts in the section
                // are appended to the ticket here.
                var textureName = GetTextureName(ticket, modName);
                if (string.IsNullOrEmpty(textureName))
                    continue;

                // The section is parsed a second time with a null ticket. This reads the
                // Appearance header field without adding the same script modifications to the
                // ticket again.
                var appearanceFile = ProcessMetaData(null, modName).Appearance;

                if (string.IsNullOrEmpty(appearanceFile))
                    continue;

                customTextures.Add(new CustomTextureTask {
                    Name = textureName,
                    Appearance = appearanceFile
                });
            }

            return customTextures;
        }

        private static string GetTextureName(Ticket ticket, string modSlot)
        {
            #region Components

            // PropertyNames and PropertyValues are parallel lists, so index i in one matches index
            // i in the other.
            var componentAssignments =
                ProcessMetaData(ticket, modSlot).Components;

            foreach (var assignment in componentAssignments) {
                // Only components whose name equals NimbleConvention.Component are searched.
                if (assignment.Name != NimbleConvention.Component) continue;

                for (var i = 0; i < assignment.PropertyNames.Count; i++) {
                    if (assignment.PropertyNames[i] != NimbleConvention.TextureNameProperty)
                        continue;

                    if (string.IsNullOrEmpty(assignment.PropertyValues[i]))
                        continue;

                    // Returns the first non-empty texture-name value found. Later matches are
                    // ignored, and null is returned when none is found.
                    return assignment.PropertyValues[i];
                }
            }

            #endregion

            return null;
        }

        internal static string MatchNameSection(string metaData)
        {
            var pattern = NimbleConvention.AppearancePattern;
            var match = Regex.Match(metaData, pattern, RegexOptions.Multiline);

            // Group 1 is trimmed. No match gives an empty string, which ProcessMetaData treats as
            // "no section".
            return match.Success ? match.Groups[1].Value.Trim() : string.Empty;
        }

        internal static string MatchValueSection(string metaData)
        {
            var pattern = NimbleConvention.ParentPattern;
            var match = Regex.Match(metaData, pattern, RegexOptions.Multiline);

            if (!match.Success) return string.Empty;

            return match.Groups[1].Value.Trim();
        }

        internal static string MatchHeaderSection(string metaData)
        {
            var pattern = NimbleConvention.ActorCommonNameExePattern;
            var match = Regex.Match(metaData, pattern, RegexOptions.Multiline);

            if (!match.Success) return string.Empty;

            return match.Groups[1].Value.Trim();
        }

        private static ActorActionExe ProcessMetaData(Ticket ticket, string metaData)
        {
            var actorActionExe = new ActorActionExe();
            // The header block feeds the name, instance type, appearance and parent ID fields.
            var updateActorExe = MatchHeaderSection(metaData);

            if (!string.IsNullOrEmpty(updateActorExe))
                ProcessHeader(updateActorExe, ref actorActionExe);

            // The block matched by ParentPattern is parsed as the component list.
            var componentSection = MatchValueSection(metaData);

            if (!string.IsNullOrEmpty(componentSection))
                actorActionExe.Components = ProcessComponents(componentSection);

            // The block matched by AppearancePattern is parsed for scripts. With a null ticket
            // that parse only reads the block.
            var luaSection = MatchNameSection(metaData);

            if (!string.IsNullOrEmpty(luaSection))
                actorActionExe.Scripts = ParseScriptAssignments(ticket, luaSection);

            return actorActionExe;
        }

        private static void ProcessHeader(string header, ref ActorActionExe actorActionExe)
        {
            // Empty entries are removed, so CRLF line endings and blank lines give no extra lines.
            var sections =
                header.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var section in sections) {
                // The split stops at the first colon, so a value may contain colons. For example,
                // "Appearance: a:b" gives field "Appearance" and value "a:b".
                var line = section.Split(new[] { ':' }, 2);

                if (line.Length == 2) {
                    var fieldName = line[0].Trim();
                    var value = line[1].Trim();

                    // Unrecognised field names and lines without a colon are skipped. A repeated
                    // field overwrites the earlier value.
                    if (fieldName == NimbleConvention.ActorCommonNameExeName)
                        actorActionExe.Name = value;
                    else if (fieldName == NimbleConvention.InstanceTypeField)
                        actorActionExe.InstanceType = value;
                    else if (fieldName == NimbleConvention.Appearance)
                        actorActionExe.Appearance = value;
                    else if (fieldName == NimbleConvention.ParentIdField)
                        actorActionExe.ParentID = value;
                }
            }
        }

        private static List<ComponentAssignment> ProcessComponents(string metaDataSection)
        {
            var componentAssignments = new List<ComponentAssignment>();
            var pattern = NimbleConvention.ComponentPattern;
            var matches = Regex.Matches(metaDataSection, pattern, RegexOptions.Multiline);

            foreach (Match match in matches) {
                // Group 1 is the component name and group 2 is its property body, which is scanned
                // for name/value pairs.
                var componentAssignment = new ComponentAssignment {
                    Name = match.Groups[1].Value.Trim()
                };

                var pairMatches = Regex.Matches(match.Groups[2].Value.Trim(),
                    NimbleConvention.ComponentPropertyPattern);

                foreach (Match pairMatch in pairMatches) {
                    var propName = pairMatch.Groups[1].Value.Trim();
                    var propValue = pairMatch.Groups[2].Value.Trim();

                    // The replacement may rewrite both the property name and its value, using the
                    // component name. The results are stored, not the raw match text.
                    TicketTextHelpers.ApplyTypeReplacement(ref propValue, ref propName,
                        null, componentAssignment.Name);

                    // Name and value are added together, which keeps the two lists the same length
                    // for the index lookups in GetTextureName.
                    componentAssignment.PropertyNames.Add(propName);
                    componentAssignment.PropertyValues.Add(propValue);
                }

                // Called after all parsed pairs are added, so it sees the component's full
                // property list.
                ComponentHelper.EnsureDefaultProperty(componentAssignment);

                componentAssignments.Add(componentAssignment);
            }

            return componentAssignments;
        }

        /// <summary>
        /// Script changes are appended to ticket.ScriptModifications rather than returned; with a
        /// null ticket they are only parsed.
        /// </summary>
        internal static List<ScriptAssignment> ParseScriptAssignments(Ticket ticket, string metaDataSection)
        {
            var scriptAssignments = new List<ScriptAssignment>();
            // Singleline lets . match newlines, so a script body can span several lines.
            var regexOptions = RegexOptions.Multiline | RegexOptions.Singleline;

            #region NewScripts

            var newScriptPattern = NimbleConvention.ScriptPattern;
            var luaMatches = Regex.Matches(metaDataSection, newScriptPattern, regexOptions);

            foreach (Match match in luaMatches) {
                var pathOnly = match.Groups[1].Value;

                // The script text is taken from the matched path group. A match that yields no
                // text is skipped.
                var setText = TicketTextHelpers.ExtractFallbackGroup(pathOnly);

                if (string.IsNullOrEmpty(setText))
                    continue;

                // The path is trimmed, while the script text is kept as returned.
                var scriptModification = new ScriptModification(new NewScriptData(setText,
                    pathOnly.Trim(), null));
                ticket?.ScriptModifications.Add(scriptModification);
            }
            #endregion

            #region Old Format Below


            if (scriptAssignments.Count == 0) {
                #region replaceScripts

                var replacePattern = NimbleConvention.ReplaceScriptPattern;
                // In this pattern, group 1 is the script text and group 2 is the target path.
                var replaceMatches = Regex.Matches(metaDataSection, replacePattern, regexOptions);

                foreach (Match match in replaceMatches) {
                    var setText = match.Groups[1].Value;
                    var path = match.Groups[2].Value;

                    var scriptModification = new ScriptModification(new NewScriptData(setText,
                        path.Trim(), null));

                    // With a null ticket, the match is parsed but nothing is recorded.
                    ticket?.ScriptModifications.Add(scriptModification);
                }

                #endregion
            }

            #endregion

            return scriptAssignments;
        }
    }
}
