using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEngine;

namespace ElvoLia.Indexing
{
    /// <summary>
    /// Everything a ticket knows about the project: scene, prefab and file context groups, the
    /// codebase data and the project's meta data. Copies never share groups with the source.
    /// </summary>
    [Serializable]
    internal class TicketContext
    {
        [JsonProperty("projectMetaContext")]
        [SerializeField] internal ProjectMetaContext projectMetaContext;

        [JsonProperty("codebaseContextData")]
        [SerializeField] internal CodebaseContextData codebaseContextData;

        [JsonProperty("sceneContext")]
        [SerializeField] internal SceneContext sceneContext;

        [JsonProperty("prefabsContext")]
        [SerializeField] internal PrefabsContext prefabsContext;

        [JsonProperty("filesContext")]
        [SerializeField] internal FilesContext filesContext;

        internal TicketContext()
        {
            projectMetaContext = new ProjectMetaContext();
            codebaseContextData = new CodebaseContextData();
            sceneContext = new SceneContext();
            prefabsContext = new PrefabsContext();
            filesContext = new FilesContext();
        }

        internal TicketContext(TicketContext other)
        {
            projectMetaContext = new ProjectMetaContext(other?.projectMetaContext);
            codebaseContextData = other?.codebaseContextData == null ? new CodebaseContextData() : new CodebaseContextData(other.codebaseContextData);
            sceneContext = new SceneContext(other?.sceneContext);
            prefabsContext = new PrefabsContext(other?.prefabsContext);
            filesContext = new FilesContext(other?.filesContext);
        }

        [JsonConstructor]
        internal TicketContext(
            [JsonProperty("projectMetaContext")] ProjectMetaContext projectMetaContext,
            [JsonProperty("codebaseContextData")] CodebaseContextData codebaseContextData,
            [JsonProperty("sceneContext")] SceneContext sceneContext,
            [JsonProperty("prefabsContext")] PrefabsContext prefabsContext,
            [JsonProperty("filesContext")] FilesContext filesContext)
        {
            this.projectMetaContext = projectMetaContext ?? new ProjectMetaContext();
            this.codebaseContextData = codebaseContextData ?? new CodebaseContextData();
            this.sceneContext = sceneContext ?? new SceneContext();
            this.prefabsContext = prefabsContext ?? new PrefabsContext();
            this.filesContext = filesContext ?? new FilesContext();
        }

        /// <summary>
        /// A context group id made from the name that no group of this context and none of the
        /// reserved ids already use: the name itself, else the name with "_2", "_3", ...
        /// </summary>
        internal string NewGroupId(string name, string[] reservedIds = null)
        {
            string baseId = string.IsNullOrWhiteSpace(name) ? "context" : name.Trim();
            HashSet<string> taken = new HashSet<string>(StringComparer.Ordinal);
            taken.UnionWith(sceneContext.CollectIds());
            taken.UnionWith(prefabsContext.CollectIds());
            taken.UnionWith(filesContext.CollectIds());
            if (reservedIds != null)
            {
                taken.UnionWith(reservedIds.Where(id => id != null));
            }

            string id = baseId;
            for (int suffix = 2; taken.Contains(id); suffix++)
            {
                id = baseId + "_" + suffix;
            }
            return id;
        }

        /// <summary>
        /// Binds the object groups to the ticket's registry, so their records resolve to the scene
        /// objects and prefabs they name.
        /// </summary>
        internal void BindGroups(Ticket ticket)
        {
            var registry = ticket?.registry?.GameObjectRegistry;
            if (registry == null)
            {
                return;
            }

            foreach (ObjectContextGroup group in sceneContext.AllGroups())
            {
                Execution.GameObjectBinder.BindSceneGroup(group, registry);
            }
            foreach (ObjectContextGroup group in prefabsContext.AllGroups())
            {
                Execution.GameObjectBinder.BindPrefabGroup(group, registry);
            }
        }

        /// <summary>
        /// The context groups as text for the prompt: scene, prefab and file groups in that order,
        /// one group per block; empty groups are left out.
        /// </summary>
        internal string SerializeForPrompt(Ticket ticket)
        {
            List<string> blocks = new List<string>();
            foreach (ObjectContextGroup group in sceneContext.AllGroups().Concat(prefabsContext.AllGroups()))
            {
                if (group.ObjectKnowledges != null && group.ObjectKnowledges.Count > 0)
                {
                    blocks.Add(group.ToReadableString(null).Trim());
                }
            }
            foreach (FileContextGroup group in filesContext.groups.Append(filesContext.userReferenceFileContextGroup))
            {
                if (group?.FileKnowledges != null && group.FileKnowledges.Count > 0)
                {
                    blocks.Add(group.ToContextString(true, null).Trim());
                }
            }
            return string.Join(Environment.NewLine, blocks);
        }
    }

    /// <summary>
    /// Scene object groups: the staged ones, those a manage command has not staged yet, and the
    /// user's references.
    /// </summary>
    [Serializable]
    internal class SceneContext
    {
        [JsonProperty("groups")]
        [SerializeField] internal List<ObjectContextGroup> groups;

        [JsonProperty("unstagedGroups")]
        [SerializeField] internal List<ObjectContextGroup> unstagedGroups;

        [JsonProperty("userReferenceSceneContextGroup")]
        [SerializeField] internal ObjectContextGroup userReferenceSceneContextGroup;

        internal SceneContext()
        {
            groups = new List<ObjectContextGroup>();
            unstagedGroups = new List<ObjectContextGroup>();
            userReferenceSceneContextGroup = new ObjectContextGroup();
        }

        internal SceneContext(SceneContext other)
        {
            groups = ObjectGroups.Clone(other?.groups);
            unstagedGroups = ObjectGroups.Clone(other?.unstagedGroups);
            userReferenceSceneContextGroup = new ObjectContextGroup(other?.userReferenceSceneContextGroup);
        }

        [JsonConstructor]
        internal SceneContext(
            [JsonProperty("groups")] List<ObjectContextGroup> groups,
            [JsonProperty("unstagedGroups")] List<ObjectContextGroup> unstagedGroups,
            [JsonProperty("userReferenceSceneContextGroup")] ObjectContextGroup userReferenceSceneContextGroup)
        {
            this.groups = ObjectGroups.Clone(groups);
            this.unstagedGroups = ObjectGroups.Clone(unstagedGroups);
            this.userReferenceSceneContextGroup = new ObjectContextGroup(userReferenceSceneContextGroup);
        }

        internal HashSet<string> CollectIds() => ObjectGroups.CollectIds(AllGroups());

        internal IEnumerable<ObjectContextGroup> AllGroups() => ObjectGroups.All(groups, unstagedGroups, userReferenceSceneContextGroup);
    }

    /// <summary>
    /// Prefab object groups, kept as the scene ones are.
    /// </summary>
    [Serializable]
    internal class PrefabsContext
    {
        [JsonProperty("groups")]
        [SerializeField] internal List<ObjectContextGroup> groups;

        [JsonProperty("unstagedGroups")]
        [SerializeField] internal List<ObjectContextGroup> unstagedGroups;

        [JsonProperty("userReferencePrefabContextGroup")]
        [SerializeField] internal ObjectContextGroup userReferencePrefabContextGroup;

        internal PrefabsContext()
        {
            groups = new List<ObjectContextGroup>();
            unstagedGroups = new List<ObjectContextGroup>();
            userReferencePrefabContextGroup = new ObjectContextGroup();
        }

        internal PrefabsContext(PrefabsContext other)
        {
            groups = ObjectGroups.Clone(other?.groups);
            unstagedGroups = ObjectGroups.Clone(other?.unstagedGroups);
            userReferencePrefabContextGroup = new ObjectContextGroup(other?.userReferencePrefabContextGroup);
        }

        [JsonConstructor]
        internal PrefabsContext(
            [JsonProperty("groups")] List<ObjectContextGroup> groups,
            [JsonProperty("unstagedGroups")] List<ObjectContextGroup> unstagedGroups,
            [JsonProperty("userReferencePrefabContextGroup")] ObjectContextGroup userReferencePrefabContextGroup)
        {
            this.groups = ObjectGroups.Clone(groups);
            this.unstagedGroups = ObjectGroups.Clone(unstagedGroups);
            this.userReferencePrefabContextGroup = new ObjectContextGroup(userReferencePrefabContextGroup);
        }

        internal HashSet<string> CollectIds() => ObjectGroups.CollectIds(AllGroups());

        internal IEnumerable<ObjectContextGroup> AllGroups() => ObjectGroups.All(groups, unstagedGroups, userReferencePrefabContextGroup);
    }

    internal static class ObjectGroups
    {
        internal static List<ObjectContextGroup> Clone(List<ObjectContextGroup> source)
        {
            return source == null
                ? new List<ObjectContextGroup>()
                : source.Where(group => group != null).Select(group => new ObjectContextGroup(group)).ToList();
        }

        internal static IEnumerable<ObjectContextGroup> All(List<ObjectContextGroup> groups, List<ObjectContextGroup> unstagedGroups, ObjectContextGroup userReference)
        {
            return groups.Concat(unstagedGroups).Append(userReference).Where(group => group != null);
        }

        internal static HashSet<string> CollectIds(IEnumerable<ObjectContextGroup> groups)
        {
            HashSet<string> ids = new HashSet<string>(StringComparer.Ordinal);
            foreach (ObjectContextGroup group in groups)
            {
                if (!string.IsNullOrEmpty(group.Id))
                {
                    ids.Add(group.Id);
                }
            }
            return ids;
        }
    }

    /// <summary>
    /// What the project is: its dimension (as the planner, the engine and the UI name it), its
    /// description and set-up, the sprite perspective and the render pipeline.
    /// </summary>
    [Serializable]
    internal class ProjectMetaContext
    {
        [JsonProperty("projectDimension")] [SerializeField] internal string projectDimension;
        [JsonProperty("projectDimensionTechnical")] [SerializeField] internal string projectDimensionTechnical;
        [JsonProperty("projectDimensionUI")] [SerializeField] internal string projectDimensionUI;
        [JsonProperty("projectDescription")] [SerializeField] internal string projectDescription;
        [JsonProperty("projectSetup")] [SerializeField] internal string projectSetup;
        [JsonProperty("spritePerspective")] [SerializeField] internal int spritePerspective;
        [JsonProperty("renderPipelineInfo")] [SerializeField] internal RenderPipelineInfo renderPipelineInfo;

        internal ProjectMetaContext()
        {
            projectDimension = string.Empty;
            projectDimensionTechnical = string.Empty;
            projectDimensionUI = string.Empty;
            projectDescription = string.Empty;
            projectSetup = string.Empty;
            renderPipelineInfo = new RenderPipelineInfo();
        }

        internal ProjectMetaContext(ProjectMetaContext other) : this()
        {
            if (other == null)
            {
                return;
            }
            projectDimension = other.projectDimension;
            projectDimensionTechnical = other.projectDimensionTechnical;
            projectDimensionUI = other.projectDimensionUI;
            projectDescription = other.projectDescription;
            projectSetup = other.projectSetup;
            spritePerspective = other.spritePerspective;
            renderPipelineInfo = other.renderPipelineInfo == null ? new RenderPipelineInfo() : new RenderPipelineInfo
            {
                PipelineType = other.renderPipelineInfo.PipelineType,
                DisplayName = other.renderPipelineInfo.DisplayName,
                RenderingMode = other.renderPipelineInfo.RenderingMode
            };
        }
    }
}
