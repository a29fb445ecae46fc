// Stands in for the Lean Localization asset (Lean.Localization.LeanLocalization): a translation lookup by key.
using System.Collections.Generic;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        /// <summary>The translations of the current language, by key.</summary>
        public static readonly Dictionary<string, string> CurrentTranslations = new Dictionary<string, string>();

        /// <summary>The key's text when the current language holds one, otherwise null.</summary>
        public static string GetTranslationText(string name)
        {
            if (name == null)
                return null;
            return CurrentTranslations.TryGetValue(name, out var text) ? text : null;
        }
    }
}
