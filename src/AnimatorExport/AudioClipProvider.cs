/*
 * Resolves an asset path to an AudioClip through the Unity AssetDatabase, following the same load,
 * import and sub-asset scan steps as the animation provider. Unlike that provider, the title is
 * supplied per instance and used for both Title and IsValid. The first entry of SupportedTags
 * doubles as Description.
 */
using System.Collections.Generic;
using System.Linq;
using App.AssetPaths;
using Common;
using Localization;
using UnityEditor;
using UnityEngine;

namespace AnimatorExport
{
    // ReSharper disable once UnusedType.Global
    // ReSharper disable once InconsistentNaming
    internal sealed class AudioClipProvider : IDescribable
    {
        private readonly string title;

        internal AudioClipProvider(string title)
        {
            // A null title is stored as empty, so a null key never matches and only an empty key
            // matches an empty title.
            this.title = title ?? string.Empty;
        }
        
        string IDescribable.Title => title;
        
        global::System.Collections.Generic.IReadOnlyList<string> IDescribable.Tags => SupportedTags;
        
        string IDescribable.Description => SupportedTags[0];
        
        bool IDescribable.IsValid(string key) => string.Equals(key, title, System.StringComparison.OrdinalIgnoreCase);
        
        private static readonly global::System.Collections.Generic.IReadOnlyList<string> SupportedTags = new global::System.Collections.Generic.List<string>
        {
            StringTable.wA(),
            StringTable.Wz(),
            StringTable.wa(),
            StringTable.wB()
        };
        
        bool IDescribable.IsKnown(string tag) => SupportedTags.Any(c => string.Equals(c, tag, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Returns the log folder as given, without resolving it to a full path.
        /// </summary>
        string IDescribable.ConvertFilter(AssetPathManager paths) => paths.GetLogFolder();
        
        bool IDescribable.Matches(string value, bool flag) => false;
        
        object IDescribable.ResolveValue(global::ElvoLia.Tickets.NimbleRegistry registry, string path)
        {
            string assetPath = AssetPathManager.NormalizeAssetPath(path);
            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            // Importing only when nothing loads lets a newly written file resolve. A failed import
            // is ignored, and the loads below then return null.
            if (AssetDatabase.LoadMainAssetAtPath(assetPath) == null)
            {
                try
                {
                    AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
                }
                catch
                {
                }
            }

            AudioClip clip = AssetDatabase.LoadAssetAtPath<AudioClip>(assetPath);
            if (clip != null)
            {
                return clip;
            }

            // This is the fallback for clips stored as sub-assets: the first non-null AudioClip at
            // the path wins, or the result is null.
            return AssetDatabase.LoadAllAssetsAtPath(assetPath)
                .OfType<AudioClip>()
                .FirstOrDefault(c => c != null);
        }
    }
}
