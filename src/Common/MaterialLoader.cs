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
        /// <summary>
        /// The body is empty, so tracing has no effect, but the string arguments are still built at
        /// every call site.
        /// </summary>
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
            // A path that belongs to a registered block returns null before any path normalization
            // or asset loading.
            if (blockRegistry != null && blockRegistry.TryGetBlock(path, out NimbleBlock block))
            {
                TicketProcessing.Logger.LogDetail(StringTable.hj() + path + StringTable.hK() + block.Id + StringTable.hk());
                return null;
            }

            Trace(StringTable.hL() + path + StringTable.bH());
            string assetPath = App.AssetPaths.AssetPathManager.NormalizeAssetPath(path);

            if (string.IsNullOrEmpty(assetPath))
            {
                Trace(StringTable.hl());
                return null;
            }

            Trace(StringTable.hM() + assetPath + StringTable.bH());
            try
            {
                // Forces an import only when the main asset cannot be loaded. Import errors are
                // only traced, so the search still goes on.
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
            // The directory is empty for a path with no folder part, which skips both folder
            // searches.
            string text = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.GetDirectoryName(assetPath) ?? string.Empty);
            if (!string.IsNullOrEmpty(text))
            {
                Trace(StringTable.ho() + text + StringTable.bH());
                string text2 = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(text, StringTable.eD()));
                Trace(StringTable.hP() + text2 + StringTable.bH());
                // Search order in the sibling folder: a fixed file name first. Then the model's
                // renderer material names plus one fixed name, tried by exact path. Then the same
                // names by asset search. Finally any material in the folder.
                if (AssetDatabase.IsValidFolder(text2))
                {
                    Trace(StringTable.hp());
                    string text3 = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(text2, StringTable.hQ()));
                    Material material = AssetDatabase.LoadAssetAtPath<Material>(text3);
                    if (material != null)
                    {
                        Trace(StringTable.hq() + text3 + StringTable.bH());
                        return material;
                    }
                    Trace(StringTable.hR());
                    // Case-insensitive, so names that differ only in case are tried once.
                    HashSet<string> hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    GameObject gameObject = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
                    if (gameObject != null)
                    {
                        Trace(StringTable.hr());
                        Renderer[] componentsInChildren = gameObject.GetComponentsInChildren<Renderer>(true);
                        foreach (Renderer renderer in componentsInChildren)
                        {
                            if (renderer == null)
                            {
                                continue;
                            }

                            Material[] sharedMaterials = renderer.sharedMaterials;
                            foreach (Material material2 in sharedMaterials)
                            {
                                if (material2 != null && !string.IsNullOrWhiteSpace(material2.name))
                                {
                                    hashSet.Add(material2.name);
                                }
                            }
                        }
                    }
                    else
                    {
                        Trace(StringTable.hS());
                    }
                    hashSet.Add(StringTable.hs());
                    Trace(StringTable.hT() + string.Join(StringTable.CI(), hashSet));
                    foreach (string item in hashSet)
                    {
                        string text4 = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(text2, item + StringTable.GX()));
                        Material material3 = AssetDatabase.LoadAssetAtPath<Material>(text4);
                        if (material3 != null)
                        {
                            Trace(StringTable.ht() + text4 + StringTable.bH());
                            return material3;
                        }
                    }
                    Trace(StringTable.hU());
                    foreach (string item2 in hashSet)
                    {
                        // FindAssets matches names loosely, so the file-name check below keeps
                        // only an exact (case-insensitive) name.
                        string[] array = AssetDatabase.FindAssets(StringTable.hu() + item2, new string[1] { text2 });
                        Trace(string.Format(StringTable.hV(), item2, array.Length));
                        foreach (string text5 in array)
                        {
                            string text6 = AssetDatabase.GUIDToAssetPath(text5);
                            Material material4 = AssetDatabase.LoadAssetAtPath<Material>(text6);
                            if (!(material4 == null) && string.Equals(Path.GetFileNameWithoutExtension(text6), item2, StringComparison.OrdinalIgnoreCase))
                            {
                                Trace(StringTable.hv() + text6 + StringTable.bH());
                                return material4;
                            }
                        }
                    }
                    Trace(StringTable.hW());
                    string[] array2 = AssetDatabase.FindAssets(StringTable.hw(), new string[1] { text2 });
                    if (array2 != null && array2.Length != 0)
                    {
                        // Only the first search result is tried, in whatever order FindAssets
                        // returns them.
                        string text7 = AssetDatabase.GUIDToAssetPath(array2[0]);
                        Material material5 = AssetDatabase.LoadAssetAtPath<Material>(text7);
                        if (material5 != null)
                        {
                            Trace(StringTable.hX() + text7 + StringTable.bH());
                            return material5;
                        }
                    }
                    Trace(StringTable.hx());
                }
                else
                {
                    Trace(StringTable.hY());
                }
                // The second candidate folder is built from the model's file name without
                // extension, next to the model.
                string text8 = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(text, Path.GetFileNameWithoutExtension(assetPath) + StringTable.hy()));
                Trace(StringTable.hZ() + text8 + StringTable.bH());
                if (AssetDatabase.IsValidFolder(text8))
                {
                    Trace(StringTable.hz());
                    string[] array3 = AssetDatabase.FindAssets(StringTable.hw(), new string[1] { text8 });
                    if (array3 != null && array3.Length != 0)
                    {
                        string text9 = AssetDatabase.GUIDToAssetPath(array3[0]);
                        Material material6 = AssetDatabase.LoadAssetAtPath<Material>(text9);
                        if (material6 != null)
                        {
                            Trace(StringTable.IA() + text9 + StringTable.bH());
                            return material6;
                        }
                    }
                    Trace(StringTable.Ia());
                    string text10 = App.AssetPaths.AssetPathManager.NormalizeSlashes(Path.Combine(text8, StringTable.eD()));
                    Trace(StringTable.IB() + text10 + StringTable.bH());
                    if (AssetDatabase.IsValidFolder(text10))
                    {
                        Trace(StringTable.Ib());
                        array3 = AssetDatabase.FindAssets(StringTable.hw(), new string[1] { text10 });
                        if (array3 != null && array3.Length != 0)
                        {
                            string text11 = AssetDatabase.GUIDToAssetPath(array3[0]);
                            Material material7 = AssetDatabase.LoadAssetAtPath<Material>(text11);
                            if (material7 != null)
                            {
                                Trace(StringTable.IC() + text11 + StringTable.bH());
                                return material7;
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
            // Falls back to materials embedded as sub-assets of the model file itself.
            Material material8 = AssetDatabase.LoadAllAssetsAtPath(assetPath).OfType<Material>().FirstOrDefault(_ => _ != null);
            if (material8 != null)
            {
                Trace(StringTable.Ie());
                return material8;
            }
            Trace(StringTable.IF());
            GameObject gameObject2 = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
            if (gameObject2 != null)
            {
                // Takes the first renderer in the model prefab that has a shared material.
                Renderer renderer2 = gameObject2.GetComponentsInChildren<Renderer>(true).FirstOrDefault(_ => _ != null && _.sharedMaterial != null);
                if (renderer2 != null)
                {
                    Trace(StringTable.If());
                    return renderer2.sharedMaterial;
                }
            }
            Trace(StringTable.IG());
            // Passing false returns the primitive's shared built-in material, not a copy, so
            // callers must not edit or destroy it.
            Material material9 = CreatePrimitiveMaterial(PrimitiveType.Cube, false);
            if (material9 != null)
            {
                Trace(StringTable.Ig());
                return material9;
            }
            Trace(StringTable.IH());
            return null;
        }

        /// <summary>
        /// Returns a primitive's default material, as a temporary clone when requested.
        /// </summary>
        internal static Material CreatePrimitiveMaterial(PrimitiveType primitiveType = PrimitiveType.Cube, bool temporaryClone = true)
        {
            GameObject gameObject = null;
            try
            {
                gameObject = GameObject.CreatePrimitive(primitiveType);
                if (gameObject == null)
                {
                    return null;
                }

                // Hide flags keep the temporary primitive out of the hierarchy and out of saved
                // scenes.
                gameObject.hideFlags = HideFlags.HideAndDontSave;
                Renderer component = gameObject.GetComponent<Renderer>();
                if (component == null || component.sharedMaterial == null)
                {
                    return null;
                }

                if (!temporaryClone)
                {
                    return component.sharedMaterial;
                }

                // The clone is independent of the primitive, so it outlives the DestroyImmediate
                // in finally.
                Material result = new Material(component.sharedMaterial)
                {
                    name = component.sharedMaterial.name + StringTable.Ih(),
                    hideFlags = HideFlags.HideAndDontSave
                };
                return result;
            }
            catch
            {
                // Any failure while creating the primitive yields null instead of propagating.
                return null;
            }
            finally
            {
                // Runs on every exit path, including the early null returns, so the temporary
                // primitive never stays in the scene.
                if (gameObject != null)
                {
                    Object.DestroyImmediate(gameObject);
                }
            }
        }
    }
}
