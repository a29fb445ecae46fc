/*
 * Holds an optional override for each ParticleSystemRenderer setting, each wrapped with an Enabled
 * flag, plus up to meshesMaxSize per-mesh slots of MeshModification. Apply copies every enabled
 * value onto the renderer of the given particle system, resolves material ids through the
 * NimbleRegistry, and fills any still-empty material with the default one. It then reads the
 * renderer's current meshes into a list, runs each non-null slot against that list in slot order,
 * and writes the result back. The constructors and Apply keep the slot list at exactly
 * meshesMaxSize entries, with null marking an unused slot.
 */
using App.AssetPaths;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    [Serializable]
    internal class RendererModification
    {
        //Serialized fields
        [JsonProperty("renderMode_RM"), SerializeField] internal ParticleSystemRenderModeC renderMode;
        [JsonProperty("alignment_RM"), SerializeField] internal ParticleSystemRenderSpaceC alignment;
        [JsonProperty("sortMode_RM"), SerializeField] internal ParticleSystemSortModeC sortMode;
        [JsonProperty("sortingFudge_RM"), SerializeField] internal FloatC sortingFudge;
        [JsonProperty("sortingOrder_RM"), SerializeField] internal IntOverride sortingOrder;
        [JsonProperty("materialId_RM"), SerializeField] internal StringC materialId;
        [JsonProperty("trailMaterialId_RM"), SerializeField] internal StringC trailMaterialId;
        [JsonProperty("meshModifications_RM"), SerializeField] internal List<MeshModification> meshModifications;
        [JsonProperty("meshDistribution_RM"), SerializeField] internal ParticleSystemMeshDistributionC meshDistribution;
        [JsonProperty("minParticleSize_RM"), SerializeField] internal FloatC minParticleSize;
        [JsonProperty("maxParticleSize_RM"), SerializeField] internal FloatC maxParticleSize;
        [JsonProperty("normalDirection_RM"), SerializeField] internal FloatC normalDirection;
        [JsonProperty("pivot_RM"), SerializeField] internal Vector3C pivot;
        [JsonProperty("flip_RM"), SerializeField] internal Vector3C flip;
        [JsonProperty("allowRoll_RM"), SerializeField] internal BoolC allowRoll;
        [JsonProperty("freeformStretching_RM"), SerializeField] internal BoolC freeformStretching;
        [JsonProperty("rotateWithStretchDirection_RM"), SerializeField] internal BoolC rotateWithStretchDirection;
        [JsonProperty("velocityScale_RM"), SerializeField] internal FloatC velocityScale;
        [JsonProperty("lengthScale_RM"), SerializeField] internal FloatC lengthScale;
        [JsonProperty("cameraVelocityScale_RM"), SerializeField] internal FloatC cameraVelocityScale;
        [JsonProperty("applyActiveColorSpace_RM"), SerializeField] internal BoolC applyActiveColorSpace;
        [JsonProperty("enableGPUInstancing_RM"), SerializeField] internal BoolC enableGPUInstancing;
        [JsonProperty("maskInteraction_RM"), SerializeField] internal SpriteMaskInteractionC maskInteraction;
        [JsonProperty("shadowCastingMode_RM"), SerializeField] internal ShadowCastingModeC shadowCastingMode;
        [JsonProperty("shadowBias_RM"), SerializeField] internal FloatC shadowBias;

        #region Constructors
        /// <summary>
        /// Bounds three things: the number of mesh-modification slots, the buffer handed to
        /// GetMeshes, and the list size past which the list-based MeshModification.Apply will not
        /// append another mesh.
        /// </summary>
        internal static readonly int meshesMaxSize = 4;

        /// <summary>
        /// Every override starts disabled, so Apply on a fresh instance changes no renderer
        /// property. It still fills null materials with the default and writes the existing meshes
        /// back.
        /// </summary>
        internal RendererModification()
        {
            renderMode = new ParticleSystemRenderModeC(false, ParticleSystemRenderMode.Billboard);
            alignment = new ParticleSystemRenderSpaceC(false, ParticleSystemRenderSpace.View);
            sortMode = new ParticleSystemSortModeC(false, ParticleSystemSortMode.None);
            sortingFudge = new FloatC(false, 0f);
            sortingOrder = new IntOverride(false, 0);
            materialId = new StringC(false, null);
            trailMaterialId = new StringC(false, null);
            meshDistribution = new ParticleSystemMeshDistributionC(false, ParticleSystemMeshDistribution.NonUniformRandom);
            minParticleSize = new FloatC(false, 0f);
            maxParticleSize = new FloatC(false, 1f);
            normalDirection = new FloatC(false, 1f);
            pivot = new Vector3C(false, new Vector3(0f, 0f, 0f));
            flip = new Vector3C(false, new Vector3(0f, 0f, 0f));
            allowRoll = new BoolC(false, false);
            freeformStretching = new BoolC(false, false);
            rotateWithStretchDirection = new BoolC(false, false);
            velocityScale = new FloatC(false, 1f);
            lengthScale = new FloatC(false, 1f);
            cameraVelocityScale = new FloatC(false, 1f);
            applyActiveColorSpace = new BoolC(false, false);
            enableGPUInstancing = new BoolC(false, false);
            maskInteraction = new SpriteMaskInteractionC(false, SpriteMaskInteraction.None);
            shadowCastingMode = new ShadowCastingModeC(false, ShadowCastingMode.Off);
            shadowBias = new FloatC(false, 0f);
            // Four null slots, so an unused slot is represented by null rather than by a shorter
            // list.
            meshModifications = CreateMeshModificationsList();
        }

        /// <summary>
        /// Deep copy: each wrapper is rebuilt through its own copy constructor, so editing this
        /// instance leaves other untouched.
        /// </summary>
        internal RendererModification(RendererModification other)
        {
            renderMode = new ParticleSystemRenderModeC(other.renderMode);
            alignment = new ParticleSystemRenderSpaceC(other.alignment);
            sortMode = new ParticleSystemSortModeC(other.sortMode);
            sortingFudge = new FloatC(other.sortingFudge);
            sortingOrder = new IntOverride(other.sortingOrder);
            materialId = new StringC(other.materialId);
            trailMaterialId = new StringC(other.trailMaterialId);
            meshDistribution = new ParticleSystemMeshDistributionC(other.meshDistribution);
            minParticleSize = new FloatC(other.minParticleSize);
            maxParticleSize = new FloatC(other.maxParticleSize);
            normalDirection = new FloatC(other.normalDirection);
            pivot = new Vector3C(other.pivot);
            flip = new Vector3C(other.flip);
            allowRoll = new BoolC(other.allowRoll);
            freeformStretching = new BoolC(other.freeformStretching);
            rotateWithStretchDirection = new BoolC(other.rotateWithStretchDirection);
            velocityScale = new FloatC(other.velocityScale);
            lengthScale = new FloatC(other.lengthScale);
            cameraVelocityScale = new FloatC(other.cameraVelocityScale);
            applyActiveColorSpace = new BoolC(other.applyActiveColorSpace);
            enableGPUInstancing = new BoolC(other.enableGPUInstancing);
            maskInteraction = new SpriteMaskInteractionC(other.maskInteraction);
            shadowCastingMode = new ShadowCastingModeC(other.shadowCastingMode);
            shadowBias = new FloatC(other.shadowBias);
            // Slots start as nulls and are filled by position, so the list has four entries
            // whatever other holds.
            meshModifications = CreateMeshModificationsList();

            if (other.meshModifications != null)
            {
                // Copies at most meshesMaxSize slots. For example, a source with 6 entries keeps
                // only its first 4, while a source with 2 entries gives [copy, copy, null, null].
                for (int i = 0, count = Math.Min(other.meshModifications.Count, meshesMaxSize); i < count; i++)
                {
                    // A null source slot stays null, so no empty MeshModification is created where
                    // none was set.
                    if (other.meshModifications[i] != null)
                    {
                        meshModifications[i] = new MeshModification(other.meshModifications[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Used by Json.NET. The wrappers are stored exactly as deserialized, without copying.
        /// </summary>
        [JsonConstructor]
        internal RendererModification([JsonProperty("renderMode_RM")] ParticleSystemRenderModeC renderMode,
            [JsonProperty("alignment_RM")] ParticleSystemRenderSpaceC alignment,
            [JsonProperty("sortMode_RM")] ParticleSystemSortModeC sortMode,
            [JsonProperty("sortingFudge_RM")] FloatC sortingFudge,
            [JsonProperty("sortingOrder_RM")] IntOverride sortingOrder,
            [JsonProperty("materialId_RM")] StringC materialId,
            [JsonProperty("trailMaterialId_RM")] StringC trailMaterialId,
            [JsonProperty("fbxId_RM")] StringC fbxId,
            [JsonProperty("meshDistribution_RM")] ParticleSystemMeshDistributionC meshDistribution,
            [JsonProperty("minParticleSize_RM")] FloatC minParticleSize,
            [JsonProperty("maxParticleSize_RM")] FloatC maxParticleSize,
            [JsonProperty("normalDirection_RM")] FloatC normalDirection,
            [JsonProperty("pivot_RM")] Vector3C pivot,
            [JsonProperty("flip_RM")] Vector3C flip,
            [JsonProperty("allowRoll_RM")] BoolC allowRoll,
            [JsonProperty("freeformStretching_RM")] BoolC freeformStretching,
            [JsonProperty("rotateWithStretchDirection_RM")] BoolC rotateWithStretchDirection,
            [JsonProperty("velocityScale_RM")] FloatC velocityScale,
            [JsonProperty("lengthScale_RM")] FloatC lengthScale,
            [JsonProperty("cameraVelocityScale_RM")] FloatC cameraVelocityScale,
            [JsonProperty("applyActiveColorSpace_RM")] BoolC applyActiveColorSpace,
            [JsonProperty("enableGPUInstancing_RM")] BoolC enableGPUInstancing,
            [JsonProperty("maskInteraction_RM")] SpriteMaskInteractionC maskInteraction,
            [JsonProperty("shadowCastingMode_RM")] ShadowCastingModeC shadowCastingMode,
            [JsonProperty("shadowBias_RM")] FloatC shadowBias,
            [JsonProperty("meshModifications_RM")] List<MeshModification> meshModifications)
        {
            this.renderMode = renderMode;
            this.alignment = alignment;
            this.sortMode = sortMode;
            this.sortingFudge = sortingFudge;
            this.sortingOrder = sortingOrder;
            this.materialId = materialId;
            this.trailMaterialId = trailMaterialId;
            this.meshDistribution = meshDistribution;
            this.minParticleSize = minParticleSize;
            this.maxParticleSize = maxParticleSize;
            this.normalDirection = normalDirection;
            this.pivot = pivot;
            this.flip = flip;
            this.allowRoll = allowRoll;
            this.freeformStretching = freeformStretching;
            this.rotateWithStretchDirection = rotateWithStretchDirection;
            this.velocityScale = velocityScale;
            this.lengthScale = lengthScale;
            this.cameraVelocityScale = cameraVelocityScale;
            this.applyActiveColorSpace = applyActiveColorSpace;
            this.enableGPUInstancing = enableGPUInstancing;
            this.maskInteraction = maskInteraction;
            this.shadowCastingMode = shadowCastingMode;
            this.shadowBias = shadowBias;
            // A missing list becomes four null slots and a longer one is truncated. The list is
            // new, but the MeshModification objects in it are the deserialized ones.
            this.meshModifications = NormalizeMeshModifications(meshModifications);
        }
        #endregion Constructors

        #region Apply
        /// <summary>
        /// Returns false when the renderer is missing, when a requested material can't be resolved,
        /// or when an exception is caught. Settings written before such a return stay on the
        /// renderer, because nothing is rolled back.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            try
            {
                ParticleSystemRenderer particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>(); //Get the particle system renderer
                // Nothing has been changed yet at this point, so this early exit leaves the
                // particle system untouched.
                if (particleSystemRenderer == null) return false;  //If there is no particle system renderer we cannot apply any modifications


                // A value is written only when its wrapper is Enabled. A disabled wrapper's Value
                // is ignored and the renderer keeps its current setting.
                if (renderMode.Enabled) particleSystemRenderer.renderMode = renderMode.Value;
                if (alignment.Enabled) particleSystemRenderer.alignment = alignment.Value;
                if (sortMode.Enabled) particleSystemRenderer.sortMode = sortMode.Value;
                if (sortingFudge.Enabled) particleSystemRenderer.sortingFudge = sortingFudge.Value;
                if (sortingOrder.Enabled) particleSystemRenderer.sortingOrder = sortingOrder.Value;
                if (meshDistribution.Enabled) particleSystemRenderer.meshDistribution = meshDistribution.Value;
                if (minParticleSize.Enabled) particleSystemRenderer.minParticleSize = minParticleSize.Value;
                if (maxParticleSize.Enabled) particleSystemRenderer.maxParticleSize = maxParticleSize.Value;
                if (normalDirection.Enabled) particleSystemRenderer.normalDirection = normalDirection.Value;
                if (pivot.Enabled) particleSystemRenderer.pivot = pivot.Value;
                if (flip.Enabled) particleSystemRenderer.flip = flip.Value;
                if (allowRoll.Enabled) particleSystemRenderer.allowRoll = allowRoll.Value;
                if (freeformStretching.Enabled) particleSystemRenderer.freeformStretching = freeformStretching.Value;
                if (rotateWithStretchDirection.Enabled) particleSystemRenderer.rotateWithStretchDirection = rotateWithStretchDirection.Value;
                if (velocityScale.Enabled) particleSystemRenderer.velocityScale = velocityScale.Value;
                if (lengthScale.Enabled) particleSystemRenderer.lengthScale = lengthScale.Value;
                if (cameraVelocityScale.Enabled) particleSystemRenderer.cameraVelocityScale = cameraVelocityScale.Value;
                if (applyActiveColorSpace.Enabled) particleSystemRenderer.applyActiveColorSpace = applyActiveColorSpace.Value;
                if (enableGPUInstancing.Enabled) particleSystemRenderer.enableGPUInstancing = enableGPUInstancing.Value;
                if (maskInteraction.Enabled) particleSystemRenderer.maskInteraction = maskInteraction.Value;
                if (shadowCastingMode.Enabled) particleSystemRenderer.shadowCastingMode = shadowCastingMode.Value;
                if (shadowBias.Enabled) particleSystemRenderer.shadowBias = shadowBias.Value;

                // An enabled id that is null, empty or whitespace counts as no change and is not
                // treated as an error.
                if (materialId.Enabled && !string.IsNullOrWhiteSpace(materialId.Value))
                {
                    Material material = ResolveParticleMaterial(registry, materialId.Value, "material");
                    if (material == null)
                    {
                        // The plain renderer settings above are already applied, but the trail
                        // material and all mesh slots are skipped.
                        return false;
                    }

                    particleSystemRenderer.sharedMaterial = material;
                }

                if (trailMaterialId.Enabled && !string.IsNullOrWhiteSpace(trailMaterialId.Value))
                {
                    Material trailMaterial = ResolveParticleMaterial(registry, trailMaterialId.Value, "trail material");
                    if (trailMaterial == null)
                    {
                        // Skips the mesh slots and leaves any main material set just above in
                        // place.
                        return false;
                    }

                    particleSystemRenderer.trailMaterial = trailMaterial;
                }

                // Runs whether or not any material override was enabled. The null-coalescing
                // assignment only fills an empty slot, so a material set above or already on the
                // renderer is kept.
                particleSystemRenderer.sharedMaterial ??= AssetPathManager.LoadDefaultMaterial();
                particleSystemRenderer.trailMaterial ??= AssetPathManager.LoadDefaultMaterial();

                // GetMeshes fills this buffer and returns how many entries are valid. Only those
                // are copied into the list.
                Mesh[] meshesArray = new Mesh[meshesMaxSize]; //We know that a particle system can only have 4 meshes at max
                int meshCount = particleSystemRenderer.GetMeshes(meshesArray);
                // A list is used because the slot modifications may remove, swap, replace or
                // append meshes, changing its length.
                List<Mesh> meshes = new List<Mesh>(meshCount);
                for (int x = 0; x < meshCount; x++)
                {
                    meshes.Add(meshesArray[x]);
                }

                //Apply each Mesh Modification. Obviously some might be null
                var normalizedMeshModifications = NormalizeMeshModifications(meshModifications);
                // Slot x is passed as the mesh index, and the slots act on the same list one after
                // another, so an earlier slot's change moves what later slots see. For example,
                // with [A, B, C], a delete in slot 0 leaves [B, C], and slot 1 then works on C.
                for (int x = 0; x < normalizedMeshModifications.Count; x++)
                {
                    MeshModification meshModification = normalizedMeshModifications[x];
                    if (meshModification != null)
                    {
                        // The returned bool is ignored, so a failed slot neither stops the
                        // following slots nor makes Apply return false.
                        meshModification.Apply(meshes, registry, x);
                    }
                }

                // Passing the list's own count lets the renderer end up with fewer or more meshes
                // than it started with.
                particleSystemRenderer.SetMeshes(meshes.ToArray(), meshes.Count); //Set the meshes back to what they should be
            }
            catch (Exception e)
            {
                // Any exception in the steps above ends Apply, and settings applied before it
                // remain on the renderer.
                Logger.LogNote(e.ToString());
                return false;
            }
            return true;
        }
        #endregion Apply

        /// <summary>
        /// Builds the empty slot list of meshesMaxSize nulls, used by the constructors and as the
        /// fallback for a null source.
        /// </summary>
        private static List<MeshModification> CreateMeshModificationsList()
        {
            List<MeshModification> result = new List<MeshModification>(meshesMaxSize);
            for (int x = 0; x < meshesMaxSize; x++)
            {
                result.Add(null);
            }

            return result;
        }

        /// <summary>
        /// Always returns a new list of exactly meshesMaxSize entries: the source's first entries
        /// in order, then nulls. For example, 2 source entries give [s0, s1, null, null]. The
        /// entries are shared with the source, not copied.
        /// </summary>
        private static List<MeshModification> NormalizeMeshModifications(List<MeshModification> source)
        {
            if (source == null)
            {
                return CreateMeshModificationsList();
            }

            List<MeshModification> result = new List<MeshModification>(meshesMaxSize);
            int copyCount = Math.Min(source.Count, meshesMaxSize);
            for (int x = 0; x < copyCount; x++)
            {
                result.Add(source[x]);
            }

            for (int x = copyCount; x < meshesMaxSize; x++)
            {
                result.Add(null);
            }

            return result;
        }

        /// <summary>
        /// Resolves an id to a material. The label is used only in log messages. A null result
        /// means the lookup or the load failed, and it has already been logged.
        /// </summary>
        private static Material ResolveParticleMaterial(NimbleRegistry registry, string materialId, string materialLabel)
        {
            // This id is matched ignoring case and returns the default material without consulting
            // the registry, so it works even when registry is null.
            if (string.Equals(materialId, "defaultParticleSystem", StringComparison.OrdinalIgnoreCase))
            {
                return AssetPathManager.LoadDefaultMaterial();
            }

            // A null registry yields a null entry here, so the id is reported as not found.
            NimbleRegistryEntry registryEntry = registry?.GetFileById(materialId);
            if (registryEntry == null)
            {
                Logger.LogDetail("RendererModification.Apply: Could not find " + materialLabel + " with id " + materialId + " in NimbleRegistry");
                return null;
            }

            // The registry's full file path is converted to an asset path before loading through
            // the UnityEditor AssetDatabase, so this lookup relies on editor APIs.
            Material result = AssetDatabase.LoadAssetAtPath<Material>(AssetPathManager.ToAssetPath(registryEntry.FullFilePath));
            if (result == null)
            {
                Logger.LogDetail("RendererModification.Apply: Could not load " + materialLabel + " at path " + registryEntry.FullFilePath);
            }

            return result;
        }

        /// <summary>
        /// Delegates formatting to the shared debug logger.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
