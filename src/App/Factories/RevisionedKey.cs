/*
 * Immutable key, value and revision triple; the constructor turns a null key or value into an
 * empty string, and the revision defaults to 1.
 */
namespace App.Factories
{
    internal readonly struct RevisionedKey
    {
        private readonly string key;
        private readonly string value;
        private readonly int revision;

        internal RevisionedKey(string key, string value, int revision=1)
        {
            this.key = key ?? string.Empty;
            this.value = value ?? string.Empty;
            this.revision = revision;
        }

        internal string Key()
        {
            return key;
        }

        internal string Value()
        {
            return value;
        }

        internal int Revision()
        {
            return revision;
        }
    }
}
