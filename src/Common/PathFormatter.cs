/*
 * Provides two string helpers for building paths. Both return an empty string for blank input.
 */
namespace Common
{
    internal static class PathFormatter
    {
        internal static string TrimWithSuffix(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // The value is trimmed before a StringTable suffix is appended.
            return value.Trim() + global::Localization.StringTable.hg();
        }

        internal static string JoinPathSegment(string path, string segment)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            // The path is returned unchanged when the segment is blank or equals either
            // GlobalState text, compared case-insensitively. Otherwise a StringTable separator and
            // the trimmed segment are appended, while the path itself is not trimmed.
            if (string.IsNullOrWhiteSpace(segment) || 
                string.Equals(segment, global::TicketProcessing.GlobalState.Text30, System.StringComparison.OrdinalIgnoreCase) || 
                string.Equals(segment, global::TicketProcessing.GlobalState.Text32, System.StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            return path + global::Localization.StringTable.Hg() + segment.Trim();
        }
    }
}
