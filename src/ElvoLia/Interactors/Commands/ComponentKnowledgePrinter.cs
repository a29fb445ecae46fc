using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Prints a component record as "Name[Index]: key = value, ..." or as a JSON object; a
    /// component with no values prints its name alone.
    /// </summary>
    internal static class ComponentKnowledgePrinter
    {
        internal static string PrintDataReadable(ComponentKnowledge componentKnowledge)
        {
            if (componentKnowledge == null)
            {
                return string.Empty;
            }

            string header = componentKnowledge.Index > 0
                ? componentKnowledge.Name + "[" + componentKnowledge.Index + "]"
                : componentKnowledge.Name;
            if (componentKnowledge.Values == null || componentKnowledge.Values.Count == 0)
            {
                return header;
            }

            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> entry in componentKnowledge.Values)
            {
                parts.Add(entry.Key + " = " + FormatValue(entry.Value));
            }
            return header + ": " + string.Join(", ", parts);
        }

        internal static JObject BuildDataJSON(ComponentKnowledge componentKnowledge)
        {
            JObject json = new JObject();
            if (componentKnowledge == null || string.IsNullOrEmpty(componentKnowledge.Name))
            {
                return json;
            }

            json["type"] = componentKnowledge.Name;
            if (componentKnowledge.Index > 0)
            {
                json["index"] = componentKnowledge.Index;
            }

            JObject values = new JObject();
            if (componentKnowledge.Values != null)
            {
                foreach (KeyValuePair<string, object> entry in componentKnowledge.Values)
                {
                    values[entry.Key] = entry.Value == null ? JValue.CreateNull() : JToken.FromObject(entry.Value);
                }
            }
            json["values"] = values;
            return json;
        }

        private static string FormatValue(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case JToken token:
                    return token.ToString(Newtonsoft.Json.Formatting.None);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
