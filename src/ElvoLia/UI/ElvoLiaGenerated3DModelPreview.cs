/*
 * Shows one thumbnail for a generated 3D model and lets the user select it, regenerate it, or open
 * it enlarged in a popup. The constructor stores the model id and the owning request view, wires
 * clicks and starts an async texture load. Until the texture arrives, either a stepped rotating
 * spinner or a loading container is visible. After it arrives, the image and the enlarge button
 * appear. A click on ClickArea asks the request view for a new model when no id is set; otherwise
 * it toggles selection. ClickArea's enabled state comes from the id and two flags.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEditor;
using UnityEngine.UIElements;
using Execution;
using Localization;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.UI
{
    public class ElvoLiaGenerated3DModelPreview : NimbleVisualElement
    {
        private bool _isSelected = false;
        private float _rotationAngle;
        protected override string UXML_FILE_PATH => StringTable.abf();

        private VisualElement _background => this.Q<VisualElement>(StringTable.aBe());
        private Button _container => this.Q<Button>(StringTable.aBF());
        internal VisualElement ClickArea => this.Q<VisualElement>(StringTable.abG());
        internal string CurrentModelId { 
            get {
                return _generation3DId;
            }
        }

        private VisualElement _spinner => this.Q<VisualElement>(StringTable.Ne());
        private VisualElement _loadingContainer => this.Q<VisualElement>(StringTable.abg());

        /// <summary>
        /// A null or empty id marks a placeholder: clicks become regeneration requests instead of
        /// selections.
        /// </summary>
        private string _generation3DId;
        private ElvoLiaUserRequestView controller;
        private bool addToCollectionEnabled = true;
        private bool disableInteraction = false;
        private Texture2D _texture;


        /// <summary>
        /// Good constructor for a new requested 3D model
        /// </summary>
        internal ElvoLiaGenerated3DModelPreview(string modelId, ElvoLiaEditor nfEditor, ElvoLiaUserRequestView nfUserRequestView, string modelUrl) : base(nfEditor)
        {
            _generation3DId = modelId;
            controller = nfUserRequestView;
            ClickArea.RegisterCallback<ClickEvent>(OnContainerClick);
            _container.RegisterCallback<ClickEvent>(OnModalClose);
            _container.style.display = DisplayStyle.None;
            // With a URL the spinner shows while loading. Without one the loading container shows,
            // and LoadPreviewAsync returns at once.
            _spinner.style.display = string.IsNullOrEmpty(modelUrl) ? DisplayStyle.None : DisplayStyle.Flex;
            _loadingContainer.style.display = string.IsNullOrEmpty(modelUrl) ? DisplayStyle.Flex : DisplayStyle.None;
            LoadPreviewAsync( modelUrl);
            UpdateAddToCollectionState();
        }

        protected override void OnUpdate(float deltaTime)
        {
            // Rotation advances only while the spinner is displayed.
            if (_spinner.style.display == DisplayStyle.None)
            {
                return;
            }

            if (_spinner == null) return;

            // At -180 degrees per second, a 0.1 s frame from angle 0 gives -18, and Round(-0.6) *
            // 30 = -30. The spinner therefore jumps in 30-degree steps.
            _rotationAngle += _rotationSpeed * deltaTime;
            if (_rotationAngle >= 360f)
                _rotationAngle -= 360f;

            float snappedAngle = UnityEngine.Mathf.Round(_rotationAngle / 30f) * 30f;
            _spinner.style.rotate = new StyleRotate(new Rotate(new Angle(snappedAngle, AngleUnit.Degree)));
            base.OnUpdate(deltaTime);
        }

        private float _rotationSpeed = -180f;
        private TextureLoader apiClient = new TextureLoader();

        /// <summary>
        /// Replaces the id and reloads, but leaves spinner visibility as it is. Call SetLoading to
        /// show the loading indicator.
        /// </summary>
        internal void SetModel(string generation3DId, string modelUrl)
        {
            _generation3DId = generation3DId;
            LoadPreviewAsync( modelUrl);
            UpdateAddToCollectionState();
        }

        protected internal void SetLoading(bool isLoading)
        { 
            _spinner.style.display = isLoading ? DisplayStyle.Flex : DisplayStyle.None;
            _loadingContainer.style.display = isLoading ? DisplayStyle.None : DisplayStyle.Flex;
        }

        // Function to set the model image from a URL and update the loading state
        internal async void LoadPreviewAsync(string modelUrl)
        {
            if (string.IsNullOrEmpty(modelUrl))
            {
                return;
            }

            _texture = await apiClient.LoadTextureAsync(modelUrl);

            if (_texture != null)
            {
                _spinner.style.display = DisplayStyle.None;
                _loadingContainer.style.display = DisplayStyle.None;
                SetModelBackground();

                // The enlarge button appears only once there is a texture to show enlarged.
                _container.style.display = DisplayStyle.Flex;
            }
        }

        private void SetModelBackground()
        {
            _background.style.backgroundImage = new StyleBackground(_texture);
        }

        private void SetModelBackgroundDark()
        {
            _spinner.style.display = DisplayStyle.None;
            // A 1x1 translucent dark grey texture, stretched over the background.
            Texture2D blackBackground = new Texture2D(1, 1);
            blackBackground.SetPixel(0, 0, new Color(0.15f, 0.15f, 0.15f, 0.5f));
            blackBackground.Apply();
            _background.style.backgroundImage = new StyleBackground(blackBackground);
        }

        internal void UnbindClick()
        {
            ClickArea.UnregisterCallback<ClickEvent>(OnContainerClick);
        }

        private void OnModalClose(ClickEvent evt)
        {
            // Stops the click from travelling on to ancestor elements before the popup opens.
            evt.StopPropagation();
            SetModel3DView();
        }


        /// <summary>
        /// Sets the maximum and focused view of the model
        /// </summary>
        private void SetModel3DView()
        {
            // A new 300x300 wrapper with 4-pixel padding is built on every call. The wrapper
            // ignores picking, so it does not take pointer events itself.
            VisualElement visual3dModelWrapper = new VisualElement();
            visual3dModelWrapper.AddToClassList(StringTable.aBG());
            visual3dModelWrapper.pickingMode = PickingMode.Ignore;
            visual3dModelWrapper.style.width = 300;
            visual3dModelWrapper.style.height = 300;
            visual3dModelWrapper.style.paddingBottom = 4;
            visual3dModelWrapper.style.paddingTop = 4;
            visual3dModelWrapper.style.paddingRight = 4;
            visual3dModelWrapper.style.paddingLeft = 4;
            VisualElement ImageContainer = new VisualElement();
            ImageContainer.style.backgroundImage = new StyleBackground(_texture);
            ImageContainer.style.flexGrow = 1;
            visual3dModelWrapper.Add(ImageContainer);
            _elvoLiaEditor._popupWrapper.Display(visual3dModelWrapper, StringTable.Ep(), StringTable.aBg());
        }

        private void OnContainerClick(ClickEvent evt)
        {
            // Order matters. With no controller or with locked input, nothing happens. A
            // placeholder continues only if RefreshPreviewState returns true, and then requests
            // regeneration instead of selecting.
            if (controller == null || controller.IsInputLocked())
                return;

            if (string.IsNullOrEmpty(this.CurrentModelId) && !controller.RefreshPreviewState())
            {
                return;
            }

            if (string.IsNullOrEmpty(this.CurrentModelId))
            {
                // Try to generate new version of this model
                Logger.LogStatus(StringTable.abH(), 1);

                controller.TryGenerateNewModel();
                return;
            }

            SelectModel(evt);
        }

        private void SelectModel(ClickEvent evt)
        {
            // Toggle. A second click deselects and passes StringTable.o() as the choice in place
            // of the id.
            _isSelected = !_isSelected;
            controller.SetCurrentChoice(_isSelected ? _generation3DId : StringTable.o());
            controller.RefreshOptionStates();
        }

        /// <summary>
        /// This only sets selection state and swaps the selected/unselected style
        /// classes; it does not touch the spinner.
        /// </summary>
        internal void SetSelected(bool isSelected)
        {
            // Unlike SelectModel, this does not call back into the controller.
            _isSelected = isSelected;

            if (isSelected)
            {
                ClickArea.RemoveFromClassList(StringTable.aBH());
                ClickArea.AddToClassList(StringTable.aBh());
            }
            else
            {
                ClickArea.RemoveFromClassList(StringTable.aBh());
                ClickArea.AddToClassList(StringTable.aBH());
            }
        }

        internal void SetEnabledState(bool enabledAdd)
        {
            addToCollectionEnabled = enabledAdd;
            UpdateAddToCollectionState();
        }

        internal void SetBusy(bool isFree)
        {
            // Stored as passed, so true disables interaction.
            disableInteraction = isFree;
            UpdateAddToCollectionState();
        }

        private void UpdateAddToCollectionState()
        {
            // A preview with an id is never disabled here. Without an id, addToCollectionEnabled
            // true with disableInteraction false keeps it enabled. If either flag blocks, it is
            // disabled and gets abI when busy, otherwise abh.
            bool isDisabled = string.IsNullOrEmpty(_generation3DId) && (!addToCollectionEnabled || disableInteraction);
            ClickArea.SetEnabled(!isDisabled);
            // Both state classes are cleared first, so at most one is applied.
            ClickArea.RemoveFromClassList(StringTable.abh());
            ClickArea.RemoveFromClassList(StringTable.abI());
            if (!isDisabled)
            {
                return;
            }
            
            
            ClickArea.AddToClassList(disableInteraction ? StringTable.abI() : StringTable.abh());
        }
    }
}
