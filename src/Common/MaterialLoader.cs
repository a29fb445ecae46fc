/*
 * Finds a Material for a model asset in the Unity editor by trying a fixed chain of lookups and
 * returning the first one that loads. Paths that the optional block registry recognizes return
 * null at once. Otherwise the path is normalized and imported if needed. The search then tries a
 * named subfolder next to the model, a folder named after the model and a subfolder inside it, and
 * the model's embedded materials and renderers. The last step is CreatePrimitiveMaterial, which
 * supplies the default material of a temporary cube. Each step reports through Trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEditor;
using ElvoLia.Assets;
using Localization;
using Object = UnityEngine.Object;

namespace Common
{
    /// <summary>
    /// Utility helpers for working with <see cref="Material"/> instances
    /// and their associated assets.
    /// </summary>
    internal static class MaterialLoader
    {
        private static void Trace(string message)
        {
        }

        /// <summary>
        /// Loads a material for the supplied model asset by searching the folders next to it,
        /// then the asset's own materials and finally a primitive's default material.
        /// Returns null when the path belongs to a registered block.
        /// </summary>
        internal static Material LoadMaterial(string path, NimbleBlockRegistry blockRegistry = null)
        {
            // A path that the registry recognizes as a block returns null before any normalization
            // or asset work. Callers therefore get null both for blocks and for searches that find
            // nothing.
            if (blockRegistry != null && blockRegistry.TryGetBlock(path, out NimbleBlock block))
            {
                TicketProcessing.Logger.LogDetail(StringTable.hj() + path + StringTable.hK() + block.Id + StringTable.hk());
                return null;
            }

            Trace(StringTable.hL() + path + StringTable.bH());
            // All later AssetDatabase calls use this normalized path, not the raw argument. A null
            // or empty result ends the search with null.
            string assetPath = App.AssetPaths.AssetPathManager.NormalizeAssetPath(path);

            if (string.IsNullOrEmpty(assetPath))
            {
                Trace(StringTable.hl());
                return null;
            }

            Trace(StringTable.hM() + assetPath + StringTable.bH());
            // If the main asset is not yet loaded, it is force-imported so the LoadAssetAtPath
            // calls below can see it. An exception from the check or the import is only traced,
            // and the search goes on with whatever the database already holds.
            try
            {
                if (AssetDatabase.LoadMainAssetAtPath(assetPath) == null)
                {
                    Trace(StringTable.hm());
                    AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
                }
                else
                {
                    Trace(StringTable.hN());
                }
            }
            catch (Exception ex)
            {
                Trace(StringTable.hn() + ex.GetType().Name + StringTable.hO() + ex.Message);
            }
            // GetDirectoryName can return null; the ?? turns that into an empty string, which
            // skips every folder-based search and jumps to the embedded-material fallback.
            string modelFolder = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.GetDirectoryName(assetPath) ?? string.Empty);
            if (!string.IsNullOrEmpty(modelFolder))
            {
                Trace(StringTable.ho() + modelFolder + StringTable.bH());
                // This subfolder name from StringTable.eD() is the same one probed again inside
                // the model-named folder further down.
                string siblingFolder = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(modelFolder, StringTable.eD()));
                Trace(StringTable.hP() + siblingFolder + StringTable.bH());
                if (AssetDatabase.IsValidFolder(siblingFolder))
                {
                    Trace(StringTable.hp());
                    // The first choice is a single fixed file name inside the sibling folder,
                    // checked before any names taken from the model.
                    string fixedMaterialPath = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(siblingFolder, StringTable.hQ()));
                    Material fixedMaterial = AssetDatabase.LoadAssetAtPath<Material>(fixedMaterialPath);
                    if (fixedMaterial != null)
                    {
                        Trace(StringTable.hq() + fixedMaterialPath + StringTable.bH());
                        return fixedMaterial;
                    }
                    Trace(StringTable.hR());
                    // The case-insensitive set drops duplicates, so renderers using "Rock" and
                    // "rock" cause one probe, not two. HashSet does not promise insertion order,
                    // so when several names would match, the renderer order does not decide which
                    // one wins.
                    HashSet<string> materialNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    GameObject model = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
                    if (model != null)
                    {
                        Trace(StringTable.hr());
                        // Passing true includes inactive child renderers, so disabled parts of the
                        // model still contribute material names.
                        Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                        foreach (Renderer renderer in componentsInChildren)
                        {
                            if (renderer == null)
                            {
                                continue;
                            }

                            Material[] sharedMaterials = renderer.sharedMaterials;
                            foreach (Material sharedMaterial in sharedMaterials)
                            {
                                if (sharedMaterial != null && !string.IsNullOrWhiteSpace(sharedMaterial.name))
                                {
                                    materialNames.Add(sharedMaterial.name);
                                }
                            }
                        }
                    }
                    else
                    {
                        Trace(StringTable.hS());
                    }
                    // This fixed name is added after the collected ones, so it is probed even when
                    // the model has no renderers or fails to load as a GameObject.
                    materialNames.Add(StringTable.hs());
                    Trace(StringTable.hT() + string.Join(StringTable.CI(), materialNames));
                    foreach (string materialName in materialNames)
                    {
                        // The first pass is an exact path probe: sibling folder, then the name,
                        // then the extension from StringTable.GX().
                        string namedMaterialPath = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(siblingFolder, materialName + StringTable.GX()));
                        Material namedMaterial = AssetDatabase.LoadAssetAtPath<Material>(namedMaterialPath);
                        if (namedMaterial != null)
                        {
                            Trace(StringTable.ht() + namedMaterialPath + StringTable.bH());
                            return namedMaterial;
                        }
                    }
                    Trace(StringTable.hU());
                    // The second pass uses FindAssets, limited to the sibling folder. Its matches
                    // can be looser than the name, so a hit is accepted only if it loads as a
                    // Material and its file name equals the searched name, ignoring case.
                    foreach (string searchedName in materialNames)
                    {
                        string[] foundGuids = AssetDatabase.FindAssets(StringTable.hu() + searchedName, new string[1] { siblingFolder });
                        Trace(string.Format(StringTable.hV(), searchedName, foundGuids.Length));
                        foreach (string foundGuid in foundGuids)
                        {
                            string foundPath = AssetDatabase.GUIDToAssetPath(foundGuid);
                            Material foundMaterial = AssetDatabase.LoadAssetAtPath<Material>(foundPath);
                            if (!(foundMaterial == null) && string.Equals(Path.GetFileNameWithoutExtension(foundPath), searchedName, StringComparison.OrdinalIgnoreCase))
                            {
                                Trace(StringTable.hv() + foundPath + StringTable.bH());
                                return foundMaterial;
                            }
                        }
                    }
                    Trace(StringTable.hW());
                    // This is the last resort for the sibling folder. Only the first GUID returned
                    // is tried, and if it does not load as a Material, the search moves on to the
                    // model-named folder.
                    string[] anyMaterialGuids = AssetDatabase.FindAssets(StringTable.hw(), new string[1] { siblingFolder });
                    if (anyMaterialGuids != null && anyMaterialGuids.Length != 0)
                    {
                        string anyMaterialPath = AssetDatabase.GUIDToAssetPath(anyMaterialGuids[0]);
                        Material anyMaterial = AssetDatabase.LoadAssetAtPath<Material>(anyMaterialPath);
                        if (anyMaterial != null)
                        {
                            Trace(StringTable.hX() + anyMaterialPath + StringTable.bH());
                            return anyMaterial;
                        }
                    }
                    Trace(StringTable.hx());
                }
                else
                {
                    Trace(StringTable.hY());
                }
                // The folder name is the model's file name without extension plus a suffix; for
                // "Assets/Props/Crate.fbx" it starts with "Assets/Props/Crate". This step runs
                // whether or not the sibling folder existed.
                string modelNamedFolder = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(modelFolder, Path.GetFileNameWithoutExtension(assetPath) + StringTable.hy()));
                Trace(StringTable.hZ() + modelNamedFolder + StringTable.bH());
                if (AssetDatabase.IsValidFolder(modelNamedFolder))
                {
                    Trace(StringTable.hz());
                    // As in the sibling folder, only the first search result in this folder is
                    // loaded.
                    string[] modelNamedGuids = AssetDatabase.FindAssets(StringTable.hw(), new string[1] { modelNamedFolder });
                    if (modelNamedGuids != null && modelNamedGuids.Length != 0)
                    {
                        string modelNamedPath = AssetDatabase.GUIDToAssetPath(modelNamedGuids[0]);
                        Material modelNamedMaterial = AssetDatabase.LoadAssetAtPath<Material>(modelNamedPath);
                        if (modelNamedMaterial != null)
                        {
                            Trace(StringTable.IA() + modelNamedPath + StringTable.bH());
                            return modelNamedMaterial;
                        }
                    }
                    Trace(StringTable.Ia());
                    // Next comes the same sibling-folder name, this time nested inside the
                    // model-named folder.
                    string modelNamedSubfolder = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(modelNamedFolder, StringTable.eD()));
                    Trace(StringTable.IB() + modelNamedSubfolder + StringTable.bH());
                    if (AssetDatabase.IsValidFolder(modelNamedSubfolder))
                    {
                        Trace(StringTable.Ib());
                        modelNamedGuids = AssetDatabase.FindAssets(StringTable.hw(), new string[1] { modelNamedSubfolder });
                        if (modelNamedGuids != null && modelNamedGuids.Length != 0)
                        {
                            string subfolderMaterialPath = AssetDatabase.GUIDToAssetPath(modelNamedGuids[0]);
                            Material subfolderMaterial = AssetDatabase.LoadAssetAtPath<Material>(subfolderMaterialPath);
                            if (subfolderMaterial != null)
                            {
                                Trace(StringTable.IC() + subfolderMaterialPath + StringTable.bH());
                                return subfolderMaterial;
                            }
                        }
                        Trace(StringTable.Ic());
                    }
                    else
                    {
                        Trace(StringTable.ID());
                    }
                }
                else
                {
                    Trace(StringTable.Id());
                }
            }
            else
            {
                Trace(StringTable.IE());
            }
            // This is reached when every folder search fails or the model has no folder. It takes
            // the first non-null Material sub-asset stored in the model file itself.
            Material embeddedMaterial = AssetDatabase.LoadAllAssetsAtPath(assetPath).OfType<Material>().FirstOrDefault(_ => _ != null);
            if (embeddedMaterial != null)
            {
                Trace(StringTable.Ie());
                return embeddedMaterial;
            }
            Trace(StringTable.IF());
            // It falls back to the shared material of the first renderer in the hierarchy that has
            // one, including inactive children.
            GameObject modelPrefab = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
            if (modelPrefab != null)
            {
                Renderer materialRenderer = modelPrefab.GetComponentsInChildren<Renderer>(true).FirstOrDefault(_ => _ != null && _.sharedMaterial != null);
                if (materialRenderer != null)
                {
                    Trace(StringTable.If());
                    return materialRenderer.sharedMaterial;
                }
            }
            Trace(StringTable.IG());
            // Passing false returns the primitive's shared default material rather than a hidden
            // clone, so the caller gets no new object to destroy.
            Material primitiveMaterial = CreatePrimitiveMaterial(PrimitiveType.Cube, false);
            if (primitiveMaterial != null)
            {
                Trace(StringTable.Ig());
                return primitiveMaterial;
            }
            Trace(StringTable.IH());
            // Null here means even the primitive fallback failed.
            return null;
        }

        /// <summary>
        /// Returns a primitive's default material, as a temporary clone when requested.
        /// </summary>
        internal static Material CreatePrimitiveMaterial(PrimitiveType primitiveType = PrimitiveType.Cube, bool temporaryClone = true)
        {
            // The object is declared outside the try so the finally block can destroy it on every
            // return path, including the exception path.
            GameObject gameObject = null;
            try
            {
                gameObject = GameObject.CreatePrimitive(primitiveType);
                if (gameObject == null)
                {
                    return null;
                }

                // HideAndDontSave keeps the temporary cube out of the hierarchy and out of saved
                // scenes for its brief life.
                gameObject.hideFlags = HideFlags.HideAndDontSave;
                Renderer component = gameObject.GetComponent<Renderer>();
                if (component == null || component.sharedMaterial == null)
                {
                    return null;
                }

                // The shared material is not destroyed with the GameObject, so it stays valid
                // after the finally block. Editing it changes every object that uses that default
                // material.
                if (!temporaryClone)
                {
                    return component.sharedMaterial;
                }

                // The clone carries a name suffix and HideAndDontSave, so it is not saved with a
                // scene. The caller is responsible for destroying it.
                Material result = new Material(component.sharedMaterial)
                {
                    name = component.sharedMaterial.name + StringTable.Ih(),
                    hideFlags = HideFlags.HideAndDontSave
                };
                return result;
            }
            catch
            {
                // Any failure, for example in CreatePrimitive, gives null; the finally block still
                // runs.
                return null;
            }
            finally
            {
                if (gameObject != null)
                {
                    // DestroyImmediate is used because this editor code can run outside play mode,
                    // where a deferred Destroy is not allowed.
                    Object.DestroyImmediate(gameObject);
                }
            }
        }
    }
}
