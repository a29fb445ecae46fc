using System;
using System.Collections.Generic;
using AnimatorExport;
using ElvoLia.Animations;
using Newtonsoft.Json;

namespace ElvoLia.Parsing
{
    /// <summary>
    /// Reads an animation setup's output: the JSON of an AnimatorControllerModification, with the
    /// keys of its JsonProperty attributes.
    /// </summary>
    internal static class AnimationOutputParser
    {
        /// <summary>
        /// Blank or unreadable output gives an empty modification, never null, so callers can ask
        /// HasModifications directly. The planned assets are the clips its states name.
        /// </summary>
        internal static (AnimatorControllerModification modification, List<PlannedAsset> plannedAssets) DeserializeModification(string output)
        {
            AnimatorControllerModification modification = null;
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    modification = JsonConvert.DeserializeObject<AnimatorControllerModification>(output);
                }
                catch (Exception ex)
                {
                    TicketProcessing.Logger.LogNote(ex.ToString());
                }
            }

            modification ??= new AnimatorControllerModification();
            return (modification, CollectPlannedClips(modification));
        }

        /// <summary>
        /// The clip file names that the output's states assign as motions, each once, with a
        /// planned animation asset for each.
        /// </summary>
        internal static (List<string> fileNames, List<PlannedAsset> plannedAssets) ExtractFilenameFromFOUT(string output)
        {
            var plannedAssets = DeserializeModification(output).plannedAssets;
            return (plannedAssets.ConvertAll(asset => asset.Name), plannedAssets);
        }

        private static List<PlannedAsset> CollectPlannedClips(AnimatorControllerModification modification)
        {
            var plannedAssets = new List<PlannedAsset>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var layer in modification.layers)
            {
                if (layer?.states == null)
                    continue;

                foreach (var state in layer.states)
                {
                    var clip = state?.motionClip;
                    if (clip == null || !clip.Enabled || string.IsNullOrWhiteSpace(clip.Value) || !seen.Add(clip.Value))
                        continue;

                    plannedAssets.Add(new PlannedAsset
                    {
                        Name = clip.Value,
                        Description = clip.Value,
                        AssetType = AnimationClipProvider.AnimationKey,
                        IsCharacter = false
                    });
                }
            }

            return plannedAssets;
        }
    }
}
