/*
 * Wraps a ParticleSystemModification so it can be applied to the particle system on a context's
 * source object, serialized to JSON under suffixed keys, and copied. Only Preview changes
 * anything. It records undo, applies the modification with the owner ticket's registry, marks the
 * component dirty and sets CanRevert, which the interface's CanRevert then reports. Apply, Execute
 * and Revert all return NOTHING_CHANGED.
 */
namespace ElvoLia.NimbleModifications;

using System;
using global::ElvoLia.ParticleSystems;
using global::Localization;
using AnimatorExport;
using Execution;
using UnityEngine;
using Newtonsoft.Json;
using Logger = global::TicketProcessing.Logger;
using ObjectUtility = global::Execution.ObjectUtility;

[Serializable]
internal class ParticleSystemAssignment : IModificationHandler
{
    /// <summary>
    /// Set to true by a successful Preview and cleared only by ResetRevert. The interface's
    /// CanRevert returns it as it is.
    /// </summary>
    [JsonProperty("CanRevert_PSA")] [SerializeField]
    internal bool CanRevert;

    [JsonProperty("ParticleSystemMod_PSA")] [SerializeField]
    internal ParticleSystemModification ParticleSystemModification;

    internal ParticleSystemAssignment()
    {
        this.CanRevert = false;
        this.ParticleSystemModification = new();
    }


    [JsonConstructor]
    internal ParticleSystemAssignment([JsonProperty("CanRevert_PSA")] bool canRevert,
        [JsonProperty("ParticleSystemMod_PSA")]
        ParticleSystemModification particleSystemModification)
    {
        this.CanRevert = canRevert;
        // A missing or null JSON value still yields an empty modification, so Preview never calls
        // Apply on null.
        this.ParticleSystemModification = particleSystemModification ?? new();
    }

    /// <summary>
    /// A copy leaves CanRevert at its default of false, so it does not inherit a pending revert.
    /// Its modification is a new instance built from the other's, not the same reference.
    /// </summary>
    internal ParticleSystemAssignment(ParticleSystemAssignment? other)
    {
        if (other == null)
        {
            this.ParticleSystemModification = new();
            return;
        }

        this.ParticleSystemModification = other.ParticleSystemModification != null
            ? new(other.ParticleSystemModification)
            : new();
    }

    ModificationResult IModificationHandler.Revert(ExecutionContext context)
        => ModificationResult.NOTHING_CHANGED;

    ModificationResult IModificationHandler.Preview(ExecutionContext context)
    {
        // The bool returned by TryGetComponent is ignored. The null check on the out value decides
        // whether there is a particle system to change.
        context.SourceObject.TryGetComponent<ParticleSystem>(out ParticleSystem t);
        if (t == null)
        {
            Logger.LogTrace(StringTable.PSA_NO_ENT_NULL() + context.SourceObject.name + StringTable.PSA_NO_ENT_NULL2(), 1);
            return ModificationResult.NOTHING_CHANGED;
        }
        
        // Undo is recorded before Apply so that the captured state is the one from before the
        // modification.
        ObjectUtility.RecordUndo(t, StringTable.PSA_NO_UPD_PAUSED());
        ParticleSystemModification.Apply(t, context.OwnerTicket.registry);
        CanRevert = true;
        ObjectUtility.MarkDirty(t, false);
        return ModificationResult.OBJECT_MODIFIED;
    }

    internal void ResetRevert()
    {
        this.CanRevert = false;
    }

    bool IModificationHandler.CanApply(ExecutionContext context)
        => context.SourceObject.GetComponent<ParticleSystem>() != null;

    bool IModificationHandler.CanRevert(ExecutionContext context)
        => CanRevert;

    ModificationResult IModificationHandler.Apply(ExecutionContext context)
        => ModificationResult.NOTHING_CHANGED;

    ModificationResult IModificationHandler.Execute(ExecutionContext context)
        => ModificationResult.NOTHING_CHANGED;
}
