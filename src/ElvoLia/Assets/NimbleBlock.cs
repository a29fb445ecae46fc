/*
 * Holds a block's id, its JSON payload, the ids of target objects to cut into, and an optional
 * rotation to use while cutting. These are serialized by JSON and Unity, while the generated mesh
 * lives only in memory. GenerateMesh builds that mesh through BlockMeshBuilder and caches it.
 * GetCutMesh looks the target ids up in the registry and cuts: it first cuts the hosted model
 * against all target filters at once, then falls back to clipping each target, applying the
 * rotation override only for the duration. Every constructor leaves the mesh null, so GetMesh and
 * GetCutMesh do nothing until GenerateMesh has succeeded.
 */
using System;
using System.Collections.Generic;
using App.Factories;
using Common;
using Execution;
using Newtonsoft.Json;
using ElvoLia.Tickets;
using UnityEngine;
using Logger = TicketProcessing.Logger;

#nullable enable

namespace ElvoLia.Assets
{
    [Serializable]
    internal sealed class NimbleBlock
    {
        internal const string RegistryFileType = "block";
        internal const string RegistryAssetType = "mesh";

        [JsonProperty("Id_NB"), SerializeField] internal string Id;

        [JsonProperty("PayloadJson_NB"), SerializeField]
        internal string PayloadJson;

        [JsonProperty("CutIntoTargets_NB"), SerializeField]
        internal List<string> CutIntoTargetObjects;

        [JsonProperty("HasCutRotationOverride_NB"), SerializeField]
        internal bool HasCutRotationOverride;

        [JsonProperty("CutRotationOverride_NB"), SerializeField]
        internal Vector3 CutRotationOverride;

        /// <summary>
        /// A runtime cache, kept out of both serializers and reset to null by every constructor, so
        /// copied and deserialized blocks build their own mesh.
        /// </summary>
        [NonSerialized] [JsonIgnore] private Mesh? generatedMesh;

        internal NimbleBlock()
        {
            Id = string.Empty;
            PayloadJson = string.Empty;
            CutIntoTargetObjects = new List<string>();
            HasCutRotationOverride = false;
            CutRotationOverride = Vector3.zero;
            generatedMesh = null;
        }

        /// <summary>
        /// Copy constructor. A null source gives an empty block. Target ids are trimmed and blank
        /// ones dropped by CloneTargets, and the source's mesh is not carried over.
        /// </summary>
        internal NimbleBlock(NimbleBlock? block)
        {
            if (block == null)
            {
                Id = string.Empty;
                PayloadJson = string.Empty;
                CutIntoTargetObjects = new List<string>();
                HasCutRotationOverride = false;
                CutRotationOverride = Vector3.zero;
                generatedMesh = null;
                return;
            }

            Id = block.Id ?? string.Empty;
            PayloadJson = block.PayloadJson ?? string.Empty;
            CutIntoTargetObjects = CloneTargets(block.CutIntoTargetObjects);
            HasCutRotationOverride = block.HasCutRotationOverride;
            CutRotationOverride = block.CutRotationOverride;
            generatedMesh = null;
        }

        /// <summary>
        /// Used by JSON deserialization. Missing override keys give false and a zero vector, and
        /// null strings become empty.
        /// </summary>
        [JsonConstructor]
        internal NimbleBlock(
            [JsonProperty("Id_NB")] string id,
            [JsonProperty("PayloadJson_NB")] string payloadJson,
            [JsonProperty("CutIntoTargets_NB")] List<string>? cutIntoTargets,
            [JsonProperty("HasCutRotationOverride_NB")]
            bool hasCutRotationOverride = false,
            [JsonProperty("CutRotationOverride_NB")]
            Vector3 cutRotationOverride = default)
        {
            Id = id ?? string.Empty;
            PayloadJson = payloadJson ?? string.Empty;
            CutIntoTargetObjects = CloneTargets(cutIntoTargets);
            HasCutRotationOverride = hasCutRotationOverride;
            CutRotationOverride = cutRotationOverride;
            generatedMesh = null;
        }

        internal NimbleBlock(string id, string payloadJson)
        {
            Id = id ?? string.Empty;
            PayloadJson = payloadJson ?? string.Empty;
            CutIntoTargetObjects = new List<string>();
            HasCutRotationOverride = false;
            CutRotationOverride = Vector3.zero;
            generatedMesh = null;
        }

        internal Mesh GenerateMesh()
        {
            // The field is both passed by ref and assigned from the return value, and both hold
            // the same mesh. After a successful build, later calls return the cached mesh. After a
            // failure the result is null, and the next call tries again.
            generatedMesh = BlockMeshBuilder.BuildMesh(this, ref generatedMesh);
            return generatedMesh;
        }

        internal Mesh GetMesh(NimbleRegistry registry)
        {
            // Runs the cut with no hosted model, so only the per-target clipping against the
            // generated mesh happens.
            return GetCutMesh(registry, null);
        }

        internal Mesh GetCutMesh(NimbleRegistry registry, MeshFilter? hostedModelFilter)
        {
            // Before GenerateMesh has succeeded this returns null, and nothing is cut.
            if (generatedMesh == null)
                return generatedMesh;

            if (CutIntoTargetObjects == null)
                return generatedMesh;

            // The override applies only when a hosted filter with a mesh and a transform is given.
            // The original angles are restored in the finally block, including after early returns
            // or exceptions.
            bool originalRotationSet = false;
            Vector3 originalRotation = Vector3.zero;
            if (HasCutRotationOverride
                && hostedModelFilter != null
                && hostedModelFilter.sharedMesh != null
                && hostedModelFilter.transform != null)
            {
                originalRotation = hostedModelFilter.transform.localEulerAngles;
                hostedModelFilter.transform.localEulerAngles = CutRotationOverride;
                originalRotationSet = true;
            }

            try
            {
                // These two lists stay aligned by index, so existingTargetIds[i] names
                // validTargets[i] in the fallback log messages. Ids are trimmed again here because
                // the list field can change after construction.
                var existingTargetIds = new List<string>(CutIntoTargetObjects.Count);
                var validTargets = new List<GameObject>(CutIntoTargetObjects.Count);
                for (int i = 0; i < CutIntoTargetObjects.Count; i++)
                {
                    var targetId = CutIntoTargetObjects[i]?.Trim();
                    if (string.IsNullOrWhiteSpace(targetId))
                        continue;

                    var targetObject = registry.GameObjectRegistry.FindObjectById(targetId, Direction.Neutral);
                    if (targetObject == null)
                    {
                        Logger.LogDetail(
                            $"Cut target '{targetId}' was not found in registry while building generated block mesh '{Id}'.");
                        continue;
                    }

                    existingTargetIds.Add(targetId);
                    validTargets.Add(targetObject);
                }

                // When no target id resolves, the mesh is returned and nothing is cut.
                if (validTargets.Count == 0)
                    return generatedMesh;

                // Targets without a MeshFilter are silently left out here; the fallback loop logs
                // them.
                var targetFilters = new List<MeshFilter>(validTargets.Count);
                for (int i = 0; i < validTargets.Count; i++)
                {
                    var candidateFilter = validTargets[i].GetComponent<MeshFilter>();
                    if (candidateFilter != null)
                    {
                        targetFilters.Add(candidateFilter);
                    }
                }

                // First: cut hosted model once against all targets.
                if (hostedModelFilter != null && hostedModelFilter.sharedMesh != null)
                {
                    // Cuts the hosted object against every collected target filter in one call.
                    var cutResult = MeshFitting.TryFitMeshesAround(
                        hostedModelFilter.gameObject,
                        2048,
                        out var fittedCount,
                        out var cutMessage,
                        true,
                        true,
                        targetFilters);

                    // Success needs both a true result and at least one fitted part. For example,
                    // a true result with zero fitted parts logs and falls through to the
                    // per-target loop.
                    if (cutResult && fittedCount > 0)
                    {
                        return generatedMesh;
                    }

                    Logger.LogNote(
                        $"Hosted model multi-target cut produced no mesh for '{hostedModelFilter.gameObject.name}' on block '{Id}'. Falling back to per-target cuts.");
                }

                // Fallback: per-target cuts when the hosted cut fails.
                for (int i = 0; i < validTargets.Count; i++)
                {
                    var targetId = existingTargetIds[i];
                    var targetObject = validTargets[i];
                    var targetFilter = targetObject.GetComponent<MeshFilter>();

                    if (targetFilter == null)
                    {
                        Logger.LogDetail(
                            $"Cut target '{targetId}' ('{targetObject.name}') has no MeshFilter on block '{Id}'.");
                        continue;
                    }

                    if (targetFilter.sharedMesh == null)
                    {
                        Logger.LogDetail(
                            $"Cut target '{targetId}' ('{targetObject.name}') has no shared mesh on block '{Id}'.");
                        continue;
                    }

                    // With a hosted model, each target is clipped against the hosted filter,
                    // unless both share the same mesh instance. Such a target never reaches the
                    // generated-mesh path below.
                    if (hostedModelFilter != null && hostedModelFilter.sharedMesh != null)
                    {
                        if (!ReferenceEquals(targetFilter.sharedMesh, hostedModelFilter.sharedMesh))
                        {
                            var cuttingResult = MeshUtility.TryClipFiltersSimplified(
                                targetFilter,
                                hostedModelFilter,
                                out var modifiedMesh,
                                out _);

                            if (cuttingResult && modifiedMesh != null)
                            {
                                // A successful clip replaces the target's shared mesh in place; a
                                // failed clip leaves it as it was.
                                targetFilter.sharedMesh = modifiedMesh;
                            }
                        }

                        continue;
                    }

                    // Without a hosted model, each target is clipped against the block's generated
                    // mesh, unless the target already uses that mesh.
                    if (!ReferenceEquals(targetFilter.sharedMesh, generatedMesh))
                    {
                        var cuttingResult = MeshUtility.TryClipSimplified(
                            targetFilter.sharedMesh,
                            generatedMesh,
                            out var modifiedMesh,
                            out _);

                        if (cuttingResult && modifiedMesh != null)
                        {
                            targetFilter.sharedMesh = modifiedMesh;
                        }
                    }
                }
            }
            finally
            {
                if (originalRotationSet && hostedModelFilter != null && hostedModelFilter.transform != null)
                {
                    hostedModelFilter.transform.localEulerAngles = originalRotation;
                }
            }

            // The block's own mesh is never reassigned in this method; the cuts show up only on
            // the target and hosted filters.
            return generatedMesh;
        }

        /// <summary>
        /// Always returns a new list. A null or empty input gives an empty list, blank entries are
        /// dropped and the rest are trimmed. Example: ["a ", " ", null] gives ["a"].
        /// </summary>
        private static List<string> CloneTargets(List<string>? targets)
        {
            if (targets == null || targets.Count == 0)
                return new List<string>();

            var cloned = new List<string>(targets.Count);
            for (int i = 0; i < targets.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(targets[i]))
                {
                    cloned.Add(targets[i].Trim());
                }
            }

            return cloned;
        }
    }
}
