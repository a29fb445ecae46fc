/*
 * Turns animator-controller writer output into animator actions. Each response is deserialized,
 * and ones without modifications are dropped. The rest are paired with the target's registered
 * file path and labelled from the ticket. They are then appended to the caller's action list.
 */
using System.Collections.Generic;
using AnimatorExport;
using App.Factories;
using ElvoLia;
using ElvoLia.Animations;
using ElvoLia.NimbleModifications;
using ElvoLia.Parsing;
using ElvoLia.Tickets;

namespace App.AssetPaths
{
    internal class AnimatorActionFactory
    {
        internal static void AddAnimatorActions(TicketProcessData processData, List<NimbleAction> actions)
        {
            // No writer responses means no actions are added.
            if (processData.AnimatorControllerWritersResponse == null || processData.AnimatorControllerWritersResponse.Count == 0)
                return;

            foreach (var entry in processData.AnimatorControllerWritersResponse)
            {
                var animatorControllerModification = AnimationOutputParser.DeserializeModification(entry.Output).Item1;
                
                if(!animatorControllerModification.HasModifications())
                    continue;
                
                // An identifier missing from the registry leaves the file path null rather than
                // skipping the entry.
                var registryEntry = processData.Ticket.registry.FileRegistry.GetById(entry.Target.Identifier);
                var mod = new AnimatorControllerModificationExe(entry.Target.Identifier, registryEntry?.FullFilePath,
                    animatorControllerModification);

                var actionLabel = TicketActionLabels.BuildActionLabel(processData.Ticket, mod);
                actions.Add(new NimbleAction(actionLabel, NimbleRunningVersion.FullVersion(), mod));
            }
        }

        private static bool AssetInPlanAssets(HashSet<PlannedAsset> assets, string targetIdentifier)
        {
            foreach (var asset in assets)
            {
                // Returns true on the first planned asset whose Name equals the identifier by
                // ordinal, case-sensitive comparison.
                if (targetIdentifier != asset.Name)
                    continue;

                return true;
            }

            return false;
        }
    }
}
