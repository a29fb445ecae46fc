using System.Collections.Generic;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEngine;

namespace Execution
{
    /// <summary>
    /// Resolves a context group's records to the objects they name, so later reads of the group
    /// use the cached objects.
    /// </summary>
    internal static class GameObjectBinder
    {
        /// <summary>
        /// Scene groups: each record is resolved through the registry.
        /// </summary>
        internal static void BindSceneGroup(ObjectContextGroup group, GameObjectRegistry registry)
        {
            if (group?.ObjectKnowledges == null || registry == null)
            {
                return;
            }

            foreach (ObjectKnowledge knowledge in group.ObjectKnowledges)
            {
                knowledge?.GetGameObject(registry);
            }
        }

        /// <summary>
        /// Prefab groups: the records name prefab objects, which the registry resolves from the
        /// prefab data when no scene object has the id.
        /// </summary>
        internal static void BindPrefabGroup(ObjectContextGroup group, GameObjectRegistry registry) => BindSceneGroup(group, registry);
    }

    /// <summary>
    /// Adds the scripts attached to a group's objects to their records, one component record per
    /// script type that the record does not list yet.
    /// </summary>
    internal static class ScriptBinder
    {
        internal static void BindScripts(ObjectContextGroup group, GameObjectRegistry registry)
        {
            if (group?.ObjectKnowledges == null || registry == null)
            {
                return;
            }

            foreach (ObjectKnowledge knowledge in group.ObjectKnowledges)
            {
                GameObject gameObject = knowledge?.GetGameObject(registry);
                if (gameObject == null)
                {
                    continue;
                }

                Dictionary<string, int> counts = new Dictionary<string, int>();
                foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (script == null)
                    {
                        continue;
                    }

                    string typeName = script.GetType().Name;
                    counts.TryGetValue(typeName, out int index);
                    counts[typeName] = index + 1;
                    if (knowledge.Components.Exists(c => c != null && c.Name == typeName && c.Index == index))
                    {
                        continue;
                    }

                    knowledge.Components.Add(new ComponentKnowledge(typeName, index, new SerializableDictionary<string, object>()));
                }
            }
        }
    }
}
