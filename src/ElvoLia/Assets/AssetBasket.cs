/*
 * Holds the regular and texture assets for one ticket run, serializable by Unity and Json.NET, and
 * starts a background processing task for each asset that is not yet downloaded. Until
 * SetProcessData supplies a TicketProcessData, assets are only stored; after it, each add or
 * lookup hit can start processing. ProcessBasketAsync sets that data, gathers the in-flight tasks,
 * awaits them and then validates snapshots of both lists. One lazily created lock object guards
 * both lists and both task maps, and is also passed to the asset processor and to texture import
 * and download calls. Tasks are keyed by lowercased name (plus type for regular assets), so a
 * running task is never started twice for one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common;
using ElvoLia.Parsing;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Assets
{
    [Serializable]
    internal class AssetBasket
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized basket starts with null here and SyncRoot
        /// creates the object on first use.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private object _syncRoot;

        /// <summary>
        /// Null until SetProcessData receives non-null data; while null, the
        /// TryStartProcessingUnsafe overloads return without starting anything.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private TicketProcessData _processData;

        /// <summary>
        /// These JSON names must stay equal to the JsonProperty names on the JsonConstructor
        /// parameters, or deserialized lists will not reach the constructor.
        /// </summary>
        [JsonProperty("Assets_AB")]
        [SerializeField]
        private List<NimbleAsset> _assets = new List<NimbleAsset>();

        [JsonProperty("TextureAssets_AB")]
        [SerializeField]
        private List<NimbleTextureAsset> _textureAssets = new List<NimbleTextureAsset>();

        /// <summary>
        /// Keyed by BuildAssetTaskKey. This class replaces an entry only once its task has
        /// completed and never removes entries.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private readonly Dictionary<string, Task> _assetProcessingTasks = new Dictionary<string, Task>();

        [NonSerialized]
        [JsonIgnore]
        private readonly Dictionary<string, Task> _textureProcessingTasks = new Dictionary<string, Task>();

        [JsonIgnore]
        internal IReadOnlyList<NimbleAsset> Assets
        {
            get
            {
                lock (SyncRoot)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while other
                    // threads add assets.
                    return _assets.ToList();
                }
            }
        }

        [JsonIgnore]
        internal IReadOnlyList<NimbleTextureAsset> TextureAssets
        {
            get
            {
                lock (SyncRoot)
                {
                    return _textureAssets.ToList();
                }
            }
        }

        [JsonIgnore]
        private object SyncRoot
        {
            get
            {
                if (_syncRoot == null)
                {
                    _syncRoot = new object();
                }

                return _syncRoot;
            }
        }

        internal AssetBasket()
        {
            _assets = new List<NimbleAsset>();
            _textureAssets = new List<NimbleTextureAsset>();
        }

        /// <summary>
        /// Deep copy made while holding the source basket's lock. The copy has no process data and
        /// no tasks, so nothing is processed until SetProcessData is called on it.
        /// </summary>
        internal AssetBasket(AssetBasket basket)
        {
            lock (basket.SyncRoot)
            {
                _assets = new List<NimbleAsset>();
                foreach (var asset in basket._assets)
                {
                    _assets.Add(new NimbleAsset(asset));
                }

                _textureAssets = new List<NimbleTextureAsset>();
                foreach (var asset in basket._textureAssets)
                {
                    _textureAssets.Add(new NimbleTextureAsset(asset));
                }
            }
        }

        [JsonConstructor]
        internal AssetBasket([JsonProperty("Assets_AB")] List<NimbleAsset> assets,
            [JsonProperty("TextureAssets_AB")] List<NimbleTextureAsset> textureAssets)
        {
            // Null lists from JSON become empty lists, so later code never checks the lists
            // themselves for null.
            _assets = assets ?? new List<NimbleAsset>();
            _textureAssets = textureAssets ?? new List<NimbleTextureAsset>();
        }

        internal void SetProcessData(TicketProcessData data)
        {
            // Null data is ignored and any earlier process data is kept.
            if (data == null)
            {
                return;
            }

            lock (SyncRoot)
            {
                _processData = data;
                // StartProcessingAll enumerates the lists directly and relies on this lock; the
                // nested locks it takes are re-entrant on the same thread.
                StartProcessingAll();
            }
        }

        internal void AddAsset(NimbleAsset asset)
        {
            if (asset == null) return;

            lock (SyncRoot)
            {
                // No duplicate check: two assets with the same name and type can both be stored,
                // but they share a task key, so the second cannot start while the first one's task
                // is still running.
                _assets.Add(asset);
                TryStartProcessing(asset);
            }
        }


        /// <summary>
        /// Adds an asset to the basket. If the asset already exists, it will return the existing asset.
        /// </summary>
        internal NimbleAsset AddPlannedAsset(PlannedAsset asset)
        {
            return GetOrAddAsset(asset.Name, asset.Description, asset.AssetType, asset.IsCharacter);
        }

        /// <summary>
        /// Tries to add an asset to the basket. If the asset already exists, it will return the existing asset.
        /// </summary>
        internal NimbleAsset GetOrAddAsset(string name, string description, string type, bool isCharacter)
        {
            return GetOrAddAssetWithQueue(name, description, type, isCharacter, true);
        }

        internal NimbleAsset GetOrAddAssetWithQueue(string name, string description, string type, bool isCharacter,
            bool processNow)
        {
            // The lookup and the add below take the lock in separate sections.
            var existing = FindAsset(name, type);
            if (existing != null)
            {
                if (processNow)
                {
                    TryStartProcessing(existing);
                }

                return existing;
            }

            // With processNow false the asset is stored but not started; QueueAsset,
            // SetProcessData or ProcessBasketAsync can start it later.
            var asset = new NimbleAsset(name, description, type, isCharacter, false);
            lock (SyncRoot)
            {
                _assets.Add(asset);
                if (processNow)
                {
                    TryStartProcessing(asset);
                }
            }

            return asset;
        }

        internal void QueueAsset(NimbleAsset asset)
        {
            TryStartProcessing(asset);
        }

        internal NimbleAsset FindAsset(string name, string type)
        {
            lock (SyncRoot)
            {
                // Filters on name first, then takes the first whose AssetType or FileType equals
                // type, both ignoring case. For example, name "Tree" with type "fbx" matches an
                // asset named "tree" whose FileType is "FBX", even if its AssetType is different.
                return _assets.Where(asset => asset != null && string.Equals(asset.Name, name, StringComparison.OrdinalIgnoreCase)).ToList()
                    .FirstOrDefault(asset =>
                        string.Equals(asset.AssetType, type, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(asset.FileType, type, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal void AddTexture(NimbleTextureAsset asset)
        {
            if (asset == null)
            {
                return;
            }

            lock (SyncRoot)
            {
                _textureAssets.Add(asset);
                TryStartProcessing(asset);
            }
        }

        internal NimbleTextureAsset GetOrAddTextureDefault(string name, string description)
        {
            return GetOrAddTexture(name, description, global::AnimatorExport.ExtensionAssetHandler.fallbackExtension);
        }

        internal NimbleTextureAsset GetOrAddTexture(string name, string description, string type)
        {
            // Textures are matched by name only, so an existing texture is returned with its
            // original search type even when type differs.
            var existing = FindTexture(name);
            if (existing != null)
            {
                TryStartProcessing(existing);
                return existing;
            }


            var asset = new NimbleTextureAsset(name, description, false);
            asset.SetSearchType(type);

            lock (SyncRoot)
            {
                _textureAssets.Add(asset);
                TryStartProcessing(asset);
            }

            return asset;
        }

        internal NimbleTextureAsset FindTexture(string name)
        {
            // Null, empty or whitespace names never match any texture.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            lock (SyncRoot)
            {
                return _textureAssets.FirstOrDefault(asset =>
                    asset != null && string.Equals(asset.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal async Task ProcessBasketAsync(TicketProcessData data)
        {
            // A token that is already cancelled means no process data is set and nothing is
            // started or awaited.
            if (data.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            SetProcessData(data);
            List<Task> pendingTasks;
            lock (SyncRoot)
            {
                // Tasks are collected under the lock but awaited outside it, because a lock
                // statement cannot contain an await and holding it would block adds. Assets added
                // after this snapshot are not awaited here.
                pendingTasks = GetPendingProcessingTasksUnsafe();
            }

            if (pendingTasks.Count > 0)
            {
                // The per-asset wrappers catch every exception, so this await does not fault
                // because one asset failed.
                await Task.WhenAll(pendingTasks);
            }

            if (data.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            AssetValidation.ValidateAssets(Assets, TextureAssets);
        }

        private void StartProcessingAll()
        {
            foreach (var asset in _assets)
            {
                TryStartProcessing(asset);
            }

            foreach (var textureAsset in _textureAssets)
            {
                TryStartProcessing(textureAsset);
            }
        }

        private void TryStartProcessing(NimbleAsset asset)
        {
            lock (SyncRoot)
            {
                TryStartProcessingUnsafe(asset);
            }
        }

        private void TryStartProcessingUnsafe(NimbleAsset asset)
        {
            // Already-downloaded assets are skipped, so repeated calls after success start no
            // work.
            if (asset == null || asset.IsDownloaded || _processData == null)
            {
                return;
            }

            if (_processData.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The key is Name, a string-table value and AssetType joined and then lowercased, so
            // "Rock"/"Prop" and "ROCK"/"prop" give the same key and cannot run at the same time.
            var key = BuildAssetTaskKey(asset);
            if (_assetProcessingTasks.TryGetValue(key, out var existing) && existing != null &&
                !existing.IsCompleted)
            {
                return;
            }

            // A completed task is overwritten, so an asset still not downloaded after an earlier
            // attempt gets a new attempt on the next call.
            _assetProcessingTasks[key] = ProcessSingleAsset(_processData, asset);
        }

        private async Task ProcessSingleAsset(TicketProcessData data, NimbleAsset asset)
        {
            try
            {
                // SyncRoot is passed so the processor can lock the same object that guards this
                // basket's lists.
                await AssetProcessor.ProcessAsset(data, asset, SyncRoot);
            }
            catch (OperationCanceledException)
            {
                // Intentionally ignored during shutdown/cancellation.
            }
            catch (Exception ex)
            {
                // Other failures are logged and swallowed, so the task always completes normally.
                Logger.LogDetail(string.Format(Localization.StringTable.aAp(), asset?.Name, ex));
            }
        }

        private void TryStartProcessing(NimbleTextureAsset asset)
        {
            lock (SyncRoot)
            {
                TryStartProcessingUnsafe(asset);
            }
        }

        private void TryStartProcessingUnsafe(NimbleTextureAsset asset)
        {
            if (asset == null || asset.IsDownloaded || _processData == null)
            {
                return;
            }

            if (_processData.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            var key = BuildTextureTaskKey(asset);
            if (_textureProcessingTasks.TryGetValue(key, out var existing) && existing != null &&
                !existing.IsCompleted)
            {
                return;
            }

            _textureProcessingTasks[key] = ProcessSingleTextureAsset(_processData, asset);
        }

        private async Task ProcessSingleTextureAsset(TicketProcessData data, NimbleTextureAsset asset)
        {
            try
            {
                // Reuses the batch texture pipeline with a one-element array.
                await ProcessTextureAssetsAsync(data, new[] { asset });
            }
            catch (OperationCanceledException)
            {
                // Intentionally ignored during shutdown/cancellation.
            }
            catch (Exception ex)
            {
                Logger.LogDetail(string.Format(Localization.StringTable.aAQ(), asset?.Name, ex));
            }
        }

        private List<Task> GetPendingProcessingTasksUnsafe()
        {
            var pendingTasks = new List<Task>();

            foreach (var asset in _assets)
            {
                if (asset == null || asset.IsDownloaded)
                {
                    continue;
                }

                // Starting first means assets that were never started, or whose earlier attempt
                // finished without a download, are included in the awaited set.
                TryStartProcessingUnsafe(asset);

                var key = BuildAssetTaskKey(asset);
                if (_assetProcessingTasks.TryGetValue(key, out var task) && task != null)
                {
                    pendingTasks.Add(task);
                }
            }

            foreach (var asset in _textureAssets)
            {
                if (asset == null || asset.IsDownloaded)
                {
                    continue;
                }

                TryStartProcessingUnsafe(asset);

                var key = BuildTextureTaskKey(asset);
                if (_textureProcessingTasks.TryGetValue(key, out var task) && task != null)
                {
                    pendingTasks.Add(task);
                }
            }

            return pendingTasks;
        }

        private static string BuildAssetTaskKey(NimbleAsset asset)
        {
            if (asset == null)
            {
                return string.Empty;
            }

            return (asset.Name + Localization.StringTable.gI() + asset.AssetType).ToLowerInvariant();
        }

        private static string BuildTextureTaskKey(NimbleTextureAsset asset)
        {
            if (asset == null)
            {
                return string.Empty;
            }

            // Texture keys use only the lowercased name; a null name becomes an empty key.
            return (asset.Name ?? string.Empty).ToLowerInvariant();
        }

        private async Task ProcessTextureAssetsAsync(TicketProcessData data,
            IReadOnlyList<NimbleTextureAsset> textureAssets)
        {
            // Three stages run in order, each awaited before the next: import for assets missing
            // URLs, download for assets whose textures validate, then texture import for assets
            // with a pending import.
            if (textureAssets == null || textureAssets.Count == 0)
            {
                return;
            }

            var pendingTasks = new List<Task>();
            foreach (var asset in textureAssets)
            {
                if (asset != null && asset.IsMissingUrls())
                {
                    pendingTasks.Add(asset.ImportAsync(data, SyncRoot));
                }
            }

            if (pendingTasks.Count > 0)
            {
                await Task.WhenAll(pendingTasks);
            }

            pendingTasks = new List<Task>();
            foreach (var asset in textureAssets)
            {
                if (asset != null && asset.ValidateTextures())
                {
                    pendingTasks.Add(asset.DownloadTextures(data, SyncRoot));
                }
            }

            if (pendingTasks.Count > 0)
            {
                await Task.WhenAll(pendingTasks);
            }

            var importedTexture = false;
            foreach (var asset in textureAssets)
            {
                if (asset == null)
                {
                    continue;
                }

                if (!asset.HasPendingImport())
                {
                    // Assets with no pending import are logged and skipped.
                    Logger.LogDetail(Localization.StringTable.aAo() + asset.Name + Localization.StringTable.aAP());
                    continue;
                }

                asset.ImportTextures(data, SyncRoot);
                importedTexture = true;
            }

            // The asset database is refreshed only when at least one texture was imported.
            if (!importedTexture)
            {
                return;
            }

            // The refresh goes through UnityThreadContinuation rather than being called directly. It
            // forces a synchronous import so the textures are usable once this task completes.
            await UnityThreadContinuation.ProcessAsync(Task.CompletedTask, data, delegate(bool _)
            {
                AssetDatabase.Refresh(ImportAssetOptions.ForceSynchronousImport |
                                      ImportAssetOptions.ForceUpdate);
            });
        }
    }
}
