// A plain stand-in for the Unity host: the particle system's renderer, its settings kept as data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Its own settings are one table in its only field, replaced on every change, so a
    /// copy of the component's fields, as Undo keeps, restores them.</summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public ParticleSystemRenderMode renderMode { get => Get(nameof(renderMode), ParticleSystemRenderMode.Billboard); set => Set(nameof(renderMode), value); }
        public ParticleSystemRenderSpace alignment { get => Get(nameof(alignment), ParticleSystemRenderSpace.View); set => Set(nameof(alignment), value); }
        public ParticleSystemSortMode sortMode { get => Get(nameof(sortMode), ParticleSystemSortMode.None); set => Set(nameof(sortMode), value); }
        public float sortingFudge { get => Get(nameof(sortingFudge), default(float)); set => Set(nameof(sortingFudge), value); }
        public ParticleSystemMeshDistribution meshDistribution { get => Get(nameof(meshDistribution), ParticleSystemMeshDistribution.UniformRandom); set => Set(nameof(meshDistribution), value); }
        public float minParticleSize { get => Get(nameof(minParticleSize), default(float)); set => Set(nameof(minParticleSize), value); }
        public float maxParticleSize { get => Get(nameof(maxParticleSize), 0.5f); set => Set(nameof(maxParticleSize), value); }
        public float normalDirection { get => Get(nameof(normalDirection), 1f); set => Set(nameof(normalDirection), value); }
        public Vector3 pivot { get => Get(nameof(pivot), default(Vector3)); set => Set(nameof(pivot), value); }
        public Vector3 flip { get => Get(nameof(flip), default(Vector3)); set => Set(nameof(flip), value); }
        public bool allowRoll { get => Get(nameof(allowRoll), true); set => Set(nameof(allowRoll), value); }
        public bool freeformStretching { get => Get(nameof(freeformStretching), default(bool)); set => Set(nameof(freeformStretching), value); }
        public bool rotateWithStretchDirection { get => Get(nameof(rotateWithStretchDirection), true); set => Set(nameof(rotateWithStretchDirection), value); }
        public float velocityScale { get => Get(nameof(velocityScale), default(float)); set => Set(nameof(velocityScale), value); }
        public float lengthScale { get => Get(nameof(lengthScale), 2f); set => Set(nameof(lengthScale), value); }
        public float cameraVelocityScale { get => Get(nameof(cameraVelocityScale), default(float)); set => Set(nameof(cameraVelocityScale), value); }
        public bool enableGPUInstancing { get => Get(nameof(enableGPUInstancing), true); set => Set(nameof(enableGPUInstancing), value); }
        public SpriteMaskInteraction maskInteraction { get => Get(nameof(maskInteraction), SpriteMaskInteraction.None); set => Set(nameof(maskInteraction), value); }
        public float shadowBias { get => Get(nameof(shadowBias), default(float)); set => Set(nameof(shadowBias), value); }
        public Material trailMaterial { get => Get(nameof(trailMaterial), default(Material)); set => Set(nameof(trailMaterial), value); }

        /// <summary>Fills the array with as many meshes as it holds and returns how many it got.</summary>
        public int GetMeshes(Mesh[] meshes)
        {
            Mesh[] stored = Get("meshes", new Mesh[0]);
            int n = Math.Min(stored.Length, meshes?.Length ?? 0);
            Array.Copy(stored, meshes ?? stored, n);
            return n;
        }

        public void SetMeshes(Mesh[] meshes, int size)
        {
            var stored = new List<Mesh>();
            for (int i = 0; i < size && meshes != null && i < meshes.Length; i++)
            {
                stored.Add(meshes[i]);
            }
            Set("meshes", stored.ToArray());
        }

        private T Get<T>(string name, T defaultValue) => _values.TryGetValue(name, out object v) ? (T)v : defaultValue;

        private void Set<T>(string name, T value) => _values = new Dictionary<string, object>(_values) { [name] = value };
    }
}
