/*
 * Three IDescribable handlers are defined here, and only NimbleBlockImporter loads or configures
 * anything. Its ResolveValue turns a model path into a Unity object: it refuses paths the registry
 * already holds, imports the file if needed, and returns the model if it is skinned, otherwise its
 * first mesh. Its Matches queues SetModelDefaults on the editor's delayed call; that sets the
 * ModelImporter options, reimports, saves missing embedded materials with remapped textures and
 * then renumbers them. ApplyBlockPrefab copies a skinned mesh and bones from a registry entry's
 * model onto a given block object. StubAssetHandler and ExtensionAssetHandler report tags and
 * folders but decline to load single files; ExtensionAssetHandler also offers static extension
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.AssetPaths;
using Common;
using Execution;
using Localization;
using ElvoLia.Assets;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace AnimatorExport
{
    /// <summary>
    /// Imports model-family assets into Unity objects.
    /// </summary>
    internal sealed class NimbleBlockImporter : IDescribable
    {
        /// <summary>
        /// These names are returned as Tags, tested case-insensitively by IsKnown, and tested by
        /// Matches through Contains, which compares exactly, so there the normalized extension must
        /// equal one of these lowercase entries.
        /// </summary>
        private static readonly IReadOnlyList<string> supportedExtensions = new List<string>
        {
            "fox",
            "fbx",
            "obj",
            "dae",
            "glb"
        };

        /// <summary>
        /// Removing commas from the class name leaves it unchanged, so this is the type name; Title
        /// and IsValid both use it.
        /// </summary>
        internal readonly string primaryName = nameof(NimbleBlockImporter).Replace(",", "");

        #region BlockImporter

        string IDescribable.Title { get { return primaryName; } }

        IReadOnlyList<string> IDescribable.Tags { get { return supportedExtensions; } }

        /// <summary>
        /// Description is the first tag, so reordering the list changes it.
        /// </summary>
        string IDescribable.Description { get { return supportedExtensions[0]; } }

        /// <summary>
        /// Despite the parameter name, the argument is compared with the handler name rather than
        /// with any extension, so only primaryName in any letter case passes.
        /// </summary>
        bool IDescribable.IsValid(string extension)
        {
            return string.Equals(extension, primaryName, StringComparison.OrdinalIgnoreCase);
        }

        bool IDescribable.IsKnown(string extension)
        {
            // Catch-all acceptance for all model formats registered for this handler.
            return supportedExtensions.Any(ext => string.Equals(extension, ext, StringComparison.OrdinalIgnoreCase));
        }

        string IDescribable.ConvertFilter(AssetPathManager packagePath)
        {
            return packagePath.GetImportFolder();
        }

        /// <summary>
        /// ResolveValue returns null when the registry already has a block for the path, or when
        /// the path does not normalize to an asset path. Otherwise it returns the model GameObject
        /// if it is skinned, else a mesh from LoadAssetObject, else the model itself, which may
        /// also be null.
        /// </summary>
        object IDescribable.ResolveValue(NimbleRegistry registry, string path) 
        {
            if (registry.NimbleBlockRegistry.TryGetBlock(path, out NimbleBlock block))
            {
                Logger.LogFlagged("Block already exists: " + block.Id + " not loading asset", false);
                return null;
            }

            var resolvedPath = AssetPathManager.NormalizeAssetPath(path);
            if (string.IsNullOrEmpty(resolvedPath)) return null;

            // Importing first makes sure the LoadAssetAtPath below can see a file that the asset
            // database has not picked up yet.
            EnsureModelAssetImported(resolvedPath);

            var existingModelAsset = AssetDatabase.LoadAssetAtPath<GameObject>(resolvedPath);
            if (SkinnedMeshUtils.HasSkinnedRenderer(existingModelAsset))
                return existingModelAsset;

            // With a null registry, LoadAssetObject skips its own registry lookup and searches the
            // asset database only; the first mesh it finds wins.
            object externalBlock = LoadAssetObject(resolvedPath, null);
            return externalBlock ?? existingModelAsset;
        }

        /// <summary>
        /// The import is forced only when the main asset cannot be loaded yet, and it is
        /// synchronous so the caller's next load sees the result. Any exception is swallowed, which
        /// leaves the caller's load to return null instead.
        /// </summary>
        private static void EnsureModelAssetImported(string resolvedPath)
        {
            try
            {
                if (AssetDatabase.LoadMainAssetAtPath(resolvedPath) == null)
                    AssetDatabase.ImportAsset(resolvedPath, ImportAssetOptions.ForceSynchronousImport | ImportAssetOptions.ForceUpdate);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the root object's MeshRenderer and MeshFilter are looked up and removed; children
        /// keep theirs, and any skinned renderer is left in place. A null object is ignored.
        /// </summary>
        private static void DisableImportedMaterialSetup(GameObject importedModel)
        {
            if (importedModel == null)
                return;

            var renderer = importedModel.GetComponent<MeshRenderer>();
            if (renderer != null)
                ObjectUtility.DestroySafely(renderer);

            var meshFilter = importedModel.GetComponent<MeshFilter>();
            if (meshFilter != null)
                ObjectUtility.DestroySafely(meshFilter);
        }

        /// <summary>
        /// Returns true when the block ends up with a skinned mesh. It returns false when the block
        /// or path is missing, when the registry already holds a block for the path, when there is
        /// no file entry with a full path, or when the entry's model has no skinned renderer.
        /// </summary>
        internal static bool ApplyBlockPrefab(NimbleRegistry registry, GameObject block, string path)
        {
            if (block == null || string.IsNullOrWhiteSpace(path))
                return false;

            NimbleRegistryEntry entry;

            if(registry != null && registry.TryGetBlock(path, out var nimbleBlock))
                return false;

            // With a null registry the entry is null, so the check below always returns false in
            // that case.
            entry = registry?.GetFileById(path);

            if (entry == null || string.IsNullOrWhiteSpace(entry.FullFilePath))
                return false;

            var resolvedPath = AssetPathManager.ToAssetPath(entry.FullFilePath);
            EnsureModelAssetImported(resolvedPath);

            var modelPrefab = AssetDatabase.LoadAssetAtPath<GameObject>(resolvedPath);
            ObjectUtility.Sanitize(modelPrefab);

            if (!SkinnedMeshUtils.HasSkinnedRenderer(modelPrefab))
                return false;

            // A block that already has skinned bones needs no copying; only its static mesh
            // components are removed and success is reported.
            if (SkinnedMeshUtils.HasSkinnedBones(block))
            {
                DisableImportedMaterialSetup(block);

                return true;
            }

            // The model is instantiated as a temporary scene object so its renderer and bones can
            // be taken from it; the finally block below destroys whatever is left of it, on every
            // exit path.
            GameObject importedInstance = null;
            try
            {
                importedInstance = PrefabUtility.InstantiatePrefab(modelPrefab) as GameObject;
                if (importedInstance == null) return false;

                // Unpacking lets the instance's hierarchy be changed; if it fails, the copy still
                // goes on with the packed instance.
                try { PrefabUtility.UnpackPrefabInstance(importedInstance, PrefabUnpackMode.Completely, InteractionMode.AutomatedAction); }
                catch { /* Ignore unpack errors */ }

                var importedRenderer = SkinnedMeshUtils.FindSkinnedRenderer(importedInstance);
                var blockRenderer = SkinnedMeshUtils.GetOrAddSkinnedRenderer(block);
                if (importedRenderer == null || blockRenderer == null) return false;

                SkinnedMeshUtils.CopySkinnedMesh(importedRenderer, blockRenderer);

                // The avatar and component clean-up happen only when the bone reparenting reports
                // success; on failure the block keeps the copied mesh, but false is returned.
                var done = SkinnedMeshUtils.ReparentBones(importedRenderer, importedInstance.transform, block.transform);
                if (done)
                {
                    SkinnedMeshUtils.AssignMatchingAvatar(block, importedRenderer);
                    DisableImportedMaterialSetup(block);
                }

                return done;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The instance is null when instantiation failed, so there is nothing to clean up
                // then; otherwise helper clean-up runs before the object is destroyed immediately,
                // because it is an editor-time object.
                if (importedInstance != null)
                {
                    SkinnedMeshUtils.DestroyHierarchyComponents(importedInstance.transform);
                    ObjectUtility.Sanitize(importedInstance);
                    UnityEngine.Object.DestroyImmediate(importedInstance);
                }
            }
        }

        /// <summary>
        /// Always returns true at once, so the result says nothing about whether the file is
        /// supported. The real work runs later on the editor's delayed call, and the lambda
        /// captures filePath and forceUpdateImport and reassigns filePath inside.
        /// </summary>
        bool IDescribable.Matches(string filePath, bool forceUpdateImport)
        {
            // Delay execution so we can't mess with the importer while its still in use
            EditorApplication.delayCall += () =>
            {
                var ext = AssetPathManager.NormalizeExtension(Path.GetExtension(filePath));
                // An empty or unlisted extension is logged and nothing is changed.
                if (string.IsNullOrWhiteSpace(ext) || !supportedExtensions.Contains(ext))
                {
                    Logger.LogDetail("Extension: [" + ext + "] does not correspond to an extension supported by " + nameof(NimbleBlockImporter) + "\n" + filePath + "\nMake sure that documentPath is not null.");
                    return;
                }


                // The path is normalized only after the extension check; a path that does not
                // normalize is logged and skipped.
                filePath = AssetPathManager.NormalizeAssetPath(filePath);
                if (string.IsNullOrEmpty(filePath))
                {
                    Logger.LogDetail(nameof(NimbleBlockImporter) + " tried to load: [" + filePath + "\nMake sure that documentPath is not null.");
                    return;
                }

                // Only these four formats get importer settings; a glb file passes through with
                // none applied.
                if (ext == "fox" ||
                    ext == "fbx" ||
                    ext == "obj" ||
                    ext == "dae")
                {
                    // forceUpdateImport becomes forceSetMaterials, which in SetModelDefaults turns
                    // on humanoid rig setup rather than anything about materials.
                    SetModelDefaults(filePath, forceUpdateImport);
                }
                else if (ext != "glb")
                {
                    Logger.LogDetail(nameof(IDescribable.Matches) + " tried to import: [" + ext + "] does not correspond to an extension supported by " + nameof(NimbleBlockImporter) + "\n" + filePath + "\nMake sure that documentPath is not null.");
                }
            };

            return true;
        }

        /// <summary>
        /// SetModelDefaults sets the importer's material options, extracts textures and reimports.
        /// It then saves a material asset for each renderer material not yet on disk, reimports
        /// again with remapped slots if any were made, and finally renumbers the embedded
        /// materials. The order matters because each step reads the result of the import before it.
        /// </summary>
        private static void SetModelDefaults(string filePath, bool forceSetMaterials = false)
        {
            // Refreshing first gives a newly written file an importer that GetAtPath can find.
            AssetDatabase.Refresh();

            // A path whose importer is not a ModelImporter only logs a warning and is left
            // unchanged.
            if (AssetImporter.GetAtPath(filePath) is not ModelImporter modelImporter)
            {
                Debug.LogWarning(
                    "Could not find ModelImporter for " + filePath);
                return;
            }

            modelImporter.materialName = ModelImporterMaterialName.BasedOnModelNameAndMaterialName;
            modelImporter.materialImportMode = ModelImporterMaterialImportMode.ImportViaMaterialDescription;
            modelImporter.materialLocation = ModelImporterMaterialLocation.InPrefab;
            modelImporter.materialSearch = ModelImporterMaterialSearch.Local;

            modelImporter.optimizeMeshPolygons = true;
            modelImporter.optimizeMeshVertices = true;

            // When the flag is false the animation type and avatar settings are left as they are.
            if (forceSetMaterials)
            {
                modelImporter.animationType = ModelImporterAnimationType.Human;
                modelImporter.avatarSetup = ModelImporterAvatarSetup.CreateFromThisModel;
                modelImporter.autoGenerateAvatarMappingIfUnspecified = true;
            }

            var modelFolder = AssetPathManager.NormalizeSlashes(Path.GetDirectoryName(filePath) ?? string.Empty);
            var modelStem = Path.GetFileNameWithoutExtension(filePath);

            // Textures go into the model's own folder, and SaveAndReimport applies every setting
            // above before the model is loaded below.
            modelImporter.ExtractTextures(modelFolder);
            modelImporter.SaveAndReimport();

            var createdMaterials = false;
            var loadedModel = AssetDatabase.LoadAssetAtPath<GameObject>(filePath);
            if (loadedModel != null)
            {
                var renderers = loadedModel.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    var sharedMaterials = renderer.sharedMaterials;
                    foreach (var sharedMaterial in sharedMaterials)
                    {
                        var embeddedMaterialFolder = Path.Combine(modelFolder, StringTable.EmbeddedMaterialsFolder());
                        var materialPath = Path.Combine(embeddedMaterialFolder, sharedMaterial.name + StringTable.MaterialFileExtension());

                        // A material that already has a file is skipped, so running this again
                        // does not make duplicates, and createdMaterials stays false unless at
                        // least one asset is new.
                        if (File.Exists(materialPath))
                            continue;

                        createdMaterials = true;

                        if (!Directory.Exists(embeddedMaterialFolder))
                            Directory.CreateDirectory(embeddedMaterialFolder);

                        // A free asset path is generated in case the name is taken inside the
                        // asset database.
                        materialPath = AssetDatabase.GenerateUniqueAssetPath(materialPath);

                        // The new material is a copy, so the import-owned material is untouched,
                        // and its textures are remapped before CreateAsset so the saved asset
                        // holds the new references.
                        var newMaterial = new Material(sharedMaterial);
                        RemapMaterialTextures(newMaterial, modelFolder, modelStem);

                        AssetDatabase.CreateAsset(newMaterial, materialPath);
                    }
                }
            }

            // The second reimport runs only when new materials exist, so that the model's slots
            // are searched again and point at the local assets.
            if (createdMaterials)
            {
                // Re-discover and materialize any material slots that were still to be materialized.
                modelImporter.SearchAndRemapMaterials(ModelImporterMaterialName.BasedOnModelNameAndMaterialName,
                    ModelImporterMaterialSearch.Local);
                modelImporter.SaveAndReimport();
            }

            var embeddedMaterialsPath = AssetPathManager.NormalizeSlashes(Path.Combine(modelFolder, StringTable.EmbeddedMaterialsFolder()));
            // Renaming runs only when the embedded folder is a registered asset folder.
            if (!AssetDatabase.IsValidFolder(embeddedMaterialsPath))
                return;

            RenameEmbeddedMaterials(embeddedMaterialsPath, StringTable.MaterialAssetFilter(), StringTable.ImportedMaterialPrefix(), modelStem + StringTable.MaterialIndexSeparator(), true);
        }

        /// <summary>
        /// Renames every material whose file stem starts with existingPrefix to desiredPrefix plus
        /// a number, starting after the highest number already used with desiredPrefix. For
        /// example, with P0 and P3 present, nextIndex becomes 4, and two prefixed materials sorted
        /// by path become P4 and P5. Blank arguments or an empty search return without changes.
        /// </summary>
        private static void RenameEmbeddedMaterials(string embeddedMaterialsPath, string materialSearchToken, string existingPrefix, string desiredPrefix, bool keepMaterialNameInSync)
        {
            if (string.IsNullOrWhiteSpace(embeddedMaterialsPath) ||
                string.IsNullOrWhiteSpace(existingPrefix) ||
                string.IsNullOrWhiteSpace(desiredPrefix))
            {
                return;
            }

            var materialGuids = AssetDatabase.FindAssets(materialSearchToken, new[] { embeddedMaterialsPath });
            if (materialGuids == null || materialGuids.Length == 0)
                return;

            var materialEntries = new List<string>();
            var nextIndex = 0;
            foreach (var materialGuid in materialGuids)
            {
                var materialPath = AssetPathManager.NormalizeSlashes(AssetDatabase.GUIDToAssetPath(materialGuid));
                if (string.IsNullOrWhiteSpace(materialPath)) continue;

                var materialStem = Path.GetFileNameWithoutExtension(materialPath);

                // Only stems whose remainder after desiredPrefix parses as an integer raise
                // nextIndex; names like P3b are ignored for numbering.
                if (materialStem.StartsWith(desiredPrefix, StringComparison.OrdinalIgnoreCase) &&
                    int.TryParse(materialStem[desiredPrefix.Length..], out var desiredIndex))
                {
                    nextIndex = Math.Max(nextIndex, desiredIndex + 1);
                }
                
                if (materialStem.StartsWith(existingPrefix, StringComparison.OrdinalIgnoreCase))
                    materialEntries.Add(materialPath);
            }

            if (materialEntries.Count == 0)
                return;

            // Sorting gives the same numbering on every run, whatever order FindAssets returned.
            materialEntries.Sort(StringComparer.OrdinalIgnoreCase);

            foreach (var materialPathRaw in materialEntries)
            {
                var extension = Path.GetExtension(materialPathRaw);
                // Any index that already has an asset at the target path is skipped, so existing
                // files are never overwritten.
                while (AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(
                           AssetPathManager.NormalizeSlashes(Path.Combine(embeddedMaterialsPath,
                               $"{desiredPrefix}{nextIndex}{extension}"))) != null)
                {
                    nextIndex++;
                }

                var desiredMaterialPath = AssetPathManager.NormalizeSlashes(
                    Path.Combine(embeddedMaterialsPath, $"{desiredPrefix}{nextIndex}{extension}"));
                // The index is used up even if the move then fails, so the next entry never reuses
                // it.
                nextIndex++;

                var moveError = AssetDatabase.MoveAsset(materialPathRaw, desiredMaterialPath);
                // A failed move is logged and that material keeps its old name and path.
                if (!string.IsNullOrEmpty(moveError))
                {
                    Logger.LogDetail($"Failed moving embedded material [{materialPathRaw}] to [{desiredMaterialPath}]: {moveError}");
                    continue;
                }

                if (!keepMaterialNameInSync)
                    continue;

                // The object name is set to match the new file stem and only marked dirty; this
                // method does not save assets.
                var materialAsset = AssetDatabase.LoadAssetAtPath<Material>(desiredMaterialPath);
                if (materialAsset == null)
                    continue;

                var expectedMaterialName = Path.GetFileNameWithoutExtension(desiredMaterialPath);
                if (string.Equals(materialAsset.name, expectedMaterialName, StringComparison.Ordinal))
                    continue;

                materialAsset.name = expectedMaterialName;
                EditorUtility.SetDirty(materialAsset);
            }
        }

        /// <summary>
        /// Points the material's textures at textures in the model folder, which FindAssets also
        /// searches below. A property whose texture is already inside that folder is kept.
        /// Otherwise the texture is replaced by one with the same file stem, then by one whose
        /// number after sourceAssetName and the separator matches the number after the default
        /// prefix, then by the only texture when the folder has exactly one.
        /// </summary>
        private static void RemapMaterialTextures(Material material, string modelFolderPath, string sourceAssetName)
        {
            if (material == null || string.IsNullOrWhiteSpace(modelFolderPath)) return;
            var resolvedModelFolderPath = AssetPathManager.NormalizeSlashes(modelFolderPath);
            var candidateGuids =
                AssetDatabase.FindAssets(StringTable.TextureAssetFilter(), new[] { resolvedModelFolderPath });
            if (candidateGuids == null || candidateGuids.Length == 0) return;

            var textureByName = new Dictionary<string, Texture>(StringComparer.OrdinalIgnoreCase);
            var textureByMatIndex = new Dictionary<int, Texture>();
            var assignableTextures = new List<Texture>();

            foreach (var textureGuid in candidateGuids)
            {
                var texturePath = AssetPathManager.NormalizeSlashes(AssetDatabase.GUIDToAssetPath(textureGuid));
                if (string.IsNullOrWhiteSpace(texturePath)) continue;
                
                var texture = AssetDatabase.LoadAssetAtPath<Texture>(texturePath);
                if (texture == null) continue;

                var textureStem = Path.GetFileNameWithoutExtension(texturePath);
                if (string.IsNullOrWhiteSpace(textureStem)) continue;

                assignableTextures.Add(texture);

                // When several textures share a stem, the first one in FindAssets order is kept;
                // the same rule applies to the index map below.
                if (!textureByName.ContainsKey(textureStem))
                    textureByName[textureStem] = texture;


                // A stem made of sourceAssetName, the separator and 2 gives index 2; stems without
                // that prefix are only found by name.
                if (!TryGetTextureIndex(textureStem, sourceAssetName + StringTable.TextureIndexSeparator(), out var matIndex))
                    continue;


                if (!textureByMatIndex.ContainsKey(matIndex))
                    textureByMatIndex[matIndex] = texture;
            }

            if (assignableTextures.Count == 0)
                return;

            var propertyNames = material.GetTexturePropertyNames();
            foreach (var propertyName in propertyNames)
            {
                if (string.IsNullOrWhiteSpace(propertyName))
                    continue;

                var currentTexture = material.GetTexture(propertyName);
                if (currentTexture == null)
                    continue;

                var currentPath = AssetPathManager.NormalizeSlashes(AssetDatabase.GetAssetPath(currentTexture));
                // A texture that already lives under the model folder is left alone, so remapping
                // never replaces a local texture.
                if (!string.IsNullOrWhiteSpace(currentPath) &&
                    currentPath.StartsWith(resolvedModelFolderPath,
                        StringComparison.OrdinalIgnoreCase))
                    continue;

                Texture replacement = null;
                // When the current texture has no asset path, this name is blank, so the name and
                // index lookups fail and only the single-texture fallback can apply.
                var currentFileName = Path.GetFileNameWithoutExtension(currentPath);
                if (!string.IsNullOrWhiteSpace(currentFileName) &&
                    textureByName.TryGetValue(currentFileName, out replacement))
                {
                    material.SetTexture(propertyName, replacement);
                    continue;
                }
                
                if (TryGetTextureIndex(currentFileName, StringTable.DefaultTexturePrefix(), out var textureIndex)
                    && textureByMatIndex.TryGetValue(textureIndex, out replacement))
                {
                    material.SetTexture(propertyName, replacement);
                    continue;
                }

                // With several textures and no match, the property is left unchanged instead of
                // guessing.
                if (assignableTextures.Count == 1)
                    material.SetTexture(propertyName, assignableTextures[0]);
            }
        }

        /// <summary>
        /// The prefix test ignores letter case and the rest must parse as an integer: with prefix
        /// P, the stem P12 gives 12 and P12a gives false. A failed parse leaves 0 rather than -1,
        /// so callers must check the return value.
        /// </summary>
        private static bool TryGetTextureIndex(string textureStem, string textureNamePrefix, out int textureIndex)
        {
            textureIndex = -1;
            if (string.IsNullOrWhiteSpace(textureStem) || string.IsNullOrWhiteSpace(textureNamePrefix))
                return false;

            if (!textureStem.StartsWith(textureNamePrefix, StringComparison.OrdinalIgnoreCase))
                return false;

            return int.TryParse(textureStem.Substring(textureNamePrefix.Length), out textureIndex);
        }

        /// <summary>Loads the first mesh asset from a model if available.</summary>
        internal static Mesh LoadAssetObject(string resourcePath, NimbleBlockRegistry registry = null)
        {
            // A registry hit returns a generated mesh without touching the asset database.
            if (registry != null && registry.TryGetBlock(resourcePath, out var block))
                return block.GenerateMesh();

            var resolvedPath = AssetPathManager.NormalizeAssetPath(resourcePath);
            if (string.IsNullOrEmpty(resolvedPath))
                return null;

            try
            {
                // The import runs only when the main asset cannot be loaded yet; errors are
                // ignored and the lookup goes on.
                if (AssetDatabase.LoadMainAssetAtPath(resolvedPath) == null)
                    AssetDatabase.ImportAsset(resolvedPath, ImportAssetOptions.ForceUpdate);
            }
            catch
            {
            }

            // Mesh sub-assets are preferred, and the first non-null one in returned order is used.
            var mesh = AssetDatabase.LoadAllAssetsAtPath(resolvedPath).OfType<Mesh>()
                .Where(m => m != null).ToList();

            if (mesh.Count > 0) return mesh[0];
            
            
            // If there is no mesh sub-asset, children are searched, including inactive ones, and
            // MeshFilter meshes win over skinned meshes.
            var model = AssetDatabase.LoadAssetAtPath<GameObject>(resolvedPath);
            if (model != null)
            {
                var meshFilter = model.GetComponentsInChildren<MeshFilter>(true)
                    .FirstOrDefault(f => f != null && f.sharedMesh != null);
                if (meshFilter != null) return meshFilter.sharedMesh;

                var skinnedMesh = model.GetComponentsInChildren<SkinnedMeshRenderer>(true)
                    .FirstOrDefault(r => r != null && r.sharedMesh != null);
                if (skinnedMesh != null) return skinnedMesh.sharedMesh;
            }

            return null;
        }

        /// <summary>Builds import raw data for the asset with the given GUID.</summary>
        internal static AssetRawData LoadAssetRawData(string path)
        {
            // Despite its name, path is a GUID, turned into an asset path below. A blank GUID, an
            // unknown GUID, a missing file or a file without an extension yields the default
            // value.
            if (string.IsNullOrWhiteSpace(path))
                return default;

            var resolvedPath = AssetDatabase.GUIDToAssetPath(path);
            if (string.IsNullOrWhiteSpace(resolvedPath)) return default;

            var absolutePath = AssetPathManager.ResolveFullPath(resolvedPath);
            if (!File.Exists(absolutePath))
                return default;

            // The whole file is read into memory; the record holds the bytes, file stem, handler
            // name, normalized format and the original GUID.
            var fileBytes = File.ReadAllBytes(absolutePath);
            var fileFormat = AssetPathManager.NormalizeExtension(Path.GetExtension(absolutePath));
            if (string.IsNullOrWhiteSpace(fileFormat))
                return default;
            // The handler name is built the same way as primaryName.
            return new AssetRawData(fileBytes, Path.GetFileNameWithoutExtension(absolutePath), nameof(NimbleBlockImporter).Replace(",", ""), fileFormat, path);
        }

        #endregion
    }

    #region Nimble
    
    /// <summary>
    /// Reports the "nimble" and "skin" tags and the template folder, but never matches a file, and
    /// ResolveValue only logs a note and returns null.
    /// </summary>
    internal sealed class StubAssetHandler : IDescribable
    {
        private static readonly IReadOnlyList<string> handledNames = new List<string>
        {
            "nimble",
            "skin"
        };

        internal readonly string handlerName = nameof(StubAssetHandler).Replace(",", "");

        #region BlockImporter
        string IDescribable.Title { get { return handlerName; } }

        IReadOnlyList<string> IDescribable.Tags { get { return handledNames; } }

        string IDescribable.Description { get { return handledNames[0]; } }

        /// <summary>
        /// As in the other handlers, the argument is compared with the handler name, not with the
        /// tags.
        /// </summary>
        bool IDescribable.IsValid(string extension)
        {
            return string.Equals(extension, handlerName, StringComparison.OrdinalIgnoreCase);
        }

        bool IDescribable.IsKnown(string extension)
        {
            // Catch-all acceptance for all model formats registered for this handler.
            return handledNames.Any(ext => string.Equals(extension, ext, StringComparison.OrdinalIgnoreCase));
        }

        string IDescribable.ConvertFilter(AssetPathManager packagePath)
        {
            return packagePath.GetTemplateFolder();
        }

        bool IDescribable.Matches(string path, bool reImport) => false;

        object IDescribable.ResolveValue(NimbleRegistry registry, string path)
        {

            Logger.LogNote("Nimble is not supported to load individual files, please use NimbleRegistry to load.");

            return null;
        }
        #endregion
    }
    
    #endregion
    
    #region Fox

    /// <summary>
    /// Reports its tags and the template folder while declining single-file loading like
    /// StubAssetHandler; its static members check extensions against StringTable values, the tag
    /// list and GlobalState values.
    /// </summary>
    internal sealed class ExtensionAssetHandler : IDescribable
    {
        /// <summary>
        /// primaryExtension and fallbackExtension come from the same StringTable call, so Title,
        /// IsValid and the fallback in NormalizeExtension share one value.
        /// </summary>
        internal static readonly string primaryExtension = StringTable.DefaultExtension();

        internal static readonly string fallbackExtension = StringTable.DefaultExtension();
        internal static readonly string secondaryExtension = StringTable.SecondaryExtension();
        internal static readonly string tertiaryExtension = StringTable.TertiaryExtension();
        internal static readonly string quaternaryExtension = StringTable.QuaternaryExtension();
        internal static readonly string quinaryExtension = StringTable.QuinaryExtension();
        private static readonly IReadOnlyList<string> knownExtensions = new List<string>
        {
            "fox",
            "fbx",
            "fox2",
            "fox3"
        };

        /// <summary>
        /// The set ignores letter case, and IsRecognizedExtension trims the input before the
        /// lookup, so padded or upper-case forms still match.
        /// </summary>
        private static readonly HashSet<string> recognizedExtensions = new(StringComparer.OrdinalIgnoreCase)
        {
            fallbackExtension,
            secondaryExtension,
            tertiaryExtension,
            quaternaryExtension,
            quinaryExtension
        };

        #region BlockImporter

        string IDescribable.Title { get { return primaryExtension; } }

        IReadOnlyList<string> IDescribable.Tags { get { return knownExtensions; } }

        string IDescribable.Description { get { return knownExtensions[0]; } }

        bool IDescribable.IsValid(string extension)
        {
            return string.Equals(extension, primaryExtension, StringComparison.OrdinalIgnoreCase);
        }

        bool IDescribable.IsKnown(string extension)
        {
            // Catch-all acceptance for all model formats registered for this handler.
            return knownExtensions.Any(ext => string.Equals(extension, ext, StringComparison.OrdinalIgnoreCase));
        }

        string IDescribable.ConvertFilter(AssetPathManager packagePath)
        {
            return packagePath.GetTemplateFolder();
        }

        bool IDescribable.Matches(string path, bool reImport) => false;

        object IDescribable.ResolveValue(NimbleRegistry registry, string path)
        {

            Logger.LogNote("Foxes are not supported to load individual files, please use NimbleRegistry to load.");

            return null;
        }
        #endregion

        /// <summary>
        /// Returns true, not an extension: the normalized extension counts if it is in the
        /// recognized set, in knownExtensions, or equals one of four GlobalState values, all
        /// compared without case. A blank path returns false.
        /// </summary>
        internal static bool GetDefaultExtension(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return false;

            var ext = AssetPathManager.NormalizeExtension(filePath);
            if (IsRecognizedExtension(ext)) return true;

            foreach (var f in knownExtensions)
            {
                if (string.Equals(ext, f, StringComparison.OrdinalIgnoreCase)) return true;
            }

            if (string.Equals(ext, GlobalState.Text30, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(ext, GlobalState.Text29, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(ext, GlobalState.Text28, StringComparison.OrdinalIgnoreCase)) return true;
            return string.Equals(ext, GlobalState.Text31, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsRecognizedExtension(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
                return false;

            return recognizedExtensions.Contains(extension.Trim());
        }

        /// <summary>
        /// Returns the extension only when it is in the recognized set; a blank path or any other
        /// extension, including ones known only through knownExtensions or GlobalState, gives
        /// fallbackExtension.
        /// </summary>
        internal static string NormalizeExtension(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return fallbackExtension;

            var ext = AssetPathManager.NormalizeExtension(filePath);
            if (!IsRecognizedExtension(ext))
                return fallbackExtension;

            return ext;
        }
    }

    #endregion
}
