/*
 * Holds optional overrides for a Unity particle system's custom data module and writes them onto a
 * live ParticleSystem. CustomDataModification carries the module's enabled flag plus one
 * CustomDataStreamModification per stream. Its Apply fetches the module and passes it to each
 * stream's Apply together with the Custom1 or Custom2 stream id. Every setting is a wrapper whose
 * Enabled flag decides whether its Value is written, so a setting that is not enabled leaves the
 * particle system as it was. Objects can be built with defaults, deep-copied, or filled by
 * Newtonsoft.Json from the _CDM keys.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    [Serializable]
    internal class CustomDataModification
    {
        [JsonProperty("enabled_CDM")]
        [SerializeField] internal BoolC enabled;
        [JsonProperty("custom1_CDM")]
        [SerializeField] internal CustomDataStreamModification custom1;
        [JsonProperty("custom2_CDM")]
        [SerializeField] internal CustomDataStreamModification custom2;
        /// <summary>
        /// Both streams are created here, so a default instance gives Apply a non-null stream for
        /// Custom1 and Custom2.
        /// </summary>
        internal CustomDataModification()
        {
            enabled = new BoolC(false, false);
            custom1 = new CustomDataStreamModification();
            custom2 = new CustomDataStreamModification();
        }
        /// <summary>
        /// Deep copy: each wrapper is rebuilt through its own copy constructor, so editing the copy
        /// leaves other untouched. A null stream in other stays null in the copy.
        /// </summary>
        internal CustomDataModification(CustomDataModification other)
        {
            enabled = new BoolC(other.enabled);
            custom1 = other.custom1 != null ? new CustomDataStreamModification(other.custom1) : null;
            custom2 = other.custom2 != null ? new CustomDataStreamModification(other.custom2) : null;
        }
        /// <summary>
        /// Newtonsoft.Json passes the _CDM values through as given, with no defaults filled in. A
        /// key absent from the JSON therefore leaves its field null.
        /// </summary>
        [JsonConstructor]
        internal CustomDataModification(
            [JsonProperty("enabled_CDM")] BoolC enabled,
            [JsonProperty("custom1_CDM")] CustomDataStreamModification custom1,
            [JsonProperty("custom2_CDM")] CustomDataStreamModification custom2)
        {
            this.enabled = enabled;
            this.custom1 = custom1;
            this.custom2 = custom2;
        }
        /// <summary>
        /// Returns true when every enabled setting was written and false when anything threw.
        /// Settings written before the exception stay applied, because nothing is rolled back.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // The module is a struct, but Unity's module setters write through to the particle
                // system, so the struct is never assigned back.
                ParticleSystem.CustomDataModule customData = particleSystem.customData;

                if (enabled.Enabled)
                {
                    customData.enabled = enabled.Value;
                }

                // A null stream is skipped. The streams' bool results are ignored, so a failure
                // inside custom1 is logged there, custom2 is still applied, and this method still
                // returns true.
                if (custom1 != null)
                {
                    custom1.Apply(customData, ParticleSystemCustomData.Custom1);
                }

                if (custom2 != null)
                {
                    custom2.Apply(customData, ParticleSystemCustomData.Custom2);
                }

                return true;
            }
            catch (Exception e)
            {
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
    [Serializable]
    internal class CustomDataStreamModification
    {
        [JsonProperty("mode_CDM")]
        [SerializeField] internal ParticleSystemCustomDataModeC mode;
        [JsonProperty("vectorComponentCount_CDM")]
        [SerializeField] internal IntValue vectorComponentCount;
        [JsonProperty("x_CDM")]
        [SerializeField] internal MinMaxCurveC x;
        [JsonProperty("y_CDM")]
        [SerializeField] internal MinMaxCurveC y;
        [JsonProperty("z_CDM")]
        [SerializeField] internal MinMaxCurveC z;
        [JsonProperty("w_CDM")]
        [SerializeField] internal MinMaxCurveC w;
        [JsonProperty("color_CDM")]
        [SerializeField] internal MinMaxGradientC color;
        /// <summary>
        /// The defaults describe a disabled stream with four vector components, zero curves and a
        /// white color.
        /// </summary>
        internal CustomDataStreamModification()
        {
            mode = new ParticleSystemCustomDataModeC(false, ParticleSystemCustomDataMode.Disabled);
            vectorComponentCount = new IntValue(false, 4);
            x = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0));
            y = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0));
            z = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0));
            w = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0));
            color = new MinMaxGradientC(false, new ParticleSystem.MinMaxGradient(Color.white));
        }
        internal CustomDataStreamModification(CustomDataStreamModification other)
        {
            mode = new ParticleSystemCustomDataModeC(other.mode);
            vectorComponentCount = new IntValue(other.vectorComponentCount);
            x = new MinMaxCurveC(other.x);
            y = new MinMaxCurveC(other.y);
            z = new MinMaxCurveC(other.z);
            w = new MinMaxCurveC(other.w);
            color = new MinMaxGradientC(other.color);
        }
        [JsonConstructor]
        internal CustomDataStreamModification(
            [JsonProperty("mode_CDM")] ParticleSystemCustomDataModeC mode,
            [JsonProperty("vectorComponentCount_CDM")] IntValue vectorComponentCount,
            [JsonProperty("x_CDM")] MinMaxCurveC x,
            [JsonProperty("y_CDM")] MinMaxCurveC y,
            [JsonProperty("z_CDM")] MinMaxCurveC z,
            [JsonProperty("w_CDM")] MinMaxCurveC w,
            [JsonProperty("color_CDM")] MinMaxGradientC color)
        {
            this.mode = mode;
            this.vectorComponentCount = vectorComponentCount;
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
            this.color = color;
        }
        /// <summary>
        /// Writes one stream's settings into the given module, so the same instance can target
        /// either Custom1 or Custom2 through stream. The true/false result and the partial writes
        /// behave as in the parent Apply.
        /// </summary>
        internal bool Apply(ParticleSystem.CustomDataModule customData, ParticleSystemCustomData stream)
        {
            try
            {
                if (mode.Enabled)
                {
                    customData.SetMode(stream, mode.Value);
                }
                if (vectorComponentCount.Enabled)
                {
                    customData.SetVectorComponentCount(stream, vectorComponentCount.Value);
                }
                // Indices 0 to 3 select the x, y, z and w components; for example, w.Value goes to
                // component 3. Each component is written whether or not vectorComponentCount was
                // changed above.
                if (x.Enabled)
                {
                    customData.SetVector(stream, 0, x.Value);
                }
                if (y.Enabled)
                {
                    customData.SetVector(stream, 1, y.Value);
                }
                if (z.Enabled)
                {
                    customData.SetVector(stream, 2, z.Value);
                }
                if (w.Enabled)
                {
                    customData.SetVector(stream, 3, w.Value);
                }
                if (color.Enabled)
                {
                    customData.SetColor(stream, color.Value);
                }
                return true;
            }
            catch (Exception e)
            {
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
