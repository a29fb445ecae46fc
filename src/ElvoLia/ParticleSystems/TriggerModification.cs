using System.Collections.Generic;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Holds optional overrides for a particle system's trigger module, with JSON keys suffixed _TM,
    /// and the trigger colliders as ColliderModification entries by index.
    /// </summary>
    [System.Serializable]
    internal class TriggerModification
    {
        [JsonProperty("enabled_TM")]
        [SerializeField]
        internal BoolC enabled;

        [JsonProperty("inside_TM")]
        [SerializeField]
        internal ParticleSystemOverlapActionC inside;

        [JsonProperty("outside_TM")]
        [SerializeField]
        internal ParticleSystemOverlapActionC outside;

        [JsonProperty("enter_TM")]
        [SerializeField]
        internal ParticleSystemOverlapActionC enter;

        [JsonProperty("exit_TM")]
        [SerializeField]
        internal ParticleSystemOverlapActionC exit;

        [JsonProperty("colliderQueryMode_TM")]
        [SerializeField]
        internal ParticleSystemColliderQueryModeC colliderQueryMode;

        [JsonProperty("radiusScale_TM")]
        [SerializeField]
        internal FloatC radiusScale;

        [JsonProperty("colliderModifications_TM")]
        [SerializeField]
        internal List<ColliderModification> colliderModifications;

        /// <summary>
        /// Every flag starts switched off and the list empty, so a new instance applies nothing.
        /// </summary>
        internal TriggerModification()
        {
            enabled = new BoolC(false, false);
            inside = new ParticleSystemOverlapActionC(false, ParticleSystemOverlapAction.Kill);
            outside = new ParticleSystemOverlapActionC(false, ParticleSystemOverlapAction.Ignore);
            enter = new ParticleSystemOverlapActionC(false, ParticleSystemOverlapAction.Ignore);
            exit = new ParticleSystemOverlapActionC(false, ParticleSystemOverlapAction.Ignore);
            colliderQueryMode = new ParticleSystemColliderQueryModeC(false, ParticleSystemColliderQueryMode.Disabled);
            radiusScale = new FloatC(false, 1.0f);
            colliderModifications = new List<ColliderModification>();
        }

        /// <summary>
        /// Deep copy; a null list entry stays null.
        /// </summary>
        internal TriggerModification(TriggerModification other)
        {
            enabled = new BoolC(other.enabled);
            inside = new ParticleSystemOverlapActionC(other.inside);
            outside = new ParticleSystemOverlapActionC(other.outside);
            enter = new ParticleSystemOverlapActionC(other.enter);
            exit = new ParticleSystemOverlapActionC(other.exit);
            colliderQueryMode = new ParticleSystemColliderQueryModeC(other.colliderQueryMode);
            radiusScale = new FloatC(other.radiusScale);
            colliderModifications = new List<ColliderModification>();
            foreach (ColliderModification entry in other.colliderModifications)
            {
                colliderModifications.Add(entry != null ? new ColliderModification(entry) : null);
            }
        }

        /// <summary>
        /// A missing list key gives an empty list; a missing scalar key leaves its field null.
        /// </summary>
        [JsonConstructor]
        internal TriggerModification(
            [JsonProperty("enabled_TM")] BoolC enabled,
            [JsonProperty("inside_TM")] ParticleSystemOverlapActionC inside,
            [JsonProperty("outside_TM")] ParticleSystemOverlapActionC outside,
            [JsonProperty("enter_TM")] ParticleSystemOverlapActionC enter,
            [JsonProperty("exit_TM")] ParticleSystemOverlapActionC exit,
            [JsonProperty("colliderQueryMode_TM")] ParticleSystemColliderQueryModeC colliderQueryMode,
            [JsonProperty("radiusScale_TM")] FloatC radiusScale,
            [JsonProperty("colliderModifications_TM")] List<ColliderModification> colliderModifications)
        {
            this.enabled = enabled;
            this.inside = inside;
            this.outside = outside;
            this.enter = enter;
            this.exit = exit;
            this.colliderQueryMode = colliderQueryMode;
            this.radiusScale = radiusScale;
            this.colliderModifications = colliderModifications ?? new List<ColliderModification>();
        }

        /// <summary>
        /// Writes the switched-on overrides in declaration order, then each collider entry. If one
        /// assignment throws, the earlier ones stay applied and the method returns false.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            try
            {
                TriggerModule module = particleSystem.trigger;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (inside.Enabled)
                {
                    module.inside = inside.Value;
                }

                if (outside.Enabled)
                {
                    module.outside = outside.Value;
                }

                if (enter.Enabled)
                {
                    module.enter = enter.Value;
                }

                if (exit.Enabled)
                {
                    module.exit = exit.Value;
                }

                if (colliderQueryMode.Enabled)
                {
                    module.colliderQueryMode = colliderQueryMode.Value;
                }

                if (radiusScale.Enabled)
                {
                    module.radiusScale = radiusScale.Value;
                }

                // Entries run in list order with their list position as the index, so a delete
                // shifts the later colliders down before their own entries run.
                for (int index = 0; index < colliderModifications.Count; index++)
                {
                    ColliderModification entry = colliderModifications[index];
                    if (entry == null)
                    {
                        continue;
                    }

                    entry.Apply(module, registry, index);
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
