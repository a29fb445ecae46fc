/*
 * Orders search nodes by kind, putting folders first, then files, then any other kind. Nodes of
 * the same kind are ordered by name ignoring case, then by Id with ordinal comparison, and nulls
 * sort last. SortNodes applies this order in place, and FileSearchIndex uses it for the root list
 * and every child list.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;

namespace App.Config
{
    internal static class FileNodeComparer
    {
        internal static void SortNodes(List<FileSearchNode> nodes)
        {
            if (nodes == null)
            {
                return;
            }

            nodes.Sort(CompareNodes);
        }

        /// <summary>
        /// The final Id comparison separates nodes that share kind and name. For example, two
        /// folders named Data and data tie on name and are then ordered by Id.
        /// </summary>
        internal static int CompareNodes(FileSearchNode left, FileSearchNode right)
        {
            if (ReferenceEquals(left, right))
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

            int leftOrder = GetKindOrder(left.Kind);
            int rightOrder = GetKindOrder(right.Kind);
            int kindResult = leftOrder.CompareTo(rightOrder);
            if (kindResult != 0)
            {
                return kindResult;
            }

            int nameResult = string.Compare(left.Name ?? string.Empty, right.Name ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            if (nameResult != 0)
            {
                return nameResult;
            }

            return string.Compare(left.Id ?? string.Empty, right.Id ?? string.Empty, StringComparison.Ordinal);
        }

        private static int GetKindOrder(FileNodeKind kind)
        {
            // Unknown and any other kind map to 2, so they sort after files.
            return kind == FileNodeKind.Folder ? 0 : kind == FileNodeKind.File ? 1 : 2;
        }
    }
}
