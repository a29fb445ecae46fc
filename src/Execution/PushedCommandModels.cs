/*
 * Defines command shapes in two namespaces. In Execution, an envelope names a command and its
 * parameters. The parameters hold search filters (one query or several, a search root as raw JSON,
 * depth and decimal limits, and bounds as center and size lists), target names, and include
 * options that pick settings and explicit components with chosen values. They may also hold a
 * result context with a name, a collapse flag and an id. TicketProcessing repeats this layout for
 * file searches, with result and extension limits and path, size and line-count flags, and reuses
 * Execution.CommandContext for its result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Execution
{
    internal class CommandEnvelope
    {
        [JsonProperty("command")]
        internal string Command;

        [JsonProperty("params")]
        internal CommandParameters Params;

        /// <summary>
        /// The same context type can sit on the envelope or inside params, and both are omitted
        /// when null.
        /// </summary>
        [JsonProperty("result", NullValueHandling = NullValueHandling.Ignore)]
        internal CommandContext Result;
    }

    internal class CommandContext
    {
        [JsonProperty("contextName", NullValueHandling = NullValueHandling.Ignore)]
        internal string ContextName;

        /// <summary>
        /// DefaultValueHandling.Ignore drops this key when it is false, so only a true flag appears
        /// in the JSON.
        /// </summary>
        [JsonProperty("collapseContext", DefaultValueHandling = DefaultValueHandling.Ignore)]
        internal bool CollapseContext;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        internal string Id;
    }

    internal class CommandParameters
    {
        [JsonProperty("filters")]
        internal SearchFilters Filters;

        [JsonProperty("targets")]
        internal System.Collections.Generic.List<string> Targets;

        [JsonProperty("include")]
        internal IncludeOptions Include;

        [JsonProperty("result", NullValueHandling = NullValueHandling.Ignore)]
        internal CommandContext Result;
    }

    internal class SearchFilters
    {
        [JsonProperty("query", NullValueHandling = NullValueHandling.Ignore)]
        internal string Query;

        [JsonProperty("queries", NullValueHandling = NullValueHandling.Ignore)]
        internal System.Collections.Generic.List<string> Queries;

        /// <summary>
        /// Kept as a JToken, so the search root can be any JSON value without a fixed C# type.
        /// </summary>
        [JsonProperty("search_under", NullValueHandling = NullValueHandling.Ignore)]
        internal JToken SearchUnder;

        /// <summary>
        /// Nullable with no ignore setting, so an unset limit is written as null rather than
        /// omitted, unlike the query fields above.
        /// </summary>
        [JsonProperty("max_depth")]
        internal int? MaxDepth;

        [JsonProperty("float_decimals")]
        internal int? FloatDecimals;

        [JsonProperty("bounds", NullValueHandling = NullValueHandling.Ignore)]
        internal SearchBounds Bounds;
    }

    internal class SearchBounds
    {
        /// <summary>
        /// Plain float lists, so their length is whatever the JSON holds.
        /// </summary>
        [JsonProperty("center")]
        internal System.Collections.Generic.List<float> Center;

        [JsonProperty("size")]
        internal System.Collections.Generic.List<float> Size;
    }

    internal class IncludeOptions
    {
        [JsonProperty("settings", NullValueHandling = NullValueHandling.Ignore)]
        internal System.Collections.Generic.List<string> Settings;

        [JsonProperty("components")]
        internal ComponentSelection Components;
    }

    internal class ComponentSelection
    {
        [JsonProperty("explicit")]
        internal System.Collections.Generic.List<ExplicitComponent> Explicit;
    }

    internal class ExplicitComponent
    {
        [JsonProperty("name")]
        internal string Name;

        [JsonProperty("values")]
        internal System.Collections.Generic.List<string> Values;
    }
}

namespace TicketProcessing {
    /// <summary>
    /// Has the same command and params layout as Execution.CommandEnvelope, but no top-level
    /// result.
    /// </summary>
    internal class CommandRequest
    {
        [JsonProperty("command")]
        internal string Command;

        [JsonProperty("params")]
        internal RequestParameters Params;
    }

    internal class RequestParameters
    {
        [JsonProperty("filters")]
        internal FileSearchFilters Filters;

        [JsonProperty("targets")]
        internal System.Collections.Generic.List<string> Targets;

        [JsonProperty("include")]
        internal IncludeFlags Include;

        /// <summary>
        /// Unlike Execution's parameters, this result key is written even when it is null.
        /// </summary>
        [JsonProperty("result")]
        internal Execution.CommandContext Result;
    }

    internal class FileSearchFilters
    {
        [JsonProperty("queries")]
        internal System.Collections.Generic.List<string> Queries;

        [JsonProperty("search_under")]
        internal JToken SearchUnder;

        [JsonProperty("max_depth")]
        internal int? MaxDepth;

        [JsonProperty("max_results")]
        internal int? MaxResults;

        [JsonProperty("extensions")]
        internal System.Collections.Generic.List<string> Extensions;
    }

    internal class IncludeFlags
    {
        /// <summary>
        /// Nullable booleans let each flag be true, false or null, and unset flags are written as
        /// null.
        /// </summary>
        [JsonProperty("path")]
        internal bool? Path;

        [JsonProperty("size")]
        internal bool? Size;

        [JsonProperty("line_count")]
        internal bool? LineCount;
    }
}
