/*
 * Enriches planned actions and records planned assets. AttachParticleSystemModifications scans
 * each action's component assignments for particle-system requests and appends a matching
 * particle-system assignment to the same action, so it changes the given list in place and returns
 * it. AddPlannedAssets registers each planner-listed asset in the basket.
 */
using System.Collections.Generic;
using System.Linq;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.Assets;
using ElvoLia.NimbleModifications;
using ElvoLia.Parsing;
using ElvoLia.ParticleSystems;

namespace App.AssetPaths
{
    internal class ActionEnricher
    {
        internal static List<NimbleAction> AttachParticleSystemModifications(List<NimbleAction> actions, Dictionary<string, ParticleSystemModification> particleSystemModificationMapping)
        {
            // A null or empty list or mapping returns the input unchanged.
            if (actions == null || actions.Count == 0 || particleSystemModificationMapping == null || particleSystemModificationMapping.Count == 0)
                return actions;
            foreach (var action in actions)
            {
                if (action._objectModificationExe == null)
                    continue;

                foreach (var componentAssignment in action._objectModificationExe._componentAssignments)
                {
                    // Only assignments naming the required component and carrying the request
                    // field among their property names qualify.
                    if(componentAssignment.Name != ParticleSystemExecutor.RequiredComponentName ||  !componentAssignment.PropertyNames.Contains(ParticleSystemExecutor.RequestField))                       
                        continue;
                    
                    // Takes the first mapping entry whose key equals one of the property values.
                    // When none matches, the default pair has a null Value and the assignment is
                    // skipped.
                    var matchingMod = particleSystemModificationMapping.FirstOrDefault(p=>componentAssignment.PropertyValues.Contains(p.Key));
                    var mod = matchingMod.Value;

                    if (mod == null)
                        continue;

                    var psMod = new ParticleSystemModification(mod);
                    action._objectModificationExe.AddAssignment(new ParticleSystemAssignment(false, psMod));
                }
            }

            return actions;
        }

        internal static void AddPlannedAssets(AssetBasket basket, List<PlannedAsset> backendOutput)
        {
            if (backendOutput == null)
                return;

            foreach (var asset in backendOutput)
            {
                // Each planned asset goes through GetOrAddAsset, keyed first by its name.
                basket.GetOrAddAsset(asset.Name, asset.Description, asset.AssetType, asset.IsCharacter);
            }
        }
    }
}
