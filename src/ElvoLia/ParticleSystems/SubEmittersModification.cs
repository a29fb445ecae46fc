using System.Collections.Generic;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Holds the on/off override of a particle system's sub-emitters module, with JSON keys suffixed
    /// _SESM, and the sub-emitter edits as SubEmitterModification entries.
    /// </summary>
    [System.Serializable]
    internal class SubEmittersModification
    {
        [JsonProperty("enabled_SESM")]
        [SerializeField]
        internal BoolC enabled;

        [JsonProperty("subEmitters_SESM")]
        [SerializeField]
        internal List<SubEmitterModification> subEmitters;

        /// <summary>
        /// Every flag starts switched off and the list empty, so a new instance applies nothing.
        /// </summary>
        internal SubEmittersModification()
        {
            enabled = new BoolC(false, false);
            subEmitters = new List<SubEmitterModification>();
        }

        /// <summary>
        /// Deep copy; a null list entry stays null.
        /// </summary>
        internal SubEmittersModification(SubEmittersModification other)
        {
            enabled = new BoolC(other.enabled);
            subEmitters = new List<SubEmitterModification>();
            foreach (SubEmitterModification entry in other.subEmitters)
            {
                subEmitters.Add(entry != null ? new SubEmitterModification(entry) : null);
            }
        }

        /// <summary>
        /// A missing list key gives an empty list; a missing scalar key leaves its field null.
        /// </summary>
        [JsonConstructor]
        internal SubEmittersModification(
            [JsonProperty("enabled_SESM")] BoolC enabled,
            [JsonProperty("subEmitters_SESM")] List<SubEmitterModification> subEmitters)
        {
            this.enabled = enabled;
            this.subEmitters = subEmitters ?? new List<SubEmitterModification>();
        }

        /// <summary>
        /// Writes the module flag when switched on, then each sub-emitter entry. If one step throws,
        /// the earlier ones stay applied and the method returns false.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            try
            {
                SubEmittersModule module = particleSystem.subEmitters;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                // Each entry names its own target slot, so the entries only run in list order.
                foreach (SubEmitterModification entry in subEmitters)
                {
                    if (entry == null)
                    {
                        continue;
                    }

                    entry.Apply(module, registry);
                }

                return true;
            }
            catch (System.Exception error)
            {
                TicketProcessing.Logger.LogNote(error.ToString());
                return false;
            }
        }

        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
