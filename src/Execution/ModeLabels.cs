/*
 * Maps the mode constants to StringTable text, and any value other than 1 or 2 to the none label.
 */
using Localization;

namespace Execution
{
    internal static class ModeLabels
    {
        internal const int None = 0;
        internal const int First = 1;
        internal const int Second = 2;

        internal static string GetModeLabel(int mode)
        {
            switch (mode)
            {
                case First:
                    return StringTable.ModeFirst();
                case Second:
                    return StringTable.ModeSecond();
                // Unknown modes share the none label with 0 instead of failing.
                case None:
                default:
                    return StringTable.LabelNone();
            }
        }
    }
}
