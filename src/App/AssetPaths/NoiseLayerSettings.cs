/*
 * Settings for one noise layer: default FastNoise settings, strength 1, layer name and
 * minimum/maximum values.
 */
using ElvoLia.NimbleModifications;

namespace App.AssetPaths
{
    internal sealed class NoiseLayerSettings
    {
        internal FastNoiseSettings Noise = FastNoiseSettings.CreateDefault();
        internal float Strength = 1f;
        internal string LayerName;
        internal float MinValue;
        internal float MaxValue;
    }
}
