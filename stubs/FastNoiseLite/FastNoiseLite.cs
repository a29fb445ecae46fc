// Stands in for the FastNoiseLite library (class FastNoiseLite): seeded 2-D noise with fractal layering, own code written from its callers.
using System;

public class FastNoiseLite
{
    public enum NoiseType
    {
        OpenSimplex2,
        OpenSimplex2S,
        Cellular,
        Perlin,
        ValueCubic,
        Value
    }

    public enum FractalType
    {
        None,
        FBm,
        Ridged,
        PingPong
    }

    public enum RotationType3D
    {
        None
    }

    private int seed;
    private NoiseType noiseType = NoiseType.OpenSimplex2;
    private FractalType fractalType = FractalType.None;
    private float frequency = 0.01f;
    private int octaves = 3;
    private float lacunarity = 2f;
    private float gain = 0.5f;
    private float weightedStrength;
    private float pingPongStrength = 2f;
    private float fractalBounding = 1f / 1.75f;

    public FastNoiseLite(int seed = 1337)
    {
        this.seed = seed;
        UpdateBounding();
    }

    public void SetNoiseType(NoiseType value) => noiseType = value;
    public void SetFrequency(float value) => frequency = value;
    public void SetFractalType(FractalType value) => fractalType = value;
    public void SetFractalOctaves(int value) { octaves = Math.Max(1, value); UpdateBounding(); }
    public void SetFractalLacunarity(float value) => lacunarity = value;
    public void SetFractalGain(float value) { gain = value; UpdateBounding(); }
    public void SetFractalWeightedStrength(float value) => weightedStrength = value;
    public void SetFractalPingPongStrength(float value) => pingPongStrength = value;

    /// <summary>Noise at (x, y), scaled by the frequency, roughly in -1..1.</summary>
    public float GetNoise(float x, float y)
    {
        x *= frequency;
        y *= frequency;
        switch (fractalType)
        {
            case FractalType.FBm: return Fractal(x, y, 0);
            case FractalType.Ridged: return Fractal(x, y, 1);
            case FractalType.PingPong: return Fractal(x, y, 2);
            default: return Single(seed, x, y);
        }
    }

    // The sum of the octave amplitudes is brought back to 1 so the fractal stays in -1..1.
    private void UpdateBounding()
    {
        float amp = gain, total = 1f;
        for (int i = 1; i < octaves; i++)
        {
            total += amp;
            amp *= gain;
        }
        fractalBounding = 1f / total;
    }

    private float Fractal(float x, float y, int kind)
    {
        int s = seed;
        float sum = 0f;
        float amp = fractalBounding;
        for (int i = 0; i < octaves; i++)
        {
            float n = Single(s++, x, y);
            if (kind == 1)
            {
                // Ridges where the base noise crosses zero.
                n = 1f - Math.Abs(n) * 2f;
                sum += n * amp;
                amp *= Lerp(1f, (n + 1f) * 0.5f, weightedStrength);
            }
            else if (kind == 2)
            {
                n = PingPongWave((n + 1f) * pingPongStrength);
                sum += (n - 0.5f) * 2f * amp;
                amp *= Lerp(1f, n, weightedStrength);
            }
            else
            {
                sum += n * amp;
                amp *= Lerp(1f, Math.Min(n + 1f, 2f) * 0.5f, weightedStrength);
            }
            x *= lacunarity;
            y *= lacunarity;
            amp *= gain;
        }
        return sum;
    }

    private static float PingPongWave(float t)
    {
        t -= (int)(t * 0.5f) * 2f;
        return t < 1f ? t : 2f - t;
    }

    private float Single(int s, float x, float y)
    {
        switch (noiseType)
        {
            case NoiseType.OpenSimplex2: return Simplex(s, x, y, 0.5f, 75f);
            case NoiseType.OpenSimplex2S: return Simplex(s, x, y, 2f / 3f, 18.25f);
            case NoiseType.Cellular: return Cellular(s, x, y);
            case NoiseType.Perlin: return Perlin(s, x, y);
            case NoiseType.ValueCubic: return ValueCubic(s, x, y);
            default: return Value(s, x, y);
        }
    }

    #region Lattice helpers

    private static int Hash(int s, int x, int y)
    {
        unchecked
        {
            int h = s ^ (x * 501125321) ^ (y * 1136930381);
            h *= 0x27d4eb2d;
            h ^= h >> 15;
            h *= 0x2c1b3c6d;
            h ^= h >> 12;
            return h;
        }
    }

    // A lattice value in -1..1.
    private static float ValueAt(int s, int x, int y)
    {
        return (Hash(s, x, y) & 0xFFFF) / 32767.5f - 1f;
    }

    private static int FastFloor(float f) => f >= 0 ? (int)f : (int)f - 1;
    private static float Lerp(float a, float b, float t) => a + (b - a) * t;
    private static float Quintic(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

    private static float Cubic(float a, float b, float c, float d, float t)
    {
        float p = (d - c) - (a - b);
        return t * t * t * p + t * t * ((a - b) - p) + t * (c - a) + b;
    }

    #endregion

    #region Noise kinds

    private static float Value(int s, float x, float y)
    {
        int x0 = FastFloor(x), y0 = FastFloor(y);
        float tx = Quintic(x - x0), ty = Quintic(y - y0);
        float a = Lerp(ValueAt(s, x0, y0), ValueAt(s, x0 + 1, y0), tx);
        float b = Lerp(ValueAt(s, x0, y0 + 1), ValueAt(s, x0 + 1, y0 + 1), tx);
        return Lerp(a, b, ty);
    }

    private static float ValueCubic(int s, float x, float y)
    {
        int x1 = FastFloor(x), y1 = FastFloor(y);
        float tx = x - x1, ty = y - y1;
        float Row(int yy) => Cubic(ValueAt(s, x1 - 1, yy), ValueAt(s, x1, yy), ValueAt(s, x1 + 1, yy), ValueAt(s, x1 + 2, yy), tx);
        // A bicubic of values in -1..1 can overshoot; scaled back toward that range.
        float v = Cubic(Row(y1 - 1), Row(y1), Row(y1 + 1), Row(y1 + 2), ty) * (1f / 1.5f);
        return Math.Clamp(v, -1f, 1f);
    }

    private static float Gradient(int s, int x, int y, float dx, float dy)
    {
        // Eight directions around the circle.
        int h = Hash(s, x, y) & 7;
        const float d = 0.70710678f;
        switch (h)
        {
            case 0: return dx;
            case 1: return -dx;
            case 2: return dy;
            case 3: return -dy;
            case 4: return (dx + dy) * d;
            case 5: return (-dx + dy) * d;
            case 6: return (dx - dy) * d;
            default: return (-dx - dy) * d;
        }
    }

    private static float Perlin(int s, float x, float y)
    {
        int x0 = FastFloor(x), y0 = FastFloor(y);
        float fx = x - x0, fy = y - y0;
        float tx = Quintic(fx), ty = Quintic(fy);
        float a = Lerp(Gradient(s, x0, y0, fx, fy), Gradient(s, x0 + 1, y0, fx - 1, fy), tx);
        float b = Lerp(Gradient(s, x0, y0 + 1, fx, fy - 1), Gradient(s, x0 + 1, y0 + 1, fx - 1, fy - 1), tx);
        // The largest value gradient noise reaches in 2-D is about 1/sqrt(2).
        return Math.Clamp(Lerp(a, b, ty) * 1.4142135f, -1f, 1f);
    }

    /// <summary>
    /// Noise on a triangular (simplex) lattice: each corner within the radius adds its gradient,
    /// faded by (r^2 - d^2)^4. The wider radius gives the smoother variant.
    /// </summary>
    private static float Simplex(int s, float x, float y, float radiusSq, float scale)
    {
        const float F2 = 0.36602540378f; // (sqrt(3) - 1) / 2
        const float G2 = 0.2113248654f;  // (3 - sqrt(3)) / 6
        float skew = (x + y) * F2;
        int i = FastFloor(x + skew), j = FastFloor(y + skew);
        float sum = 0f;
        // With the wider radius the neighbouring cells reach the point too.
        int reach = radiusSq > 0.5f ? 1 : 0;
        for (int cj = j - reach; cj <= j + 1 + reach; cj++)
        {
            for (int ci = i - reach; ci <= i + 1 + reach; ci++)
            {
                float unskew = (ci + cj) * G2;
                float dx = x - (ci - unskew);
                float dy = y - (cj - unskew);
                float t = radiusSq - dx * dx - dy * dy;
                if (t <= 0f) continue;
                t *= t;
                sum += t * t * Gradient(s, ci, cj, dx, dy);
            }
        }
        return Math.Clamp(sum * scale, -1f, 1f);
    }

    /// <summary>
    /// Distance to the nearest of one jittered point per cell, mapped so a point on a feature is
    /// -1 and a point far from every feature approaches 1.
    /// </summary>
    private static float Cellular(int s, float x, float y)
    {
        int xr = FastFloor(x + 0.5f), yr = FastFloor(y + 0.5f);
        float best = float.MaxValue;
        for (int cy = yr - 1; cy <= yr + 1; cy++)
        {
            for (int cx = xr - 1; cx <= xr + 1; cx++)
            {
                int h = Hash(s, cx, cy);
                float jx = ((h & 0x3FF) / 1023f - 0.5f) * 0.86f;
                float jy = (((h >> 10) & 0x3FF) / 1023f - 0.5f) * 0.86f;
                float dx = cx + jx - x;
                float dy = cy + jy - y;
                float d = dx * dx + dy * dy;
                if (d < best) best = d;
            }
        }
        return Math.Clamp((float)Math.Sqrt(best) * 2f - 1f, -1f, 1f);
    }

    #endregion
}
