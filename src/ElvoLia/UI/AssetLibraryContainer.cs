/*
 * Shows an editor panel of buttons for models from one project folder, prefabs from another, and
 * cloud assets fetched as JSON from a processing client, with one button per GUID or cloud id in a
 * shared dictionary. RefreshLibrary rebuilds that set in a fixed order: refresh the AssetDatabase,
 * collect GUIDs, drop buttons whose asset is gone, add new ones, start the cloud fetch, reapply
 * filters and button size. Choosing a button makes it the pending selection. A left click in the
 * Scene view then spawns that asset through the placer, and a right click cancels the selection.
 * On detach the panel commits placer settings, unhooks its Scene view handler and writes the
 * library data back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using TicketProcessing;
using Newtonsoft.Json;
using UnityEditor;
using UnityEditor.UIElements;
using UnityEngine;
using UnityEngine.UIElements;
using Application = UnityEngine.Application;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.UI
{
    public class AssetLibraryContainer : NimbleVisualElement
    { 
        /// <summary>
        /// Keys are asset GUIDs for project assets and AssetInfo.Id for cloud assets. Every value
        /// is also a child of ButtonCollection, so a removal has to take the button out of both
        /// places, as RemoveButtonElement does.
        /// </summary>
        private readonly Dictionary<string, AssetLibraryItemButton> _buttons = new Dictionary<string, AssetLibraryItemButton>();
        private AssetLibraryData _data = new AssetLibraryData();
        private AssetPlacer _assetPlacer; 
        /// <summary>
        /// Button whose asset a left click in the Scene view places; null means clicks there are
        /// ignored.
        /// </summary>
        private AssetLibraryItemButton _selected;
        
        private AssetLibraryPlacerSettings _placerSettings;
        /// <summary>
        /// Remembers the current layout so the flex styles are rewritten only when the size crosses
        /// to or from zero.
        /// </summary>
        private bool _isSingleLane = false;
        private string[] _cloudAssetGUIDs;
        private string[] _prefabsGUIDs;
        /// <summary>
        /// Cloud-folder model GUIDs followed by prefab GUIDs, rebuilt by GetGuids on every refresh;
        /// a GUID found by both searches appears twice.
        /// </summary>
        private string[] _combinedAssetGUIDs;
        /// <summary>
        /// Replaced as a whole by each successful cloud fetch and kept unchanged when a fetch
        /// fails.
        /// </summary>
        private List<AssetInfo> _cloudAssets = new List<AssetInfo>();

        /// <summary>
        /// Set by the dropdown actions and recomputed from the selected tab index in
        /// RefreshTabMenuSearch.
        /// </summary>
        internal AssetType AssetFilter;
        
        internal string SearchText = string.Empty;

        /// <summary>
        /// Raised by RefreshFilters with the current filter and the lowercased search text.
        /// </summary>
        internal Action<AssetType, string> FilterChanged;
        
        internal Action LibraryRefreshed;
        #region UI Binding

        /// <summary>
        /// Each access runs a fresh query over this element's children and yields null when no
        /// matching element exists.
        /// </summary>
        private VisualElement ButtonCollection => this.Q<VisualElement>(name: UINames.UIButtonCollection);
        private ToolbarSearchField SearchBar => this.Q<ToolbarSearchField>(name: UINames.UISearchBar);
        private TabView TabMenu => this.Q<TabView>();
        private Slider ButtonSizeSlider => this.Q<Slider>(UINames.UIButtonSizeSlider);
        private Label ActivePathLabel => this.Q<Label>(name: UINames.UIActiveObjectPath);
        private ToolbarMenu FilterMenu => this.Q<ToolbarMenu>(UINames.UIFilterDropDown);
        private ToolbarButton RefreshButton => this.Q<ToolbarButton>(name: UINames.UIRefreshButton);

        #endregion

        protected override string UXML_FILE_PATH => UIPaths.UXMLAssetLibraryContainer;

        /// <summary>
        /// Runs a full RefreshLibrary before Setup, so the first population happens before the
        /// slider, search and tab handlers are registered.
        /// </summary>
        public AssetLibraryContainer(ElvoLiaEditor elvoLiaEditor, VisualElement root) : base(elvoLiaEditor)
        {
            var dataManager = ProjectDatabase.ClearState();
            // Falls back to an empty AssetLibraryData when no stored library is returned.
            _data = dataManager.GetAssetLibrary() ?? new AssetLibraryData();

            style.flexGrow = 1f;
            
            RefreshLibrary();

            //init other systems 
            _assetPlacer = new AssetPlacer(_data);
            _placerSettings = new AssetLibraryPlacerSettings(this, _data, this, false);

            // Each entry sets the menu label, AssetFilter and the tab index together.
            FilterMenu.menu.AppendAction("All", AllTabStateChanged);
            FilterMenu.menu.AppendAction("Model", ModelTabStateChanged);
            FilterMenu.menu.AppendAction("Prefab", PrefabTabStateChanged);
            FilterMenu.menu.AppendAction("CloudAsset", CloudAssetTabStateChanged);
            
            Setup();
            RegisterCallback<DetachFromPanelEvent>(OnDestroy);
        }

        /// <summary>
        /// Unlike the other constructor, no refresh runs here; buttons appear only once
        /// RefreshLibrary is called, for example from the refresh button.
        /// </summary>
        public AssetLibraryContainer(ElvoLiaEditor elvoLiaEditor) : base(elvoLiaEditor)
        {
            var dataManager = ProjectDatabase.ClearState();
            _data = dataManager.GetAssetLibrary() ?? new AssetLibraryData();

            style.flexGrow = 1f;

            //init other systems 
            _assetPlacer = new AssetPlacer(_data);
            _placerSettings = new AssetLibraryPlacerSettings(this, _data, this, false);

            FilterMenu.menu.AppendAction("All", AllTabStateChanged);
            FilterMenu.menu.AppendAction("Model", ModelTabStateChanged);
            FilterMenu.menu.AppendAction("Prefab", PrefabTabStateChanged);
            FilterMenu.menu.AppendAction("CloudAsset", CloudAssetTabStateChanged);

            Setup();
            RegisterCallback<DetachFromPanelEvent>(OnDestroy);
        }
        
        /// <summary>
        /// Unhooking the Scene view handler stops clicks from spawning assets after the panel is
        /// detached; the data is saved last so committed placer changes are included.
        /// </summary>
        private void OnDestroy()
        {
            _placerSettings.CommitChanges();

            SceneView.duringSceneGui -= OnSceneUpdate;

            ProjectDatabase.ClearState().SetAssetLibraryData(_data);
        }

        /// <summary>
        /// Both folders are built under Application.dataPath and converted to project-relative
        /// paths, because AssetDatabase.FindAssets searches only folders given that way.
        /// </summary>
        private void GetGuids()
        {
            var path = Path.Combine(Path.Combine(Application.dataPath, GlobalState.Text36), GlobalState.Text41);
            var cloudAssetPath = Path.Combine(path, GlobalState.Text44);
            var assetPrefabsPath = Path.Combine(path, GlobalState.Text43);

            var cloudAssetUnityPath = AssetPathManager.ToAssetPath(cloudAssetPath);
            var prefebsUnityPath = AssetPathManager.ToAssetPath(assetPrefabsPath);
            
            _cloudAssetGUIDs = AssetDatabase.FindAssets("t:model", new [] {cloudAssetUnityPath});
            _prefabsGUIDs = AssetDatabase.FindAssets( "t:prefab",new [] {prefebsUnityPath});
            _combinedAssetGUIDs = _cloudAssetGUIDs.Concat(_prefabsGUIDs).ToArray();

        }
        
        /// <summary>
        /// Wires UI events to the refresh, filter and sizing methods and subscribes to Scene view
        /// GUI for placement.
        /// </summary>
        private void Setup()
        {
            ButtonSizeSlider.RegisterValueChangedCallback(OnButtonSizeChange);
            TabMenu.activeTabChanged += OnTabChange;
            SearchBar.RegisterValueChangedCallback(OnSearchQueryChange);
            RegisterCallback<WheelEvent>(OnMouseScroll);
            RefreshButton.clicked += RefreshLibrary;
            
            SceneView.duringSceneGui += OnSceneUpdate;
            // Removing before adding keeps exactly one subscription when the panel is attached
            // again after a detach removed it.
            RegisterCallback<AttachToPanelEvent>(_ => { SceneView.duringSceneGui -= OnSceneUpdate; SceneView.duringSceneGui += OnSceneUpdate; });
        }
        
        /// <summary>
        /// Buttons are removed before new ones are added so that a GUID whose asset is gone is
        /// rebuilt cleanly. The cloud fetch returns at its first await, so the filter refresh and
        /// LibraryRefreshed can run before cloud buttons exist.
        /// </summary>
        internal void RefreshLibrary()
        {
            AssetDatabase.Refresh();
            GetGuids();
            RemovalOfDeletedDataAssets();
            AdditionOfNewAssets();
            RefreshAssetSearch();
            RefreshFilters();
            // Converts the slider value to the 0-based fraction the buttons take, for example 50
            // becomes 0.5.
            OnButtonSizeChange(ButtonSizeSlider.value / 100);
            LibraryRefreshed?.Invoke();
        }

        #region Updating UI Elements
        
        /// <summary>
        /// A size of exactly 0 switches to a single non-wrapping column and any other value to
        /// wrapping rows. Every button then receives the size, for example 0.3 from a slider value
        /// of 30.
        /// </summary>
        private void OnButtonSizeChange(float h)
        {
            var state = h == 0f;
            if (state != _isSingleLane)
            {
                _isSingleLane = state;
                ButtonCollection.style.flexWrap = _isSingleLane ? Wrap.NoWrap : Wrap.Wrap;
                ButtonCollection.style.flexDirection = _isSingleLane ? FlexDirection.Column : FlexDirection.Row;
            }
            
            foreach (var VARIABLE in _buttons.Values)
            {
                VARIABLE.SetProgress(h);
            }
            
        }
        
        public void RemoveButtonElement(string id)
        {
            if (!_buttons.ContainsKey(id)) return;
            
            _buttons[id].RemoveFromHierarchy();
            _buttons.Remove(id);
        }
        
        /// <summary>
        /// Iterates a copy because removing from _buttons while enumerating it would throw. A
        /// button survives if its key is among the project GUIDs or the cloud ids, and at this
        /// point those ids still come from the previous fetch.
        /// </summary>
        private void RemovalOfDeletedDataAssets()
        {
            var buttons = new SerializableDictionary<string, AssetLibraryItemButton>(_buttons);

            foreach (var pair in buttons)
            {
                if (!_combinedAssetGUIDs.Contains(pair.Key))
                {
                    if (_cloudAssets.FirstOrDefault( h => h.Id == pair.Key) == null)
                    {
                        pair.Value.RemoveFromHierarchy();
                        _buttons.Remove(pair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Skips GUIDs that already have a live button and assets that do not load as a GameObject.
        /// The type is Model when the GUID came from the cloud-folder search and Prefab otherwise,
        /// and an existing entry whose asset is gone is overwritten.
        /// </summary>
        private void AdditionOfNewAssets()
        {
            foreach (var guid in _combinedAssetGUIDs)
            {
                var contains = DoesItAlreadyContain(guid);

                if (contains) continue;
                
                var asset = AssetDatabase.LoadAssetAtPath<GameObject>(AssetDatabase.GUIDToAssetPath(guid));

                if (asset != null)
                {
                    var type = AssetType.Prefab;

                    if (_prefabsGUIDs.Contains(guid))
                    {
                        type = AssetType.Prefab;
                    }
                    if (_cloudAssetGUIDs.Contains(guid))
                    {
                        type = AssetType.Model;
                    }
                    
                    var newButton = new AssetLibraryItemButton(null, this, guid, asset, type);
                    
                    if (_buttons.ContainsKey(guid))
                    {
                        _buttons[guid] = newButton;
                    }
                    else
                    {
                        _buttons.Add(guid, newButton);
                    }
                    
                    ButtonCollection.Add(newButton);
                }
            }
        }

        /// <summary>
        /// True only when an entry exists, is non-null and still resolves to an asset object;
        /// otherwise AdditionOfNewAssets builds a new button.
        /// </summary>
        private bool DoesItAlreadyContain(string guid)
        {
            return _buttons.ContainsKey(guid) && _buttons[guid] != null && _buttons[guid].GetAssetObject() != null;
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it and cannot observe its exceptions. A
        /// failed request is logged and leaves _cloudAssets and the buttons unchanged.
        /// </summary>
        private async void RefreshAssetSearch()
        {
            IProjectSession data = ProjectDatabase.ClearState();
            
            IProcessingClient request = new ApiClient(data.GetLocale(), data.GetLastError());

            string json;
            try
            {
                json = await request.ResetProcessing();
            }
            catch (Exception e)
            {
                Logger.LogNote($"Failed to serialize cloud assets: {e.Message}");
                return;
            }

            Logger.LogFlagged(json, false);
            _cloudAssets = JsonConvert.DeserializeObject<List<AssetInfo>>(json);
            
            foreach (var asset in _cloudAssets)
            {
                // Ids that already have a button are skipped, so repeated refreshes never
                // duplicate cloud buttons.
                if (_buttons.ContainsKey(asset.Id)) continue;

                const AssetType type = AssetType.CloudAsset;
                var newButton = new AssetLibraryItemButton(null, this, asset, type);

                ButtonCollection.Add(newButton);

                _buttons.Add(asset.Id, newButton);
            }
        }

        /// <summary>
        /// First syncs AssetFilter with the selected tab, then raises FilterChanged once per entry
        /// in _buttons; with no buttons nothing is raised.
        /// </summary>
        private void RefreshFilters()
        {
            RefreshTabMenuSearch();
            
            var bs = new SerializableDictionary<string, AssetLibraryItemButton>(_buttons);
            foreach (var pair in bs)
            {
                var searchTerm = SearchBar.value.ToLower();
                FilterChanged?.Invoke(AssetFilter, searchTerm);
            }
        }

        #endregion
        
        #region Button Bar Input Logic
        /// <summary>
        /// Ctrl+wheel resizes buttons in steps of 10, wheel up (negative delta) enlarging them. The
        /// event stops here only when Ctrl is held, so plain scrolling still reaches parent
        /// elements.
        /// </summary>
        private void OnMouseScroll(WheelEvent evt)
        {
            if (!evt.ctrlKey) return;

            if (evt.delta.y < 0)
            {
                ButtonSizeSlider.value += 10f;
            }
            else
            {
                ButtonSizeSlider.value -= 10f;
            }
         
            evt.StopPropagation();
        }

        #endregion

        #region Selection
        /// <summary>
        /// Does nothing without a selected live asset or while another control owns the mouse
        /// (nonzero hotControl). Clicks with Alt held pass through to Scene view navigation. Using
        /// the event keeps the Scene view from also handling the click.
        /// </summary>
        private void OnSceneUpdate(SceneView sceneView)
        {
            if (_selected == null || _selected.GetAssetObject() == null) return;
            
            Event e = Event.current;
            if (GUIUtility.hotControl != 0) return;
                 
            if(e.type == EventType.MouseDown && e.button == 1 && !e.alt)
            {
                if (_selected != null)
                {
                    _selected.ResetExpanded();
                    _selected = null;
                }

                e.Use();
            }
            if(e.type == EventType.MouseDown && e.button == 0 && !e.alt)
            {
                _assetPlacer.SpawnInScene(_selected.GetAssetObject(), e.mousePosition);
                e.Use();
            }
        }

        /// <summary>
        /// Collapses the previously selected button first; a false state clears the selection, and
        /// the path label is empty whenever no asset is selected.
        /// </summary>
        internal void SetPendingButton(AssetLibraryItemButton button, bool state)
        {
            if(_selected != null)
                _selected.ResetExpanded();

            _selected = state ? button : null;

            _placerSettings.SelectItem(_selected);
            ActivePathLabel.text = _selected != null && _selected.GetAssetObject() != null ? AssetDatabase.GetAssetPath(_selected.GetAssetObject()) : string.Empty;
        }

        #endregion
        
        /// <summary>
        /// A null asset counts as downloaded. Otherwise the asset must have a folder named after
        /// its Id in the import folder, holding at least one .foxasset file at top level.
        /// </summary>
        internal bool IsAssetDownloaded(AssetInfo asset)
        {
            if (asset == null) return true;
            
            var buildFolder = new AssetPathManager(PathProvider.GetRootPath());
            var path = AssetPathManager.ToAssetPath(AssetPathManager.NormalizeSlashes(Path.Combine(buildFolder.GetImportFolder(), asset.Id)));

            return Directory.Exists(path) && Directory.GetFiles(path, "*.foxasset",SearchOption.TopDirectoryOnly).Length > 0;
        }

        #region Tab Search
        /// <summary>
        /// Each dropdown handler sets the tab index that RefreshTabMenuSearch maps back to the same
        /// AssetFilter value.
        /// </summary>
        private void AllTabStateChanged(DropdownMenuAction obj)
        {
            FilterMenu.text = "All";
            AssetFilter = AssetType.All;
            TabMenu.selectedTabIndex = 0;
            RefreshTabMenuSearch();
        }
        private void ModelTabStateChanged(DropdownMenuAction obj)
        {
            FilterMenu.text = "Model";
            AssetFilter = AssetType.Model;
            TabMenu.selectedTabIndex = 1;
            RefreshTabMenuSearch();
        }
        private void PrefabTabStateChanged(DropdownMenuAction obj)
        {
            FilterMenu.text = "Prefab";
            AssetFilter = AssetType.Prefab;
            TabMenu.selectedTabIndex = 2;
            RefreshTabMenuSearch();
        }
        private void CloudAssetTabStateChanged(DropdownMenuAction obj)
        {
            FilterMenu.text = "CloudAsset";
            AssetFilter = AssetType.CloudAsset;
            TabMenu.selectedTabIndex = 3;
            RefreshTabMenuSearch();
        }
        
        /// <summary>
        /// Maps tab indices 0 to 3 onto the filter values; any other index throws, so a new tab
        /// needs a matching case here.
        /// </summary>
        private void RefreshTabMenuSearch()
        {
            int index = TabMenu.selectedTabIndex;
            
            var value = index switch
            {
                0 => AssetType.All,
                1 => AssetType.Model,
                2 => AssetType.Prefab,
                3 => AssetType.CloudAsset,
                _ => throw new NotImplementedException()
            };
            
            AssetFilter = value;
        }

        #endregion

        #region Events
        private void OnDestroy(DetachFromPanelEvent evt)
        {
            OnDestroy();
        }

        /// <summary>
        /// Slider values arrive in the range the UI defines and are divided by 100, for example 40
        /// becomes 0.4.
        /// </summary>
        private void OnButtonSizeChange(ChangeEvent<float> evt)
        {
            OnButtonSizeChange(evt.newValue / 100);
        }
        
        private void OnTabChange(Tab arg1, Tab arg2)
        {
            RefreshFilters();
        }
        
        /// <summary>
        /// Stores the raw text; RefreshFilters lowercases the search bar value before raising
        /// FilterChanged.
        /// </summary>
        private void OnSearchQueryChange(ChangeEvent<string> evt)
        {
            SearchText = evt.newValue;
            RefreshFilters();
        }
        #endregion
    }
    
    /// <summary>
    /// Mirrors one entry of the cloud JSON list using the snake_case field names in the attributes.
    /// Id becomes both the _buttons key and the folder name checked by IsAssetDownloaded.
    /// </summary>
    [Serializable]
    public class AssetInfo
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("description")] public string Description;
        [JsonProperty("type")] public string Type;
        [JsonProperty("asset_url")] public string AssetUrl;
        [JsonProperty("signed_asset_url")] public string SignedAssetUrl;
        [JsonProperty("thumbnail_url")] public string ThumbnailUrl;
        [JsonProperty("signed_thumbnail_url")] public string SignedThumbnailUrl;
    }
}
