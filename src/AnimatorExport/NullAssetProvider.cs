/*
 * Acts as a placeholder IDescribable whose ResolveValue logs a note and returns null for any path.
 * Its title and IsValid use the instance field UnsupportedKey, compared case-insensitively. Tags
 * and IsKnown use a four-entry static list whose first entry is the Description. ConvertFilter
 * returns the template folder, and Matches is false for every input.
 */
using System.Collections.Generic;
using System.Linq;
using App.AssetPaths;
using Common;
using Localization;

// ReSharper disable once CheckNamespace
namespace AnimatorExport
{
    // ReSharper disable once UnusedType.Global
    // ReSharper disable once InconsistentNaming
    internal sealed class NullAssetProvider : IDescribable
    {
        /// <summary>
        /// This is an instance field read once per construction, unlike the static keys used by the
        /// other providers.
        /// </summary>
        internal readonly string UnsupportedKey = StringTable.HJ();
        
        internal NullAssetProvider() { }
        
        string IDescribable.Title => UnsupportedKey;
        
        global::System.Collections.Generic.IReadOnlyList<string> IDescribable.Tags => SupportedTags;
        
        string IDescribable.Description => SupportedTags[0];

        bool IDescribable.IsValid(string key) => string.Equals(key, UnsupportedKey, System.StringComparison.OrdinalIgnoreCase);
        
        private static readonly global::System.Collections.Generic.IReadOnlyList<string> SupportedTags = new global::System.Collections.Generic.List<string>
        {
            StringTable.gd(),
            StringTable.gE(),
            StringTable.ge(),
            StringTable.gF()
        };
        
        bool IDescribable.IsKnown(string tag) => SupportedTags.Any(c => string.Equals(c, tag, System.StringComparison.OrdinalIgnoreCase));

        string IDescribable.ConvertFilter(AssetPathManager paths) => paths.GetTemplateFolder();
        
        bool IDescribable.Matches(string value, bool flag) => false;
        
        object IDescribable.ResolveValue(global::ElvoLia.Tickets.NimbleRegistry registry, string path)
        {
            global::TicketProcessing.Logger.LogNote(StringTable.aaB());
            return null;
        }
    }
}
