/*
 * Holds one settings object per Unity ParticleSystem module and writes them onto a ParticleSystem
 * in a fixed sequence. Instances come from the parameterless constructor, the copying constructor,
 * or Newtonsoft.Json deserialization through the annotated constructor, and all three fill every
 * module slot with a non-null object, using a fresh default where input is missing. Apply stops a
 * playing system and then calls each module's own Apply in declaration order. Modules that take
 * the registry receive it; the others get only the system. Failures are logged and reported as a
 * false result instead of being thrown.
 */
using System;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Marked serializable so Unity can store it alongside the SerializeField members below. The
    /// same fields are also mapped to JSON keys, so Unity and Newtonsoft.Json store the same module
    /// objects.
    /// </summary>
    [Serializable]
    internal class ParticleSystemModification
    {
        /// <summary>
        /// Each module field carries the JSON key used in both directions, and the same key is
        /// repeated on the matching JsonConstructor parameter. Renaming one side without the other
        /// makes that module read back as a default instead of the stored value.
        /// </summary>
        [JsonProperty("main_PSM")] [SerializeField]
        internal MainModification main;

        /// <summary>
        /// Emission is one of the modules whose Apply receives only the particle system, not the
        /// registry.
        /// </summary>
        [JsonProperty("emission_PSM")] [SerializeField]
        internal EmissionModification emission;

        /// <summary>
        /// Shape, like main, receives the registry in Apply as well as the system.
        /// </summary>
        [JsonProperty("shape_PSM")] [SerializeField]
        internal ShapeModification shape;

        [JsonProperty("velocityOverLifetime_PSM")] [SerializeField]
        internal VelocityOverLifetimeModification velocityOverLifetime;

        [JsonProperty("limitVelocityOverLifetime_PSM")] [SerializeField]
        internal LimitVelocityOverLifetimeModification limitVelocityOverLifetime;

        [JsonProperty("inheritVelocity_PSM")] [SerializeField]
        internal InheritVelocityModification inheritVelocity;

        [JsonProperty("lifetimeByEmitterSpeed_PSM")] [SerializeField]
        internal LifetimeByEmitterSpeedModification lifetimeByEmitterSpeed;

        [JsonProperty("forceOverLifetime_PSM")] [SerializeField]
        internal ForceOverLifetimeModification forceOverLifetime;

        [JsonProperty("colorOverLifetime_PSM")] [SerializeField]
        internal ColorOverLifetimeModification colorOverLifetime;

        [JsonProperty("colorBySpeed_PSM")] [SerializeField]
        internal ColorBySpeedModification colorBySpeed;

        [JsonProperty("sizeOverLifetime_PSM")] [SerializeField]
        internal SizeOverLifetimeModification sizeOverLifetime;

        [JsonProperty("sizeBySpeed_PSM")] [SerializeField]
        internal SizeBySpeedModification sizeBySpeed;

        [JsonProperty("rotationOverLifetime_PSM")] [SerializeField]
        internal RotationOverLifetimeModification rotationOverLifetime;

        [JsonProperty("rotationBySpeed_PSM")] [SerializeField]
        internal RotationBySpeedModification rotationBySpeed;

        [JsonProperty("externalForces_PSM")] [SerializeField]
        internal ExternalForcesModification externalForces;

        [JsonProperty("noise_PSM")] [SerializeField]
        internal NoiseModification noise;

        /// <summary>
        /// Collision and trigger both receive the registry when applied.
        /// </summary>
        [JsonProperty("collision_PSM")] [SerializeField]
        internal CollisionModification collision;

        [JsonProperty("trigger_PSM")] [SerializeField]
        internal TriggerModification trigger;

        /// <summary>
        /// Sub-emitters receive the registry when applied.
        /// </summary>
        [JsonProperty("subEmitters_PSM")] [SerializeField]
        internal SubEmittersModification subEmitters;

        [JsonProperty("textureSheetAnimation_PSM")] [SerializeField]
        internal TextureSheetAnimationModification textureSheetAnimation;

        [JsonProperty("lights_PSM")] [SerializeField]
        internal LightsModification lights;

        [JsonProperty("trails_PSM")] [SerializeField]
        internal TrailsModification trails;

        [JsonProperty("customData_PSM")] [SerializeField]
        internal CustomDataModification customData;

        /// <summary>
        /// Renderer is declared last and is therefore applied last by Apply.
        /// </summary>
        [JsonProperty("renderer_PSM")] [SerializeField]
        internal RendererModification renderer;

        /// <summary>
        /// Builds a modification where every module starts from its own default constructor. No
        /// module is left null, so Apply reaches every module unless an earlier one throws.
        /// </summary>
        internal ParticleSystemModification()
        {
            main = new MainModification();
            emission = new EmissionModification();
            shape = new ShapeModification();
            velocityOverLifetime = new VelocityOverLifetimeModification();
            limitVelocityOverLifetime = new LimitVelocityOverLifetimeModification();
            inheritVelocity = new InheritVelocityModification();
            lifetimeByEmitterSpeed = new LifetimeByEmitterSpeedModification();
            forceOverLifetime = new ForceOverLifetimeModification();
            colorOverLifetime = new ColorOverLifetimeModification();
            colorBySpeed = new ColorBySpeedModification();
            sizeOverLifetime = new SizeOverLifetimeModification();
            sizeBySpeed = new SizeBySpeedModification();
            rotationOverLifetime = new RotationOverLifetimeModification();
            rotationBySpeed = new RotationBySpeedModification();
            externalForces = new ExternalForcesModification();
            noise = new NoiseModification();
            collision = new CollisionModification();
            trigger = new TriggerModification();
            subEmitters = new SubEmittersModification();
            textureSheetAnimation = new TextureSheetAnimationModification();
            lights = new LightsModification();
            trails = new TrailsModification();
            customData = new CustomDataModification();
            renderer = new RendererModification();
        }

        /// <summary>
        /// Copies another modification module by module through each module type's copying
        /// constructor. The new object holds its own top-level module instances rather than
        /// references shared with other.
        /// </summary>
        internal ParticleSystemModification(ParticleSystemModification other)
        {
            // A null source gives the same result as the parameterless constructor instead of
            // throwing.
            if (other == null)
            {
                main = new MainModification();
                emission = new EmissionModification();
                shape = new ShapeModification();
                velocityOverLifetime = new VelocityOverLifetimeModification();
                limitVelocityOverLifetime = new LimitVelocityOverLifetimeModification();
                inheritVelocity = new InheritVelocityModification();
                lifetimeByEmitterSpeed = new LifetimeByEmitterSpeedModification();
                forceOverLifetime = new ForceOverLifetimeModification();
                colorOverLifetime = new ColorOverLifetimeModification();
                colorBySpeed = new ColorBySpeedModification();
                sizeOverLifetime = new SizeOverLifetimeModification();
                sizeBySpeed = new SizeBySpeedModification();
                rotationOverLifetime = new RotationOverLifetimeModification();
                rotationBySpeed = new RotationBySpeedModification();
                externalForces = new ExternalForcesModification();
                noise = new NoiseModification();
                collision = new CollisionModification();
                trigger = new TriggerModification();
                subEmitters = new SubEmittersModification();
                textureSheetAnimation = new TextureSheetAnimationModification();
                lights = new LightsModification();
                trails = new TrailsModification();
                customData = new CustomDataModification();
                renderer = new RendererModification();
            }
            else
            {
                // Each slot is handled on its own: a null module in the source becomes a default
                // module here, while the non-null ones are copied. For example, a source with only
                // noise set to null yields a copy of every other module plus a fresh
                // NoiseModification.
                main = other.main != null ? new MainModification(other.main) : new MainModification();
                emission = other.emission != null
                    ? new EmissionModification(other.emission)
                    : new EmissionModification();
                shape = other.shape != null ? new ShapeModification(other.shape) : new ShapeModification();
                velocityOverLifetime = other.velocityOverLifetime != null
                    ? new VelocityOverLifetimeModification(other.velocityOverLifetime)
                    : new VelocityOverLifetimeModification();
                limitVelocityOverLifetime = other.limitVelocityOverLifetime != null
                    ? new LimitVelocityOverLifetimeModification(other.limitVelocityOverLifetime)
                    : new LimitVelocityOverLifetimeModification();
                inheritVelocity = other.inheritVelocity != null
                    ? new InheritVelocityModification(other.inheritVelocity)
                    : new InheritVelocityModification();
                lifetimeByEmitterSpeed = other.lifetimeByEmitterSpeed != null
                    ? new LifetimeByEmitterSpeedModification(other.lifetimeByEmitterSpeed)
                    : new LifetimeByEmitterSpeedModification();
                forceOverLifetime = other.forceOverLifetime != null
                    ? new ForceOverLifetimeModification(other.forceOverLifetime)
                    : new ForceOverLifetimeModification();
                colorOverLifetime = other.colorOverLifetime != null
                    ? new ColorOverLifetimeModification(other.colorOverLifetime)
                    : new ColorOverLifetimeModification();
                colorBySpeed = other.colorBySpeed != null
                    ? new ColorBySpeedModification(other.colorBySpeed)
                    : new ColorBySpeedModification();
                sizeOverLifetime = other.sizeOverLifetime != null
                    ? new SizeOverLifetimeModification(other.sizeOverLifetime)
                    : new SizeOverLifetimeModification();
                sizeBySpeed = other.sizeBySpeed != null
                    ? new SizeBySpeedModification(other.sizeBySpeed)
                    : new SizeBySpeedModification();
                rotationOverLifetime = other.rotationOverLifetime != null
                    ? new RotationOverLifetimeModification(other.rotationOverLifetime)
                    : new RotationOverLifetimeModification();
                rotationBySpeed = other.rotationBySpeed != null
                    ? new RotationBySpeedModification(other.rotationBySpeed)
                    : new RotationBySpeedModification();
                externalForces = other.externalForces != null
                    ? new ExternalForcesModification(other.externalForces)
                    : new ExternalForcesModification();
                // Same copy-or-default rule as above, applied to the noise slot.
                noise = other.noise != null ? new NoiseModification(other.noise) : new NoiseModification();
                collision = other.collision != null
                    ? new CollisionModification(other.collision)
                    : new CollisionModification();
                trigger = other.trigger != null ? new TriggerModification(other.trigger) : new TriggerModification();
                subEmitters = other.subEmitters != null
                    ? new SubEmittersModification(other.subEmitters)
                    : new SubEmittersModification();
                textureSheetAnimation = other.textureSheetAnimation != null
                    ? new TextureSheetAnimationModification(other.textureSheetAnimation)
                    : new TextureSheetAnimationModification();
                lights = other.lights != null ? new LightsModification(other.lights) : new LightsModification();
                trails = other.trails != null ? new TrailsModification(other.trails) : new TrailsModification();
                customData = other.customData != null
                    ? new CustomDataModification(other.customData)
                    : new CustomDataModification();
                // The renderer slot follows the same rule, which completes the guarantee that no
                // field of the copy is null.
                renderer = other.renderer != null ? new RendererModification(other.renderer) : new RendererModification();
            }
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing and matches each parameter to
        /// a JSON key through its JsonProperty name. A key that is absent, or present with the
        /// value null, arrives here as a null argument.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemModification(
            [JsonProperty("main_PSM")] MainModification main,
            [JsonProperty("emission_PSM")] EmissionModification emission,
            [JsonProperty("shape_PSM")] ShapeModification shape,
            [JsonProperty("velocityOverLifetime_PSM")]
            VelocityOverLifetimeModification velocityOverLifetime,
            [JsonProperty("limitVelocityOverLifetime_PSM")]
            LimitVelocityOverLifetimeModification limitVelocityOverLifetime,
            [JsonProperty("inheritVelocity_PSM")] InheritVelocityModification inheritVelocity,
            [JsonProperty("lifetimeByEmitterSpeed_PSM")]
            LifetimeByEmitterSpeedModification lifetimeByEmitterSpeed,
            [JsonProperty("forceOverLifetime_PSM")] ForceOverLifetimeModification forceOverLifetime,
            [JsonProperty("colorOverLifetime_PSM")] ColorOverLifetimeModification colorOverLifetime,
            [JsonProperty("colorBySpeed_PSM")] ColorBySpeedModification colorBySpeed,
            [JsonProperty("sizeOverLifetime_PSM")] SizeOverLifetimeModification sizeOverLifetime,
            [JsonProperty("sizeBySpeed_PSM")] SizeBySpeedModification sizeBySpeed,
            [JsonProperty("rotationOverLifetime_PSM")]
            RotationOverLifetimeModification rotationOverLifetime,
            [JsonProperty("rotationBySpeed_PSM")] RotationBySpeedModification rotationBySpeed,
            [JsonProperty("externalForces_PSM")] ExternalForcesModification externalForces,
            [JsonProperty("noise_PSM")] NoiseModification noise,
            [JsonProperty("collision_PSM")] CollisionModification collision,
            [JsonProperty("trigger_PSM")] TriggerModification trigger,
            [JsonProperty("subEmitters_PSM")] SubEmittersModification subEmitters,
            [JsonProperty("textureSheetAnimation_PSM")]
            TextureSheetAnimationModification textureSheetAnimation,
            [JsonProperty("lights_PSM")] LightsModification lights,
            [JsonProperty("trails_PSM")] TrailsModification trails,
            [JsonProperty("customData_PSM")] CustomDataModification customData,
            [JsonProperty("renderer_PSM")] RendererModification renderer)
        {
            // Each null argument is replaced by a default module, so a JSON object with only some
            // keys still produces a complete modification. For example, input holding just
            // main_PSM and renderer_PSM gets default objects for the remaining slots.
            this.main = main ?? new MainModification();
            this.emission = emission ?? new EmissionModification();
            this.shape = shape ?? new ShapeModification();
            this.velocityOverLifetime = velocityOverLifetime ?? new VelocityOverLifetimeModification();
            // Same null-to-default rule as the neighbouring lines, split over two lines only for
            // length.
            this.limitVelocityOverLifetime =
                limitVelocityOverLifetime ?? new LimitVelocityOverLifetimeModification();
            this.inheritVelocity = inheritVelocity ?? new InheritVelocityModification();
            this.lifetimeByEmitterSpeed = lifetimeByEmitterSpeed ?? new LifetimeByEmitterSpeedModification();
            this.forceOverLifetime = forceOverLifetime ?? new ForceOverLifetimeModification();
            this.colorOverLifetime = colorOverLifetime ?? new ColorOverLifetimeModification();
            this.colorBySpeed = colorBySpeed ?? new ColorBySpeedModification();
            this.sizeOverLifetime = sizeOverLifetime ?? new SizeOverLifetimeModification();
            this.sizeBySpeed = sizeBySpeed ?? new SizeBySpeedModification();
            this.rotationOverLifetime = rotationOverLifetime ?? new RotationOverLifetimeModification();
            this.rotationBySpeed = rotationBySpeed ?? new RotationBySpeedModification();
            this.externalForces = externalForces ?? new ExternalForcesModification();
            this.noise = noise ?? new NoiseModification();
            this.collision = collision ?? new CollisionModification();
            this.trigger = trigger ?? new TriggerModification();
            this.subEmitters = subEmitters ?? new SubEmittersModification();
            this.textureSheetAnimation = textureSheetAnimation ?? new TextureSheetAnimationModification();
            this.lights = lights ?? new LightsModification();
            this.trails = trails ?? new TrailsModification();
            this.customData = customData ?? new CustomDataModification();
            this.renderer = renderer ?? new RendererModification();
        }

        /// <summary>
        /// Pushes every non-null module onto the given system and returns true if all of them
        /// completed, false if any step threw. The method does not restart the system after
        /// stopping it, so a caller that wants it running must play it again.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            // One try block covers all steps. If a module throws, the modules already applied keep
            // their new settings and the later ones are not touched, so a false result can mean
            // the system was partly changed.
            try
            {
                // The stop step is skipped for a system that is not playing. A null particleSystem
                // throws at this property access and ends in the catch with a false result.
                if (particleSystem.isPlaying)
                {
                    // Stops the system before any module settings are written, so the writes are
                    // not made while it is playing. With no arguments, Unity's Stop also affects
                    // child systems and stops emission without clearing particles already alive.
                    particleSystem.Stop();
                }

                // Each module is guarded by a null check. Apply therefore skips any slot that has
                // been set to null since construction instead of failing on it.
                if (main != null)
                {
                    // Main is applied first. The modules after it are written in the same order as
                    // the field declarations.
                    main.Apply(particleSystem, registry);
                }

                if (emission != null)
                {
                    // Modules called with only the system rely on nothing beyond the particle
                    // system itself.
                    emission.Apply(particleSystem);
                }

                if (shape != null)
                {
                    shape.Apply(particleSystem, registry);
                }

                if (velocityOverLifetime != null)
                {
                    velocityOverLifetime.Apply(particleSystem);
                }

                if (limitVelocityOverLifetime != null)
                {
                    limitVelocityOverLifetime.Apply(particleSystem);
                }

                if (inheritVelocity != null)
                {
                    inheritVelocity.Apply(particleSystem);
                }

                if (lifetimeByEmitterSpeed != null)
                {
                    lifetimeByEmitterSpeed.Apply(particleSystem);
                }

                if (forceOverLifetime != null)
                {
                    forceOverLifetime.Apply(particleSystem);
                }

                if (colorOverLifetime != null)
                {
                    colorOverLifetime.Apply(particleSystem);
                }

                if (colorBySpeed != null)
                {
                    colorBySpeed.Apply(particleSystem);
                }

                if (sizeOverLifetime != null)
                {
                    sizeOverLifetime.Apply(particleSystem);
                }

                if (sizeBySpeed != null)
                {
                    sizeBySpeed.Apply(particleSystem);
                }

                if (rotationOverLifetime != null)
                {
                    rotationOverLifetime.Apply(particleSystem);
                }

                if (rotationBySpeed != null)
                {
                    rotationBySpeed.Apply(particleSystem);
                }

                if (externalForces != null)
                {
                    externalForces.Apply(particleSystem);
                }

                if (noise != null)
                {
                    noise.Apply(particleSystem);
                }

                // Collision, trigger, sub-emitters, texture sheet animation, lights and renderer
                // all pass the registry on to their own Apply.
                if (collision != null)
                {
                    collision.Apply(particleSystem, registry);
                }

                if (trigger != null)
                {
                    trigger.Apply(particleSystem, registry);
                }

                // Sub-emitters are applied after the modules above them. If this step throws, the
                // texture sheet, lights, trails, custom data and renderer steps are not reached.
                if (subEmitters != null)
                {
                    subEmitters.Apply(particleSystem, registry);
                }

                if (textureSheetAnimation != null)
                {
                    textureSheetAnimation.Apply(particleSystem, registry);
                }

                if (lights != null)
                {
                    lights.Apply(particleSystem, registry);
                }

                // Trails and custom data take only the system, unlike the registry-using modules
                // on either side of them.
                if (trails != null)
                {
                    trails.Apply(particleSystem);
                }

                if (customData != null)
                {
                    customData.Apply(particleSystem);
                }

                // Renderer runs last, so it is the only module still unapplied if customData
                // throws.
                if (renderer != null)
                {
                    renderer.Apply(particleSystem, registry);
                }

                // True is returned only once every non-null module's Apply has returned without
                // throwing.
                return true;
            }
            catch (Exception e)
            {
                // The full exception text, including its stack trace, goes to the project's Logger
                // rather than Unity's console logger.
                Logger.LogNote(e.ToString());
                // Any exception type, including one caused by a null system, is caught and turned
                // into this result, so callers must check the bool to notice a failure.
                return false;
            }
        }
        /// <summary>
        /// Builds the text through ParticleSystemModificationDebugLogger, passing this instance
        /// with the fixed arguments false and 0. Any change to the output format belongs in that
        /// logger, not here.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
