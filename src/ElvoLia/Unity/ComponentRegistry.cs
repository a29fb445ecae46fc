using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ElvoLia.Unity
{
    /// <summary>
    /// The component names listed for each object whose prefab hierarchy was serialized, kept as
    /// the object's tooltip for as long as the object lives.
    /// </summary>
    internal static class ComponentRegistry
    {
        private static readonly ConditionalWeakTable<GameObject, List<string>> Tooltips = new ConditionalWeakTable<GameObject, List<string>>();

        internal static void ApplyTooltip(GameObject gameObject, List<string> componentNames)
        {
            if (gameObject == null)
            {
                return;
            }

            Tooltips.AddOrUpdate(gameObject, new List<string>(componentNames ?? new List<string>()));
        }
    }
}
