/*
 * Turns search nodes into a FileContextGroup holding one FileKnowledge record per distinct
 * non-empty node Id, in input order. The Include flags of the arguments decide whether path, size
 * and line count are filled. Size and line count are filled only for File nodes, and the converter
 * supplies them. When no converter is passed, the shared FileMetricsProvider instance is used.
 */
using System.Collections.Generic;

namespace App.Config
{
    internal static class FileKnowledgeBuilder
    {
        /// <summary>
        /// Returns an empty group for null or empty input before the converter is resolved. A null
        /// arguments object or a null Include counts as every flag being off.
        /// </summary>
        internal static ElvoLia.Interactors.Commands.FileContextGroup BuildFileContextGroup(System.Collections.Generic.List<ElvoLia.Interactors.Commands.FileSearchNode> nodes, ElvoLia.Interactors.Commands.FilesSearchArguments arguments, ILongIntConverter converter = null)
        {
            ElvoLia.Interactors.Commands.FileContextGroup group;

            group = new ElvoLia.Interactors.Commands.FileContextGroup();
            if (nodes == null || nodes.Count == 0)
            {
                return group;
            }

            if (converter == null)
            {
                converter = AnimatorExport.FileMetricsProvider.Instance;
            }

            bool includePath;
            bool includeSize;
            bool includeLineCount;

            includePath = arguments != null && arguments.Include != null && arguments.Include.Path;
            includeSize = arguments != null && arguments.Include != null && arguments.Include.Size;
            includeLineCount = arguments != null && arguments.Include != null && arguments.Include.LineCount;

            HashSet<string> seenIds;

            seenIds = new HashSet<string>(System.StringComparer.Ordinal);

            int index;

            for (index = 0; index < nodes.Count; index++)
            {
                ElvoLia.Interactors.Commands.FileSearchNode node;

                node = nodes[index];
                // Skips null nodes and nodes with an empty Id. A later node with an Id already
                // seen is also skipped, so the first one wins.
                if (node == null || string.IsNullOrEmpty(node.Id) || !seenIds.Add(node.Id))
                {
                    continue;
                }

                ElvoLia.Interactors.Commands.FileKnowledge knowledge;

                // Each value takes a boolean as its first constructor argument. Id, Name and Kind
                // always pass true. Fields left out pass false with an empty string or zero.
                knowledge = new ElvoLia.Interactors.Commands.FileKnowledge
                {
                    Id = new ElvoLia.StringC(true, node.Id),
                    Name = new ElvoLia.StringC(true, node.Name ?? string.Empty),
                    ParentId = string.IsNullOrEmpty(node.ParentId)
                        ? new ElvoLia.StringC(false, string.Empty)
                        : new ElvoLia.StringC(true, node.ParentId),
                    Path = includePath
                        ? new ElvoLia.StringC(true, node.AssetPath ?? string.Empty)
                        : new ElvoLia.StringC(false, string.Empty),
                    Kind = new ElvoLia.IntValue(true, (int)node.Kind),
                    SizeBytes = includeSize && node.Kind == ElvoLia.Interactors.Commands.FileNodeKind.File
                        ? converter.ToLongValue(node)
                        : new ElvoLia.LongC(false, 0L),
                    LineCount = includeLineCount && node.Kind == ElvoLia.Interactors.Commands.FileNodeKind.File
                        ? converter.ToIntValue(node)
                        : new ElvoLia.IntValue(false, 0),
                };

                // Runs NormalizeInbound on each record before it is added to the group.
                knowledge.NormalizeInbound();
                group.FileKnowledges.Add(knowledge);
            }

            return group;
        }
    }
}
