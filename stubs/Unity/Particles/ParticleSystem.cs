// A plain stand-in for the Unity host: the ParticleSystem component, its module data and its play state.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each module property returns a fresh view struct on this system's data, so a value set
    /// through any copy of a module is seen by the system. A module's values are one table in the
    /// field named like the module, which every change replaces (copy on write), so a copy of the
    /// component's fields, as Undo keeps, restores them. Playing is kept as data: nothing is
    /// simulated. Adding one adds its renderer.
    /// </summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed partial class ParticleSystem : Component
    {
        private static readonly Dictionary<string, object> Empty = new Dictionary<string, object>();

        private Dictionary<string, object> Main = Empty;
        public MainModule main => new MainModule(new ModuleState(this, 0));

        private Dictionary<string, object> Emission = Empty;
        public EmissionModule emission => new EmissionModule(new ModuleState(this, 1));

        private Dictionary<string, object> Shape = Empty;
        public ShapeModule shape => new ShapeModule(new ModuleState(this, 2));

        private Dictionary<string, object> VelocityOverLifetime = Empty;
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(new ModuleState(this, 3));

        private Dictionary<string, object> LimitVelocityOverLifetime = Empty;
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule(new ModuleState(this, 4));

        private Dictionary<string, object> InheritVelocity = Empty;
        public InheritVelocityModule inheritVelocity => new InheritVelocityModule(new ModuleState(this, 5));

        private Dictionary<string, object> LifetimeByEmitterSpeed = Empty;
        public LifetimeByEmitterSpeedModule lifetimeByEmitterSpeed => new LifetimeByEmitterSpeedModule(new ModuleState(this, 6));

        private Dictionary<string, object> ForceOverLifetime = Empty;
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(new ModuleState(this, 7));

        private Dictionary<string, object> ColorOverLifetime = Empty;
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(new ModuleState(this, 8));

        private Dictionary<string, object> ColorBySpeed = Empty;
        public ColorBySpeedModule colorBySpeed => new ColorBySpeedModule(new ModuleState(this, 9));

        private Dictionary<string, object> SizeOverLifetime = Empty;
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(new ModuleState(this, 10));

        private Dictionary<string, object> SizeBySpeed = Empty;
        public SizeBySpeedModule sizeBySpeed => new SizeBySpeedModule(new ModuleState(this, 11));

        private Dictionary<string, object> RotationOverLifetime = Empty;
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(new ModuleState(this, 12));

        private Dictionary<string, object> RotationBySpeed = Empty;
        public RotationBySpeedModule rotationBySpeed => new RotationBySpeedModule(new ModuleState(this, 13));

        private Dictionary<string, object> ExternalForces = Empty;
        public ExternalForcesModule externalForces => new ExternalForcesModule(new ModuleState(this, 14));

        private Dictionary<string, object> Noise = Empty;
        public NoiseModule noise => new NoiseModule(new ModuleState(this, 15));

        private Dictionary<string, object> Collision = Empty;
        public CollisionModule collision => new CollisionModule(new ModuleState(this, 16));

        private Dictionary<string, object> Trigger = Empty;
        public TriggerModule trigger => new TriggerModule(new ModuleState(this, 17));

        private Dictionary<string, object> SubEmitters = Empty;
        public SubEmittersModule subEmitters => new SubEmittersModule(new ModuleState(this, 18));

        private Dictionary<string, object> TextureSheetAnimation = Empty;
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(new ModuleState(this, 19));

        private Dictionary<string, object> Lights = Empty;
        public LightsModule lights => new LightsModule(new ModuleState(this, 20));

        private Dictionary<string, object> Trails = Empty;
        public TrailModule trails => new TrailModule(new ModuleState(this, 21));

        private Dictionary<string, object> CustomData = Empty;
        public CustomDataModule customData => new CustomDataModule(new ModuleState(this, 22));

        private bool UseAutoRandomSeed = true;
        public bool useAutoRandomSeed { get => UseAutoRandomSeed; set => UseAutoRandomSeed = value; }

        private uint RandomSeed;
        public uint randomSeed { get => RandomSeed; set => RandomSeed = value; }

        private float Time;
        public float time { get => Time; set => Time = value; }

        private bool IsPlaying;
        public bool isPlaying => IsPlaying;

        private bool IsPaused;
        public bool isPaused => IsPaused;

        public bool isStopped => !IsPlaying && !IsPaused;

        public void Play()
        {
            IsPlaying = true;
            IsPaused = false;
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                IsPaused = true;
            }
        }

        public void Stop()
        {
            IsPlaying = false;
            IsPaused = false;
            Time = 0f;
        }

        /// <summary>Removes the live particles; the stand-in keeps none, so nothing changes.</summary>
        public void Clear()
        {
        }

        private ref Dictionary<string, object> Table(int module)
        {
            switch (module)
            {
                case 0: return ref Main;
                case 1: return ref Emission;
                case 2: return ref Shape;
                case 3: return ref VelocityOverLifetime;
                case 4: return ref LimitVelocityOverLifetime;
                case 5: return ref InheritVelocity;
                case 6: return ref LifetimeByEmitterSpeed;
                case 7: return ref ForceOverLifetime;
                case 8: return ref ColorOverLifetime;
                case 9: return ref ColorBySpeed;
                case 10: return ref SizeOverLifetime;
                case 11: return ref SizeBySpeed;
                case 12: return ref RotationOverLifetime;
                case 13: return ref RotationBySpeed;
                case 14: return ref ExternalForces;
                case 15: return ref Noise;
                case 16: return ref Collision;
                case 17: return ref Trigger;
                case 18: return ref SubEmitters;
                case 19: return ref TextureSheetAnimation;
                case 20: return ref Lights;
                case 21: return ref Trails;
                case 22: return ref CustomData;
                default: throw new ArgumentOutOfRangeException(nameof(module));
            }
        }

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

        /// <summary>One module's table, by property name; a value never set reads as the module's
        /// default. Lists are read as stored and edited on a copy.</summary>
        internal readonly struct ModuleState
        {
            private readonly ParticleSystem _system;
            private readonly int _module;

            internal ModuleState(ParticleSystem system, int module)
            {
                _system = system;
                _module = module;
            }

            internal T Get<T>(string name, T defaultValue) => _system.Table(_module).TryGetValue(name, out object v) ? (T)v : defaultValue;

            internal void Set<T>(string name, T value)
            {
                ref Dictionary<string, object> table = ref _system.Table(_module);
                table = new Dictionary<string, object>(table) { [name] = value };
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
