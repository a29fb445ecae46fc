// Stand-in for the Unity host: renderers hold their materials and give bounds; nothing is drawn.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] SharedMaterials = new Material[0];
        private Bounds? LocalBounds;

        private bool Enabled = true;
        public bool enabled { get => Enabled; set => Enabled = value; }

        private ShadowCastingMode ShadowCastingMode = ShadowCastingMode.On;
        public ShadowCastingMode shadowCastingMode { get => ShadowCastingMode; set => ShadowCastingMode = value; }

        private bool ReceiveShadows = true;
        public bool receiveShadows { get => ReceiveShadows; set => ReceiveShadows = value; }

        private int SortingOrder;
        public int sortingOrder { get => SortingOrder; set => SortingOrder = value; }

        private string SortingLayerName = "Default";
        public string sortingLayerName { get => SortingLayerName; set => SortingLayerName = value; }

        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => SharedMaterials.Length > 0 ? SharedMaterials[0] : null;
            set { if (SharedMaterials.Length == 0) SharedMaterials = new Material[1]; SharedMaterials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])SharedMaterials.Clone(); set => SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }

        // Like Unity: reading material(s) gives this renderer its own copies.
        public Material material
        {
            get { Own(0); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { for (int i = 0; i < SharedMaterials.Length; i++) Own(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        private void Own(int i)
        {
            if (i >= SharedMaterials.Length || SharedMaterials[i] == null || ReferenceEquals(SharedMaterials[i]._owner, this)) return;
            SharedMaterials[i] = new Material(SharedMaterials[i]) { _owner = this };
        }

        // Bounds in the renderer's own space: from its mesh, unless set.
        public Bounds localBounds { get => LocalBounds ?? MeshLocalBounds(); set => LocalBounds = value; }

        // Bounds in world space: the local bounds' corners through the transform.
        public Bounds bounds => ToWorld(transform, localBounds);

        internal virtual Bounds MeshLocalBounds()
        {
            var filter = GetComponent<MeshFilter>();
            return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : default;
        }

        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            var m = t.localToWorldMatrix;
            var b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        private Mesh SharedMesh;
        public Mesh sharedMesh { get => SharedMesh; set => SharedMesh = value; }

        private Transform[] Bones = new Transform[0];
        public Transform[] bones { get => Bones; set => Bones = value; }

        private Transform RootBone;
        public Transform rootBone { get => RootBone; set => RootBone = value; }

        internal override Bounds MeshLocalBounds() => sharedMesh != null ? sharedMesh.bounds : default;
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite Sprite;
        public Sprite sprite { get => Sprite; set => Sprite = value; }

        private Color Color = Color.white;
        public Color color { get => Color; set => Color = value; }

        private SpriteMaskInteraction MaskInteraction;
        public SpriteMaskInteraction maskInteraction { get => MaskInteraction; set => MaskInteraction = value; }

        internal override Bounds MeshLocalBounds() => sprite != null ? sprite.bounds : default;
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
}
