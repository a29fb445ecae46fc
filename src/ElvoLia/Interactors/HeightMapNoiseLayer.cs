/*
 * Holds the serializable settings of one height map noise layer. Each value is an auto-property
 * whose backing field Unity serializes and whose JSON key carries an _HMNL suffix, so both
 * serializers store the same data. Property initializers supply the defaults for new layers. A
 * private write-only property maps an older "Weight" key onto Strength.
 */
using System;
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Interactors;

namespace ElvoLia.Interactors
{
    [Serializable]
    internal sealed class HeightMapNoiseLayer
    {
        [JsonProperty("Name_HMNL")]
        [field: UnityEngine.SerializeField]
        internal string Name { get; set; } = AssetIdentity.Noise;

        /// <summary>
        /// With no initializer, Combine starts at the enum's zero value.
        /// </summary>
        [JsonProperty("Combine_HMNL")]
        [field: UnityEngine.SerializeField]
        internal HeightMapCombineMode Combine { get; set; }

        [JsonProperty("Scale_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float Scale { get; set; } = 0.005f;

        [JsonProperty("Octaves_HMNL")]
        [field: UnityEngine.SerializeField]
        internal int Octaves { get; set; } = 4;

        [JsonProperty("Persistence_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float Persistence { get; set; } = 0.5f;

        [JsonProperty("Lacunarity_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float Lacunarity { get; set; } = 2f;

        [JsonProperty("Strength_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float Strength { get; set; } = 1f;

        /// <summary>
        /// Newtonsoft.Json honours JsonProperty on this private member. Because it has no getter,
        /// it is read from JSON but never written, so old data containing "Weight" loads into
        /// Strength while new output only carries Strength_HMNL.
        /// </summary>
        [JsonProperty("Weight")]
        private float LegacyWeight

        {
            set
            {
                Strength = value;
            }
        }

        /// <summary>
        /// The wave pattern is off by default. Its values start at zero, except WaveFrequency,
        /// which starts at 1.
        /// </summary>
        [JsonProperty("UseWavePattern_HMNL")]
        [field: UnityEngine.SerializeField]
        internal bool UseWavePattern { get; set; }

        [JsonProperty("WaveStrength_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float WaveStrength { get; set; }

        [JsonProperty("WaveFrequency_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float WaveFrequency { get; set; } = 1f;

        [JsonProperty("WavePhase_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float WavePhase { get; set; }

        [JsonProperty("WaveDirectionDegrees_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float WaveDirectionDegrees { get; set; }

        [JsonProperty("WaveSquiggle_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float WaveSquiggle { get; set; }

        [JsonProperty("WaveRandomness_HMNL")]
        [field: UnityEngine.SerializeField]
        internal float WaveRandomness { get; set; }
    }
}
