// A plain stand-in for the Unity host: the particle system enums.
using System;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local,
        World,
        Custom
    }

    public enum ParticleSystemShapeMultiModeValue
    {
        Random,
        Loop,
        PingPong,
        BurstSpread
    }

    public enum ParticleSystemCullingMode
    {
        Automatic,
        PauseAndCatchup,
        Pause,
        AlwaysSimulate
    }

    public enum ParticleSystemEmitterVelocityMode
    {
        Transform,
        Rigidbody,
        Custom
    }

    public enum ParticleSystemGravitySource
    {
        Physics3D,
        Physics2D
    }

    public enum ParticleSystemRingBufferMode
    {
        Disabled,
        PauseUntilReplaced,
        LoopUntilReplaced
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy,
        Local,
        Shape
    }

    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    public enum ParticleSystemNoiseQuality
    {
        Low,
        Medium,
        High
    }

    public enum ParticleSystemCustomDataMode
    {
        Disabled,
        Vector,
        Color
    }

    public enum ParticleSystemCustomData
    {
        Custom1,
        Custom2
    }

    public enum ParticleSystemShapeType
    {
        Sphere,
        SphereShell,
        Hemisphere,
        HemisphereShell,
        Cone,
        Box,
        Mesh,
        ConeShell,
        ConeVolume,
        ConeVolumeShell,
        Circle,
        CircleEdge,
        SingleSidedEdge,
        MeshRenderer,
        SkinnedMeshRenderer,
        BoxShell,
        BoxEdge,
        Donut,
        Rectangle,
        Sprite,
        SpriteRenderer
    }

    public enum ParticleSystemMeshShapeType
    {
        Vertex,
        Edge,
        Triangle
    }

    public enum ParticleSystemShapeTextureChannel
    {
        Red,
        Green,
        Blue,
        Alpha
    }

    public enum ParticleSystemSubEmitterType
    {
        Birth,
        Collision,
        Death,
        Trigger,
        Manual
    }

    public enum ParticleSystemAnimationMode
    {
        Grid,
        Sprites
    }

    public enum ParticleSystemAnimationTimeMode
    {
        Lifetime,
        Speed,
        FPS
    }

    public enum ParticleSystemAnimationType
    {
        WholeSheet,
        SingleRow
    }

    public enum ParticleSystemAnimationRowMode
    {
        Custom,
        Random,
        MeshIndex
    }

    public enum ParticleSystemInheritVelocityMode
    {
        Initial,
        Current
    }

    public enum ParticleSystemGameObjectFilter
    {
        LayerMask,
        List,
        LayerMaskAndList
    }

    public enum ParticleSystemTrailMode
    {
        PerParticle,
        Ribbon
    }

    public enum ParticleSystemTrailTextureMode
    {
        Stretch,
        Tile,
        DistributePerSegment,
        RepeatPerSegment,
        Static
    }

    public enum ParticleSystemRenderMode
    {
        Billboard,
        Stretch,
        HorizontalBillboard,
        VerticalBillboard,
        Mesh,
        None
    }

    public enum ParticleSystemRenderSpace
    {
        View,
        World,
        Local,
        Facing,
        Velocity
    }

    public enum ParticleSystemSortMode
    {
        None,
        Distance,
        OldestInFront,
        YoungestInFront,
        Depth
    }

    public enum ParticleSystemMeshDistribution
    {
        UniformRandom,
        NonUniformRandom
    }

    public enum ParticleSystemCollisionType
    {
        Planes,
        World
    }

    public enum ParticleSystemCollisionMode
    {
        Collision3D,
        Collision2D
    }

    public enum ParticleSystemCollisionQuality
    {
        High,
        Medium,
        Low
    }

    public enum ParticleSystemOverlapAction
    {
        Ignore,
        Kill,
        Callback
    }

    public enum ParticleSystemColliderQueryMode
    {
        Disabled,
        One,
        All
    }

    [Flags]
    public enum ParticleSystemSubEmitterProperties
    {
        InheritNothing = 0,
        InheritColor = 1,
        InheritSize = 2,
        InheritRotation = 4,
        InheritLifetime = 8,
        InheritDuration = 16,
        InheritEverything = 31
    }
}
