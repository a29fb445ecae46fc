// Stands in for the WorldKit terrain asset (WorldKit.api.procedural.Layers): the base of the layers a HeightMapBuilder runs.
namespace WorldKit.api.procedural.Layers
{
    public abstract class Layer
    {
        /// <summary>Changes a square, row-major height map of the given side in place.</summary>
        internal abstract void Apply(float[] heights, int resolution);
    }
}
