// Stands in for the WorldKit terrain asset (WorldKit.api.procedural.Builders.HeightMapBuilder): layers run on the CPU over a flat height array; the compute shader is only carried.
using System;
using UnityEngine;
using WorldKit.api.procedural.Layers;

namespace WorldKit.api.procedural.Builders
{
    public class HeightMapBuilder
    {
        private readonly ComputeShader shader;
        private float[] heights;
        private readonly int resolution;

        /// <summary>
        /// Takes a square height map as a flat row-major array; the side is the square root of
        /// its length.
        /// </summary>
        public HeightMapBuilder(ComputeShader shader, float[] heights)
        {
            this.shader = shader;
            this.heights = heights != null ? (float[])heights.Clone() : Array.Empty<float>();
            resolution = (int)Math.Round(Math.Sqrt(this.heights.Length));
        }

        /// <summary>Runs the layer over the current heights and returns this builder.</summary>
        public T AddLayer<T>(Layer layer) where T : HeightMapBuilder
        {
            if (layer != null && heights.Length > 0 && resolution > 1)
                layer.Apply(heights, resolution);
            return (T)this;
        }

        /// <summary>A copy of the current heights.</summary>
        public float[] HeightMap()
        {
            return (float[])heights.Clone();
        }

        /// <summary>Drops the working data.</summary>
        public void Release()
        {
            heights = Array.Empty<float>();
        }
    }
}
