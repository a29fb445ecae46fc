/*
 * Implements IDescribable for animation clips by turning an asset path into a loaded AnimationClip
 * through the Unity AssetDatabase, and adds two static helpers that find an Avatar either inside
 * one asset path or by a name search. Title and IsValid both use the static AnimationKey, compared
 * case-insensitively. Tags and IsKnown use SupportedTags, whose first entry is also returned as
 * Description. ResolveValue normalizes the path, forces an import when nothing loads yet, then
 * tries the main clip before scanning every asset at the path.
 */
using System.Collections.Generic;
using System.Linq;
using App.AssetPaths;
using Common;
using Localization;
using UnityEditor;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace AnimatorExport
{
    // ReSharper disable once UnusedType.Global
    // ReSharper disable once InconsistentNaming
    internal sealed class AnimationClipProvider : IDescribable
    {
        string IDescribable.Title => AnimationKey;
        
        global::System.Collections.Generic.IReadOnlyList<string> IDescribable.Tags => SupportedTags;
        
        string IDescribable.Description => SupportedTags[0];
        
        /// <summary>
        /// Returns an empty string when the thumbnail folder is blank; otherwise returns
        /// AssetPathManager's full-path form of it.
        /// </summary>
        string IDescribable.ConvertFilter(AssetPathManager paths)
        {
            string folder = paths.GetThumbnailFolder();
            return string.IsNullOrWhiteSpace(folder) ? string.Empty : AssetPathManager.ResolveFullPath(folder);
        }
        
        bool IDescribable.Matches(string value, bool flag) => false;
        
        object IDescribable.ResolveValue(global::ElvoLia.Tickets.NimbleRegistry registry, string path)
        {
            string assetPath = AssetPathManager.NormalizeAssetPath(path);
            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            // A forced import runs only when the main asset fails to load, so a file that is on
            // disk but not yet imported can still resolve. Import exceptions are caught and
            // ignored, so the loads below still run and simply yield null.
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

            // When the typed load returns null, the code scans every asset stored at the path and
            // returns the first non-null clip. The result is null if there is none.
            AnimationClip clip = AssetDatabase.LoadAssetAtPath<AnimationClip>(assetPath);
            if (clip != null)
            {
                return clip;
            }

            return AssetDatabase.LoadAllAssetsAtPath(assetPath)
                .OfType<AnimationClip>()
                .FirstOrDefault(c => c != null);
        }
        
        bool IDescribable.IsValid(string key) => string.Equals(key, AnimationKey, System.StringComparison.OrdinalIgnoreCase);
        
        internal static readonly string AnimationKey = StringTable.yf();
        
        private static readonly global::System.Collections.Generic.IReadOnlyList<string> SupportedTags = new global::System.Collections.Generic.List<string>
        {
            StringTable.wb(),
            StringTable.Ho()
        };
        
        bool IDescribable.IsKnown(string tag) => SupportedTags.Any(c => string.Equals(c, tag, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Returns the first Avatar among the assets at path, in the order AssetDatabase lists
        /// them. If there is none, it logs the path and returns null.
        /// </summary>
        internal static global::UnityEngine.Avatar LoadAvatarFromPath(string path)
        {
            foreach (Object asset in AssetDatabase.LoadAllAssetsAtPath(path))
            {
                if (asset is Avatar avatar)
                {
                    return avatar;
                }
            }
            
            global::TicketProcessing.Logger.LogDetail(StringTable.aaA() + path);
            return null;
        }

        internal static global::UnityEngine.Avatar FindAvatarByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            // An exact case-insensitive name match returns at once. Otherwise the first avatar
            // that loads is kept as a fallback, but it is returned only when the search produced
            // exactly one GUID. For example, searching "Hero" with one hit named "HeroRig" returns
            // HeroRig, while two hits with no exact match return null.
            string[] guids = AssetDatabase.FindAssets(name + StringTable.aaa());
            Avatar fallback = null;
            foreach (string guid in guids)
            {
                string assetPath = AssetDatabase.GUIDToAssetPath(guid);
                if (string.IsNullOrWhiteSpace(assetPath))
                {
                    continue;
                }

                Avatar avatar = AssetDatabase.LoadAssetAtPath<Avatar>(assetPath);
                if (avatar == null)
                {
                    continue;
                }

                if (avatar.name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return avatar;
                }

                if (fallback == null)
                {
                    fallback = avatar;
                }
            }

            if (guids.Length == 1 && fallback != null)
            {
                return fallback;
            }

            return null;
        }
    }
}
