// A plain stand-in for the Unity host: the Terrain component, which holds its TerrainData; drawing is not done.
using System.Linq;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        // Named as the properties, so the plug-in's reflection over component members lists each once.
        private TerrainData TerrainData;
        private Material MaterialTemplate;

        public TerrainData terrainData { get => TerrainData; set => TerrainData = value; }

        public Material materialTemplate { get => MaterialTemplate; set => MaterialTemplate = value; }

        /// <summary>The enabled terrains on active objects that are not destroyed.</summary>
        public static Terrain[] activeTerrains =>
            LiveObjects().OfType<Terrain>().Where(t => t.enabled && t.gameObject != null && t.gameObject.activeInHierarchy).ToArray();

        public Vector3 GetPosition() => transform.position;

        public void Flush()
        {
        }
    }
}
