// A plain stand-in for the Unity host: terrain data with real height, alphamap and tree arrays.
using System;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        private int heightRes = 513;
        private float[,] heights = new float[513, 513];
        private Vector3 terrainSize = new Vector3(1000f, 600f, 1000f);
        private int alphaRes = 512;
        private TerrainLayer[] layers = Array.Empty<TerrainLayer>();
        private float[,,] alphas = new float[512, 512, 0];

        /// <summary>Samples per side of the height map, kept to 2^n + 1 between 33 and 4097; a change clears the heights.</summary>
        public int heightmapResolution
        {
            get => heightRes;
            set
            {
                int res = 33;
                while (res < 4097 && res < value)
                    res = (res - 1) * 2 + 1;
                if (res == heightRes)
                    return;
                heightRes = res;
                heights = new float[res, res];
            }
        }

        /// <summary>Width (x), height (y) and length (z) in world units.</summary>
        public Vector3 size
        {
            get => terrainSize;
            set => terrainSize = value;
        }

        public Bounds bounds => new Bounds(terrainSize * 0.5f, terrainSize);

        /// <summary>Heights in 0..1 of a block, indexed [y, x].</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            CheckBlock(xBase, yBase, width, height, heightRes, heightRes);
            var result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = heights[yBase + y, xBase + x];
            return result;
        }

        /// <summary>Writes a block of heights indexed [y, x], each clamped to 0..1.</summary>
        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));
            int h = values.GetLength(0), w = values.GetLength(1);
            CheckBlock(xBase, yBase, w, h, heightRes, heightRes);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    heights[yBase + y, xBase + x] = Math.Clamp(values[y, x], 0f, 1f);
        }

        /// <summary>World height above the terrain's base at normalized (0..1) coordinates, interpolated.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Math.Clamp(x, 0f, 1f) * (heightRes - 1);
            float fy = Math.Clamp(y, 0f, 1f) * (heightRes - 1);
            int x0 = Math.Min((int)fx, heightRes - 2), y0 = Math.Min((int)fy, heightRes - 2);
            float tx = fx - x0, ty = fy - y0;
            float a = heights[y0, x0] + (heights[y0, x0 + 1] - heights[y0, x0]) * tx;
            float b = heights[y0 + 1, x0] + (heights[y0 + 1, x0 + 1] - heights[y0 + 1, x0]) * tx;
            return (a + (b - a) * ty) * terrainSize.y;
        }

        /// <summary>Slope in degrees (0 flat, 90 vertical) at normalized (0..1) coordinates.</summary>
        public float GetSteepness(float x, float y)
        {
            float stepX = 1f / (heightRes - 1), stepY = 1f / (heightRes - 1);
            float dx = (GetInterpolatedHeight(x + stepX, y) - GetInterpolatedHeight(x - stepX, y)) / (2f * stepX * terrainSize.x);
            float dz = (GetInterpolatedHeight(x, y + stepY) - GetInterpolatedHeight(x, y - stepY)) / (2f * stepY * terrainSize.z);
            return (float)(Math.Atan(Math.Sqrt(dx * dx + dz * dz)) * 180.0 / Math.PI);
        }

        /// <summary>Samples per side of the splat maps, a power of two between 16 and 4096; a change resets the maps.</summary>
        public int alphamapResolution
        {
            get => alphaRes;
            set
            {
                int res = 16;
                while (res < 4096 && res < value)
                    res *= 2;
                if (res == alphaRes)
                    return;
                alphaRes = res;
                alphas = NewAlphamaps(res, layers.Length);
            }
        }

        public int alphamapLayers => layers.Length;

        /// <summary>
        /// The splat layers. Maps of layers that stay keep their weights; a terrain that had no
        /// layer starts fully painted with the first one.
        /// </summary>
        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])layers.Clone();
            set
            {
                var next = value != null ? (TerrainLayer[])value.Clone() : Array.Empty<TerrainLayer>();
                if (next.Length != layers.Length)
                {
                    var maps = layers.Length == 0 ? NewAlphamaps(alphaRes, next.Length) : new float[alphaRes, alphaRes, next.Length];
                    int keep = Math.Min(layers.Length, next.Length);
                    for (int y = 0; y < alphaRes; y++)
                        for (int x = 0; x < alphaRes; x++)
                            for (int k = 0; k < keep; k++)
                                maps[y, x, k] = alphas[y, x, k];
                    alphas = maps;
                }
                layers = next;
            }
        }

        /// <summary>Splat weights of a block, indexed [y, x, layer].</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            CheckBlock(x, y, width, height, alphaRes, alphaRes);
            int l = layers.Length;
            var result = new float[height, width, l];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int k = 0; k < l; k++)
                        result[j, i, k] = alphas[y + j, x + i, k];
            return result;
        }

        /// <summary>Writes splat weights indexed [y, x, layer]; the layer count must match alphamapLayers.</summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));
            int h = map.GetLength(0), w = map.GetLength(1), l = map.GetLength(2);
            if (l != layers.Length)
                throw new ArgumentException("The alphamap holds " + l + " layers, the terrain " + layers.Length + ".");
            CheckBlock(x, y, w, h, alphaRes, alphaRes);
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    for (int k = 0; k < l; k++)
                        alphas[y + j, x + i, k] = map[j, i, k];
        }

        public TreePrototype[] treePrototypes { get; set; } = Array.Empty<TreePrototype>();

        private TreeInstance[] trees = Array.Empty<TreeInstance>();

        public TreeInstance[] treeInstances
        {
            get => (TreeInstance[])trees.Clone();
            set => trees = value != null ? (TreeInstance[])value.Clone() : Array.Empty<TreeInstance>();
        }

        private static float[,,] NewAlphamaps(int res, int layerCount)
        {
            var maps = new float[res, res, layerCount];
            if (layerCount > 0)
                for (int y = 0; y < res; y++)
                    for (int x = 0; x < res; x++)
                        maps[y, x, 0] = 1f;
            return maps;
        }

        private static void CheckBlock(int x, int y, int w, int h, int maxW, int maxH)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > maxW || y + h > maxH)
                throw new ArgumentException("The block (" + x + ", " + y + ", " + w + " x " + h + ") lies outside the " + maxW + " x " + maxH + " map.");
        }
    }
}
