/*
 * Computes a 32-bit FNV-1a hash, mixing in each UTF-16 char rather than each byte; null yields
 * zero, while an empty string yields the starting offset value.
 */
namespace AnimatorExport
{
    internal sealed class FnvHasher
    {
        internal static uint ComputeHash(string text)
        {
            uint hash = default;
            if (text != null)
            { 
                hash = 2166136261;
                for (int i = 0; i < text.Length; i++)
                {
                    hash = (text[i] ^ hash) * 16777619;
                }
            }

            return hash;
        }
    }
}
