/*
 * Downloads model files into per-asset folders under the import folder, then extracts their
 * textures through Unity's ModelImporter. ImportModelAsync downloads only when the asset folder is
 * missing or holds no file matching the aas pattern. It registers the pending download with the
 * session and removes the entry once the download finishes. ExtractModelTextures treats each
 * subfolder as one model named after the folder, and extracts its textures into a sibling folder
 * only when that folder is empty.
 */
using System.IO;
using System.Threading.Tasks;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using Common;
using Localization;
using UnityEditor;
using UnityEngine.Networking;
using Logger = TicketProcessing.Logger;

namespace App.Factories
{
    internal class TextureExtractor
    {
        private readonly IProjectSession session;
        /// <summary>
        /// Used only by ExtractModelTextures; ImportModelAsync builds its own manager.
        /// </summary>
        private AssetPathManager assetPaths;

        internal TextureExtractor()
        {
            session = ProjectDatabase.ClearState();
            assetPaths = new AssetPathManager(PathProvider.GetRootPath());
        }

        #region Externals
        internal async Task ImportModelAsync(string assetName, string url)
        {
            var resources = new AssetPathManager(PathProvider.GetRootPath());

            // Each asset gets a folder named after it, and the file inside is named after it too.
            // For example, "Chair" gives <import>/Chair/Chair followed by the WE suffix.
            var savePath = AssetPathManager.ToAssetPath(AssetPathManager.NormalizeSlashes(Path.Combine(resources.GetImportFolder(), assetName)));

            var downloadPath = AssetPathManager.NormalizeSlashes(Path.Combine(savePath, assetName + StringTable.WE()));

            // If the folder already holds a matching file, the download is skipped, so running
            // this again does not fetch the file again.
            if (!Directory.Exists(savePath) || Directory.GetFiles(savePath, StringTable.aas(), SearchOption.TopDirectoryOnly).Length == 0)
            {
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                var download = DownloadFile(url, downloadPath);
                // The session receives the download task before it is awaited. DownloadFile logs
                // failures instead of throwing, so the ticket is deleted afterwards even when the
                // download failed.
                session.SaveDocumentAsync(assetName, url, download);

                await download;

                session.DeleteTicketById(assetName);
            }

            // This runs whether the download happened, was skipped or failed.
            ProviderRegistry.FindProvider(StringTable.ca()).Matches(AssetPathManager.ToAssetPath(downloadPath), false);

            AssetDatabase.Refresh();
        }

        internal void ExtractModelTextures()
        {
            Logger.LogStatus(StringTable.WD(), 1);

            var importFolder = assetPaths.GetImportFolder();

            if (!Directory.Exists(importFolder))
            {
                Directory.CreateDirectory(importFolder);
            }

            var dirs = Directory.GetDirectories(importFolder);

            // Each immediate subfolder is one model, and its file is expected at
            // <folder>/<folderName> followed by the WE suffix.
            for (var i = 0; i < dirs.Length; i++)
            {
                Logger.LogStatus(StringTable.Wd() + dirs[i], 1);

                var folderName = Path.GetFileName(dirs[i]);

                var modelPath = AssetPathManager.ToAssetPath(AssetPathManager.NormalizeSlashes(Path.Combine(dirs[i], folderName + StringTable.WE())));

                var destinationFolder = AssetPathManager.NormalizeSlashes(Path.Combine(dirs[i], folderName + StringTable.hy()));

                var destinationAssetPath = AssetPathManager.ToAssetPath(destinationFolder);

                var model = AssetImporter.GetAtPath(modelPath) as ModelImporter;

                if (model == null)
                {
                    continue;
                }

                // These settings are written only by the SaveAndReimport call below, which runs
                // only when the destination folder is empty.
                model.materialImportMode = ModelImporterMaterialImportMode.ImportStandard;
                model.materialLocation = ModelImporterMaterialLocation.InPrefab;
                model.materialSearch = ModelImporterMaterialSearch.Local;
                model.materialName  = ModelImporterMaterialName.BasedOnModelNameAndMaterialName;

                Logger.LogStatus(StringTable.Wd() + destinationFolder, 1);

                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                }

                // Files already present in the destination folder are taken as a finished
                // extraction, so that model is left untouched.
                if (Directory.GetFiles(destinationFolder).Length == 0)
                {
                    model.ExtractTextures(destinationAssetPath);

                    model.SaveAndReimport();
                }
            }
        }
        #endregion

        #region Internals
        private static async Task DownloadFile(string url, string filePath)
        {
            using var webRequest = UnityWebRequest.Get(url);
            var asyncOperation = webRequest.SendWebRequest();

            // Yields on each pass instead of blocking, and polls until the request reports done.
            while (!asyncOperation.isDone)
            {
                await Task.Yield();
            }

            // On failure this logs the error, writes no file and returns normally.
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Logger.LogUnityError(StringTable.acj() + url + StringTable.kF() + webRequest.error);
                return;
            }

            File.WriteAllBytes(filePath, webRequest.downloadHandler.data);

            Logger.LogUnityInfo(StringTable.acK() + filePath);
        }
        #endregion
    }
}
