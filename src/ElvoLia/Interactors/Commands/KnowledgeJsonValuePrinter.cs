using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Writes a known value under its key only when it is switched on, so unset settings leave no
    /// trace in the JSON.
    /// </summary>
    internal static class KnowledgeJsonValuePrinter
    {
        internal static void AddKnownValue(JObject json, string key, IntOverride value)
        {
            if (value != null && value.Enabled)
                json[key] = value.Value;
        }

        internal static void AddKnownValue(JObject json, string key, StringC value)
        {
            if (value != null && value.Enabled)
                json[key] = value.Value ?? string.Empty;
        }

        internal static void AddKnownValue(JObject json, string key, BoolC value)
        {
            if (value != null && value.Enabled)
                json[key] = value.Value;
        }
    }
}
