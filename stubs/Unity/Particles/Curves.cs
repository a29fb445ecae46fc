// A plain stand-in for the Unity host: animation curves and colour gradients, evaluated for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    /// <summary>Keys kept sorted by time; Evaluate is Hermite between keys with their tangents,
    /// a step where a tangent is infinite, and holds the end values outside the keys.</summary>
    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => _keys.ToArray();
            set
            {
                _keys.Clear();
                if (value != null)
                {
                    _keys.AddRange(value);
                }
                _keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => _keys.Count;

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        /// <summary>Returns the index of the new key, or -1 when a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < _keys.Count && _keys[i].time < key.time)
            {
                i++;
            }
            if (i < _keys.Count && _keys[i].time == key.time)
            {
                return -1;
            }
            _keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            Keyframe last = _keys[_keys.Count - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = _keys[i - 1];
            Keyframe k1 = _keys[i];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value
                   + (s3 - 2f * s2 + s) * dt * k0.outTangent
                   + (-2f * s3 + 3f * s2) * k1.value
                   + (s3 - s2) * dt * k1.inTangent;
        }
    }

    public enum GradientMode
    {
        Blend,
        Fixed
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys, each sorted by time; Evaluate blends (or, in Fixed mode,
    /// takes the next key) per channel. A new gradient is opaque white.</summary>
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(new Color(1f, 1f, 1f, 1f), 0f), new GradientColorKey(new Color(1f, 1f, 1f, 1f), 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => _colorKeys = Sorted(value, k => k.time);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = Sorted(value, k => k.time);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            float r = Channel(_colorKeys, k => k.time, k => k.color.r, time);
            float g = Channel(_colorKeys, k => k.time, k => k.color.g, time);
            float b = Channel(_colorKeys, k => k.time, k => k.color.b, time);
            float a = Channel(_alphaKeys, k => k.time, k => k.alpha, time);
            return new Color(r, g, b, a);
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
        {
            T[] copy = keys == null ? new T[0] : (T[])keys.Clone();
            Array.Sort(copy, (x, y) => timeOf(x).CompareTo(timeOf(y)));
            return copy;
        }

        private float Channel<T>(T[] keys, Func<T, float> timeOf, Func<T, float> valueOf, float time)
        {
            if (keys.Length == 0)
            {
                return 1f;
            }
            if (time <= timeOf(keys[0]))
            {
                return valueOf(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= timeOf(keys[i]))
                {
                    if (mode == GradientMode.Fixed)
                    {
                        return valueOf(keys[i]);
                    }
                    float t0 = timeOf(keys[i - 1]);
                    float span = timeOf(keys[i]) - t0;
                    float s = span > 0f ? (time - t0) / span : 1f;
                    return valueOf(keys[i - 1]) + (valueOf(keys[i]) - valueOf(keys[i - 1])) * s;
                }
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}
