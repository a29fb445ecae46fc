/*
 * Keeps the file context groups in three places: staged groups, unstaged groups and one user
 * reference group. The copy constructor, the JSON constructor and both Add methods store newly
 * constructed FileContextGroup objects and drop null groups, so the lists hold no nulls unless
 * code writes to the internal fields directly. RenderGroups turns only the staged groups into
 * text, while CollectIds gathers group Ids from all three places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace ElvoLia.Indexing
{
    [Serializable]
    internal class FilesContext
    {
        [JsonProperty("groups")]
        [SerializeField] internal List<FileContextGroup> groups;

        [JsonProperty("unstagedGroups")]
        [SerializeField] internal List<FileContextGroup> unstagedGroups;

        [JsonProperty("userReferenceFileContextGroup")]
        [SerializeField] internal FileContextGroup userReferenceFileContextGroup;

        internal FilesContext()
        {
            groups = new List<FileContextGroup>();
            unstagedGroups = new List<FileContextGroup>();
            userReferenceFileContextGroup = new FileContextGroup();
        }

        /// <summary>
        /// A null other gives the same empty state as the parameterless constructor. Otherwise
        /// CloneGroups drops null groups from both lists.
        /// </summary>
        internal FilesContext(FilesContext other)
        {
            if (other == null)
            {
                groups = new List<FileContextGroup>();
                unstagedGroups = new List<FileContextGroup>();
                userReferenceFileContextGroup = new FileContextGroup();
                return;
            }

            groups = CloneGroups(other.groups);
            unstagedGroups = CloneGroups(other.unstagedGroups);
            userReferenceFileContextGroup = new FileContextGroup(other.userReferenceFileContextGroup);
        }

        /// <summary>
        /// Unlike CodebaseContextData, a null user reference group from the payload becomes an
        /// empty group, so this field is never null after deserialization.
        /// </summary>
        [JsonConstructor]
        internal FilesContext(
            [JsonProperty("groups")]
            List<FileContextGroup> groups,
            [JsonProperty("unstagedGroups")]
            List<FileContextGroup> unstagedGroups,
            [JsonProperty("userReferenceFileContextGroup")]
            FileContextGroup userReferenceFileContextGroup)
        {
            // The deserializing constructor copies and null-guards its input, so a missing key still
            // yields an empty list.
            this.groups = CloneGroups(groups);
            this.unstagedGroups = CloneGroups(unstagedGroups);
            this.userReferenceFileContextGroup = userReferenceFileContextGroup == null
                ? new FileContextGroup()
                : new FileContextGroup(userReferenceFileContextGroup);
        }

        /// <summary>
        /// The caller's object is not stored; a new FileContextGroup built from it is, and a null
        /// group is ignored without any error.
        /// </summary>
        internal void AddGroup(FileContextGroup group)
        {
            if (group == null)
            {
                return;
            }

            groups.Add(new FileContextGroup(group));
        }

        internal void AddUnstagedGroup(FileContextGroup group)
        {
            if (group == null)
            {
                return;
            }

            unstagedGroups.Add(new FileContextGroup(group));
        }

        /// <summary>
        /// Each group's ToContextString output is trimmed and followed by a newline, so the result
        /// always ends with a newline. For example, groups rendering as "A\n" and " B" give "A",
        /// newline, "B", newline. Unstaged groups and the user reference group are not rendered.
        /// </summary>
        internal string RenderGroups()
        {
            if (groups.Count == 0)
            {
                return string.Empty;
            }

            string text = string.Empty;
            for (int i = 0; i < groups.Count; i++)
            {
                FileContextGroup group = groups[i];
                if (group == null)
                {
                    continue;
                }

                text += group.ToContextString(true, null).Trim() + Environment.NewLine;
            }

            return text;
        }

        /// <summary>
        /// Collects the Id of each group, not of the files inside it. Ordinal comparison makes the
        /// set case-sensitive, null or empty Ids are skipped, and groups that share an Id collapse
        /// into one entry.
        /// </summary>
        internal HashSet<string> CollectIds()
        {
            HashSet<string> fileIds = new HashSet<string>(StringComparer.Ordinal);
            AddGroupFileIds(fileIds, userReferenceFileContextGroup);
            AddGroupFileIds(fileIds, groups);
            AddGroupFileIds(fileIds, unstagedGroups);
            return fileIds;
        }

        /// <summary>
        /// Counts groups, not their contents, so a single empty group in either list makes the
        /// context non-empty. The user reference group counts only through its FileKnowledges.
        /// </summary>
        internal bool IsEmpty()
        {
            return groups.Count == 0 && unstagedGroups.Count == 0 && userReferenceFileContextGroup.FileKnowledges.Count == 0;
        }

        /// <summary>
        /// A null source gives a new empty list, never null, which lets every constructor assign
        /// the result without a further check.
        /// </summary>
        private static List<FileContextGroup> CloneGroups(List<FileContextGroup> sourceGroups)
        {
            if (sourceGroups == null)
            {
                return new List<FileContextGroup>();
            }

            return sourceGroups
                .Where(group => group != null)
                .Select(group => new FileContextGroup(group))
                .ToList();
        }

        private static void AddGroupFileIds(HashSet<string> fileIds, List<FileContextGroup> groups)
        {
            if (groups == null)
            {
                return;
            }

            for (int i = 0; i < groups.Count; i++)
            {
                AddGroupFileIds(fileIds, groups[i]);
            }
        }

        private static void AddGroupFileIds(HashSet<string> fileIds, FileContextGroup group)
        {
            if (group == null || string.IsNullOrEmpty(group.Id))
            {
                return;
            }

            fileIds.Add(group.Id);
        }
    }
}
