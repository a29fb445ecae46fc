/*
 * Renders a single ObjectKnowledge either as one readable line or as JSON. PrintOptions chooses
 * whether ids, the parent id and an empty children array appear. Both paths fall back to
 * "(unnamed)" for a missing name and hand settings, components and visual geometry to their own
 * printers, leaving out any section that renders empty.
 */
using System.Collections.Generic;
using App.Config;
using Newtonsoft.Json.Linq;

namespace App.Config
{
    /// <summary>
    /// Because the constructor is private, callers can only obtain Default, where every flag is
    /// true, or default(PrintOptions), where every flag is false.
    /// </summary>
    internal readonly struct PrintOptions
    {
        internal readonly bool IncludeIds;
        internal readonly bool IncludeParent;
        internal readonly bool IncludeChildren;
        
        private PrintOptions(bool includeIds, bool includeParent, bool includeChildren)
        {
            IncludeIds = includeIds;
            IncludeParent = includeParent;
            IncludeChildren = includeChildren;
        }

        internal static PrintOptions Default => new PrintOptions(
            true,
            true,
            true);
    }
}

namespace ElvoLia.Interactors.Commands
{
    internal static class ObjectKnowledgePrinter
    {
        /// <summary>
        /// Builds a header from the name, an optional id prefix, an optional parent and any
        /// geometry text. It then appends settings and components, each after " | ", skipping
        /// whichever is empty. Example: id o1, name Cube, settings "Kind = X" and components c1 and
        /// c2 give "'o1' Cube | Kind = X | c1, c2"; with no components the line ends after the
        /// settings text.
        /// </summary>
        internal static string PrintDataReadable(ObjectKnowledge objectKnowledge, ContextGroupRenderingSettings settings = null, bool printIDs = true, bool printParent = false)
        {
            if (objectKnowledge == null)
            {
                return "(null)";
            }

            string name = string.IsNullOrEmpty(objectKnowledge.Name) ? "(unnamed)" : objectKnowledge.Name;
            string header = name;

            if (printIDs && !string.IsNullOrEmpty(objectKnowledge.Id))
            {
                header = "'" + objectKnowledge.Id + "' " + name;
            }

            // Unlike PrintOptions.Default, the parent is off by default here. It is shown only
            // when the parent id is enabled and non-empty.
            if (printParent && objectKnowledge.ParentId != null && objectKnowledge.ParentId.Enabled && !string.IsNullOrEmpty(objectKnowledge.ParentId.Value))
            {
                header = header + " (Parent = '" + objectKnowledge.ParentId.Value + "')";
            }

            string settingsText = string.Empty;
            if (objectKnowledge.Settings != null)
            {
                settingsText = objectKnowledge.Settings.PrintDataReadable();
            }

            string vgdText = objectKnowledge.VisualGeometryData == null
                ? string.Empty
                : objectKnowledge.VisualGeometryData.PrintDataReadable(settings);
            
            if (!string.IsNullOrEmpty(vgdText))
            {
                header = header + " " + vgdText;
            }

            List<string> componentLines = new List<string>();
            if (objectKnowledge.Components != null)
            {
                for (int i = 0; i < objectKnowledge.Components.Count; i++)
                {
                    ComponentKnowledge componentKnowledge = objectKnowledge.Components[i];
                    if (componentKnowledge == null)
                    {
                        continue;
                    }

                    string componentText = componentKnowledge.PrintDataReadable(settings);
                    if (!string.IsNullOrEmpty(componentText))
                    {
                        componentLines.Add(componentText);
                    }
                }
            }

            bool hasSettings = !string.IsNullOrEmpty(settingsText);
            bool hasComponents = componentLines.Count > 0;

            if (!hasSettings && !hasComponents)
            {
                return header;
            }

            if (!hasSettings)
            {
                return header + " | " + string.Join(", ", componentLines);
            }

            if (!hasComponents)
            {
                return header + " | " + settingsText;
            }

            return header + " | " + settingsText + " | " + string.Join(", ", componentLines);
        }

        internal static string PrintDataJSON(ObjectKnowledge objectKnowledge)
        {
            return PrintDataJSON(objectKnowledge, PrintOptions.Default);
        }

        internal static string PrintDataJSON(ObjectKnowledge objectKnowledge, PrintOptions options)
        {
            JObject json = BuildDataJSON(objectKnowledge, options);
            // Single-object output has no hierarchy, so children is written as an empty array to
            // match the shape of the tree output.
            if (options.IncludeChildren)
            {
                json["children"] = new JArray();
            }
            return json.ToString(Newtonsoft.Json.Formatting.Indented);
        }

        internal static JObject BuildDataJSON(ObjectKnowledge objectKnowledge)
        {
            return BuildDataJSON(objectKnowledge, PrintOptions.Default);
        }

        /// <summary>
        /// A null object yields an empty JSON object. Otherwise name is always present, while id,
        /// parentId, settings and components are added only when set or non-empty, and
        /// visualGeometryData whenever it is non-null.
        /// </summary>
        internal static JObject BuildDataJSON(ObjectKnowledge objectKnowledge, PrintOptions options)
        {
            JObject json = new JObject();

            if (objectKnowledge == null)
            {
                return json;
            }

            if (options.IncludeIds && !string.IsNullOrEmpty(objectKnowledge.Id))
            {
                json["id"] = objectKnowledge.Id;
            }

            json["name"] = string.IsNullOrEmpty(objectKnowledge.Name) ? "(unnamed)" : objectKnowledge.Name;

            if (options.IncludeParent && objectKnowledge.ParentId != null && objectKnowledge.ParentId.Enabled && !string.IsNullOrEmpty(objectKnowledge.ParentId.Value))
            {
                json["parentId"] = objectKnowledge.ParentId.Value;
            }

            JObject settingsJson = ObjectSettingsKnowledgePrinter.BuildDataJSON(objectKnowledge.Settings);
            if (settingsJson.HasValues)
            {
                json["settings"] = settingsJson;
            }

            JArray componentsJson = BuildComponentsJSON(objectKnowledge.Components);
            if (componentsJson.Count > 0)
            {
                json["components"] = componentsJson;
            }

            if (objectKnowledge.VisualGeometryData != null)
            {
                json["visualGeometryData"] = VisualGeometryDataPrinter.BuildDataJSON(objectKnowledge.VisualGeometryData);
            }
            
            return json;
        }
        
        /// <summary>
        /// Null components and components whose JSON has no values are left out, so the array can
        /// be empty even for a non-empty list.
        /// </summary>
        private static JArray BuildComponentsJSON(List<ComponentKnowledge> components)
        {
            JArray json = new JArray();

            if (components == null)
            {
                return json;
            }

            for (int i = 0; i < components.Count; i++)
            {
                ComponentKnowledge componentKnowledge = components[i];
                if (componentKnowledge == null)
                {
                    continue;
                }

                JObject componentJson = ComponentKnowledgePrinter.BuildDataJSON(componentKnowledge);
                if (componentJson.HasValues)
                {
                    json.Add(componentJson);
                }
            }

            return json;
        }
    }
}
