/*
 * Holds one set of noise parameters, typed with FastNoiseLite's enums, in a form both Unity and
 * Json.NET can serialize. CreateDefault and the parameterless constructor give a fixed baseline.
 * Json.NET builds instances through the attribute-marked constructor, and Clone goes through the
 * copying constructor. Every field is a value type, so a copy shares nothing with its source.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal sealed class FastNoiseSettings
    {
        /// <summary>
        /// Each field is stored under the JSON key in its attribute, and the matching constructor
        /// parameter carries the same key. A key must be renamed in both places, or saved settings
        /// stop loading into that field.
        /// </summary>
        [JsonProperty("Seed_TA")] [SerializeField]
        internal int Seed;

        [JsonProperty("NoiseType_TA")] [SerializeField]
        internal FastNoiseLite.NoiseType NoiseType;

        [JsonProperty("FractalType_TA")] [SerializeField]
        internal FastNoiseLite.FractalType FractalType;

        [JsonProperty("Frequency_TA")] [SerializeField]
        internal float Frequency;

        [JsonProperty("Octaves_TA")] [SerializeField]
        internal int Octaves;

        [JsonProperty("Lacunarity_TA")] [SerializeField]
        internal float Lacunarity;

        [JsonProperty("Gain_TA")] [SerializeField]
        internal float Gain;

        [JsonProperty("WeightedStrength_TA")] [SerializeField]
        internal float WeightedStrength;

        [JsonProperty("PingPongStrength_TA")] [SerializeField]
        internal float PingPongStrength;

        [JsonProperty("RotationType_TA")] [SerializeField]
        internal FastNoiseLite.RotationType3D RotationType;

        [JsonProperty("AmplitudeMeters_TA")] [SerializeField]
        internal float AmplitudeMeters;

        [JsonProperty("Offset_TA")] [SerializeField]
        internal Vector2 Offset;

        /// <summary>
        /// Baseline values returned by CreateDefault. The JSON constructor and the copying
        /// constructor do not start from these values.
        /// </summary>
        internal FastNoiseSettings()
        {
            Seed = 1337;
            NoiseType = FastNoiseLite.NoiseType.OpenSimplex2;
            FractalType = FastNoiseLite.FractalType.FBm;
            Frequency = 0.003f;
            Octaves = 5;
            Lacunarity = 2.0f;
            Gain = 0.5f;
            WeightedStrength = 0.0f;
            PingPongStrength = 2.0f;
            RotationType = FastNoiseLite.RotationType3D.None;
            AmplitudeMeters = 600f;
            Offset = Vector2.zero;
        }

        /// <summary>
        /// Json.NET calls this constructor and matches each parameter to its JSON key. A key
        /// missing from the data arrives as the type's default value, so data without Octaves_TA or
        /// Frequency_TA loads with Octaves 0 and Frequency 0 rather than the baseline 5 and 0.003.
        /// </summary>
        [JsonConstructor]
        internal FastNoiseSettings(
            [JsonProperty("Seed_TA")] int seed,
            [JsonProperty("NoiseType_TA")] FastNoiseLite.NoiseType noiseType,
            [JsonProperty("FractalType_TA")] FastNoiseLite.FractalType fractalType,
            [JsonProperty("Frequency_TA")] float frequency,
            [JsonProperty("Octaves_TA")] int octaves,
            [JsonProperty("Lacunarity_TA")] float lacunarity,
            [JsonProperty("Gain_TA")] float gain,
            [JsonProperty("WeightedStrength_TA")] float weightedStrength,
            [JsonProperty("PingPongStrength_TA")] float pingPongStrength,
            [JsonProperty("RotationType_TA")] FastNoiseLite.RotationType3D rotationType,
            [JsonProperty("AmplitudeMeters_TA")] float amplitudeMeters,
            [JsonProperty("Offset_TA")] Vector2 offset)
        {
            Seed = seed;
            NoiseType = noiseType;
            FractalType = fractalType;
            Frequency = frequency;
            Octaves = octaves;
            Lacunarity = lacunarity;
            Gain = gain;
            WeightedStrength = weightedStrength;
            PingPongStrength = pingPongStrength;
            RotationType = rotationType;
            AmplitudeMeters = amplitudeMeters;
            Offset = offset;
        }

        internal FastNoiseSettings(FastNoiseSettings source)
        {
            // A null source returns before any assignment, leaving every field at its zero value
            // (Seed 0, Gain 0, Offset zero) instead of the baseline the parameterless constructor
            // sets.
            if (source == null)
            {
                return;
            }

            Seed = source.Seed;
            NoiseType = source.NoiseType;
            FractalType = source.FractalType;
            Frequency = source.Frequency;
            Octaves = source.Octaves;
            Lacunarity = source.Lacunarity;
            Gain = source.Gain;
            WeightedStrength = source.WeightedStrength;
            PingPongStrength = source.PingPongStrength;
            RotationType = source.RotationType;
            AmplitudeMeters = source.AmplitudeMeters;
            Offset = source.Offset;
        }

        /// <summary>
        /// The copy is independent because every field is a value, so changing it never alters this
        /// instance.
        /// </summary>
        internal FastNoiseSettings Clone()
        {
            return new FastNoiseSettings(this);
        }

        internal static FastNoiseSettings CreateDefault()
        {
            return new FastNoiseSettings();
        }
    }
}
