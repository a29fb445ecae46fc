using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using ElvoLia;
using ElvoLia.Interactors;
using ElvoLia.NimbleModifications;
using ElvoLia.Terrain.Core;

namespace App.AssetPaths
{
    /// <summary>
    /// Caches the built-in height map presets by layer name and hands out copies of them.
    /// </summary>
    internal static class PresetCache
    {
        private const string RelativeJsonPath = "ElvoLia/Editor/Internal Data/Third Party/Terrain/Presets/HeightMapPresets.json";

        private static readonly object CacheLock = new object();
        private static Dictionary<string, NoiseLayerSettings> _cache;

        /// <summary>
        /// Resolves a full working snapshot so callers never mutate the shared cache.
        /// </summary>
        internal static NoiseLayerSettings GetPreset(string presetName)
        {
            EnsureLoaded();
            if (!string.IsNullOrWhiteSpace(presetName) && _cache.TryGetValue(presetName.Trim(), out var found))
            {
                return CloneSettings(found);
            }

            // Blank, unknown or whitespace-only names fall back to this entry, which
            // LoadAllPresets adds whenever any preset exists.
            var first = _cache[AssetIdentity.UncategorizedStr];
            return CloneSettings(first);
        }

        private static void EnsureLoaded()
        {
            // Unlocked fast path; only the re-check under the lock keeps two threads from both
            // building the map.
            if (_cache != null)
            {
                return;
            }

            lock (CacheLock)
            {
                if (_cache != null)
                {
                    return;
                }

                _cache = LoadAllPresets();
            }
        }

        /// <summary>
        /// Drops the cached presets and loads them again.
        /// </summary>
        internal static void Reset()
        {
            lock (CacheLock)
            {
                _cache = null;
            }

            // The reload happens after the lock is released, so a caller on another thread may
            // briefly see null and start the load itself.
            EnsureLoaded();
        }

        /// <summary>
        /// Stores a copy of the preset in memory under its layer name, replacing any earlier entry.
        /// </summary>
        internal static void AddOrUpdate(NoiseLayerSettings row)
        {
            if (row == null || string.IsNullOrWhiteSpace(row.LayerName))
            {
                return;
            }

            EnsureLoaded();
            // The copy is stored, so later edits to the caller's row never reach the cache.
            var snap = CloneSettings(row);
            _cache[row.LayerName.Trim()] = snap;
        }

        private static Dictionary<string, NoiseLayerSettings> LoadAllPresets()
        {
            // Keys match without regard to case, so "Hills" and "hills" share one slot; a later
            // row with the same trimmed name replaces the earlier one.
            var map = new Dictionary<string, NoiseLayerSettings>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in TerrainPresetDefaults.GetHeightPresets())
            {
                if (row != null && !string.IsNullOrWhiteSpace(row.LayerName))
                {
                    map[row.LayerName.Trim()] = CloneSettings(row);
                }
            }

            // When the fallback key has no preset of its own, it gets a copy of the first loaded
            // row. With no rows at all the key stays absent, and GetPreset then throws
            // KeyNotFoundException.
            if (!map.ContainsKey(AssetIdentity.UncategorizedStr))
            {
                var firstPreset = System.Linq.Enumerable.FirstOrDefault(map.Values);
                if (firstPreset != null)
                {
                    map[AssetIdentity.UncategorizedStr] = CloneSettings(firstPreset);
                }
            }

            return map;
        }

        /// <summary>
        /// Deep-copies a settings blob so stored cache entries cannot alias mutable editor buffers.
        /// </summary>
        private static NoiseLayerSettings CloneSettings(NoiseLayerSettings template)
        {
            return new NoiseLayerSettings
            {
                LayerName = template.LayerName,
                Noise = template.Noise != null ? template.Noise.Clone() : FastNoiseSettings.CreateDefault(),
                MinValue = template.MinValue,
                Strength = template.Strength,
                MaxValue = template.MaxValue
            };
        }

        internal static void NotifyPresetChanged(NoiseLayerSettings settings)
        {
        }

        internal static void SetPresetWeight(NoiseLayerSettings settings, float weight)
        {
        }
    }
}
