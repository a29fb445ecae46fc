/*
 * Holds optional overrides for a Unity particle system's Shape module and writes them onto a live
 * ParticleSystem. Each setting is a wrapper carrying an Enabled flag and a Value, and Apply copies
 * a Value to the module only when its flag is on, so a setting whose flag is off leaves the module
 * as it was. Instances come from three places: the parameterless constructor, Newtonsoft.Json
 * through the attributed constructor keyed by the "_SM" property names, or a copy of another
 * instance. Apply writes the plain values first, then hands the module to the nested
 * MeshModification, and last resolves object references through the NimbleRegistry and the editor
 * AssetDatabase. Apply catches exceptions raised while applying, logs them through
 * TicketProcessing.Logger and reports success as a bool.
 */
using System;
using App.AssetPaths;
using App.Config;
using App.Factories;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Every field is marked [SerializeField] for Unity and carries a JSON key made of its name
    /// plus "_SM". The same keys are repeated on the JSON constructor's parameters, so renaming a
    /// key means changing both places, or saved data will no longer bind to the field.
    /// </summary>
    [Serializable]
    internal class ShapeModification
    {
        /// <summary>
        /// Overrides the module's own enabled switch. The wrapper's Enabled flag only decides
        /// whether Apply touches the switch, while Value is what gets written, so (true, false)
        /// actively turns the Shape module off.
        /// </summary>
        [JsonProperty("enabled_SM")] [SerializeField]
        internal BoolC enabled;

        /// <summary>
        /// The emitter shape written by Apply. The other settings are written whether or not they
        /// belong to this shape, because Apply checks only each setting's own flag.
        /// </summary>
        [JsonProperty("shapeType_SM")] [SerializeField]
        internal ParticleSystemShapeTypeC shapeType;

        [JsonProperty("meshShapeType_SM")] [SerializeField]
        internal ParticleSystemMeshShapeTypeC meshShapeType;

        /// <summary>
        /// Nested settings, applied by their own Apply after the plain values here. This can be
        /// null after copying or deserialising; Apply handles that by skipping the nested step.
        /// </summary>
        [JsonProperty("meshModification_SM")] [SerializeField]
        internal MeshModification meshModification;

        /// <summary>
        /// Reference path to a MeshRenderer, resolved at Apply time through the registry. When the
        /// lookup fails, the text before the first '.' is reported as the object id.
        /// </summary>
        [JsonProperty("meshRendererRefPath_SM")] [SerializeField]
        internal StringC meshRendererRefPath;

        [JsonProperty("skinnedMeshRendererRefPath_SM")] [SerializeField]
        internal StringC skinnedMeshRendererRefPath;

        /// <summary>
        /// A registry file id rather than a path. Apply looks the id up with GetFileById and loads
        /// the asset from that entry's FullFilePath; textureId works the same way.
        /// </summary>
        [JsonProperty("spriteId_SM")] [SerializeField]
        internal StringC spriteId;

        [JsonProperty("spriteRendererRefPath_SM")] [SerializeField]
        internal StringC spriteRendererRefPath;

        [JsonProperty("textureId_SM")] [SerializeField]
        internal StringC textureId;

        [JsonProperty("textureClipChannel_SM")] [SerializeField]
        internal ParticleSystemShapeTextureChannelC textureClipChannel;

        [JsonProperty("textureClipThreshold_SM")] [SerializeField]
        internal FloatC textureClipThreshold;

        /// <summary>
        /// This is an IntValue rather than a C-suffixed wrapper, but Apply reads it the same way
        /// through Enabled and Value.
        /// </summary>
        [JsonProperty("textureUVChannel_SM")] [SerializeField]
        internal IntValue textureUVChannel;

        [JsonProperty("textureColorAffectsParticles_SM")] [SerializeField]
        internal BoolC textureColorAffectsParticles;

        [JsonProperty("textureAlphaAffectsParticles_SM")] [SerializeField]
        internal BoolC textureAlphaAffectsParticles;

        [JsonProperty("textureBilinearFiltering_SM")] [SerializeField]
        internal BoolC textureBilinearFiltering;

        [JsonProperty("useMeshColors_SM")] [SerializeField]
        internal BoolC useMeshColors;

        [JsonProperty("useMeshMaterialIndex_SM")] [SerializeField]
        internal BoolC useMeshMaterialIndex;

        [JsonProperty("meshMaterialIndex_SM")] [SerializeField]
        internal IntValue meshMaterialIndex;

        /// <summary>
        /// Mode, spread, speed and speed multiplier come in three matching groups, for mesh, radius
        /// and arc. Each is written on its own, so enabling a mode without its spread leaves the
        /// module's current spread in place.
        /// </summary>
        [JsonProperty("meshSpawnMode_SM")] [SerializeField]
        internal ParticleSystemShapeMultiModeValueC meshSpawnMode;

        [JsonProperty("meshSpawnSpread_SM")] [SerializeField]
        internal FloatC meshSpawnSpread;

        /// <summary>
        /// Holds a whole ParticleSystem.MinMaxCurve, so a constant, a curve or a random range can
        /// be stored here. The default is the constant 0.
        /// </summary>
        [JsonProperty("meshSpawnSpeed_SM")] [SerializeField]
        internal MinMaxCurveC meshSpawnSpeed;

        [JsonProperty("meshSpawnSpeedMultiplier_SM")] [SerializeField]
        internal FloatC meshSpawnSpeedMultiplier;

        [JsonProperty("alignToDirection_SM")] [SerializeField]
        internal BoolC alignToDirection;

        [JsonProperty("randomDirectionAmount_SM")] [SerializeField]
        internal FloatC randomDirectionAmount;

        [JsonProperty("sphericalDirectionAmount_SM")] [SerializeField]
        internal FloatC sphericalDirectionAmount;

        [JsonProperty("randomPositionAmount_SM")] [SerializeField]
        internal FloatC randomPositionAmount;

        /// <summary>
        /// Position, rotation and scale form the shape's local transform. Scale defaults to
        /// Vector3.one while the other two default to zero, so turning on scale's flag without
        /// setting a value gives unit scale rather than zero.
        /// </summary>
        [JsonProperty("position_SM")] [SerializeField]
        internal Vector3C position;

        [JsonProperty("rotation_SM")] [SerializeField]
        internal Vector3C rotation;

        [JsonProperty("scale_SM")] [SerializeField]
        internal Vector3C scale;

        [JsonProperty("boxThickness_SM")] [SerializeField]
        internal Vector3C boxThickness;

        [JsonProperty("normalOffset_SM")] [SerializeField]
        internal FloatC normalOffset;

        [JsonProperty("radius_SM")] [SerializeField]
        internal FloatC radius;

        [JsonProperty("radiusThickness_SM")] [SerializeField]
        internal FloatC radiusThickness;

        [JsonProperty("radiusMode_SM")] [SerializeField]
        internal ParticleSystemShapeMultiModeValueC radiusMode;

        [JsonProperty("radiusSpread_SM")] [SerializeField]
        internal FloatC radiusSpread;

        [JsonProperty("radiusSpeed_SM")] [SerializeField]
        internal MinMaxCurveC radiusSpeed;

        [JsonProperty("radiusSpeedMultiplier_SM")] [SerializeField]
        internal FloatC radiusSpeedMultiplier;

        [JsonProperty("donutRadius_SM")] [SerializeField]
        internal FloatC donutRadius;

        [JsonProperty("angle_SM")] [SerializeField]
        internal FloatC angle;

        [JsonProperty("length_SM")] [SerializeField]
        internal FloatC length;

        [JsonProperty("arc_SM")] [SerializeField]
        internal FloatC arc;

        [JsonProperty("arcMode_SM")] [SerializeField]
        internal ParticleSystemShapeMultiModeValueC arcMode;

        [JsonProperty("arcSpread_SM")] [SerializeField]
        internal FloatC arcSpread;

        [JsonProperty("arcSpeed_SM")] [SerializeField]
        internal MinMaxCurveC arcSpeed;

        [JsonProperty("arcSpeedMultiplier_SM")] [SerializeField]
        internal FloatC arcSpeedMultiplier;

        /// <summary>
        /// Builds an instance in which every wrapper is switched off, so the values below are only
        /// starting points for editing. None of them is written to a particle system until its flag
        /// is set to true.
        /// </summary>
        internal ShapeModification()
        {
            // The first false keeps Apply from touching the module's switch. The second false is
            // only the value that would be written once that flag is turned on.
            enabled = new BoolC(false, false);
            shapeType = new ParticleSystemShapeTypeC(false, ParticleSystemShapeType.Cone);
            meshShapeType = new ParticleSystemMeshShapeTypeC(false, ParticleSystemMeshShapeType.Vertex);
            // Reference and id strings start as null. Apply treats null, empty and whitespace-only
            // strings alike and skips the lookup even when the flag is on.
            meshRendererRefPath = new StringC(false, null);
            skinnedMeshRendererRefPath = new StringC(false, null);
            spriteId = new StringC(false, null);
            spriteRendererRefPath = new StringC(false, null);
            textureId = new StringC(false, null);
            textureClipChannel = new ParticleSystemShapeTextureChannelC(false, ParticleSystemShapeTextureChannel.Alpha);
            textureClipThreshold = new FloatC(false, 0);
            textureUVChannel = new IntValue(false, 0);
            textureColorAffectsParticles = new BoolC(false, false);
            textureAlphaAffectsParticles = new BoolC(false, false);
            textureBilinearFiltering = new BoolC(false, false);
            useMeshColors = new BoolC(false, false);
            useMeshMaterialIndex = new BoolC(false, false);
            meshMaterialIndex = new IntValue(false, 0);
            // Random is the starting mode for mesh, radius and arc spawning alike.
            meshSpawnMode = new ParticleSystemShapeMultiModeValueC(false, ParticleSystemShapeMultiModeValue.Random);
            meshSpawnSpread = new FloatC(false, 0);
            // MinMaxCurve(0f) is a constant curve of zero, paired below with a multiplier of 1, so
            // enabling both writes a curve of 0 and a multiplier of 1.
            meshSpawnSpeed = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            meshSpawnSpeedMultiplier = new FloatC(false, 1);
            alignToDirection = new BoolC(false, false);
            randomDirectionAmount = new FloatC(false, 0);
            sphericalDirectionAmount = new FloatC(false, 0);
            randomPositionAmount = new FloatC(false, 0);
            position = new Vector3C(false, Vector3.zero);
            rotation = new Vector3C(false, Vector3.zero);
            scale = new Vector3C(false, Vector3.one);
            boxThickness = new Vector3C(false, Vector3.zero);
            normalOffset = new FloatC(false, 0);
            radius = new FloatC(false, 1);
            radiusThickness = new FloatC(false, 1);
            radiusMode = new ParticleSystemShapeMultiModeValueC(false, ParticleSystemShapeMultiModeValue.Random);
            radiusSpread = new FloatC(false, 0);
            radiusSpeed = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            radiusSpeedMultiplier = new FloatC(false, 1);
            donutRadius = new FloatC(false, 0);
            // These take effect only once a flag is set. For example, turning on angle.Enabled
            // alone writes 25 to the module's angle and changes nothing else.
            angle = new FloatC(false, 25);
            length = new FloatC(false, 5);
            arc = new FloatC(false, 360);
            arcMode = new ParticleSystemShapeMultiModeValueC(false, ParticleSystemShapeMultiModeValue.Random);
            arcSpread = new FloatC(false, 0);
            arcSpeed = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            arcSpeedMultiplier = new FloatC(false, 1);
            // Unlike the copy constructor, this always creates a nested MeshModification, so Apply
            // calls into it for a freshly built instance.
            meshModification = new MeshModification();
        }

        /// <summary>
        /// Builds each field through that wrapper type's copy constructor instead of assigning the
        /// source's own wrapper objects. other itself must not be null, because every line
        /// dereferences it.
        /// </summary>
        internal ShapeModification(ShapeModification other)
        {
            enabled = new BoolC(other.enabled);
            shapeType = new ParticleSystemShapeTypeC(other.shapeType);
            meshShapeType = new ParticleSystemMeshShapeTypeC(other.meshShapeType);
            // meshModification is the only field checked for null here. A null source stays null
            // rather than being replaced by a fresh MeshModification, as the parameterless
            // constructor would do.
            meshModification = other.meshModification != null ? new MeshModification(other.meshModification) : null;
            meshRendererRefPath = new StringC(other.meshRendererRefPath);
            skinnedMeshRendererRefPath = new StringC(other.skinnedMeshRendererRefPath);
            spriteId = new StringC(other.spriteId);
            spriteRendererRefPath = new StringC(other.spriteRendererRefPath);
            textureId = new StringC(other.textureId);
            textureClipChannel = new ParticleSystemShapeTextureChannelC(other.textureClipChannel);
            textureClipThreshold = new FloatC(other.textureClipThreshold);
            textureUVChannel = new IntValue(other.textureUVChannel);
            textureColorAffectsParticles = new BoolC(other.textureColorAffectsParticles);
            textureAlphaAffectsParticles = new BoolC(other.textureAlphaAffectsParticles);
            textureBilinearFiltering = new BoolC(other.textureBilinearFiltering);
            useMeshColors = new BoolC(other.useMeshColors);
            useMeshMaterialIndex = new BoolC(other.useMeshMaterialIndex);
            meshMaterialIndex = new IntValue(other.meshMaterialIndex);
            meshSpawnMode = new ParticleSystemShapeMultiModeValueC(other.meshSpawnMode);
            meshSpawnSpread = new FloatC(other.meshSpawnSpread);
            meshSpawnSpeed = new MinMaxCurveC(other.meshSpawnSpeed);
            meshSpawnSpeedMultiplier = new FloatC(other.meshSpawnSpeedMultiplier);
            alignToDirection = new BoolC(other.alignToDirection);
            randomDirectionAmount = new FloatC(other.randomDirectionAmount);
            sphericalDirectionAmount = new FloatC(other.sphericalDirectionAmount);
            randomPositionAmount = new FloatC(other.randomPositionAmount);
            position = new Vector3C(other.position);
            rotation = new Vector3C(other.rotation);
            scale = new Vector3C(other.scale);
            boxThickness = new Vector3C(other.boxThickness);
            normalOffset = new FloatC(other.normalOffset);
            radius = new FloatC(other.radius);
            radiusThickness = new FloatC(other.radiusThickness);
            radiusMode = new ParticleSystemShapeMultiModeValueC(other.radiusMode);
            radiusSpread = new FloatC(other.radiusSpread);
            radiusSpeed = new MinMaxCurveC(other.radiusSpeed);
            radiusSpeedMultiplier = new FloatC(other.radiusSpeedMultiplier);
            donutRadius = new FloatC(other.donutRadius);
            angle = new FloatC(other.angle);
            length = new FloatC(other.length);
            arc = new FloatC(other.arc);
            arcMode = new ParticleSystemShapeMultiModeValueC(other.arcMode);
            arcSpread = new FloatC(other.arcSpread);
            arcSpeed = new MinMaxCurveC(other.arcSpeed);
            arcSpeedMultiplier = new FloatC(other.arcSpeedMultiplier);
        }

        /// <summary>
        /// Json.NET uses this constructor when reading. Each parameter is bound by its "_SM" key
        /// and stored exactly as received, with no copying and no defaults filled in, so a key
        /// missing from the JSON leaves the field at whatever the deserializer passes for that
        /// parameter.
        /// </summary>
        [JsonConstructor]
        internal ShapeModification(
            [JsonProperty("enabled_SM")] BoolC enabled,
            [JsonProperty("shapeType_SM")] ParticleSystemShapeTypeC shapeType,
            [JsonProperty("meshShapeType_SM")] ParticleSystemMeshShapeTypeC meshShapeType,
            [JsonProperty("meshModification_SM")] MeshModification meshModification,
            [JsonProperty("meshRendererRefPath_SM")] StringC meshRendererRefPath,
            [JsonProperty("skinnedMeshRendererRefPath_SM")] StringC skinnedMeshRendererRefPath,
            [JsonProperty("spriteId_SM")] StringC spriteId,
            [JsonProperty("spriteRendererRefPath_SM")] StringC spriteRendererRefPath,
            [JsonProperty("textureId_SM")] StringC textureId,
            [JsonProperty("textureClipChannel_SM")]
            ParticleSystemShapeTextureChannelC textureClipChannel,
            [JsonProperty("textureClipThreshold_SM")]
            FloatC textureClipThreshold,
            [JsonProperty("textureUVChannel_SM")] IntValue textureUVChannel,
            [JsonProperty("textureColorAffectsParticles_SM")]
            BoolC textureColorAffectsParticles,
            [JsonProperty("textureAlphaAffectsParticles_SM")]
            BoolC textureAlphaAffectsParticles,
            [JsonProperty("textureBilinearFiltering_SM")]
            BoolC textureBilinearFiltering,
            [JsonProperty("useMeshColors_SM")] BoolC useMeshColors,
            [JsonProperty("useMeshMaterialIndex_SM")]
            BoolC useMeshMaterialIndex,
            [JsonProperty("meshMaterialIndex_SM")] IntValue meshMaterialIndex,
            [JsonProperty("meshSpawnMode_SM")] ParticleSystemShapeMultiModeValueC meshSpawnMode,
            [JsonProperty("meshSpawnSpread_SM")] FloatC meshSpawnSpread,
            [JsonProperty("meshSpawnSpeed_SM")] MinMaxCurveC meshSpawnSpeed,
            [JsonProperty("meshSpawnSpeedMultiplier_SM")]
            FloatC meshSpawnSpeedMultiplier,
            [JsonProperty("alignToDirection_SM")] BoolC alignToDirection,
            [JsonProperty("randomDirectionAmount_SM")]
            FloatC randomDirectionAmount,
            [JsonProperty("sphericalDirectionAmount_SM")]
            FloatC sphericalDirectionAmount,
            [JsonProperty("randomPositionAmount_SM")]
            FloatC randomPositionAmount,
            [JsonProperty("position_SM")] Vector3C position,
            [JsonProperty("rotation_SM")] Vector3C rotation,
            [JsonProperty("scale_SM")] Vector3C scale,
            [JsonProperty("boxThickness_SM")] Vector3C boxThickness,
            [JsonProperty("normalOffset_SM")] FloatC normalOffset,
            [JsonProperty("radius_SM")] FloatC radius,
            [JsonProperty("radiusThickness_SM")] FloatC radiusThickness,
            [JsonProperty("radiusMode_SM")] ParticleSystemShapeMultiModeValueC radiusMode,
            [JsonProperty("radiusSpread_SM")] FloatC radiusSpread,
            [JsonProperty("radiusSpeed_SM")] MinMaxCurveC radiusSpeed,
            [JsonProperty("radiusSpeedMultiplier_SM")]
            FloatC radiusSpeedMultiplier,
            [JsonProperty("donutRadius_SM")] FloatC donutRadius,
            [JsonProperty("angle_SM")] FloatC angle,
            [JsonProperty("length_SM")] FloatC length,
            [JsonProperty("arc_SM")] FloatC arc,
            [JsonProperty("arcMode_SM")] ParticleSystemShapeMultiModeValueC arcMode,
            [JsonProperty("arcSpread_SM")] FloatC arcSpread,
            [JsonProperty("arcSpeed_SM")] MinMaxCurveC arcSpeed,
            [JsonProperty("arcSpeedMultiplier_SM")]
            FloatC arcSpeedMultiplier)
        {
            // Each field takes the instance Json.NET created, so the wrappers held afterwards are
            // the deserialized objects themselves.
            this.enabled = enabled;
            this.shapeType = shapeType;
            this.meshShapeType = meshShapeType;
            // A missing or null meshModification_SM leaves this field null, and Apply handles that
            // by skipping the nested step.
            this.meshModification = meshModification;
            this.meshRendererRefPath = meshRendererRefPath;
            this.skinnedMeshRendererRefPath = skinnedMeshRendererRefPath;
            this.spriteId = spriteId;
            this.spriteRendererRefPath = spriteRendererRefPath;
            this.textureId = textureId;
            this.textureClipChannel = textureClipChannel;
            this.textureClipThreshold = textureClipThreshold;
            this.textureUVChannel = textureUVChannel;
            this.textureColorAffectsParticles = textureColorAffectsParticles;
            this.textureAlphaAffectsParticles = textureAlphaAffectsParticles;
            this.textureBilinearFiltering = textureBilinearFiltering;
            this.useMeshColors = useMeshColors;
            this.useMeshMaterialIndex = useMeshMaterialIndex;
            this.meshMaterialIndex = meshMaterialIndex;
            this.meshSpawnMode = meshSpawnMode;
            this.meshSpawnSpread = meshSpawnSpread;
            this.meshSpawnSpeed = meshSpawnSpeed;
            this.meshSpawnSpeedMultiplier = meshSpawnSpeedMultiplier;
            this.alignToDirection = alignToDirection;
            this.randomDirectionAmount = randomDirectionAmount;
            this.sphericalDirectionAmount = sphericalDirectionAmount;
            this.randomPositionAmount = randomPositionAmount;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.boxThickness = boxThickness;
            this.normalOffset = normalOffset;
            this.radius = radius;
            this.radiusThickness = radiusThickness;
            this.radiusMode = radiusMode;
            this.radiusSpread = radiusSpread;
            this.radiusSpeed = radiusSpeed;
            this.radiusSpeedMultiplier = radiusSpeedMultiplier;
            this.donutRadius = donutRadius;
            this.angle = angle;
            this.length = length;
            this.arc = arc;
            this.arcMode = arcMode;
            this.arcSpread = arcSpread;
            this.arcSpeed = arcSpeed;
            this.arcSpeedMultiplier = arcSpeedMultiplier;
        }

        /// <summary>
        /// Writes every enabled setting onto particleSystem's Shape module and returns whether the
        /// pass completed. It returns false in three cases: the mesh renderer's target object is
        /// not found, resolving that renderer throws, or any other exception reaches the outer
        /// catch. A skinned mesh renderer, sprite, sprite renderer or texture that cannot be found
        /// is only logged, and the method still returns true. Settings written before a false
        /// return are not undone.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, ElvoLia.Tickets.NimbleRegistry registry)
        {
            try
            {
                // Unity's module accessor returns a struct that forwards each property set
                // straight to the particle system. Assigning to this local variable therefore
                // changes the system without writing the struct back.
                var shapeModule = particleSystem.shape;

                // The same pattern repeats through this block: the wrapper's Enabled flag gates
                // each write, so a disabled setting leaves whatever value the module already
                // holds.
                if (enabled.Enabled)
                    shapeModule.enabled = enabled.Value;
                if (shapeType.Enabled)
                    shapeModule.shapeType = shapeType.Value;
                if (meshShapeType.Enabled)
                    shapeModule.meshShapeType = meshShapeType.Value;
                if (textureClipChannel.Enabled)
                    shapeModule.textureClipChannel = textureClipChannel.Value;
                if (textureClipThreshold.Enabled)
                    shapeModule.textureClipThreshold = textureClipThreshold.Value;
                if (textureUVChannel.Enabled)
                    shapeModule.textureUVChannel = textureUVChannel.Value;
                if (textureColorAffectsParticles.Enabled)
                    shapeModule.textureColorAffectsParticles = textureColorAffectsParticles.Value;
                if (textureAlphaAffectsParticles.Enabled)
                    shapeModule.textureAlphaAffectsParticles = textureAlphaAffectsParticles.Value;
                if (textureBilinearFiltering.Enabled)
                    shapeModule.textureBilinearFiltering = textureBilinearFiltering.Value;
                if (useMeshColors.Enabled)
                    shapeModule.useMeshColors = useMeshColors.Value;
                if (useMeshMaterialIndex.Enabled)
                    shapeModule.useMeshMaterialIndex = useMeshMaterialIndex.Value;
                if (meshMaterialIndex.Enabled)
                    shapeModule.meshMaterialIndex = meshMaterialIndex.Value;
                if (meshSpawnMode.Enabled)
                    shapeModule.meshSpawnMode = meshSpawnMode.Value;
                if (meshSpawnSpread.Enabled)
                    shapeModule.meshSpawnSpread = meshSpawnSpread.Value;
                // Assigns the whole MinMaxCurve, which replaces both the mode and the values of
                // the module's existing curve. The radius and arc speeds below work the same way.
                if (meshSpawnSpeed.Enabled)
                    shapeModule.meshSpawnSpeed = meshSpawnSpeed.Value;
                if (meshSpawnSpeedMultiplier.Enabled)
                    shapeModule.meshSpawnSpeedMultiplier = meshSpawnSpeedMultiplier.Value;
                if (alignToDirection.Enabled)
                    shapeModule.alignToDirection = alignToDirection.Value;
                if (randomDirectionAmount.Enabled)
                    shapeModule.randomDirectionAmount = randomDirectionAmount.Value;
                if (sphericalDirectionAmount.Enabled)
                    shapeModule.sphericalDirectionAmount = sphericalDirectionAmount.Value;
                if (randomPositionAmount.Enabled)
                    shapeModule.randomPositionAmount = randomPositionAmount.Value;
                // Vectors are written whole, with no per-axis override. For example, enabling
                // rotation with its default Vector3.zero resets any rotation the module already
                // had.
                if (position.Enabled)
                    shapeModule.position = position.Value;
                if (rotation.Enabled)
                    shapeModule.rotation = rotation.Value;
                if (scale.Enabled)
                    shapeModule.scale = scale.Value;
                if (normalOffset.Enabled)
                    shapeModule.normalOffset = normalOffset.Value;
                if (radius.Enabled)
                    shapeModule.radius = radius.Value;
                if (radiusThickness.Enabled)
                    shapeModule.radiusThickness = radiusThickness.Value;
                if (radiusMode.Enabled)
                    shapeModule.radiusMode = radiusMode.Value;
                if (radiusSpread.Enabled)
                    shapeModule.radiusSpread = radiusSpread.Value;
                if (radiusSpeed.Enabled)
                    shapeModule.radiusSpeed = radiusSpeed.Value;
                if (radiusSpeedMultiplier.Enabled)
                    shapeModule.radiusSpeedMultiplier = radiusSpeedMultiplier.Value;
                if (donutRadius.Enabled)
                    shapeModule.donutRadius = donutRadius.Value;
                if (angle.Enabled)
                    shapeModule.angle = angle.Value;
                if (length.Enabled)
                    shapeModule.length = length.Value;
                if (arc.Enabled)
                    shapeModule.arc = arc.Value;
                if (arcMode.Enabled)
                    shapeModule.arcMode = arcMode.Value;
                if (arcSpread.Enabled)
                    shapeModule.arcSpread = arcSpread.Value;
                if (arcSpeed.Enabled)
                    shapeModule.arcSpeed = arcSpeed.Value;
                if (arcSpeedMultiplier.Enabled)
                    shapeModule.arcSpeedMultiplier = arcSpeedMultiplier.Value;
                // boxThickness is the last plain value written, directly before the nested mesh
                // settings.
                if (boxThickness.Enabled)
                    shapeModule.boxThickness = boxThickness.Value;

                // The nested settings get the same module and registry, after the plain values and
                // before any renderer lookups. Nothing it may return is checked here, so it can
                // make this method return false only by throwing.
                if (meshModification != null)
                {
                    meshModification.Apply(shapeModule, registry);
                }

                // A whitespace-only path counts as absent, so a flag left on with a value of "  "
                // skips this step silently instead of logging a failed lookup.
                if (meshRendererRefPath.Enabled && !string.IsNullOrWhiteSpace(meshRendererRefPath.Value))
                {
                    var target = ParticleSystemUtils.ResolveTargetFromRefPath(registry, meshRendererRefPath.Value);

                    if (target == null)
                    {
                        // Only the part of the path before the first '.' appears in the log; for
                        // example, a path "abc.def" is reported as id abc.
                        TicketProcessing.Logger.LogDetail(
                            $"ShapeModification.Apply: Could not find target object with id {meshRendererRefPath.Value.Split('.')[0]} in NimbleRegistry");
                        // This is the only lookup miss that aborts Apply. Returning here skips the
                        // skinned mesh renderer, sprite, sprite renderer and texture steps, while
                        // every value already written stays on the module.
                        return false;
                    }

                    // Reached only after a target was found. With a null registry the mesh
                    // renderer is left unset and the method carries on instead of returning false.
                    if (registry != null)
                    {
                        try
                        {
                            // ResolveObjectAtPath receives the whole ref path together with the
                            // target and Direction.Forward. The as cast turns a result of any
                            // other type into null, which is logged below rather than treated as
                            // an error.
                            var component = ObjectPathAccessor.ResolveObjectAtPath(registry, target, meshRendererRefPath.Value,
                                Direction.Forward) as MeshRenderer;

                            // Unity's overloaded null comparison also treats a destroyed component
                            // as null, so a stale reference is logged instead of assigned.
                            if (component != null)
                                shapeModule.meshRenderer = component;
                            else
                                TicketProcessing.Logger.LogDetail(
                                    $"ComponentInteractor could not get MeshRenderer for ParticleSystem Shape module's meshRenderer property");
                        }
                        catch (Exception e)
                        {
                            TicketProcessing.Logger.LogDetail(
                                $"ShapeModification.Apply: Exception thrown when getting MeshRenderer for ParticleSystem Shape module's meshRenderer property: {e}");
                            // An exception here aborts with false. The matching exceptions for the
                            // skinned mesh and sprite renderers below are only logged.
                            return false;
                        }
                    }
                    else
                    {
                        // A null registry does not fail Apply: the mesh renderer keeps its current
                        // value and processing continues.
                        TicketProcessing.Logger.LogDetail(
                            $"ShapeModification.Apply: NimbleRegistry is null, cannot apply meshRendererRefPath");
                    }
                }

                // Same lookup as for the mesh renderer, but neither a missing target nor a thrown
                // exception stops Apply. Both are logged, and the remaining steps still run.
                if (skinnedMeshRendererRefPath.Enabled && !string.IsNullOrWhiteSpace(skinnedMeshRendererRefPath.Value))
                {
                    var target = ParticleSystemUtils.ResolveTargetFromRefPath(registry, skinnedMeshRendererRefPath.Value);

                    if (target == null)
                    {
                        TicketProcessing.Logger.LogDetail(
                            $"Could not find registered object for ParticleSystem Shape module's skinnedMeshRenderer property with ref path: {skinnedMeshRendererRefPath.Value}");
                    }
                    else
                    {
                        try
                        {
                            var component =
                                ObjectPathAccessor.ResolveObjectAtPath(registry, target, skinnedMeshRendererRefPath.Value,
                                    Direction.Forward) as SkinnedMeshRenderer;
                            if (component != null)
                                shapeModule.skinnedMeshRenderer = component;
                            else
                                TicketProcessing.Logger.LogDetail(
                                    $"ComponentInteractor could not get SkinnedMeshRenderer for ParticleSystem Shape module's skinnedMeshRenderer property");
                        }
                        catch (Exception e)
                        {
                            TicketProcessing.Logger.LogDetail(
                                $"ShapeModification.Apply: Exception thrown when getting SkinnedMeshRenderer for ParticleSystem Shape module's skinnedMeshRenderer property: {e}");
                        }
                    }
                }

                // Sprites are found by file id, not by a scene path. The registry entry supplies a
                // file path, which AssetPathManager turns into an asset path for the editor
                // AssetDatabase.
                if (spriteId.Enabled && !string.IsNullOrWhiteSpace(spriteId.Value))
                {
                    // The null-conditional call makes a null registry behave like an unknown id,
                    // so both produce the same log line and the step is skipped.
                    var spriteEntry = registry?.GetFileById(spriteId.Value);
                    if (spriteEntry == null)
                    {
                        TicketProcessing.Logger.LogDetail(
                            $"ShapeModification.Apply: Could not find sprite with id {spriteId.Value} in NimbleRegistry");
                    }
                    else
                    {
                        // AssetDatabase belongs to the Unity Editor, so this step runs only there.
                        // LoadAssetAtPath returns null when nothing of type Sprite is stored at
                        // that path, and that case is logged below.
                        var sprite = AssetDatabase.LoadAssetAtPath<Sprite>(AssetPathManager.ToAssetPath(spriteEntry.FullFilePath));
                        if (sprite == null)
                        {
                            TicketProcessing.Logger.LogDetail(
                                $"ShapeModification.Apply: Could not load Sprite at path {spriteEntry.FullFilePath}");
                        }
                        else
                        {
                            shapeModule.sprite = sprite;
                        }
                    }
                }

                // Works like the skinned mesh renderer step: a missing target, a wrong component
                // type or an exception is logged, and the method goes on.
                if (spriteRendererRefPath.Enabled && !string.IsNullOrWhiteSpace(spriteRendererRefPath.Value))
                {
                    var target = ParticleSystemUtils.ResolveTargetFromRefPath(registry, spriteRendererRefPath.Value);

                    if (target == null)
                    {
                        TicketProcessing.Logger.LogDetail(
                            $"Could not find registered object for ParticleSystem Shape module's spriteRenderer property with ref path: {spriteRendererRefPath.Value}");
                    }
                    else
                    {
                        try
                        {
                            var component =
                                ObjectPathAccessor.ResolveObjectAtPath(registry, target, spriteRendererRefPath.Value,
                                    Direction.Forward) as SpriteRenderer;
                            if (component != null)
                                shapeModule.spriteRenderer = component;
                            else
                                TicketProcessing.Logger.LogDetail(
                                    $"ComponentInteractor could not get SpriteRenderer for ParticleSystem Shape module's spriteRenderer property");
                        }
                        catch (Exception e)
                        {
                            TicketProcessing.Logger.LogDetail(
                                $"ShapeModification.Apply: Exception thrown when getting SpriteRenderer for ParticleSystem Shape module's spriteRenderer property: {e}");
                        }
                    }
                }

                // Works like the sprite step but loads a Texture2D. An asset at that path that is
                // not a Texture2D yields null and is logged, and the module's texture stays
                // unchanged.
                if (textureId.Enabled && !string.IsNullOrWhiteSpace(textureId.Value))
                {
                    var textureEntry = registry?.GetFileById(textureId.Value);
                    if (textureEntry == null)
                    {
                        TicketProcessing.Logger.LogDetail(
                            $"ShapeModification.Apply: Could not find texture with id {textureId.Value} in NimbleRegistry");
                    }
                    else
                    {
                        var texture =
                            AssetDatabase.LoadAssetAtPath<Texture2D>(AssetPathManager.ToAssetPath(textureEntry.FullFilePath));
                        if (texture == null)
                        {
                            TicketProcessing.Logger.LogDetail(
                                $"ShapeModification.Apply: Could not load Texture2D at path {textureEntry.FullFilePath}");
                        }
                        else
                        {
                            shapeModule.texture = texture;
                        }
                    }
                }
                
                // Reached once every step has run, including steps whose lookups failed and were
                // only logged. True therefore means the pass finished, not that every reference
                // was set.
                return true;
            }
            catch (Exception e)
            {
                // Any exception not caught by the renderer steps ends here, for example one from a
                // module setter, the nested MeshModification or the asset loading calls. It is
                // logged through LogNote with its full text and stack trace and reported as false.
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The debug text comes entirely from ParticleSystemModificationDebugLogger, which receives
        /// this instance with the arguments false and 0, so any change to the output format is made
        /// there.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
