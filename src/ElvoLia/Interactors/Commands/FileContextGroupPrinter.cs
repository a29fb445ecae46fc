using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Renders a file context group as text lines or as JSON; only the fields a search asked for
    /// are written.
    /// </summary>
    internal static class FileContextGroupPrinter
    {
        internal static string PrintDataReadable(FileContextGroup contextGroup, ContextGroupRenderingSettings overrideRenderingSettings = null)
        {
            if (contextGroup == null || contextGroup.FileKnowledges == null || contextGroup.FileKnowledges.Count == 0)
            {
                return "(empty)";
            }

            StringBuilder builder = new StringBuilder();
            builder.Append(string.Format("- '{0}' {1} ({2})", contextGroup.Id, contextGroup.Name, contextGroup.FileKnowledges.Count));
            foreach (FileKnowledge knowledge in contextGroup.FileKnowledges)
            {
                if (knowledge == null)
                {
                    continue;
                }

                builder.AppendLine();
                builder.Append("  '").Append(knowledge.Id?.Value).Append("' ").Append(knowledge.Name?.Value);
                if (knowledge.Kind != null && knowledge.Kind.Enabled)
                {
                    builder.Append(" [").Append(((FileNodeKind)knowledge.Kind.Value).ToString()).Append(']');
                }
                if (knowledge.ParentId != null && knowledge.ParentId.Enabled)
                {
                    builder.Append(" parent='").Append(knowledge.ParentId.Value).Append('\'');
                }
                if (knowledge.Path != null && knowledge.Path.Enabled)
                {
                    builder.Append(" path=").Append(knowledge.Path.Value);
                }
                if (knowledge.SizeBytes != null && knowledge.SizeBytes.Enabled)
                {
                    builder.Append(" size=").Append(knowledge.SizeBytes.Value.ToString(CultureInfo.InvariantCulture));
                }
                if (knowledge.LineCount != null && knowledge.LineCount.Enabled)
                {
                    builder.Append(" lines=").Append(knowledge.LineCount.Value.ToString(CultureInfo.InvariantCulture));
                }
            }

            return builder.ToString();
        }

        internal static string BuildDataJSON(FileContextGroup contextGroup, bool indented)
        {
            JArray files = new JArray();
            if (contextGroup?.FileKnowledges != null)
            {
                foreach (FileKnowledge knowledge in contextGroup.FileKnowledges)
                {
                    if (knowledge != null)
                    {
                        files.Add(BuildFileJSON(knowledge));
                    }
                }
            }

            JObject json = new JObject
            {
                ["renderingSettings"] = (contextGroup?.HiddenRenderingSettings ?? new ContextGroupRenderingSettings()).BuildDataJSON(),
                ["files"] = files
            };
            return json.ToString(indented ? Formatting.Indented : Formatting.None);
        }

        private static JObject BuildFileJSON(FileKnowledge knowledge)
        {
            JObject json = new JObject
            {
                ["id"] = knowledge.Id?.Value ?? string.Empty,
                ["name"] = knowledge.Name?.Value ?? string.Empty
            };
            if (knowledge.Kind != null && knowledge.Kind.Enabled)
            {
                json["kind"] = ((FileNodeKind)knowledge.Kind.Value).ToString();
            }
            if (knowledge.ParentId != null && knowledge.ParentId.Enabled)
            {
                json["parentId"] = knowledge.ParentId.Value;
            }
            if (knowledge.Path != null && knowledge.Path.Enabled)
            {
                json["path"] = knowledge.Path.Value;
            }
            if (knowledge.SizeBytes != null && knowledge.SizeBytes.Enabled)
            {
                json["sizeBytes"] = knowledge.SizeBytes.Value;
            }
            if (knowledge.LineCount != null && knowledge.LineCount.Enabled)
            {
                json["lineCount"] = knowledge.LineCount.Value;
            }
            return json;
        }
    }
}
