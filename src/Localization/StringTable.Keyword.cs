#pragma warning disable 0219

namespace Localization {
    internal partial class StringTable {
        /// <summary>
        /// The one accessor the code calls by a keyword name (Logger.cs), missed by StringTable.Missing.cs;
        /// numbered on from its last index (5031), with the same start and count.
        /// </summary>
        public static string @do() {
            return CachedStrings[5032] ?? DecodeString(5032, 87111, 0);
        }

    }
}
