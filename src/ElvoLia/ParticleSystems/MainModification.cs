/*
 * Holds an optional override for each setting of a Unity ParticleSystem's main module, plus the
 * system's own random-seed settings, and writes the enabled ones onto a live ParticleSystem. Every
 * setting is a wrapper that pairs an Enabled flag with a Value. Apply touches a property only when
 * its flag is set, so a disabled entry leaves whatever the target already has. Instances come from
 * the parameterless constructor (everything disabled), from the copy constructor, or from
 * Newtonsoft.Json through the constructor marked JsonConstructor, and Unity can also serialize the
 * fields directly. The custom simulation space is stored as a reference path and is resolved
 * against a NimbleRegistry only when Apply runs, after every other setting has been written.
 */
using Newtonsoft.Json;
using UnityEngine;
using ElvoLia.Tickets;
using App.Config;
using App.Factories;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Serializable on the class and SerializeField on each internal field let Unity save these
    /// settings even though none of them is public. JsonProperty gives each field a JSON key ending
    /// in _MM, and the JsonConstructor parameters below carry the same keys. Renaming a key in one
    /// place without the other would stop Newtonsoft from matching that value on load.
    /// </summary>
    [System.Serializable]
    internal class MainModification
    {
        /// <summary>
        /// Apply reads each field below as Enabled and then Value. A field that is null makes Apply
        /// throw at that check, and its outer catch turns the exception into a false result.
        /// </summary>
        [SerializeField, JsonProperty("cullingMode_MM")]
        internal ParticleSystemCullingModeC cullingMode;
        /// <summary>
        /// Holds a path string, not a Transform. Apply resolves the path through the registry, and
        /// it skips a null, empty or whitespace-only path even when this entry is enabled.
        /// </summary>
        [SerializeField, JsonProperty("customSimulationSpaceRefPath_MM")]
        internal StringC customSimulationSpaceRefPath;
        [SerializeField, JsonProperty("duration_MM")]
        internal FloatC duration;
        [SerializeField, JsonProperty("emitterVelocity_MM")]
        internal Vector3C emitterVelocity;
        [SerializeField, JsonProperty("emitterVelocityMode_MM")]
        internal ParticleSystemEmitterVelocityModeC emitterVelocityMode;
        [SerializeField, JsonProperty("flipRotation_MM")]
        internal FloatC flipRotation;
        [SerializeField, JsonProperty("gravityModifier_MM")]
        internal MinMaxCurveC gravityModifier;
        [SerializeField, JsonProperty("gravityModifierMultiplier_MM")]
        internal FloatC gravityModifierMultiplier;
        [SerializeField, JsonProperty("gravitySource_MM")]
        internal ParticleSystemGravitySourceC gravitySource;
        [SerializeField, JsonProperty("loop_MM")]
        internal BoolC loop;
        [SerializeField, JsonProperty("maxParticles_MM")]
        internal IntValue maxParticles;
        [SerializeField, JsonProperty("playOnAwake_MM")]
        internal BoolC playOnAwake;
        [SerializeField, JsonProperty("prewarm_MM")]
        internal BoolC prewarm;
        /// <summary>
        /// Apply writes this flag and randomSeed on the ParticleSystem itself, not on its main
        /// module. Unity uses randomSeed only while useAutoRandomSeed is false.
        /// </summary>
        [SerializeField, JsonProperty("useAutoRandomSeed_MM")]
        internal BoolC useAutoRandomSeed;
        [SerializeField, JsonProperty("randomSeed_MM")]
        internal UIntC randomSeed;
        /// <summary>
        /// Apply writes this range directly; Unity reads it only when ringBufferMode is
        /// LoopUntilReplaced.
        /// </summary>
        [SerializeField, JsonProperty("ringBufferLoopRange_MM")]
        internal Vector2C ringBufferLoopRange;
        [SerializeField, JsonProperty("ringBufferMode_MM")]
        internal ParticleSystemRingBufferModeC ringBufferMode;
        [SerializeField, JsonProperty("scalingMode_MM")]
        internal ParticleSystemScalingModeC scalingMode;
        [SerializeField, JsonProperty("simulationSpace_MM")]
        internal ParticleSystemSimulationSpaceC simulationSpace;
        [SerializeField, JsonProperty("simulationSpeed_MM")]
        internal FloatC simulationSpeed;
        [SerializeField, JsonProperty("startColor_MM")]
        internal MinMaxGradientC startColor;
        [SerializeField, JsonProperty("startDelay_MM")]
        internal MinMaxCurveC startDelay;
        [SerializeField, JsonProperty("startDelayMultiplier_MM")]
        internal FloatC startDelayMultiplier;
        [SerializeField, JsonProperty("startLifetime_MM")]
        internal MinMaxCurveC startLifetime;
        [SerializeField, JsonProperty("startLifetimeMultiplier_MM")]
        internal FloatC startLifetimeMultiplier;
        [SerializeField, JsonProperty("startRotation_MM")]
        internal MinMaxCurveC startRotation;
        /// <summary>
        /// When true, Unity reads the per-axis startRotationX, Y and Z curves, and when false it
        /// reads startRotation. The per-axis fields therefore only change the result when this flag
        /// is also set on the target.
        /// </summary>
        [SerializeField, JsonProperty("startRotation3D_MM")]
        internal BoolC startRotation3D;
        [SerializeField, JsonProperty("startRotationMultiplier_MM")]
        internal FloatC startRotationMultiplier;
        [SerializeField, JsonProperty("startRotationX_MM")]
        internal MinMaxCurveC startRotationX;
        [SerializeField, JsonProperty("startRotationXMultiplier_MM")]
        internal FloatC startRotationXMultiplier;
        [SerializeField, JsonProperty("startRotationY_MM")]
        internal MinMaxCurveC startRotationY;
        [SerializeField, JsonProperty("startRotationYMultiplier_MM")]
        internal FloatC startRotationYMultiplier;
        [SerializeField, JsonProperty("startRotationZ_MM")]
        internal MinMaxCurveC startRotationZ;
        [SerializeField, JsonProperty("startRotationZMultiplier_MM")]
        internal FloatC startRotationZMultiplier;
        [SerializeField, JsonProperty("startSize_MM")]
        internal MinMaxCurveC startSize;
        /// <summary>
        /// Works like startRotation3D: true makes Unity read startSizeX, Y and Z, and false makes
        /// it read startSize alone.
        /// </summary>
        [SerializeField, JsonProperty("startSize3D_MM")]
        internal BoolC startSize3D;
        [SerializeField, JsonProperty("startSizeMultiplier_MM")]
        internal FloatC startSizeMultiplier;
        [SerializeField, JsonProperty("startSizeX_MM")]
        internal MinMaxCurveC startSizeX;
        [SerializeField, JsonProperty("startSizeXMultiplier_MM")]
        internal FloatC startSizeXMultiplier;
        [SerializeField, JsonProperty("startSizeY_MM")]
        internal MinMaxCurveC startSizeY;
        [SerializeField, JsonProperty("startSizeYMultiplier_MM")]
        internal FloatC startSizeYMultiplier;
        [SerializeField, JsonProperty("startSizeZ_MM")]
        internal MinMaxCurveC startSizeZ;
        [SerializeField, JsonProperty("startSizeZMultiplier_MM")]
        internal FloatC startSizeZMultiplier;
        [SerializeField, JsonProperty("startSpeed_MM")]
        internal MinMaxCurveC startSpeed;
        [SerializeField, JsonProperty("startSpeedMultiplier_MM")]
        internal FloatC startSpeedMultiplier;
        [SerializeField, JsonProperty("stopAction_MM")]
        internal ParticleSystemStopActionC stopAction;
        [SerializeField, JsonProperty("useUnscaledTime_MM")]
        internal BoolC useUnscaledTime;

        /// <summary>
        /// Every override starts disabled, so applying a fresh instance changes nothing on the
        /// target. The stored values take effect only once their flag is turned on. For example,
        /// enabling duration without setting it writes 5 seconds, and enabling maxParticles writes
        /// 1000.
        /// </summary>
        internal MainModification()
        {
            cullingMode = new ParticleSystemCullingModeC(false, ParticleSystemCullingMode.Automatic);
            // A null path counts as blank in Apply, so enabling this entry without also setting a
            // path has no effect.
            customSimulationSpaceRefPath = new StringC(false, null);
            duration = new FloatC(false, 5f);
            emitterVelocity = new Vector3C(false, Vector3.zero);
            emitterVelocityMode = new ParticleSystemEmitterVelocityModeC(false, ParticleSystemEmitterVelocityMode.Transform);
            flipRotation = new FloatC(false, 0f);
            // The cast uses Unity's float-to-MinMaxCurve conversion, which gives a constant-mode
            // curve. The same conversion is used for every curve default below.
            gravityModifier = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)0f);
            gravityModifierMultiplier = new FloatC(false, 1f);
            gravitySource = new ParticleSystemGravitySourceC(false, ParticleSystemGravitySource.Physics3D);
            loop = new BoolC(false, true);
            maxParticles = new IntValue(false, 1000);
            playOnAwake = new BoolC(false, true);
            prewarm = new BoolC(false, false);
            useAutoRandomSeed = new BoolC(false, true);
            // Seed 0 is paired with useAutoRandomSeed true, so Unity ignores this value unless
            // both entries are enabled and the auto flag is set to false.
            randomSeed = new UIntC(false, 0);
            // The range (0, 1) covers the full particle lifetime. It is only used when the ring
            // buffer mode, which defaults to Disabled here, is switched to LoopUntilReplaced.
            ringBufferLoopRange = new Vector2C(false, new Vector2(0f, 1f));
            ringBufferMode = new ParticleSystemRingBufferModeC(false, ParticleSystemRingBufferMode.Disabled);
            scalingMode = new ParticleSystemScalingModeC(false, ParticleSystemScalingMode.Hierarchy);
            simulationSpace = new ParticleSystemSimulationSpaceC(false, ParticleSystemSimulationSpace.Local);
            simulationSpeed = new FloatC(false, 1f);
            // Color.white converts to a constant-color MinMaxGradient, the gradient form of the
            // same constant default.
            startColor = new MinMaxGradientC(false, (ParticleSystem.MinMaxGradient)Color.white);
            startDelay = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)0f);
            startDelayMultiplier = new FloatC(false, 1f);
            startLifetime = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)5f);
            startLifetimeMultiplier = new FloatC(false, 1f);
            startRotation = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)0f);
            startRotation3D = new BoolC(false, false);
            startRotationMultiplier = new FloatC(false, 1f);
            startRotationX = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)0f);
            startRotationXMultiplier = new FloatC(false, 1f);
            startRotationY = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)0f);
            startRotationYMultiplier = new FloatC(false, 1f);
            startRotationZ = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)0f);
            startRotationZMultiplier = new FloatC(false, 1f);
            startSize = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)1f);
            startSize3D = new BoolC(false, false);
            startSizeMultiplier = new FloatC(false, 1f);
            startSizeX = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)1f);
            startSizeXMultiplier = new FloatC(false, 1f);
            startSizeY = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)1f);
            startSizeYMultiplier = new FloatC(false, 1f);
            startSizeZ = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)1f);
            startSizeZMultiplier = new FloatC(false, 1f);
            startSpeed = new MinMaxCurveC(false, (ParticleSystem.MinMaxCurve)5f);
            startSpeedMultiplier = new FloatC(false, 1f);
            stopAction = new ParticleSystemStopActionC(false, ParticleSystemStopAction.None);
            useUnscaledTime = new BoolC(false, false);
        }

        /// <summary>
        /// Builds every wrapper afresh from the matching field of other, each through that
        /// wrapper's own copy constructor. Replacing a field on the new instance therefore leaves
        /// the source untouched, while how deeply each Value is copied depends on those wrappers.
        /// other itself must not be null, because every line reads a field from it.
        /// </summary>
        internal MainModification(MainModification other)
        {
            cullingMode = new ParticleSystemCullingModeC(other.cullingMode);
            customSimulationSpaceRefPath = new StringC(other.customSimulationSpaceRefPath);
            duration = new FloatC(other.duration);
            emitterVelocity = new Vector3C(other.emitterVelocity);
            emitterVelocityMode = new ParticleSystemEmitterVelocityModeC(other.emitterVelocityMode);
            flipRotation = new FloatC(other.flipRotation);
            gravityModifier = new MinMaxCurveC(other.gravityModifier);
            gravityModifierMultiplier = new FloatC(other.gravityModifierMultiplier);
            gravitySource = new ParticleSystemGravitySourceC(other.gravitySource);
            loop = new BoolC(other.loop);
            maxParticles = new IntValue(other.maxParticles);
            playOnAwake = new BoolC(other.playOnAwake);
            prewarm = new BoolC(other.prewarm);
            useAutoRandomSeed = new BoolC(other.useAutoRandomSeed);
            randomSeed = new UIntC(other.randomSeed);
            ringBufferLoopRange = new Vector2C(other.ringBufferLoopRange);
            ringBufferMode = new ParticleSystemRingBufferModeC(other.ringBufferMode);
            scalingMode = new ParticleSystemScalingModeC(other.scalingMode);
            simulationSpace = new ParticleSystemSimulationSpaceC(other.simulationSpace);
            simulationSpeed = new FloatC(other.simulationSpeed);
            startColor = new MinMaxGradientC(other.startColor);
            startDelay = new MinMaxCurveC(other.startDelay);
            startDelayMultiplier = new FloatC(other.startDelayMultiplier);
            startLifetime = new MinMaxCurveC(other.startLifetime);
            startLifetimeMultiplier = new FloatC(other.startLifetimeMultiplier);
            startRotation = new MinMaxCurveC(other.startRotation);
            startRotation3D = new BoolC(other.startRotation3D);
            startRotationMultiplier = new FloatC(other.startRotationMultiplier);
            startRotationX = new MinMaxCurveC(other.startRotationX);
            startRotationXMultiplier = new FloatC(other.startRotationXMultiplier);
            startRotationY = new MinMaxCurveC(other.startRotationY);
            startRotationYMultiplier = new FloatC(other.startRotationYMultiplier);
            startRotationZ = new MinMaxCurveC(other.startRotationZ);
            startRotationZMultiplier = new FloatC(other.startRotationZMultiplier);
            startSize = new MinMaxCurveC(other.startSize);
            startSize3D = new BoolC(other.startSize3D);
            startSizeMultiplier = new FloatC(other.startSizeMultiplier);
            startSizeX = new MinMaxCurveC(other.startSizeX);
            startSizeXMultiplier = new FloatC(other.startSizeXMultiplier);
            startSizeY = new MinMaxCurveC(other.startSizeY);
            startSizeYMultiplier = new FloatC(other.startSizeYMultiplier);
            startSizeZ = new MinMaxCurveC(other.startSizeZ);
            startSizeZMultiplier = new FloatC(other.startSizeZMultiplier);
            startSpeed = new MinMaxCurveC(other.startSpeed);
            startSpeedMultiplier = new FloatC(other.startSpeedMultiplier);
            stopAction = new ParticleSystemStopActionC(other.stopAction);
            useUnscaledTime = new BoolC(other.useUnscaledTime);
        }

        /// <summary>
        /// Newtonsoft calls this constructor during deserialization and matches each parameter to
        /// its _MM key. The wrappers are stored exactly as passed, with no copy and no check. A key
        /// missing from the JSON arrives as null and stays null in its field until Apply reaches
        /// it.
        /// </summary>
        [JsonConstructor]
        internal MainModification(
            [JsonProperty("cullingMode_MM")] ParticleSystemCullingModeC cullingMode,
            [JsonProperty("customSimulationSpaceRefPath_MM")] StringC customSimulationSpaceRefPath,
            [JsonProperty("duration_MM")] FloatC duration,
            [JsonProperty("emitterVelocity_MM")] Vector3C emitterVelocity,
            [JsonProperty("emitterVelocityMode_MM")] ParticleSystemEmitterVelocityModeC emitterVelocityMode,
            [JsonProperty("flipRotation_MM")] FloatC flipRotation,
            [JsonProperty("gravityModifier_MM")] MinMaxCurveC gravityModifier,
            [JsonProperty("gravityModifierMultiplier_MM")] FloatC gravityModifierMultiplier,
            [JsonProperty("gravitySource_MM")] ParticleSystemGravitySourceC gravitySource,
            [JsonProperty("loop_MM")] BoolC loop,
            [JsonProperty("maxParticles_MM")] IntValue maxParticles,
            [JsonProperty("playOnAwake_MM")] BoolC playOnAwake,
            [JsonProperty("prewarm_MM")] BoolC prewarm,
            [JsonProperty("useAutoRandomSeed_MM")] BoolC useAutoRandomSeed,
            [JsonProperty("randomSeed_MM")] UIntC randomSeed,
            [JsonProperty("ringBufferLoopRange_MM")] Vector2C ringBufferLoopRange,
            [JsonProperty("ringBufferMode_MM")] ParticleSystemRingBufferModeC ringBufferMode,
            [JsonProperty("scalingMode_MM")] ParticleSystemScalingModeC scalingMode,
            [JsonProperty("simulationSpace_MM")] ParticleSystemSimulationSpaceC simulationSpace,
            [JsonProperty("simulationSpeed_MM")] FloatC simulationSpeed,
            [JsonProperty("startColor_MM")] MinMaxGradientC startColor,
            [JsonProperty("startDelay_MM")] MinMaxCurveC startDelay,
            [JsonProperty("startDelayMultiplier_MM")] FloatC startDelayMultiplier,
            [JsonProperty("startLifetime_MM")] MinMaxCurveC startLifetime,
            [JsonProperty("startLifetimeMultiplier_MM")] FloatC startLifetimeMultiplier,
            [JsonProperty("startRotation_MM")] MinMaxCurveC startRotation,
            [JsonProperty("startRotation3D_MM")] BoolC startRotation3D,
            [JsonProperty("startRotationMultiplier_MM")] FloatC startRotationMultiplier,
            [JsonProperty("startRotationX_MM")] MinMaxCurveC startRotationX,
            [JsonProperty("startRotationXMultiplier_MM")] FloatC startRotationXMultiplier,
            [JsonProperty("startRotationY_MM")] MinMaxCurveC startRotationY,
            [JsonProperty("startRotationYMultiplier_MM")] FloatC startRotationYMultiplier,
            [JsonProperty("startRotationZ_MM")] MinMaxCurveC startRotationZ,
            [JsonProperty("startRotationZMultiplier_MM")] FloatC startRotationZMultiplier,
            [JsonProperty("startSize_MM")] MinMaxCurveC startSize,
            [JsonProperty("startSize3D_MM")] BoolC startSize3D,
            [JsonProperty("startSizeMultiplier_MM")] FloatC startSizeMultiplier,
            [JsonProperty("startSizeX_MM")] MinMaxCurveC startSizeX,
            [JsonProperty("startSizeXMultiplier_MM")] FloatC startSizeXMultiplier,
            [JsonProperty("startSizeY_MM")] MinMaxCurveC startSizeY,
            [JsonProperty("startSizeYMultiplier_MM")] FloatC startSizeYMultiplier,
            [JsonProperty("startSizeZ_MM")] MinMaxCurveC startSizeZ,
            [JsonProperty("startSizeZMultiplier_MM")] FloatC startSizeZMultiplier,
            [JsonProperty("startSpeed_MM")] MinMaxCurveC startSpeed,
            [JsonProperty("startSpeedMultiplier_MM")] FloatC startSpeedMultiplier,
            [JsonProperty("stopAction_MM")] ParticleSystemStopActionC stopAction,
            [JsonProperty("useUnscaledTime_MM")] BoolC useUnscaledTime)
        {
            this.cullingMode = cullingMode;
            this.customSimulationSpaceRefPath = customSimulationSpaceRefPath;
            this.duration = duration;
            this.emitterVelocity = emitterVelocity;
            this.emitterVelocityMode = emitterVelocityMode;
            this.flipRotation = flipRotation;
            this.gravityModifier = gravityModifier;
            this.gravityModifierMultiplier = gravityModifierMultiplier;
            this.gravitySource = gravitySource;
            this.loop = loop;
            this.maxParticles = maxParticles;
            this.playOnAwake = playOnAwake;
            this.prewarm = prewarm;
            this.useAutoRandomSeed = useAutoRandomSeed;
            this.randomSeed = randomSeed;
            this.ringBufferLoopRange = ringBufferLoopRange;
            this.ringBufferMode = ringBufferMode;
            this.scalingMode = scalingMode;
            this.simulationSpace = simulationSpace;
            this.simulationSpeed = simulationSpeed;
            this.startColor = startColor;
            this.startDelay = startDelay;
            this.startDelayMultiplier = startDelayMultiplier;
            this.startLifetime = startLifetime;
            this.startLifetimeMultiplier = startLifetimeMultiplier;
            this.startRotation = startRotation;
            this.startRotation3D = startRotation3D;
            this.startRotationMultiplier = startRotationMultiplier;
            this.startRotationX = startRotationX;
            this.startRotationXMultiplier = startRotationXMultiplier;
            this.startRotationY = startRotationY;
            this.startRotationYMultiplier = startRotationYMultiplier;
            this.startRotationZ = startRotationZ;
            this.startRotationZMultiplier = startRotationZMultiplier;
            this.startSize = startSize;
            this.startSize3D = startSize3D;
            this.startSizeMultiplier = startSizeMultiplier;
            this.startSizeX = startSizeX;
            this.startSizeXMultiplier = startSizeXMultiplier;
            this.startSizeY = startSizeY;
            this.startSizeYMultiplier = startSizeYMultiplier;
            this.startSizeZ = startSizeZ;
            this.startSizeZMultiplier = startSizeZMultiplier;
            this.startSpeed = startSpeed;
            this.startSpeedMultiplier = startSpeedMultiplier;
            this.stopAction = stopAction;
            this.useUnscaledTime = useUnscaledTime;
        }

        /// <summary>
        /// Writes each enabled override onto particleSystem and returns true when the whole pass
        /// finishes. Settings are written one at a time with no rollback, so a false result can
        /// come after some properties have already changed. For example, with only duration enabled
        /// at 2, the module's duration becomes 2, nothing else is touched, and the result is true.
        /// registry is used only to resolve the custom simulation space path.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            // Any exception thrown in this block ends the pass at that point. The properties
            // written before it stay changed, and the catch at the end returns false.
            try
            {
                // particleSystem.main returns Unity's MainModule struct, which forwards each
                // property set straight to the system. Writing to this local copy therefore
                // changes the particle system without assigning the module back.
                var module = particleSystem.main;

                if (cullingMode.Enabled)
                {
                    module.cullingMode = cullingMode.Value;
                }

                if (duration.Enabled)
                {
                    module.duration = duration.Value;
                }

                if (emitterVelocity.Enabled)
                {
                    module.emitterVelocity = emitterVelocity.Value;
                }

                if (emitterVelocityMode.Enabled)
                {
                    module.emitterVelocityMode = emitterVelocityMode.Value;
                }

                if (flipRotation.Enabled)
                {
                    module.flipRotation = flipRotation.Value;
                }

                // Each curve is written before its matching multiplier, here and for every start
                // curve below. When both are enabled, the multiplier is the last value written.
                if (gravityModifier.Enabled)
                {
                    module.gravityModifier = gravityModifier.Value;
                }

                if (gravityModifierMultiplier.Enabled)
                {
                    module.gravityModifierMultiplier = gravityModifierMultiplier.Value;
                }

                if (gravitySource.Enabled)
                {
                    module.gravitySource = gravitySource.Value;
                }

                if (loop.Enabled)
                {
                    module.loop = loop.Value;
                }

                if (maxParticles.Enabled)
                {
                    module.maxParticles = maxParticles.Value;
                }

                if (playOnAwake.Enabled)
                {
                    module.playOnAwake = playOnAwake.Value;
                }

                if (prewarm.Enabled)
                {
                    module.prewarm = prewarm.Value;
                }

                // These two go through particleSystem rather than module because they are
                // ParticleSystem properties. The flag is written before the seed it governs.
                if (useAutoRandomSeed.Enabled)
                {
                    particleSystem.useAutoRandomSeed = useAutoRandomSeed.Value;
                }

                if (randomSeed.Enabled)
                {
                    particleSystem.randomSeed = randomSeed.Value;
                }

                // Written independently of ringBufferMode; when both are enabled, the mode is set
                // right after the range.
                if (ringBufferLoopRange.Enabled)
                {
                    module.ringBufferLoopRange = ringBufferLoopRange.Value;
                }

                if (ringBufferMode.Enabled)
                {
                    module.ringBufferMode = ringBufferMode.Value;
                }

                if (scalingMode.Enabled)
                {
                    module.scalingMode = scalingMode.Value;
                }

                // Setting Custom here makes Unity use customSimulationSpace, which is resolved at
                // the end of this method from the stored path.
                if (simulationSpace.Enabled)
                {
                    module.simulationSpace = simulationSpace.Value;
                }

                if (simulationSpeed.Enabled)
                {
                    module.simulationSpeed = simulationSpeed.Value;
                }

                if (startColor.Enabled)
                {
                    module.startColor = startColor.Value;
                }

                if (startDelay.Enabled)
                {
                    module.startDelay = startDelay.Value;
                }
                
                if (startDelayMultiplier.Enabled)
                {
                    module.startDelayMultiplier = startDelayMultiplier.Value;
                }

                if (startLifetime.Enabled)
                {
                    module.startLifetime = startLifetime.Value;
                }

                if (startLifetimeMultiplier.Enabled)
                {
                    module.startLifetimeMultiplier = startLifetimeMultiplier.Value;
                }

                // Unity stores these rotation values in radians, and the X, Y and Z variants that
                // follow only matter when startRotation3D is true on the system.
                if (startRotation.Enabled)
                {
                    module.startRotation = startRotation.Value;
                }

                if (startRotation3D.Enabled)
                {
                    module.startRotation3D = startRotation3D.Value;
                }

                if (startRotationMultiplier.Enabled)
                {
                    module.startRotationMultiplier = startRotationMultiplier.Value;
                }

                if (startRotationX.Enabled)
                {
                    module.startRotationX = startRotationX.Value;
                }

                if (startRotationXMultiplier.Enabled)
                {
                    module.startRotationXMultiplier = startRotationXMultiplier.Value;
                }

                if (startRotationY.Enabled)
                {
                    module.startRotationY = startRotationY.Value;
                }

                if (startRotationYMultiplier.Enabled)
                {
                    module.startRotationYMultiplier = startRotationYMultiplier.Value;
                }

                if (startRotationZ.Enabled)
                {
                    module.startRotationZ = startRotationZ.Value;
                }

                if (startRotationZMultiplier.Enabled)
                {
                    module.startRotationZMultiplier = startRotationZMultiplier.Value;
                }

                // The single-size curve is used by Unity only when startSize3D is false; the
                // per-axis X, Y and Z pairs follow it in the same curve-then-multiplier order.
                if (startSize.Enabled)
                {
                    module.startSize = startSize.Value;
                }

                if (startSize3D.Enabled)
                {
                    module.startSize3D = startSize3D.Value;
                }

                if (startSizeMultiplier.Enabled)
                {
                    module.startSizeMultiplier = startSizeMultiplier.Value;
                }

                if (startSizeX.Enabled)
                {
                    module.startSizeX = startSizeX.Value;
                }

                if (startSizeXMultiplier.Enabled)
                {
                    module.startSizeXMultiplier = startSizeXMultiplier.Value;
                }

                if (startSizeY.Enabled)
                {
                    module.startSizeY = startSizeY.Value;
                }

                if (startSizeYMultiplier.Enabled)
                {
                    module.startSizeYMultiplier = startSizeYMultiplier.Value;
                }

                if (startSizeZ.Enabled)
                {
                    module.startSizeZ = startSizeZ.Value;
                }

                if (startSizeZMultiplier.Enabled)
                {
                    module.startSizeZMultiplier = startSizeZMultiplier.Value;
                }

                if (startSpeed.Enabled)
                {
                    module.startSpeed = startSpeed.Value;
                }

                if (startSpeedMultiplier.Enabled)
                {
                    module.startSpeedMultiplier = startSpeedMultiplier.Value;
                }

                // A stop action written here only takes effect when the system later stops.
                if (stopAction.Enabled)
                {
                    module.stopAction = stopAction.Value;
                }

                if (useUnscaledTime.Enabled)
                {
                    module.useUnscaledTime = useUnscaledTime.Value;
                }

                // The custom simulation space is handled last and only for a non-blank path, so a
                // lookup failure cannot prevent the simpler settings above from being written. A
                // null, empty or whitespace path is skipped silently even when the entry is
                // enabled.
                if (customSimulationSpaceRefPath.Enabled && !string.IsNullOrWhiteSpace(customSimulationSpaceRefPath.Value))
                {
                    // The path is first resolved to a registered GameObject. A miss is logged and
                    // returns false, although every setting above has already been written.
                    GameObject gameObject = ParticleSystemUtils.ResolveTargetFromRefPath(registry, customSimulationSpaceRefPath.Value);
                    if (gameObject == null)
                    {
                        Logger.LogDetail("Could not find registered object for ParticleSystem Main module's customSimulationSpace property with ref path: " + customSimulationSpaceRefPath.Value);
                        return false;
                    }

                    // The same path is resolved again, starting from that GameObject. This inner
                    // catch logs resolution failures with their own message and returns false
                    // before the outer catch is reached.
                    try
                    {
                        // The as cast yields null for any resolved object that is not a Transform,
                        // and that null leads to the else branch below instead of an exception.
                        Transform transform = ObjectPathAccessor.ResolveObjectAtPath(registry, gameObject, customSimulationSpaceRefPath.Value, Direction.Forward) as Transform;
                        if (transform != null)
                        {
                            module.customSimulationSpace = transform;
                        }
                        else
                        {
                            // A missing Transform is only logged: customSimulationSpace keeps its
                            // previous value and the method still returns true.
                            Logger.LogDetail("ComponentInteractor could not get Transform for ParticleSystem Main module's customSimulationSpace property");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.LogDetail("Exception thrown when trying to get Transform for ParticleSystem Main module's customSimulationSpace property: " + e);
                        return false;
                    }
                }

                // Reached when nothing threw and the path was blank, resolved to a Transform, or
                // resolved to something else that was only logged.
                return true;
            }
            catch (System.Exception e)
            {
                // Covers failures from any property write above, including a null wrapper field.
                // It uses LogNote rather than the LogDetail calls used for path resolution.
                Logger.LogNote(e.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// The text comes entirely from ParticleSystemModificationDebugLogger, so changing what
        /// this prints means changing that helper, not this class.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
