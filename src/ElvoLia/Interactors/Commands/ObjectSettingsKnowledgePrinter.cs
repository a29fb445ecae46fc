/*
 * Renders object settings either as a comma-separated line of the enabled fields or as a JSON
 * object. The JSON form is built field by field through KnowledgeJsonValuePrinter.AddKnownValue.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    internal static class ObjectSettingsKnowledgePrinter
    {
        /// <summary>
        /// Kind and ObjectType are cast to their enums so the line shows member names, and Tag and
        /// Layer go through PrintString. Returns an empty string when no field is enabled, which
        /// ObjectKnowledgePrinter treats as having no settings section.
        /// </summary>
        internal static string PrintDataReadable(ObjectSettingsKnowledge objectSettingsKnowledge)
        {
            List<string> lines = new List<string>();
            if (objectSettingsKnowledge.Kind.Enabled)
            {
                lines.Add(string.Format("Kind = {0}", (ObjectKind)objectSettingsKnowledge.Kind.Value));
            }

            if (objectSettingsKnowledge.Tag.Enabled)
            {
                lines.Add("Tag = " + PrintString(objectSettingsKnowledge.Tag.Value));
            }

            if (objectSettingsKnowledge.Layer.Enabled)
            {
                lines.Add("Layer = " + PrintString(objectSettingsKnowledge.Layer.Value));
            }

            if (objectSettingsKnowledge.IsFocused.Enabled)
            {
                lines.Add(string.Format("IsFocused = {0}", objectSettingsKnowledge.IsFocused.Value));
            }

            if (objectSettingsKnowledge.ObjectType.Enabled)
            {
                lines.Add(string.Format("ObjectType = {0}", (ObjectSettingsObjectType)objectSettingsKnowledge.ObjectType.Value));
            }

            if (objectSettingsKnowledge.IsStatic.Enabled)
            {
                lines.Add(string.Format("IsStatic = {0}", objectSettingsKnowledge.IsStatic.Value));
            }

            if (lines.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(", ", lines);
        }

        internal static string PrintDataJSON(ObjectSettingsKnowledge settings)
        {
            JObject json = BuildDataJSON(settings);
            return json.ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// A null argument yields an empty object, which ObjectKnowledgePrinter.BuildDataJSON
        /// leaves out because it has no values.
        /// </summary>
        internal static JObject BuildDataJSON(ObjectSettingsKnowledge settings)
        {
            JObject json = new JObject();
            if (settings == null)
            {
                return json;
            }

            KnowledgeJsonValuePrinter.AddKnownValue(json, "kind", settings.Kind);
            KnowledgeJsonValuePrinter.AddKnownValue(json, "tag", settings.Tag);
            KnowledgeJsonValuePrinter.AddKnownValue(json, "layer", settings.Layer);
            KnowledgeJsonValuePrinter.AddKnownValue(json, "isFocused", settings.IsFocused);
            KnowledgeJsonValuePrinter.AddKnownValue(json, "objectType", settings.ObjectType);
            KnowledgeJsonValuePrinter.AddKnownValue(json, "isStatic", settings.IsStatic);
            return json;
        }

        /// <summary>
        /// A null or empty string is shown as two quote characters so it stays visible in the line.
        /// </summary>
        private static string PrintString(string value)
        {
            return string.IsNullOrEmpty(value) ? "\"\"" : value;
        }
    }
}
