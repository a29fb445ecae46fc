/*
 * Renders an ObjectContextGroup either as an indented text tree or as nested JSON. Both paths
 * first call BuildHierarchy to split the objects into sorted roots and sorted child lists keyed by
 * parent id. They then walk down from each root while recording visited objects, and finally emit
 * any object the walk never reached. Rendering settings come from an explicit override if given,
 * then from the group's hidden settings, then from a fresh default.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Config;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    internal static class ObjectContextGroupPrinter
    {
        /// <summary>
        /// Returns "(empty)" for a missing or empty group. The header starts with '+' for a
        /// collapsed group or '-' otherwise, followed by the id, the name and an object count that
        /// includes null entries. A collapsed group prints only this header.
        /// </summary>
        internal static string PrintDataReadable(ObjectContextGroup contextGroup,
            ContextGroupRenderingSettings overrideRenderingSettings = null)
        {
            if (contextGroup == null || contextGroup.ObjectKnowledges == null || contextGroup.ObjectKnowledges.Count == 0)
            {
                return "(empty)";
            }

            ContextGroupRenderingSettings settings = ResolveRenderingSettings(contextGroup, overrideRenderingSettings);
            Dictionary<string, List<ObjectKnowledge>> childrenByParentId;
            List<ObjectKnowledge> roots;
            HashSet<ObjectKnowledge> visited = new HashSet<ObjectKnowledge>();
            BuildHierarchy(contextGroup, out _, out childrenByParentId, out roots);

            StringBuilder builder = new StringBuilder();
            builder.Append(contextGroup.CollapseContext ? '+' : '-');
            builder.Append(string.Format(" '{0}' {1} ({2})", contextGroup.Id, contextGroup.Name, contextGroup.ObjectKnowledges.Count));

            if (contextGroup.CollapseContext)
            {
                return builder.ToString();
            }

            for (int i = 0; i < roots.Count; i++)
            {
                AppendObjectTree(builder, roots[i], 0, childrenByParentId, visited, settings);
            }

            // Picks up objects that no root leads to, such as two objects naming each other as
            // parent. Both have a known parent, so neither is a root, and they would be lost
            // without this loop.
            for (int i = 0; i < contextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge objectKnowledge = contextGroup.ObjectKnowledges[i];
                if (objectKnowledge == null || visited.Contains(objectKnowledge))
                {
                    continue;
                }

                AppendObjectTree(builder, objectKnowledge, 0, childrenByParentId, visited, settings);
            }

            return builder.ToString();
        }

        internal static string PrintDataJSON(ObjectContextGroup contextGroup)
        {
            JObject json = BuildDataJSON(contextGroup);
            return json.ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// renderingSettings is always written, even for an empty group. objects holds the root
        /// trees first, then any unreached objects, and each entry carries a children array.
        /// </summary>
        internal static JObject BuildDataJSON(ObjectContextGroup contextGroup)
        {
            JArray objects = new JArray();
            ContextGroupRenderingSettings renderingSettings = ResolveRenderingSettings(contextGroup, null);

            if (contextGroup == null || contextGroup.ObjectKnowledges == null || contextGroup.ObjectKnowledges.Count == 0)
            {
                return new JObject
                {
                    ["renderingSettings"] = renderingSettings.BuildDataJSON(),
                    ["objects"] = objects
                };
            }

            BuildHierarchy(contextGroup, out _, out Dictionary<string, List<ObjectKnowledge>> childrenByParentId, out List<ObjectKnowledge> roots);

            HashSet<ObjectKnowledge> visited = new HashSet<ObjectKnowledge>();

            for (int i = 0; i < roots.Count; i++)
            {
                objects.Add(BuildObjectTreeJSON(roots[i], childrenByParentId, visited));
            }

            for (int i = 0; i < contextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge objectKnowledge = contextGroup.ObjectKnowledges[i];
                if (objectKnowledge == null || visited.Contains(objectKnowledge))
                {
                    continue;
                }

                objects.Add(BuildObjectTreeJSON(objectKnowledge, childrenByParentId, visited));
            }

            return new JObject
            {
                ["renderingSettings"] = renderingSettings.BuildDataJSON(),
                ["objects"] = objects
            };
        }

        private static ContextGroupRenderingSettings ResolveRenderingSettings(
            ObjectContextGroup contextGroup,
            ContextGroupRenderingSettings overrideRenderingSettings)
        {
            if (overrideRenderingSettings != null)
            {
                return overrideRenderingSettings;
            }

            if (contextGroup != null && contextGroup.HiddenRenderingSettings != null)
            {
                return contextGroup.HiddenRenderingSettings;
            }

            return new ContextGroupRenderingSettings();
        }

        /// <summary>
        /// The first pass maps ids to objects, keeping the first of any duplicate ids and skipping
        /// empty ids. The second pass makes an object a root unless its enabled parent id names a
        /// mapped object, in which case the object joins that parent's child list. Both the roots
        /// and the child lists are then sorted, so the output does not depend on list order.
        /// </summary>
        private static void BuildHierarchy(
            ObjectContextGroup contextGroup,
            out Dictionary<string, ObjectKnowledge> objectsById,
            out Dictionary<string, List<ObjectKnowledge>> childrenByParentId,
            out List<ObjectKnowledge> roots)
        {
            objectsById = new Dictionary<string, ObjectKnowledge>(StringComparer.Ordinal);
            childrenByParentId = new Dictionary<string, List<ObjectKnowledge>>(StringComparer.Ordinal);
            roots = new List<ObjectKnowledge>();

            for (int i = 0; i < contextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge objectKnowledge = contextGroup.ObjectKnowledges[i];
                if (objectKnowledge == null || string.IsNullOrEmpty(objectKnowledge.Id))
                {
                    continue;
                }

                if (!objectsById.ContainsKey(objectKnowledge.Id))
                {
                    objectsById.Add(objectKnowledge.Id, objectKnowledge);
                }
            }

            for (int i = 0; i < contextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge objectKnowledge = contextGroup.ObjectKnowledges[i];
                if (objectKnowledge == null)
                {
                    continue;
                }

                bool hasKnownParent = objectKnowledge.ParentId.Enabled
                                      && !string.IsNullOrEmpty(objectKnowledge.ParentId.Value)
                                      && objectsById.ContainsKey(objectKnowledge.ParentId.Value);

                if (!hasKnownParent)
                {
                    roots.Add(objectKnowledge);
                    continue;
                }

                string parentId = objectKnowledge.ParentId.Value;
                if (!childrenByParentId.TryGetValue(parentId, out List<ObjectKnowledge> children))
                {
                    children = new List<ObjectKnowledge>();
                    childrenByParentId.Add(parentId, children);
                }

                children.Add(objectKnowledge);
            }

            roots.Sort(CompareObjects);

            foreach (List<ObjectKnowledge> children in childrenByParentId.Values)
            {
                children.Sort(CompareObjects);
            }
        }

        private static void AppendObjectTree(
            StringBuilder builder,
            ObjectKnowledge objectKnowledge,
            int depth,
            Dictionary<string, List<ObjectKnowledge>> childrenByParentId,
            HashSet<ObjectKnowledge> visited,
            ContextGroupRenderingSettings settings)
        {
            // This check stops a repeated or cyclic object from being printed twice or recursing
            // forever.
            if (!visited.Add(objectKnowledge))
            {
                return;
            }

            builder.Append('\n');
            builder.Append(new string(' ', depth * 2));
            // Each level is indented by two more spaces. Ids are always shown, but the parent only
            // at depth 0, because deeper nodes already sit under their parent.
            builder.Append(objectKnowledge.PrintDataReadable(settings, true, depth == 0));

            if (string.IsNullOrEmpty(objectKnowledge.Id) ||
                !childrenByParentId.TryGetValue(objectKnowledge.Id, out List<ObjectKnowledge> children))
            {
                return;
            }

            for (int i = 0; i < children.Count; i++)
            {
                AppendObjectTree(builder, children[i], depth + 1, childrenByParentId, visited, settings);
            }
        }

        private static JObject BuildObjectTreeJSON(
            ObjectKnowledge objectKnowledge,
            Dictionary<string, List<ObjectKnowledge>> childrenByParentId,
            HashSet<ObjectKnowledge> visited)
        {
            // The object is marked before recursing, so a child list that leads back to it skips
            // it.
            visited.Add(objectKnowledge);

            JObject json = ObjectKnowledgePrinter.BuildDataJSON(objectKnowledge, PrintOptions.Default);
            JArray children = new JArray();

            if (!string.IsNullOrEmpty(objectKnowledge.Id) &&
                childrenByParentId.TryGetValue(objectKnowledge.Id, out List<ObjectKnowledge> childObjects))
            {
                for (int i = 0; i < childObjects.Count; i++)
                {
                    ObjectKnowledge childObjectKnowledge = childObjects[i];
                    if (childObjectKnowledge == null || visited.Contains(childObjectKnowledge))
                    {
                        continue;
                    }

                    children.Add(BuildObjectTreeJSON(childObjectKnowledge, childrenByParentId, visited));
                }
            }

            json["children"] = children;
            return json;
        }

        /// <summary>
        /// Orders nulls last, then by name ignoring case, then by id exactly. Example: "cube" and
        /// "Cube" tie on name, so ids o1 and o2 put o1 first.
        /// </summary>
        private static int CompareObjects(ObjectKnowledge left, ObjectKnowledge right)
        {
            if (left == null && right == null)
            {
                return 0;
            }

            if (left == null)
            {
                return 1;
            }

            if (right == null)
            {
                return -1;
            }

            int nameComparison = string.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase);
            if (nameComparison != 0)
            {
                return nameComparison;
            }

            return string.Compare(left.Id, right.Id, StringComparison.Ordinal);
        }
    }
}
