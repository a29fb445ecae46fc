using AnimatorExport;
using Execution;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Describes one mesh, either for a shape module or for one slot of a renderer's mesh list. The
    /// slot form can also delete the mesh, move it to another index, or replace it.
    /// </summary>
    [Serializable]
    internal class MeshModification
    {
        //Serialized fields
        [JsonProperty("deleteThisMesh_MM"), SerializeField] internal BoolC deleteThisMesh;
        [JsonProperty("meshId_MM"), SerializeField] internal StringC meshId;
        /// <summary>
        /// This field is NonSerialized, so Unity's serializer does not keep it, but JSON still
        /// reads and writes it through index_MM.
        /// </summary>
        [JsonProperty("index_MM"), NonSerialized] internal IntOverride index; //Index of the mesh in the meshes array. This can be changed. Not used by the regular shape modification

        #region Constructors
        /// <summary>
        /// All settings start disabled, so a fresh instance does nothing when applied.
        /// </summary>
        internal MeshModification()
        {
            deleteThisMesh = new BoolC(false, false);
            meshId = new StringC(false, null);
            index = new IntOverride(false, 0); //this defaults to not modifying the index of this mesh
        }

        internal MeshModification(MeshModification other)
        {
            deleteThisMesh = new BoolC(other.deleteThisMesh);
            meshId = new StringC(other.meshId);
            index = new IntOverride(other.index);
        }

        [JsonConstructor]
        internal MeshModification([JsonProperty("deleteThisMesh_MM")] BoolC deleteThisMesh,
            [JsonProperty("meshId_MM")] StringC meshId,
            [JsonProperty("index_MM")] IntOverride index)
        {
            this.deleteThisMesh = deleteThisMesh;
            this.meshId = meshId;
            this.index = index;
        }
        #endregion Constructors

        #region Apply

        //Apply a MeshModification to a ShapeModule. Accepts a null registry, which prevents the meshId modifier from doing anything
        internal bool Apply(ParticleSystem.ShapeModule shapeModule, NimbleRegistry registry)
        {
            try
            {
                if (deleteThisMesh.Enabled && deleteThisMesh.Value) //first, see if this mesh should be deleted from the shape. If it deletes then everything else is pretty irrelevant
                {
                    // Deleting clears the shape mesh and skips the meshId step.
                    shapeModule.mesh = null;
                    return true;
                }

                if (meshId.Enabled && !string.IsNullOrWhiteSpace(meshId.Value)) //If we want to change the mesh at all, then meshId must hold a value
                {
                    // Only the name is checked here. The parsed value is thrown away, and the mesh
                    // is built again from the same string.
                    if (MeshUtility.TryParsePrimitive(meshId.Value, out PrimitiveType _))
                    {
                        shapeModule.mesh = MeshUtility.CreateNamedPrimitiveMesh(meshId.Value);
                        return true;
                    }

                    NimbleRegistryEntry registryEntry = registry?.GetFileById(meshId.Value); //look up the registry entry
                    if (registryEntry == null)
                    {
                        Logger.LogDetail("MeshModification.Apply: Could not find fbx with id " + meshId.Value + " in NimbleRegistry");
                    }
                    else
                    {
                        // registry cannot be null here, because a null registry gives a null entry
                        // and the branch above.
                        Mesh mesh = NimbleBlockImporter.LoadAssetObject(registryEntry.FullFilePath, registry.NimbleBlockRegistry); //load the new Mesh from disk
                        if (mesh == null)
                        {
                            Logger.LogDetail("MeshModification.Apply: Could not load Mesh at path " + registryEntry.FullFilePath);
                        }
                        else
                        {
                            shapeModule.mesh = mesh;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogNote(e.ToString());
                return false;
            }
            return true;
        }

        //Apply a MeshModification to a set of meshes. Accepts a null registry, which prevents the meshId modifier from doing anything. Also takes in the mesh index, which this MeshModification is assigned to.
        internal bool Apply(List<Mesh> meshes, NimbleRegistry registry, int meshIndex)
        {
            try
            {
                // If meshIndex is out of range, nothing is removed but true is still returned.
                if (deleteThisMesh.Enabled && deleteThisMesh.Value) //first, see if this mesh should be deleted from the array of meshes. If it deletes then everything else is pretty irrelevant
                {
                    if (meshIndex >= 0 && meshIndex < meshes.Count)
                    {
                        meshes.RemoveAt(meshIndex);
                    }
                    return true;
                }

                //Sometimes, the index of this particular mesh should change, which would mean it swaps places with another mesh (or has no swap-partner, if that index has null or has nothing at all)
                if (index.Enabled && index.Value <= meshes.Count)
                {
                    int secondIndex = index.Value; //The index we want to swap with
                    if (secondIndex >= 0 && secondIndex < meshes.Count && meshIndex >= 0 && meshIndex < meshes.Count && secondIndex != meshIndex)
                    {
                        Mesh toBeSwapped = meshes[meshIndex];
                        meshes[meshIndex] = meshes[secondIndex];
                        meshes[secondIndex] = toBeSwapped;
                    }
                }

                //Change mesh type
                if (meshId.Enabled && !string.IsNullOrWhiteSpace(meshId.Value)) //If we want to change the mesh at all, then meshId must hold a value
                {
                    NimbleRegistryEntry registryEntry = registry?.GetFileById(meshId.Value); //look up the registry entry
                    if (registryEntry == null)
                    {
                        Logger.LogDetail("MeshModification.Apply: Could not find fbx with id " + meshId.Value + " in NimbleRegistry");
                    }
                    else
                    {
                        Mesh mesh = NimbleBlockImporter.LoadAssetObject(registryEntry.FullFilePath, registry.NimbleBlockRegistry); //load the new Mesh from disk
                        if (mesh == null)
                        {
                            Logger.LogDetail("MeshModification.Apply: Could not load Mesh at path " + registryEntry.FullFilePath);
                        }
                        else
                        {
                            int targetIndex = index.Enabled ? index.Value : meshIndex;
                            //If the index is within the range of the array, then we should replace the mesh at that index
                            if (targetIndex < meshes.Count)
                            {
                                meshes[targetIndex] = mesh;
                            }
                            //If the index is exactly outside the bounds of the array, then we should add a new mesh to the end of the array
                            else if (targetIndex == meshes.Count && meshes.Count < RendererModification.meshesMaxSize)
                            {
                                meshes.Add(mesh);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogNote(e.ToString());
                return false;
            }
            return true;
        }
        #endregion Apply

        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
