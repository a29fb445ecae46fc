/*
 * Turns the project builder response text into NimbleActions, and separately wraps pending script
 * modifications as actions. BuildActions strips comments and splits the text into one block per
 * registry match. It separates each block into a command header and a body, parses them into an
 * ObjectModificationExe with its assignments, and adds header-only component settings as a
 * fallback. The modifications are ordered so that parents come before their children, and each is
 * then wrapped as an action. BuildScriptActions skips script modifications already referenced by
 * existing actions and chooses CREATE or MODIFY from whether the script file has text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ElvoLia;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using Execution;
using AnimatorExport;
using App.Factories;
using Localization;
using TicketProcessing;

namespace App.AssetPaths
{
    /// <summary>
    /// Builds ticket actions from the project builder response and from pending script modifications.
    /// </summary>
    internal static class TicketActionBuilder
    {
		internal static List<NimbleAction> BuildActions(TicketProcessData data)
		{
			// Collects one modification per registry match whose index is not blank.
			var outbound = new List<IObjectLocator>();

			if (data == null || string.IsNullOrWhiteSpace(data.ProjectBuilderResponse))
			{
				return new List<NimbleAction>();
			}

        // Comments are removed before matching, so commented-out commands produce no registry
        // matches.
        foreach (var (registryIndex, rawLine) in FindRegistryMatches(StripComments(data.ProjectBuilderResponse)))
        {
            var trimmedIndex = registryIndex?.Trim();
            if (string.IsNullOrEmpty(trimmedIndex))
            {
                continue;
            }

            var payload = rawLine ?? string.Empty;

            ExtractHeader(payload, out var commandHeader, out var body);

            // A tag value in the header overrides the registry index as the target id.
            var targetId = AssignmentParser.ExtractTagValue(commandHeader) ?? trimmedIndex;

                var targetObject = data.Ticket.registry.FindGameObject(targetId, Direction.Neutral);
                var operationType = OperationTypeParser.ParseOperation(commandHeader, targetObject);
                var definitions = AssignmentParser.BuildScriptAssignments(data.Ticket, body ?? string.Empty) ?? new List<IModificationHandler>();

                // Runs after the body has been parsed, and TryAppendComponentProperty skips names
                // already present, so values from the body take precedence over header values.
                ApplyFallbackComponentAssignments(commandHeader, definitions);

                // A delete is upgraded when any component assignment refers to a block that has
                // already been cut into target objects.
                if (operationType == OperationType.DELETE && HasBlocksPendingCut(definitions, data.Ticket.registry))
                {
                    operationType = OperationType.DELETE_AFTER_CUT;
                }

                var objectSettings = ObjectSettings.ParseSettings(commandHeader);

                var objectModification = new ObjectModificationExe(
                    targetId,
                    objectSettings,
                    operationType
                );

                if (definitions.Count > 0)
                {
                    foreach (var definition in definitions)
                    {
                        objectModification.AddAssignment(definition);
                    }
                }

                outbound.Add(objectModification);
            }

            // Parents are placed before children so that a child's parent is handled earlier in
            // the action list.
            outbound = OrderModifications(outbound);
            return CreateActions(outbound, data);
        }

        /// <summary>
        /// Only considers ComponentAssignments that add or keep a component named RR(). Among their
        /// iD() or Rr() properties, it returns true at the first non-blank value whose registry
        /// block has a non-empty CutIntoTargetObjects.
        /// </summary>
        private static bool HasBlocksPendingCut(List<IModificationHandler> definitions, NimbleRegistry registry)
        {
            if (definitions == null || definitions.Count == 0)
            {
                return false;
            }

            for (var i = 0; i < definitions.Count; i++)
            {
                if (!(definitions[i] is ComponentAssignment componentAssignment))
                {
                    continue;
                }

                if (componentAssignment.RemoveComponent)
                {
                    continue;
                }

                if (!componentAssignment.Name.Equals(StringTable.RR(), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                for (var propIndex = 0; propIndex < componentAssignment.PropertyNames.Count; propIndex++)
                {
                    // Names and values are parallel lists; any names without a matching value end
                    // the scan.
                    if (propIndex >= componentAssignment.PropertyValues.Count)
                    {
                        break;
                    }

                    var propName = componentAssignment.PropertyNames[propIndex];
                    if (!propName.Equals(StringTable.iD(), StringComparison.OrdinalIgnoreCase) &&
                        !propName.Equals(StringTable.Rr(), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    var blockIndex = componentAssignment.PropertyValues[propIndex]?.Trim();
                    if (string.IsNullOrWhiteSpace(blockIndex))
                    {
                        continue;
                    }

                    if (!registry.TryGetBlock(blockIndex, out var block))
                    {
                        continue;
                    }

                    if (block != null && block.CutIntoTargetObjects != null && block.CutIntoTargetObjects.Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each match's block runs from the line after the match to the start of the next match, or
        /// to the end of the text. For example, if a match spans indices 0 to 4, the next newline
        /// is at 7 and the next match starts at 20, the block is characters 8 to 19, trimmed.
        /// </summary>
        private static List<(string Registry, string Block)> FindRegistryMatches(string response)
        {
            var results = new List<(string Registry, string Block)>();
            if (string.IsNullOrWhiteSpace(response))
            {
                return results;
            }

            var regex = new Regex(StringTable.RS(), RegexOptions.CultureInvariant);
            var matches = regex.Matches(response);

            for (var i = 0; i < matches.Count; i++)
            {
                var match = matches[i];
                var registry = match.Groups[StringTable.Rs()].Value.Trim();
                // A skipped match still ends the previous block, because blockEnd below uses the
                // next match regardless of its group value.
                if (string.IsNullOrWhiteSpace(registry))
                {
                    continue;
                }

                var lineEnd = response.IndexOf('\n', match.Index + match.Length);
                var payloadStart = lineEnd == -1 ? response.Length : lineEnd + 1;
                var blockEnd = i + 1 < matches.Count ? matches[i + 1].Index : response.Length;

                // When the next match begins on the same line, the line end lies past it; clamping
                // yields an empty block instead of a negative length.
                if (payloadStart > blockEnd)
                {
                    payloadStart = blockEnd;
                }

                var block = response.Substring(payloadStart, blockEnd - payloadStart).Trim();
                results.Add((registry, block));
            }

            return results;
        }

        /// <summary>
        /// Removes block comments (<c>/* ... */</c>) and single-line comments from the supplied text,
        /// keeping newline characters; line comment markers inside quoted text are kept.
        /// </summary>
        private static string StripComments(string raw)
        {
            if (string.IsNullOrEmpty(raw))
            {
                return raw;
            }

            // Block comments go first so that a comment spanning lines is removed before the text
            // is split into lines, and "//" inside one cannot cut a line.
            raw = RemoveBlockComments(raw);

            var builder = new StringBuilder(raw.Length);
            int cursor = 0;
            var length = raw.Length;

            while (cursor < length)
            {
                int lineStart = cursor;
                while (cursor < length && raw[cursor] != '\r' && raw[cursor] != '\n')
                {
                    cursor++;
                }

                int lineEnd = cursor;
                string line = raw.Substring(lineStart, lineEnd - lineStart);
                builder.Append(RemoveLineComment(line));

                // The original line breaks are copied unchanged, whether "\r\n", a lone "\r" or
                // "\n", so the line count stays the same.
                if (cursor < length)
                {
                    if (raw[cursor] == '\r')
                    {
                        builder.Append('\r');
                        cursor++;

                        if (cursor < length && raw[cursor] == '\n')
                        {
                            builder.Append('\n');
                            cursor++;
                        }
                    }
                    else
                    {
                        builder.Append('\n');
                        cursor++;
                    }
                }
            }

            return builder.ToString();
        }

        private static string RemoveBlockComments(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }

            var builder = new StringBuilder(source.Length);
            bool insideBlock = false;

            for (int i = 0; i < source.Length; i++)
            {
                char current = source[i];
                char next = i + 1 < source.Length ? source[i + 1] : '\0';

                if (!insideBlock)
                {
                    if (current == '/' && next == '*')
                    {
                        insideBlock = true;
                        i++; // skip the '*'
                    }
                    else
                    {
                        builder.Append(current);
                    }
                }
                else
                {
                    if (current == '*' && next == '/')
                    {
                        insideBlock = false;
                        i++; // skip the '/'
                    }
                    else if (current == '\r' || current == '\n')
                    {
                        // Line breaks inside a comment are kept so the lines that follow keep
                        // their positions.
                        builder.Append(current);
                    }
                    // all other block comment characters are discarded
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Tracks single- or double-quoted text, with backslash escapes inside it. The first "//"
        /// outside quotes cuts the line, and trailing whitespace is trimmed. On a line with an
        /// unclosed quote, nothing after that quote is cut.
        /// </summary>
        private static string RemoveLineComment(string line)
        {
            bool inString = false;
            bool escapeNext = false;
            char quoteChar = '\0';

            for (int i = 0; i < line.Length; i++)
            {
                char current = line[i];

                if (escapeNext)
                {
                    escapeNext = false;
                    continue;
                }

                if (inString)
                {
                    if (current == '\\')
                    {
                        escapeNext = true;
                    }
                    else if (current == quoteChar)
                    {
                        inString = false;
                    }

                    continue;
                }

                if (current == '"' || current == '\'')
                {
                    inString = true;
                    quoteChar = current;
                    continue;
                }

                if (current == '/' && i + 1 < line.Length && line[i + 1] == '/')
                {
                    return line.Substring(0, i).TrimEnd();
                }
            }

            return line;
        }

        /// <summary>
        /// The header is the text before the RT() match, and the body starts on the line after the
        /// match, so the rest of the matched line is dropped. Without a match, the whole payload is
        /// the header and the body is empty.
        /// </summary>
        private static void ExtractHeader(string payload, out string header, out string body)
        {
            if (payload == null)
            {
                payload = string.Empty;
            }

            var match = Regex.Match(payload, StringTable.RT(), RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                header = payload.Trim();
                body = string.Empty;
                return;
            }

            var lineEnd = payload.IndexOf('\n', match.Index + match.Length);
            var bodyStart = lineEnd == -1 ? payload.Length : lineEnd + 1;

            header = payload.Substring(0, match.Index).Trim();
            body = payload.Substring(bodyStart).Trim();
        }

        private static void ApplyFallbackComponentAssignments(string commandHeader, List<IModificationHandler> definitions)
        {
            if (string.IsNullOrWhiteSpace(commandHeader) || definitions == null)
            {
                return;
            }

            var commandRegex = new Regex(StringTable.ot(), RegexOptions.CultureInvariant | RegexOptions.Multiline);
            string parentIndex = null;
            string orderIndex = null;
            string targetComponent = null;

            foreach (Match match in commandRegex.Matches(commandHeader))
            {
                // Keys are lowercased before comparison, so a key only matches a table value that
                // is itself lowercase. A key that appears more than once keeps its last value.
                var key = match.Groups[StringTable.OP()].Value.Trim().ToLowerInvariant();
                var value = match.Groups[StringTable.Op()].Value.Trim().Trim('"', '\'');

                if (key == StringTable.oh())
                {
                    parentIndex = value;
                }
                else if (key == StringTable.oi())
                {
                    orderIndex = value;
                }
                else if (key == StringTable.Rt())
                {
                    targetComponent = value;
                }
            }

            if (string.IsNullOrWhiteSpace(parentIndex) &&
                string.IsNullOrWhiteSpace(orderIndex) &&
                string.IsNullOrWhiteSpace(targetComponent))
            {
                return;
            }

            // Reuses the first Cm() assignment that does not remove the component, or adds a new
            // empty one, so the header values join any that came from the body.
            var targetAssignment = definitions
                .OfType<ComponentAssignment>()
                .FirstOrDefault(ca => !ca.RemoveComponent && ca.Name.Equals(StringTable.Cm(), StringComparison.OrdinalIgnoreCase));

            if (targetAssignment == null)
            {
                targetAssignment = new ComponentAssignment
                {
                    Name = StringTable.Cm(),
                    RemoveComponent = false,
                    NewComponentAdded = false,
                    PropertyNames = new List<string>(),
                    PropertyValues = new List<string>()
                };
                definitions.Add(targetAssignment);
            }

            TryAppendComponentProperty(targetAssignment, StringTable.oh(), parentIndex);
            TryAppendComponentProperty(targetAssignment, StringTable.oi(), orderIndex);
            TryAppendComponentProperty(targetAssignment, StringTable.Rt(), targetComponent);
        }

        /// <summary>
        /// Skips blank values and names already present, compared without case. The duplicate check
        /// uses the name before ApplyTypeReplacement, which may change both the name and the value
        /// that are appended.
        /// </summary>
        private static void TryAppendComponentProperty(ComponentAssignment componentAssignment, string propertyName, string propertyValueRaw)
        {
            if (componentAssignment == null || string.IsNullOrWhiteSpace(propertyValueRaw))
            {
                return;
            }

            if (componentAssignment.PropertyNames.FindIndex(p => p.Equals(propertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                return;
            }

            string actualPropertyName = propertyName;
            string propertyValue = propertyValueRaw.Trim();

            TicketTextHelpers.ApplyTypeReplacement(
                ref propertyValue,
                ref actualPropertyName,
                null,
                StringTable.Cm()
            );

            componentAssignment.PropertyNames.Add(actualPropertyName);
            componentAssignment.PropertyValues.Add(propertyValue);
        }

        /// <summary>
        /// Sorts modifications by how deep their parent chain is within this batch, keeping the
        /// original order on ties. Other commands are appended afterward. Parent ids not in the
        /// batch count as depth 0, and with duplicate target ids the last one wins the lookup.
        /// </summary>
        internal static List<IObjectLocator> OrderModifications(List<IObjectLocator> commands)
        {
            if (commands == null || commands.Count == 0)
            {
                return commands;
            }

            var modifications = commands.OfType<ObjectModificationExe>().ToList();
            // Except uses set semantics, so repeated entries among the other commands collapse
            // into one.
            var others = commands.Except(modifications).ToList();

            var byId = new Dictionary<string, ObjectModificationExe>(StringComparer.Ordinal);
            for (int i = 0; i < modifications.Count; i++)
            {
                var mod = modifications[i];
                if (!string.IsNullOrEmpty(mod.TargetObjectId))
                {
                    byId[mod.TargetObjectId] = mod;
                }
            }

            var depthCache = new Dictionary<string, int>(StringComparer.Ordinal);

            int ResolveDepth(ObjectModificationExe mod, HashSet<string> resolving)
            {
                if (mod == null || string.IsNullOrEmpty(mod.TargetObjectId))
                {
                    return 0;
                }

                if (depthCache.TryGetValue(mod.TargetObjectId, out int cached))
                {
                    return cached;
                }

                // Breaks parent cycles. With A parented to B and B parented to A, resolving A
                // reaches B, B sees A still resolving and takes 0, so B is 1 and A is 2.
                if (resolving.Contains(mod.TargetObjectId))
                {
                    return 0;
                }

                resolving.Add(mod.TargetObjectId);

                int computed = 0;
                var parentId = mod.ObjectSettings?.ParentID;
                if (!string.IsNullOrEmpty(parentId) && byId.TryGetValue(parentId, out var parent))
                {
                    computed = 1 + ResolveDepth(parent, resolving);
                }

                resolving.Remove(mod.TargetObjectId);
                depthCache[mod.TargetObjectId] = computed;
                return computed;
            }

            // Example: A has no parent, B is parented to A, and C is parented to B, giving depths
            // 0, 1 and 2 in that order.
            var ordered = modifications
                .Select((mod, index) => new { Modification = mod, Index = index, Depth = ResolveDepth(mod, new HashSet<string>()) })
                .OrderBy(entry => entry.Depth)
                .ThenBy(entry => entry.Index)
                .Select(entry => (IObjectLocator)entry.Modification)
                .ToList();

            ordered.AddRange(others);
            return ordered;
        }

        /// <summary>
        /// Gathers the script modification ids already used by the ticket's actions. Every other
        /// non-null modification gets an action, with MODIFY when ReadFileText returns text and
        /// CREATE when it returns null or empty.
        /// </summary>
        internal static List<NimbleAction> BuildScriptActions(Ticket ticket, AssetPathManager assetPaths)
        {
            var scriptIds = new HashSet<string>(StringComparer.Ordinal);

            foreach (var nimbleActions in ticket.Actions)
            {
                var mod = nimbleActions?.Exe;
                if (mod != null)
                {
                    CollectScriptModificationIds(mod, scriptIds);
                }
            }

            var outbound = new List<NimbleAction>();

            if (ticket.ScriptModifications != null)
            {
                foreach (var scriptMod in ticket.ScriptModifications)
                {
                    if (scriptMod == null || scriptIds.Contains(scriptMod.ScriptModificationId))
                    {
                        continue;
                    }

                    var existingScript = assetPaths.ReadFileText(scriptMod.ScriptName, null);
                    var shouldUpdate = !string.IsNullOrEmpty(existingScript);
                    var operationType = shouldUpdate ? OperationType.MODIFY : OperationType.CREATE;

                    var wrapper = new ScriptModificationExe(operationType, scriptMod);
                    var actionLabel = TicketActionLabels.BuildActionLabel(ticket, wrapper);
                    outbound.Add(new NimbleAction(actionLabel, StringTable.o(), wrapper));
                }
            }

            return outbound;
        }

        /// <summary>
        /// Collects the non-empty ids of script assignments on the given command; any other kind of
        /// command contributes nothing.
        /// </summary>
        private static void CollectScriptModificationIds(IObjectLocator command, HashSet<string> identifiers)
        {
            if (command == null || identifiers == null)
            {
                return;
            }

            var stack = new Stack<IObjectLocator>();
            stack.Push(command);

            while (stack.Count > 0)
            {
                if (stack.Pop() is not ObjectModificationExe objectMod)
                {
                    continue;
                }

                foreach (var component in objectMod.NimbleAssignments)
                {
                    if (component is ScriptAssignment scriptAssignment && !string.IsNullOrEmpty(scriptAssignment.ScriptModificationId))
                    {
                        identifiers.Add(scriptAssignment.ScriptModificationId);
                    }
                }
            }
        }

		/// <summary>
		/// Builds each action independently; a command whose construction throws is logged and
		/// skipped so the rest still produce actions.
		/// </summary>
		internal static List<NimbleAction> CreateActions(List<IObjectLocator> commands, TicketProcessData data)
		{
			var results = new List<NimbleAction>();

			if (commands == null || commands.Count == 0)
			{
				return results;
			}

			foreach (var command in commands)
			{
				try
				{
					var outboundAction = CreateAction(data.Ticket, command);
					if (outboundAction != null)
					{
						results.Add(outboundAction);
					}
				}
				catch (Exception ex)
				{
					Logger.LogUnityError(StringTable.RU() + ex.Message);
				}
			}

			return results;
		}

		/// <summary>
		/// Every action built here uses the same o() type string as the script actions.
		/// </summary>
		private static NimbleAction CreateAction(Ticket ticket, IObjectLocator command)
		{
			var actionType = StringTable.o();
			return new NimbleAction(TicketActionLabels.BuildActionLabel(ticket, command), actionType, command);
		}
    }
}
