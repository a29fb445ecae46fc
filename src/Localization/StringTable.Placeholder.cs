namespace Localization {
    internal partial class StringTable {
        /// <summary>
        /// One slot for every accessor index, 0 to 5133.
        /// </summary>
        internal static readonly string[] CachedStrings = new string[5134];

        /// <summary>
        /// The encoded text is not part of this checkout, and the hidden strings stay hidden: this
        /// decodes nothing. It answers the placeholder "S" + index and keeps it in the slot.
        /// </summary>
        internal static string DecodeString(int index, int start, int count) {
            return CachedStrings[index] = "S" + index;
        }

        /// <summary>
        /// The same decoder under the name that StringTable.GetString.cs calls.
        /// </summary>
        internal static string bkm(int index, int start, int count) {
            return DecodeString(index, start, count);
        }
    }
}
