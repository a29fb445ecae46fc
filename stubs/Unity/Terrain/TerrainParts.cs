// A plain stand-in for the Unity host: the terrain's collider, splat layer, tree prototype and tree instance.
namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
        // Named as the property, so the plug-in's reflection over component members lists it once.
        private TerrainData TerrainData;

        public TerrainData terrainData { get => TerrainData; set => TerrainData = value; }

        // Queries test against the box of the terrain's data.
        internal override Bounds LocalBounds() => TerrainData != null ? TerrainData.bounds : default;
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Texture2D normalMapTexture { get; set; }
    }

    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
    }

    public struct TreeInstance
    {
        /// <summary>Position on the terrain, each axis normalized to 0..1.</summary>
        public Vector3 position { get; set; }
        public float widthScale { get; set; }
        public float heightScale { get; set; }
        public float rotation { get; set; }
        public int prototypeIndex { get; set; }
    }
}
