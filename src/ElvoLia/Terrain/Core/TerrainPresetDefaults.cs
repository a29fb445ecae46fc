/*
 * Supplies fixed default settings for terrain generation: erosion parameters chosen by the
 * assignment's erosion strength, a list of named height noise layers, a list of region-based
 * feature presets, and a single default texture layer. Each method builds new objects on every
 * call, so callers can change what they get back without affecting later calls or other callers.
 * Nothing here reads scene or asset state; all values are literals in the initializers. The
 * erosion lookup is the only method that branches, and it maps several strengths to the same
 * builder.
 */
using ElvoLia.NimbleModifications;
using ElvoLia.Interactors;
using App.AssetPaths;
using System.Collections.Generic;
using UnityEngine;


namespace ElvoLia.Terrain.Core
{
    /// <summary>
    /// Stateless holder of default values; every member is a static factory that returns newly
    /// built objects.
    /// </summary>
    internal static class TerrainPresetDefaults
    {
        /// <summary>
        /// Maps assignment.PostProcessing.Erosion to a settings object by switching on the enum.
        /// Both assignment and PostProcessing are dereferenced without checks, so the caller must
        /// pass non-null values or a NullReferenceException is thrown. A null result means no
        /// erosion settings, and TerrainGenerator passes that null straight into its erosion and
        /// smoothing calls.
        /// </summary>
        internal static TerrainTopologyUtils.HydraulicErosionSettings GetHydraulicErosionSettings(TerrainAssignment assignment)
        {
            // Each case returns directly, so the first matching case decides the result and no
            // case falls through.
            switch (assignment.PostProcessing.Erosion)
            {
                // None yields no settings object at all, not a settings object with zeroed values.
                case ErosionStrength.None:
                    return null;
                // Low is the only strength that uses the weak builder, with 103616 particles and a
                // lifetime of 80.
                case ErosionStrength.Low:
                    return GetWeakErosionSetings();
                // Medium uses the medium builder, with 153600 particles and a lifetime of 120.
                case ErosionStrength.Medium:
                    return GetMediumErosionSetings();
                // High calls the same builder as Medium, so High and Medium give objects with
                // identical values. Changing what High produces means changing this line, because
                // editing GetMediumErosionSetings also changes Medium.
                case ErosionStrength.High:
                    return GetMediumErosionSetings();
                // Any value outside the four named members, such as an integer cast to
                // ErosionStrength, returns null just like None.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the weak settings as a new object each call, so a caller that changes fields, for
        /// example ParticleCount, does not change later results.
        /// </summary>
        internal static TerrainTopologyUtils.HydraulicErosionSettings GetWeakErosionSetings()
        {
            // Compared with the medium set, this one differs in four fields: ParticleCount 103616
            // vs 153600, MaxLifetime 80 vs 120, Inertia 0.136 vs 0.03, and EvaporateSpeed 0.059 vs
            // 0.02. Passes, speeds, capacities, downscale, blend and spike-smoothing values are
            // identical in both sets, so a change meant for both must be made in both
            // initializers.
            return new TerrainTopologyUtils.HydraulicErosionSettings
            {
                ParticleCount = 103616,
                Passes = 1,
                MaxLifetime = 80,
                Inertia = 0.136f,
                StartSpeed = 2.0f,
                StartWater = 1f,
                SedimentCapacityFactor = 6.0f,
                MinSedimentCapacity = 0f,
                ErosionSpeed = 0.3f,
                EvaporateSpeed = 0.059f,
                DepositSpeed = 0.3f,
                MacroDownscaleFactor = 1,
                DetailBlend = 0.5f,
                SpikeSmoothIterations = 2,
                SpikeSmoothThreshold = 0.0001f,
                SpikeSmoothStrength = 0.5f
            };
        }

        /// <summary>
        /// Builds the medium settings as a new object each call. Through
        /// GetHydraulicErosionSettings this object serves both the Medium and High strengths.
        /// </summary>
        internal static TerrainTopologyUtils.HydraulicErosionSettings GetMediumErosionSetings()
        {
            // Shares every field except ParticleCount, MaxLifetime, Inertia and EvaporateSpeed
            // with the weak set, so those four fields are the only ones that tell the two presets
            // apart.
            return new TerrainTopologyUtils.HydraulicErosionSettings
            {
                ParticleCount = 153600,
                Passes = 1,
                MaxLifetime = 120,
                Inertia = 0.03f,
                StartSpeed = 2f,
                StartWater = 1f,
                SedimentCapacityFactor = 6f,
                MinSedimentCapacity = 0f,
                ErosionSpeed = 0.3f,
                EvaporateSpeed = 0.02f,
                DepositSpeed = 0.3f,
                MacroDownscaleFactor = 1,
                DetailBlend = 0.5f,
                SpikeSmoothIterations = 2,
                SpikeSmoothThreshold = 0.0001f,
                SpikeSmoothStrength = 0.5f
            };
        }

        /// <summary>
        /// Returns eleven height layers in a fixed order: Plains, Hills, Valleys, Small Spiky
        /// Islands, Valleys with sharp mountains, Large Mountains, Highlands, Overly Spiky Small
        /// Mountains, Islands, SuperFlat and Dunes. Every layer uses AmplitudeMeters 600 and
        /// MaxValue 0, so layers differ only in noise shape, Strength and MinValue.
        /// </summary>
        internal static List<NoiseLayerSettings> GetHeightPresets()
        {
            // Insertion order is the list order, so code that indexes this list by position
            // depends on the order of these entries. Adding a layer anywhere but the end shifts
            // the index of every later layer.
            return new List<NoiseLayerSettings>
            {
                new NoiseLayerSettings
                {
                    // Any field not set in a FastNoiseSettings initializer keeps that type's own
                    // default. Seed 6516 appears in four layers (Small Spiky Islands, Highlands,
                    // Overly Spiky Small Mountains and Dunes), so those layers differ only through
                    // their other noise fields. SuperFlat has Strength 0 and FractalType None, and
                    // Islands is the only layer with a MinValue above 1, at 3.22. Dunes is the
                    // only layer with a Lacunarity below 1, at 0.84.
                    LayerName = "Plains", Noise = new FastNoiseSettings()
                {
                    Seed = 1337,
                    NoiseType = FastNoiseLite.NoiseType.ValueCubic,
                    FractalType = FastNoiseLite.FractalType.FBm,
                    Frequency = 0.003f,
                    Octaves = 5,
                    Lacunarity = 2f,
                    Gain = 0.5f,
                    WeightedStrength = 0.0f,
                    PingPongStrength = 2.0f,
                    AmplitudeMeters = 600.0f
                }, Strength = 0.57f, MinValue = 0.05f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "Hills", Noise = new FastNoiseSettings
                {
                    Seed = 4242,
                    NoiseType = FastNoiseLite.NoiseType.OpenSimplex2S,
                    FractalType = FastNoiseLite.FractalType.PingPong,
                    Frequency = 0.001f,
                    Octaves = 5,
                    Lacunarity = 2f,
                    Gain = 0.5f,
                    WeightedStrength = 0.0f,
                    PingPongStrength = 2.0f,
                    AmplitudeMeters = 600.0f
                },
                    Strength = 0.4f, MinValue = 0f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "Valleys", Noise = new FastNoiseSettings
                {
                    Seed = 5252,
                    NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                    FractalType = FastNoiseLite.FractalType.FBm,
                    Frequency = 0.0013f,
                    Octaves = 6,
                    
                    Lacunarity = 2.2f,
                    Gain = 0.263f,
                    WeightedStrength = -0.897f,
                    PingPongStrength = 2f,
                    AmplitudeMeters = 600
                },
                    Strength = 0.65f, MinValue = 0.15f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "Small Spiky Islands", Noise = new FastNoiseSettings()
                {
                    Seed = 6516,
                    NoiseType = FastNoiseLite.NoiseType.Cellular,
                    FractalType = FastNoiseLite.FractalType.FBm,
                    Frequency = 0.005f,
                    Octaves = 8,
                    Lacunarity = 1.56f,
                    Gain = 0.559f,
                    WeightedStrength = -0.211f,
                    PingPongStrength = 1.13f,
                    AmplitudeMeters = 600f
                }, Strength = 0.56f, MinValue = 0.441f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "Valleys with sharp mountains",
                    Noise = new FastNoiseSettings
                    {
                        Seed = 0,
                        NoiseType = FastNoiseLite.NoiseType.Cellular,
                        FractalType = FastNoiseLite.FractalType.Ridged,
                        Frequency = 0.0040000002f,
                        Octaves = 7,
                        Lacunarity = 2f,
                        Gain = 0.437f,
                        WeightedStrength = 0.239f,
                        PingPongStrength = 2f,
                        AmplitudeMeters = 600f
                    },
                    Strength = 0.7f,
                      MinValue = 0f,
                    MaxValue = 0f,
                },
                new NoiseLayerSettings
                {
                    LayerName = "Large Mountains", Noise = new FastNoiseSettings()
                {
                    Seed = 38,
                    NoiseType = FastNoiseLite.NoiseType.ValueCubic,
                    FractalType = FastNoiseLite.FractalType.PingPong,
                    Frequency = 0.00225f,
                    Octaves = 9,
                    Lacunarity = 2f,
                    Gain = 0.41f,
                    WeightedStrength = -0.23f,
                    PingPongStrength = 2f,
                    AmplitudeMeters = 600f
                }, Strength = 0.86f, MinValue = 0f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "Highlands", Noise = new FastNoiseSettings()
                {
                    Seed = 6516,
                    NoiseType = FastNoiseLite.NoiseType.ValueCubic,
                    FractalType = FastNoiseLite.FractalType.PingPong,
                    Frequency = 0.003f,
                    Octaves = 5,
                    Lacunarity = 2.09f,
                    Gain = 0.357f,
                    WeightedStrength = -0.737f,
                    PingPongStrength = 1.63f,
                    AmplitudeMeters = 600f
                }, Strength = 0.61f, MinValue = 0, MaxValue = 0f
                },

                new NoiseLayerSettings
                {
                    LayerName = "Overly Spiky Small Mountains",
                    Noise = new FastNoiseSettings()
                    {
                        Seed = 6516,
                        NoiseType = FastNoiseLite.NoiseType.Cellular,
                        FractalType = FastNoiseLite.FractalType.FBm,
                        Frequency = 0.003f,
                        Octaves = 4,
                        Lacunarity = 1.82f,
                        Gain = 0.634f,
                        WeightedStrength = -0.099f,
                        PingPongStrength = 1.09f,
                        AmplitudeMeters = 600f,
                    },
                    Strength = 1.45f, MinValue = 0.07f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "Islands", Noise =new FastNoiseSettings()
                    {
                        Seed = 27,
                        NoiseType = FastNoiseLite.NoiseType.ValueCubic,
                        FractalType = FastNoiseLite.FractalType.PingPong,
                        Frequency = 0.003250f,
                        Octaves = 8,
                        Lacunarity = 1.89f,
                        Gain = 0.344f,
                        WeightedStrength = -0.783f,
                        PingPongStrength = 1.85f,
                        AmplitudeMeters = 600f,
                    }, Strength = 0.49f, MinValue = 3.22f, MaxValue = 0f
                },
                new NoiseLayerSettings
                {
                    LayerName = "SuperFlat",
                    Noise = new FastNoiseSettings
                    {
                        Seed = 0,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                        FractalType = FastNoiseLite.FractalType.None,
                        Frequency = 0.0000010000001f,
                        Octaves = 1,
                        Lacunarity = 2f,
                        Gain = 0.5f,
                        WeightedStrength = 0f,
                        PingPongStrength = 0f,
                        AmplitudeMeters = 600f
                    },
                    Strength = 0f,
                    MinValue = 0f,
                    MaxValue = 0f,
                },
                new NoiseLayerSettings
                {
                    LayerName = "Dunes",
                    Noise = new FastNoiseSettings
                    {
                        Seed = 6516,
                        NoiseType = FastNoiseLite.NoiseType.ValueCubic,
                        FractalType = FastNoiseLite.FractalType.Ridged,
                        Frequency = 0.011f,
                        Octaves = 4,
                        Lacunarity = 0.84f,
                        Gain = 0.571f,
                        WeightedStrength = -0.269f,
                        PingPongStrength = 1.13f,
                        AmplitudeMeters = 600f
                    },
                    Strength = 0.26f,
                    MinValue = 0.441f,
                    MaxValue = 0f
                }
            };
        }

        /// <summary>
        /// Returns eight feature presets in this order: MountainPeak, SpikyCraterFields, Crater
        /// Copy, Island, Cracked Ground, Valley Basin, River and Flat. Each preset has both
        /// top-level noise fields (Scale, Octaves, Persistence, Lacunarity, Seed) and a nested
        /// FastNoise block with its own Octaves, Lacunarity and Seed. These are separate values:
        /// MountainPeak has Octaves 6 at top level and 3 in FastNoise. In every preset here the
        /// top-level Seed equals FastNoise.Seed.
        /// </summary>
        internal static List<TerrainFeaturePreset> GetFeaturePresets()
        {
            // All eight presets center their default region at (0.5, 0.5) and set UseWavePattern
            // to false. SpikyCraterFields and Crater Copy still carry WaveStrength 0.14; all other
            // presets use 0. The region shape is a plain string, "circle" for every preset except
            // River, which uses "square" with a non-square size of 0.25 by 0.6.
            return new List<TerrainFeaturePreset>
            {
                new TerrainFeaturePreset
                {
                    // MountainPeak has the largest AmplitudeMeters at 2250 and is the only preset
                    // with DefaultOpacity below 1, at 0.8. Island is the only preset with
                    // InvertRegion true. River and Flat both set HeightMultiplier to 0, and Flat
                    // also uses AmplitudeMeters 1. Cracked Ground (350) and Valley Basin (700) are
                    // the other presets whose amplitude is not 600.
                    Name = "MountainPeak",
                    Scale = 0.0095f,
                    Octaves = 6,
                    Persistence = 0.5f,
                    Lacunarity = 2.4f,
                    HeightMultiplier = 0.27f,
                    BaseHeight = 0.26f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 13,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                        FractalType = FastNoiseLite.FractalType.FBm,
                        Frequency = 0.0059999996f,
                        Octaves = 3,
                        Lacunarity = 1.56f,
                        Gain = 0.871f,
                        WeightedStrength = -0.249f,
                        PingPongStrength = 1.54f,
                        AmplitudeMeters = 2250f
                    },
                    Seed = 13,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.2f, 0.2f),
                    DefaultStrength = 1f,
                    DefaultOpacity = 0.8f,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0,
                    WaveFrequency = 1,
                    WavePhase = 0,
                    WaveDirectionDegrees = 0,
                    WaveSquiggle = 0,
                    WaveRandomness = 0,
                },
                new TerrainFeaturePreset
                {
                    Name = "SpikyCraterFields",
                    Scale = 0.006f,
                    Octaves = 5,
                    Persistence = 0.45f,
                    Lacunarity = 2.2f,
                    HeightMultiplier = 0.25f,
                    BaseHeight = 0f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 0,
                        NoiseType = FastNoiseLite.NoiseType.Cellular,
                        FractalType = FastNoiseLite.FractalType.PingPong,
                        Frequency = 0.0059999996f,
                        Octaves = 3,
                        Lacunarity = 1.56f,
                        Gain = 0.871f,
                        WeightedStrength = -0.249f,
                        PingPongStrength = 1.54f,
                        AmplitudeMeters = 600f
                    },
                    Seed = 0,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.4f, 0.4f),
                    DefaultStrength = 1.2f,
                    DefaultOpacity = 1f,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0.14f,
                    WaveFrequency = 1f,
                    WavePhase = 0f,
                    WaveDirectionDegrees = 0f,
                    WaveSquiggle = 0f,
                    WaveRandomness = 0f
                },
                new TerrainFeaturePreset
                {
                    Name = "Crater Copy",
                    Scale = 0.006f,
                    Octaves = 5,
                    Persistence = 0.45f,
                    Lacunarity = 2.2f,
                    HeightMultiplier = 0.59f,
                    BaseHeight = 0.41f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 0,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                        FractalType = FastNoiseLite.FractalType.FBm,
                        Frequency = 0.003f,
                        Octaves = 5,
                        Lacunarity = 1.76f,
                        Gain = 0.5f,
                        WeightedStrength = 0f,
                        PingPongStrength = 2f,
                        AmplitudeMeters = 600
                    },
                    Seed = 0,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.4f, 0.4f),
                    DefaultStrength = 1.2f,
                    DefaultOpacity = 1f,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0.14f,
                    WaveFrequency = 1f,
                    WavePhase = 0f,
                    WaveDirectionDegrees = 0f,
                    WaveSquiggle = 0f,
                    WaveRandomness = 0f
                },
                new TerrainFeaturePreset
                {
                    Name = "Island",
                    Scale = 0.0045f,
                    Octaves = 5,
                    Persistence = 0.5f,
                    Lacunarity = 2f,
                    HeightMultiplier = 0.25f,
                    BaseHeight = 0.25f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 101,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                        FractalType = FastNoiseLite.FractalType.FBm,
                        Frequency = 0.0032f,
                        Octaves = 5,
                        Lacunarity = 1.9f,
                        Gain = 0.5f,
                        WeightedStrength = -0.15f,
                        PingPongStrength = 1.5f,
                        AmplitudeMeters = 600f
                    },
                    Seed = 101,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = true,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.6f, 0.6f),
                    DefaultStrength = 1f,
                    DefaultOpacity = 1f,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0f,
                    WaveFrequency = 1f,
                    WavePhase = 0f,
                    WaveDirectionDegrees = 0f,
                    WaveSquiggle = 0f,
                    WaveRandomness = 0f
                },
                new TerrainFeaturePreset
                {
                    Name = "Cracked Ground",
                    Scale = 0.012f,
                    Octaves = 4,
                    Persistence = 0.5f,
                    Lacunarity = 2.1f,
                    HeightMultiplier = 0.2f,
                    BaseHeight = 0f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 202,
                        NoiseType = FastNoiseLite.NoiseType.Cellular,
                        FractalType = FastNoiseLite.FractalType.PingPong,
                        Frequency = 0.012f,
                        Octaves = 4,
                        Lacunarity = 2.1f,
                        Gain = 0.6f,
                        WeightedStrength = 0.2f,
                        PingPongStrength = 1.2f,
                        AmplitudeMeters = 350f
                    },
                    Seed = 202,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.5f, 0.5f),
                    DefaultStrength = 1f,
                    DefaultOpacity = 1f,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0f,
                    WaveFrequency = 1f,
                    WavePhase = 0f,
                    WaveDirectionDegrees = 0f,
                    WaveSquiggle = 0f,
                    WaveRandomness = 0f
                },
                new TerrainFeaturePreset
                {
                    Name = "Valley Basin",
                    Scale = 0.004f,
                    Octaves = 4,
                    Persistence = 0.45f,
                    Lacunarity = 2f,
                    HeightMultiplier = 0.3f,
                    BaseHeight = 0f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 404,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                        FractalType = FastNoiseLite.FractalType.FBm,
                        Frequency = 0.0025f,
                        Octaves = 4,
                        Lacunarity = 1.8f,
                        Gain = 0.5f,
                        WeightedStrength = -0.35f,
                        PingPongStrength = 1f,
                        AmplitudeMeters = 700f
                    },
                    Seed = 404,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.6f, 0.6f),
                    DefaultStrength = 1f,
                    DefaultOpacity = 1f,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0f,
                    WaveFrequency = 1f,
                    WavePhase = 0f,
                    WaveDirectionDegrees = 0f,
                    WaveSquiggle = 0f,
                    WaveRandomness = 0f
                },
                new TerrainFeaturePreset
                {
                    Name = "River",
                    Scale = 0.0055f,
                    Octaves = 5,
                    Persistence = 0.5f,
                    Lacunarity = 2f,
                    HeightMultiplier = 0f,
                    BaseHeight = 0.24f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 505,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2S,
                        FractalType = FastNoiseLite.FractalType.Ridged,
                        Frequency = 0.0045f,
                        Octaves = 5,
                        Lacunarity = 1.9f,
                        Gain = 0.55f,
                        WeightedStrength = 0f,
                        PingPongStrength = 1f,
                        AmplitudeMeters = 500f
                    },
                    Seed = 505,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.25f, 0.6f),
                    DefaultStrength = 1f,
                    DefaultOpacity = 1f,
                    DefaultRegionShape = "square",
                    UseWavePattern = false,
                    WaveStrength = 0f,
                    WaveFrequency = 1f,
                    WavePhase = 0f,
                    WaveDirectionDegrees = 0f,
                    WaveSquiggle = 0f,
                    WaveRandomness = 0f
                },
                new TerrainFeaturePreset
                {
                    Name = "Flat",
                    Scale = 0.0095f,
                    Octaves = 6,
                    Persistence = 0.5f,
                    Lacunarity = 2.4f,
                    HeightMultiplier = 0f,
                    BaseHeight = 0f,
                    FastNoise = new FastNoiseSettings
                    {
                        Seed = 0,
                        NoiseType = FastNoiseLite.NoiseType.OpenSimplex2,
                        FractalType = FastNoiseLite.FractalType.FBm,
                        Frequency = 0.0030000000f,
                        Octaves = 5,
                        Lacunarity = 2f,
                        Gain = 0.5f,
                        WeightedStrength = 0f,
                        PingPongStrength = 2f,
                        AmplitudeMeters = 1f
                    },
                    Seed = 0,
                    Offset = new Vector2(0f, 0f),
                    InvertRegion = false,
                    DefaultRegionPosition = new Vector2(0.5f, 0.5f),
                    DefaultRegionSize = new Vector2(0.25f, 0.25f),
                    DefaultStrength = 1,
                    DefaultOpacity = 1,
                    DefaultRegionShape = "circle",
                    UseWavePattern = false,
                    WaveStrength = 0,
                    WaveFrequency = 1,
                    WavePhase = 0,
                    WaveDirectionDegrees = 0,
                    WaveSquiggle = 0,
                    WaveRandomness = 0,
                },
            };
        }

        /// <summary>
        /// Returns a one-entry texture layer list each call. Its single layer covers the full 0 to
        /// 1 range for both height and slope, with ConcavityBias 0 and NormalStrength 1.
        /// </summary>
        internal static List<TerrainTextureLayerInfo> GetTextureLayerInfos()
        {
            var list = new List<TerrainTextureLayerInfo>
            {
                new TerrainTextureLayerInfo{
                    // TextureAsset is null, so this default names a layer slot but carries no
                    // texture; whatever uses the list must supply one or handle the null.
                    Name = "Texture 1",
                    TextureAsset = null,
                    MinHeight = 0f,
                    MaxHeight = 1f,
                    MinSlope = 0f,
                    MaxSlope = 1f,
                    NormalStrength = 1f,
                    ConcavityBias = 0f
                }
            };

            // A new list each call, so adding layers to the result does not affect later calls.
            return list;
        }

    }
}
