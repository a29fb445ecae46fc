/*
 * Converts JSON search commands into argument objects along two paths: scene search
 * (DeserializeSearchRequest, then ToSearchArguments) and file search
 * (DeserializeFilesSearchRequest, then ToFilesSearchArguments). Each deserialize step checks the
 * command name before the matching conversion reads the filters, applies defaults and validates
 * values. Private helpers decode the optional bounds box, the component include filters, fields
 * that may be a single string or a list, and the file include flags. Invalid input is reported as
 * an ArgumentException naming the command.
 */
namespace App.Factories
{
    using System;
    using System.Collections.Generic;
    using App.Config;
    using Execution;
    using Localization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ElvoLia;
    using ElvoLia.Interactors.Commands;
    using TicketProcessing;
    using UnityEngine;

    /// <summary>
    /// Parses scene search and file search commands into search arguments.
    /// </summary>
    internal static class SearchArgumentParser
    {
        #region Internal Methods

        /// <summary>
        /// Rejects a null envelope (such as the literal null) and any command name that differs
        /// ordinally from the expected one.
        /// </summary>
        internal static CommandEnvelope DeserializeSearchRequest(string json, string commandName)
        {
            CommandEnvelope envelope = JsonConvert.DeserializeObject<CommandEnvelope>(json);

            if (envelope is null)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.PayloadMissingSuffix());
            }

            if (!string.Equals(envelope.Command, commandName, StringComparison.Ordinal))
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.CommandMismatchInfix()
                                            + commandName + StringTable.CommandMismatchSuffix());
            }

            return envelope;
        }

        internal static SearchArguments ToSearchArguments(CommandEnvelope envelope, string commandName)
        {
            CommandParameters parameters = envelope.Params;
            SearchFilters filters = parameters?.Filters;

            // Defaults to 2 when filters or the value are absent. Zero is allowed and only
            // negatives are rejected. This check runs before bounds decoding, so a payload with
            // both faults reports the decimals error.
            int floatDecimals = filters?.FloatDecimals ?? 2;
            if (floatDecimals < 0)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.FloatDecimalsMustBeNonNegativeSuffix());
            }

            // Can throw for an unsupported command or malformed vectors; returns null when there
            // is no usable box.
            SearchBoundsArguments bounds = DecodeBounds(filters?.Bounds, commandName);
            List<string> queries = filters?.Queries ?? new List<string>();
            List<string> searchUnder = ParseStringList(filters?.SearchUnder);
            // A depth of -1 is used when none is given. No range check is applied here.
            int maxDepth = filters?.MaxDepth ?? -1;

            // Targets are copied into a new list when present and stay null when absent.
            return new SearchArguments(queries,
                                       searchUnder,
                                       maxDepth,
                                       floatDecimals,
                                       bounds,
                                       parameters?.Targets is null ? null : new List<string>(parameters.Targets),
                                       DecodeInclude(parameters?.Include));
        }

        /// <summary>
        /// Follows the same checks as DeserializeSearchRequest, but for the file-search request
        /// type.
        /// </summary>
        internal static TicketProcessing.CommandRequest DeserializeFilesSearchRequest(string json, string commandName)
        {
            TicketProcessing.CommandRequest request = JsonConvert.DeserializeObject<TicketProcessing.CommandRequest>(json);

            if (request is null)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.PayloadMissingSuffix());
            }

            if (!string.Equals(request.Command, commandName, StringComparison.Ordinal))
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.CommandMismatchInfix()
                                            + commandName + StringTable.CommandMismatchSuffix());
            }

            return request;
        }

        internal static FilesSearchArguments ToFilesSearchArguments(TicketProcessing.CommandRequest request, string commandName)
        {
            RequestParameters parameters = request.Params;
            FileSearchFilters filters = parameters?.Filters;

            int maxDepth = filters?.MaxDepth ?? -1;
            // Results default to 75. Neither maxDepth nor maxResults is range-checked here.
            int maxResults = filters?.MaxResults ?? 75;

            // Queries are passed through uncopied and may be null if the filters omit them.
            // Targets default to an empty list, unlike scene search, which keeps them null.
            return new FilesSearchArguments(filters is null ? new List<string>() : filters.Queries,
                                            ParseStringList(filters?.SearchUnder),
                                            maxDepth,
                                            ArgumentNormalizer.NormalizeResourcePaths(filters?.Extensions),
                                            parameters?.Targets is null ? new List<string>() : new List<string>(parameters.Targets),
                                            DecodeFilesInclude(parameters?.Include),
                                            maxResults);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A null node means no spatial constraint. A bounds node is accepted only for the command
        /// whose name equals StringTable.BoundsCommandName(); any other command that sends one
        /// fails.
        /// </summary>
        private static SearchBoundsArguments DecodeBounds(SearchBounds boundsNode, string commandName)
        {
            if (boundsNode is null)
            {
                return null!;
            }

            if (!string.Equals(commandName, StringTable.BoundsCommandName(), StringComparison.Ordinal))
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.BoundsNotSupportedSuffix());
            }

            // Center and size get separate error messages so the caller can tell which vector was
            // malformed.
            Vector3 center = ParseVector3(boundsNode.Center, StringTable.CommandErrorPrefix() + commandName + StringTable.BoundsCenterInvalidSuffix());
            Vector3 size = ParseVector3(boundsNode.Size, StringTable.CommandErrorPrefix() + commandName + StringTable.BoundsSizeInvalidSuffix());
            // Only negative components are rejected. Zero is allowed, so a flat box such as size
            // [4,0,4] passes.
            if (size.x < 0f || size.y < 0f || size.z < 0f)
            {
                throw new ArgumentException(StringTable.CommandErrorPrefix() + commandName + StringTable.BoundsSizeNegativeSuffix());
            }

            // Both vectors being zero, including when both lists were omitted (ParseVector3
            // returns zero for those), counts as no bounds. A center of [0,0,0] with a size of
            // [1,1,1] still yields a box.
            if (center == Vector3.zero && size == Vector3.zero)
            {
                return null!;
            }

            return new SearchBoundsArguments(center, size);
        }

        private static Vector3 ParseVector3(List<float> values, string errorMessage)
        {
            // A missing or empty list becomes the zero vector rather than an error. Otherwise
            // exactly three finite values are required, so [1,2] or [1,NaN,3] throw the supplied
            // message.
            if (values is null || values.Count == 0)
            {
                return Vector3.zero;
            }

            if (values.Count != 3)
            {
                throw new ArgumentException(errorMessage);
            }

            if (!IsFinite(values[0]) || !IsFinite(values[1]) || !IsFinite(values[2]))
            {
                throw new ArgumentException(errorMessage);
            }

            return new Vector3(values[0], values[1], values[2]);
        }

        /// <summary>
        /// Excludes NaN as well as positive and negative infinity.
        /// </summary>
        private static bool IsFinite(float value)
        {
            return !float.IsNaN(value) && !float.IsInfinity(value);
        }

        private static SearchIncludeArguments DecodeInclude(IncludeOptions includeNode)
        {
            // No include node means no include arguments. Settings are copied when present, and
            // component filters come from ConvertTypeFilters.
            if (includeNode is null)
            {
                return null!;
            }

            SerializableDictionary<string, List<string>> customComponentSubstringFilters
                = ConvertTypeFilters(includeNode.Components);

            return new SearchIncludeArguments(includeNode.Settings is null
                                                ? null!
                                                : new List<string>(includeNode.Settings),
                                              customComponentSubstringFilters);
        }

        private static SerializableDictionary<string, List<string>> ConvertTypeFilters(ComponentSelection customComponents)
        {
            // Returns null when there is no explicit component list. Otherwise the result is keyed
            // by component name.
            if (customComponents?.Explicit is null)
            {
                return null!;
            }

            SerializableDictionary<string, List<string>> result = new ();

            foreach (ExplicitComponent component in customComponents.Explicit)
            {
                // Entries that share a name are merged by AddTypeFilters rather than overwritten.
                AddTypeFilters(result, component?.Name, component?.Values);
            }

            return result;
        }

        private static void AddTypeFilters(
            SerializableDictionary<string, List<string>> target, string customComponentName,
            List<string> substringNeedles)
        {
            // Skips null or empty names. A null entry in the list also lands here, because
            // component?.Name is null.
            if (target is null || string.IsNullOrEmpty(customComponentName))
            {
                return;
            }

            // The first entry for a name, or one previously stored as null, stores a copy of its
            // values, which may itself be null. Later entries append. For example, {A:[x]},{A:[y]}
            // gives A:[x,y]; {A:null},{A:[y]} gives A:[y]; {A:[x]},{A:null} keeps A:[x].
            if (!target.TryGetValue(customComponentName, out List<string> existing)
                || existing is null)
            {
                target[customComponentName] = substringNeedles is null
                                    ? null!
                                    : new List<string>(substringNeedles);
                return;
            }

            if (substringNeedles is null)
            {
                return;
            }

            for (int index = 0; index < substringNeedles.Count; index++)
            {
                existing.Add(substringNeedles[index]);
            }
        }

        /// <summary>
        /// Accepts a missing or null token (giving an empty list), a single string, or a list. For
        /// example, "Assets" becomes ["Assets"].
        /// </summary>
        private static List<string> ParseStringList(JToken token)
        {
            if (token is null || token.Type == JTokenType.Null)
            {
                return new List<string>();
            }

            if (token.Type == JTokenType.String)
            {
                return new List<string> { token.Value<string>() };
            }

            // Any other token is converted with ToObject, so ["A","B"] yields both entries.
            return token.ToObject<List<string>>();
        }

        private static FilesSearchIncludeArguments DecodeFilesInclude(IncludeFlags includeFlags)
        {
            // Missing flags produce an include with every option off.
            if (includeFlags is null)
            {
                return new FilesSearchIncludeArguments(false, false, false);
            }

            // Each nullable flag falls back to false on its own, so {Path:true} gives true, false,
            // false.
            return new FilesSearchIncludeArguments(includeFlags.Path.GetValueOrDefault(),
                                                   includeFlags.Size.GetValueOrDefault(),
                                                   includeFlags.LineCount.GetValueOrDefault());
        }

        #endregion
    }
}
