/*
 * Shows one tile in the asset library panel, either for a local prefab or model (first
 * constructor) or for a cloud asset described by an AssetInfo (second constructor). Both
 * constructors run Init, which wires the clicks, subscribes to the container's refresh and filter
 * events, starts loading a preview image and applies the current filter. The subscriptions are
 * removed when the element leaves its panel. The field _getAssetPreviewTask also serves as a busy
 * flag: while it is non-null the tile counts as downloading, which hides both the upload and
 * download buttons. Clicking a local tile toggles its selection through the container, and
 * clicking a cloud tile offers to download it.
 */
using ElvoLia.Assets;
using System;
using System.Threading.Tasks;
using App.AssetPaths;
using App.Factories;
using Execution;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class AssetLibraryItemButton : NimbleVisualElement
    {
        /// <summary>
        /// Flips on each click of a local tile and is reported to the container through
        /// SetPendingButton; ResetExpanded clears it.
        /// </summary>
        private bool _selected = false;
        private GameObject _prefab;
        private AssetLibraryContainer _libraryContainer;
        /// <summary>
        /// SetProgress interpolates the button's edge length between these two pixel sizes.
        /// </summary>
        private const float _maxSize = 200.0f;
        private const float _minSize = 50.0f;
        /// <summary>
        /// True once SetProgress has received exactly 0, which switches the tile to its compact
        /// hover layout.
        /// </summary>
        private bool _isMini = false;
        private AssetInfo _assetInfo;
        private AssetType _assetType;
        private string _name;
        private float _currentRotation = 0;
        /// <summary>
        /// Non-null while a preview load or a model import is still running; UpdateButtons reads it
        /// as the downloading state, and Download uses it to refuse a second import.
        /// </summary>
        private Task _getAssetPreviewTask;

        protected override string UXML_FILE_PATH => "Uxml/AssetLibrary/AssetLibraryItemButton";

        /// <summary>
        /// These properties query the element tree again on every access; nothing is cached.
        /// </summary>
        private Button _bttn => this.Q<Button>("AssetButton");
        private Button _deleteButton => this.Q<Button>("AssetDelete");
        private Button _uploadButton => this.Q<Button>("AssetUpload");
        private Button _downloadButton => this.Q<Button>("AssetDownload");
        private VisualElement _borderElement => this.Q<VisualElement>("AssetBorder");
        private VisualElement _hover => this.Q<VisualElement>("AssetHover");
        private Label _title => this.Q<Label>("AssetName");
        private Label _titleMini => this.Q<Label>("AssetNameMini");
        private VisualElement _background => this.Q<VisualElement>("AssetBackground");
        private VisualElement _backgroundMini => this.Q<VisualElement>("AssetBackgroundMini");
        private VisualElement _downloadProgressBar => this.Q<VisualElement>("DownloadProgressBar");
        private VisualElement _loader => this.Q<VisualElement>("LoadingSpinner");

        internal GameObject GetAssetObject()
        {
            return _prefab;
        }

        internal AssetInfo GetAssetInfo()
        {
            return _assetInfo;
        }

        internal AssetType GetAssetType()
        {
            return _assetType;
        }

        /// <summary>
        /// The title comes from the prefab's own name, so prefab must not be null; name is kept
        /// only as the key that RemoveButtonElement uses.
        /// </summary>
        internal AssetLibraryItemButton(ElvoLiaEditor editor, AssetLibraryContainer parent, string name, GameObject prefab, AssetType type) :
            base(editor)
        {
            _name = name;
            _prefab = prefab;
            _assetType = type;
            _libraryContainer = parent;

            // Init reads _assetType, _prefab and _libraryContainer, so it must run after they are
            // assigned.
            Init();

            SetTitle(prefab.name);

            _downloadProgressBar.style.display = DisplayStyle.None;
            _deleteButton.style.display = DisplayStyle.Flex;
        }

        /// <summary>
        /// A cloud tile is keyed and titled by the asset id; delete is hidden because DeletePressed
        /// does nothing without a prefab.
        /// </summary>
        internal AssetLibraryItemButton(ElvoLiaEditor editor, AssetLibraryContainer parent, AssetInfo info, AssetType type) :
            base(editor)
        {
            _name = info.Id;
            _assetInfo = info;
            _assetType = type;
            _libraryContainer = parent;

            Init();

            SetTitle(info.Id);

            SetSpinner();

            _deleteButton.style.display = DisplayStyle.None;
        }

        private void DeletePressed()
        {
            if (_prefab == null) return;

            bool shouldDelete = EditorUtility.DisplayDialog("Delete Asset?",
                $"Are you sure you would like to delete this asset? Deleting this asset will delete the asset entirely from disk. Note that any active scenes this asset is used in could be corrupted as a result. Deleting a prefab that represents an asset will delete the model as well.",
                "Yes",
                "Cancel");

            if (shouldDelete)
            {
                // Removes the prefab's file from the project, then refreshes the library so the
                // list reflects the removal.
                AssetDatabase.DeleteAsset(AssetDatabase.GetAssetPath(_prefab));
                _libraryContainer.RefreshLibrary();
            }
        }

        private void Init()
        {
            _bttn.clicked += OnClick;
            _deleteButton.clicked += DeletePressed;
            _uploadButton.clicked += OnClick;
            // All three buttons go to the same handler, whose behaviour depends only on the asset
            // type.
            _downloadButton.clicked += OnClick;

            // OnElementUnCreated undoes these two subscriptions; without that, a detached tile
            // would keep reacting to container events.
            _libraryContainer.LibraryRefreshed += UpdateButtons;
            _libraryContainer.FilterChanged += SetFilter;

            _bttn.focusable = false;

            _hover.style.display = DisplayStyle.Flex;

            // The hover layer takes clicks too, because in mini mode SetProgress hides the main
            // button and shows this layer.
            _hover.RegisterCallback<ClickEvent>(OnClick);

            SetAssetType(_assetType);

            // The task may complete at once, for example when a preview is already cached; then it
            // is not kept, so the tile does not look busy.
            Task previewTask = SetPreviewAsync();
            _getAssetPreviewTask = previewTask.IsCompleted ? null : previewTask;

            SetFilter(_libraryContainer.AssetFilter, _libraryContainer.SearchText);

            UpdateButtons();

            RegisterCallback<DetachFromPanelEvent>(OnElementUnCreated);
        }

        private void UpdateButtons()
        {
            // Example: a cloud tile that is downloaded and idle shows upload only, one that is not
            // downloaded and idle shows download only, and any tile that is busy or local shows
            // neither.
            bool isDownloading = _getAssetPreviewTask != null;

            bool isDownloaded = _libraryContainer.IsAssetDownloaded(_assetInfo);

            _uploadButton.style.display = (_assetType == AssetType.CloudAsset && isDownloaded && !isDownloading) ? DisplayStyle.Flex : DisplayStyle.None;
            _downloadButton.style.display = (_assetType != AssetType.CloudAsset || isDownloaded || isDownloading) ? DisplayStyle.None : DisplayStyle.Flex;
        }

        private void SetFilter(AssetType typeFilter, string filter)
        {
            // A local tile whose prefab has been destroyed removes itself from the container
            // instead of being filtered.
            if (_assetType != AssetType.CloudAsset && _prefab == null)
            {
                _libraryContainer.RemoveButtonElement(_name);
                return;
            }


            string toCheck = _assetType == AssetType.CloudAsset ? _assetInfo.Id : _prefab.name;

            // This is a substring test on the lower-cased name; an empty filter matches every
            // name.
            bool passFilter = toCheck.ToLower().Contains(filter);

            switch (typeFilter)
            {
                // The All filter shows matching prefabs and models but never cloud tiles, which
                // appear only under the CloudAsset filter; any other filter value leaves the
                // display unchanged.
                case AssetType.All:
                    style.display = _assetType != AssetType.CloudAsset && passFilter ? DisplayStyle.Flex : DisplayStyle.None;
                    break;
                case AssetType.Prefab:
                    style.display = _assetType == AssetType.Prefab && passFilter ? DisplayStyle.Flex : DisplayStyle.None;
                    break;
                case AssetType.Model:
                    style.display = _assetType == AssetType.Model && passFilter ? DisplayStyle.Flex : DisplayStyle.None;
                    break;
                case AssetType.CloudAsset:
                    style.display = _assetType == AssetType.CloudAsset && passFilter ? DisplayStyle.Flex : DisplayStyle.None;
                    break;
            }

            UpdateButtons();
        }

        public async Task SetPreviewAsync()
        {
            if (_prefab != null)
            {
                Texture2D preview = null;
                // GetAssetPreview returns null while the editor is still generating a preview, so
                // it is polled for up to one real-time second, yielding between attempts.
                float timeout = Time.realtimeSinceStartup + 1f;

                while (preview == null && Time.realtimeSinceStartup < timeout)
                {
                    preview = AssetPreview.GetAssetPreview(_prefab);

                    if (preview == null)
                    {
                        await Task.Yield();
                    }
                }

                if (preview == null)
                {
                    _bttn.style.backgroundImage = (Texture2D)null;
                }
                else
                {
                    // The pixels are copied into a texture that belongs to this tile, and the copy
                    // is shown instead of the editor's preview texture.
                    Texture2D previewCopy = new Texture2D(preview.width, preview.height);
                    previewCopy.SetPixels32(preview.GetPixels32());
                    previewCopy.Apply();
                    _bttn.style.backgroundImage = previewCopy;
                }
            }
            else if (_assetInfo != null && !string.IsNullOrEmpty(_assetInfo.SignedThumbnailUrl))
            {
                TextureLoader textureLoader = new TextureLoader();
                Texture2D thumbnail = await textureLoader.LoadTextureAsync(_assetInfo.SignedThumbnailUrl);

                Texture2D thumbnailCopy = new Texture2D(thumbnail.width, thumbnail.height);
                thumbnailCopy.SetPixels32(thumbnail.GetPixels32());
                thumbnailCopy.Apply();
                _bttn.style.backgroundImage = thumbnailCopy;

                // Once the thumbnail is in, the progress bar is hidden and the buttons are
                // re-evaluated.
                _downloadProgressBar.style.display = DisplayStyle.None;
                UpdateButtons();
            }

            // The busy flag is cleared on every path, including when neither a prefab nor a
            // thumbnail URL exists.
            _getAssetPreviewTask = null;
        }

        internal void SetTitle(string name)
        {
            _title.text = name;
            _titleMini.text = name;
        }

        private void SetAssetType(AssetType type)
        {
            switch (type)
            {
                // Prefabs and models share the same icon; any type not listed gets no background
                // image.
                case AssetType.Prefab:
                    PageNavigator.SetIcon(_background, GlobalState.Text19);
                    PageNavigator.SetIcon(_borderElement, GlobalState.Text19);
                    break;
                case AssetType.Model:
                    PageNavigator.SetIcon(_background, GlobalState.Text19);
                    PageNavigator.SetIcon(_borderElement, GlobalState.Text19);
                    break;
                case AssetType.CloudAsset:
                    PageNavigator.SetIcon(_background, GlobalState.Text21);
                    PageNavigator.SetIcon(_borderElement, GlobalState.Text21);
                    break;
                default:
                    _background.style.backgroundImage = (Texture2D)null;
                    _borderElement.style.backgroundImage = (Texture2D)null;
                    break;
            }
        }

        private void OnClick(ClickEvent evt)
        {
            OnClick();
        }

        private void OnClick()
        {
            switch (_assetType)
            {
                case AssetType.CloudAsset:

                    bool wantToDownload = EditorUtility.DisplayDialog("Download Asset?",
                        "Download asset from ElvoLia cloud services, would you like to continue?",
                        "Yes",
                        "Cancel");

                    if (wantToDownload)
                    {
                        // The download runs without being awaited; its own try/finally logs
                        // failures and restores the tile's state.
                        _ = Download();
                    }

                    break;
                default:

                    if (_prefab == null)
                    {
                        _libraryContainer.RemoveButtonElement(_name);
                        return;
                    }

                    UnityObjectHelper.Validate(_prefab);
                    Selection.activeObject = _prefab;

                    // Each click toggles the selection, and the container is told this tile's new
                    // state.
                    _selected = !_selected;
                    _libraryContainer.SetPendingButton(this, _selected);
                    UpdateSelectedButton();
                    break;

            }
        }

        private async Task Download()
        {
            _downloadProgressBar.style.display = DisplayStyle.Flex;

            // While any preview or import task is still running, no second import starts.
            if (_getAssetPreviewTask != null) return;

            TextureExtractor downloader = new TextureExtractor();
            // The task is stored before the await so that UpdateButtons hides both buttons for the
            // whole import.
            _getAssetPreviewTask = downloader.ImportModelAsync(_assetInfo.Id, _assetInfo.SignedAssetUrl);
            UpdateButtons();
            try
            {
                await _getAssetPreviewTask;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // This runs whether the import succeeded or threw, so the download button can
                // reappear if the asset is still not downloaded.
                _downloadProgressBar.style.display = DisplayStyle.None;

                _getAssetPreviewTask = null;

                UpdateButtons();
            }
        }

        internal void ResetExpanded()
        {
            _selected = false;
            UpdateSelectedButton();
        }

        private void UpdateSelectedButton()
        {
            // The selection flag drives the selected and hover style classes and the visibility of
            // the mini background.
            _bttn.EnableInClassList(Styles.AssetLibraryItemButtonSelected, _selected);
            _hover.EnableInClassList(Styles.AssetLibraryItemButtonHover, _selected);
            _backgroundMini.style.display = _selected ? DisplayStyle.Flex : DisplayStyle.None;
        }

        internal void SetProgress(float side)
        {
            // A side of exactly 0 means mini mode; the visibility of the two layers is swapped
            // only when the mode actually changes.
            var changedValue = side == 0;
            if (changedValue != _isMini)
            {
                _isMini = changedValue;
                _hover.style.display = _isMini ? DisplayStyle.Flex : DisplayStyle.None;
                _bttn.style.display = _isMini ? DisplayStyle.None : DisplayStyle.Flex;
            }

            if (!_isMini)
            {
                // Mathf.Lerp clamps side to 0..1, so side 0.5 gives an edge of 125 px and any side
                // above 1 gives 200 px.
                var size = Mathf.Lerp(_minSize, _maxSize, side);
                _bttn.style.width = size;
                _bttn.style.height = size;
            }
        }

        private void SetSpinner()
        {
            // Ticks every 16 ms, and each tick adds 4 degrees, so one full turn takes 90 ticks,
            // about 1.44 s.
            _loader.schedule.Execute(RotateSpinner).Every(16);
        }

        private void OnElementUnCreated(DetachFromPanelEvent evt)
        {
            // The delegates match the ones added in Init, so both subscriptions are actually
            // removed.
            _libraryContainer.LibraryRefreshed -= UpdateButtons;
            _libraryContainer.FilterChanged -= SetFilter;
        }

        private void RotateSpinner()
        {
            _currentRotation += 4;
            _loader.transform.rotation = Quaternion.Euler(0, 0, -_currentRotation);
        }
    }
}
