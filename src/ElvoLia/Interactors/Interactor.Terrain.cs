/*
 * Holds a named terrain preset's noise parameters, its default region placement and its wave
 * parameters. BuildFeatureData converts these into a NoiseLayerSettings layer that carries the
 * noise settings, a strength and a base value.
 */
using System;
using App.AssetPaths;
using Localization;
using ElvoLia.NimbleModifications;
using UnityEngine;

namespace ElvoLia.Interactors
{
    /// <summary>
    /// Preset describing a curated heightmap configuration.
    /// </summary>
    [Serializable]
    internal sealed class TerrainFeaturePreset
    {
        #region Key Properties

        public string Name { get; set; }
        public float Scale { get; set; }
        public int Octaves { get; set; }
        public float Persistence { get; set; }
        public float Lacunarity { get; set; }
        public float HeightMultiplier { get; set; }
        public float BaseHeight { get; set; }
        public int Seed { get; set; }
        public Vector2 Offset { get; set; }
        /// <summary>
        /// Starts non-null, so the scalar fields below only affect BuildFeatureData when this is
        /// set to null.
        /// </summary>
        public FastNoiseSettings FastNoise { get; set; } = FastNoiseSettings.CreateDefault();
        /// <summary>
        /// The default region is centred at (0.5, 0.5), with a size of 0.3 on each axis.
        /// </summary>
        public Vector2 DefaultRegionPosition { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 DefaultRegionSize { get; set; } = new Vector2(0.3f, 0.3f);
        public float DefaultStrength { get; set; } = 1f;
        public float DefaultOpacity { get; set; } = 1f;
        public bool InvertRegion { get; set; } = false;
        public string DefaultRegionShape { get; set; } = StringTable.Sv();

        public bool UseWavePattern { get; set; } = false;
        public float WaveStrength { get; set; } = 0f;
        public float WaveFrequency { get; set; } = 1f;
        public float WavePhase { get; set; } = 0f;
        public float WaveDirectionDegrees { get; set; } = 0f;
        public float WaveSquiggle { get; set; } = 0f;
        public float WaveRandomness { get; set; } = 0f;

        /// <summary>
        /// When FastNoise is null, each non-zero scalar field overrides the matching default
        /// setting. A HeightMultiplier of 0.5 gives a 300 m amplitude, and 0.001 gives 0.6 m, which
        /// is raised to 1 m. Offset is always copied, and Seed only when it is not zero. Strength
        /// is HeightMultiplier with a floor of zero, and MaxValue is BaseHeight.
        /// </summary>
        internal NoiseLayerSettings BuildFeatureData()
        {
            var settings = FastNoise != null ? FastNoise.Clone() : FastNoiseSettings.CreateDefault();
            
            if (FastNoise == null)
            {
                if (!Mathf.Approximately(Scale, 0f))
                    settings.Frequency = Mathf.Max(0.00001f, Scale);

                if (Octaves > 0)
                    settings.Octaves = Octaves;

                if (!Mathf.Approximately(Lacunarity, 0f))
                    settings.Lacunarity = Lacunarity;

                if (!Mathf.Approximately(Persistence, 0f))
                    settings.Gain = Persistence;

                if (!Mathf.Approximately(HeightMultiplier, 0f))
                    settings.AmplitudeMeters = Mathf.Max(1f, HeightMultiplier * 600f);
            }

            settings.Offset = Offset;

            if (Seed != 0)
                settings.Seed = Seed;

            return new NoiseLayerSettings
            {
                LayerName = string.IsNullOrWhiteSpace(Name) ? StringTable.sc() : Name.Trim(),
                Noise = settings,
                Strength = Mathf.Max(0f, HeightMultiplier),
                MaxValue = BaseHeight
            };
        }
        #endregion
    }
}
