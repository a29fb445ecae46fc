/*
 * Holds a keyed group of ObjectKnowledge entries together with rendering settings and a collapse
 * flag, and combines groups through the INode operations. Key normalizes a group by replacing null
 * parts and dropping null entries; every combining method runs it on both groups before looping.
 * Attach adds incoming entries, merging those that already have a match. Detach keeps only its own
 * entries that the incoming group also contains. Merge keeps the same overlap and also merges each
 * incoming entry into the kept one. Each records changes in a shared ChangeReport, and the
 * remaining members print, trim or resolve entries to scene objects through a registry.
 */
using App.Config;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal class ObjectContextGroup : INode
    {
        /// <summary>
        /// The copy and JSON constructors copy this object rather than sharing it, so a group never
        /// aliases another group's settings instance.
        /// </summary>
        [JsonProperty("HiddenRenderingSettings_CG")]
        [SerializeField] internal ContextGroupRenderingSettings HiddenRenderingSettings;

        [JsonProperty("Id_CG")]
        [SerializeField] internal string Id;

        [JsonProperty("Name_CG")]
        [SerializeField] internal string Name;

        /// <summary>
        /// After Key runs, this list is non-null and has no null entries, and the combining methods
        /// rely on that.
        /// </summary>
        [JsonProperty("ObjectKnowledges_CG")]
        [SerializeField] internal List<ObjectKnowledge> ObjectKnowledges;

        [JsonProperty("CollapseContext_CG")]
        [SerializeField]
        internal bool CollapseContext;

        /// <summary>
        /// The INode key is the group Id, which Key keeps normalized.
        /// </summary>
        string INode.Key => Id;

        internal ObjectContextGroup()
        {
            HiddenRenderingSettings = new ContextGroupRenderingSettings();
            Id = string.Empty;
            Name = string.Empty;
            ObjectKnowledges = new List<ObjectKnowledge>();
            CollapseContext = false;
        }


        /// <summary>
        /// Builds a copy: the settings and each non-null entry are rebuilt through their copy
        /// constructors. When other or its entry list is null, only the settings, an empty Id and
        /// an empty list are set before returning.
        /// </summary>
        internal ObjectContextGroup(ObjectContextGroup other)
        {
            HiddenRenderingSettings = other == null || other.HiddenRenderingSettings == null
                ? new ContextGroupRenderingSettings()
                : new ContextGroupRenderingSettings(other.HiddenRenderingSettings);

            Id = string.Empty;
            ObjectKnowledges = new List<ObjectKnowledge>();

            if (other == null || other.ObjectKnowledges == null)
            {
                return;
            }
            CollapseContext = other.CollapseContext;
            for (int i = 0; i < other.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge ok = other.ObjectKnowledges[i];

                if (ok != null)
                {
                    ObjectKnowledges.Add(new ObjectKnowledge(ok));
                }
            }
            Id = other.Id ?? string.Empty;
            Name = other.Name ?? string.Empty;
            CollapseContext = other.CollapseContext;
            // Runs normalization over the copied entries, Id and Name.
            Key();
        }

        /// <summary>
        /// The list is taken by reference, but Key then swaps in a new filtered list. The caller's
        /// list object is not modified, though its entries are shared and normalized in place. Id
        /// and Name are not assigned here and go through Key.
        /// </summary>
        internal ObjectContextGroup(List<ObjectKnowledge> knowledges)
        {
            HiddenRenderingSettings = new ContextGroupRenderingSettings();
            ObjectKnowledges = knowledges;
            CollapseContext = false;
            Key();
        }


        /// <summary>
        /// Newtonsoft uses this for the "_CG" names. Missing settings get a default, and Key
        /// handles the remaining nulls.
        /// </summary>
        [JsonConstructor]
        internal ObjectContextGroup(
            [JsonProperty("Id_CG")] string id,
            [JsonProperty("HiddenRenderingSettings_CG")] ContextGroupRenderingSettings hiddenRenderingSettings,
            [JsonProperty("Name_CG")] string name,
            [JsonProperty("ObjectKnowledges_CG")] List<ObjectKnowledge> objectKnowledges,
            [JsonProperty("CollapseContext_CG")] bool collapseContext)
        {
            Id = id ?? string.Empty;
            HiddenRenderingSettings = hiddenRenderingSettings == null ? new ContextGroupRenderingSettings() : new ContextGroupRenderingSettings(hiddenRenderingSettings);
            Name = name;
            ObjectKnowledges = objectKnowledges ?? new List<ObjectKnowledge>();
            CollapseContext = collapseContext;
            Key();
        }


        /// <summary>
        /// Brings the group to its normalized form: settings present, Id and Name passed through
        /// ArgumentNormalizer.OrEmpty, and a list with null entries removed and each remaining
        /// entry normalized. Attach, Detach, Merge and TruncateKnowledges call it on their own
        /// group first, and the first three also call it on the incoming group.
        /// </summary>
        internal void Key()
        {
            if (HiddenRenderingSettings == null)
            {
                HiddenRenderingSettings = new ContextGroupRenderingSettings();
            }
            Id = ArgumentNormalizer.OrEmpty(Id);
            Name = ArgumentNormalizer.OrEmpty(Name);

            if (ObjectKnowledges == null)
            {
                ObjectKnowledges = new List<ObjectKnowledge>();
                return;
            }

            // A new list is built instead of removing items in place, so the list object
            // previously held by the field is not changed.
            List<ObjectKnowledge> normalized = new List<ObjectKnowledge>(ObjectKnowledges.Count);
            for (int i = 0; i < ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge knowledge = ObjectKnowledges[i];
                if (knowledge == null)
                {
                    continue;
                }
                knowledge.NormalizeInbound();
                normalized.Add(knowledge);
            }
            ObjectKnowledges = normalized;
        }


        internal string ToReadableString(ContextGroupRenderingSettings settingsOverride = null)
        {
            return ObjectContextGroupPrinter.PrintDataReadable(this, settingsOverride);
        }

        internal string ToJson()
        {
            return ObjectContextGroupPrinter.PrintDataJSON(this);
        }

        /// <summary>
        /// Keeps at most the first maxLines entries after normalization, and negative counts act as
        /// zero. With five entries and maxLines 3 the first three stay; with maxLines -2 the list
        /// is emptied.
        /// </summary>
        internal void TruncateKnowledges(int maxLines)
        {
            Key();

            if (maxLines < 0)
            {
                maxLines = 0;
            }

            if (ObjectKnowledges.Count <= maxLines)
            {
                return;
            }
            ObjectKnowledges = ObjectKnowledges.GetRange(0, maxLines);
        }


        /// <summary>
        /// Clones through the copying constructor.
        /// </summary>
        public INode Clone()
        {
            return new ObjectContextGroup(this);
        }

        /// <summary>
        /// Union-style combine. Each incoming entry is merged into a matching local entry found
        /// through the index; otherwise a copy of it is appended. A non-group incoming node returns
        /// the report without changes. The group's own Id, Name, settings and collapse flag are not
        /// touched.
        /// </summary>
        public ChangeReport Attach(INode incoming, ChangeReport report = null)
        {
            Key();
            if (report == null)
            {
                report = new ChangeReport();
            }
            report.EnsureMessages();
            if (!(incoming is ObjectContextGroup other))
            {
                return report;
            }
            other.Key();
            // The index covers this group's own entries and is used to find matches for incoming
            // ones.
            ObjectKnowledgeIndex bucketMap = new ObjectKnowledgeIndex(ObjectKnowledges);

            for (int i = 0; i < other.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge incomingOk = other.ObjectKnowledges[i];
                if (bucketMap.TryGetById(incomingOk, out ObjectKnowledge actualOk))
                {
                    actualOk.Merge(incomingOk, report);
                }
                else
                {
                    ObjectKnowledge copy = new ObjectKnowledge(incomingOk);
                    ObjectKnowledges.Add(copy);
                    // Indexing the new copy means a later incoming entry with the same id merges
                    // into it instead of being appended a second time.
                    bucketMap.Add(copy);
                    report.MarkChanged();
                }
            }
            return report;
        }

        /// <summary>
        /// Filters this group down to entries the incoming group contains, keeping only the first
        /// entry for each non-empty id; incoming entries are never merged or added. For example,
        /// own [A, B, B] against incoming [B] gives [B] and calls MarkChanged twice, once for A and
        /// once for the second B.
        /// </summary>
        public ChangeReport Detach(INode incoming, ChangeReport report = null)
        {
            Key();
            if (report == null)
            {
                report = new ChangeReport();
            }
            report.EnsureMessages();
            if (!(incoming is ObjectContextGroup other))
            {
                return report;
            }
            other.Key();
            // Here the index covers the incoming entries, since each own entry is checked against
            // them.
            ObjectKnowledgeIndex bucketMap = new ObjectKnowledgeIndex(other.ObjectKnowledges);

            List<ObjectKnowledge> filteredObjectKnowledges = new List<ObjectKnowledge>(ObjectKnowledges.Count);
            HashSet<string> seenIds = new HashSet<string>(StringComparer.Ordinal);

            for (int i = 0; i < ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge actualOk = ObjectKnowledges[i];
                if (!bucketMap.Contains(actualOk))
                {
                    report.MarkChanged();
                    continue;
                }
                // Entries with an empty id are dropped even when the index contains them.
                if (string.IsNullOrEmpty(actualOk.Id))
                {
                    report.MarkChanged();
                    continue;
                }
                // HashSet.Add returns false for a repeated id, so only the first entry with that
                // id survives.
                if (!seenIds.Add(actualOk.Id))
                {
                    report.MarkChanged();
                    continue;
                }
                filteredObjectKnowledges.Add(actualOk);
            }
            ObjectKnowledges = filteredObjectKnowledges;
            return report;
        }

        /// <summary>
        /// Same filtering as Detach, but each surviving entry also takes the incoming entry's
        /// values through ObjectKnowledge.Merge. Incoming entries with no local match are not
        /// added, so the result is the overlap of both groups.
        /// </summary>
        public ChangeReport Merge(INode incoming, ChangeReport report = null)
        {
            Key();
            if (report == null)
            {
                report = new ChangeReport();
            }
            report.EnsureMessages();
            if (!(incoming is ObjectContextGroup other))
            {
                return report;
            }
            other.Key();
            ObjectKnowledgeIndex bucketMap = new ObjectKnowledgeIndex(other.ObjectKnowledges);

            List<ObjectKnowledge> filteredObjectKnowledges = new List<ObjectKnowledge>(ObjectKnowledges.Count);
            HashSet<string> seenIds = new HashSet<string>(StringComparer.Ordinal);

            for (int i = 0; i < ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge actualOk = ObjectKnowledges[i];
                if (!bucketMap.TryGetById(actualOk, out ObjectKnowledge incomingOk))
                {
                    report.MarkChanged();
                    continue;
                }
                if (string.IsNullOrEmpty(actualOk.Id))
                {
                    report.MarkChanged();
                    continue;
                }
                if (!seenIds.Add(actualOk.Id))
                {
                    report.MarkChanged();
                    continue;
                }
                // Merge runs only for kept entries, after the empty-id and duplicate checks have
                // passed.
                actualOk.Merge(incomingOk, report);
                filteredObjectKnowledges.Add(actualOk);
            }

            ObjectKnowledges = filteredObjectKnowledges;
            return report;
        }


        /// <summary>
        /// Resolves each entry to its GameObject and collects the distinct transform roots, so two
        /// children under one root yield one item. Entries that don't resolve are skipped. The
        /// order follows the HashSet rather than the entry list. The registry must be non-null for
        /// entries with no cached object.
        /// </summary>
        public List<GameObject> GetRootGameObjects(GameObjectRegistry registry)
        {
            HashSet<GameObject> roots = new HashSet<GameObject>();
            foreach (ObjectKnowledge ok in ObjectKnowledges)
            {
                GameObject go = ok.GetGameObject(registry);
                if (go != null)
                {
                    roots.Add(go.transform.root.gameObject);
                }
            }
            return new List<GameObject>(roots);
        }

        /// <summary>
        /// Returns null when either argument is null. Otherwise it maps the object to an id through
        /// the registry and looks that id up.
        /// </summary>
        public ObjectKnowledge FindKnowledgeFor(NimbleRegistry registry, GameObject go)
        {
            if (registry == null || go == null)
            {
                return null;
            }
            return FindById(registry.GetGameObjectId(go));
        }

        public ObjectKnowledge FindById(string goId)
        {
            if (string.IsNullOrEmpty(goId))
            {
                return null;
            }
            // Returns the first entry whose Id equals goId ordinally, or null when none does.
            return ObjectKnowledges.Find(ok => ok.Id == goId);
        }

        /// <summary>
        /// Collects distinct non-empty ids, compared ordinally. Their order comes from the HashSet
        /// and is not tied to entry order.
        /// </summary>
        public List<string> GetUniqueIds()
        {
            HashSet<string> ids = new HashSet<string>(StringComparer.Ordinal);
            foreach (ObjectKnowledge ok in ObjectKnowledges)
            {
                if (!string.IsNullOrEmpty(ok.Id))
                {
                    ids.Add(ok.Id);
                }
            }
            return ids.ToList();
        }
    }
}
