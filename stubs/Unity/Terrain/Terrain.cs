// A plain stand-in for the Unity host: the Terrain component, which holds its TerrainData; drawing is not done.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        private static readonly List<Terrain> all = new List<Terrain>();

        public Terrain()
        {
            lock (all)
                all.Add(this);
        }

        public TerrainData terrainData { get; set; }

        public Material materialTemplate { get; set; }

        /// <summary>The enabled terrains on active objects that are not destroyed.</summary>
        public static Terrain[] activeTerrains
        {
            get
            {
                lock (all)
                {
                    all.RemoveAll(t => t == null);
                    return all.FindAll(t => t.enabled && t.gameObject != null && t.gameObject.activeInHierarchy).ToArray();
                }
            }
        }

        public static Terrain activeTerrain
        {
            get
            {
                var terrains = activeTerrains;
                return terrains.Length > 0 ? terrains[0] : null;
            }
        }

        public Vector3 GetPosition() => transform.position;

        /// <summary>World height of the terrain surface under a world position.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null)
                return 0f;
            Vector3 origin = GetPosition();
            Vector3 size = terrainData.size;
            float u = size.x > 0 ? (worldPosition.x - origin.x) / size.x : 0f;
            float v = size.z > 0 ? (worldPosition.z - origin.z) / size.z : 0f;
            return terrainData.GetInterpolatedHeight(u, v);
        }

        public void Flush()
        {
        }
    }
}
