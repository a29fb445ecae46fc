// A plain stand-in for the Unity host: the particle system's renderer, its settings kept as data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        private readonly List<Mesh> _meshes = new List<Mesh>();

        public ParticleSystemRenderMode renderMode { get; set; } = ParticleSystemRenderMode.Billboard;
        public ParticleSystemRenderSpace alignment { get; set; } = ParticleSystemRenderSpace.View;
        public ParticleSystemSortMode sortMode { get; set; } = ParticleSystemSortMode.None;
        public float sortingFudge { get; set; }
        public ParticleSystemMeshDistribution meshDistribution { get; set; } = ParticleSystemMeshDistribution.UniformRandom;
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float normalDirection { get; set; } = 1f;
        public Vector3 pivot { get; set; }
        public Vector3 flip { get; set; }
        public bool allowRoll { get; set; } = true;
        public bool freeformStretching { get; set; }
        public bool rotateWithStretchDirection { get; set; } = true;
        public float velocityScale { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float cameraVelocityScale { get; set; }
        public bool enableGPUInstancing { get; set; } = true;
        public SpriteMaskInteraction maskInteraction { get; set; } = SpriteMaskInteraction.None;
        public float shadowBias { get; set; }
        public Material trailMaterial { get; set; }

        /// <summary>Fills the array with as many meshes as it holds and returns how many it got.</summary>
        public int GetMeshes(Mesh[] meshes)
        {
            int n = Math.Min(_meshes.Count, meshes?.Length ?? 0);
            _meshes.CopyTo(0, meshes, 0, n);
            return n;
        }

        public void SetMeshes(Mesh[] meshes, int size)
        {
            _meshes.Clear();
            for (int i = 0; i < size && meshes != null && i < meshes.Length; i++)
            {
                _meshes.Add(meshes[i]);
            }
        }
    }
}
