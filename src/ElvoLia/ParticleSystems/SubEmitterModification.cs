/*
 * Describes one change to a particle system's SubEmitters module: deleting an entry, pointing an
 * entry at another particle system, or appending one, then setting that entry's type, properties
 * and emit probability. Settings are wrappers pairing an Enabled flag with a Value, and only
 * enabled ones are acted on. Apply picks a slot from targetIndex (0 when the index is off,
 * negatives clamped to 0). An index past the end means append, which happens only when a particle
 * system is resolved from the ref path through the NimbleRegistry. Apply returns false on a failed
 * delete, an unresolved path or an exception, and true otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using ElvoLia.Tickets;
using TicketProcessing;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    [Serializable]
    internal class SubEmitterModification
    {
        [JsonProperty("deleteThisSubEmitter_SEM")] [SerializeField]
        internal BoolC deleteThisSubEmitter;

        /// <summary>
        /// Zero-based slot in the module's sub-emitter list. Both the copy and JSON constructors
        /// replace a null with a disabled index of 0, and Apply also tolerates null.
        /// </summary>
        [JsonProperty("targetIndex_SEM")] [SerializeField]
        internal IntValue targetIndex;
        
        [JsonProperty("subEmitterPSRefPath_SEM")] [SerializeField]
        internal StringC subEmitterParticleSystemRefPath;
        
        [JsonProperty("type_SEM")] [SerializeField]
        internal ParticleSystemSubEmitterTypeC type;

        [JsonProperty("properties_SEM")] [SerializeField]
        internal ParticleSystemSubEmitterPropertiesC properties;

        [JsonProperty("emitProbability_SEM")] [SerializeField]
        internal FloatC emitProbability;

        /// <summary>
        /// All flags start off, so a default instance applied to any module changes nothing and
        /// returns true.
        /// </summary>
        internal SubEmitterModification()
        {
            deleteThisSubEmitter = new BoolC(false, false);
            targetIndex = new IntValue(false, 0);
            subEmitterParticleSystemRefPath = new StringC(false, null);
            type = new ParticleSystemSubEmitterTypeC(false, default(ParticleSystemSubEmitterType));
            properties = new ParticleSystemSubEmitterPropertiesC(false, default(ParticleSystemSubEmitterProperties));
            emitProbability = new FloatC(false, 1f);
        }

        internal SubEmitterModification(SubEmitterModification other)
        {
            deleteThisSubEmitter = new BoolC(other.deleteThisSubEmitter);
            targetIndex = other.targetIndex != null ? new IntValue(other.targetIndex) : new IntValue(false, 0);
            subEmitterParticleSystemRefPath = new StringC(other.subEmitterParticleSystemRefPath);
            type = new ParticleSystemSubEmitterTypeC(other.type);
            properties = new ParticleSystemSubEmitterPropertiesC(other.properties);
            emitProbability = new FloatC(other.emitProbability);
        }

        /// <summary>
        /// Missing JSON keys give null parameters, and only targetIndex gets a default. A null
        /// among the other wrappers can make Apply throw, which it reports as false.
        /// </summary>
        [JsonConstructor]
        internal SubEmitterModification(
            [JsonProperty("deleteThisSubEmitter_SEM")] BoolC deleteThisSubEmitter,
            [JsonProperty("targetIndex_SEM")] IntValue targetIndex,
            [JsonProperty("subEmitterPSRefPath_SEM")] StringC subEmitterParticleSystemRefPath,
            [JsonProperty("type_SEM")] ParticleSystemSubEmitterTypeC type,
            [JsonProperty("properties_SEM")] ParticleSystemSubEmitterPropertiesC properties,
            [JsonProperty("emitProbability_SEM")] FloatC emitProbability)
        {
            this.deleteThisSubEmitter = deleteThisSubEmitter;
            this.targetIndex = targetIndex ?? new IntValue(false, 0);
            this.subEmitterParticleSystemRefPath = subEmitterParticleSystemRefPath;
            this.type = type;
            this.properties = properties;
            this.emitProbability = emitProbability;
        }

        /// <summary>
        /// The module struct forwards its calls to the owning particle system. Example: a module
        /// with two sub-emitters and targetIndex enabled at 5 gives idx 5, which is out of range,
        /// so targetIdx becomes 2. If the ref path resolves, AddSubEmitter appends, targetIdx is
        /// recomputed as 2, and the enabled type, properties and probability are written to that
        /// new slot.
        /// </summary>
        internal bool Apply(ParticleSystem.SubEmittersModule subEmittersModule, NimbleRegistry registry)
        {
            try
            {
                int count = subEmittersModule.subEmittersCount;
                int idx = (targetIndex != null && targetIndex.Enabled)
                    ? targetIndex.Value
                    : 0;

                // A negative index is treated as the first slot rather than rejected.
                if (idx < 0) idx = 0;

                // 1) If we're only deleting:
                if (deleteThisSubEmitter.Enabled && deleteThisSubEmitter.Value && !subEmitterParticleSystemRefPath.Enabled)
                {
                    if (idx >= 0 && idx < count)
                    {
                        subEmittersModule.RemoveSubEmitter(idx);
                        return true;
                    }
                    // Deleting a slot that does not exist counts as failure, for example
                    // targetIndex 3 on a module with three entries.
                    return false;
                }

                bool idxInRange = idx >= 0 && idx < count;

                // An out-of-range index maps to one past the end, the slot an appended entry
                // takes.
                int targetIdx = idxInRange ? idx : count;

                // 2) Resolve target
                if (subEmitterParticleSystemRefPath.Enabled && !string.IsNullOrWhiteSpace(subEmitterParticleSystemRefPath.Value))
                {
                    Logger.LogTrace($"1. Resolving refPath: {subEmitterParticleSystemRefPath.Value}", 1);
                    GameObject goInstance =
                        ParticleSystemUtils.ResolveTargetFromRefPath(registry, subEmitterParticleSystemRefPath.Value);

                    if (goInstance == null)
                    {
                        Logger.LogDetail(
                            $"Could not find registered object for ParticleSystem SubEmitters module's subEmitterParticleSystem property with ref path: {subEmitterParticleSystemRefPath.Value}"
                        );
                        // An unresolved path returns before the module is changed.
                        return false;
                    }

                    Logger.LogTrace($"target go name: {goInstance.name}", 1);

                    Logger.LogTrace("2. Target we resolved is not null!!!", 1);

                    string refPath = registry.GameObjectRegistry.GetIdForObject(goInstance.gameObject) + ".ParticleSystem";

                    if(refPath == null)
                    {
                        Logger.LogTrace("3. refPath is null, We could not get target gameobject from registry", 1);
                        return false;
                    }

                    Logger.LogTrace($"4. RefPath: {refPath}", 1);

                    ParticleSystem psInstanceLive = default;
                    try
                    {
                        psInstanceLive = goInstance.GetComponent<ParticleSystem>();
                    }
                    catch
                    {
                        psInstanceLive = goInstance != null ? goInstance.GetComponent<ParticleSystem>(): null;
                    }

                    if (psInstanceLive == null)
                    {
                        Logger.LogTrace("5. Did not get target ParticleSystem, it is null!", 1);
                    }

                    // In range, the existing slot's system is replaced and its other settings are
                    // left to the steps below. Out of range, a new entry is appended with the
                    // enabled type and properties, or the enum defaults when those are off.
                    if (psInstanceLive != null)
                    {
                        // Use the resolved live ParticleSystem instance.
                        if (idxInRange)
                        {
                            subEmittersModule.SetSubEmitterSystem(idx, psInstanceLive);
                        }
                        else
                        {
                            var newType = type.Enabled ? type.Value : default(ParticleSystemSubEmitterType);
                            var newProps = properties.Enabled ? properties.Value : default(ParticleSystemSubEmitterProperties);

                            // IMPORTANT: pass the LIVE instance, not a template clone.
                            subEmittersModule.AddSubEmitter(psInstanceLive, newType, newProps);
                            targetIdx = subEmittersModule.subEmittersCount - 1;
                        }

                        // Recompute after add/set
                        idxInRange = targetIdx >= 0 && targetIdx < subEmittersModule.subEmittersCount;
                    }
                    else if (!idxInRange)
                    {
                        // Could not get a live PS instance; defensive: operate on the last slot if it exists.
                        targetIdx = subEmittersModule.subEmittersCount - 1;
                        idxInRange = targetIdx >= 0 && targetIdx < subEmittersModule.subEmittersCount;
                    }
                }

                // There is no slot when no ref path is enabled and the index is past the end, or
                // when nothing was resolved and the module is empty. Both cases count as success
                // with no change.
                if (!idxInRange) return true;
                
                // These act on targetIdx, which after an append is the new last entry.
                if (type.Enabled)
                {
                    subEmittersModule.SetSubEmitterType(targetIdx, type.Value);
                }

                if (properties.Enabled)
                {
                    subEmittersModule.SetSubEmitterProperties(targetIdx, properties.Value);
                }

                if (emitProbability.Enabled)
                {
                    subEmittersModule.SetSubEmitterEmitProbability(targetIdx, emitProbability.Value);
                }



                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false, and changes made before it stay
                // on the module.
                Logger.LogNote(ex.ToString());
                return false;
            }
        }




        public override string ToString() => ParticleSystemModificationDebugLogger.ToString(this, false, 0);
    }
}
