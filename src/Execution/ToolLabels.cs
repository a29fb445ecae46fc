/*
 * Maps the tool constants 1 to 4 to StringTable text, and any other value to the none label.
 */
using Localization;

namespace Execution
{
    internal static class ToolLabels
    {
        internal const int None = 0;
        internal const int First = 1;
        internal const int Second = 2;
        internal const int Third = 3;
        internal const int Fourth = 4;

        internal static string GetToolLabel(int tool)
        {
            switch (tool)
            {
                case First:
                    return StringTable.ToolFirst();
                case Second:
                    return StringTable.ToolSecond();
                case Third:
                    return StringTable.ToolThird();
                case Fourth:
                    return StringTable.ToolFourth();
                case None:
                // Unknown tools, such as 5 or -1, share the none label with 0 instead of failing.
                default:
                    return StringTable.LabelNone();
            }
        }
    }
}
