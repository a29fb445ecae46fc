/*
 * Maps the integer kind constants to StringTable text. Any value other than 1, 2 or 3 gets the
 * none label.
 */
using Localization;

namespace Execution
{
    internal static class KindLabels
    {
        internal const int None = 0;
        internal const int First = 1;
        internal const int Second = 2;
        internal const int Third = 3;

        internal static string GetKindLabel(int kind)
        {
            switch (kind)
            {
                case First:
                    return StringTable.KindFirst();
                case Second:
                    return StringTable.KindSecond();
                case Third:
                    return StringTable.KindThird();
                case None:
                // Unknown kinds, such as 4 or -1, share the none label with 0 instead of failing.
                default:
                    return StringTable.LabelNone();
            }
        }
    }
}
