/*
 * Shows one generated model choice as a tile: a spinning placeholder image until a thumbnail
 * loads, then the thumbnail plus a button that opens it enlarged in a popup. The constructor wires
 * both click handlers and starts the load. Clicking the tile toggles a local selected flag and
 * reports the download URL, or an empty string, to the owning request view. SetSelected only swaps
 * the selected and unselected style classes, and UnregisterToggle detaches the tile's click
 * handler. OnUpdate drives the spin each frame while the placeholder image stays visible.
 */
using System;
using Execution;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ElvoLia3DModelPreview: NimbleVisualElement
    {
        protected override string UXML_FILE_PATH => PathUtils.P3DModelUIPath;
        
        /// <summary>
        /// Each of these properties runs a fresh query on every access, so it resolves against
        /// whatever the loaded UXML contains at that moment.
        /// </summary>
        private VisualElement modalContainer => this.Q(Paths3DModel.ModalContainerName);
        
        private Button _downloadModelButton => this.Q<Button>(Paths3DModel.DownloadModelName);
        internal VisualElement GetToggleTarget() => this.Q(Paths3DModel.ViewModelContainerName);
        VisualElement previewImage => this.Q(Paths3DModel.ModelViewName);

        private bool _isSelected;

        ElvoLiaUserRequestView _userRequestView;

        string _downloadUrl;
        
        Texture2D _texture;

        private float _rotationAngle;

        internal ElvoLia3DModelPreview(string downloadUrl, ElvoLiaEditor elvoLiaEditor, ElvoLiaUserRequestView userRequestView, string thumbnailUrl) : base(elvoLiaEditor)
        {
            _downloadUrl = downloadUrl;
            _userRequestView = userRequestView;
            
            // Clicks on the toggle target flip the selection through SelectAsset; the download
            // button stays hidden until a thumbnail texture has loaded.
            GetToggleTarget().RegisterCallback<ClickEvent>(SelectAsset);
            _downloadModelButton.RegisterCallback<ClickEvent>(OnDownloadModelButtonClicked);
            _downloadModelButton.style.display = DisplayStyle.None;
            
            // LoadPreview is async void, so the constructor returns before the texture arrives and
            // the tile first shows the spinning placeholder.
            LoadPreview(thumbnailUrl);
        }
        
        /// <summary>
        /// Degrees per second; the value is negative, so the accumulated angle decreases each
        /// frame.
        /// </summary>
        private float _rotationSpeed = -180f;
        private TextureLoader _textureLoader = new TextureLoader();

        protected override void OnUpdate(float deltaTime)
        {
            // Spinning stops once LoadPreview hides the placeholder image.
            if (previewImage.style.display == DisplayStyle.None)
            {
                return;
            }

            if(previewImage == null)
            {
                return;
            }
            
            _rotationAngle += _rotationSpeed * deltaTime;  

            if (_rotationAngle >= 360f)
            {
                _rotationAngle -= 360f;
            }

            // The angle is snapped to whole 30 degree steps, so the image jumps like a spinner
            // instead of turning smoothly: after 0.1 s the angle is -18, and -18 / 30 = -0.6
            // rounds to -1, giving -30 degrees.
            float snappedAngle = Mathf.Round(_rotationAngle / 30f) * 30f;
            previewImage.style.rotate = new StyleRotate(new Rotate(new Angle(snappedAngle, AngleUnit.Degree)));
            
            base.OnUpdate(deltaTime);
        }
        
        internal async void LoadPreview(string thumbnailUrl)
        {
            // A null or empty URL leaves the placeholder spinning and the download button hidden;
            // so does a load that yields a null texture.
            if (!string.IsNullOrEmpty(thumbnailUrl))
            {
                _texture = await _textureLoader.LoadTextureAsync(thumbnailUrl);
                if (_texture != null)
                {
                    previewImage.style.display = DisplayStyle.None;
                    LoadAssetIntoModal();
                    _downloadModelButton.style.display = DisplayStyle.Flex;
                }
            }
        }

        #region Preview Elements

        void EnlargeThumbnail()
        {
            // Builds a 300 by 300 box with 4 px padding whose single child fills it with the
            // loaded texture, then hands it to the editor's popup wrapper.
            VisualElement container = new VisualElement();

            container.AddToClassList(Paths3DModel.ModalHoverName);
            // Ignoring picking keeps the enlarged view from capturing pointer events.
            container.pickingMode = PickingMode.Ignore;
            container.style.width = 300;
            container.style.height = 300;
            container.style.paddingBottom = 4;
            container.style.paddingTop = 4;
            container.style.paddingRight = 4;
            container.style.paddingLeft = 4;
            
            VisualElement image = new VisualElement();
            image.style.backgroundImage = new StyleBackground(_texture);
            image.style.flexGrow = 1;
            container.Add(image);
            
            _elvoLiaEditor._popupWrapper.Display(container, PathUtils.VisualElementName, PathUtils.P3DModelPreviewName);
        }

        /// <summary>
        /// Only swaps style classes and sets _isSelected; unlike a click, it does not notify the
        /// request view.
        /// </summary>
        internal void SetSelected(bool active)
        {
            _isSelected = active;

            if (_isSelected)
            {
                GetToggleTarget().RemoveFromClassList(Paths3DModel.ModelViewUnSelectName);
                GetToggleTarget().AddToClassList(Paths3DModel.ModelViewSelectName);
            }
            else
            {
                GetToggleTarget().RemoveFromClassList(Paths3DModel.ModelViewSelectName);
                GetToggleTarget().AddToClassList(Paths3DModel.ModelViewUnSelectName);
            }
        }

        private void LoadAssetIntoModal()
        {
            modalContainer.style.backgroundImage = new StyleBackground(_texture);
        }
        
        /// <summary>
        /// Replaces the modal background with a 1 by 1 semi-transparent dark texture and hides the
        /// spinning image; Apply uploads the pixel set by SetPixel so the texture shows it.
        /// </summary>
        void LoadPlaceHolderThumbnail()
        {
            previewImage.style.display = DisplayStyle.None;
            Texture2D placeholderTexture = new Texture2D(1, 1);
            placeholderTexture.SetPixel(0, 0, new Color(0.15f, 0.15f, 0.15f, 0.5f));
            placeholderTexture.Apply();

            modalContainer.style.backgroundImage = new StyleBackground(placeholderTexture);
        }

        internal void UnregisterToggle()
        {
            GetToggleTarget().UnregisterCallback<ClickEvent>(SelectAsset);
        }

        #endregion

        /// <summary>
        /// Each click inverts the selection: selecting reports this tile's download URL as the
        /// current choice, deselecting reports an empty string, and the view then refreshes its
        /// options.
        /// </summary>
        void SelectAsset(ClickEvent evt)
        {
            _isSelected = !_isSelected;
            _userRequestView.SetCurrentChoice(_isSelected ? _downloadUrl : NFStatics.EmptyString);
            _userRequestView.RefreshOptionStates();
        }
        
        void OnDownloadModelButtonClicked(ClickEvent evt)
        {
            // Stops the click from bubbling to ancestor click handlers before opening the enlarged
            // thumbnail.
            evt.StopPropagation();
            EnlargeThumbnail();
        }
    }
}
