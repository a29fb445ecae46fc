using Localization;

namespace ElvoLia
{
    /// <summary>
    /// Names the terrain presets go by: the default name of a noise layer and the key of the preset
    /// that stands for any name not found.
    /// </summary>
    internal static class AssetIdentity
    {
        internal static readonly string Noise = StringTable.AssetIdentityNoise();
        internal static readonly string UncategorizedStr = StringTable.AssetIdentityUncategorized();
    }
}
