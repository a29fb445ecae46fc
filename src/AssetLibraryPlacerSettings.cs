/*
 * Drives an editor side panel that shows and edits per-asset placement settings (random rotation
 * and scale ranges, surface-normal alignment) for the selected library item, along with its name,
 * size, vertex count and a preview image. SelectItem is the entry point: it first writes the
 * previous item's working copy back to AssetLibraryData and clears the panel, then loads the new
 * item's settings into modelData and fills the fields. Field callbacks write straight into
 * modelData, which reaches the store only through CommitChanges or the next SelectItem. The two
 * UpdateExpandedState overloads handle separate visibility concerns: the parameterless one sets
 * the range boxes from modelData and the edit flags, and the bool one sets the icon state from
 * _expanded.
 */
using System;
using System.Threading.Tasks;
using ElvoLia.UI;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using ElvoLia;

public class AssetLibraryPlacerSettings
{
    /// <summary>
    /// Persistent store of per-asset placer settings. It is read when an item is selected and
    /// written back on commit or reselection.
    /// </summary>
    private readonly AssetLibraryData _assetLibraryData;
    private AssetLibraryContainer _assetLibraryContainer;
    /// <summary>
    /// _editScale and _editRotation record that the user asked to open a range box. They are
    /// cleared when the matching random option is switched off.
    /// </summary>
    private bool _editScale;
    private bool _editRotation;
    /// <summary>
    /// The currently selected library item, or null after SelectItem(null). The name and focus
    /// handlers call through it directly, so they expect an item to be selected.
    /// </summary>
    private AssetLibraryItemButton _placePanel;
    /// <summary>
    /// Chooses between the constant and random rotation icon states. It starts false, so the
    /// constructor shows the constant rotation button and hides the icon and the constant scale
    /// toggle.
    /// </summary>
    private bool _expanded;

    /// <summary>
    /// Root of the panel. Every element property below queries it by name on each access, so those
    /// names must match elements under this root.
    /// </summary>
    private VisualElement _visualElement;


    internal AssetLibraryPlacerSettings(VisualElement panel, AssetLibraryData assetLibraryData,
        AssetLibraryContainer assetLibraryContainer, bool isVisible)
    {
        _visualElement = panel;
        _assetLibraryData = assetLibraryData;
        _assetLibraryContainer = assetLibraryContainer;
        UpdateExpandedState(_expanded);
        RegisterButtonCallbacks();
    }

    private VisualElement randomRotationIcon =>   _visualElement.Q<VisualElement>("randomRotationIcon");
    private TextField _modelNameField =>  _visualElement.Q<TextField>("_modelNameField");
    private Toggle _useRandomRotation =>  _visualElement.Q<Toggle>("_useRandomRotation");
    private Toggle _useRandomScale =>  _visualElement.Q<Toggle>("_useRandomScale");
    private Toggle _alignToSurfaceNormal =>  _visualElement.Q<Toggle>("_alignToSurfaceNormal");
    private VisualElement _imageRenderer =>  _visualElement.Q<VisualElement>("_imageRenderer");
    private Button _rotationConstantButton =>  _visualElement.Q<Button>("_rotationConstantButton");
    private Button _rotationToggle =>  _visualElement.Q<Button>("_rotationToggle");
    private Button _constantScaleToggle =>  _visualElement.Q<Button>("_constantScaleToggle");
    private Button _scaleToggle =>  _visualElement.Q<Button>("_scaleToggle");
    private VisualElement _rotationPropertyBox =>  _visualElement.Q<VisualElement>("_rotationPropertyBox");
    private FloatField _minScaleField =>  _visualElement.Q<FloatField>("_minScaleField");
    private FloatField _maxScaleField =>  _visualElement.Q<FloatField>("_maxScaleField");
    private VisualElement _scalePropertyBox =>  _visualElement.Q<VisualElement>("_scalePropertyBox");
    private Vector3Field _minRotationField =>  _visualElement.Q<Vector3Field>("_minRotationField");
    private Vector3Field _maxRotationField =>  _visualElement.Q<Vector3Field>("_maxRotationField");
    private Label _sizeLabel =>  _visualElement.Q<Label>("_sizeLabel");
    private Label _vertexLabel =>  _visualElement.Q<Label>("_vertexLabel");

    private readonly ModelDataGetter _dataGetter = new ModelDataGetter();
    /// <summary>
    /// Working copy of the selected asset's settings. Edits land here and are saved only by
    /// CommitChanges or by the ResetState call at the start of the next SelectItem.
    /// </summary>
    private AssetPlacerSettingsData modelData;

    /// <summary>
    /// Loads the stored settings for item into modelData and mirrors them into the fields. The
    /// range fields use SetValueWithoutNotify, but the toggles are assigned through value. That
    /// raises their change callbacks when the value differs, which write the same value back and
    /// may clear an edit flag before the final refresh.
    /// </summary>
    private void OnImportScaleButtonClicked(GameObject item)
    {
        modelData = _assetLibraryData.GetPlacerSettings(item);

        _minRotationField.SetValueWithoutNotify(modelData.rotationMin);
        _maxRotationField.SetValueWithoutNotify(modelData.rotationMax);

        _minScaleField.SetValueWithoutNotify(modelData.scaleMin);
        _maxScaleField.SetValueWithoutNotify(modelData.scaleMax);

        _useRandomRotation.value = modelData._useRandomRotation;
        _useRandomScale.value = modelData._userRandomScale;
        _alignToSurfaceNormal.value = modelData._alignToSurfaceNormal;
        UpdateExpandedState();
    }

    private void RegisterButtonCallbacks()
    {
        _rotationToggle.clicked += OnImportRandomRotationButtonClicked;
        _scaleToggle.clicked += OnImportScaleButtonClicked;
        _rotationConstantButton.clicked += OnImportRotationConstantClicked;
        _constantScaleToggle.clicked += OnImportScaleConstantClicked;
        _modelNameField.RegisterCallback<ChangeEvent<string>>(OnModelNameChanged);
        _modelNameField.RegisterCallback<FocusOutEvent>(OnModelNameDisFocus);
        _useRandomRotation.RegisterValueChangedCallback(OnUseRandomRotationChanged);
        _useRandomScale.RegisterValueChangedCallback(OnUseRandomScaleChanged);
        _alignToSurfaceNormal.RegisterValueChangedCallback(OnAlignToSurfaceNormalChanged);
        _minRotationField.RegisterValueChangedCallback(OnMinRotationChanged);
        _maxRotationField.RegisterValueChangedCallback(OnMaxRotationChanged);
        _minScaleField.RegisterValueChangedCallback(OnMinScaleChanged);
        _maxScaleField.RegisterValueChangedCallback(OnMaxScaleChanged);
    }


    /// <summary>
    /// RenameAsset takes a new file name rather than a full path. SaveAssets then writes the change
    /// to disk.
    /// </summary>
    private void RenameNamedGameObjectAsset(string newName, GameObject gameObject)
    {
        string assetPath = AssetDatabase.GetAssetPath(gameObject);

        AssetDatabase.RenameAsset(assetPath, newName);
        AssetDatabase.SaveAssets();
    }

    private void OnImportRandomRotationButtonClicked()
    {
        _editRotation = !_editRotation;
        UpdateExpandedState();
    }

    private void OnImportScaleButtonClicked()
    {
        _editScale = !_editScale;
        UpdateExpandedState();
    }

    /// <summary>
    /// A range box shows when the user opened it, or when its random option is on and
    /// HasCustomScale/HasCustomRotation reports stored values. The open buttons show only while
    /// their random option is on. Example: with random scale on, no custom scale and _editScale
    /// false, the scale box stays hidden until its button is pressed.
    /// </summary>
    private void UpdateExpandedState()
    {
        _scalePropertyBox.style.display = _editScale || (modelData._userRandomScale && modelData.HasCustomScale())
            ? DisplayStyle.Flex
            : DisplayStyle.None;
        _rotationPropertyBox.style.display = _editRotation || (modelData._useRandomRotation && modelData.HasCustomRotation())
            ? DisplayStyle.Flex
            : DisplayStyle.None;
        _rotationToggle.style.display = modelData._useRandomRotation ? DisplayStyle.Flex : DisplayStyle.None;
        _scaleToggle.style.display = modelData._userRandomScale ? DisplayStyle.Flex : DisplayStyle.None;
    }

    private void OnImportRotationConstantClicked()
    {
        _expanded = true;
        UpdateExpandedState(_expanded);
    }

    private void OnImportScaleConstantClicked()
    {
        _expanded = false;
        UpdateExpandedState(_expanded);
    }

    /// <summary>
    /// Does not read modelData. True shows the random rotation icon and the constant scale toggle
    /// and hides the constant rotation button; false does the reverse.
    /// </summary>
    private void UpdateExpandedState(bool expanded)
    {
        randomRotationIcon.style.display = expanded ? DisplayStyle.Flex : DisplayStyle.None;
        _rotationConstantButton.style.display = expanded ? DisplayStyle.None : DisplayStyle.Flex;
        _constantScaleToggle.style.display = expanded ? DisplayStyle.Flex : DisplayStyle.None;
    }

    internal void SelectItem(AssetLibraryItemButton placePanel)
    {
        // This must run before _placePanel is replaced, so the previous item's modelData is saved
        // against that item and not the new one.
        ResetState();

        _placePanel = placePanel;
        if (_placePanel == null)
        {
            // With no selection the panel stays in the cleared state left by ResetState.
            return;
        }

        OnImportScaleButtonClicked(placePanel.GetAssetObject());


        _modelNameField.SetValueWithoutNotify(_placePanel.GetAssetObject().name);
        _sizeLabel.text = _dataGetter.GetModelSize(_placePanel.GetAssetObject()).ToString("0.00");
        _vertexLabel.text = _dataGetter.GetVertexCount(_placePanel.GetAssetObject()).ToString();
        // Not awaited, so the preview appears later while the rest of the selection work
        // continues.
        SetImagePreview(_placePanel.GetAssetObject());
        // Reapplies the icon that ResetState hid, keeping it in step with _expanded.
        if (_expanded)
        {
            randomRotationIcon.style.display = DisplayStyle.Flex;
        }
    }

    /// <summary>
    /// Apart from this method, the only save path in this class is ResetState on the next
    /// selection.
    /// </summary>
    internal void CommitChanges()
    {
        if (_placePanel?.GetAssetObject() != null)
        {
            _assetLibraryData.SetPlacerSettings(_placePanel.GetAssetObject(), modelData);
        }
    }

    private void ResetState()
    {
        if (_placePanel?.GetAssetObject() != null)
        {
            _assetLibraryData.SetPlacerSettings(_placePanel.GetAssetObject(), modelData);
        }

        // Clears only the display fields. modelData is left unchanged and is replaced on the next
        // load.
        _modelNameField.SetValueWithoutNotify("");
        _sizeLabel.text = Vector2.zero.ToString();
        _vertexLabel.text = "N/A";
        _imageRenderer.style.backgroundImage = null;
        if (_expanded)
        {
            randomRotationIcon.style.display = DisplayStyle.None;
        }
    }


    /// <summary>
    /// AssetPreview builds previews asynchronously and returns null until one is ready. This method
    /// therefore polls once per yielded continuation for up to one real-time second; if no preview
    /// arrives, it leaves the background unchanged.
    /// </summary>
    private async Task SetImagePreview(UnityEngine.Object asset)
    {
        Texture2D tex = null;
        var timeout = Time.realtimeSinceStartup + 1f; // seconds
        while (tex == null && Time.realtimeSinceStartup < timeout)
        {
            tex = AssetPreview.GetAssetPreview(asset);
            if (tex == null)
            {
                await Task.Yield();
            }
        }

        if (tex != null)
        {
            // Copies the pixels into a new texture without mipmaps, so the element holds its own
            // texture rather than the one AssetPreview returned.
            var previewCopy = new Texture2D(tex.width, tex.height, tex.format, false);
            previewCopy.SetPixels(tex.GetPixels());
            previewCopy.Apply();
            _imageRenderer.style.backgroundImage = new StyleBackground(previewCopy);
        }
    }

    /// <summary>
    /// Runs for typed changes only, because programmatic updates use SetValueWithoutNotify. The
    /// item title follows the text live, while the asset itself is renamed only when focus leaves
    /// the field.
    /// </summary>
    private void OnModelNameChanged(ChangeEvent<string> evt)
    {
        _placePanel.SetTitle(evt.newValue);
    }

    private void OnModelNameDisFocus(FocusOutEvent evt)
    {
        // Empty text cancels the rename, and the else branch restores both the title and the field
        // to the asset's current name. After a successful rename the preview is requested again.
        if (!String.IsNullOrEmpty(_modelNameField.value) && _placePanel.GetAssetObject() != null)
        {
            RenameNamedGameObjectAsset(_modelNameField.value, _placePanel.GetAssetObject());
            _placePanel.SetTitle(_modelNameField.value);
            SetImagePreview(_placePanel.GetAssetObject());
        }
        else
        {
            _placePanel.SetTitle(_placePanel.GetAssetObject().name);
            _modelNameField.SetValueWithoutNotify(_placePanel.GetAssetObject().name);
        }
    }

    private void OnUseRandomRotationChanged(ChangeEvent<bool> evt)
    {
        modelData._useRandomRotation = evt.newValue;
        // Switching random rotation off also drops the open request, so the box stays closed when
        // the option is turned on again.
        if (!evt.newValue)
        {
            _editRotation = false;
        }

        UpdateExpandedState();
    }

    private void OnUseRandomScaleChanged(ChangeEvent<bool> evt)
    {
        modelData._userRandomScale = evt.newValue;
        // Same rule as rotation: turning random scale off closes the scale box and forgets the
        // request to open it.
        if (!evt.newValue)
        {
            _editScale = false;
        }

        UpdateExpandedState();
    }

    private void OnAlignToSurfaceNormalChanged(ChangeEvent<bool> evt)
    {
        modelData._alignToSurfaceNormal = evt.newValue;
    }

    /// <summary>
    /// This and the following range handlers copy values into modelData without refreshing the UI.
    /// The values are saved together with the rest of the working copy.
    /// </summary>
    private void OnMinRotationChanged(ChangeEvent<Vector3> evt)
    {
        modelData.rotationMin = evt.newValue;
    }

    private void OnMaxRotationChanged(ChangeEvent<Vector3> evt)
    {
        modelData.rotationMax = evt.newValue;
    }

    private void OnMinScaleChanged(ChangeEvent<float> evt)
    {
        modelData.scaleMin = evt.newValue;
    }

    private void OnMaxScaleChanged(ChangeEvent<float> evt)
    {
        modelData.scaleMax = evt.newValue;
    }
}
