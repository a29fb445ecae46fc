/*
 * Stores a key, label and location, turning null inputs into empty strings; the three-argument
 * constructor then derives Checksum from the already non-null Key.
 */
namespace Common
{
    internal sealed class ResourceLabel
    {
        internal string Key;
        internal string Label;
        internal string Location;
        internal string Checksum;

        internal ResourceLabel()
        {
            Key = string.Empty;
            Label = string.Empty;
            Location = string.Empty;
            Checksum = string.Empty;
        }

        internal ResourceLabel(string key, string label, string location)
        {
            Key = key ?? string.Empty;
            Label = label ?? string.Empty;
            Location = location ?? string.Empty;
            // Reads the field rather than the parameter, so a null key reaches TrimWithSuffix as
            // an empty string.
            Checksum = PathFormatter.TrimWithSuffix(Key);
        }
    }
}
