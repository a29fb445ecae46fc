/*
 * Keeps a case-insensitive lookup of terrain feature presets, built on first use from the default
 * preset list. Each entry's region and wave fields are normalised when it is added. Readers get a
 * fresh copy of each preset, with its noise settings cloned, so changing a returned preset does
 * not change the cache. RegisterPreset adds or replaces entries, and ResetCache discards the
 * lookup and rebuilds it at once.
 */
using System;
using System.Collections.Generic;
using Localization;
using ElvoLia.NimbleModifications;
using UnityEngine;

namespace App.Config
{
    /// <summary>
    /// Caches the terrain feature presets keyed case-insensitively by preset name and hands out copies of them.
    /// </summary>
    internal static class TerrainPresetCache
    {
        /// <summary>
        /// Null until first use. Once built, the dictionary uses OrdinalIgnoreCase keys.
        /// </summary>
        private static Dictionary<string, ElvoLia.Interactors.TerrainFeaturePreset> _presetLookup;
        private static readonly object Lock = new object();
        private const string PresetResourcePath = "ElvoLia/Editor/Internal Data/Third Party/Terrain/Presets/TerrainFeaturePresets.json";

        #region Public API
        
        /// <summary>
        /// The name is trimmed before lookup, so " Hills " finds an entry stored as "hills". A
        /// blank or unknown name returns null.
        /// </summary>
        internal static ElvoLia.Interactors.TerrainFeaturePreset GetPreset(string name)
        {
            EnsureInitialised();
            return !string.IsNullOrWhiteSpace(name) && _presetLookup.TryGetValue(name.Trim(), out var value)
                ? ClonePreset(value)
                : null;
        }

        /// <summary>
        /// The check outside the lock avoids locking once the lookup exists. The check inside the
        /// lock stops two threads from both building it.
        /// </summary>
        private static void EnsureInitialised()
        {
            if (_presetLookup != null)
                return;

            lock (Lock)
            {
                if (_presetLookup != null)
                    return;

                _presetLookup = BuildPresetLookup();
            }
        }


        /// <summary>
        /// Clamps each component to 0..1: (1.4, -0.2) becomes (1, 0).
        /// </summary>
        private static Vector2 ClampVector(Vector2 value) => new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));

        /// <summary>
        /// Rebuilding right after clearing means the next reader finds a loaded lookup.
        /// </summary>
        internal static void ResetCache()
        {
            lock (Lock)
            {
                _presetLookup = null;
            }

            EnsureInitialised();
        }

        /// <summary>
        /// Stores a copy under the trimmed name and replaces any entry whose name matches ignoring
        /// case.
        /// </summary>
        internal static void RegisterPreset(ElvoLia.Interactors.TerrainFeaturePreset preset)
        {
            if (preset == null || string.IsNullOrWhiteSpace(preset.Name))
                return;

            EnsureInitialised();
            _presetLookup[preset.Name.Trim()] = ClonePreset(preset);
        }
        #endregion

        #region Preset Aggregation

        /// <summary>
        /// The entries are fixed up in place as they are added. A zero region size becomes 0.3 by
        /// 0.3, a zero wave frequency becomes 1, and the direction is wrapped into 0..360, so 450
        /// becomes 90 and -30 becomes 330. When trimmed names collide, the later preset wins.
        /// </summary>
        private static Dictionary<string, ElvoLia.Interactors.TerrainFeaturePreset> BuildPresetLookup()
        {
            var lookup = new Dictionary<string, ElvoLia.Interactors.TerrainFeaturePreset>(StringComparer.OrdinalIgnoreCase);

            foreach (var preset in ElvoLia.Terrain.Core.TerrainPresetDefaults.GetFeaturePresets())
            {
                if (preset != null && !string.IsNullOrWhiteSpace(preset.Name))
                {
                    preset.DefaultRegionPosition = ClampVector(preset.DefaultRegionPosition);
                    if (preset.DefaultRegionSize == Vector2.zero)
                        preset.DefaultRegionSize = new Vector2(0.3f, 0.3f);
                    if (string.IsNullOrWhiteSpace(preset.DefaultRegionShape))
                        preset.DefaultRegionShape = StringTable.Sv();
                    preset.WaveFrequency = preset.WaveFrequency == 0f ? 1f : preset.WaveFrequency;
                    preset.WaveStrength = Mathf.Clamp01(preset.WaveStrength);
                    preset.WaveDirectionDegrees = Mathf.Repeat(preset.WaveDirectionDegrees, 360f);
                    preset.WaveSquiggle = Mathf.Clamp01(preset.WaveSquiggle);
                    preset.WaveRandomness = Mathf.Clamp01(preset.WaveRandomness);
                    preset.FastNoise ??= FastNoiseSettings.CreateDefault();
                    lookup[preset.Name.Trim()] = preset;
                }
            }

            return lookup;
        }

        /// <summary>
        /// Here the first preset wins, because an existing key is left alone. It uses the untrimmed
        /// name and normalises only the region fields.
        /// </summary>
        private static void AddPreset(Dictionary<string, ElvoLia.Interactors.TerrainFeaturePreset> lookup, ElvoLia.Interactors.TerrainFeaturePreset preset)
        {
            if (preset == null || string.IsNullOrWhiteSpace(preset.Name) || lookup.ContainsKey(preset.Name))
                return;

            preset.DefaultRegionPosition = ClampVector(preset.DefaultRegionPosition);
            if (preset.DefaultRegionSize == Vector2.zero)
                preset.DefaultRegionSize = new Vector2(0.3f, 0.3f);
            if (string.IsNullOrWhiteSpace(preset.DefaultRegionShape))
                preset.DefaultRegionShape = StringTable.Sv();

            lookup[preset.Name] = preset;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Copies each field into a new preset. A null FastNoise is replaced with defaults, so a
        /// copy always has noise settings.
        /// </summary>
        private static ElvoLia.Interactors.TerrainFeaturePreset ClonePreset(ElvoLia.Interactors.TerrainFeaturePreset source)
        {
            if (source == null)
                return null;

            return new ElvoLia.Interactors.TerrainFeaturePreset
            {
                Name = source.Name,
                Scale = source.Scale,
                Octaves = source.Octaves,
                Persistence = source.Persistence,
                Lacunarity = source.Lacunarity,
                HeightMultiplier = source.HeightMultiplier,
                BaseHeight = source.BaseHeight,
                Seed = source.Seed,
                Offset = source.Offset,
                FastNoise = source.FastNoise != null ? source.FastNoise.Clone() : FastNoiseSettings.CreateDefault(),
                DefaultRegionPosition = source.DefaultRegionPosition,
                DefaultRegionSize = source.DefaultRegionSize,
                DefaultStrength = source.DefaultStrength,
                DefaultOpacity = source.DefaultOpacity,
                InvertRegion = source.InvertRegion,
                DefaultRegionShape = source.DefaultRegionShape,
                UseWavePattern = source.UseWavePattern,
                WaveStrength = source.WaveStrength,
                WaveFrequency = source.WaveFrequency,
                WavePhase = source.WavePhase,
                WaveDirectionDegrees = source.WaveDirectionDegrees,
                WaveSquiggle = source.WaveSquiggle,
                WaveRandomness = source.WaveRandomness
            };
        }
        #endregion
    }
}
