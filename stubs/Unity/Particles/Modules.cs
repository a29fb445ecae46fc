// A plain stand-in for the Unity host: the particle system modules, views on their system's data.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct MainModule
        {
            private readonly ModuleState s;

            internal MainModule(ModuleState state)
            {
                s = state;
            }

            public float duration { get => s.Get(nameof(duration), 5f); set => s.Set(nameof(duration), value); }
            public bool loop { get => s.Get(nameof(loop), true); set => s.Set(nameof(loop), value); }
            public bool prewarm { get => s.Get(nameof(prewarm), false); set => s.Set(nameof(prewarm), value); }
            public MinMaxCurve startDelay { get => s.Get(nameof(startDelay), new MinMaxCurve(0f)); set => s.Set(nameof(startDelay), value); }
            public float startDelayMultiplier { get => startDelay.curveMultiplier; set => startDelay = WithScalar(startDelay, value); }
            public MinMaxCurve startLifetime { get => s.Get(nameof(startLifetime), new MinMaxCurve(5f)); set => s.Set(nameof(startLifetime), value); }
            public float startLifetimeMultiplier { get => startLifetime.curveMultiplier; set => startLifetime = WithScalar(startLifetime, value); }
            public MinMaxCurve startSpeed { get => s.Get(nameof(startSpeed), new MinMaxCurve(5f)); set => s.Set(nameof(startSpeed), value); }
            public float startSpeedMultiplier { get => startSpeed.curveMultiplier; set => startSpeed = WithScalar(startSpeed, value); }
            public bool startSize3D { get => s.Get(nameof(startSize3D), false); set => s.Set(nameof(startSize3D), value); }
            public MinMaxCurve startSize { get => s.Get(nameof(startSize), new MinMaxCurve(1f)); set => s.Set(nameof(startSize), value); }
            public float startSizeMultiplier { get => startSize.curveMultiplier; set => startSize = WithScalar(startSize, value); }
            public MinMaxCurve startSizeX { get => s.Get(nameof(startSizeX), new MinMaxCurve(1f)); set => s.Set(nameof(startSizeX), value); }
            public float startSizeXMultiplier { get => startSizeX.curveMultiplier; set => startSizeX = WithScalar(startSizeX, value); }
            public MinMaxCurve startSizeY { get => s.Get(nameof(startSizeY), new MinMaxCurve(1f)); set => s.Set(nameof(startSizeY), value); }
            public float startSizeYMultiplier { get => startSizeY.curveMultiplier; set => startSizeY = WithScalar(startSizeY, value); }
            public MinMaxCurve startSizeZ { get => s.Get(nameof(startSizeZ), new MinMaxCurve(1f)); set => s.Set(nameof(startSizeZ), value); }
            public float startSizeZMultiplier { get => startSizeZ.curveMultiplier; set => startSizeZ = WithScalar(startSizeZ, value); }
            public bool startRotation3D { get => s.Get(nameof(startRotation3D), false); set => s.Set(nameof(startRotation3D), value); }
            public MinMaxCurve startRotation { get => s.Get(nameof(startRotation), new MinMaxCurve(0f)); set => s.Set(nameof(startRotation), value); }
            public float startRotationMultiplier { get => startRotation.curveMultiplier; set => startRotation = WithScalar(startRotation, value); }
            public MinMaxCurve startRotationX { get => s.Get(nameof(startRotationX), new MinMaxCurve(0f)); set => s.Set(nameof(startRotationX), value); }
            public float startRotationXMultiplier { get => startRotationX.curveMultiplier; set => startRotationX = WithScalar(startRotationX, value); }
            public MinMaxCurve startRotationY { get => s.Get(nameof(startRotationY), new MinMaxCurve(0f)); set => s.Set(nameof(startRotationY), value); }
            public float startRotationYMultiplier { get => startRotationY.curveMultiplier; set => startRotationY = WithScalar(startRotationY, value); }
            public MinMaxCurve startRotationZ { get => s.Get(nameof(startRotationZ), new MinMaxCurve(0f)); set => s.Set(nameof(startRotationZ), value); }
            public float startRotationZMultiplier { get => startRotationZ.curveMultiplier; set => startRotationZ = WithScalar(startRotationZ, value); }
            public float flipRotation { get => s.Get(nameof(flipRotation), 0f); set => s.Set(nameof(flipRotation), value); }
            public MinMaxGradient startColor { get => s.Get(nameof(startColor), new MinMaxGradient(new Color(1f, 1f, 1f, 1f))); set => s.Set(nameof(startColor), value); }
            public MinMaxCurve gravityModifier { get => s.Get(nameof(gravityModifier), new MinMaxCurve(0f)); set => s.Set(nameof(gravityModifier), value); }
            public float gravityModifierMultiplier { get => gravityModifier.curveMultiplier; set => gravityModifier = WithScalar(gravityModifier, value); }
            public ParticleSystemGravitySource gravitySource { get => s.Get(nameof(gravitySource), ParticleSystemGravitySource.Physics3D); set => s.Set(nameof(gravitySource), value); }
            public ParticleSystemSimulationSpace simulationSpace { get => s.Get(nameof(simulationSpace), ParticleSystemSimulationSpace.Local); set => s.Set(nameof(simulationSpace), value); }
            public Transform customSimulationSpace { get => s.Get(nameof(customSimulationSpace), (Transform)null); set => s.Set(nameof(customSimulationSpace), value); }
            public ParticleSystemEmitterVelocityMode emitterVelocityMode { get => s.Get(nameof(emitterVelocityMode), ParticleSystemEmitterVelocityMode.Rigidbody); set => s.Set(nameof(emitterVelocityMode), value); }
            public Vector3 emitterVelocity { get => s.Get(nameof(emitterVelocity), new Vector3(0f, 0f, 0f)); set => s.Set(nameof(emitterVelocity), value); }
            public float simulationSpeed { get => s.Get(nameof(simulationSpeed), 1f); set => s.Set(nameof(simulationSpeed), value); }
            public ParticleSystemScalingMode scalingMode { get => s.Get(nameof(scalingMode), ParticleSystemScalingMode.Local); set => s.Set(nameof(scalingMode), value); }
            public bool playOnAwake { get => s.Get(nameof(playOnAwake), true); set => s.Set(nameof(playOnAwake), value); }
            public int maxParticles { get => s.Get(nameof(maxParticles), 1000); set => s.Set(nameof(maxParticles), value); }
            public ParticleSystemStopAction stopAction { get => s.Get(nameof(stopAction), ParticleSystemStopAction.None); set => s.Set(nameof(stopAction), value); }
            public ParticleSystemCullingMode cullingMode { get => s.Get(nameof(cullingMode), ParticleSystemCullingMode.Automatic); set => s.Set(nameof(cullingMode), value); }
            public bool useUnscaledTime { get => s.Get(nameof(useUnscaledTime), false); set => s.Set(nameof(useUnscaledTime), value); }
            public ParticleSystemRingBufferMode ringBufferMode { get => s.Get(nameof(ringBufferMode), ParticleSystemRingBufferMode.Disabled); set => s.Set(nameof(ringBufferMode), value); }
            public Vector2 ringBufferLoopRange { get => s.Get(nameof(ringBufferLoopRange), new Vector2(0f, 1f)); set => s.Set(nameof(ringBufferLoopRange), value); }
        }

        public struct EmissionModule
        {
            private readonly ModuleState s;

            internal EmissionModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), true); set => s.Set(nameof(enabled), value); }
            public MinMaxCurve rateOverTime { get => s.Get(nameof(rateOverTime), new MinMaxCurve(10f)); set => s.Set(nameof(rateOverTime), value); }
            public float rateOverTimeMultiplier { get => rateOverTime.curveMultiplier; set => rateOverTime = WithScalar(rateOverTime, value); }
            public MinMaxCurve rateOverDistance { get => s.Get(nameof(rateOverDistance), new MinMaxCurve(0f)); set => s.Set(nameof(rateOverDistance), value); }
            public float rateOverDistanceMultiplier { get => rateOverDistance.curveMultiplier; set => rateOverDistance = WithScalar(rateOverDistance, value); }

            public int burstCount
            {
                get => s.List<Burst>("bursts").Count;
                set => s.Edit<Burst>("bursts", list => Resize(list, value));
            }

            public int GetBursts(Burst[] bursts) => CopyOut(s.List<Burst>("bursts"), bursts);

            public void SetBursts(Burst[] bursts) => s.Edit<Burst>("bursts", list => CopyIn(list, bursts));
        }

        public struct ShapeModule
        {
            private readonly ModuleState s;

            internal ShapeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), true); set => s.Set(nameof(enabled), value); }
            public ParticleSystemShapeType shapeType { get => s.Get(nameof(shapeType), ParticleSystemShapeType.Cone); set => s.Set(nameof(shapeType), value); }
            public ParticleSystemMeshShapeType meshShapeType { get => s.Get(nameof(meshShapeType), ParticleSystemMeshShapeType.Vertex); set => s.Set(nameof(meshShapeType), value); }
            public ParticleSystemShapeTextureChannel textureClipChannel { get => s.Get(nameof(textureClipChannel), ParticleSystemShapeTextureChannel.Alpha); set => s.Set(nameof(textureClipChannel), value); }
            public float textureClipThreshold { get => s.Get(nameof(textureClipThreshold), 0f); set => s.Set(nameof(textureClipThreshold), value); }
            public int textureUVChannel { get => s.Get(nameof(textureUVChannel), 0); set => s.Set(nameof(textureUVChannel), value); }
            public bool textureColorAffectsParticles { get => s.Get(nameof(textureColorAffectsParticles), true); set => s.Set(nameof(textureColorAffectsParticles), value); }
            public bool textureAlphaAffectsParticles { get => s.Get(nameof(textureAlphaAffectsParticles), true); set => s.Set(nameof(textureAlphaAffectsParticles), value); }
            public bool textureBilinearFiltering { get => s.Get(nameof(textureBilinearFiltering), false); set => s.Set(nameof(textureBilinearFiltering), value); }
            public bool useMeshColors { get => s.Get(nameof(useMeshColors), true); set => s.Set(nameof(useMeshColors), value); }
            public bool useMeshMaterialIndex { get => s.Get(nameof(useMeshMaterialIndex), false); set => s.Set(nameof(useMeshMaterialIndex), value); }
            public int meshMaterialIndex { get => s.Get(nameof(meshMaterialIndex), 0); set => s.Set(nameof(meshMaterialIndex), value); }
            public ParticleSystemShapeMultiModeValue meshSpawnMode { get => s.Get(nameof(meshSpawnMode), ParticleSystemShapeMultiModeValue.Random); set => s.Set(nameof(meshSpawnMode), value); }
            public float meshSpawnSpread { get => s.Get(nameof(meshSpawnSpread), 0f); set => s.Set(nameof(meshSpawnSpread), value); }
            public MinMaxCurve meshSpawnSpeed { get => s.Get(nameof(meshSpawnSpeed), new MinMaxCurve(1f)); set => s.Set(nameof(meshSpawnSpeed), value); }
            public float meshSpawnSpeedMultiplier { get => meshSpawnSpeed.curveMultiplier; set => meshSpawnSpeed = WithScalar(meshSpawnSpeed, value); }
            public bool alignToDirection { get => s.Get(nameof(alignToDirection), false); set => s.Set(nameof(alignToDirection), value); }
            public float randomDirectionAmount { get => s.Get(nameof(randomDirectionAmount), 0f); set => s.Set(nameof(randomDirectionAmount), value); }
            public float sphericalDirectionAmount { get => s.Get(nameof(sphericalDirectionAmount), 0f); set => s.Set(nameof(sphericalDirectionAmount), value); }
            public float randomPositionAmount { get => s.Get(nameof(randomPositionAmount), 0f); set => s.Set(nameof(randomPositionAmount), value); }
            public Vector3 position { get => s.Get(nameof(position), new Vector3(0f, 0f, 0f)); set => s.Set(nameof(position), value); }
            public Vector3 rotation { get => s.Get(nameof(rotation), new Vector3(0f, 0f, 0f)); set => s.Set(nameof(rotation), value); }
            public Vector3 scale { get => s.Get(nameof(scale), new Vector3(1f, 1f, 1f)); set => s.Set(nameof(scale), value); }
            public float normalOffset { get => s.Get(nameof(normalOffset), 0f); set => s.Set(nameof(normalOffset), value); }
            public float radius { get => s.Get(nameof(radius), 1f); set => s.Set(nameof(radius), value); }
            public float radiusThickness { get => s.Get(nameof(radiusThickness), 1f); set => s.Set(nameof(radiusThickness), value); }
            public ParticleSystemShapeMultiModeValue radiusMode { get => s.Get(nameof(radiusMode), ParticleSystemShapeMultiModeValue.Random); set => s.Set(nameof(radiusMode), value); }
            public float radiusSpread { get => s.Get(nameof(radiusSpread), 0f); set => s.Set(nameof(radiusSpread), value); }
            public MinMaxCurve radiusSpeed { get => s.Get(nameof(radiusSpeed), new MinMaxCurve(1f)); set => s.Set(nameof(radiusSpeed), value); }
            public float radiusSpeedMultiplier { get => radiusSpeed.curveMultiplier; set => radiusSpeed = WithScalar(radiusSpeed, value); }
            public float donutRadius { get => s.Get(nameof(donutRadius), 0.2f); set => s.Set(nameof(donutRadius), value); }
            public float angle { get => s.Get(nameof(angle), 25f); set => s.Set(nameof(angle), value); }
            public float length { get => s.Get(nameof(length), 5f); set => s.Set(nameof(length), value); }
            public float arc { get => s.Get(nameof(arc), 360f); set => s.Set(nameof(arc), value); }
            public ParticleSystemShapeMultiModeValue arcMode { get => s.Get(nameof(arcMode), ParticleSystemShapeMultiModeValue.Random); set => s.Set(nameof(arcMode), value); }
            public float arcSpread { get => s.Get(nameof(arcSpread), 0f); set => s.Set(nameof(arcSpread), value); }
            public MinMaxCurve arcSpeed { get => s.Get(nameof(arcSpeed), new MinMaxCurve(1f)); set => s.Set(nameof(arcSpeed), value); }
            public float arcSpeedMultiplier { get => arcSpeed.curveMultiplier; set => arcSpeed = WithScalar(arcSpeed, value); }
            public Vector3 boxThickness { get => s.Get(nameof(boxThickness), new Vector3(0f, 0f, 0f)); set => s.Set(nameof(boxThickness), value); }
            public Mesh mesh { get => s.Get(nameof(mesh), (Mesh)null); set => s.Set(nameof(mesh), value); }
            public MeshRenderer meshRenderer { get => s.Get(nameof(meshRenderer), (MeshRenderer)null); set => s.Set(nameof(meshRenderer), value); }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => s.Get(nameof(skinnedMeshRenderer), (SkinnedMeshRenderer)null); set => s.Set(nameof(skinnedMeshRenderer), value); }
            public Sprite sprite { get => s.Get(nameof(sprite), (Sprite)null); set => s.Set(nameof(sprite), value); }
            public SpriteRenderer spriteRenderer { get => s.Get(nameof(spriteRenderer), (SpriteRenderer)null); set => s.Set(nameof(spriteRenderer), value); }
            public Texture2D texture { get => s.Get(nameof(texture), (Texture2D)null); set => s.Set(nameof(texture), value); }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ModuleState s;

            internal VelocityOverLifetimeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemSimulationSpace space { get => s.Get(nameof(space), ParticleSystemSimulationSpace.Local); set => s.Set(nameof(space), value); }
            public MinMaxCurve x { get => s.Get(nameof(x), new MinMaxCurve(0f)); set => s.Set(nameof(x), value); }
            public float xMultiplier { get => x.curveMultiplier; set => x = WithScalar(x, value); }
            public MinMaxCurve y { get => s.Get(nameof(y), new MinMaxCurve(0f)); set => s.Set(nameof(y), value); }
            public float yMultiplier { get => y.curveMultiplier; set => y = WithScalar(y, value); }
            public MinMaxCurve z { get => s.Get(nameof(z), new MinMaxCurve(0f)); set => s.Set(nameof(z), value); }
            public float zMultiplier { get => z.curveMultiplier; set => z = WithScalar(z, value); }
            public MinMaxCurve orbitalX { get => s.Get(nameof(orbitalX), new MinMaxCurve(0f)); set => s.Set(nameof(orbitalX), value); }
            public float orbitalXMultiplier { get => orbitalX.curveMultiplier; set => orbitalX = WithScalar(orbitalX, value); }
            public MinMaxCurve orbitalY { get => s.Get(nameof(orbitalY), new MinMaxCurve(0f)); set => s.Set(nameof(orbitalY), value); }
            public float orbitalYMultiplier { get => orbitalY.curveMultiplier; set => orbitalY = WithScalar(orbitalY, value); }
            public MinMaxCurve orbitalZ { get => s.Get(nameof(orbitalZ), new MinMaxCurve(0f)); set => s.Set(nameof(orbitalZ), value); }
            public float orbitalZMultiplier { get => orbitalZ.curveMultiplier; set => orbitalZ = WithScalar(orbitalZ, value); }
            public MinMaxCurve orbitalOffsetX { get => s.Get(nameof(orbitalOffsetX), new MinMaxCurve(0f)); set => s.Set(nameof(orbitalOffsetX), value); }
            public float orbitalOffsetXMultiplier { get => orbitalOffsetX.curveMultiplier; set => orbitalOffsetX = WithScalar(orbitalOffsetX, value); }
            public MinMaxCurve orbitalOffsetY { get => s.Get(nameof(orbitalOffsetY), new MinMaxCurve(0f)); set => s.Set(nameof(orbitalOffsetY), value); }
            public float orbitalOffsetYMultiplier { get => orbitalOffsetY.curveMultiplier; set => orbitalOffsetY = WithScalar(orbitalOffsetY, value); }
            public MinMaxCurve orbitalOffsetZ { get => s.Get(nameof(orbitalOffsetZ), new MinMaxCurve(0f)); set => s.Set(nameof(orbitalOffsetZ), value); }
            public float orbitalOffsetZMultiplier { get => orbitalOffsetZ.curveMultiplier; set => orbitalOffsetZ = WithScalar(orbitalOffsetZ, value); }
            public MinMaxCurve radial { get => s.Get(nameof(radial), new MinMaxCurve(0f)); set => s.Set(nameof(radial), value); }
            public float radialMultiplier { get => radial.curveMultiplier; set => radial = WithScalar(radial, value); }
            public MinMaxCurve speedModifier { get => s.Get(nameof(speedModifier), new MinMaxCurve(1f)); set => s.Set(nameof(speedModifier), value); }
            public float speedModifierMultiplier { get => speedModifier.curveMultiplier; set => speedModifier = WithScalar(speedModifier, value); }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            private readonly ModuleState s;

            internal LimitVelocityOverLifetimeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public bool separateAxes { get => s.Get(nameof(separateAxes), false); set => s.Set(nameof(separateAxes), value); }
            public ParticleSystemSimulationSpace space { get => s.Get(nameof(space), ParticleSystemSimulationSpace.Local); set => s.Set(nameof(space), value); }
            public MinMaxCurve limit { get => s.Get(nameof(limit), new MinMaxCurve(1f)); set => s.Set(nameof(limit), value); }
            public float limitMultiplier { get => limit.curveMultiplier; set => limit = WithScalar(limit, value); }
            public MinMaxCurve limitX { get => s.Get(nameof(limitX), new MinMaxCurve(1f)); set => s.Set(nameof(limitX), value); }
            public float limitXMultiplier { get => limitX.curveMultiplier; set => limitX = WithScalar(limitX, value); }
            public MinMaxCurve limitY { get => s.Get(nameof(limitY), new MinMaxCurve(1f)); set => s.Set(nameof(limitY), value); }
            public float limitYMultiplier { get => limitY.curveMultiplier; set => limitY = WithScalar(limitY, value); }
            public MinMaxCurve limitZ { get => s.Get(nameof(limitZ), new MinMaxCurve(1f)); set => s.Set(nameof(limitZ), value); }
            public float limitZMultiplier { get => limitZ.curveMultiplier; set => limitZ = WithScalar(limitZ, value); }
            public float dampen { get => s.Get(nameof(dampen), 0f); set => s.Set(nameof(dampen), value); }
            public MinMaxCurve drag { get => s.Get(nameof(drag), new MinMaxCurve(0f)); set => s.Set(nameof(drag), value); }
            public float dragMultiplier { get => drag.curveMultiplier; set => drag = WithScalar(drag, value); }
            public bool multiplyDragByParticleSize { get => s.Get(nameof(multiplyDragByParticleSize), true); set => s.Set(nameof(multiplyDragByParticleSize), value); }
            public bool multiplyDragByParticleVelocity { get => s.Get(nameof(multiplyDragByParticleVelocity), true); set => s.Set(nameof(multiplyDragByParticleVelocity), value); }
        }

        public struct InheritVelocityModule
        {
            private readonly ModuleState s;

            internal InheritVelocityModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemInheritVelocityMode mode { get => s.Get(nameof(mode), ParticleSystemInheritVelocityMode.Initial); set => s.Set(nameof(mode), value); }
            public MinMaxCurve curve { get => s.Get(nameof(curve), new MinMaxCurve(0f)); set => s.Set(nameof(curve), value); }
            public float curveMultiplier { get => curve.curveMultiplier; set => curve = WithScalar(curve, value); }
        }

        public struct LifetimeByEmitterSpeedModule
        {
            private readonly ModuleState s;

            internal LifetimeByEmitterSpeedModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public MinMaxCurve curve { get => s.Get(nameof(curve), new MinMaxCurve(1f)); set => s.Set(nameof(curve), value); }
            public float curveMultiplier { get => curve.curveMultiplier; set => curve = WithScalar(curve, value); }
            public Vector2 range { get => s.Get(nameof(range), new Vector2(0f, 1f)); set => s.Set(nameof(range), value); }
        }

        public struct ForceOverLifetimeModule
        {
            private readonly ModuleState s;

            internal ForceOverLifetimeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemSimulationSpace space { get => s.Get(nameof(space), ParticleSystemSimulationSpace.Local); set => s.Set(nameof(space), value); }
            public bool randomized { get => s.Get(nameof(randomized), false); set => s.Set(nameof(randomized), value); }
            public MinMaxCurve x { get => s.Get(nameof(x), new MinMaxCurve(0f)); set => s.Set(nameof(x), value); }
            public float xMultiplier { get => x.curveMultiplier; set => x = WithScalar(x, value); }
            public MinMaxCurve y { get => s.Get(nameof(y), new MinMaxCurve(0f)); set => s.Set(nameof(y), value); }
            public float yMultiplier { get => y.curveMultiplier; set => y = WithScalar(y, value); }
            public MinMaxCurve z { get => s.Get(nameof(z), new MinMaxCurve(0f)); set => s.Set(nameof(z), value); }
            public float zMultiplier { get => z.curveMultiplier; set => z = WithScalar(z, value); }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ModuleState s;

            internal ColorOverLifetimeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public MinMaxGradient color { get => s.Get(nameof(color), new MinMaxGradient(new Color(1f, 1f, 1f, 1f))); set => s.Set(nameof(color), value); }
        }

        public struct ColorBySpeedModule
        {
            private readonly ModuleState s;

            internal ColorBySpeedModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public MinMaxGradient color { get => s.Get(nameof(color), new MinMaxGradient(new Color(1f, 1f, 1f, 1f))); set => s.Set(nameof(color), value); }
            public Vector2 range { get => s.Get(nameof(range), new Vector2(0f, 1f)); set => s.Set(nameof(range), value); }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ModuleState s;

            internal SizeOverLifetimeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public bool separateAxes { get => s.Get(nameof(separateAxes), false); set => s.Set(nameof(separateAxes), value); }
            public MinMaxCurve size { get => s.Get(nameof(size), new MinMaxCurve(1f)); set => s.Set(nameof(size), value); }
            public float sizeMultiplier { get => size.curveMultiplier; set => size = WithScalar(size, value); }
            public MinMaxCurve x { get => s.Get(nameof(x), new MinMaxCurve(1f)); set => s.Set(nameof(x), value); }
            public float xMultiplier { get => x.curveMultiplier; set => x = WithScalar(x, value); }
            public MinMaxCurve y { get => s.Get(nameof(y), new MinMaxCurve(1f)); set => s.Set(nameof(y), value); }
            public float yMultiplier { get => y.curveMultiplier; set => y = WithScalar(y, value); }
            public MinMaxCurve z { get => s.Get(nameof(z), new MinMaxCurve(1f)); set => s.Set(nameof(z), value); }
            public float zMultiplier { get => z.curveMultiplier; set => z = WithScalar(z, value); }
        }

        public struct SizeBySpeedModule
        {
            private readonly ModuleState s;

            internal SizeBySpeedModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public bool separateAxes { get => s.Get(nameof(separateAxes), false); set => s.Set(nameof(separateAxes), value); }
            public MinMaxCurve size { get => s.Get(nameof(size), new MinMaxCurve(1f)); set => s.Set(nameof(size), value); }
            public float sizeMultiplier { get => size.curveMultiplier; set => size = WithScalar(size, value); }
            public MinMaxCurve x { get => s.Get(nameof(x), new MinMaxCurve(1f)); set => s.Set(nameof(x), value); }
            public float xMultiplier { get => x.curveMultiplier; set => x = WithScalar(x, value); }
            public MinMaxCurve y { get => s.Get(nameof(y), new MinMaxCurve(1f)); set => s.Set(nameof(y), value); }
            public float yMultiplier { get => y.curveMultiplier; set => y = WithScalar(y, value); }
            public MinMaxCurve z { get => s.Get(nameof(z), new MinMaxCurve(1f)); set => s.Set(nameof(z), value); }
            public float zMultiplier { get => z.curveMultiplier; set => z = WithScalar(z, value); }
            public Vector2 range { get => s.Get(nameof(range), new Vector2(0f, 1f)); set => s.Set(nameof(range), value); }
        }

        public struct RotationOverLifetimeModule
        {
            private readonly ModuleState s;

            internal RotationOverLifetimeModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public bool separateAxes { get => s.Get(nameof(separateAxes), false); set => s.Set(nameof(separateAxes), value); }
            public MinMaxCurve x { get => s.Get(nameof(x), new MinMaxCurve(0f)); set => s.Set(nameof(x), value); }
            public float xMultiplier { get => x.curveMultiplier; set => x = WithScalar(x, value); }
            public MinMaxCurve y { get => s.Get(nameof(y), new MinMaxCurve(0f)); set => s.Set(nameof(y), value); }
            public float yMultiplier { get => y.curveMultiplier; set => y = WithScalar(y, value); }
            public MinMaxCurve z { get => s.Get(nameof(z), new MinMaxCurve(0f)); set => s.Set(nameof(z), value); }
            public float zMultiplier { get => z.curveMultiplier; set => z = WithScalar(z, value); }
        }

        public struct RotationBySpeedModule
        {
            private readonly ModuleState s;

            internal RotationBySpeedModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public bool separateAxes { get => s.Get(nameof(separateAxes), false); set => s.Set(nameof(separateAxes), value); }
            public MinMaxCurve x { get => s.Get(nameof(x), new MinMaxCurve(0f)); set => s.Set(nameof(x), value); }
            public float xMultiplier { get => x.curveMultiplier; set => x = WithScalar(x, value); }
            public MinMaxCurve y { get => s.Get(nameof(y), new MinMaxCurve(0f)); set => s.Set(nameof(y), value); }
            public float yMultiplier { get => y.curveMultiplier; set => y = WithScalar(y, value); }
            public MinMaxCurve z { get => s.Get(nameof(z), new MinMaxCurve(0f)); set => s.Set(nameof(z), value); }
            public float zMultiplier { get => z.curveMultiplier; set => z = WithScalar(z, value); }
            public Vector2 range { get => s.Get(nameof(range), new Vector2(0f, 1f)); set => s.Set(nameof(range), value); }
        }

        public struct ExternalForcesModule
        {
            private readonly ModuleState s;

            internal ExternalForcesModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public float multiplier { get => s.Get(nameof(multiplier), 1f); set => s.Set(nameof(multiplier), value); }
            public MinMaxCurve multiplierCurve { get => s.Get(nameof(multiplierCurve), new MinMaxCurve(1f)); set => s.Set(nameof(multiplierCurve), value); }
            public ParticleSystemGameObjectFilter influenceFilter { get => s.Get(nameof(influenceFilter), ParticleSystemGameObjectFilter.LayerMask); set => s.Set(nameof(influenceFilter), value); }
            public LayerMask influenceMask { get => s.Get(nameof(influenceMask), new LayerMask { value = -1 }); set => s.Set(nameof(influenceMask), value); }
        }

        public struct NoiseModule
        {
            private readonly ModuleState s;

            internal NoiseModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public bool separateAxes { get => s.Get(nameof(separateAxes), false); set => s.Set(nameof(separateAxes), value); }
            public MinMaxCurve strength { get => s.Get(nameof(strength), new MinMaxCurve(1f)); set => s.Set(nameof(strength), value); }
            public float strengthMultiplier { get => strength.curveMultiplier; set => strength = WithScalar(strength, value); }
            public MinMaxCurve strengthX { get => s.Get(nameof(strengthX), new MinMaxCurve(1f)); set => s.Set(nameof(strengthX), value); }
            public float strengthXMultiplier { get => strengthX.curveMultiplier; set => strengthX = WithScalar(strengthX, value); }
            public MinMaxCurve strengthY { get => s.Get(nameof(strengthY), new MinMaxCurve(1f)); set => s.Set(nameof(strengthY), value); }
            public float strengthYMultiplier { get => strengthY.curveMultiplier; set => strengthY = WithScalar(strengthY, value); }
            public MinMaxCurve strengthZ { get => s.Get(nameof(strengthZ), new MinMaxCurve(1f)); set => s.Set(nameof(strengthZ), value); }
            public float strengthZMultiplier { get => strengthZ.curveMultiplier; set => strengthZ = WithScalar(strengthZ, value); }
            public float frequency { get => s.Get(nameof(frequency), 0.5f); set => s.Set(nameof(frequency), value); }
            public bool damping { get => s.Get(nameof(damping), true); set => s.Set(nameof(damping), value); }
            public int octaveCount { get => s.Get(nameof(octaveCount), 1); set => s.Set(nameof(octaveCount), value); }
            public float octaveMultiplier { get => s.Get(nameof(octaveMultiplier), 0.5f); set => s.Set(nameof(octaveMultiplier), value); }
            public float octaveScale { get => s.Get(nameof(octaveScale), 2f); set => s.Set(nameof(octaveScale), value); }
            public ParticleSystemNoiseQuality quality { get => s.Get(nameof(quality), ParticleSystemNoiseQuality.High); set => s.Set(nameof(quality), value); }
            public MinMaxCurve scrollSpeed { get => s.Get(nameof(scrollSpeed), new MinMaxCurve(0f)); set => s.Set(nameof(scrollSpeed), value); }
            public float scrollSpeedMultiplier { get => scrollSpeed.curveMultiplier; set => scrollSpeed = WithScalar(scrollSpeed, value); }
            public bool remapEnabled { get => s.Get(nameof(remapEnabled), false); set => s.Set(nameof(remapEnabled), value); }
            public MinMaxCurve remap { get => s.Get(nameof(remap), new MinMaxCurve(1f)); set => s.Set(nameof(remap), value); }
            public float remapMultiplier { get => remap.curveMultiplier; set => remap = WithScalar(remap, value); }
            public MinMaxCurve remapX { get => s.Get(nameof(remapX), new MinMaxCurve(1f)); set => s.Set(nameof(remapX), value); }
            public float remapXMultiplier { get => remapX.curveMultiplier; set => remapX = WithScalar(remapX, value); }
            public MinMaxCurve remapY { get => s.Get(nameof(remapY), new MinMaxCurve(1f)); set => s.Set(nameof(remapY), value); }
            public float remapYMultiplier { get => remapY.curveMultiplier; set => remapY = WithScalar(remapY, value); }
            public MinMaxCurve remapZ { get => s.Get(nameof(remapZ), new MinMaxCurve(1f)); set => s.Set(nameof(remapZ), value); }
            public float remapZMultiplier { get => remapZ.curveMultiplier; set => remapZ = WithScalar(remapZ, value); }
            public MinMaxCurve positionAmount { get => s.Get(nameof(positionAmount), new MinMaxCurve(1f)); set => s.Set(nameof(positionAmount), value); }
            public MinMaxCurve rotationAmount { get => s.Get(nameof(rotationAmount), new MinMaxCurve(0f)); set => s.Set(nameof(rotationAmount), value); }
            public MinMaxCurve sizeAmount { get => s.Get(nameof(sizeAmount), new MinMaxCurve(0f)); set => s.Set(nameof(sizeAmount), value); }
        }

        public struct CollisionModule
        {
            private readonly ModuleState s;

            internal CollisionModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemCollisionType type { get => s.Get(nameof(type), ParticleSystemCollisionType.Planes); set => s.Set(nameof(type), value); }
            public ParticleSystemCollisionMode mode { get => s.Get(nameof(mode), ParticleSystemCollisionMode.Collision3D); set => s.Set(nameof(mode), value); }
            public MinMaxCurve dampen { get => s.Get(nameof(dampen), new MinMaxCurve(0f)); set => s.Set(nameof(dampen), value); }
            public float dampenMultiplier { get => dampen.curveMultiplier; set => dampen = WithScalar(dampen, value); }
            public MinMaxCurve bounce { get => s.Get(nameof(bounce), new MinMaxCurve(1f)); set => s.Set(nameof(bounce), value); }
            public float bounceMultiplier { get => bounce.curveMultiplier; set => bounce = WithScalar(bounce, value); }
            public MinMaxCurve lifetimeLoss { get => s.Get(nameof(lifetimeLoss), new MinMaxCurve(0f)); set => s.Set(nameof(lifetimeLoss), value); }
            public float lifetimeLossMultiplier { get => lifetimeLoss.curveMultiplier; set => lifetimeLoss = WithScalar(lifetimeLoss, value); }
            public float minKillSpeed { get => s.Get(nameof(minKillSpeed), 0f); set => s.Set(nameof(minKillSpeed), value); }
            public float maxKillSpeed { get => s.Get(nameof(maxKillSpeed), 10000f); set => s.Set(nameof(maxKillSpeed), value); }
            public LayerMask collidesWith { get => s.Get(nameof(collidesWith), new LayerMask { value = -1 }); set => s.Set(nameof(collidesWith), value); }
            public bool enableDynamicColliders { get => s.Get(nameof(enableDynamicColliders), true); set => s.Set(nameof(enableDynamicColliders), value); }
            public int maxCollisionShapes { get => s.Get(nameof(maxCollisionShapes), 256); set => s.Set(nameof(maxCollisionShapes), value); }
            public ParticleSystemCollisionQuality quality { get => s.Get(nameof(quality), ParticleSystemCollisionQuality.High); set => s.Set(nameof(quality), value); }
            public float voxelSize { get => s.Get(nameof(voxelSize), 0.5f); set => s.Set(nameof(voxelSize), value); }
            public float radiusScale { get => s.Get(nameof(radiusScale), 1f); set => s.Set(nameof(radiusScale), value); }
            public bool sendCollisionMessages { get => s.Get(nameof(sendCollisionMessages), false); set => s.Set(nameof(sendCollisionMessages), value); }
            public float colliderForce { get => s.Get(nameof(colliderForce), 0f); set => s.Set(nameof(colliderForce), value); }
            public bool multiplyColliderForceByCollisionAngle { get => s.Get(nameof(multiplyColliderForceByCollisionAngle), true); set => s.Set(nameof(multiplyColliderForceByCollisionAngle), value); }
            public bool multiplyColliderForceByParticleSpeed { get => s.Get(nameof(multiplyColliderForceByParticleSpeed), false); set => s.Set(nameof(multiplyColliderForceByParticleSpeed), value); }
            public bool multiplyColliderForceByParticleSize { get => s.Get(nameof(multiplyColliderForceByParticleSize), false); set => s.Set(nameof(multiplyColliderForceByParticleSize), value); }

            public int planeCount => s.List<Transform>("planes").Count;

            public void AddPlane(Transform transform) => s.Edit<Transform>("planes", list => list.Add(transform));

            public void RemovePlane(int index) => s.Edit<Transform>("planes", list => list.RemoveAt(index));

            public void SetPlane(int index, Transform transform) => s.Edit<Transform>("planes", list => list[index] = transform);

            public Transform GetPlane(int index) => s.List<Transform>("planes")[index];
        }

        public struct TriggerModule
        {
            private readonly ModuleState s;

            internal TriggerModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemOverlapAction inside { get => s.Get(nameof(inside), ParticleSystemOverlapAction.Kill); set => s.Set(nameof(inside), value); }
            public ParticleSystemOverlapAction outside { get => s.Get(nameof(outside), ParticleSystemOverlapAction.Ignore); set => s.Set(nameof(outside), value); }
            public ParticleSystemOverlapAction enter { get => s.Get(nameof(enter), ParticleSystemOverlapAction.Ignore); set => s.Set(nameof(enter), value); }
            public ParticleSystemOverlapAction exit { get => s.Get(nameof(exit), ParticleSystemOverlapAction.Ignore); set => s.Set(nameof(exit), value); }
            public ParticleSystemColliderQueryMode colliderQueryMode { get => s.Get(nameof(colliderQueryMode), ParticleSystemColliderQueryMode.Disabled); set => s.Set(nameof(colliderQueryMode), value); }
            public float radiusScale { get => s.Get(nameof(radiusScale), 1f); set => s.Set(nameof(radiusScale), value); }

            public int colliderCount => s.List<Component>("colliders").Count;

            public void AddCollider(Component collider) => s.Edit<Component>("colliders", list => list.Add(collider));

            public void RemoveCollider(int index) => s.Edit<Component>("colliders", list => list.RemoveAt(index));

            public void SetCollider(int index, Component collider) => s.Edit<Component>("colliders", list => list[index] = collider);

            public Component GetCollider(int index) => s.List<Component>("colliders")[index];
        }

        public struct SubEmittersModule
        {
            private readonly ModuleState s;

            internal SubEmittersModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }

            public int subEmittersCount => s.List<SubEmitter>("subEmitters").Count;

            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties)
                => s.Edit<SubEmitter>("subEmitters", list => list.Add(new SubEmitter { system = subEmitter, type = type, properties = properties, emitProbability = 1f }));

            public void RemoveSubEmitter(int index) => s.Edit<SubEmitter>("subEmitters", list => list.RemoveAt(index));

            public void SetSubEmitterSystem(int index, ParticleSystem subEmitter) => s.Edit<SubEmitter>("subEmitters", list => { SubEmitter entry = list[index]; entry.system = subEmitter; list[index] = entry; });

            public void SetSubEmitterType(int index, ParticleSystemSubEmitterType type) => s.Edit<SubEmitter>("subEmitters", list => { SubEmitter entry = list[index]; entry.type = type; list[index] = entry; });

            public void SetSubEmitterProperties(int index, ParticleSystemSubEmitterProperties properties) => s.Edit<SubEmitter>("subEmitters", list => { SubEmitter entry = list[index]; entry.properties = properties; list[index] = entry; });

            public void SetSubEmitterEmitProbability(int index, float emitProbability) => s.Edit<SubEmitter>("subEmitters", list => { SubEmitter entry = list[index]; entry.emitProbability = emitProbability; list[index] = entry; });
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ModuleState s;

            internal TextureSheetAnimationModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemAnimationMode mode { get => s.Get(nameof(mode), ParticleSystemAnimationMode.Grid); set => s.Set(nameof(mode), value); }
            public ParticleSystemAnimationTimeMode timeMode { get => s.Get(nameof(timeMode), ParticleSystemAnimationTimeMode.Lifetime); set => s.Set(nameof(timeMode), value); }
            public float fps { get => s.Get(nameof(fps), 30f); set => s.Set(nameof(fps), value); }
            public int numTilesX { get => s.Get(nameof(numTilesX), 1); set => s.Set(nameof(numTilesX), value); }
            public int numTilesY { get => s.Get(nameof(numTilesY), 1); set => s.Set(nameof(numTilesY), value); }
            public ParticleSystemAnimationType animation { get => s.Get(nameof(animation), ParticleSystemAnimationType.WholeSheet); set => s.Set(nameof(animation), value); }
            public ParticleSystemAnimationRowMode rowMode { get => s.Get(nameof(rowMode), ParticleSystemAnimationRowMode.Custom); set => s.Set(nameof(rowMode), value); }
            public MinMaxCurve frameOverTime { get => s.Get(nameof(frameOverTime), new MinMaxCurve(1f, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)))); set => s.Set(nameof(frameOverTime), value); }
            public float frameOverTimeMultiplier { get => frameOverTime.curveMultiplier; set => frameOverTime = WithScalar(frameOverTime, value); }
            public MinMaxCurve startFrame { get => s.Get(nameof(startFrame), new MinMaxCurve(0f)); set => s.Set(nameof(startFrame), value); }
            public float startFrameMultiplier { get => startFrame.curveMultiplier; set => startFrame = WithScalar(startFrame, value); }
            public int cycleCount { get => s.Get(nameof(cycleCount), 1); set => s.Set(nameof(cycleCount), value); }
            public int rowIndex { get => s.Get(nameof(rowIndex), 0); set => s.Set(nameof(rowIndex), value); }
            public UVChannelFlags uvChannelMask { get => s.Get(nameof(uvChannelMask), UVChannelFlags.UV0 | UVChannelFlags.UV1 | UVChannelFlags.UV2 | UVChannelFlags.UV3); set => s.Set(nameof(uvChannelMask), value); }
            public Vector2 speedRange { get => s.Get(nameof(speedRange), new Vector2(0f, 1f)); set => s.Set(nameof(speedRange), value); }

            public int spriteCount => s.List<Sprite>("sprites").Count;

            public void AddSprite(Sprite sprite) => s.Edit<Sprite>("sprites", list => list.Add(sprite));

            public void RemoveSprite(int index) => s.Edit<Sprite>("sprites", list => list.RemoveAt(index));

            public void SetSprite(int index, Sprite sprite) => s.Edit<Sprite>("sprites", list => list[index] = sprite);
        }

        public struct LightsModule
        {
            private readonly ModuleState s;

            internal LightsModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public float ratio { get => s.Get(nameof(ratio), 0f); set => s.Set(nameof(ratio), value); }
            public bool useRandomDistribution { get => s.Get(nameof(useRandomDistribution), true); set => s.Set(nameof(useRandomDistribution), value); }
            public Light light { get => s.Get(nameof(light), (Light)null); set => s.Set(nameof(light), value); }
            public bool useParticleColor { get => s.Get(nameof(useParticleColor), true); set => s.Set(nameof(useParticleColor), value); }
            public bool sizeAffectsRange { get => s.Get(nameof(sizeAffectsRange), true); set => s.Set(nameof(sizeAffectsRange), value); }
            public bool alphaAffectsIntensity { get => s.Get(nameof(alphaAffectsIntensity), true); set => s.Set(nameof(alphaAffectsIntensity), value); }
            public MinMaxCurve range { get => s.Get(nameof(range), new MinMaxCurve(1f)); set => s.Set(nameof(range), value); }
            public float rangeMultiplier { get => range.curveMultiplier; set => range = WithScalar(range, value); }
            public MinMaxCurve intensity { get => s.Get(nameof(intensity), new MinMaxCurve(1f)); set => s.Set(nameof(intensity), value); }
            public float intensityMultiplier { get => intensity.curveMultiplier; set => intensity = WithScalar(intensity, value); }
            public int maxLights { get => s.Get(nameof(maxLights), 20); set => s.Set(nameof(maxLights), value); }
        }

        public struct TrailModule
        {
            private readonly ModuleState s;

            internal TrailModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }
            public ParticleSystemTrailMode mode { get => s.Get(nameof(mode), ParticleSystemTrailMode.PerParticle); set => s.Set(nameof(mode), value); }
            public float ratio { get => s.Get(nameof(ratio), 1f); set => s.Set(nameof(ratio), value); }
            public MinMaxCurve lifetime { get => s.Get(nameof(lifetime), new MinMaxCurve(1f)); set => s.Set(nameof(lifetime), value); }
            public float lifetimeMultiplier { get => lifetime.curveMultiplier; set => lifetime = WithScalar(lifetime, value); }
            public float minVertexDistance { get => s.Get(nameof(minVertexDistance), 0.2f); set => s.Set(nameof(minVertexDistance), value); }
            public ParticleSystemTrailTextureMode textureMode { get => s.Get(nameof(textureMode), ParticleSystemTrailTextureMode.Stretch); set => s.Set(nameof(textureMode), value); }
            public Vector2 textureScale { get => s.Get(nameof(textureScale), new Vector2(1f, 1f)); set => s.Set(nameof(textureScale), value); }
            public bool worldSpace { get => s.Get(nameof(worldSpace), false); set => s.Set(nameof(worldSpace), value); }
            public bool dieWithParticles { get => s.Get(nameof(dieWithParticles), true); set => s.Set(nameof(dieWithParticles), value); }
            public bool sizeAffectsWidth { get => s.Get(nameof(sizeAffectsWidth), true); set => s.Set(nameof(sizeAffectsWidth), value); }
            public bool sizeAffectsLifetime { get => s.Get(nameof(sizeAffectsLifetime), false); set => s.Set(nameof(sizeAffectsLifetime), value); }
            public bool inheritParticleColor { get => s.Get(nameof(inheritParticleColor), true); set => s.Set(nameof(inheritParticleColor), value); }
            public MinMaxGradient colorOverLifetime { get => s.Get(nameof(colorOverLifetime), new MinMaxGradient(new Color(1f, 1f, 1f, 1f))); set => s.Set(nameof(colorOverLifetime), value); }
            public MinMaxCurve widthOverTrail { get => s.Get(nameof(widthOverTrail), new MinMaxCurve(1f)); set => s.Set(nameof(widthOverTrail), value); }
            public float widthOverTrailMultiplier { get => widthOverTrail.curveMultiplier; set => widthOverTrail = WithScalar(widthOverTrail, value); }
            public MinMaxGradient colorOverTrail { get => s.Get(nameof(colorOverTrail), new MinMaxGradient(new Color(1f, 1f, 1f, 1f))); set => s.Set(nameof(colorOverTrail), value); }
            public bool generateLightingData { get => s.Get(nameof(generateLightingData), false); set => s.Set(nameof(generateLightingData), value); }
            public int ribbonCount { get => s.Get(nameof(ribbonCount), 1); set => s.Set(nameof(ribbonCount), value); }
            public float shadowBias { get => s.Get(nameof(shadowBias), 0.5f); set => s.Set(nameof(shadowBias), value); }
            public bool splitSubEmitterRibbons { get => s.Get(nameof(splitSubEmitterRibbons), false); set => s.Set(nameof(splitSubEmitterRibbons), value); }
            public bool attachRibbonsToTransform { get => s.Get(nameof(attachRibbonsToTransform), false); set => s.Set(nameof(attachRibbonsToTransform), value); }
        }

        public struct CustomDataModule
        {
            private readonly ModuleState s;

            internal CustomDataModule(ModuleState state)
            {
                s = state;
            }

            public bool enabled { get => s.Get(nameof(enabled), false); set => s.Set(nameof(enabled), value); }

            public void SetMode(ParticleSystemCustomData stream, ParticleSystemCustomDataMode mode) => s.Set("mode" + stream, mode);

            public ParticleSystemCustomDataMode GetMode(ParticleSystemCustomData stream) => s.Get("mode" + stream, ParticleSystemCustomDataMode.Disabled);

            public void SetVectorComponentCount(ParticleSystemCustomData stream, int count) => s.Set("count" + stream, count);

            public int GetVectorComponentCount(ParticleSystemCustomData stream) => s.Get("count" + stream, 4);

            public void SetVector(ParticleSystemCustomData stream, int component, MinMaxCurve curve) => s.Set("vector" + stream + component, curve);

            public MinMaxCurve GetVector(ParticleSystemCustomData stream, int component) => s.Get("vector" + stream + component, new MinMaxCurve(0f));

            public void SetColor(ParticleSystemCustomData stream, MinMaxGradient gradient) => s.Set("color" + stream, gradient);

            public MinMaxGradient GetColor(ParticleSystemCustomData stream) => s.Get("color" + stream, new MinMaxGradient(new Color(1f, 1f, 1f, 1f)));
        }
    }
}
