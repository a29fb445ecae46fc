/*
 * Builds a Unity mesh for a block from its JSON payload, or reuses a mesh the caller already
 * cached. TryResolveGeneratedMesh either hands back the cached mesh or parses the payload, reads a
 * box size and creates a box mesh. BuildMesh then names a newly created mesh and reads proxy
 * polygons from the payload. If any polygon is usable, it asks MeshFitting to build a
 * multi-polygon mesh from them. The caller's cache reference is overwritten with whichever mesh
 * comes out last.
 */
using System.Collections.Generic;
using Execution;
using Newtonsoft.Json.Linq;
using ElvoLia.Assets;
using ElvoLia.Tickets;
using UnityEngine;
using Logger = TicketProcessing.Logger;

#nullable enable

namespace Common
{
    internal static class BlockMeshBuilder
    {
        /// <summary>
        /// Returns null when no mesh could be resolved. Otherwise it stores the final mesh in
        /// cachedMesh, so a later call with that reference takes the cached branch in
        /// TryResolveGeneratedMesh and skips creating the box again.
        /// </summary>
        internal static Mesh? BuildMesh(NimbleBlock? block, ref Mesh? cachedMesh)
        {
            if (!TryResolveGeneratedMesh(block, cachedMesh, out var payload, out var generatedMesh))
            {
                return null;
            }

            if (cachedMesh == null && generatedMesh != null)
            {
                // Only a freshly created mesh is named; a mesh that came from the cache keeps its
                // name. block cannot be null here, because TryResolveGeneratedMesh returns false
                // for a null block.
                ObjectUtility.NameAsset(generatedMesh, $"NimbleBlockMesh_{block!.Id}");
            }

            if (BlockJsonParser.ParseShapes(payload!, out var sourceProxyPolygons))
            {
                var preparedProxyPolygons = new List<List<Vector2>>(sourceProxyPolygons!.Count);
                for (int i = 0; i < sourceProxyPolygons.Count; i++)
                {
                    // A polygon needs at least two points. For example, a null entry or a
                    // one-point entry is logged and left out, while the remaining polygons still
                    // go through.
                    const int minUsableProxyPolyVertices = 2;
                    var sourceProxyPolygon = sourceProxyPolygons[i];

                    if (sourceProxyPolygon == null || sourceProxyPolygon.Length < minUsableProxyPolyVertices)
                    {
                        Logger.LogNote(
                            $"Proxy UV polygon at index {i} on generated block mesh '{block?.Id}' has {sourceProxyPolygon?.Length ?? 0} vertices (< {minUsableProxyPolyVertices}). Skipping preparation.");
                        continue;
                    }

                    // Copies the points into a new list, so the fitting step does not work on the
                    // parsed arrays themselves.
                    preparedProxyPolygons.Add(new List<Vector2>(sourceProxyPolygon));
                }

                // If every polygon was skipped, the box mesh is kept unchanged.
                if (preparedProxyPolygons.Count > 0)
                {
                    if (MeshFitting.TryBuildMultiPolygonMesh(
                            generatedMesh,
                            preparedProxyPolygons,
                            out var preparedGeneratedMesh,
                            out var proxyPrepareMessage))
                    {
                        // The fitting call may return the same mesh instance it was given; only a
                        // distinct new mesh gets the proxy name.
                        if (preparedGeneratedMesh != null && !ReferenceEquals(preparedGeneratedMesh, generatedMesh))
                        {
                            ObjectUtility.NameAsset(preparedGeneratedMesh, $"NimbleBlockMeshProxy_{block!.Id}");
                        }

                        generatedMesh = preparedGeneratedMesh;
                    }
                    else
                    {
                        // On failure, generatedMesh still holds the unfitted box, and that box
                        // becomes the cached result.
                        Logger.LogDetail(
                            $"Proxy UV preparation failed for generated block mesh '{block!.Id}': {proxyPrepareMessage}");
                    }
                }
            }

            cachedMesh = generatedMesh;
            return cachedMesh;
        }

        /// <summary>
        /// Checks run in this order: a null block fails, a cached mesh short-circuits with payload
        /// left null, then a blank payload, unparseable JSON, a failed position read or a failed
        /// box build each log and fail. generatedMesh is null on every failure path.
        /// </summary>
        private static bool TryResolveGeneratedMesh(
            NimbleBlock? block,
            Mesh? cachedMesh,
            out JObject? payload,
            out Mesh? generatedMesh)
        {
            payload = null;
            generatedMesh = null;

            if (block == null)
                return false;

            if (cachedMesh != null)
            {
                generatedMesh = cachedMesh;
                return true;
            }

            if (string.IsNullOrWhiteSpace(block.PayloadJson))
            {
                Logger.LogDetail($"Block asset '{block.Id}' is missing payload JSON. Cannot build mesh.");
                return false;
            }

            if (!BlockJsonParser.ParseRootObject(block.PayloadJson, out payload))
            {
                Logger.LogDetail($"Block asset '{block.Id}' has invalid payload JSON. Cannot build mesh.");
                return false;
            }

            if (!BlockJsonParser.ParsePosition(payload!, out var boxSize))
            {
                Logger.LogDetail($"Block asset '{block.Id}' is missing usable 'tris' in payload JSON.");
                return false;
            }

            generatedMesh = MeshUtility.CreateBox(boxSize);
            if (generatedMesh == null)
            {
                Logger.LogDetail($"Failed to build generated block mesh '{block.Id}' from payload data.");
                return false;
            }

            return true;
        }
    }
}
