/*
 * Edits object knowledge in place by removing component values or whole components, matching names
 * while ignoring case. DeleteValuesFromGroup applies a batch of component and value requests to
 * every object in a group through ObjectKnowledge.DeleteComponentValue. RemoveComponentValue and
 * RemoveComponentsByName work directly on one object's component list.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;

namespace App.Config
{
    internal static class KnowledgeEditor
    {
        /// <summary>
        /// Pairs a component name with one value name to remove from that component.
        /// </summary>
        internal readonly struct DeleteRequest
        {
            internal readonly string ComponentName;
            internal readonly string ValueName;

            internal DeleteRequest(string componentName, string valueName)
            {
                ComponentName = componentName;
                ValueName = valueName;
            }
        }

        /// <summary>
        /// Every request is applied to every non-null object, so the work grows as objects times
        /// requests. A null group, a null object list or an empty request list does nothing.
        /// </summary>
        internal static void DeleteValuesFromGroup(ObjectContextGroup contextGroup,
            params DeleteRequest[] deleteRequests)
        {
            if (contextGroup == null || contextGroup.ObjectKnowledges == null || deleteRequests == null || deleteRequests.Length == 0)
            {
                return;
            }

            for (int i = 0; i < contextGroup.ObjectKnowledges.Count; i++)
            {
                ObjectKnowledge objectKnowledge = contextGroup.ObjectKnowledges[i];
                if (objectKnowledge == null)
                {
                    continue;
                }

                for (int requestIndex = 0; requestIndex < deleteRequests.Length; requestIndex++)
                {
                    DeleteRequest deleteRequest = deleteRequests[requestIndex];
                    objectKnowledge.DeleteComponentValue(deleteRequest.ComponentName, deleteRequest.ValueName);
                }
            }
        }
        
        internal static void RemoveComponentValue(ObjectKnowledge objectKnowledge, string componentName, string valueName)
        {
            if (objectKnowledge == null || objectKnowledge.Components == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(componentName) || string.IsNullOrEmpty(valueName))
            {
                return;
            }

            // Every component whose name matches is processed, not just the first, so each
            // duplicate component loses the value.
            for (int componentIndex = 0; componentIndex < objectKnowledge.Components.Count; componentIndex++)
            {
                ComponentKnowledge componentKnowledge = objectKnowledge.Components[componentIndex];
                if (componentKnowledge == null || componentKnowledge.Values == null)
                {
                    continue;
                }

                if (!string.Equals(componentKnowledge.Name, componentName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The matching key is found first and removed only after the loop breaks, so the
                // key collection is never changed while it is being enumerated. From each
                // component, only the first key that matches ignoring case is removed.
                string matchingValueName = null;
                foreach (string key in componentKnowledge.Values.Keys)
                {
                    if (!string.Equals(key, valueName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    matchingValueName = key;
                    break;
                }

                if (matchingValueName == null)
                {
                    continue;
                }

                componentKnowledge.Values.Remove(matchingValueName);
            }
        }

        internal static void RemoveComponentsByName(ObjectKnowledge objectKnowledge, string componentName)
        {
            if (objectKnowledge == null || objectKnowledge.Components == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(componentName))
            {
                return;
            }

            // Walks backwards so RemoveAt never shifts entries that have not been visited yet.
            // Example: [A, a, B] with name "A" removes index 1 and then index 0, leaving [B]; a
            // forward walk would skip the second match.
            for (int componentIndex = objectKnowledge.Components.Count - 1; componentIndex >= 0; componentIndex--)
            {
                ComponentKnowledge componentKnowledge = objectKnowledge.Components[componentIndex];
                if (componentKnowledge == null)
                {
                    continue;
                }

                if (!string.Equals(componentKnowledge.Name, componentName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                objectKnowledge.Components.RemoveAt(componentIndex);
            }
        }
    }
}
