// Stands in for the WorldKit terrain asset (WorldKit.api.procedural.Layers.HydraulicErosion): droplet erosion computed on the CPU.
using System;

namespace WorldKit.api.procedural.Layers
{
    /// <summary>
    /// Each particle is a water droplet dropped at a random point. It runs downhill, picks up
    /// sediment where it speeds up and has spare capacity, drops it where it slows, climbs or
    /// carries more than it can hold, and evaporates a little on every step.
    /// </summary>
    public class HydraulicErosion : Layer
    {
        private const float Gravity = 4f;

        private readonly int particleCount;
        private readonly int maxLifetime;
        private readonly float inertia;
        private readonly float sedimentCapacityFactor;
        private readonly float minSedimentCapacity;
        private readonly float erodeSpeed;
        private readonly float evaporateSpeed;
        private readonly float depositSpeed;
        private readonly float startSpeed;
        private readonly float startWater;

        public HydraulicErosion(int particleCount, int maxLifetime, float inertia, float sedimentCapacityFactor,
            float minSedimentCapacity, float erodeSpeed, float evaporateSpeed, float depositSpeed,
            float startSpeed, float startWater)
        {
            this.particleCount = particleCount;
            this.maxLifetime = maxLifetime;
            this.inertia = inertia;
            this.sedimentCapacityFactor = sedimentCapacityFactor;
            this.minSedimentCapacity = minSedimentCapacity;
            this.erodeSpeed = erodeSpeed;
            this.evaporateSpeed = evaporateSpeed;
            this.depositSpeed = depositSpeed;
            this.startSpeed = startSpeed;
            this.startWater = startWater;
        }

        internal override void Apply(float[] map, int size)
        {
            // A fixed seed makes the same input erode the same way every time.
            var random = new Random(0);
            for (int p = 0; p < particleCount; p++)
            {
                float posX = (float)random.NextDouble() * (size - 1);
                float posY = (float)random.NextDouble() * (size - 1);
                float dirX = 0f, dirY = 0f;
                float speed = startSpeed;
                float water = startWater;
                float sediment = 0f;

                for (int life = 0; life < maxLifetime; life++)
                {
                    int nodeX = (int)posX, nodeY = (int)posY;
                    float cellX = posX - nodeX, cellY = posY - nodeY;

                    Sample(map, size, posX, posY, out float height, out float gradX, out float gradY);

                    dirX = dirX * inertia - gradX * (1f - inertia);
                    dirY = dirY * inertia - gradY * (1f - inertia);
                    float len = (float)Math.Sqrt(dirX * dirX + dirY * dirY);
                    if (len < 1e-9f)
                        break;
                    dirX /= len;
                    dirY /= len;
                    posX += dirX;
                    posY += dirY;

                    if (posX < 0 || posY < 0 || posX >= size - 1 || posY >= size - 1)
                        break;

                    Sample(map, size, posX, posY, out float newHeight, out _, out _);
                    float deltaHeight = newHeight - height;

                    float capacity = Math.Max(-deltaHeight * speed * water * sedimentCapacityFactor, minSedimentCapacity);

                    if (sediment > capacity || deltaHeight > 0)
                    {
                        // Uphill the droplet fills the pit behind it; otherwise it drops a share
                        // of what it carries beyond its capacity.
                        float deposit = deltaHeight > 0 ? Math.Min(deltaHeight, sediment) : (sediment - capacity) * depositSpeed;
                        sediment -= deposit;
                        AddBilinear(map, size, nodeX, nodeY, cellX, cellY, deposit);
                    }
                    else
                    {
                        // It never digs deeper than the drop it just made.
                        float erode = Math.Min((capacity - sediment) * erodeSpeed, -deltaHeight);
                        float taken = TakeBilinear(map, size, nodeX, nodeY, cellX, cellY, erode);
                        sediment += taken;
                    }

                    speed = (float)Math.Sqrt(Math.Max(0f, speed * speed + -deltaHeight * Gravity));
                    water *= 1f - evaporateSpeed;
                    if (water <= 1e-6f)
                        break;
                }
            }
        }

        private static void Sample(float[] map, int size, float x, float y, out float height, out float gradX, out float gradY)
        {
            int ix = Math.Min((int)x, size - 2), iy = Math.Min((int)y, size - 2);
            float fx = x - ix, fy = y - iy;
            int i = iy * size + ix;
            float nw = map[i], ne = map[i + 1], sw = map[i + size], se = map[i + size + 1];
            gradX = (ne - nw) * (1 - fy) + (se - sw) * fy;
            gradY = (sw - nw) * (1 - fx) + (se - ne) * fx;
            height = nw * (1 - fx) * (1 - fy) + ne * fx * (1 - fy) + sw * (1 - fx) * fy + se * fx * fy;
        }

        private static void AddBilinear(float[] map, int size, int x, int y, float fx, float fy, float amount)
        {
            int i = y * size + x;
            map[i] += amount * (1 - fx) * (1 - fy);
            map[i + 1] += amount * fx * (1 - fy);
            map[i + size] += amount * (1 - fx) * fy;
            map[i + size + 1] += amount * fx * fy;
        }

        // Takes up to the amount from the four corners by their weights, never below zero; returns
        // what was taken.
        private static float TakeBilinear(float[] map, int size, int x, int y, float fx, float fy, float amount)
        {
            int i = y * size + x;
            float taken = 0f;
            taken += Take(map, i, amount * (1 - fx) * (1 - fy));
            taken += Take(map, i + 1, amount * fx * (1 - fy));
            taken += Take(map, i + size, amount * (1 - fx) * fy);
            taken += Take(map, i + size + 1, amount * fx * fy);
            return taken;
        }

        private static float Take(float[] map, int i, float amount)
        {
            float t = Math.Min(amount, map[i]);
            if (t <= 0f) return 0f;
            map[i] -= t;
            return t;
        }
    }
}
