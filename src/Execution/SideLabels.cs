/*
 * Maps the side constants to StringTable text, and any value other than 1 or 2 to the none label.
 */
using Localization;

namespace Execution
{
    internal static class SideLabels
    {
        internal const int None = 0;
        internal const int First = 1;
        internal const int Second = 2;

        internal static string GetSideLabel(int side)
        {
            switch (side)
            {
                case First:
                    return StringTable.Label102();
                case Second:
                    return StringTable.SideSecond();
                // Unknown sides share the none label with 0.
                case None:
                default:
                    return StringTable.LabelNone();
            }
        }
    }
}
