// A plain stand-in for the Unity host: the particle system's value types (curves, gradients, bursts).
namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant,
        Curve,
        TwoCurves,
        TwoConstants
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient,
        TwoColors,
        TwoGradients,
        RandomColor
    }

    public sealed partial class ParticleSystem
    {
        /// <summary>A constant, a range of two constants, a curve or a range of two curves. One
        /// scalar is the constant, the range's maximum and the curves' multiplier, and one curve is
        /// both curve and curveMax, so a module's "...Multiplier" reads and writes that scalar.</summary>
        public struct MinMaxCurve
        {
            private float _scalar;
            private AnimationCurve _curve;

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public AnimationCurve curveMin { get; set; }
            public float constant { get => _scalar; set => _scalar = value; }
            public float constantMax { get => _scalar; set => _scalar = value; }
            public float curveMultiplier { get => _scalar; set => _scalar = value; }
            public AnimationCurve curve { get => _curve; set => _curve = value; }
            public AnimationCurve curveMax { get => _curve; set => _curve = value; }

            public MinMaxCurve(float constant) : this()
            {
                mode = ParticleSystemCurveMode.Constant;
                this.constant = constant;
            }

            public MinMaxCurve(float min, float max) : this()
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this()
            {
                mode = ParticleSystemCurveMode.Curve;
                curveMultiplier = multiplier;
                this.curve = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this()
            {
                mode = ParticleSystemCurveMode.TwoCurves;
                curveMultiplier = multiplier;
                curveMin = min;
                curveMax = max;
            }

            /// <summary>The value at a normalised time, halfway between min and max for the two
            /// range modes.</summary>
            public float Evaluate(float time)
            {
                const float lerpFactor = 0.5f;
                switch (mode)
                {
                    case ParticleSystemCurveMode.Constant:
                        return constant;
                    case ParticleSystemCurveMode.TwoConstants:
                        return constantMin + (constantMax - constantMin) * lerpFactor;
                    case ParticleSystemCurveMode.Curve:
                        return curveMultiplier * (curve?.Evaluate(time) ?? 0f);
                    default:
                        float min = curveMin?.Evaluate(time) ?? 0f;
                        float max = curveMax?.Evaluate(time) ?? 0f;
                        return curveMultiplier * (min + (max - min) * lerpFactor);
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A colour, two colours, a gradient, two gradients or a random colour from a
        /// gradient.</summary>
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradient;
            public Gradient gradientMin;
            public Gradient gradientMax;

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public short minCount;
            public short maxCount;
            public int cycleCount;
            public float repeatInterval;
            public float probability;
        }
    }
}
