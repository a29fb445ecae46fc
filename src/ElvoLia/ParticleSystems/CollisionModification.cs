using System.Collections.Generic;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Holds optional overrides for a particle system's collision module, with JSON keys suffixed _CM,
    /// and the collision planes as PlaneModification entries by index.
    /// </summary>
    [System.Serializable]
    internal class CollisionModification
    {
        [JsonProperty("enabled_CM")]
        [SerializeField]
        internal BoolC enabled;

        [JsonProperty("type_CM")]
        [SerializeField]
        internal ParticleSystemCollisionTypeC type;

        [JsonProperty("mode_CM")]
        [SerializeField]
        internal ParticleSystemCollisionModeC mode;

        [JsonProperty("dampen_CM")]
        [SerializeField]
        internal MinMaxCurveC dampen;

        [JsonProperty("dampenMultiplier_CM")]
        [SerializeField]
        internal FloatC dampenMultiplier;

        [JsonProperty("bounce_CM")]
        [SerializeField]
        internal MinMaxCurveC bounce;

        [JsonProperty("bounceMultiplier_CM")]
        [SerializeField]
        internal FloatC bounceMultiplier;

        [JsonProperty("lifetimeLoss_CM")]
        [SerializeField]
        internal MinMaxCurveC lifetimeLoss;

        [JsonProperty("lifetimeLossMultiplier_CM")]
        [SerializeField]
        internal FloatC lifetimeLossMultiplier;

        [JsonProperty("minKillSpeed_CM")]
        [SerializeField]
        internal FloatC minKillSpeed;

        [JsonProperty("maxKillSpeed_CM")]
        [SerializeField]
        internal FloatC maxKillSpeed;

        [JsonProperty("collidesWith_CM")]
        [SerializeField]
        internal LayerMaskC collidesWith;

        [JsonProperty("enableDynamicColliders_CM")]
        [SerializeField]
        internal BoolC enableDynamicColliders;

        [JsonProperty("maxCollisionShapes_CM")]
        [SerializeField]
        internal IntValue maxCollisionShapes;

        [JsonProperty("quality_CM")]
        [SerializeField]
        internal ParticleSystemCollisionQualityC quality;

        [JsonProperty("voxelSize_CM")]
        [SerializeField]
        internal FloatC voxelSize;

        [JsonProperty("radiusScale_CM")]
        [SerializeField]
        internal FloatC radiusScale;

        [JsonProperty("sendCollisionMessages_CM")]
        [SerializeField]
        internal BoolC sendCollisionMessages;

        [JsonProperty("colliderForce_CM")]
        [SerializeField]
        internal FloatC colliderForce;

        [JsonProperty("multiplyColliderForceByCollisionAngle_CM")]
        [SerializeField]
        internal BoolC multiplyColliderForceByCollisionAngle;

        [JsonProperty("multiplyColliderForceByParticleSpeed_CM")]
        [SerializeField]
        internal BoolC multiplyColliderForceByParticleSpeed;

        [JsonProperty("multiplyColliderForceByParticleSize_CM")]
        [SerializeField]
        internal BoolC multiplyColliderForceByParticleSize;

        [JsonProperty("planeModifications_CM")]
        [SerializeField]
        internal List<PlaneModification> planeModifications;

        /// <summary>
        /// Every flag starts switched off and the list empty, so a new instance applies nothing.
        /// </summary>
        internal CollisionModification()
        {
            enabled = new BoolC(false, false);
            type = new ParticleSystemCollisionTypeC(false, ParticleSystemCollisionType.Planes);
            mode = new ParticleSystemCollisionModeC(false, ParticleSystemCollisionMode.Collision3D);
            dampen = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            dampenMultiplier = new FloatC(false, 1.0f);
            bounce = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            bounceMultiplier = new FloatC(false, 1.0f);
            lifetimeLoss = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            lifetimeLossMultiplier = new FloatC(false, 1.0f);
            minKillSpeed = new FloatC(false, 0.0f);
            maxKillSpeed = new FloatC(false, 10000.0f);
            collidesWith = new LayerMaskC(false, new LayerMask { value = -1 });
            enableDynamicColliders = new BoolC(false, true);
            maxCollisionShapes = new IntValue(false, 256);
            quality = new ParticleSystemCollisionQualityC(false, ParticleSystemCollisionQuality.High);
            voxelSize = new FloatC(false, 0.5f);
            radiusScale = new FloatC(false, 1.0f);
            sendCollisionMessages = new BoolC(false, false);
            colliderForce = new FloatC(false, 0.0f);
            multiplyColliderForceByCollisionAngle = new BoolC(false, true);
            multiplyColliderForceByParticleSpeed = new BoolC(false, false);
            multiplyColliderForceByParticleSize = new BoolC(false, false);
            planeModifications = new List<PlaneModification>();
        }

        /// <summary>
        /// Deep copy; a null list entry stays null.
        /// </summary>
        internal CollisionModification(CollisionModification other)
        {
            enabled = new BoolC(other.enabled);
            type = new ParticleSystemCollisionTypeC(other.type);
            mode = new ParticleSystemCollisionModeC(other.mode);
            dampen = new MinMaxCurveC(other.dampen);
            dampenMultiplier = new FloatC(other.dampenMultiplier);
            bounce = new MinMaxCurveC(other.bounce);
            bounceMultiplier = new FloatC(other.bounceMultiplier);
            lifetimeLoss = new MinMaxCurveC(other.lifetimeLoss);
            lifetimeLossMultiplier = new FloatC(other.lifetimeLossMultiplier);
            minKillSpeed = new FloatC(other.minKillSpeed);
            maxKillSpeed = new FloatC(other.maxKillSpeed);
            collidesWith = new LayerMaskC(other.collidesWith);
            enableDynamicColliders = new BoolC(other.enableDynamicColliders);
            maxCollisionShapes = new IntValue(other.maxCollisionShapes);
            quality = new ParticleSystemCollisionQualityC(other.quality);
            voxelSize = new FloatC(other.voxelSize);
            radiusScale = new FloatC(other.radiusScale);
            sendCollisionMessages = new BoolC(other.sendCollisionMessages);
            colliderForce = new FloatC(other.colliderForce);
            multiplyColliderForceByCollisionAngle = new BoolC(other.multiplyColliderForceByCollisionAngle);
            multiplyColliderForceByParticleSpeed = new BoolC(other.multiplyColliderForceByParticleSpeed);
            multiplyColliderForceByParticleSize = new BoolC(other.multiplyColliderForceByParticleSize);
            planeModifications = new List<PlaneModification>();
            foreach (PlaneModification entry in other.planeModifications)
            {
                planeModifications.Add(entry != null ? new PlaneModification(entry) : null);
            }
        }

        /// <summary>
        /// A missing list key gives an empty list; a missing scalar key leaves its field null.
        /// </summary>
        [JsonConstructor]
        internal CollisionModification(
            [JsonProperty("enabled_CM")] BoolC enabled,
            [JsonProperty("type_CM")] ParticleSystemCollisionTypeC type,
            [JsonProperty("mode_CM")] ParticleSystemCollisionModeC mode,
            [JsonProperty("dampen_CM")] MinMaxCurveC dampen,
            [JsonProperty("dampenMultiplier_CM")] FloatC dampenMultiplier,
            [JsonProperty("bounce_CM")] MinMaxCurveC bounce,
            [JsonProperty("bounceMultiplier_CM")] FloatC bounceMultiplier,
            [JsonProperty("lifetimeLoss_CM")] MinMaxCurveC lifetimeLoss,
            [JsonProperty("lifetimeLossMultiplier_CM")] FloatC lifetimeLossMultiplier,
            [JsonProperty("minKillSpeed_CM")] FloatC minKillSpeed,
            [JsonProperty("maxKillSpeed_CM")] FloatC maxKillSpeed,
            [JsonProperty("collidesWith_CM")] LayerMaskC collidesWith,
            [JsonProperty("enableDynamicColliders_CM")] BoolC enableDynamicColliders,
            [JsonProperty("maxCollisionShapes_CM")] IntValue maxCollisionShapes,
            [JsonProperty("quality_CM")] ParticleSystemCollisionQualityC quality,
            [JsonProperty("voxelSize_CM")] FloatC voxelSize,
            [JsonProperty("radiusScale_CM")] FloatC radiusScale,
            [JsonProperty("sendCollisionMessages_CM")] BoolC sendCollisionMessages,
            [JsonProperty("colliderForce_CM")] FloatC colliderForce,
            [JsonProperty("multiplyColliderForceByCollisionAngle_CM")] BoolC multiplyColliderForceByCollisionAngle,
            [JsonProperty("multiplyColliderForceByParticleSpeed_CM")] BoolC multiplyColliderForceByParticleSpeed,
            [JsonProperty("multiplyColliderForceByParticleSize_CM")] BoolC multiplyColliderForceByParticleSize,
            [JsonProperty("planeModifications_CM")] List<PlaneModification> planeModifications)
        {
            this.enabled = enabled;
            this.type = type;
            this.mode = mode;
            this.dampen = dampen;
            this.dampenMultiplier = dampenMultiplier;
            this.bounce = bounce;
            this.bounceMultiplier = bounceMultiplier;
            this.lifetimeLoss = lifetimeLoss;
            this.lifetimeLossMultiplier = lifetimeLossMultiplier;
            this.minKillSpeed = minKillSpeed;
            this.maxKillSpeed = maxKillSpeed;
            this.collidesWith = collidesWith;
            this.enableDynamicColliders = enableDynamicColliders;
            this.maxCollisionShapes = maxCollisionShapes;
            this.quality = quality;
            this.voxelSize = voxelSize;
            this.radiusScale = radiusScale;
            this.sendCollisionMessages = sendCollisionMessages;
            this.colliderForce = colliderForce;
            this.multiplyColliderForceByCollisionAngle = multiplyColliderForceByCollisionAngle;
            this.multiplyColliderForceByParticleSpeed = multiplyColliderForceByParticleSpeed;
            this.multiplyColliderForceByParticleSize = multiplyColliderForceByParticleSize;
            this.planeModifications = planeModifications ?? new List<PlaneModification>();
        }

        /// <summary>
        /// Writes the switched-on overrides in declaration order, then each plane entry. If one
        /// assignment throws, the earlier ones stay applied and the method returns false.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            try
            {
                CollisionModule module = particleSystem.collision;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (type.Enabled)
                {
                    module.type = type.Value;
                }

                if (mode.Enabled)
                {
                    module.mode = mode.Value;
                }

                if (dampen.Enabled)
                {
                    module.dampen = dampen.Value;
                }

                if (dampenMultiplier.Enabled)
                {
                    module.dampenMultiplier = dampenMultiplier.Value;
                }

                if (bounce.Enabled)
                {
                    module.bounce = bounce.Value;
                }

                if (bounceMultiplier.Enabled)
                {
                    module.bounceMultiplier = bounceMultiplier.Value;
                }

                if (lifetimeLoss.Enabled)
                {
                    module.lifetimeLoss = lifetimeLoss.Value;
                }

                if (lifetimeLossMultiplier.Enabled)
                {
                    module.lifetimeLossMultiplier = lifetimeLossMultiplier.Value;
                }

                if (minKillSpeed.Enabled)
                {
                    module.minKillSpeed = minKillSpeed.Value;
                }

                if (maxKillSpeed.Enabled)
                {
                    module.maxKillSpeed = maxKillSpeed.Value;
                }

                if (collidesWith.Enabled)
                {
                    module.collidesWith = collidesWith.Value;
                }

                if (enableDynamicColliders.Enabled)
                {
                    module.enableDynamicColliders = enableDynamicColliders.Value;
                }

                if (maxCollisionShapes.Enabled)
                {
                    module.maxCollisionShapes = maxCollisionShapes.Value;
                }

                if (quality.Enabled)
                {
                    module.quality = quality.Value;
                }

                if (voxelSize.Enabled)
                {
                    module.voxelSize = voxelSize.Value;
                }

                if (radiusScale.Enabled)
                {
                    module.radiusScale = radiusScale.Value;
                }

                if (sendCollisionMessages.Enabled)
                {
                    module.sendCollisionMessages = sendCollisionMessages.Value;
                }

                if (colliderForce.Enabled)
                {
                    module.colliderForce = colliderForce.Value;
                }

                if (multiplyColliderForceByCollisionAngle.Enabled)
                {
                    module.multiplyColliderForceByCollisionAngle = multiplyColliderForceByCollisionAngle.Value;
                }

                if (multiplyColliderForceByParticleSpeed.Enabled)
                {
                    module.multiplyColliderForceByParticleSpeed = multiplyColliderForceByParticleSpeed.Value;
                }

                if (multiplyColliderForceByParticleSize.Enabled)
                {
                    module.multiplyColliderForceByParticleSize = multiplyColliderForceByParticleSize.Value;
                }

                // Entries run in list order with their list position as the index, so a delete
                // shifts the later planes down before their own entries run.
                for (int index = 0; index < planeModifications.Count; index++)
                {
                    PlaneModification entry = planeModifications[index];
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
