// A plain stand-in for the Unity host: the ParticleSystem component, its module data and its play state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each module property returns a fresh view struct on this system's data, so a value set
    /// through any copy of a module is seen by the system. All data, the play state too, is one
    /// table in the component's only field, which every change replaces (copy on write), so a copy
    /// of the component's fields, as Undo keeps, restores it. Playing is kept as data: nothing is
    /// simulated. Adding one adds its renderer.
    /// </summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed partial class ParticleSystem : Component
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public MainModule main => new MainModule(State(nameof(main)));

        public EmissionModule emission => new EmissionModule(State(nameof(emission)));

        public ShapeModule shape => new ShapeModule(State(nameof(shape)));

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(State(nameof(velocityOverLifetime)));

        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule(State(nameof(limitVelocityOverLifetime)));

        public InheritVelocityModule inheritVelocity => new InheritVelocityModule(State(nameof(inheritVelocity)));

        public LifetimeByEmitterSpeedModule lifetimeByEmitterSpeed => new LifetimeByEmitterSpeedModule(State(nameof(lifetimeByEmitterSpeed)));

        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(State(nameof(forceOverLifetime)));

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(State(nameof(colorOverLifetime)));

        public ColorBySpeedModule colorBySpeed => new ColorBySpeedModule(State(nameof(colorBySpeed)));

        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(State(nameof(sizeOverLifetime)));

        public SizeBySpeedModule sizeBySpeed => new SizeBySpeedModule(State(nameof(sizeBySpeed)));

        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(State(nameof(rotationOverLifetime)));

        public RotationBySpeedModule rotationBySpeed => new RotationBySpeedModule(State(nameof(rotationBySpeed)));

        public ExternalForcesModule externalForces => new ExternalForcesModule(State(nameof(externalForces)));

        public NoiseModule noise => new NoiseModule(State(nameof(noise)));

        public CollisionModule collision => new CollisionModule(State(nameof(collision)));

        public TriggerModule trigger => new TriggerModule(State(nameof(trigger)));

        public SubEmittersModule subEmitters => new SubEmittersModule(State(nameof(subEmitters)));

        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(State(nameof(textureSheetAnimation)));

        public LightsModule lights => new LightsModule(State(nameof(lights)));

        public TrailModule trails => new TrailModule(State(nameof(trails)));

        public CustomDataModule customData => new CustomDataModule(State(nameof(customData)));

        public bool useAutoRandomSeed { get => System.Get(nameof(useAutoRandomSeed), true); set => System.Set(nameof(useAutoRandomSeed), value); }

        public uint randomSeed { get => System.Get(nameof(randomSeed), 0u); set => System.Set(nameof(randomSeed), value); }

        public float time { get => System.Get(nameof(time), 0f); set => System.Set(nameof(time), value); }

        public bool isPlaying => System.Get(nameof(isPlaying), false);

        public bool isPaused => System.Get(nameof(isPaused), false);

        public bool isStopped => !isPlaying && !isPaused;

        private ModuleState System => new ModuleState(this, "");

        public void Play() => SetPlayState(true, false);

        public void Pause()
        {
            if (isPlaying)
            {
                SetPlayState(false, true);
            }
        }

        public void Stop()
        {
            SetPlayState(false, false);
            time = 0f;
        }

        /// <summary>Advances the time and leaves the system paused.</summary>
        public void Simulate(float t)
        {
            time += t;
            SetPlayState(false, true);
        }

        /// <summary>Removes the live particles; the stand-in keeps none, so nothing changes.</summary>
        public void Clear()
        {
        }

        private void SetPlayState(bool playing, bool paused)
        {
            System.Set(nameof(isPlaying), playing);
            System.Set(nameof(isPaused), paused);
        }

        private ModuleState State(string module) => new ModuleState(this, module + ".");

        private static MinMaxCurve WithScalar(MinMaxCurve curve, float scalar)
        {
            curve.curveMultiplier = scalar;
            return curve;
        }

        private static void Resize<T>(List<T> list, int count)
        {
            count = Math.Max(0, count);
            if (list.Count > count)
            {
                list.RemoveRange(count, list.Count - count);
            }
            while (list.Count < count)
            {
                list.Add(default);
            }
        }

        private static int CopyOut<T>(List<T> list, T[] target)
        {
            int n = Math.Min(list.Count, target?.Length ?? 0);
            list.CopyTo(0, target, 0, n);
            return n;
        }

        private static void CopyIn<T>(List<T> list, T[] source)
        {
            list.Clear();
            list.AddRange(source ?? new T[0]);
        }

        /// <summary>One module's values in its system's table, by property name; a value never
        /// set reads as the module's default. Lists are read as stored and edited on a copy.</summary>
        internal readonly struct ModuleState
        {
            private readonly ParticleSystem _system;
            private readonly string _prefix;

            internal ModuleState(ParticleSystem system, string prefix)
            {
                _system = system;
                _prefix = prefix;
            }

            internal T Get<T>(string name, T defaultValue) => _system._values.TryGetValue(_prefix + name, out object v) ? (T)v : defaultValue;

            internal void Set<T>(string name, T value)
            {
                var values = new Dictionary<string, object>(_system._values);
                values[_prefix + name] = value;
                _system._values = values;
            }

            internal List<T> List<T>(string name) => Get(name, new List<T>());

            internal void Edit<T>(string name, Action<List<T>> edit)
            {
                var list = new List<T>(List<T>(name));
                edit(list);
                Set(name, list);
            }
        }

        internal struct SubEmitter
        {
            internal ParticleSystem system;
            internal ParticleSystemSubEmitterType type;
            internal ParticleSystemSubEmitterProperties properties;
            internal float emitProbability;
        }
    }
}
