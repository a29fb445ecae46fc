/*
 * Records the settings of a freshly added Unity ParticleSystem and its ParticleSystemRenderer
 * once, then exposes them as static readonly fields grouped by module. On first use, the private
 * Defaults field calls ParticleSnapshot.Capture. Capture builds a hidden throwaway GameObject,
 * adds a particle system, reads every module into a ParticleSnapshot, deep-copies curves and
 * gradients, and destroys the object. Each nested *Values class then copies its slice of that
 * snapshot into its own static readonly fields in a static constructor. Callers can therefore
 * read, for example, MainModuleValues.Duration without touching a live particle system. Nothing
 * here writes back to any particle system.
 */
namespace Common
{
	/// <summary>
	/// The class is a static holder with no instance members. The private Defaults field is the
	/// single source for every nested class. The nested static classes read Defaults from their own
	/// static constructors, so touching any of them first pulls in SnapshotCache's own
	/// initialization, and with it the capture, before their fields are set.
	/// </summary>
	internal static class
	SnapshotCache
	{
		/// <summary>
		/// This is set by a static field initializer, and SnapshotCache declares no explicit static
		/// constructor. The runtime may therefore run Capture earlier than the first read of this
		/// field, but never later, and only once per app domain. Creating a GameObject is a Unity
		/// API call, so that first read has to happen where Unity allows object creation, normally
		/// the main thread. If Capture throws, the type initializer fails. Every later access to
		/// SnapshotCache, including through a nested class that reads Defaults, then raises
		/// TypeInitializationException rather than retrying.
		/// </summary>
		private static readonly ParticleSnapshot
		Defaults = ParticleSnapshot.Capture();
		/// <summary>
		/// This class is the read-only view of the main module defaults. Each field is a plain
		/// assignment from the matching Main-prefixed snapshot field. MinMaxCurve and
		/// MinMaxGradient are structs, so the assignment duplicates their scalars and modes. The
		/// AnimationCurve and Gradient objects inside them are shared with Defaults, so editing
		/// such a curve through one path shows through the other.
		/// </summary>
		internal static class
		MainModuleValues
		{
			/// <summary>
			/// From CullingMode onward, each field mirrors the main module property of the same
			/// name one for one. No value is recomputed, clamped or validated on the way from the
			/// snapshot.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystemCullingMode
			CullingMode;
			internal static readonly float
			Duration;
			internal static readonly bool
			Loop,
			Prewarm;
			/// <summary>
			/// Each curve is kept next to its separate Multiplier field. Both were read
			/// independently from the module, and nothing here reconciles or combines them.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartDelay;
			internal static readonly float
			StartDelayMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartLifetime;
			internal static readonly float
			StartLifetimeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartSpeed;
			internal static readonly float
			StartSpeedMultiplier;
			/// <summary>
			/// This flag picks between the single StartSize curve and the per-axis StartSizeX,
			/// StartSizeY and StartSizeZ curves. All four curves and their multipliers are captured
			/// whatever the flag's value.
			/// </summary>
			internal static readonly bool
			StartSize3D;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartSize;
			internal static readonly float
			StartSizeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartSizeX;
			internal static readonly float
			StartSizeXMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartSizeY;
			internal static readonly float
			StartSizeYMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartSizeZ;
			internal static readonly float
			StartSizeZMultiplier;
			/// <summary>
			/// The same split as StartSize3D applies here: one StartRotation curve plus per-axis X,
			/// Y and Z curves, each with its multiplier, all captured regardless of this flag.
			/// </summary>
			internal static readonly bool
			StartRotation3D;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartRotation;
			internal static readonly float
			StartRotationMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartRotationX;
			internal static readonly float
			StartRotationXMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartRotationY;
			internal static readonly float
			StartRotationYMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartRotationZ;
			/// <summary>
			/// FlipRotation shares this float declaration with StartRotationZMultiplier. It holds
			/// the main module's flipRotation exactly as read, typed float rather than bool.
			/// </summary>
			internal static readonly float
			StartRotationZMultiplier,
			FlipRotation;
			/// <summary>
			/// StartColor is copied by value from Defaults. Its colours are plain values, while the
			/// Gradient objects inside were created by Capture and are shared with the snapshot.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			StartColor;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			GravityModifier;
			internal static readonly float
			GravityModifierMultiplier;
			internal static readonly UnityEngine.ParticleSystemGravitySource
			GravitySource;
			internal static readonly UnityEngine.ParticleSystemSimulationSpace
			SimulationSpace;
			/// <summary>
			/// This is kept as whatever Transform reference the fresh main module returned. Unlike
			/// the curves, it is not cloned, and readonly only stops the field being reassigned.
			/// </summary>
			internal static readonly UnityEngine.Transform
			CustomSimulationSpace;
			internal static readonly UnityEngine.ParticleSystemEmitterVelocityMode
			EmitterVelocityMode;
			/// <summary>
			/// EmitterVelocity is a Vector3 value copied as read from the fresh main module.
			/// </summary>
			internal static readonly UnityEngine.Vector3
			EmitterVelocity;
			internal static readonly float
			SimulationSpeed;
			internal static readonly UnityEngine.ParticleSystemScalingMode
			ScalingMode;
			internal static readonly bool
			PlayOnAwake;
			internal static readonly int
			MaxParticles;
			internal static readonly UnityEngine.ParticleSystemStopAction
			StopAction;
			internal static readonly bool
			UseUnscaledTime;
			internal static readonly UnityEngine.ParticleSystemRingBufferMode
			RingBufferMode;
			internal static readonly UnityEngine.Vector2
			RingBufferLoopRange;
			/// <summary>
			/// This value comes from the ParticleSystem object itself rather than from its main
			/// module, although it is grouped here with the main settings.
			/// </summary>
			internal static readonly bool
			UseAutoRandomSeed;
			/// <summary>
			/// Capture assigns a literal 0 to the snapshot's seed instead of reading the particle
			/// system. This field is therefore 0 in every process, whatever the system would have
			/// reported.
			/// </summary>
			internal static readonly uint
			RandomSeed;
			/// <summary>
			/// This runs exactly once, at the first reference to any MainModuleValues member; an
			/// explicit static constructor is never run earlier than that. It only copies fields
			/// from Defaults, so the order of the assignments carries no meaning. Adding a setting
			/// needs a snapshot field, a read in Capture and one line here.
			/// </summary>
			static
			MainModuleValues()
			{
				CullingMode = Defaults.MainCullingMode;
				Duration = Defaults.MainDuration;
				Loop = Defaults.MainLoop;
				Prewarm = Defaults.MainPrewarm;
				StartDelay = Defaults.MainStartDelay;
				StartDelayMultiplier = Defaults.MainStartDelayMultiplier;
				StartLifetime = Defaults.MainStartLifetime;
				StartLifetimeMultiplier = Defaults.MainStartLifetimeMultiplier;
				StartSpeed = Defaults.MainStartSpeed;
				StartSpeedMultiplier = Defaults.MainStartSpeedMultiplier;
				StartSize3D = Defaults.MainStartSize3D;
				StartSize = Defaults.MainStartSize;
				StartSizeMultiplier = Defaults.MainStartSizeMultiplier;
				StartSizeX = Defaults.MainStartSizeX;
				StartSizeXMultiplier = Defaults.MainStartSizeXMultiplier;
				StartSizeY = Defaults.MainStartSizeY;
				StartSizeYMultiplier = Defaults.MainStartSizeYMultiplier;
				StartSizeZ = Defaults.MainStartSizeZ;
				StartSizeZMultiplier = Defaults.MainStartSizeZMultiplier;
				StartRotation3D = Defaults.MainStartRotation3D;
				StartRotation = Defaults.MainStartRotation;
				StartRotationMultiplier = Defaults.MainStartRotationMultiplier;
				StartRotationX = Defaults.MainStartRotationX;
				StartRotationXMultiplier = Defaults.MainStartRotationXMultiplier;
				StartRotationY = Defaults.MainStartRotationY;
				StartRotationYMultiplier = Defaults.MainStartRotationYMultiplier;
				StartRotationZ = Defaults.MainStartRotationZ;
				StartRotationZMultiplier = Defaults.MainStartRotationZMultiplier;
				FlipRotation = Defaults.MainFlipRotation;
				StartColor = Defaults.MainStartColor;
				GravityModifier = Defaults.MainGravityModifier;
				GravityModifierMultiplier = Defaults.MainGravityModifierMultiplier;
				GravitySource = Defaults.MainGravitySource;
				SimulationSpace = Defaults.MainSimulationSpace;
				CustomSimulationSpace = Defaults.MainCustomSimulationSpace;
				EmitterVelocityMode = Defaults.MainEmitterVelocityMode;
				EmitterVelocity = Defaults.MainEmitterVelocity;
				SimulationSpeed = Defaults.MainSimulationSpeed;
				ScalingMode = Defaults.MainScalingMode;
				PlayOnAwake = Defaults.MainPlayOnAwake;
				MaxParticles = Defaults.MainMaxParticles;
				StopAction = Defaults.MainStopAction;
				UseUnscaledTime = Defaults.MainUseUnscaledTime;
				RingBufferMode = Defaults.MainRingBufferMode;
				RingBufferLoopRange = Defaults.MainRingBufferLoopRange;
				UseAutoRandomSeed = Defaults.MainUseAutoRandomSeed;
				RandomSeed = Defaults.MainRandomSeed;
			}
		}

		/// <summary>
		/// This class holds the defaults of the shape module. Object references such as Mesh,
		/// Sprite and Texture are stored as the references the fresh module returned. The three
		/// MinMaxCurve speed fields were deep-copied by Capture.
		/// </summary>
		internal static class
		ShapeModuleValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystemShapeType
			Type;
			internal static readonly UnityEngine.ParticleSystemMeshShapeType
			MeshType;
			/// <summary>
			/// Mesh, MeshRenderer, SkinnedMeshRenderer, Sprite, SpriteRenderer and Texture hold
			/// whatever references the fresh module reported. Readonly blocks reassigning the field
			/// but not changes to a referenced Unity object.
			/// </summary>
			internal static readonly UnityEngine.Mesh
			Mesh;
			internal static readonly UnityEngine.MeshRenderer
			MeshRenderer;
			internal static readonly UnityEngine.SkinnedMeshRenderer
			SkinnedMeshRenderer;
			internal static readonly UnityEngine.Sprite
			Sprite;
			internal static readonly UnityEngine.SpriteRenderer
			SpriteRenderer;
			internal static readonly UnityEngine.Texture2D
			Texture;
			internal static readonly UnityEngine.ParticleSystemShapeTextureChannel
			TextureClipChannel;
			internal static readonly float
			TextureClipThreshold;
			internal static readonly int
			TextureUVChannel;
			internal static readonly bool
			TextureColorAffectsParticles,
			TextureAlphaAffectsParticles,
			TextureBilinearFiltering,
			UseMeshColors,
			UseMeshMaterialIndex;
			internal static readonly int
			MeshMaterialIndex;
			/// <summary>
			/// MeshSpawnMode, RadiusMode and ArcMode share the ParticleSystemShapeMultiModeValue
			/// enum. Each has its own Spread value and Speed curve with multiplier, captured
			/// alongside it.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystemShapeMultiModeValue
			MeshSpawnMode;
			internal static readonly float
			MeshSpawnSpread;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			MeshSpawnSpeed;
			internal static readonly float
			MeshSpawnSpeedMultiplier;
			internal static readonly bool
			AlignToDirection;
			internal static readonly float
			RandomDirectionAmount;
			internal static readonly float
			SphericalDirectionAmount;
			internal static readonly float
			RandomPositionAmount;
			/// <summary>
			/// Position, Rotation, Scale and BoxThickness are Vector3 values. They were copied out
			/// of the shape module, so they do not track any live transform.
			/// </summary>
			internal static readonly UnityEngine.Vector3
			Position;
			internal static readonly UnityEngine.Vector3
			Rotation;
			internal static readonly UnityEngine.Vector3
			Scale;
			internal static readonly UnityEngine.Vector3
			BoxThickness;
			internal static readonly float
			NormalOffset;
			internal static readonly float
			Radius;
			internal static readonly float
			RadiusThickness;
			internal static readonly UnityEngine.ParticleSystemShapeMultiModeValue
			RadiusMode;
			internal static readonly float
			RadiusSpread;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			RadiusSpeed;
			internal static readonly float
			RadiusSpeedMultiplier;
			internal static readonly float
			DonutRadius;
			internal static readonly float
			Angle;
			internal static readonly float
			Length;
			internal static readonly float
			Arc;
			internal static readonly UnityEngine.ParticleSystemShapeMultiModeValue
			ArcMode;
			internal static readonly float
			ArcSpread;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			ArcSpeed;
			internal static readonly float
			ArcSpeedMultiplier;
			/// <summary>
			/// This is a one-time, field-by-field copy from the Shape-prefixed snapshot fields. It
			/// is triggered by the first reference to any ShapeModuleValues member and, like the
			/// other nested constructors, it reads Defaults only.
			/// </summary>
			static
			ShapeModuleValues()
			{
				Enabled = Defaults.ShapeEnabled;
				Type = Defaults.ShapeType;
				MeshType = Defaults.ShapeMeshType;
				Mesh = Defaults.ShapeMesh;
				MeshRenderer = Defaults.ShapeMeshRenderer;
				SkinnedMeshRenderer = Defaults.ShapeSkinnedMeshRenderer;
				Sprite = Defaults.ShapeSprite;
				SpriteRenderer = Defaults.ShapeSpriteRenderer;
				Texture = Defaults.ShapeTexture;
				TextureClipChannel = Defaults.ShapeTextureClipChannel;
				TextureClipThreshold = Defaults.ShapeTextureClipThreshold;
				TextureUVChannel = Defaults.ShapeTextureUVChannel;
				TextureColorAffectsParticles = Defaults.ShapeTextureColorAffectsParticles;
				TextureAlphaAffectsParticles = Defaults.ShapeTextureAlphaAffectsParticles;
				TextureBilinearFiltering = Defaults.ShapeTextureBilinearFiltering;
				UseMeshColors = Defaults.ShapeUseMeshColors;
				UseMeshMaterialIndex = Defaults.ShapeUseMeshMaterialIndex;
				MeshMaterialIndex = Defaults.ShapeMeshMaterialIndex;
				MeshSpawnMode = Defaults.ShapeMeshSpawnMode;
				MeshSpawnSpread = Defaults.ShapeMeshSpawnSpread;
				MeshSpawnSpeed = Defaults.ShapeMeshSpawnSpeed;
				MeshSpawnSpeedMultiplier = Defaults.ShapeMeshSpawnSpeedMultiplier;
				AlignToDirection = Defaults.ShapeAlignToDirection;
				RandomDirectionAmount = Defaults.ShapeRandomDirectionAmount;
				SphericalDirectionAmount = Defaults.ShapeSphericalDirectionAmount;
				RandomPositionAmount = Defaults.ShapeRandomPositionAmount;
				Position = Defaults.ShapePosition;
				Rotation = Defaults.ShapeRotation;
				Scale = Defaults.ShapeScale;
				BoxThickness = Defaults.ShapeBoxThickness;
				NormalOffset = Defaults.ShapeNormalOffset;
				Radius = Defaults.ShapeRadius;
				RadiusThickness = Defaults.ShapeRadiusThickness;
				RadiusMode = Defaults.ShapeRadiusMode;
				RadiusSpread = Defaults.ShapeRadiusSpread;
				RadiusSpeed = Defaults.ShapeRadiusSpeed;
				RadiusSpeedMultiplier = Defaults.ShapeRadiusSpeedMultiplier;
				DonutRadius = Defaults.ShapeDonutRadius;
				Angle = Defaults.ShapeAngle;
				Length = Defaults.ShapeLength;
				Arc = Defaults.ShapeArc;
				ArcMode = Defaults.ShapeArcMode;
				ArcSpread = Defaults.ShapeArcSpread;
				ArcSpeed = Defaults.ShapeArcSpeed;
				ArcSpeedMultiplier = Defaults.ShapeArcSpeedMultiplier;
			}
		}

		/// <summary>
		/// This class holds the velocity-over-lifetime defaults: the linear X, Y and Z curves, the
		/// orbital and orbital-offset curves, radial and speed-modifier curves, each paired with
		/// its multiplier, plus the simulation space for the linear velocities.
		/// </summary>
		internal static class
		VelocityLifetimeValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X,
			Y;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			XMultiplier;
			internal static readonly float
			YMultiplier;
			internal static readonly float
			ZMultiplier;
			/// <summary>
			/// The orbital and orbital-offset curves follow the same X/Y/Z-plus-multiplier layout
			/// as the linear curves above. Each curve and multiplier is an independent assignment
			/// from the snapshot.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			OrbitalX,
			OrbitalY;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			OrbitalZ;
			internal static readonly float
			OrbitalXMultiplier;
			internal static readonly float
			OrbitalYMultiplier;
			internal static readonly float
			OrbitalZMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			OrbitalOffsetX,
			OrbitalOffsetY;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			OrbitalOffsetZ;
			internal static readonly float
			OrbitalOffsetXMultiplier;
			internal static readonly float
			OrbitalOffsetYMultiplier;
			internal static readonly float
			OrbitalOffsetZMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Radial;
			internal static readonly float
			RadialMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			SpeedModifier;
			internal static readonly float
			SpeedModifierMultiplier;
			/// <summary>
			/// Space is the velocity module's own simulation space. It is separate from
			/// MainModuleValues.SimulationSpace and is captured independently.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystemSimulationSpace
			Space;
			/// <summary>
			/// This copies the Velocity-prefixed snapshot fields once, on first reference to any
			/// member of this class.
			/// </summary>
			static
			VelocityLifetimeValues()
			{
				Enabled = Defaults.VelocityEnabled;
				X = Defaults.VelocityX;
				Y = Defaults.VelocityY;
				Z = Defaults.VelocityZ;
				XMultiplier = Defaults.VelocityXMultiplier;
				YMultiplier = Defaults.VelocityYMultiplier;
				ZMultiplier = Defaults.VelocityZMultiplier;
				OrbitalX = Defaults.VelocityOrbitalX;
				OrbitalY = Defaults.VelocityOrbitalY;
				OrbitalZ = Defaults.VelocityOrbitalZ;
				OrbitalXMultiplier = Defaults.VelocityOrbitalXMultiplier;
				OrbitalYMultiplier = Defaults.VelocityOrbitalYMultiplier;
				OrbitalZMultiplier = Defaults.VelocityOrbitalZMultiplier;
				OrbitalOffsetX = Defaults.VelocityOrbitalOffsetX;
				OrbitalOffsetY = Defaults.VelocityOrbitalOffsetY;
				OrbitalOffsetZ = Defaults.VelocityOrbitalOffsetZ;
				OrbitalOffsetXMultiplier = Defaults.VelocityOrbitalOffsetXMultiplier;
				OrbitalOffsetYMultiplier = Defaults.VelocityOrbitalOffsetYMultiplier;
				OrbitalOffsetZMultiplier = Defaults.VelocityOrbitalOffsetZMultiplier;
				Radial = Defaults.VelocityRadial;
				RadialMultiplier = Defaults.VelocityRadialMultiplier;
				SpeedModifier = Defaults.VelocitySpeedModifier;
				SpeedModifierMultiplier = Defaults.VelocitySpeedModifierMultiplier;
				Space = Defaults.VelocitySpace;
			}
		}

		/// <summary>
		/// This class holds the limit-velocity-over-lifetime defaults. X, Y and Z are the per-axis
		/// limits, and Curve is the single combined limit; SeparateAxes tells which set applies. In
		/// the snapshot, Curve and CurveMultiplier come from the module's limit and
		/// limitMultiplier.
		/// </summary>
		internal static class
		LimitVelocityValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X;
			internal static readonly float
			XMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Y;
			internal static readonly float
			YMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			ZMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Curve;
			internal static readonly float
			CurveMultiplier,
			Dampen;
			internal static readonly bool
			SeparateAxes;
			internal static readonly UnityEngine.ParticleSystemSimulationSpace
			Space;
			/// <summary>
			/// Drag and its multiplier are read from the same module as the limits. The two flags
			/// below record whether drag scales with particle size and with particle velocity.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Drag;
			internal static readonly float
			DragMultiplier;
			internal static readonly bool
			MultiplyDragByParticleSize,
			MultiplyDragByParticleVelocity;
			/// <summary>
			/// This copies the Limit-prefixed snapshot fields once, on first reference to this
			/// class.
			/// </summary>
			static
			LimitVelocityValues()
			{
				Enabled = Defaults.LimitEnabled;
				X = Defaults.LimitX;
				XMultiplier = Defaults.LimitXMultiplier;
				Y = Defaults.LimitY;
				YMultiplier = Defaults.LimitYMultiplier;
				Z = Defaults.LimitZ;
				ZMultiplier = Defaults.LimitZMultiplier;
				Curve = Defaults.LimitCurve;
				CurveMultiplier = Defaults.LimitCurveMultiplier;
				Dampen = Defaults.LimitDampen;
				SeparateAxes = Defaults.LimitSeparateAxes;
				Space = Defaults.LimitSpace;
				Drag = Defaults.LimitDrag;
				DragMultiplier = Defaults.LimitDragMultiplier;
				MultiplyDragByParticleSize = Defaults.LimitMultiplyDragByParticleSize;
				MultiplyDragByParticleVelocity = Defaults.LimitMultiplyDragByParticleVelocity;
			}
		}

		/// <summary>
		/// This class holds the inherit-velocity defaults: the enabled flag, the Mode enum, and the
		/// Curve with its separate multiplier, taken from particleSystem.inheritVelocity.
		/// </summary>
		internal static class
		InheritVelocityValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystemInheritVelocityMode
			Mode;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Curve;
			internal static readonly float
			CurveMultiplier;
			static
			InheritVelocityValues()
			{
				Enabled = Defaults.InheritEnabled;
				Mode = Defaults.InheritMode;
				Curve = Defaults.InheritCurve;
				CurveMultiplier = Defaults.InheritCurveMultiplier;
			}
		}

		/// <summary>
		/// This class holds the lifetime-by-emitter-speed defaults. Range is the Vector2 read
		/// straight from the module's range. Curve and CurveMultiplier are the module's curve and
		/// curveMultiplier.
		/// </summary>
		internal static class
		LifetimeSpeedValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Curve;
			internal static readonly float
			CurveMultiplier;
			internal static readonly UnityEngine.Vector2
			Range;
			static
			LifetimeSpeedValues()
			{
				Enabled = Defaults.LifetimeSpeedEnabled;
				Curve = Defaults.LifetimeSpeedCurve;
				CurveMultiplier = Defaults.LifetimeSpeedCurveMultiplier;
				Range = Defaults.LifetimeSpeedRange;
			}
		}

		/// <summary>
		/// This class holds the force-over-lifetime defaults. Randomized is the module's randomized
		/// bool, captured next to the three axis curves, their multipliers and the force Space.
		/// </summary>
		internal static class
		ForceLifetimeValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X,
			Y;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			XMultiplier,
			YMultiplier,
			ZMultiplier;
			internal static readonly UnityEngine.ParticleSystemSimulationSpace
			Space;
			internal static readonly bool
			Randomized;
			static
			ForceLifetimeValues()
			{
				Enabled = Defaults.ForceEnabled;
				X = Defaults.ForceX;
				Y = Defaults.ForceY;
				Z = Defaults.ForceZ;
				XMultiplier = Defaults.ForceXMultiplier;
				YMultiplier = Defaults.ForceYMultiplier;
				ZMultiplier = Defaults.ForceZMultiplier;
				Space = Defaults.ForceSpace;
				Randomized = Defaults.ForceRandomized;
			}
		}

		/// <summary>
		/// This class holds the colour-over-lifetime defaults: the enabled flag and a
		/// MinMaxGradient whose Gradient objects were created by Capture's Copy.
		/// </summary>
		internal static class
		ColorLifetimeValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			Color;
			static
			ColorLifetimeValues()
			{
				Enabled = Defaults.ColorLifetimeEnabled;
				Color = Defaults.ColorLifetimeColor;
			}
		}

		/// <summary>
		/// This class holds the colour-by-speed defaults. Range is the Vector2 speed range from the
		/// module, a plain value copy, kept with the gradient.
		/// </summary>
		internal static class
		ColorSpeedValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			Color;
			internal static readonly UnityEngine.Vector2
			Range;
			static
			ColorSpeedValues()
			{
				Enabled = Defaults.ColorSpeedEnabled;
				Color = Defaults.ColorSpeedColor;
				Range = Defaults.ColorSpeedRange;
			}
		}

		/// <summary>
		/// This class holds the size-over-lifetime defaults. As with the main module's start size,
		/// a uniform Size curve and per-axis X, Y and Z curves are all kept, and SeparateAxes
		/// records which one the module uses.
		/// </summary>
		internal static class
		SizeLifetimeValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Size;
			internal static readonly float
			SizeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X;
			internal static readonly float
			XMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Y;
			internal static readonly float
			YMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			ZMultiplier;
			internal static readonly bool
			SeparateAxes;
			static
			SizeLifetimeValues()
			{
				Enabled = Defaults.SizeLifetimeEnabled;
				Size = Defaults.SizeLifetimeSize;
				SizeMultiplier = Defaults.SizeLifetimeSizeMultiplier;
				X = Defaults.SizeLifetimeX;
				XMultiplier = Defaults.SizeLifetimeXMultiplier;
				Y = Defaults.SizeLifetimeY;
				YMultiplier = Defaults.SizeLifetimeYMultiplier;
				Z = Defaults.SizeLifetimeZ;
				ZMultiplier = Defaults.SizeLifetimeZMultiplier;
				SeparateAxes = Defaults.SizeLifetimeSeparateAxes;
			}
		}

		/// <summary>
		/// This has the same layout as SizeLifetimeValues, plus Range, the Vector2 speed range read
		/// from the size-by-speed module.
		/// </summary>
		internal static class
		SizeSpeedValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Size;
			internal static readonly float
			SizeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X;
			internal static readonly float
			XMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Y;
			internal static readonly float
			YMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			ZMultiplier;
			internal static readonly bool
			SeparateAxes;
			internal static readonly UnityEngine.Vector2
			Range;
			static
			SizeSpeedValues()
			{
				Enabled = Defaults.SizeSpeedEnabled;
				Size = Defaults.SizeSpeedSize;
				SizeMultiplier = Defaults.SizeSpeedSizeMultiplier;
				X = Defaults.SizeSpeedX;
				XMultiplier = Defaults.SizeSpeedXMultiplier;
				Y = Defaults.SizeSpeedY;
				YMultiplier = Defaults.SizeSpeedYMultiplier;
				Z = Defaults.SizeSpeedZ;
				ZMultiplier = Defaults.SizeSpeedZMultiplier;
				SeparateAxes = Defaults.SizeSpeedSeparateAxes;
				Range = Defaults.SizeSpeedRange;
			}
		}

		/// <summary>
		/// This class holds the rotation-over-lifetime defaults. Unlike SizeLifetimeValues, it has
		/// no separate uniform curve; only the X, Y and Z curves, their multipliers and the
		/// SeparateAxes flag are kept.
		/// </summary>
		internal static class
		RotationLifetimeValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X;
			internal static readonly float
			XMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Y;
			internal static readonly float
			YMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			ZMultiplier;
			internal static readonly bool
			SeparateAxes;
			static
			RotationLifetimeValues()
			{
				Enabled = Defaults.RotationLifetimeEnabled;
				X = Defaults.RotationLifetimeX;
				XMultiplier = Defaults.RotationLifetimeXMultiplier;
				Y = Defaults.RotationLifetimeY;
				YMultiplier = Defaults.RotationLifetimeYMultiplier;
				Z = Defaults.RotationLifetimeZ;
				ZMultiplier = Defaults.RotationLifetimeZMultiplier;
				SeparateAxes = Defaults.RotationLifetimeSeparateAxes;
			}
		}

		/// <summary>
		/// This has the same layout as RotationLifetimeValues, plus the Vector2 Range from the
		/// rotation-by-speed module.
		/// </summary>
		internal static class
		RotationSpeedValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			X;
			internal static readonly float
			XMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Y;
			internal static readonly float
			YMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Z;
			internal static readonly float
			ZMultiplier;
			internal static readonly bool
			SeparateAxes;
			internal static readonly UnityEngine.Vector2
			Range;
			static
			RotationSpeedValues()
			{
				Enabled = Defaults.RotationSpeedEnabled;
				X = Defaults.RotationSpeedX;
				XMultiplier = Defaults.RotationSpeedXMultiplier;
				Y = Defaults.RotationSpeedY;
				YMultiplier = Defaults.RotationSpeedYMultiplier;
				Z = Defaults.RotationSpeedZ;
				ZMultiplier = Defaults.RotationSpeedZMultiplier;
				SeparateAxes = Defaults.RotationSpeedSeparateAxes;
				Range = Defaults.RotationSpeedRange;
			}
		}

		/// <summary>
		/// This class holds the external-forces defaults. Multiplier is a plain float and
		/// MultiplierCurve a MinMaxCurve, both read separately from the module. InfluenceMask is a
		/// LayerMask struct copied by value.
		/// </summary>
		internal static class
		ExternalForcesValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly float
			Multiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			MultiplierCurve;
			internal static readonly UnityEngine.ParticleSystemGameObjectFilter
			InfluenceFilter;
			internal static readonly UnityEngine.LayerMask
			InfluenceMask;
			static
			ExternalForcesValues()
			{
				Enabled = Defaults.ExternalForcesEnabled;
				Multiplier = Defaults.ExternalForcesMultiplier;
				MultiplierCurve = Defaults.ExternalForcesMultiplierCurve;
				InfluenceFilter = Defaults.ExternalForcesInfluenceFilter;
				InfluenceMask = Defaults.ExternalForcesInfluenceMask;
			}
		}

		/// <summary>
		/// This class holds the noise module defaults. Strength and Remap each come as a uniform
		/// curve plus X, Y and Z variants, with SeparateAxes recording which applies. RemapEnabled
		/// separately gates the remap curves. PositionAmount, RotationAmount and SizeAmount are
		/// curves without multiplier fields.
		/// </summary>
		internal static class
		NoiseValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly bool
			SeparateAxes;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Strength;
			internal static readonly float
			StrengthMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StrengthX;
			internal static readonly float
			StrengthXMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StrengthY;
			internal static readonly float
			StrengthYMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StrengthZ;
			internal static readonly float
			StrengthZMultiplier;
			internal static readonly float
			Frequency;
			internal static readonly bool
			Damping;
			/// <summary>
			/// OctaveCount, OctaveMultiplier and OctaveScale are scalars taken unchanged from the
			/// fresh module, so no deep copy was involved.
			/// </summary>
			internal static readonly int
			OctaveCount;
			internal static readonly float
			OctaveMultiplier,
			OctaveScale;
			internal static readonly UnityEngine.ParticleSystemNoiseQuality
			Quality;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			ScrollSpeed;
			internal static readonly float
			ScrollSpeedMultiplier;
			internal static readonly bool
			RemapEnabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Remap;
			internal static readonly float
			RemapMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			RemapX;
			internal static readonly float
			RemapXMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			RemapY;
			internal static readonly float
			RemapYMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			RemapZ;
			internal static readonly float
			RemapZMultiplier;
			/// <summary>
			/// These three curves share one declaration. Capture filled each through Copy, so their
			/// AnimationCurve objects belong to the snapshot.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			PositionAmount,
			RotationAmount,
			SizeAmount;
			static
			NoiseValues()
			{
				Enabled = Defaults.NoiseEnabled;
				SeparateAxes = Defaults.NoiseSeparateAxes;
				Strength = Defaults.NoiseStrength;
				StrengthMultiplier = Defaults.NoiseStrengthMultiplier;
				StrengthX = Defaults.NoiseStrengthX;
				StrengthXMultiplier = Defaults.NoiseStrengthXMultiplier;
				StrengthY = Defaults.NoiseStrengthY;
				StrengthYMultiplier = Defaults.NoiseStrengthYMultiplier;
				StrengthZ = Defaults.NoiseStrengthZ;
				StrengthZMultiplier = Defaults.NoiseStrengthZMultiplier;
				Frequency = Defaults.NoiseFrequency;
				Damping = Defaults.NoiseDamping;
				OctaveCount = Defaults.NoiseOctaveCount;
				OctaveMultiplier = Defaults.NoiseOctaveMultiplier;
				OctaveScale = Defaults.NoiseOctaveScale;
				Quality = Defaults.NoiseQuality;
				ScrollSpeed = Defaults.NoiseScrollSpeed;
				ScrollSpeedMultiplier = Defaults.NoiseScrollSpeedMultiplier;
				RemapEnabled = Defaults.NoiseRemapEnabled;
				Remap = Defaults.NoiseRemap;
				RemapMultiplier = Defaults.NoiseRemapMultiplier;
				RemapX = Defaults.NoiseRemapX;
				RemapXMultiplier = Defaults.NoiseRemapXMultiplier;
				RemapY = Defaults.NoiseRemapY;
				RemapYMultiplier = Defaults.NoiseRemapYMultiplier;
				RemapZ = Defaults.NoiseRemapZ;
				RemapZMultiplier = Defaults.NoiseRemapZMultiplier;
				PositionAmount = Defaults.NoisePositionAmount;
				RotationAmount = Defaults.NoiseRotationAmount;
				SizeAmount = Defaults.NoiseSizeAmount;
			}
		}

		/// <summary>
		/// This class holds the collision defaults. Type and Mode are separate enums. PlaneCount
		/// records how many planes the fresh module reported, not the planes themselves.
		/// CollidesWith is a LayerMask value.
		/// </summary>
		internal static class
		CollisionValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystemCollisionType
			Type;
			internal static readonly UnityEngine.ParticleSystemCollisionMode
			Mode;
			internal static readonly int
			PlaneCount;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Dampen;
			internal static readonly float
			DampenMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Bounce;
			internal static readonly float
			BounceMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			LifetimeLoss;
			/// <summary>
			/// LifetimeLossMultiplier shares this float declaration with MinKillSpeed and
			/// MaxKillSpeed. The two kill speeds have no curve form and are plain floats.
			/// </summary>
			internal static readonly float
			LifetimeLossMultiplier,
			MinKillSpeed,
			MaxKillSpeed;
			internal static readonly UnityEngine.LayerMask
			CollidesWith;
			internal static readonly bool
			EnableDynamicColliders;
			internal static readonly int
			MaxCollisionShapes;
			internal static readonly UnityEngine.ParticleSystemCollisionQuality
			Quality;
			internal static readonly float
			VoxelSize,
			RadiusScale;
			internal static readonly bool
			SendCollisionMessages;
			internal static readonly float
			ColliderForce;
			internal static readonly bool
			MultiplyColliderForceByCollisionAngle,
			MultiplyColliderForceByParticleSpeed,
			MultiplyColliderForceByParticleSize;
			static
			CollisionValues()
			{
				Enabled = Defaults.CollisionEnabled;
				Type = Defaults.CollisionType;
				Mode = Defaults.CollisionMode;
				PlaneCount = Defaults.CollisionPlaneCount;
				Dampen = Defaults.CollisionDampen;
				DampenMultiplier = Defaults.CollisionDampenMultiplier;
				Bounce = Defaults.CollisionBounce;
				BounceMultiplier = Defaults.CollisionBounceMultiplier;
				LifetimeLoss = Defaults.CollisionLifetimeLoss;
				LifetimeLossMultiplier = Defaults.CollisionLifetimeLossMultiplier;
				MinKillSpeed = Defaults.CollisionMinKillSpeed;
				MaxKillSpeed = Defaults.CollisionMaxKillSpeed;
				CollidesWith = Defaults.CollisionCollidesWith;
				EnableDynamicColliders = Defaults.CollisionEnableDynamicColliders;
				MaxCollisionShapes = Defaults.CollisionMaxCollisionShapes;
				Quality = Defaults.CollisionQuality;
				VoxelSize = Defaults.CollisionVoxelSize;
				RadiusScale = Defaults.CollisionRadiusScale;
				SendCollisionMessages = Defaults.CollisionSendCollisionMessages;
				ColliderForce = Defaults.CollisionColliderForce;
				MultiplyColliderForceByCollisionAngle = Defaults.CollisionMultiplyColliderForceByCollisionAngle;
				MultiplyColliderForceByParticleSpeed = Defaults.CollisionMultiplyColliderForceByParticleSpeed;
				MultiplyColliderForceByParticleSize = Defaults.CollisionMultiplyColliderForceByParticleSize;
			}
		}

		/// <summary>
		/// This class holds the trigger defaults. ColliderCount is only the number of colliders the
		/// module reported. Inside, Outside, Enter and Exit are the overlap actions for the four
		/// trigger events, and RadiusScale is a plain float.
		/// </summary>
		internal static class
		TriggerValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly int
			ColliderCount;
			internal static readonly UnityEngine.ParticleSystemColliderQueryMode
			ColliderQueryMode;
			internal static readonly UnityEngine.ParticleSystemOverlapAction
			Inside,
			Outside,
			Enter,
			Exit;
			internal static readonly float
			RadiusScale;
			static
			TriggerValues()
			{
				Enabled = Defaults.TriggerEnabled;
				ColliderCount = Defaults.TriggerColliderCount;
				ColliderQueryMode = Defaults.TriggerColliderQueryMode;
				Inside = Defaults.TriggerInside;
				Outside = Defaults.TriggerOutside;
				Enter = Defaults.TriggerEnter;
				Exit = Defaults.TriggerExit;
				RadiusScale = Defaults.TriggerRadiusScale;
			}
		}

		/// <summary>
		/// This class keeps only the sub-emitters module's enabled flag and the count it reported.
		/// The sub-emitter systems themselves are not read by Capture.
		/// </summary>
		internal static class
		SubEmitterValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly int
			Count;
			static
			SubEmitterValues()
			{
				Enabled = Defaults.SubEmittersEnabled;
				Count = Defaults.SubEmittersCount;
			}
		}

		/// <summary>
		/// This class holds the emission defaults: the enabled flag and the rate-over-time and
		/// rate-over-distance curves, each with its separate multiplier.
		/// </summary>
		internal static class
		EmissionValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			RateOverTime;
			internal static readonly float
			RateOverTimeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			RateOverDistance;
			internal static readonly float
			RateOverDistanceMultiplier;
			internal static readonly int
			ReservedCount;
			static
			EmissionValues()
			{
				Enabled = Defaults.EmissionEnabled;
				RateOverTime = Defaults.EmissionRateOverTime;
				RateOverTimeMultiplier = Defaults.EmissionRateOverTimeMultiplier;
				RateOverDistance = Defaults.EmissionRateOverDistance;
				RateOverDistanceMultiplier = Defaults.EmissionRateOverDistanceMultiplier;
				ReservedCount = Defaults.EmissionReservedCount;
			}
		}

		/// <summary>
		/// This class holds the texture-sheet-animation defaults: grid size, mode, time mode,
		/// animation and row modes, frame curves, cycle count, row index, UV channel mask and speed
		/// range. SpriteCount is the number of sprites the module reported, not the sprites.
		/// </summary>
		internal static class
		TextureSheetValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystemAnimationMode
			Mode;
			internal static readonly UnityEngine.ParticleSystemAnimationTimeMode
			TimeMode;
			internal static readonly float
			Fps;
			internal static readonly int
			NumTilesX,
			NumTilesY;
			internal static readonly UnityEngine.ParticleSystemAnimationType
			Animation;
			internal static readonly UnityEngine.ParticleSystemAnimationRowMode
			RowMode;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			FrameOverTime;
			internal static readonly float
			FrameOverTimeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			StartFrame;
			internal static readonly float
			StartFrameMultiplier;
			internal static readonly int
			CycleCount,
			RowIndex;
			/// <summary>
			/// UvChannelMask is a UVChannelFlags value from UnityEngine.Rendering, copied as read.
			/// </summary>
			internal static readonly UnityEngine.Rendering.UVChannelFlags
			UvChannelMask;
			internal static readonly UnityEngine.Vector2
			SpeedRange;
			internal static readonly int
			SpriteCount;
			static
			TextureSheetValues()
			{
				Enabled = Defaults.TextureSheetEnabled;
				Mode = Defaults.TextureSheetMode;
				TimeMode = Defaults.TextureSheetTimeMode;
				Fps = Defaults.TextureSheetFps;
				NumTilesX = Defaults.TextureSheetNumTilesX;
				NumTilesY = Defaults.TextureSheetNumTilesY;
				Animation = Defaults.TextureSheetAnimation;
				RowMode = Defaults.TextureSheetRowMode;
				FrameOverTime = Defaults.TextureSheetFrameOverTime;
				FrameOverTimeMultiplier = Defaults.TextureSheetFrameOverTimeMultiplier;
				StartFrame = Defaults.TextureSheetStartFrame;
				StartFrameMultiplier = Defaults.TextureSheetStartFrameMultiplier;
				CycleCount = Defaults.TextureSheetCycleCount;
				RowIndex = Defaults.TextureSheetRowIndex;
				UvChannelMask = Defaults.TextureSheetUvChannelMask;
				SpeedRange = Defaults.TextureSheetSpeedRange;
				SpriteCount = Defaults.TextureSheetSpriteCount;
			}
		}

		/// <summary>
		/// This class holds the lights module defaults. Light is the Light reference the module
		/// returned, stored as-is. Range and Intensity are deep-copied curves, each with its
		/// multiplier.
		/// </summary>
		internal static class
		LightValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly float
			Ratio;
			internal static readonly bool
			UseRandomDistribution;
			internal static readonly UnityEngine.Light
			Light;
			internal static readonly bool
			UseParticleColor,
			SizeAffectsRange,
			AlphaAffectsIntensity;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Range;
			internal static readonly float
			RangeMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Intensity;
			internal static readonly float
			IntensityMultiplier;
			internal static readonly int
			MaxLights;
			static
			LightValues()
			{
				Enabled = Defaults.LightsEnabled;
				Ratio = Defaults.LightsRatio;
				UseRandomDistribution = Defaults.LightsUseRandomDistribution;
				Light = Defaults.LightsLight;
				UseParticleColor = Defaults.LightsUseParticleColor;
				SizeAffectsRange = Defaults.LightsSizeAffectsRange;
				AlphaAffectsIntensity = Defaults.LightsAlphaAffectsIntensity;
				Range = Defaults.LightsRange;
				RangeMultiplier = Defaults.LightsRangeMultiplier;
				Intensity = Defaults.LightsIntensity;
				IntensityMultiplier = Defaults.LightsIntensityMultiplier;
				MaxLights = Defaults.LightsMaxLights;
			}
		}

		/// <summary>
		/// This class holds the trails module defaults: mode, ratio, lifetime curve, vertex
		/// distance, texture settings, the several bool switches, the two colour gradients, the
		/// width curve, ribbon count and shadow bias, each read from particleSystem.trails.
		/// </summary>
		internal static class
		TrailValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystemTrailMode
			Mode;
			internal static readonly float
			Ratio;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Lifetime;
			internal static readonly float
			LifetimeMultiplier,
			MinVertexDistance;
			internal static readonly UnityEngine.ParticleSystemTrailTextureMode
			TextureMode;
			internal static readonly UnityEngine.Vector2
			TextureScale;
			internal static readonly bool
			WorldSpace;
			internal static readonly bool
			DieWithParticles,
			SizeAffectsWidth,
			SizeAffectsLifetime,
			InheritParticleColor;
			/// <summary>
			/// ColorOverLifetime and ColorOverTrail are separate MinMaxGradient values. Both went
			/// through Capture's gradient Copy, so their Gradient objects are new ones shared with
			/// the snapshot.
			/// </summary>
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			ColorOverLifetime;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			WidthOverTrail;
			internal static readonly float
			WidthOverTrailMultiplier;
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			ColorOverTrail;
			internal static readonly bool
			GenerateLightingData;
			internal static readonly int
			RibbonCount;
			internal static readonly float
			ShadowBias;
			internal static readonly bool
			SplitSubEmitterRibbons,
			AttachRibbonsToTransform;
			static
			TrailValues()
			{
				Enabled = Defaults.TrailsEnabled;
				Mode = Defaults.TrailsMode;
				Ratio = Defaults.TrailsRatio;
				Lifetime = Defaults.TrailsLifetime;
				LifetimeMultiplier = Defaults.TrailsLifetimeMultiplier;
				MinVertexDistance = Defaults.TrailsMinVertexDistance;
				TextureMode = Defaults.TrailsTextureMode;
				TextureScale = Defaults.TrailsTextureScale;
				WorldSpace = Defaults.TrailsWorldSpace;
				DieWithParticles = Defaults.TrailsDieWithParticles;
				SizeAffectsWidth = Defaults.TrailsSizeAffectsWidth;
				SizeAffectsLifetime = Defaults.TrailsSizeAffectsLifetime;
				InheritParticleColor = Defaults.TrailsInheritParticleColor;
				ColorOverLifetime = Defaults.TrailsColorOverLifetime;
				WidthOverTrail = Defaults.TrailsWidthOverTrail;
				WidthOverTrailMultiplier = Defaults.TrailsWidthOverTrailMultiplier;
				ColorOverTrail = Defaults.TrailsColorOverTrail;
				GenerateLightingData = Defaults.TrailsGenerateLightingData;
				RibbonCount = Defaults.TrailsRibbonCount;
				ShadowBias = Defaults.TrailsShadowBias;
				SplitSubEmitterRibbons = Defaults.TrailsSplitSubEmitterRibbons;
				AttachRibbonsToTransform = Defaults.TrailsAttachRibbonsToTransform;
			}
		}

		/// <summary>
		/// This class holds the custom data defaults. Stream0 holds the Custom1 channel and Stream1
		/// the Custom2 channel. Each stream keeps its mode, vector component count, all four vector
		/// curves and its colour, whatever the mode.
		/// </summary>
		internal static class
		CustomDataValues
		{
			internal static readonly bool
			Enabled;
			internal static readonly UnityEngine.ParticleSystemCustomDataMode
			Stream0Mode;
			internal static readonly int
			Stream0ComponentCount;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream0Vector0;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream0Vector1;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream0Vector2;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream0Vector3;
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			Stream0Color;
			internal static readonly UnityEngine.ParticleSystemCustomDataMode
			Stream1Mode;
			internal static readonly int
			Stream1ComponentCount;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream1Vector0;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream1Vector1;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream1Vector2;
			internal static readonly UnityEngine.ParticleSystem.MinMaxCurve
			Stream1Vector3;
			internal static readonly UnityEngine.ParticleSystem.MinMaxGradient
			Stream1Color;
			static
			CustomDataValues()
			{
				Enabled = Defaults.CustomDataEnabled;
				Stream0Mode = Defaults.CustomDataStream0Mode;
				Stream0ComponentCount = Defaults.CustomDataStream0ComponentCount;
				Stream0Vector0 = Defaults.CustomDataStream0Vector0;
				Stream0Vector1 = Defaults.CustomDataStream0Vector1;
				Stream0Vector2 = Defaults.CustomDataStream0Vector2;
				Stream0Vector3 = Defaults.CustomDataStream0Vector3;
				Stream0Color = Defaults.CustomDataStream0Color;
				Stream1Mode = Defaults.CustomDataStream1Mode;
				Stream1ComponentCount = Defaults.CustomDataStream1ComponentCount;
				Stream1Vector0 = Defaults.CustomDataStream1Vector0;
				Stream1Vector1 = Defaults.CustomDataStream1Vector1;
				Stream1Vector2 = Defaults.CustomDataStream1Vector2;
				Stream1Vector3 = Defaults.CustomDataStream1Vector3;
				Stream1Color = Defaults.CustomDataStream1Color;
			}
		}

		/// <summary>
		/// These values are read from the ParticleSystemRenderer on the temporary object, not from
		/// a module. If Capture found no renderer, every field here holds its type's default: 0,
		/// false, null or the enum value 0.
		/// </summary>
		internal static class
		RendererValues
		{
			internal static readonly UnityEngine.ParticleSystemRenderMode
			RenderMode;
			internal static readonly UnityEngine.ParticleSystemRenderSpace
			Alignment;
			internal static readonly UnityEngine.ParticleSystemSortMode
			SortMode;
			internal static readonly float
			SortingFudge;
			internal static readonly int
			SortingOrder;
			internal static readonly float
			MinParticleSize,
			MaxParticleSize,
			NormalDirection;
			internal static readonly UnityEngine.Vector3
			Pivot;
			internal static readonly UnityEngine.Vector3
			Flip;
			internal static readonly bool
			AllowRoll;
			internal static readonly bool
			FreeformStretching;
			internal static readonly bool
			RotateWithStretchDirection;
			internal static readonly float
			VelocityScale,
			LengthScale,
			CameraVelocityScale;
			internal static readonly bool
			ReservedFlag;
			internal static readonly bool
			EnableGPUInstancing;
			internal static readonly UnityEngine.SpriteMaskInteraction
			MaskInteraction;
			internal static readonly UnityEngine.Rendering.ShadowCastingMode
			ShadowCastingMode;
			internal static readonly float
			ShadowBias;
			/// <summary>
			/// SharedMaterial, TrailMaterial and Mesh are references to whatever the fresh renderer
			/// had assigned. They are not cloned.
			/// </summary>
			internal static readonly UnityEngine.Material
			SharedMaterial,
			TrailMaterial;
			internal static readonly UnityEngine.Mesh
			Mesh;
			internal static readonly UnityEngine.ParticleSystemMeshDistribution
			MeshDistribution;
			/// <summary>
			/// MeshCount is the number of meshes the renderer reported, not the meshes; Capture
			/// explains the array it uses to get this number.
			/// </summary>
			internal static readonly int
			MeshCount;
			static
			RendererValues()
			{
				RenderMode = Defaults.RendererRenderMode;
				Alignment = Defaults.RendererAlignment;
				SortMode = Defaults.RendererSortMode;
				SortingFudge = Defaults.RendererSortingFudge;
				SortingOrder = Defaults.RendererSortingOrder;
				MinParticleSize = Defaults.RendererMinParticleSize;
				MaxParticleSize = Defaults.RendererMaxParticleSize;
				NormalDirection = Defaults.RendererNormalDirection;
				Pivot = Defaults.RendererPivot;
				Flip = Defaults.RendererFlip;
				AllowRoll = Defaults.RendererAllowRoll;
				FreeformStretching = Defaults.RendererFreeformStretching;
				RotateWithStretchDirection = Defaults.RendererRotateWithStretchDirection;
				VelocityScale = Defaults.RendererVelocityScale;
				LengthScale = Defaults.RendererLengthScale;
				CameraVelocityScale = Defaults.RendererCameraVelocityScale;
				ReservedFlag = Defaults.RendererReservedFlag;
				EnableGPUInstancing = Defaults.RendererEnableGPUInstancing;
				MaskInteraction = Defaults.RendererMaskInteraction;
				ShadowCastingMode = Defaults.RendererShadowCastingMode;
				ShadowBias = Defaults.RendererShadowBias;
				SharedMaterial = Defaults.RendererSharedMaterial;
				TrailMaterial = Defaults.RendererTrailMaterial;
				Mesh = Defaults.RendererMesh;
				MeshDistribution = Defaults.RendererMeshDistribution;
				MeshCount = Defaults.RendererMeshCount;
			}
		}

		/// <summary>
		/// This is a flat holder of every captured value, with each field prefixed by its module.
		/// It has no access modifier, so as a nested type it is private to SnapshotCache, and the
		/// only instance reachable is Defaults. Its fields are mutable so that Capture can fill
		/// them one at a time after construction.
		/// </summary>
		sealed
		class ParticleSnapshot
		{
			/// <summary>
			/// Main-prefixed fields come from particleSystem.main, with two exceptions. Capture
			/// reads MainUseAutoRandomSeed from the ParticleSystem object and sets MainRandomSeed
			/// to 0.
			/// </summary>
			internal UnityEngine.ParticleSystemCullingMode
			MainCullingMode;
			internal float
			MainDuration;
			internal bool
			MainLoop,
			MainPrewarm;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartDelay;
			internal float
			MainStartDelayMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartLifetime;
			internal float
			MainStartLifetimeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartSpeed;
			internal float
			MainStartSpeedMultiplier;
			internal bool
			MainStartSize3D;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartSize;
			internal float
			MainStartSizeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartSizeX;
			internal float
			MainStartSizeXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartSizeY;
			internal float
			MainStartSizeYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartSizeZ;
			internal float
			MainStartSizeZMultiplier;
			internal bool
			MainStartRotation3D;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartRotation;
			internal float
			MainStartRotationMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartRotationX;
			internal float
			MainStartRotationXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartRotationY;
			internal float
			MainStartRotationYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainStartRotationZ;
			internal float
			MainStartRotationZMultiplier,
			MainFlipRotation;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			MainStartColor;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			MainGravityModifier;
			internal float
			MainGravityModifierMultiplier;
			internal UnityEngine.ParticleSystemGravitySource
			MainGravitySource;
			internal UnityEngine.ParticleSystemSimulationSpace
			MainSimulationSpace;
			internal UnityEngine.Transform
			MainCustomSimulationSpace;
			internal UnityEngine.ParticleSystemEmitterVelocityMode
			MainEmitterVelocityMode;
			internal UnityEngine.Vector3
			MainEmitterVelocity;
			internal float
			MainSimulationSpeed;
			internal UnityEngine.ParticleSystemScalingMode
			MainScalingMode;
			internal bool
			MainPlayOnAwake;
			internal int
			MainMaxParticles;
			internal UnityEngine.ParticleSystemStopAction
			MainStopAction;
			internal bool
			MainUseUnscaledTime;
			internal UnityEngine.ParticleSystemRingBufferMode
			MainRingBufferMode;
			internal UnityEngine.Vector2
			MainRingBufferLoopRange;
			internal bool
			MainUseAutoRandomSeed;
			internal uint
			MainRandomSeed;
			/// <summary>
			/// Shape-prefixed fields come from particleSystem.shape. Several settings of one type
			/// often share a single declaration, so one declaration can cover many fields.
			/// </summary>
			internal bool
			ShapeEnabled;
			internal UnityEngine.ParticleSystemShapeType
			ShapeType;
			internal UnityEngine.ParticleSystemMeshShapeType
			ShapeMeshType;
			internal UnityEngine.Mesh
			ShapeMesh;
			internal UnityEngine.MeshRenderer
			ShapeMeshRenderer;
			internal UnityEngine.SkinnedMeshRenderer
			ShapeSkinnedMeshRenderer;
			internal UnityEngine.Sprite
			ShapeSprite;
			internal UnityEngine.SpriteRenderer
			ShapeSpriteRenderer;
			internal UnityEngine.Texture2D
			ShapeTexture;
			internal UnityEngine.ParticleSystemShapeTextureChannel
			ShapeTextureClipChannel;
			internal float
			ShapeTextureClipThreshold;
			internal int
			ShapeTextureUVChannel;
			internal bool
			ShapeTextureColorAffectsParticles,
			ShapeTextureAlphaAffectsParticles,
			ShapeTextureBilinearFiltering,
			ShapeUseMeshColors,
			ShapeUseMeshMaterialIndex;
			internal int
			ShapeMeshMaterialIndex;
			internal UnityEngine.ParticleSystemShapeMultiModeValue
			ShapeMeshSpawnMode;
			internal float
			ShapeMeshSpawnSpread;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			ShapeMeshSpawnSpeed;
			internal float
			ShapeMeshSpawnSpeedMultiplier;
			internal bool
			ShapeAlignToDirection;
			internal float
			ShapeRandomDirectionAmount,
			ShapeSphericalDirectionAmount,
			ShapeRandomPositionAmount;
			internal UnityEngine.Vector3
			ShapePosition,
			ShapeRotation,
			ShapeScale,
			ShapeBoxThickness;
			internal float
			ShapeNormalOffset,
			ShapeRadius,
			ShapeRadiusThickness;
			internal UnityEngine.ParticleSystemShapeMultiModeValue
			ShapeRadiusMode;
			internal float
			ShapeRadiusSpread;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			ShapeRadiusSpeed;
			internal float
			ShapeRadiusSpeedMultiplier,
			ShapeDonutRadius,
			ShapeAngle,
			ShapeLength,
			ShapeArc;
			internal UnityEngine.ParticleSystemShapeMultiModeValue
			ShapeArcMode;
			internal float
			ShapeArcSpread;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			ShapeArcSpeed;
			internal float
			ShapeArcSpeedMultiplier;
			/// <summary>
			/// Velocity-prefixed fields mirror velocityOverLifetime. Curves and multipliers are
			/// grouped by type here, not paired as they are in VelocityLifetimeValues.
			/// </summary>
			internal bool
			VelocityEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			VelocityX,
			VelocityY,
			VelocityZ;
			internal float
			VelocityXMultiplier,
			VelocityYMultiplier,
			VelocityZMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			VelocityOrbitalX,
			VelocityOrbitalY,
			VelocityOrbitalZ;
			internal float
			VelocityOrbitalXMultiplier,
			VelocityOrbitalYMultiplier,
			VelocityOrbitalZMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			VelocityOrbitalOffsetX,
			VelocityOrbitalOffsetY,
			VelocityOrbitalOffsetZ;
			internal float
			VelocityOrbitalOffsetXMultiplier,
			VelocityOrbitalOffsetYMultiplier,
			VelocityOrbitalOffsetZMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			VelocityRadial;
			internal float
			VelocityRadialMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			VelocitySpeedModifier;
			internal float
			VelocitySpeedModifierMultiplier;
			internal UnityEngine.ParticleSystemSimulationSpace
			VelocitySpace;
			/// <summary>
			/// Limit-prefixed fields mirror limitVelocityOverLifetime. LimitCurve and
			/// LimitCurveMultiplier hold the module's limit and limitMultiplier.
			/// </summary>
			internal bool
			LimitEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LimitX;
			internal float
			LimitXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LimitY;
			internal float
			LimitYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LimitZ;
			internal float
			LimitZMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LimitCurve;
			internal float
			LimitCurveMultiplier,
			LimitDampen;
			internal bool
			LimitSeparateAxes;
			internal UnityEngine.ParticleSystemSimulationSpace
			LimitSpace;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LimitDrag;
			internal float
			LimitDragMultiplier;
			/// <summary>
			/// InheritEnabled shares this bool declaration with the two limit drag flags. Grouping
			/// here follows the field type, not the module, so a declaration can cross module
			/// boundaries.
			/// </summary>
			internal bool
			LimitMultiplyDragByParticleSize,
			LimitMultiplyDragByParticleVelocity,
			InheritEnabled;
			internal UnityEngine.ParticleSystemInheritVelocityMode
			InheritMode;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			InheritCurve;
			internal float
			InheritCurveMultiplier;
			internal bool
			LifetimeSpeedEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LifetimeSpeedCurve;
			internal float
			LifetimeSpeedCurveMultiplier;
			internal UnityEngine.Vector2
			LifetimeSpeedRange;
			internal bool
			ForceEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			ForceX,
			ForceY,
			ForceZ;
			internal float
			ForceXMultiplier,
			ForceYMultiplier,
			ForceZMultiplier;
			internal UnityEngine.ParticleSystemSimulationSpace
			ForceSpace;
			/// <summary>
			/// ForceRandomized and ColorLifetimeEnabled are another cross-module pair joined only
			/// by their bool type.
			/// </summary>
			internal bool
			ForceRandomized,
			ColorLifetimeEnabled;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			ColorLifetimeColor;
			internal bool
			ColorSpeedEnabled;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			ColorSpeedColor;
			internal UnityEngine.Vector2
			ColorSpeedRange;
			internal bool
			SizeLifetimeEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeLifetimeSize;
			internal float
			SizeLifetimeSizeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeLifetimeX;
			internal float
			SizeLifetimeXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeLifetimeY;
			internal float
			SizeLifetimeYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeLifetimeZ;
			internal float
			SizeLifetimeZMultiplier;
			internal bool
			SizeLifetimeSeparateAxes,
			SizeSpeedEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeSpeedSize;
			internal float
			SizeSpeedSizeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeSpeedX;
			internal float
			SizeSpeedXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeSpeedY;
			internal float
			SizeSpeedYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			SizeSpeedZ;
			internal float
			SizeSpeedZMultiplier;
			internal bool
			SizeSpeedSeparateAxes;
			internal UnityEngine.Vector2
			SizeSpeedRange;
			internal bool
			RotationLifetimeEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			RotationLifetimeX;
			internal float
			RotationLifetimeXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			RotationLifetimeY;
			internal float
			RotationLifetimeYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			RotationLifetimeZ;
			internal float
			RotationLifetimeZMultiplier;
			internal bool
			RotationLifetimeSeparateAxes,
			RotationSpeedEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			RotationSpeedX;
			internal float
			RotationSpeedXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			RotationSpeedY;
			internal float
			RotationSpeedYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			RotationSpeedZ;
			internal float
			RotationSpeedZMultiplier;
			internal bool
			RotationSpeedSeparateAxes;
			internal UnityEngine.Vector2
			RotationSpeedRange;
			internal bool
			ExternalForcesEnabled;
			internal float
			ExternalForcesMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			ExternalForcesMultiplierCurve;
			internal UnityEngine.ParticleSystemGameObjectFilter
			ExternalForcesInfluenceFilter;
			internal UnityEngine.LayerMask
			ExternalForcesInfluenceMask;
			/// <summary>
			/// Noise-prefixed fields mirror particleSystem.noise, in the same order Capture reads
			/// them.
			/// </summary>
			internal bool
			NoiseEnabled,
			NoiseSeparateAxes;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseStrength;
			internal float
			NoiseStrengthMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseStrengthX;
			internal float
			NoiseStrengthXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseStrengthY;
			internal float
			NoiseStrengthYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseStrengthZ;
			internal float
			NoiseStrengthZMultiplier,
			NoiseFrequency;
			internal bool
			NoiseDamping;
			internal int
			NoiseOctaveCount;
			internal float
			NoiseOctaveMultiplier,
			NoiseOctaveScale;
			internal UnityEngine.ParticleSystemNoiseQuality
			NoiseQuality;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseScrollSpeed;
			internal float
			NoiseScrollSpeedMultiplier;
			internal bool
			NoiseRemapEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseRemap;
			internal float
			NoiseRemapMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseRemapX;
			internal float
			NoiseRemapXMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseRemapY;
			internal float
			NoiseRemapYMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoiseRemapZ;
			internal float
			NoiseRemapZMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			NoisePositionAmount,
			NoiseRotationAmount,
			NoiseSizeAmount;
			/// <summary>
			/// Collision-prefixed fields mirror particleSystem.collision. CollisionCollidesWith is
			/// a LayerMask value.
			/// </summary>
			internal bool
			CollisionEnabled;
			internal UnityEngine.ParticleSystemCollisionType
			CollisionType;
			internal UnityEngine.ParticleSystemCollisionMode
			CollisionMode;
			internal int
			CollisionPlaneCount;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			CollisionDampen;
			internal float
			CollisionDampenMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			CollisionBounce;
			internal float
			CollisionBounceMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			CollisionLifetimeLoss;
			internal float
			CollisionLifetimeLossMultiplier,
			CollisionMinKillSpeed,
			CollisionMaxKillSpeed;
			internal UnityEngine.LayerMask
			CollisionCollidesWith;
			internal bool
			CollisionEnableDynamicColliders;
			internal int
			CollisionMaxCollisionShapes;
			internal UnityEngine.ParticleSystemCollisionQuality
			CollisionQuality;
			internal float
			CollisionVoxelSize,
			CollisionRadiusScale;
			internal bool
			CollisionSendCollisionMessages;
			internal float
			CollisionColliderForce;
			/// <summary>
			/// TriggerEnabled is declared with the three collision force flags, again because they
			/// share the bool type.
			/// </summary>
			internal bool
			CollisionMultiplyColliderForceByCollisionAngle,
			CollisionMultiplyColliderForceByParticleSpeed,
			CollisionMultiplyColliderForceByParticleSize,
			TriggerEnabled;
			internal int
			TriggerColliderCount;
			internal UnityEngine.ParticleSystemColliderQueryMode
			TriggerColliderQueryMode;
			internal UnityEngine.ParticleSystemOverlapAction
			TriggerInside,
			TriggerOutside,
			TriggerEnter,
			TriggerExit;
			internal float
			TriggerRadiusScale;
			internal bool
			SubEmittersEnabled;
			internal int
			SubEmittersCount;
			internal bool
			EmissionEnabled;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			EmissionRateOverTime;
			internal float
			EmissionRateOverTimeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			EmissionRateOverDistance;
			internal float
			EmissionRateOverDistanceMultiplier;
			internal int
			EmissionReservedCount;
			internal bool
			TextureSheetEnabled;
			internal UnityEngine.ParticleSystemAnimationMode
			TextureSheetMode;
			internal UnityEngine.ParticleSystemAnimationTimeMode
			TextureSheetTimeMode;
			internal float
			TextureSheetFps;
			internal int
			TextureSheetNumTilesX,
			TextureSheetNumTilesY;
			internal UnityEngine.ParticleSystemAnimationType
			TextureSheetAnimation;
			internal UnityEngine.ParticleSystemAnimationRowMode
			TextureSheetRowMode;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			TextureSheetFrameOverTime;
			internal float
			TextureSheetFrameOverTimeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			TextureSheetStartFrame;
			internal float
			TextureSheetStartFrameMultiplier;
			internal int
			TextureSheetCycleCount,
			TextureSheetRowIndex;
			internal UnityEngine.Rendering.UVChannelFlags
			TextureSheetUvChannelMask;
			internal UnityEngine.Vector2
			TextureSheetSpeedRange;
			internal int
			TextureSheetSpriteCount;
			internal bool
			LightsEnabled;
			internal float
			LightsRatio;
			internal bool
			LightsUseRandomDistribution;
			internal UnityEngine.Light
			LightsLight;
			internal bool
			LightsUseParticleColor,
			LightsSizeAffectsRange,
			LightsAlphaAffectsIntensity;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LightsRange;
			internal float
			LightsRangeMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			LightsIntensity;
			internal float
			LightsIntensityMultiplier;
			internal int
			LightsMaxLights;
			/// <summary>
			/// Trails-prefixed fields mirror particleSystem.trails. Gradients and curves among them
			/// are deep copies made by Capture.
			/// </summary>
			internal bool
			TrailsEnabled;
			internal UnityEngine.ParticleSystemTrailMode
			TrailsMode;
			internal float
			TrailsRatio;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			TrailsLifetime;
			internal float
			TrailsLifetimeMultiplier,
			TrailsMinVertexDistance;
			internal UnityEngine.ParticleSystemTrailTextureMode
			TrailsTextureMode;
			internal UnityEngine.Vector2
			TrailsTextureScale;
			internal bool
			TrailsWorldSpace,
			TrailsDieWithParticles,
			TrailsSizeAffectsWidth,
			TrailsSizeAffectsLifetime,
			TrailsInheritParticleColor;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			TrailsColorOverLifetime;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			TrailsWidthOverTrail;
			internal float
			TrailsWidthOverTrailMultiplier;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			TrailsColorOverTrail;
			internal bool
			TrailsGenerateLightingData;
			internal int
			TrailsRibbonCount;
			internal float
			TrailsShadowBias;
			/// <summary>
			/// CustomDataEnabled joins the last two trail flags in one bool declaration.
			/// </summary>
			internal bool
			TrailsSplitSubEmitterRibbons,
			TrailsAttachRibbonsToTransform,
			CustomDataEnabled;
			internal UnityEngine.ParticleSystemCustomDataMode
			CustomDataStream0Mode;
			internal int
			CustomDataStream0ComponentCount;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			CustomDataStream0Vector0,
			CustomDataStream0Vector1,
			CustomDataStream0Vector2,
			CustomDataStream0Vector3;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			CustomDataStream0Color;
			internal UnityEngine.ParticleSystemCustomDataMode
			CustomDataStream1Mode;
			internal int
			CustomDataStream1ComponentCount;
			internal UnityEngine.ParticleSystem.MinMaxCurve
			CustomDataStream1Vector0,
			CustomDataStream1Vector1,
			CustomDataStream1Vector2,
			CustomDataStream1Vector3;
			internal UnityEngine.ParticleSystem.MinMaxGradient
			CustomDataStream1Color;
			/// <summary>
			/// Renderer-prefixed fields stay at their type defaults unless Capture found a
			/// ParticleSystemRenderer on the temporary object.
			/// </summary>
			internal UnityEngine.ParticleSystemRenderMode
			RendererRenderMode;
			internal UnityEngine.ParticleSystemRenderSpace
			RendererAlignment;
			internal UnityEngine.ParticleSystemSortMode
			RendererSortMode;
			internal float
			RendererSortingFudge;
			internal int
			RendererSortingOrder;
			internal float
			RendererMinParticleSize,
			RendererMaxParticleSize,
			RendererNormalDirection;
			internal UnityEngine.Vector3
			RendererPivot,
			RendererFlip;
			internal bool
			RendererAllowRoll,
			RendererFreeformStretching,
			RendererRotateWithStretchDirection;
			internal float
			RendererVelocityScale,
			RendererLengthScale,
			RendererCameraVelocityScale;
			internal bool
			RendererReservedFlag,
			RendererEnableGPUInstancing;
			internal UnityEngine.SpriteMaskInteraction
			RendererMaskInteraction;
			internal UnityEngine.Rendering.ShadowCastingMode
			RendererShadowCastingMode;
			internal float
			RendererShadowBias;
			internal UnityEngine.Material
			RendererSharedMaterial,
			RendererTrailMaterial;
			internal UnityEngine.Mesh
			RendererMesh;
			internal UnityEngine.ParticleSystemMeshDistribution
			RendererMeshDistribution;
			/// <summary>
			/// This holds the mesh count returned by GetMeshes in Capture, not the meshes
			/// themselves.
			/// </summary>
			internal int
			RendererMeshCount;
			/// <summary>
			/// Capture builds one snapshot from a freshly created particle system. It creates a
			/// hidden GameObject, adds a ParticleSystem, looks up its renderer, reads each module
			/// into a new ParticleSnapshot, then destroys the GameObject in finally, whether
			/// reading succeeded or threw. Curves and gradients pass through the Copy overloads, so
			/// the result holds AnimationCurve and Gradient objects created here. Each call makes
			/// and destroys its own object and returns a new instance; in this file, only the
			/// Defaults initializer calls it.
			/// </summary>
			internal static SnapshotCache.ParticleSnapshot
			Capture()
			{
				// The object is created outside the try, so if construction itself throws there is
				// nothing to destroy. Once it exists, the finally below removes it.
				var
				gameObject = new UnityEngine.GameObject(Localization.StringTable.aaM());
				// HideAndDontSave keeps the temporary object out of the hierarchy and out of saved
				// scenes for the short time it exists. This also holds when the code runs in the
				// editor.
				gameObject.hideFlags = UnityEngine.HideFlags.HideAndDontSave;
				// Every step that could throw after the object exists sits inside this try, so the
				// hidden object cannot be left behind by an exception.
				try
				{
					// A component added to a new object starts with Unity's own default settings.
					// Those settings are exactly the values this method records.
					var
					particleSystem = gameObject.AddComponent<UnityEngine.ParticleSystem>();
					// The renderer is looked up rather than added. If GetComponent finds none, it
					// returns null and the renderer block below is skipped.
					var
					renderer = gameObject.GetComponent<UnityEngine.ParticleSystemRenderer>();
					// Fields are assigned one by one below. Any field left unassigned keeps its
					// type default, which is how the renderer fields end up when no renderer is
					// present.
					var
					snapshot = new SnapshotCache.ParticleSnapshot();
					// Each module is fetched once into a local struct and then only read. Nothing
					// in this method writes a property back to the particle system.
					UnityEngine.ParticleSystem.MainModule
					main = particleSystem.main;
					snapshot.MainCullingMode = main.cullingMode;
					snapshot.MainDuration = main.duration;
					snapshot.MainLoop = main.loop;
					snapshot.MainPrewarm = main.prewarm;
					// Curve-valued properties go through Copy, while plain scalars, vectors and
					// enums are assigned directly. Every curve and gradient in the snapshot is
					// therefore a new object built by the Copy overloads.
					snapshot.MainStartDelay = Copy(main.startDelay);
					snapshot.MainStartDelayMultiplier = main.startDelayMultiplier;
					snapshot.MainStartLifetime = Copy(main.startLifetime);
					snapshot.MainStartLifetimeMultiplier = main.startLifetimeMultiplier;
					snapshot.MainStartSpeed = Copy(main.startSpeed);
					snapshot.MainStartSpeedMultiplier = main.startSpeedMultiplier;
					snapshot.MainStartSize3D = main.startSize3D;
					snapshot.MainStartSize = Copy(main.startSize);
					snapshot.MainStartSizeMultiplier = main.startSizeMultiplier;
					snapshot.MainStartSizeX = Copy(main.startSizeX);
					snapshot.MainStartSizeXMultiplier = main.startSizeXMultiplier;
					snapshot.MainStartSizeY = Copy(main.startSizeY);
					snapshot.MainStartSizeYMultiplier = main.startSizeYMultiplier;
					snapshot.MainStartSizeZ = Copy(main.startSizeZ);
					snapshot.MainStartSizeZMultiplier = main.startSizeZMultiplier;
					snapshot.MainStartRotation3D = main.startRotation3D;
					snapshot.MainStartRotation = Copy(main.startRotation);
					snapshot.MainStartRotationMultiplier = main.startRotationMultiplier;
					snapshot.MainStartRotationX = Copy(main.startRotationX);
					snapshot.MainStartRotationXMultiplier = main.startRotationXMultiplier;
					snapshot.MainStartRotationY = Copy(main.startRotationY);
					snapshot.MainStartRotationYMultiplier = main.startRotationYMultiplier;
					snapshot.MainStartRotationZ = Copy(main.startRotationZ);
					snapshot.MainStartRotationZMultiplier = main.startRotationZMultiplier;
					snapshot.MainFlipRotation = main.flipRotation;
					// startColor is a MinMaxGradient, so it goes through the gradient overload of
					// Copy rather than the curve one.
					snapshot.MainStartColor = Copy(main.startColor);
					snapshot.MainGravityModifier = Copy(main.gravityModifier);
					snapshot.MainGravityModifierMultiplier = main.gravityModifierMultiplier;
					snapshot.MainGravitySource = main.gravitySource;
					snapshot.MainSimulationSpace = main.simulationSpace;
					// This is a Transform reference and is stored as returned, without copying.
					snapshot.MainCustomSimulationSpace = main.customSimulationSpace;
					snapshot.MainEmitterVelocityMode = main.emitterVelocityMode;
					snapshot.MainEmitterVelocity = main.emitterVelocity;
					snapshot.MainSimulationSpeed = main.simulationSpeed;
					snapshot.MainScalingMode = main.scalingMode;
					snapshot.MainPlayOnAwake = main.playOnAwake;
					snapshot.MainMaxParticles = main.maxParticles;
					snapshot.MainStopAction = main.stopAction;
					snapshot.MainUseUnscaledTime = main.useUnscaledTime;
					snapshot.MainRingBufferMode = main.ringBufferMode;
					snapshot.MainRingBufferLoopRange = main.ringBufferLoopRange;
					// useAutoRandomSeed is a property of the ParticleSystem, not of MainModule, so
					// it is read from particleSystem even though it is stored under the Main
					// prefix.
					snapshot.MainUseAutoRandomSeed = particleSystem.useAutoRandomSeed;
					// The seed is not read from the system. Every snapshot records 0 here.
					snapshot.MainRandomSeed = 0;
					// The shape block follows the same pattern as every module after it: fetch the
					// module once into a local, then copy its properties field by field into the
					// snapshot.
					UnityEngine.ParticleSystem.ShapeModule
					shape = particleSystem.shape;
					snapshot.ShapeEnabled = shape.enabled;
					snapshot.ShapeType = shape.shapeType;
					snapshot.ShapeMeshType = shape.meshShapeType;
					// The mesh, renderer, sprite and texture references below are stored as
					// returned by the module; no cloning happens for these Unity objects.
					snapshot.ShapeMesh = shape.mesh;
					snapshot.ShapeMeshRenderer = shape.meshRenderer;
					snapshot.ShapeSkinnedMeshRenderer = shape.skinnedMeshRenderer;
					snapshot.ShapeSprite = shape.sprite;
					snapshot.ShapeSpriteRenderer = shape.spriteRenderer;
					snapshot.ShapeTexture = shape.texture;
					snapshot.ShapeTextureClipChannel = shape.textureClipChannel;
					snapshot.ShapeTextureClipThreshold = shape.textureClipThreshold;
					snapshot.ShapeTextureUVChannel = shape.textureUVChannel;
					snapshot.ShapeTextureColorAffectsParticles = shape.textureColorAffectsParticles;
					snapshot.ShapeTextureAlphaAffectsParticles = shape.textureAlphaAffectsParticles;
					snapshot.ShapeTextureBilinearFiltering = shape.textureBilinearFiltering;
					snapshot.ShapeUseMeshColors = shape.useMeshColors;
					snapshot.ShapeUseMeshMaterialIndex = shape.useMeshMaterialIndex;
					snapshot.ShapeMeshMaterialIndex = shape.meshMaterialIndex;
					snapshot.ShapeMeshSpawnMode = shape.meshSpawnMode;
					snapshot.ShapeMeshSpawnSpread = shape.meshSpawnSpread;
					// meshSpawnSpeed, radiusSpeed and arcSpeed are the shape module's only curves,
					// and each goes through Copy; their Spread and Mode siblings are plain values.
					snapshot.ShapeMeshSpawnSpeed = Copy(shape.meshSpawnSpeed);
					snapshot.ShapeMeshSpawnSpeedMultiplier = shape.meshSpawnSpeedMultiplier;
					snapshot.ShapeAlignToDirection = shape.alignToDirection;
					snapshot.ShapeRandomDirectionAmount = shape.randomDirectionAmount;
					snapshot.ShapeSphericalDirectionAmount = shape.sphericalDirectionAmount;
					snapshot.ShapeRandomPositionAmount = shape.randomPositionAmount;
					snapshot.ShapePosition = shape.position;
					snapshot.ShapeRotation = shape.rotation;
					snapshot.ShapeScale = shape.scale;
					snapshot.ShapeBoxThickness = shape.boxThickness;
					snapshot.ShapeNormalOffset = shape.normalOffset;
					snapshot.ShapeRadius = shape.radius;
					snapshot.ShapeRadiusThickness = shape.radiusThickness;
					snapshot.ShapeRadiusMode = shape.radiusMode;
					snapshot.ShapeRadiusSpread = shape.radiusSpread;
					snapshot.ShapeRadiusSpeed = Copy(shape.radiusSpeed);
					snapshot.ShapeRadiusSpeedMultiplier = shape.radiusSpeedMultiplier;
					snapshot.ShapeDonutRadius = shape.donutRadius;
					snapshot.ShapeAngle = shape.angle;
					snapshot.ShapeLength = shape.length;
					snapshot.ShapeArc = shape.arc;
					snapshot.ShapeArcMode = shape.arcMode;
					snapshot.ShapeArcSpread = shape.arcSpread;
					snapshot.ShapeArcSpeed = Copy(shape.arcSpeed);
					snapshot.ShapeArcSpeedMultiplier = shape.arcSpeedMultiplier;
					// Every linear, orbital, orbital-offset, radial and speed-modifier curve is
					// deep-copied. The matching multipliers and the Space enum are assigned
					// directly.
					UnityEngine.ParticleSystem.VelocityOverLifetimeModule
					velocity = particleSystem.velocityOverLifetime;
					snapshot.VelocityEnabled = velocity.enabled;
					snapshot.VelocityX = Copy(velocity.x);
					snapshot.VelocityY = Copy(velocity.y);
					snapshot.VelocityZ = Copy(velocity.z);
					snapshot.VelocityXMultiplier = velocity.xMultiplier;
					snapshot.VelocityYMultiplier = velocity.yMultiplier;
					snapshot.VelocityZMultiplier = velocity.zMultiplier;
					snapshot.VelocityOrbitalX = Copy(velocity.orbitalX);
					snapshot.VelocityOrbitalY = Copy(velocity.orbitalY);
					snapshot.VelocityOrbitalZ = Copy(velocity.orbitalZ);
					snapshot.VelocityOrbitalXMultiplier = velocity.orbitalXMultiplier;
					snapshot.VelocityOrbitalYMultiplier = velocity.orbitalYMultiplier;
					snapshot.VelocityOrbitalZMultiplier = velocity.orbitalZMultiplier;
					snapshot.VelocityOrbitalOffsetX = Copy(velocity.orbitalOffsetX);
					snapshot.VelocityOrbitalOffsetY = Copy(velocity.orbitalOffsetY);
					snapshot.VelocityOrbitalOffsetZ = Copy(velocity.orbitalOffsetZ);
					snapshot.VelocityOrbitalOffsetXMultiplier = velocity.orbitalOffsetXMultiplier;
					snapshot.VelocityOrbitalOffsetYMultiplier = velocity.orbitalOffsetYMultiplier;
					snapshot.VelocityOrbitalOffsetZMultiplier = velocity.orbitalOffsetZMultiplier;
					snapshot.VelocityRadial = Copy(velocity.radial);
					snapshot.VelocityRadialMultiplier = velocity.radialMultiplier;
					snapshot.VelocitySpeedModifier = Copy(velocity.speedModifier);
					snapshot.VelocitySpeedModifierMultiplier = velocity.speedModifierMultiplier;
					snapshot.VelocitySpace = velocity.space;
					// This block renames only two values: the module's limit becomes LimitCurve
					// and limitMultiplier becomes LimitCurveMultiplier. Every other name matches
					// the module property.
					UnityEngine.ParticleSystem.LimitVelocityOverLifetimeModule
					limit = particleSystem.limitVelocityOverLifetime;
					snapshot.LimitEnabled = limit.enabled;
					snapshot.LimitX = Copy(limit.limitX);
					snapshot.LimitXMultiplier = limit.limitXMultiplier;
					snapshot.LimitY = Copy(limit.limitY);
					snapshot.LimitYMultiplier = limit.limitYMultiplier;
					snapshot.LimitZ = Copy(limit.limitZ);
					snapshot.LimitZMultiplier = limit.limitZMultiplier;
					snapshot.LimitCurve = Copy(limit.limit);
					snapshot.LimitCurveMultiplier = limit.limitMultiplier;
					snapshot.LimitDampen = limit.dampen;
					snapshot.LimitSeparateAxes = limit.separateAxes;
					snapshot.LimitSpace = limit.space;
					snapshot.LimitDrag = Copy(limit.drag);
					snapshot.LimitDragMultiplier = limit.dragMultiplier;
					snapshot.LimitMultiplyDragByParticleSize = limit.multiplyDragByParticleSize;
					snapshot.LimitMultiplyDragByParticleVelocity = limit.multiplyDragByParticleVelocity;
					// Inherit velocity reads four values: the enabled flag, the mode enum, the
					// curve through Copy, and the curve multiplier.
					UnityEngine.ParticleSystem.InheritVelocityModule
					inherit = particleSystem.inheritVelocity;
					snapshot.InheritEnabled = inherit.enabled;
					snapshot.InheritMode = inherit.mode;
					snapshot.InheritCurve = Copy(inherit.curve);
					snapshot.InheritCurveMultiplier = inherit.curveMultiplier;
					// range is a Vector2 and is assigned directly; only curve goes through Copy.
					UnityEngine.ParticleSystem.LifetimeByEmitterSpeedModule
					lifetimeSpeed = particleSystem.lifetimeByEmitterSpeed;
					snapshot.LifetimeSpeedEnabled = lifetimeSpeed.enabled;
					snapshot.LifetimeSpeedCurve = Copy(lifetimeSpeed.curve);
					snapshot.LifetimeSpeedCurveMultiplier = lifetimeSpeed.curveMultiplier;
					snapshot.LifetimeSpeedRange = lifetimeSpeed.range;
					// The three force axes are copied as curves with separate multipliers,
					// followed by the space enum and the randomized flag.
					UnityEngine.ParticleSystem.ForceOverLifetimeModule
					force = particleSystem.forceOverLifetime;
					snapshot.ForceEnabled = force.enabled;
					snapshot.ForceX = Copy(force.x);
					snapshot.ForceY = Copy(force.y);
					snapshot.ForceZ = Copy(force.z);
					snapshot.ForceXMultiplier = force.xMultiplier;
					snapshot.ForceYMultiplier = force.yMultiplier;
					snapshot.ForceZMultiplier = force.zMultiplier;
					snapshot.ForceSpace = force.space;
					snapshot.ForceRandomized = force.randomized;
					// color is a MinMaxGradient, so it uses the gradient overload of Copy.
					UnityEngine.ParticleSystem.ColorOverLifetimeModule
					colorLifetime = particleSystem.colorOverLifetime;
					snapshot.ColorLifetimeEnabled = colorLifetime.enabled;
					snapshot.ColorLifetimeColor = Copy(colorLifetime.color);
					// The colour-by-speed gradient is deep-copied, and its Vector2 range is a
					// value copy.
					UnityEngine.ParticleSystem.ColorBySpeedModule
					colorSpeed = particleSystem.colorBySpeed;
					snapshot.ColorSpeedEnabled = colorSpeed.enabled;
					snapshot.ColorSpeedColor = Copy(colorSpeed.color);
					snapshot.ColorSpeedRange = colorSpeed.range;
					// The uniform size curve and the three axis curves are all copied, whatever
					// separateAxes is set to.
					UnityEngine.ParticleSystem.SizeOverLifetimeModule
					sizeLifetime = particleSystem.sizeOverLifetime;
					snapshot.SizeLifetimeEnabled = sizeLifetime.enabled;
					snapshot.SizeLifetimeSize = Copy(sizeLifetime.size);
					snapshot.SizeLifetimeSizeMultiplier = sizeLifetime.sizeMultiplier;
					snapshot.SizeLifetimeX = Copy(sizeLifetime.x);
					snapshot.SizeLifetimeXMultiplier = sizeLifetime.xMultiplier;
					snapshot.SizeLifetimeY = Copy(sizeLifetime.y);
					snapshot.SizeLifetimeYMultiplier = sizeLifetime.yMultiplier;
					snapshot.SizeLifetimeZ = Copy(sizeLifetime.z);
					snapshot.SizeLifetimeZMultiplier = sizeLifetime.zMultiplier;
					snapshot.SizeLifetimeSeparateAxes = sizeLifetime.separateAxes;
					// Size by speed uses the same layout as size over lifetime, plus its Vector2
					// range.
					UnityEngine.ParticleSystem.SizeBySpeedModule
					sizeSpeed = particleSystem.sizeBySpeed;
					snapshot.SizeSpeedEnabled = sizeSpeed.enabled;
					snapshot.SizeSpeedSize = Copy(sizeSpeed.size);
					snapshot.SizeSpeedSizeMultiplier = sizeSpeed.sizeMultiplier;
					snapshot.SizeSpeedX = Copy(sizeSpeed.x);
					snapshot.SizeSpeedXMultiplier = sizeSpeed.xMultiplier;
					snapshot.SizeSpeedY = Copy(sizeSpeed.y);
					snapshot.SizeSpeedYMultiplier = sizeSpeed.yMultiplier;
					snapshot.SizeSpeedZ = Copy(sizeSpeed.z);
					snapshot.SizeSpeedZMultiplier = sizeSpeed.zMultiplier;
					snapshot.SizeSpeedSeparateAxes = sizeSpeed.separateAxes;
					snapshot.SizeSpeedRange = sizeSpeed.range;
					// Only axis curves exist on this module, so there is no uniform curve to copy.
					UnityEngine.ParticleSystem.RotationOverLifetimeModule
					rotationLifetime = particleSystem.rotationOverLifetime;
					snapshot.RotationLifetimeEnabled = rotationLifetime.enabled;
					snapshot.RotationLifetimeX = Copy(rotationLifetime.x);
					snapshot.RotationLifetimeXMultiplier = rotationLifetime.xMultiplier;
					snapshot.RotationLifetimeY = Copy(rotationLifetime.y);
					snapshot.RotationLifetimeYMultiplier = rotationLifetime.yMultiplier;
					snapshot.RotationLifetimeZ = Copy(rotationLifetime.z);
					snapshot.RotationLifetimeZMultiplier = rotationLifetime.zMultiplier;
					snapshot.RotationLifetimeSeparateAxes = rotationLifetime.separateAxes;
					// Rotation by speed mirrors the rotation-over-lifetime block, plus its Vector2
					// range.
					UnityEngine.ParticleSystem.RotationBySpeedModule
					rotationSpeed = particleSystem.rotationBySpeed;
					snapshot.RotationSpeedEnabled = rotationSpeed.enabled;
					snapshot.RotationSpeedX = Copy(rotationSpeed.x);
					snapshot.RotationSpeedXMultiplier = rotationSpeed.xMultiplier;
					snapshot.RotationSpeedY = Copy(rotationSpeed.y);
					snapshot.RotationSpeedYMultiplier = rotationSpeed.yMultiplier;
					snapshot.RotationSpeedZ = Copy(rotationSpeed.z);
					snapshot.RotationSpeedZMultiplier = rotationSpeed.zMultiplier;
					snapshot.RotationSpeedSeparateAxes = rotationSpeed.separateAxes;
					snapshot.RotationSpeedRange = rotationSpeed.range;
					// multiplier is a float and multiplierCurve is a MinMaxCurve; only the latter
					// is copied through Copy. influenceMask is a LayerMask struct assigned by
					// value.
					UnityEngine.ParticleSystem.ExternalForcesModule
					externalForces = particleSystem.externalForces;
					snapshot.ExternalForcesEnabled = externalForces.enabled;
					snapshot.ExternalForcesMultiplier = externalForces.multiplier;
					snapshot.ExternalForcesMultiplierCurve = Copy(externalForces.multiplierCurve);
					snapshot.ExternalForcesInfluenceFilter = externalForces.influenceFilter;
					snapshot.ExternalForcesInfluenceMask = externalForces.influenceMask;
					// The noise block has the most curves of any module. strength, remap and their
					// X, Y and Z variants, scrollSpeed and the three amount curves are each
					// deep-copied, while frequency, octave settings and quality are plain values.
					UnityEngine.ParticleSystem.NoiseModule
					noise = particleSystem.noise;
					snapshot.NoiseEnabled = noise.enabled;
					snapshot.NoiseSeparateAxes = noise.separateAxes;
					snapshot.NoiseStrength = Copy(noise.strength);
					snapshot.NoiseStrengthMultiplier = noise.strengthMultiplier;
					snapshot.NoiseStrengthX = Copy(noise.strengthX);
					snapshot.NoiseStrengthXMultiplier = noise.strengthXMultiplier;
					snapshot.NoiseStrengthY = Copy(noise.strengthY);
					snapshot.NoiseStrengthYMultiplier = noise.strengthYMultiplier;
					snapshot.NoiseStrengthZ = Copy(noise.strengthZ);
					snapshot.NoiseStrengthZMultiplier = noise.strengthZMultiplier;
					snapshot.NoiseFrequency = noise.frequency;
					snapshot.NoiseDamping = noise.damping;
					snapshot.NoiseOctaveCount = noise.octaveCount;
					snapshot.NoiseOctaveMultiplier = noise.octaveMultiplier;
					snapshot.NoiseOctaveScale = noise.octaveScale;
					snapshot.NoiseQuality = noise.quality;
					snapshot.NoiseScrollSpeed = Copy(noise.scrollSpeed);
					snapshot.NoiseScrollSpeedMultiplier = noise.scrollSpeedMultiplier;
					snapshot.NoiseRemapEnabled = noise.remapEnabled;
					snapshot.NoiseRemap = Copy(noise.remap);
					snapshot.NoiseRemapMultiplier = noise.remapMultiplier;
					snapshot.NoiseRemapX = Copy(noise.remapX);
					snapshot.NoiseRemapXMultiplier = noise.remapXMultiplier;
					snapshot.NoiseRemapY = Copy(noise.remapY);
					snapshot.NoiseRemapYMultiplier = noise.remapYMultiplier;
					snapshot.NoiseRemapZ = Copy(noise.remapZ);
					snapshot.NoiseRemapZMultiplier = noise.remapZMultiplier;
					snapshot.NoisePositionAmount = Copy(noise.positionAmount);
					snapshot.NoiseRotationAmount = Copy(noise.rotationAmount);
					snapshot.NoiseSizeAmount = Copy(noise.sizeAmount);
					// Only collision settings are read; planeCount is the number the module
					// reports, and no plane transforms are fetched.
					UnityEngine.ParticleSystem.CollisionModule
					collision = particleSystem.collision;
					snapshot.CollisionEnabled = collision.enabled;
					snapshot.CollisionType = collision.type;
					snapshot.CollisionMode = collision.mode;
					snapshot.CollisionPlaneCount = collision.planeCount;
					snapshot.CollisionDampen = Copy(collision.dampen);
					snapshot.CollisionDampenMultiplier = collision.dampenMultiplier;
					snapshot.CollisionBounce = Copy(collision.bounce);
					snapshot.CollisionBounceMultiplier = collision.bounceMultiplier;
					snapshot.CollisionLifetimeLoss = Copy(collision.lifetimeLoss);
					snapshot.CollisionLifetimeLossMultiplier = collision.lifetimeLossMultiplier;
					snapshot.CollisionMinKillSpeed = collision.minKillSpeed;
					snapshot.CollisionMaxKillSpeed = collision.maxKillSpeed;
					snapshot.CollisionCollidesWith = collision.collidesWith;
					snapshot.CollisionEnableDynamicColliders = collision.enableDynamicColliders;
					snapshot.CollisionMaxCollisionShapes = collision.maxCollisionShapes;
					snapshot.CollisionQuality = collision.quality;
					snapshot.CollisionVoxelSize = collision.voxelSize;
					snapshot.CollisionRadiusScale = collision.radiusScale;
					snapshot.CollisionSendCollisionMessages = collision.sendCollisionMessages;
					snapshot.CollisionColliderForce = collision.colliderForce;
					snapshot.CollisionMultiplyColliderForceByCollisionAngle = collision.multiplyColliderForceByCollisionAngle;
					snapshot.CollisionMultiplyColliderForceByParticleSpeed = collision.multiplyColliderForceByParticleSpeed;
					snapshot.CollisionMultiplyColliderForceByParticleSize = collision.multiplyColliderForceByParticleSize;
					// Only scalar trigger settings are read. colliderCount is the reported number,
					// and the individual colliders are not fetched.
					UnityEngine.ParticleSystem.TriggerModule
					trigger = particleSystem.trigger;
					snapshot.TriggerEnabled = trigger.enabled;
					snapshot.TriggerColliderCount = trigger.colliderCount;
					snapshot.TriggerColliderQueryMode = trigger.colliderQueryMode;
					snapshot.TriggerInside = trigger.inside;
					snapshot.TriggerOutside = trigger.outside;
					snapshot.TriggerEnter = trigger.enter;
					snapshot.TriggerExit = trigger.exit;
					snapshot.TriggerRadiusScale = trigger.radiusScale;
					// subEmittersCount is stored as a number only; the sub-emitter systems are not
					// read.
					UnityEngine.ParticleSystem.SubEmittersModule
					subEmitters = particleSystem.subEmitters;
					snapshot.SubEmittersEnabled = subEmitters.enabled;
					snapshot.SubEmittersCount = subEmitters.subEmittersCount;
					// Emission reads its enabled flag and the two rate curves with their
					// multipliers.
					UnityEngine.ParticleSystem.EmissionModule
					emission = particleSystem.emission;
					snapshot.EmissionEnabled = emission.enabled;
					snapshot.EmissionRateOverTime = Copy(emission.rateOverTime);
					snapshot.EmissionRateOverTimeMultiplier = emission.rateOverTimeMultiplier;
					snapshot.EmissionRateOverDistance = Copy(emission.rateOverDistance);
					snapshot.EmissionRateOverDistanceMultiplier = emission.rateOverDistanceMultiplier;
					// Tile counts, modes, indices and the UV mask are plain values; only
					// frameOverTime and startFrame go through Copy.
					UnityEngine.ParticleSystem.TextureSheetAnimationModule
					textureSheet = particleSystem.textureSheetAnimation;
					snapshot.TextureSheetEnabled = textureSheet.enabled;
					snapshot.TextureSheetMode = textureSheet.mode;
					snapshot.TextureSheetTimeMode = textureSheet.timeMode;
					snapshot.TextureSheetFps = textureSheet.fps;
					snapshot.TextureSheetNumTilesX = textureSheet.numTilesX;
					snapshot.TextureSheetNumTilesY = textureSheet.numTilesY;
					snapshot.TextureSheetAnimation = textureSheet.animation;
					snapshot.TextureSheetRowMode = textureSheet.rowMode;
					snapshot.TextureSheetFrameOverTime = Copy(textureSheet.frameOverTime);
					snapshot.TextureSheetFrameOverTimeMultiplier = textureSheet.frameOverTimeMultiplier;
					snapshot.TextureSheetStartFrame = Copy(textureSheet.startFrame);
					snapshot.TextureSheetStartFrameMultiplier = textureSheet.startFrameMultiplier;
					snapshot.TextureSheetCycleCount = textureSheet.cycleCount;
					snapshot.TextureSheetRowIndex = textureSheet.rowIndex;
					snapshot.TextureSheetUvChannelMask = textureSheet.uvChannelMask;
					snapshot.TextureSheetSpeedRange = textureSheet.speedRange;
					snapshot.TextureSheetSpriteCount = textureSheet.spriteCount;
					// The light reference is stored as returned; range and intensity are
					// deep-copied curves.
					UnityEngine.ParticleSystem.LightsModule
					lights = particleSystem.lights;
					snapshot.LightsEnabled = lights.enabled;
					snapshot.LightsRatio = lights.ratio;
					snapshot.LightsUseRandomDistribution = lights.useRandomDistribution;
					snapshot.LightsLight = lights.light;
					snapshot.LightsUseParticleColor = lights.useParticleColor;
					snapshot.LightsSizeAffectsRange = lights.sizeAffectsRange;
					snapshot.LightsAlphaAffectsIntensity = lights.alphaAffectsIntensity;
					snapshot.LightsRange = Copy(lights.range);
					snapshot.LightsRangeMultiplier = lights.rangeMultiplier;
					snapshot.LightsIntensity = Copy(lights.intensity);
					snapshot.LightsIntensityMultiplier = lights.intensityMultiplier;
					snapshot.LightsMaxLights = lights.maxLights;
					// Trails contribute three deep-copied values, colorOverLifetime,
					// widthOverTrail and colorOverTrail, next to many plain settings.
					UnityEngine.ParticleSystem.TrailModule
					trails = particleSystem.trails;
					snapshot.TrailsEnabled = trails.enabled;
					snapshot.TrailsMode = trails.mode;
					snapshot.TrailsRatio = trails.ratio;
					snapshot.TrailsLifetime = Copy(trails.lifetime);
					snapshot.TrailsLifetimeMultiplier = trails.lifetimeMultiplier;
					snapshot.TrailsMinVertexDistance = trails.minVertexDistance;
					snapshot.TrailsTextureMode = trails.textureMode;
					snapshot.TrailsTextureScale = trails.textureScale;
					snapshot.TrailsWorldSpace = trails.worldSpace;
					snapshot.TrailsDieWithParticles = trails.dieWithParticles;
					snapshot.TrailsSizeAffectsWidth = trails.sizeAffectsWidth;
					snapshot.TrailsSizeAffectsLifetime = trails.sizeAffectsLifetime;
					snapshot.TrailsInheritParticleColor = trails.inheritParticleColor;
					snapshot.TrailsColorOverLifetime = Copy(trails.colorOverLifetime);
					snapshot.TrailsWidthOverTrail = Copy(trails.widthOverTrail);
					snapshot.TrailsWidthOverTrailMultiplier = trails.widthOverTrailMultiplier;
					snapshot.TrailsColorOverTrail = Copy(trails.colorOverTrail);
					snapshot.TrailsGenerateLightingData = trails.generateLightingData;
					snapshot.TrailsRibbonCount = trails.ribbonCount;
					snapshot.TrailsShadowBias = trails.shadowBias;
					snapshot.TrailsSplitSubEmitterRibbons = trails.splitSubEmitterRibbons;
					snapshot.TrailsAttachRibbonsToTransform = trails.attachRibbonsToTransform;
					// The custom data module is read per channel through GetMode,
					// GetVectorComponentCount, GetVector and GetColor rather than through
					// properties.
					UnityEngine.ParticleSystem.CustomDataModule
					customData = particleSystem.customData;
					snapshot.CustomDataEnabled = customData.enabled;
					// Custom1 is stored under the Stream0 names; Custom2, further down, is stored
					// under Stream1.
					snapshot.CustomDataStream0Mode = customData.GetMode(UnityEngine.ParticleSystemCustomData.Custom1);
					snapshot.CustomDataStream0ComponentCount = customData.GetVectorComponentCount(UnityEngine.ParticleSystemCustomData.Custom1);
					// GetVector is called with indices 0 to 3 for each channel, so all four
					// component curves are captured even when the component count reported above
					// is smaller.
					snapshot.CustomDataStream0Vector0 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom1, 0));
					snapshot.CustomDataStream0Vector1 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom1, 1));
					snapshot.CustomDataStream0Vector2 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom1, 2));
					snapshot.CustomDataStream0Vector3 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom1, 3));
					snapshot.CustomDataStream0Color = Copy(customData.GetColor(UnityEngine.ParticleSystemCustomData.Custom1));
					// These lines repeat the Custom1 reads for Custom2, storing into the Stream1
					// fields.
					snapshot.CustomDataStream1Mode = customData.GetMode(UnityEngine.ParticleSystemCustomData.Custom2);
					snapshot.CustomDataStream1ComponentCount = customData.GetVectorComponentCount(UnityEngine.ParticleSystemCustomData.Custom2);
					snapshot.CustomDataStream1Vector0 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom2, 0));
					snapshot.CustomDataStream1Vector1 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom2, 1));
					snapshot.CustomDataStream1Vector2 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom2, 2));
					snapshot.CustomDataStream1Vector3 = Copy(customData.GetVector(UnityEngine.ParticleSystemCustomData.Custom2, 3));
					snapshot.CustomDataStream1Color = Copy(customData.GetColor(UnityEngine.ParticleSystemCustomData.Custom2));
					// When no renderer exists, this whole block is skipped and the Renderer fields
					// keep their defaults.
					if (renderer != null)
					{
						snapshot.RendererRenderMode = renderer.renderMode;
						snapshot.RendererAlignment = renderer.alignment;
						snapshot.RendererSortMode = renderer.sortMode;
						snapshot.RendererSortingFudge = renderer.sortingFudge;
						snapshot.RendererSortingOrder = renderer.sortingOrder;
						snapshot.RendererMinParticleSize = renderer.minParticleSize;
						snapshot.RendererMaxParticleSize = renderer.maxParticleSize;
						snapshot.RendererNormalDirection = renderer.normalDirection;
						// pivot and flip are Vector3 values copied as read.
						snapshot.RendererPivot = renderer.pivot;
						snapshot.RendererFlip = renderer.flip;
						snapshot.RendererAllowRoll = renderer.allowRoll;
						snapshot.RendererFreeformStretching = renderer.freeformStretching;
						snapshot.RendererRotateWithStretchDirection = renderer.rotateWithStretchDirection;
						snapshot.RendererVelocityScale = renderer.velocityScale;
						snapshot.RendererLengthScale = renderer.lengthScale;
						snapshot.RendererCameraVelocityScale = renderer.cameraVelocityScale;
						snapshot.RendererEnableGPUInstancing = renderer.enableGPUInstancing;
						snapshot.RendererMaskInteraction = renderer.maskInteraction;
						snapshot.RendererShadowCastingMode = renderer.shadowCastingMode;
						snapshot.RendererShadowBias = renderer.shadowBias;
						// Material and mesh references are kept as returned by the renderer, not
						// cloned.
						snapshot.RendererSharedMaterial = renderer.sharedMaterial;
						snapshot.RendererTrailMaterial = renderer.trailMaterial;
						snapshot.RendererMesh = renderer.mesh;
						snapshot.RendererMeshDistribution = renderer.meshDistribution;
						// GetMeshes fills a caller-supplied array and returns how many entries it
						// wrote, so the array is sized by the meshesMaxSize constant of
						// RendererModification. Only the count is kept, and the array goes out of
						// scope when this block ends. For example, a renderer reporting one mesh
						// yields RendererMeshCount 1.
						var
						meshes = new UnityEngine.Mesh[ElvoLia.ParticleSystems.RendererModification.meshesMaxSize];
						snapshot.RendererMeshCount = renderer.GetMeshes(meshes);
					}
					// Returning from inside try still runs the finally, so the GameObject is
					// destroyed before the caller receives the snapshot.
					return snapshot;
				}
				finally
				{
					// DestroyImmediate removes the object at once rather than at the end of the
					// frame, and unlike Destroy it is allowed in edit mode. The object carries
					// HideAndDontSave, so scene loading does not remove it, which leaves this call
					// as the one place it is cleaned up.
					UnityEngine.Object.DestroyImmediate(gameObject);
				}
			}
			/// <summary>
			/// This builds a new MinMaxCurve field by field: mode first, then the curve multiplier,
			/// the three constants, and each of the three curves through the AnimationCurve
			/// overload. For a constant-mode source whose curve slots are null, the result has the
			/// same mode and constants and null curves. Object initializers assign in the written
			/// order.
			/// </summary>
			static UnityEngine.ParticleSystem.MinMaxCurve
			Copy(UnityEngine.ParticleSystem.MinMaxCurve
			source)
			{
				return new
				UnityEngine.ParticleSystem.MinMaxCurve()
				{
					mode = source.mode,
					curveMultiplier = source.curveMultiplier,
					constant = source.constant,
					constantMin = source.constantMin,
					constantMax = source.constantMax,
					curve = Copy(source.curve),
					curveMin = Copy(source.curveMin),
					curveMax = Copy(source.curveMax),
				};
			}
			/// <summary>
			/// This builds a new MinMaxGradient: the mode and the three colours are value copies,
			/// and the three gradients go through the Gradient overload, which keeps a null slot
			/// null.
			/// </summary>
			static UnityEngine.ParticleSystem.MinMaxGradient
			Copy(UnityEngine.ParticleSystem.MinMaxGradient
			source)
			{
				return new
				UnityEngine.ParticleSystem.MinMaxGradient()
				{
					mode = source.mode,
					color = source.color,
					colorMin = source.colorMin,
					colorMax = source.colorMax,
					gradient = Copy(source.gradient),
					gradientMin = Copy(source.gradientMin),
					gradientMax = Copy(source.gradientMax),
				};
			}
			/// <summary>
			/// This returns null for null, so curve slots that a mode leaves empty stay empty.
			/// Otherwise it constructs a curve from the source's keys and carries over the pre-wrap
			/// and post-wrap modes only. For example, a source with keys (0, 0) and (1, 1) and
			/// postWrapMode Loop gives a new curve with those two keys and Loop after the last key.
			/// </summary>
			static UnityEngine.AnimationCurve
			Copy(UnityEngine.AnimationCurve
			source)
			{
				return source == null ?
				null :
				new UnityEngine.AnimationCurve(source.keys)
				{
					preWrapMode = source.preWrapMode,
					postWrapMode = source.postWrapMode,
				};
			}
			/// <summary>
			/// This returns null for null. Otherwise it creates a fresh Gradient with the source's
			/// colour and alpha keys, set in one SetKeys call, and then the source's mode.
			/// </summary>
			static UnityEngine.Gradient
			Copy(UnityEngine.Gradient
			source)
			{
				if (source == null)
				return
				null;
				var
				copy = new UnityEngine.Gradient();
				copy.SetKeys(source.colorKeys, source.alphaKeys);
				copy.mode = source.mode;
				return copy;
			}
		}
	}
}
