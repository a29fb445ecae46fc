// A plain stand-in for the Unity host: the particle system's renderer, its settings kept as data.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        private Mesh[] Meshes = new Mesh[0];

        /// <summary>The first of the meshes.</summary>
        public Mesh mesh
        {
            get => Meshes.Length > 0 ? Meshes[0] : null;
            set
            {
                Mesh[] meshes = Meshes.Length > 0 ? (Mesh[])Meshes.Clone() : new Mesh[1];
                meshes[0] = value;
                Meshes = meshes;
            }
        }

        private ParticleSystemRenderMode RenderMode = ParticleSystemRenderMode.Billboard;
        public ParticleSystemRenderMode renderMode { get => RenderMode; set => RenderMode = value; }

        private ParticleSystemRenderSpace Alignment = ParticleSystemRenderSpace.View;
        public ParticleSystemRenderSpace alignment { get => Alignment; set => Alignment = value; }

        private ParticleSystemSortMode SortMode = ParticleSystemSortMode.None;
        public ParticleSystemSortMode sortMode { get => SortMode; set => SortMode = value; }

        private float SortingFudge;
        public float sortingFudge { get => SortingFudge; set => SortingFudge = value; }

        private ParticleSystemMeshDistribution MeshDistribution = ParticleSystemMeshDistribution.UniformRandom;
        public ParticleSystemMeshDistribution meshDistribution { get => MeshDistribution; set => MeshDistribution = value; }

        private float MinParticleSize;
        public float minParticleSize { get => MinParticleSize; set => MinParticleSize = value; }

        private float MaxParticleSize = 0.5f;
        public float maxParticleSize { get => MaxParticleSize; set => MaxParticleSize = value; }

        private float NormalDirection = 1f;
        public float normalDirection { get => NormalDirection; set => NormalDirection = value; }

        private Vector3 Pivot;
        public Vector3 pivot { get => Pivot; set => Pivot = value; }

        private Vector3 Flip;
        public Vector3 flip { get => Flip; set => Flip = value; }

        private bool AllowRoll = true;
        public bool allowRoll { get => AllowRoll; set => AllowRoll = value; }

        private bool FreeformStretching;
        public bool freeformStretching { get => FreeformStretching; set => FreeformStretching = value; }

        private bool RotateWithStretchDirection = true;
        public bool rotateWithStretchDirection { get => RotateWithStretchDirection; set => RotateWithStretchDirection = value; }

        private float VelocityScale;
        public float velocityScale { get => VelocityScale; set => VelocityScale = value; }

        private float LengthScale = 2f;
        public float lengthScale { get => LengthScale; set => LengthScale = value; }

        private float CameraVelocityScale;
        public float cameraVelocityScale { get => CameraVelocityScale; set => CameraVelocityScale = value; }

        private bool ApplyActiveColorSpace = true;
        public bool applyActiveColorSpace { get => ApplyActiveColorSpace; set => ApplyActiveColorSpace = value; }

        private bool EnableGPUInstancing = true;
        public bool enableGPUInstancing { get => EnableGPUInstancing; set => EnableGPUInstancing = value; }

        private SpriteMaskInteraction MaskInteraction = SpriteMaskInteraction.None;
        public SpriteMaskInteraction maskInteraction { get => MaskInteraction; set => MaskInteraction = value; }

        private float ShadowBias;
        public float shadowBias { get => ShadowBias; set => ShadowBias = value; }

        private Material TrailMaterial;
        public Material trailMaterial { get => TrailMaterial; set => TrailMaterial = value; }

        /// <summary>Fills the array with as many meshes as it holds and returns how many it got.</summary>
        public int GetMeshes(Mesh[] meshes)
        {
            int n = Math.Min(Meshes.Length, meshes?.Length ?? 0);
            Array.Copy(Meshes, meshes ?? Meshes, n);
            return n;
        }

        public void SetMeshes(Mesh[] meshes, int size)
        {
            var stored = new List<Mesh>();
            for (int i = 0; i < size && meshes != null && i < meshes.Length; i++)
            {
                stored.Add(meshes[i]);
            }
            Meshes = stored.ToArray();
        }
    }
}
