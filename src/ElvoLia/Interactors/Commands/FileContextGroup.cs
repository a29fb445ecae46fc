using System;
using System.Collections.Generic;
using App.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Group of file records keyed by Id, the file twin of ObjectContextGroup; Key() restores its
    /// invariants: non-null settings, non-null Id and Name, and a list with no null entries.
    /// </summary>
    [Serializable]
    internal class FileContextGroup : INode
    {
        [JsonProperty("HiddenRenderingSettings_FCG")]
        [SerializeField] internal ContextGroupRenderingSettings HiddenRenderingSettings;

        [JsonProperty("Id_FCG")]
        [SerializeField] internal string Id;

        [JsonProperty("Name_FCG")]
        [SerializeField] internal string Name;

        [JsonProperty("FileKnowledges_FCG")]
        [SerializeField] internal List<FileKnowledge> FileKnowledges;

        string INode.Key => Id;

        internal FileContextGroup()
        {
            HiddenRenderingSettings = new ContextGroupRenderingSettings();
            Id = string.Empty;
            Name = string.Empty;
            FileKnowledges = new List<FileKnowledge>();
        }

        /// <summary>
        /// Deep copy; a null source yields an empty group.
        /// </summary>
        internal FileContextGroup(FileContextGroup other) : this()
        {
            if (other == null)
            {
                return;
            }

            if (other.HiddenRenderingSettings != null)
            {
                HiddenRenderingSettings = new ContextGroupRenderingSettings(other.HiddenRenderingSettings);
            }
            Id = other.Id ?? string.Empty;
            Name = other.Name ?? string.Empty;
            if (other.FileKnowledges != null)
            {
                for (int i = 0; i < other.FileKnowledges.Count; i++)
                {
                    if (other.FileKnowledges[i] != null)
                    {
                        FileKnowledges.Add(new FileKnowledge(other.FileKnowledges[i]));
                    }
                }
            }
            Key();
        }

        [JsonConstructor]
        internal FileContextGroup(
            [JsonProperty("Id_FCG")] string id,
            [JsonProperty("HiddenRenderingSettings_FCG")] ContextGroupRenderingSettings hiddenRenderingSettings,
            [JsonProperty("Name_FCG")] string name,
            [JsonProperty("FileKnowledges_FCG")] List<FileKnowledge> fileKnowledges)
        {
            Id = id ?? string.Empty;
            HiddenRenderingSettings = hiddenRenderingSettings == null ? new ContextGroupRenderingSettings() : new ContextGroupRenderingSettings(hiddenRenderingSettings);
            Name = name;
            FileKnowledges = fileKnowledges ?? new List<FileKnowledge>();
            Key();
        }

        /// <summary>
        /// Normalizes in place; null records are dropped, the others normalized in order.
        /// </summary>
        internal void Key()
        {
            if (HiddenRenderingSettings == null)
            {
                HiddenRenderingSettings = new ContextGroupRenderingSettings();
            }
            Id = ArgumentNormalizer.OrEmpty(Id);
            Name = ArgumentNormalizer.OrEmpty(Name);

            if (FileKnowledges == null)
            {
                FileKnowledges = new List<FileKnowledge>();
                return;
            }

            List<FileKnowledge> normalized = new List<FileKnowledge>(FileKnowledges.Count);
            for (int i = 0; i < FileKnowledges.Count; i++)
            {
                FileKnowledge knowledge = FileKnowledges[i];
                if (knowledge == null)
                {
                    continue;
                }
                knowledge.NormalizeInbound();
                normalized.Add(knowledge);
            }
            FileKnowledges = normalized;
        }

        /// <summary>
        /// The group as text for a prompt: readable lines, or its JSON when readable is false.
        /// </summary>
        internal string ToContextString(bool readable, ContextGroupRenderingSettings settingsOverride)
        {
            return readable
                ? FileContextGroupPrinter.PrintDataReadable(this, settingsOverride)
                : FileContextGroupPrinter.BuildDataJSON(this, true);
        }

        public INode Clone()
        {
            return new FileContextGroup(this);
        }

        /// <summary>
        /// Union: records matched by Id are merged in place, unmatched ones appended as copies.
        /// </summary>
        public ChangeReport Attach(INode incoming, ChangeReport report = null)
        {
            Key();
            report ??= new ChangeReport();
            report.EnsureMessages();
            if (!(incoming is FileContextGroup other))
            {
                return report;
            }
            other.Key();

            Dictionary<string, FileKnowledge> byId = IndexById(FileKnowledges);
            for (int i = 0; i < other.FileKnowledges.Count; i++)
            {
                FileKnowledge incomingKnowledge = other.FileKnowledges[i];
                string id = incomingKnowledge.Id.Value;
                if (!string.IsNullOrEmpty(id) && byId.TryGetValue(id, out FileKnowledge local))
                {
                    local.Merge(incomingKnowledge, report);
                    continue;
                }

                FileKnowledge copy = new FileKnowledge(incomingKnowledge);
                FileKnowledges.Add(copy);
                if (!string.IsNullOrEmpty(id))
                {
                    byId[id] = copy;
                }
                report.MarkChanged();
            }
            return report;
        }

        /// <summary>
        /// Intersection: keeps the local records whose Id the incoming group also holds; empty and
        /// repeated Ids are dropped.
        /// </summary>
        public ChangeReport Detach(INode incoming, ChangeReport report = null)
        {
            return Intersect(incoming, report, false);
        }

        /// <summary>
        /// Like Detach, with each kept record merged with its incoming match.
        /// </summary>
        public ChangeReport Merge(INode incoming, ChangeReport report = null)
        {
            return Intersect(incoming, report, true);
        }

        private ChangeReport Intersect(INode incoming, ChangeReport report, bool mergeKept)
        {
            Key();
            report ??= new ChangeReport();
            report.EnsureMessages();
            if (!(incoming is FileContextGroup other))
            {
                return report;
            }
            other.Key();

            Dictionary<string, FileKnowledge> incomingById = IndexById(other.FileKnowledges);
            List<FileKnowledge> kept = new List<FileKnowledge>(FileKnowledges.Count);
            HashSet<string> seenIds = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < FileKnowledges.Count; i++)
            {
                FileKnowledge local = FileKnowledges[i];
                string id = local.Id.Value;
                if (string.IsNullOrEmpty(id) || !incomingById.TryGetValue(id, out FileKnowledge match) || !seenIds.Add(id))
                {
                    report.MarkChanged();
                    continue;
                }
                if (mergeKept)
                {
                    local.Merge(match, report);
                }
                kept.Add(local);
            }
            FileKnowledges = kept;
            return report;
        }

        private static Dictionary<string, FileKnowledge> IndexById(List<FileKnowledge> knowledges)
        {
            Dictionary<string, FileKnowledge> byId = new Dictionary<string, FileKnowledge>(StringComparer.Ordinal);
            foreach (FileKnowledge knowledge in knowledges)
            {
                string id = knowledge?.Id?.Value;
                if (!string.IsNullOrEmpty(id) && !byId.ContainsKey(id))
                {
                    byId.Add(id, knowledge);
                }
            }
            return byId;
        }
    }
}
