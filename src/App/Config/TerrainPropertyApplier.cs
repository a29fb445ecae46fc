using System;
using AnimatorExport;
using UnityEngine;

namespace App.Config
{
    /// <summary>
    /// Applies the property values of a terrain assignment onto terrains.
    /// </summary>
    internal static class TerrainPropertyApplier
    {
        /// <summary>
        /// Projects every property defined on the supplied assignment onto the target terrain.
        /// </summary>
        internal static void ApplyProperties(ElvoLia.Tickets.NimbleRegistry realm, ElvoLia.NimbleModifications.TerrainAssignment assignment, Terrain terrain)
        {
            // A null terrain or a missing name or value list makes this a no-op.
            if (terrain == null || assignment.PropertiesInfo.PropertyNames == null || assignment.PropertiesInfo.PropertyValues == null)
                return;

            string trimmedMaterial = null;
            string trimmedMaterialValue = null;

            // Only pairs present in both lists are applied; extra names or values are ignored.
            int count = Math.Min(
                assignment.PropertiesInfo.PropertyNames.Count,
                assignment.PropertiesInfo.PropertyValues.Count);

            for (int i = 0; i < count; i++)
            {
                string key = assignment.PropertiesInfo.PropertyNames[i];
                if (string.IsNullOrWhiteSpace(key))
                    continue;

                // A null value is applied as an empty string.
                string value = assignment.PropertiesInfo.PropertyValues[i] ?? string.Empty;
                ObjectPathAccessor.ApplyValueAtPath(realm, terrain, key, value);

                // Track the last matching property so that it can be applied again
                // once all values have been loaded onto the terrain.
                if (PropertyNameRules.IsMaterialTemplate(key))
                {
                    trimmedMaterial = key;
                    trimmedMaterialValue = value;
                }
            }


            // The last tracked property is applied a second time, so properties applied after it
            // cannot leave it overridden.
            if (!string.IsNullOrWhiteSpace(trimmedMaterial))
            {
                ObjectPathAccessor.ApplyValueAtPath(realm, terrain, trimmedMaterial, trimmedMaterialValue);
            }
        }
    }
}
