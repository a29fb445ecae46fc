/*
 * Trims whitespace, turns backslashes into slashes and repeatedly replaces table string pt with
 * table string n until none remain. It then strips trailing slashes when longer than one
 * character, and maps blank input or a result equal to table string HP to empty.
 */
namespace App.Config
{
    internal static class FilePathNormalizer
    {
        internal static string NormalizePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string result;
            result = path.Trim().Replace('\\', '/');
            while (result.Contains(Localization.StringTable.pt()))
            {
                result = result.Replace(Localization.StringTable.pt(), Localization.StringTable.n());
            }

            if (result.Length > 1)
            {
                result = result.TrimEnd('/');
            }

            return result == Localization.StringTable.HP() ? string.Empty : result;
        }
    }
}
