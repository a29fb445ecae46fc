/*
 * Holds optional overrides for three Unity particle system modules (velocity over lifetime, limit
 * velocity over lifetime and inherit velocity) and writes them onto a live ParticleSystem. Each
 * setting is stored in a wrapper that exposes an Enabled flag and a Value, and each Apply method
 * writes a value to the module only when its flag is set, so properties left unflagged keep
 * whatever the system already had. Instances come from the parameterless constructor, a copy
 * constructor or Newtonsoft.Json through the constructor marked JsonConstructor. Apply logs any
 * exception and returns false instead of throwing.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Override set for ParticleSystem.velocityOverLifetime, covering the linear, orbital, orbital
    /// offset, radial and speed modifier curves, each with its multiplier, plus the simulation
    /// space. Every field is serialized both by Unity, through SerializeField, and by
    /// Newtonsoft.Json under a key ending in _VLM, and the same keys must appear on the matching
    /// JsonConstructor parameters.
    /// </summary>
    [Serializable]
    internal class VelocityOverLifetimeModification
    {
        /// <summary>
        /// When its Enabled flag is set, Apply copies Value to the module's enabled switch.
        /// Otherwise the module stays switched on or off as the system already had it.
        /// </summary>
        [SerializeField]
        [JsonProperty("enabled_VLM")]
        internal BoolC enabled;
        
        /// <summary>
        /// Per-axis linear velocity curves. x, y and z are handed together to
        /// ParticleSystemUtils.ApplyMinMaxCurve3D rather than being assigned one by one.
        /// </summary>
        [SerializeField]
        [JsonProperty("x_VLM")]
        internal MinMaxCurveC x;
        
        [SerializeField]
        [JsonProperty("y_VLM")]
        internal MinMaxCurveC y;
        
        [SerializeField]
        [JsonProperty("z_VLM")]
        internal MinMaxCurveC z;

        /// <summary>
        /// Per-axis scalar multipliers for the linear curves. Apply writes each one on its own,
        /// after the three curves have been handled.
        /// </summary>
        [SerializeField]
        [JsonProperty("xMultiplier_VLM")]
        internal FloatC xMultiplier;
        
        [SerializeField]
        [JsonProperty("yMultiplier_VLM")]
        internal FloatC yMultiplier;
        
        [SerializeField]
        [JsonProperty("zMultiplier_VLM")]
        internal FloatC zMultiplier;
        
        /// <summary>
        /// Orbital velocity curves for each axis, applied as a group through
        /// ParticleSystemUtils.ApplyMinMaxCurve3D, like x, y and z.
        /// </summary>
        [SerializeField]
        [JsonProperty("orbitalX_VLM")]
        internal MinMaxCurveC orbitalX;
        
        [SerializeField]
        [JsonProperty("orbitalY_VLM")]
        internal MinMaxCurveC orbitalY;
        
        [SerializeField]
        [JsonProperty("orbitalZ_VLM")]
        internal MinMaxCurveC orbitalZ;
        
        [SerializeField]
        [JsonProperty("orbitalXMultiplier_VLM")]
        internal FloatC orbitalXMultiplier;
        
        [SerializeField]
        [JsonProperty("orbitalYMultiplier_VLM")]
        internal FloatC orbitalYMultiplier;
        
        [SerializeField]
        [JsonProperty("orbitalZMultiplier_VLM")]
        internal FloatC orbitalZMultiplier;
        
        /// <summary>
        /// Orbital offset curves for each axis, likewise applied as a group, followed by their
        /// three multipliers.
        /// </summary>
        [SerializeField]
        [JsonProperty("orbitalOffsetX_VLM")]
        internal MinMaxCurveC orbitalOffsetX;
        
        [SerializeField]
        [JsonProperty("orbitalOffsetY_VLM")]
        internal MinMaxCurveC orbitalOffsetY;
        
        [SerializeField]
        [JsonProperty("orbitalOffsetZ_VLM")]
        internal MinMaxCurveC orbitalOffsetZ;
        
        [SerializeField]
        [JsonProperty("orbitalOffsetXMultiplier_VLM")]
        internal FloatC orbitalOffsetXMultiplier;
        
        [SerializeField]
        [JsonProperty("orbitalOffsetYMultiplier_VLM")]
        internal FloatC orbitalOffsetYMultiplier;
        
        [SerializeField]
        [JsonProperty("orbitalOffsetZMultiplier_VLM")]
        internal FloatC orbitalOffsetZMultiplier;

        /// <summary>
        /// Radial velocity curve and its multiplier. Unlike the per-axis curves, these are assigned
        /// directly, each behind its own flag.
        /// </summary>
        [SerializeField]
        [JsonProperty("radial_VLM")]
        internal MinMaxCurveC radial;
        
        [SerializeField]
        [JsonProperty("radialMultiplier_VLM")]
        internal FloatC radialMultiplier;

        /// <summary>
        /// Speed modifier curve and multiplier, both assigned directly when flagged.
        /// </summary>
        [SerializeField]
        [JsonProperty("speedModifier_VLM")]
        internal MinMaxCurveC speedModifier;
        
        [SerializeField]
        [JsonProperty("speedModifierMultiplier_VLM")]
        internal FloatC speedModifierMultiplier;
        
        /// <summary>
        /// Simulation space for the module. Apply copies it last, after every curve and multiplier.
        /// </summary>
        [SerializeField]
        [JsonProperty("space_VLM")]
        internal ParticleSystemSimulationSpaceC space;
        
        /// <summary>
        /// Passes false as the first argument of every wrapper. Curves start as constant zero
        /// curves, multipliers start at 1 and space starts at Local, so an instance built here and
        /// then partly filled in holds neutral values in the fields nobody set.
        /// </summary>
        internal VelocityOverLifetimeModification()
        {
            enabled = new BoolC(false, false);
            x = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            y = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            z = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            xMultiplier = new FloatC(false, 1f);
            yMultiplier = new FloatC(false, 1f);
            zMultiplier = new FloatC(false, 1f);
            orbitalX = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            orbitalY = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            orbitalZ = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            orbitalXMultiplier = new FloatC(false, 1f);
            orbitalYMultiplier = new FloatC(false, 1f);
            orbitalZMultiplier = new FloatC(false, 1f);
            orbitalOffsetX = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            orbitalOffsetY = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            orbitalOffsetZ = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            orbitalOffsetXMultiplier = new FloatC(false, 1f);
            orbitalOffsetYMultiplier = new FloatC(false, 1f);
            orbitalOffsetZMultiplier = new FloatC(false, 1f);
            radial = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            radialMultiplier = new FloatC(false, 1f);
            speedModifier = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            speedModifierMultiplier = new FloatC(false, 1f);
            space = new ParticleSystemSimulationSpaceC(false, ParticleSystemSimulationSpace.Local);
        }

        /// <summary>
        /// Builds every field through its wrapper's copy constructor from the matching field of
        /// other, rather than sharing other's wrapper instances. other must not be null, and
        /// neither may any of its fields, or the copy throws here; this constructor has no
        /// try/catch.
        /// </summary>
        internal VelocityOverLifetimeModification(VelocityOverLifetimeModification other)
        {
            enabled = new BoolC(other.enabled);
            x = new MinMaxCurveC(other.x);
            y = new MinMaxCurveC(other.y);
            z = new MinMaxCurveC(other.z);
            xMultiplier = new FloatC(other.xMultiplier);
            yMultiplier = new FloatC(other.yMultiplier);
            zMultiplier = new FloatC(other.zMultiplier);
            orbitalX = new MinMaxCurveC(other.orbitalX);
            orbitalY = new MinMaxCurveC(other.orbitalY);
            orbitalZ = new MinMaxCurveC(other.orbitalZ);
            orbitalXMultiplier = new FloatC(other.orbitalXMultiplier);
            orbitalYMultiplier = new FloatC(other.orbitalYMultiplier);
            orbitalZMultiplier = new FloatC(other.orbitalZMultiplier);
            orbitalOffsetX = new MinMaxCurveC(other.orbitalOffsetX);
            orbitalOffsetY = new MinMaxCurveC(other.orbitalOffsetY);
            orbitalOffsetZ = new MinMaxCurveC(other.orbitalOffsetZ);
            orbitalOffsetXMultiplier = new FloatC(other.orbitalOffsetXMultiplier);
            orbitalOffsetYMultiplier = new FloatC(other.orbitalOffsetYMultiplier);
            orbitalOffsetZMultiplier = new FloatC(other.orbitalOffsetZMultiplier);
            radial = new MinMaxCurveC(other.radial);
            radialMultiplier = new FloatC(other.radialMultiplier);
            speedModifier = new MinMaxCurveC(other.speedModifier);
            speedModifierMultiplier = new FloatC(other.speedModifierMultiplier);
            space = new ParticleSystemSimulationSpaceC(other.space);
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing and matches each JSON key to
        /// the parameter carrying the same JsonProperty name. Renaming a key on a field without
        /// renaming it on the parameter here, or the reverse, leaves that argument at its default
        /// when read back.
        /// </summary>
        [JsonConstructor]
        internal VelocityOverLifetimeModification(
            [JsonProperty("enabled_VLM")]
            BoolC enabled,
            [JsonProperty("x_VLM")]
            MinMaxCurveC x,
            [JsonProperty("y_VLM")]
            MinMaxCurveC y,
            [JsonProperty("z_VLM")]
            MinMaxCurveC z,
            [JsonProperty("xMultiplier_VLM")]
            FloatC xMultiplier,
            [JsonProperty("yMultiplier_VLM")]
            FloatC yMultiplier,
            [JsonProperty("zMultiplier_VLM")]
            FloatC zMultiplier,
            [JsonProperty("orbitalX_VLM")]
            MinMaxCurveC orbitalX,
            [JsonProperty("orbitalY_VLM")]
            MinMaxCurveC orbitalY,
            [JsonProperty("orbitalZ_VLM")]
            MinMaxCurveC orbitalZ,
            [JsonProperty("orbitalXMultiplier_VLM")]
            FloatC orbitalXMultiplier,
            [JsonProperty("orbitalYMultiplier_VLM")]
            FloatC orbitalYMultiplier,
            [JsonProperty("orbitalZMultiplier_VLM")]
            FloatC orbitalZMultiplier,
            [JsonProperty("orbitalOffsetX_VLM")]
            MinMaxCurveC orbitalOffsetX,
            [JsonProperty("orbitalOffsetY_VLM")]
            MinMaxCurveC orbitalOffsetY,
            [JsonProperty("orbitalOffsetZ_VLM")]
            MinMaxCurveC orbitalOffsetZ,
            [JsonProperty("orbitalOffsetXMultiplier_VLM")]
            FloatC orbitalOffsetXMultiplier,
            [JsonProperty("orbitalOffsetYMultiplier_VLM")]
            FloatC orbitalOffsetYMultiplier,
            [JsonProperty("orbitalOffsetZMultiplier_VLM")]
            FloatC orbitalOffsetZMultiplier,
            [JsonProperty("radial_VLM")]
            MinMaxCurveC radial,
            [JsonProperty("radialMultiplier_VLM")]
            FloatC radialMultiplier,
            [JsonProperty("speedModifier_VLM")]
            MinMaxCurveC speedModifier,
            [JsonProperty("speedModifierMultiplier_VLM")]
            FloatC speedModifierMultiplier,
            [JsonProperty("space_VLM")]
            ParticleSystemSimulationSpaceC space)
        {
            // The arguments are stored as given, with no copying and no fallback to the defaults
            // of the parameterless constructor.
            this.enabled = enabled;
            this.x = x;
            this.y = y;
            this.z = z;
            this.xMultiplier = xMultiplier;
            this.yMultiplier = yMultiplier;
            this.zMultiplier = zMultiplier;
            this.orbitalX = orbitalX;
            this.orbitalY = orbitalY;
            this.orbitalZ = orbitalZ;
            this.orbitalXMultiplier = orbitalXMultiplier;
            this.orbitalYMultiplier = orbitalYMultiplier;
            this.orbitalZMultiplier = orbitalZMultiplier;
            this.orbitalOffsetX = orbitalOffsetX;
            this.orbitalOffsetY = orbitalOffsetY;
            this.orbitalOffsetZ = orbitalOffsetZ;
            this.orbitalOffsetXMultiplier = orbitalOffsetXMultiplier;
            this.orbitalOffsetYMultiplier = orbitalOffsetYMultiplier;
            this.orbitalOffsetZMultiplier = orbitalOffsetZMultiplier;
            this.radial = radial;
            this.radialMultiplier = radialMultiplier;
            this.speedModifier = speedModifier;
            this.speedModifierMultiplier = speedModifierMultiplier;
            this.space = space;
        }

        /// <summary>
        /// Writes every flagged field onto particleSystem's velocity over lifetime module and
        /// returns true. For example, if only xMultiplier is flagged with Value 2, the only write
        /// is xMultiplier = 2, and the axis curves, orbital settings and space keep their current
        /// values. A null particleSystem, or any other exception raised while writing, is caught
        /// below and makes the method return false.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // Unity's module accessor returns a struct that forwards property writes to the
                // particle system. Setting properties on this local therefore changes the system
                // itself, and the lambdas below capture this same local.
                var velocityOverLifetime = particleSystem.velocityOverLifetime;

                // The enabled switch is written first, before any curve values.
                if (enabled.Enabled)
                {
                    velocityOverLifetime.enabled = enabled.Value;
                }

                // For each axis this passes the flag, the stored curve, the module's current curve
                // and a setter lambda that assigns to the captured module local. The three axes go
                // in x, y, z order in a single call.
                ParticleSystemUtils.ApplyMinMaxCurve3D(x.Enabled, x.Value, velocityOverLifetime.x,
                    value => velocityOverLifetime.x = value,
                    y.Enabled, y.Value, velocityOverLifetime.y,
                    value => velocityOverLifetime.y = value, z.Enabled, z.Value, velocityOverLifetime.z,
                    value => velocityOverLifetime.z = value);

                // The multipliers are written after their curves. When both a curve and its
                // multiplier are flagged, the multiplier is the last write to that axis.
                if (xMultiplier.Enabled)
                {
                    velocityOverLifetime.xMultiplier = xMultiplier.Value;
                }

                if (yMultiplier.Enabled)
                {
                    velocityOverLifetime.yMultiplier = yMultiplier.Value;
                }

                if (zMultiplier.Enabled)
                {
                    velocityOverLifetime.zMultiplier = zMultiplier.Value;
                }

                // Same grouped call as for x, y and z, with orbitalX, orbitalY and orbitalZ in its
                // place.
                ParticleSystemUtils.ApplyMinMaxCurve3D(orbitalX.Enabled, orbitalX.Value, velocityOverLifetime.orbitalX,
                    value => velocityOverLifetime.orbitalX = value,
                    orbitalY.Enabled, orbitalY.Value, velocityOverLifetime.orbitalY,
                    value => velocityOverLifetime.orbitalY = value,
                    orbitalZ.Enabled, orbitalZ.Value, velocityOverLifetime.orbitalZ,
                    value => velocityOverLifetime.orbitalZ = value);
                
                if (orbitalXMultiplier.Enabled)
                {
                    velocityOverLifetime.orbitalXMultiplier = orbitalXMultiplier.Value;
                }
                
                if (orbitalYMultiplier.Enabled)
                {
                    velocityOverLifetime.orbitalYMultiplier = orbitalYMultiplier.Value;
                }
                
                if (orbitalZMultiplier.Enabled)
                {
                    velocityOverLifetime.orbitalZMultiplier = orbitalZMultiplier.Value;
                }
                
                // Orbital offsets follow the same pattern: grouped curves first, then each offset
                // multiplier on its own.
                ParticleSystemUtils.ApplyMinMaxCurve3D(orbitalOffsetX.Enabled, orbitalOffsetX.Value, velocityOverLifetime.orbitalOffsetX,
                    value => velocityOverLifetime.orbitalOffsetX = value,
                    orbitalOffsetY.Enabled, orbitalOffsetY.Value, velocityOverLifetime.orbitalOffsetY,
                    value => velocityOverLifetime.orbitalOffsetY = value,
                    orbitalOffsetZ.Enabled, orbitalOffsetZ.Value, velocityOverLifetime.orbitalOffsetZ,
                    value => velocityOverLifetime.orbitalOffsetZ = value);
                
                if (orbitalOffsetXMultiplier.Enabled)
                {
                    velocityOverLifetime.orbitalOffsetXMultiplier = orbitalOffsetXMultiplier.Value;
                }
                
                if (orbitalOffsetYMultiplier.Enabled)
                {
                    velocityOverLifetime.orbitalOffsetYMultiplier = orbitalOffsetYMultiplier.Value;
                }
                
                if (orbitalOffsetZMultiplier.Enabled)
                {
                    velocityOverLifetime.orbitalOffsetZMultiplier = orbitalOffsetZMultiplier.Value;
                }

                // Radial is assigned as a whole curve here, and its multiplier is written right
                // after it.
                if (radial.Enabled)
                {
                    velocityOverLifetime.radial = radial.Value;
                }

                if (radialMultiplier.Enabled)
                {
                    velocityOverLifetime.radialMultiplier = radialMultiplier.Value;
                }
                
                // The speed modifier curve comes before its multiplier, matching the
                // curve-then-multiplier order used above.
                if (speedModifier.Enabled)
                {
                    velocityOverLifetime.speedModifier = speedModifier.Value;
                }
                
                if (speedModifierMultiplier.Enabled)
                {
                    velocityOverLifetime.speedModifierMultiplier = speedModifierMultiplier.Value;
                }
                
                // Space is the final write. A flagged space still applies even when the enabled
                // switch was left unflagged.
                if (space.Enabled)
                {
                    velocityOverLifetime.space = space.Value;
                }

                // Reached only when every write above completed without throwing.
                return true;
            }
            catch (Exception e)
            {
                // Writes made before the exception are not rolled back. The module can be left
                // partly updated, and the caller learns of the failure only through the false
                // return value and the logged exception text.
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Text is built by ParticleSystemModificationDebugLogger.ToString, with false and 0 passed
        /// as its extra arguments.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }

    /// <summary>
    /// Override set for ParticleSystem.limitVelocityOverLifetime: per-axis and combined speed
    /// limits with their multipliers, dampen, separateAxes, space and drag settings. Fields use
    /// JSON keys ending in _LVOLM, and every field is written one by one, with no grouped curve
    /// helper.
    /// </summary>
    [Serializable]
    internal class LimitVelocityOverLifetimeModification
    {
        [SerializeField]
        [JsonProperty("enabled_LVOLM")]
        internal BoolC enabled;
        
        [SerializeField]
        [JsonProperty("limitX_LVOLM")]
        internal MinMaxCurveC limitX;
        
        [SerializeField]
        [JsonProperty("limitXMultiplier_LVOLM")]
        internal FloatC limitXMultiplier;
        
        [SerializeField]
        [JsonProperty("limitY_LVOLM")]
        internal MinMaxCurveC limitY;
        
        [SerializeField]
        [JsonProperty("limitYMultiplier_LVOLM")]
        internal FloatC limitYMultiplier;
        
        [SerializeField]
        [JsonProperty("limitZ_LVOLM")]
        internal MinMaxCurveC limitZ;
        
        [SerializeField]
        [JsonProperty("limitZMultiplier_LVOLM")]
        internal FloatC limitZMultiplier;
        
        /// <summary>
        /// Single limit curve used for all axes at once. In Unity it takes effect when separateAxes
        /// is false, while limitX, limitY and limitZ take effect when it is true.
        /// </summary>
        [SerializeField]
        [JsonProperty("limit_LVOLM")]
        internal MinMaxCurveC limit;
        
        [SerializeField]
        [JsonProperty("limitMultiplier_LVOLM")]
        internal FloatC limitMultiplier;
        
        /// <summary>
        /// Dampen defaults to 0 in the parameterless constructor and is written as a plain float.
        /// </summary>
        [SerializeField]
        [JsonProperty("dampen_LVOLM")]
        internal FloatC dampen;
        
        /// <summary>
        /// Chooses between the per-axis limits and the combined limit. Apply writes whichever limit
        /// fields are flagged, whatever this value is.
        /// </summary>
        [SerializeField]
        [JsonProperty("separateAxes_LVOLM")]
        internal BoolC separateAxes;
        
        [SerializeField]
        [JsonProperty("space_LVOLM")]
        internal ParticleSystemSimulationSpaceC space;
        
        /// <summary>
        /// Drag curve with its own multiplier, written curve first and then multiplier.
        /// </summary>
        [SerializeField]
        [JsonProperty("drag_LVOLM")]
        internal MinMaxCurveC drag;
        
        [SerializeField]
        [JsonProperty("dragMultiplier_LVOLM")]
        internal FloatC dragMultiplier;
        
        /// <summary>
        /// These two switches control how drag is scaled by particle size and by particle velocity.
        /// Each is written on its own flag.
        /// </summary>
        [SerializeField]
        [JsonProperty("multiplyDragByParticleSize_LVOLM")]
        internal BoolC multiplyDragByParticleSize;
        
        [SerializeField]
        [JsonProperty("multiplyDragByParticleVelocity_LVOLM")]
        internal BoolC multiplyDragByParticleVelocity;
        
        /// <summary>
        /// Passes false as every wrapper's first argument. Limit and drag curves start at constant
        /// 0, multipliers at 1, dampen at 0, boolean switches at false and space at Local.
        /// </summary>
        internal LimitVelocityOverLifetimeModification()
        {
            enabled = new BoolC(false, false);
            limitX = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            limitXMultiplier = new FloatC(false, 1f);
            limitY = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            limitYMultiplier = new FloatC(false, 1f);
            limitZ = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            limitZMultiplier = new FloatC(false, 1f);
            limit = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            limitMultiplier = new FloatC(false, 1f);
            dampen = new FloatC(false, 0f);
            separateAxes = new BoolC(false, false);
            space = new ParticleSystemSimulationSpaceC(false, ParticleSystemSimulationSpace.Local);
            drag = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            dragMultiplier = new FloatC(false, 1f);
            multiplyDragByParticleSize = new BoolC(false, false);
            multiplyDragByParticleVelocity = new BoolC(false, false);
        }

        /// <summary>
        /// Copies each field through its wrapper's copy constructor. other and all of its fields
        /// must be non-null.
        /// </summary>
        internal LimitVelocityOverLifetimeModification(LimitVelocityOverLifetimeModification other)
        {
            enabled = new BoolC(other.enabled);
            limitX = new MinMaxCurveC(other.limitX);
            limitXMultiplier = new FloatC(other.limitXMultiplier);
            limitY = new MinMaxCurveC(other.limitY);
            limitYMultiplier = new FloatC(other.limitYMultiplier);
            limitZ = new MinMaxCurveC(other.limitZ);
            limitZMultiplier = new FloatC(other.limitZMultiplier);
            limit = new MinMaxCurveC(other.limit);
            limitMultiplier = new FloatC(other.limitMultiplier);
            dampen = new FloatC(other.dampen);
            separateAxes = new BoolC(other.separateAxes);
            space = new ParticleSystemSimulationSpaceC(other.space);
            drag = new MinMaxCurveC(other.drag);
            dragMultiplier = new FloatC(other.dragMultiplier);
            multiplyDragByParticleSize = new BoolC(other.multiplyDragByParticleSize);
            multiplyDragByParticleVelocity = new BoolC(other.multiplyDragByParticleVelocity);
        }

        /// <summary>
        /// Used by Newtonsoft.Json. Parameters are matched to the _LVOLM keys, and the values are
        /// stored directly without copying.
        /// </summary>
        [JsonConstructor]
        internal LimitVelocityOverLifetimeModification(
            [JsonProperty("enabled_LVOLM")]
            BoolC enabled,
            [JsonProperty("limitX_LVOLM")]
            MinMaxCurveC limitX,
            [JsonProperty("limitXMultiplier_LVOLM")]
            FloatC limitXMultiplier,
            [JsonProperty("limitY_LVOLM")]
            MinMaxCurveC limitY,
            [JsonProperty("limitYMultiplier_LVOLM")]
            FloatC limitYMultiplier,
            [JsonProperty("limitZ_LVOLM")]
            MinMaxCurveC limitZ,
            [JsonProperty("limitZMultiplier_LVOLM")]
            FloatC limitZMultiplier,
            [JsonProperty("limit_LVOLM")]
            MinMaxCurveC limit,
            [JsonProperty("limitMultiplier_LVOLM")]
            FloatC limitMultiplier,
            [JsonProperty("dampen_LVOLM")]
            FloatC dampen,
            [JsonProperty("separateAxes_LVOLM")]
            BoolC separateAxes,
            [JsonProperty("space_LVOLM")]
            ParticleSystemSimulationSpaceC space,
            [JsonProperty("drag_LVOLM")]
            MinMaxCurveC drag,
            [JsonProperty("dragMultiplier_LVOLM")]
            FloatC dragMultiplier,
            [JsonProperty("multiplyDragByParticleSize_LVOLM")]
            BoolC multiplyDragByParticleSize,
            [JsonProperty("multiplyDragByParticleVelocity_LVOLM")]
            BoolC multiplyDragByParticleVelocity)
        {
            this.enabled = enabled;
            this.limitX = limitX;
            this.limitXMultiplier = limitXMultiplier;
            this.limitY = limitY;
            this.limitYMultiplier = limitYMultiplier;
            this.limitZ = limitZ;
            this.limitZMultiplier = limitZMultiplier;
            this.limit = limit;
            this.limitMultiplier = limitMultiplier;
            this.dampen = dampen;
            this.separateAxes = separateAxes;
            this.space = space;
            this.drag = drag;
            this.dragMultiplier = dragMultiplier;
            this.multiplyDragByParticleSize = multiplyDragByParticleSize;
            this.multiplyDragByParticleVelocity = multiplyDragByParticleVelocity;
        }

        /// <summary>
        /// Writes every flagged field onto the limit velocity module, in field order, and returns
        /// true. Any exception is logged and turns into false, and writes already made stay in
        /// place.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // A struct handle, as in the velocity module, so property writes go straight to
                // the particle system.
                var limitVelocityOverLifetime = particleSystem.limitVelocityOverLifetime;

                if (enabled.Enabled)
                {
                    limitVelocityOverLifetime.enabled = enabled.Value;
                }

                // Each axis limit and its multiplier are written as an adjacent pair, curve before
                // multiplier, ordered X, then Y, then Z.
                if (limitX.Enabled)
                {
                    limitVelocityOverLifetime.limitX = limitX.Value;
                }

                if (limitXMultiplier.Enabled)
                {
                    limitVelocityOverLifetime.limitXMultiplier = limitXMultiplier.Value;
                }

                if (limitY.Enabled)
                {
                    limitVelocityOverLifetime.limitY = limitY.Value;
                }

                if (limitYMultiplier.Enabled)
                {
                    limitVelocityOverLifetime.limitYMultiplier = limitYMultiplier.Value;
                }

                if (limitZ.Enabled)
                {
                    limitVelocityOverLifetime.limitZ = limitZ.Value;
                }

                if (limitZMultiplier.Enabled)
                {
                    limitVelocityOverLifetime.limitZMultiplier = limitZMultiplier.Value;
                }

                // The combined limit is written even if separateAxes is, or will be, true. Whether
                // Unity uses it depends on separateAxes.
                if (limit.Enabled)
                {
                    limitVelocityOverLifetime.limit = limit.Value;
                }

                if (limitMultiplier.Enabled)
                {
                    limitVelocityOverLifetime.limitMultiplier = limitMultiplier.Value;
                }

                if (dampen.Enabled)
                {
                    limitVelocityOverLifetime.dampen = dampen.Value;
                }

                // separateAxes is written after all limit values, so the order of writes has no
                // effect on which limit values are stored.
                if (separateAxes.Enabled)
                {
                    limitVelocityOverLifetime.separateAxes = separateAxes.Value;
                }

                if (space.Enabled)
                {
                    limitVelocityOverLifetime.space = space.Value;
                }

                if (drag.Enabled)
                {
                    limitVelocityOverLifetime.drag = drag.Value;
                }

                if (dragMultiplier.Enabled)
                {
                    limitVelocityOverLifetime.dragMultiplier = dragMultiplier.Value;
                }

                if (multiplyDragByParticleSize.Enabled)
                {
                    limitVelocityOverLifetime.multiplyDragByParticleSize = multiplyDragByParticleSize.Value;
                }

                if (multiplyDragByParticleVelocity.Enabled)
                {
                    limitVelocityOverLifetime.multiplyDragByParticleVelocity = multiplyDragByParticleVelocity.Value;
                }

                // Reached only when every flagged write succeeded.
                return true;
            }
            catch (Exception e)
            {
                // Same failure handling as the velocity module: the exception text is logged and
                // false is returned, without rethrowing.
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }
        
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
    
    /// <summary>
    /// Override set for ParticleSystem.inheritVelocity: the enabled switch, the inherit mode, the
    /// curve and the curve multiplier. Fields use JSON keys ending in _IVM and are applied in the
    /// same flag-gated way as the other two classes.
    /// </summary>
    [Serializable]
    internal class InheritVelocityModification
    {
        [SerializeField]
        [JsonProperty("enabled_IVM")]
        internal BoolC enabled;
        
        /// <summary>
        /// Inherit mode wrapper. The parameterless constructor sets it to
        /// ParticleSystemInheritVelocityMode.Initial.
        /// </summary>
        [SerializeField]
        [JsonProperty("mode_IVM")]
        internal ParticleSystemInheritVelocityModeC mode;
        
        /// <summary>
        /// This curve starts as a constant 1, unlike the zero curves of the other two classes. Its
        /// multiplier starts at 1.
        /// </summary>
        [SerializeField]
        [JsonProperty("curve_IVM")]
        internal MinMaxCurveC curve;
        
        [SerializeField]
        [JsonProperty("curveMultiplier_IVM")]
        internal FloatC curveMultiplier;

        /// <summary>
        /// Passes false as every wrapper's first argument. The neutral values here are mode
        /// Initial, a curve of constant 1 and a multiplier of 1.
        /// </summary>
        internal InheritVelocityModification()
        {
            enabled = new BoolC(false, false);
            mode = new ParticleSystemInheritVelocityModeC(false, ParticleSystemInheritVelocityMode.Initial);
            curve = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            curveMultiplier = new FloatC(false, 1f);
        }

        internal InheritVelocityModification(InheritVelocityModification other)
        {
            enabled = new BoolC(other.enabled);
            mode = new ParticleSystemInheritVelocityModeC(other.mode);
            curve = new MinMaxCurveC(other.curve);
            curveMultiplier = new FloatC(other.curveMultiplier);
        }

        /// <summary>
        /// Newtonsoft.Json constructor. The four parameters are matched by their _IVM keys and
        /// stored directly.
        /// </summary>
        [JsonConstructor]
        internal InheritVelocityModification(
            [JsonProperty("enabled_IVM")]
            BoolC enabled,
            [JsonProperty("mode_IVM")]
            ParticleSystemInheritVelocityModeC mode,
            [JsonProperty("curve_IVM")]
            MinMaxCurveC curve,
            [JsonProperty("curveMultiplier_IVM")]
            FloatC curveMultiplier)
        {
            this.enabled = enabled;
            this.mode = mode;
            this.curve = curve;
            this.curveMultiplier = curveMultiplier;
        }

        /// <summary>
        /// Writes the flagged fields onto particleSystem.inheritVelocity in the order enabled,
        /// mode, curve, multiplier, then returns true. An exception, including one caused by a null
        /// particleSystem, is logged and yields false.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                var inheritVelocity = particleSystem.inheritVelocity;

                if (enabled.Enabled)
                {
                    inheritVelocity.enabled = enabled.Value;
                }

                // Mode is written before the curve. A flagged curve is stored the same way
                // whichever mode was just set.
                if (mode.Enabled)
                {
                    inheritVelocity.mode = mode.Value;
                }

                if (curve.Enabled)
                {
                    inheritVelocity.curve = curve.Value;
                }
                
                if (curveMultiplier.Enabled)
                {
                    inheritVelocity.curveMultiplier = curveMultiplier.Value;
                }

                return true;
            }
            catch (Exception e)
            {
                // Logs the exception text and returns false. Earlier writes in this call are kept.
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Delegates to ParticleSystemModificationDebugLogger.ToString with the same false and 0
        /// arguments as the other two classes.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
