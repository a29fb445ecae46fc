// Stand-in for the Unity host: renderers hold their materials and give bounds; nothing is drawn.
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private Bounds? _localBounds;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = value == null ? new Material[0] : (Material[])value.Clone(); }

        // Like Unity: reading material(s) gives this renderer its own copies.
        public Material material
        {
            get { Own(0); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { for (int i = 0; i < _materials.Length; i++) Own(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        private void Own(int i)
        {
            if (i >= _materials.Length || _materials[i] == null || ReferenceEquals(_materials[i]._owner, this)) return;
            _materials[i] = new Material(_materials[i]) { _owner = this };
        }

        // Bounds in the renderer's own space: from its mesh, unless set.
        public Bounds localBounds { get => _localBounds ?? MeshLocalBounds(); set => _localBounds = value; }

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
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }

        internal override Bounds MeshLocalBounds() => sharedMesh != null ? sharedMesh.bounds : default;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }

        internal override Bounds MeshLocalBounds() => sprite != null ? sprite.bounds : default;
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
}
