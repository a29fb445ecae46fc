#pragma warning disable 0219

namespace Localization {
    internal partial class StringTable {
        /// <summary>
        /// The accessors behind the missing AssetIdentity constants of the terrain presets, numbered on
        /// from index 5131 (5032 to 5130 are StringTable.Keyword.cs's and StringTable.ConstantHolders.cs's on other branches)
        /// in ordinal order of their names. Their encoded text is not in this checkout, so every start is
        /// the end of the last block (87111) and every count is 0.
        /// </summary>
        public static string AssetIdentityNoise() {
            return CachedStrings[5131] ?? DecodeString(5131, 87111, 0);
        }

        public static string AssetIdentityUncategorized() {
            return CachedStrings[5132] ?? DecodeString(5132, 87111, 0);
        }
    }
}
