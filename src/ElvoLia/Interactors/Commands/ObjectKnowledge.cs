/*
 * Records what is known about one scene object: its id, name, parent id, settings, components and
 * optional geometry, plus a cached reference to the resolved GameObject. NormalizeInbound ensures
 * there is no null parent id, settings object or component list, and no null components. The copy
 * and JSON constructors call it, and Merge runs it on both sides before comparing. Merge folds an
 * incoming object into this one field by field under path labels and matches components by name
 * and index, appending copies of unmatched ones. Printing and component removal are handed to
 * helper classes.
 */
using App.Config;
using App.Factories;
using ElvoLia.Tickets;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal class ObjectKnowledge
    {
        /// <summary>
        /// Private and without serialization attributes, so neither Newtonsoft nor Unity stores it.
        /// It is set by GetGameObject, the copy constructor, or the JSON constructor's optional
        /// argument.
        /// </summary>
        private GameObject _gameObjectCache;

        [JsonProperty("Id_OK")]
        [SerializeField] internal string Id;

        [JsonProperty("Name_OK")]
        [SerializeField] internal string Name;

        [JsonProperty("ParentId_OK")]
        [SerializeField] internal StringC ParentId;

        [JsonProperty("Settings_OK")]
        [SerializeField] internal ObjectSettingsKnowledge Settings;

        [JsonProperty("Components_OK")]
        [SerializeField] internal List<ComponentKnowledge> Components;

        /// <summary>
        /// The only part that may stay null after normalization; the copy constructor copies it
        /// only when present.
        /// </summary>
        [JsonProperty("VisualGeometryData_OK")]
        [SerializeField] internal VisualGeometryData VisualGeometryData;

        internal ObjectKnowledge()
        {
            Id = string.Empty;
            Name = string.Empty;
            ParentId = new StringC(false, string.Empty);
            Settings = new ObjectSettingsKnowledge();
            Components = new List<ComponentKnowledge>();
            VisualGeometryData = null;
        }

        /// <summary>
        /// A null source gives the same defaults as the parameterless constructor. Otherwise the
        /// parent id, settings, geometry and each non-null component are rebuilt through their copy
        /// constructors, while the cached GameObject reference is shared.
        /// </summary>
        internal ObjectKnowledge(ObjectKnowledge other)
        {
            if (other == null)
            {
                Id = string.Empty;
                Name = string.Empty;
                ParentId = new StringC(false, string.Empty);
                Settings = new ObjectSettingsKnowledge();
                Components = new List<ComponentKnowledge>();
                VisualGeometryData = null;
                return;
            }

            _gameObjectCache = other._gameObjectCache;
            Id = other.Id;
            Name = other.Name;
            ParentId = other.ParentId == null ? new StringC(false, string.Empty) : new StringC(other.ParentId);
            Settings = other.Settings == null ? new ObjectSettingsKnowledge() : new ObjectSettingsKnowledge(other.Settings);
            Components = new List<ComponentKnowledge>();
            VisualGeometryData = other.VisualGeometryData == null ? null : new VisualGeometryData(other.VisualGeometryData);

            if (other.Components != null)
            {
                for (int i = 0; i < other.Components.Count; i++)
                {
                    ComponentKnowledge comp = other.Components[i];
                    if (comp != null)
                    {
                        Components.Add(new ComponentKnowledge(comp));
                    }
                }
            }

            NormalizeInbound();
        }

        /// <summary>
        /// Fields are assigned as read and normalized immediately, so JSON missing any part still
        /// yields a usable object. The cache is set after normalization, which does not touch it.
        /// </summary>
        [JsonConstructor]
        internal ObjectKnowledge(
            [JsonProperty("Id_OK")] string id,
            [JsonProperty("Name_OK")] string name,
            [JsonProperty("ParentId_OK")] StringC parentId,
            [JsonProperty("Settings_OK")] ObjectSettingsKnowledge settings,
            [JsonProperty("Components_OK")] List<ComponentKnowledge> components,
            [JsonProperty("VisualGeometryData_OK")] VisualGeometryData visualGeometryData,
            [JsonProperty("GameObjectRef_OK")] GameObject gameObjectRef = null)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            Settings = settings;
            Components = components;
            VisualGeometryData = visualGeometryData;
            NormalizeInbound();
            _gameObjectCache = gameObjectRef;
        }

        /// <summary>
        /// Replaces a null parent id, settings object or component list with defaults, normalizes
        /// the settings and each component, and moves non-null components into a fresh list.
        /// ObjectContextGroup.Key calls this for every entry.
        /// </summary>
        internal void NormalizeInbound()
        {
            Id = ArgumentNormalizer.OrEmpty(Id);
            Name = ArgumentNormalizer.OrEmpty(Name);

            if (ParentId == null)
            {
                ParentId = new StringC(false, string.Empty);
            }
            if (Settings == null)
            {
                Settings = new ObjectSettingsKnowledge();
            }
            Settings.NormalizeInbound();

            if (Components == null)
            {
                Components = new List<ComponentKnowledge>();
                return;
            }
            List<ComponentKnowledge> normalized = new List<ComponentKnowledge>(Components.Count);
            for (int i = 0; i < Components.Count; i++)
            {
                ComponentKnowledge comp = Components[i];
                if (comp == null)
                {
                    continue;
                }
                comp.NormalizeInbound();
                normalized.Add(comp);
            }
            Components = normalized;
        }

        /// <summary>
        /// Looks the object up only while the cache is empty. A null lookup result leaves the cache
        /// null, so the next call tries again. The registry must be non-null whenever the cache is
        /// empty.
        /// </summary>
        internal GameObject GetGameObject(GameObjectRegistry registry)
        {
            if (_gameObjectCache == null)
            {
                _gameObjectCache = registry.FindObjectById(Id, Direction.Neutral);
            }
            return _gameObjectCache;
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null, bool printIDs = true, bool printParent = false)
        {
            return ObjectKnowledgePrinter.PrintDataReadable(this, settings, printIDs, printParent);
        }

        internal string PrintDataJSON()
        {
            return ObjectKnowledgePrinter.PrintDataJSON(this, PrintOptions.Default);
        }

        internal string PrintDataJSON(PrintOptions options)
        {
            return ObjectKnowledgePrinter.PrintDataJSON(this, options);
        }

        internal void DeleteComponentValue(string componentName, string valueName)
        {
            KnowledgeEditor.RemoveComponentValue(this, componentName, valueName);
        }

        internal void DeleteComponent(string componentName)
        {
            KnowledgeEditor.RemoveComponentsByName(this, componentName);
        }

        /// <summary>
        /// Normalizes both sides, then compares field by field under path labels, recording into
        /// the shared report. A null other returns the report unchanged. Components present only
        /// locally are kept.
        /// </summary>
        internal ChangeReport Merge(ObjectKnowledge other, ChangeReport report = null)
        {
            NormalizeInbound();
            if (report == null)
            {
                report = new ChangeReport();
            }
            report.EnsureMessages();

            if (other == null)
            {
                return report;
            }
            other.NormalizeInbound();

            // The label uses the local id when set, else the incoming one; Id "abc" gives labels
            // like "Object abc.Name". It is computed before the Id comparison below can change Id.
            string objectName = !string.IsNullOrEmpty(Id) ? Id : other.Id;
            string path = "Object " + objectName;

            ChangeComparer.ApplyIfChanged(ref Id, other.Id, s => !string.IsNullOrEmpty(s), path + ".Id", report);
            ChangeComparer.ApplyIfChanged(ref Name, other.Name, s => !string.IsNullOrEmpty(s), path + ".Name", report);
            ChangeComparer.CompareString(ParentId, other.ParentId, path + ".ParentId", report);

            Settings.Merge(other.Settings, path, report);

            // other.Components is non-null here because other was just normalized. Each incoming
            // component either merges into the first local one with the same name and index, or is
            // appended as a copy and marks the report changed.
            for (int i = 0; i < other.Components.Count; i++)
            {
                ComponentKnowledge otherComp = other.Components[i];
                int localIdx = FindMatchingComponentIndex(otherComp);

                if (localIdx < 0)
                {
                    // Match not found, add copy of incoming component
                    Components.Add(new ComponentKnowledge(otherComp));
                    report.MarkChanged();
                }
                else
                {
                    Components[localIdx].Merge(otherComp, path, report);
                }
            }

            return report;
        }

        /// <summary>
        /// Returns the position of the first non-null local component whose Name and Index both
        /// equal the incoming one's, or -1 for no match or a null input. With local
        /// [(Mesh,0),(Mesh,1)] and incoming (Mesh,1), it returns 1.
        /// </summary>
        private int FindMatchingComponentIndex(ComponentKnowledge incomingComponent)
        {
            if (incomingComponent == null)
            {
                return -1;
            }
            for (int i = 0; i < Components.Count; i++)
            {
                ComponentKnowledge localComp = Components[i];
                if (localComp == null)
                {
                    continue;
                }
                bool sameName = localComp.Name == incomingComponent.Name;
                bool sameIndex = localComp.Index == incomingComponent.Index;

                if (sameName && sameIndex)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
