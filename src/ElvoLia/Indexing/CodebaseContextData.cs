/*
 * Holds the state of one codebase context build: the task text, the chain-of-thought text, crawl
 * tasks, a system map of script nodes, two lists of slice sets, the indexed project text and the
 * used class names. An instance starts out empty, is copied, is read from JSON, or comes from
 * CreateWithProject. It then grows through MergeFrom or MergeNodesAndViews, which pass the node
 * and slice lists to ScriptIndexMerger and keep whatever list that call returns.
 * RemoveInvalidEntries prunes those lists through SliceSetCloner, SimpleSystemMapString renders
 * the system map through ScriptReportBuilder, and TakeNextCrawlerIndex hands out sequential
 * indexes from a counter that is never serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common;
using Newtonsoft.Json;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace ElvoLia.Indexing
{
    [Serializable]
    internal class CodebaseContextData
    {
        [JsonProperty("ContextBuildTask")]
        [SerializeField] internal string ContextBuildTask;

        [JsonProperty("ContextBuildChainOfThought")]
        [SerializeField] internal string ContextBuildChainOfThought;

        [JsonProperty("CrawlTasks")]
        [SerializeField] internal List<CrawlTaskData> CrawlTasks;

        [JsonProperty("SystemMap")]
        [SerializeField] internal List<ScriptNode> SystemMap;
        
        [JsonProperty("SourceView")]
        [SerializeField] internal List<SliceSet> SourceView;
        
        [JsonProperty("CumulativeSourceView")]
        [SerializeField] internal List<SliceSet> CumulativeSourceView;

        /// <summary>
        /// This field is left out of both JSON and Unity serialization, so it is empty after any
        /// round trip and has to be set again, for example through CreateWithProject.
        /// </summary>
        [JsonIgnore]
        [NonSerialized] internal string FullIndexedProject;

        [JsonProperty("UsedClassNames")]
        [HideInInspector]
        [SerializeField]
        internal HashSet<string> UsedClassNames;

        /// <summary>
        /// Only TakeNextCrawlerIndex reads this counter. It is not serialized, and neither the copy
        /// constructor nor the JSON constructor sets it, so every new instance starts numbering at
        /// 0.
        /// </summary>
        [JsonIgnore]
        [NonSerialized] private int _nextCrawlerMajorIndex;

        /// <summary>
        /// TrueForAll returns true for an empty list, so a context with no crawl tasks counts as
        /// done.
        /// </summary>
        [JsonIgnore]
        internal bool AllDone => CrawlTasks.TrueForAll(e => e.Done);

        /// <summary>
        /// Every collection starts non-null. IsEmpty, AllDone and the merge methods rely on this,
        /// because they dereference these fields without checking them.
        /// </summary>
        internal CodebaseContextData()
        {
            ContextBuildTask = string.Empty;
            ContextBuildChainOfThought = string.Empty;
            CrawlTasks = new List<CrawlTaskData>();
            SystemMap = new List<ScriptNode>();
            SourceView = new List<SliceSet>();
            CumulativeSourceView = new List<SliceSet>();
            FullIndexedProject = string.Empty;
            UsedClassNames = new HashSet<string>();
        }

        /// <summary>
        /// A null other gives the same empty state as the parameterless constructor. Otherwise each
        /// list is rebuilt with newly constructed elements, and null entries are kept at their
        /// positions, unlike the merge methods, which drop them. The strings are copied as they
        /// are, the class names go into a new set, and the crawler counter is not carried over.
        /// </summary>
        internal CodebaseContextData(CodebaseContextData other)
        {
            if (other == null)
            {
                ContextBuildTask = string.Empty;
                ContextBuildChainOfThought = string.Empty;
                CrawlTasks = new List<CrawlTaskData>();
                SystemMap = new List<ScriptNode>();
                SourceView = new List<SliceSet>();
                CumulativeSourceView = new List<SliceSet>();
                FullIndexedProject = string.Empty;
                UsedClassNames = new HashSet<string>();
                return;
            }

            ContextBuildTask = other.ContextBuildTask;
            ContextBuildChainOfThought = other.ContextBuildChainOfThought;
            CrawlTasks = new List<CrawlTaskData>();
            if (other.CrawlTasks != null)
            {
                for (int i = 0; i < other.CrawlTasks.Count; i++)
                {
                    CrawlTaskData crawlTask = other.CrawlTasks[i];
                    if (crawlTask == null)
                    {
                        CrawlTasks.Add(null);
                    }
                    else
                    {
                        CrawlTasks.Add(new CrawlTaskData(crawlTask));
                    }
                }
            }

            SystemMap = new List<ScriptNode>();
            if (other.SystemMap != null)
            {
                for (int i = 0; i < other.SystemMap.Count; i++)
                {
                    ScriptNode scriptNode = other.SystemMap[i];
                    if (scriptNode == null)
                    {
                        SystemMap.Add(null);
                    }
                    else
                    {
                        SystemMap.Add(new ScriptNode(scriptNode));
                    }
                }
            }

            SourceView = new List<SliceSet>();
            if (other.SourceView != null)
            {
                for (int i = 0; i < other.SourceView.Count; i++)
                {
                    SliceSet sliceSet = other.SourceView[i];
                    if (sliceSet == null)
                    {
                        SourceView.Add(null);
                    }
                    else
                    {
                        SourceView.Add(new SliceSet(sliceSet));
                    }
                }
            }

            CumulativeSourceView = new List<SliceSet>();
            if (other.CumulativeSourceView != null)
            {
                for (int i = 0; i < other.CumulativeSourceView.Count; i++)
                {
                    SliceSet sliceSet = other.CumulativeSourceView[i];
                    if (sliceSet == null)
                    {
                        CumulativeSourceView.Add(null);
                    }
                    else
                    {
                        CumulativeSourceView.Add(new SliceSet(sliceSet));
                    }
                }
            }

            FullIndexedProject = other.FullIndexedProject;
            UsedClassNames = other.UsedClassNames != null ? new HashSet<string>(other.UsedClassNames) : new HashSet<string>();
        }

        /// <summary>
        /// No JSON key feeds FullIndexedProject, so it is reset to empty here. The two text fields
        /// stay null when their keys are missing, and IsEmpty and MergeFrom treat that the same as
        /// blank text.
        /// </summary>
        [JsonConstructor]
        internal CodebaseContextData(
            [JsonProperty("ContextBuildTask")]
            string contextBuildTask,
            [JsonProperty("ContextBuildChainOfThought")]
            string contextBuildChainOfThought,
            [JsonProperty("CrawlTasks")] 
            List<CrawlTaskData> crawlTasks,
            [JsonProperty("SystemMap")]
            List<ScriptNode> systemMap,
            [JsonProperty("SourceView")]
            List<SliceSet> sourceView,
            [JsonProperty("CumulativeSourceView")]
            List<SliceSet> cumulativeSourceView,
            [JsonProperty("UsedClassNames")]
            HashSet<string> usedClassNames)
        {
            ContextBuildTask = contextBuildTask;
            ContextBuildChainOfThought = contextBuildChainOfThought;
            // Deserialized lists and the class-name set are taken as given, not copied; a payload
            // that omits a key or holds null for it gets an empty list or set instead.
            CrawlTasks = crawlTasks ?? new List<CrawlTaskData>();
            SystemMap = systemMap ?? new List<ScriptNode>();
            SourceView = sourceView ?? new List<SliceSet>();
            CumulativeSourceView = cumulativeSourceView ?? new List<SliceSet>();

            FullIndexedProject = string.Empty;

            UsedClassNames = usedClassNames ?? new HashSet<string>();
        }

        /// <summary>
        /// The given set is stored by reference and not copied, so later changes the caller makes
        /// to that set also show up in this instance, and the reverse.
        /// </summary>
        internal static CodebaseContextData CreateWithProject(string fullIndexedProject, HashSet<string> usedClassNames)
        {
            return new CodebaseContextData
            {
                FullIndexedProject = fullIndexedProject,
                UsedClassNames = usedClassNames
            };
        }

        /// <summary>
        /// Interlocked.Increment returns the new value, so subtracting one gives 0 on the first
        /// call, then 1, 2 and so on. The increment is atomic, so concurrent callers never receive
        /// the same index.
        /// </summary>
        internal int TakeNextCrawlerIndex()
        {
            return Interlocked.Increment(ref _nextCrawlerMajorIndex) - 1;
        }

        /// <summary>
        /// Folds other into this instance, and other must be non-null. Each text field is taken
        /// from other only when this one is null or whitespace, so the first non-blank value stays.
        /// </summary>
        internal void MergeFrom(CodebaseContextData other)
        {
            if (string.IsNullOrWhiteSpace(ContextBuildTask))
            {
                ContextBuildTask = other.ContextBuildTask;
            }

            if (string.IsNullOrWhiteSpace(ContextBuildChainOfThought))
            {
                ContextBuildChainOfThought = other.ContextBuildChainOfThought;
            }

            if (string.IsNullOrWhiteSpace(FullIndexedProject))
            {
                FullIndexedProject = other.FullIndexedProject;
            }

            // Crawl tasks are appended with no duplicate check, as new objects built from other's
            // non-null entries. Class names are unioned, so duplicates collapse.
            if (other.CrawlTasks != null)
            {
                CrawlTasks.AddRange(other.CrawlTasks.Where(e => e != null).Select(e => new CrawlTaskData(e)));
            }

            if (other.UsedClassNames != null)
            {
                UsedClassNames.UnionWith(other.UsedClassNames);
            }

            // An empty or missing list in other skips the merge and leaves the current list
            // instance alone. Otherwise the list returned by ScriptIndexMerger replaces the
            // reference.
            if (other.SystemMap != null && other.SystemMap.Count > 0)
            {
                var newSystemMap = other.SystemMap.Where(e => e != null).Select(e => new ScriptNode(e)).ToList();
                SystemMap = ScriptIndexMerger.MergeScriptNodeLists(SystemMap, newSystemMap);
            }

            if (other.SourceView != null && other.SourceView.Count > 0)
            {
                var newSourceView = other.SourceView.Where(e => e != null).Select(e => new SliceSet(e)).ToList();
                SourceView = ScriptIndexMerger.MergeScriptNodeLists(SourceView, newSourceView);
            }

            if (other.CumulativeSourceView != null && other.CumulativeSourceView.Count > 0)
            {
                var newCumulativeSourceView = other.CumulativeSourceView.Where(e => e != null).Select(e => new SliceSet(e)).ToList();
                CumulativeSourceView = ScriptIndexMerger.MergeScriptNodeLists(CumulativeSourceView, newCumulativeSourceView);
            }
        }

        /// <summary>
        /// Does the same list merging as the end of MergeFrom, but from loose lists. Leaving
        /// cumulativeSourceView at its default null keeps CumulativeSourceView unchanged, and the
        /// text fields, crawl tasks and class names are never touched.
        /// </summary>
        internal void MergeNodesAndViews(List<ScriptNode> systemMap, List<SliceSet> sourceView, List<SliceSet> cumulativeSourceView = null)
        {
            if (systemMap != null && systemMap.Count > 0)
            {
                var newSystemMap = systemMap.Where(e => e != null).Select(e => new ScriptNode(e)).ToList();
                SystemMap = ScriptIndexMerger.MergeScriptNodeLists(SystemMap, newSystemMap);
            }

            if (sourceView != null && sourceView.Count > 0)
            {
                var newSourceView = sourceView.Where(e => e != null).Select(e => new SliceSet(e)).ToList();
                SourceView = ScriptIndexMerger.MergeScriptNodeLists(SourceView, newSourceView);
            }

            if (cumulativeSourceView != null && cumulativeSourceView.Count > 0)
            {
                var newCumulativeSourceView = cumulativeSourceView.Where(e => e != null).Select(e => new SliceSet(e)).ToList();
                CumulativeSourceView = ScriptIndexMerger.MergeScriptNodeLists(CumulativeSourceView, newCumulativeSourceView);
            }
        }

        /// <summary>
        /// Null and invalid entries are removed, by whatever rule SliceSetCloner
        /// applies. Each call replaces the lists with new instances.
        /// </summary>
        internal void RemoveInvalidEntries()
        {
            SystemMap = SystemMap.Where(SliceSetCloner.IsValidScriptNode).ToList();
            SourceView = SliceSetCloner.CloneValidSlices(SourceView);
            CumulativeSourceView = SliceSetCloner.CloneValidSlices(CumulativeSourceView);
        }

        internal string SimpleSystemMapString
        {
            get
            {
                // An empty map returns an empty string straight away, without calling
                // ScriptReportBuilder.
                if (SystemMap.Count == 0)
                {
                    return string.Empty;
                }

                return ScriptReportBuilder.BuildRuntimeView(SystemMap);
            }
        }

        /// <summary>
        /// Whitespace-only text counts as empty, but a single null entry in any list counts as
        /// content.
        /// </summary>
        internal bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(ContextBuildTask) &&
                   string.IsNullOrWhiteSpace(ContextBuildChainOfThought) &&
                   CrawlTasks.Count == 0 &&
                   SystemMap.Count == 0 &&
                   SourceView.Count == 0 &&
                   CumulativeSourceView.Count == 0 &&
                   string.IsNullOrWhiteSpace(FullIndexedProject) &&
                   UsedClassNames.Count == 0;
        }
    }
}
