/*
 * Maps integer label codes to StringTable text. Codes 0 and 1 sit apart from two numbered groups,
 * 101–108 and 201–208. PlacementSolver reports First, 101–104 or 201–204 as its anchor code.
 */
using Localization;

namespace Execution
{
    internal static class LabelKeys
    {
        internal const int None = 0;
        internal const int First = 1;
        /// <summary>
        /// Group members differ by their last digit. In PlacementSolver, 101–104 and 201–204 map
        /// pairwise to the same anchor offsets, so the leading digit records which input set was
        /// chosen.
        /// </summary>
        internal const int Code101 = 101;
        internal const int Code102 = 102;
        internal const int Code103 = 103;
        internal const int Code104 = 104;
        internal const int Code105 = 105;
        internal const int Code106 = 106;
        internal const int Code107 = 107;
        internal const int Code108 = 108;
        internal const int Code201 = 201;
        internal const int Code202 = 202;
        internal const int Code203 = 203;
        internal const int Code204 = 204;
        internal const int Code205 = 205;
        internal const int Code206 = 206;
        internal const int Code207 = 207;
        internal const int Code208 = 208;
        
        /// <summary>
        /// Any code not listed, for example 109, 300 or a negative value, falls through to the none
        /// label, so callers never get a null from this switch.
        /// </summary>
        internal static string GetLabelText(int code)
        {
            switch (code)
            {
                case First:
                    return StringTable.LabelFirst();
                case Code101:
                    return StringTable.Label101();
                case Code102:
                    return StringTable.Label102();
                case Code103:
                    return StringTable.Label103();
                case Code104:
                    return StringTable.Label104();
                case Code105:
                    return StringTable.Label105();
                case Code106:
                    return StringTable.Label106();
                case Code107:
                    return StringTable.Label107();
                case Code108:
                    return StringTable.Label108();
                case Code201:
                    return StringTable.Label201();
                case Code202:
                    return StringTable.Label202();
                case Code203:
                    return StringTable.Label203();
                case Code204:
                    return StringTable.Label204();
                case Code205:
                    return StringTable.Label205();
                case Code206:
                    return StringTable.Label206();
                case Code207:
                    return StringTable.Label207();
                case Code208:
                    return StringTable.Label208();
                case None:
                default:
                    return StringTable.LabelNone();
            }
        }
    }
}
