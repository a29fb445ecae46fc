using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Prints a component record as "Name (Member = value, ...)" and as JSON with its name, index
    /// and values; the index shows only from the second component of a type on.
    /// </summary>
    internal static class ComponentKnowledgePrinter
    {
        internal static string PrintDataReadable(ComponentKnowledge componentKnowledge, ContextGroupRenderingSettings settings = null)
        {
            if (componentKnowledge == null)
            {
                return string.Empty;
            }

            if (settings == null)
            {
                settings = new ContextGroupRenderingSettings();
            }

            string name = string.IsNullOrEmpty(componentKnowledge.Name) ? "(unnamed)" : componentKnowledge.Name;
            if (componentKnowledge.Index > 0)
            {
                name = name + "[" + componentKnowledge.Index + "]";
            }

            if (componentKnowledge.Values == null || componentKnowledge.Values.Count == 0)
            {
                return name;
            }

            List<string> values = new List<string>(componentKnowledge.Values.Count);
            foreach (KeyValuePair<string, object> entry in componentKnowledge.Values)
            {
                values.Add(entry.Key + " = " + PrintValue(entry.Value, settings));
            }

            return name + " (" + string.Join(", ", values) + ")";
        }

        internal static JObject BuildDataJSON(ComponentKnowledge componentKnowledge)
        {
            JObject json = new JObject();
            if (componentKnowledge == null)
            {
                return json;
            }

            if (!string.IsNullOrEmpty(componentKnowledge.Name))
            {
                json["name"] = componentKnowledge.Name;
            }

            if (componentKnowledge.Index > 0)
            {
                json["index"] = componentKnowledge.Index;
            }

            if (componentKnowledge.Values != null && componentKnowledge.Values.Count > 0)
            {
                JObject values = new JObject();
                foreach (KeyValuePair<string, object> entry in componentKnowledge.Values)
                {
                    values[entry.Key] = entry.Value == null ? JValue.CreateNull() : JToken.FromObject(entry.Value);
                }
                json["values"] = values;
            }

            return json;
        }

        /// <summary>Floats with the group's decimals, an empty string as "", null as null.</summary>
        private static string PrintValue(object value, ContextGroupRenderingSettings settings)
        {
            if (value == null)
            {
                return "null";
            }

            if (value is float f)
            {
                return ContextGroupRenderingSettings.FormatFloat(f, settings.FloatDecimals);
            }

            if (value is double d)
            {
                return ContextGroupRenderingSettings.FormatFloat((float)d, settings.FloatDecimals);
            }

            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(text) ? "\"\"" : text;
        }
    }
}
