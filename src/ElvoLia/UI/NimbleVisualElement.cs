/*
 * Base class for this UI's elements. Each instance clones the UXML tree found under the root path
 * at the subclass's UXML_FILE_PATH and connects its OnUpdate to the editor's update event. Loaded
 * tree assets are cached by path in one static dictionary that every subclass shares. The
 * subscription follows panel attach and detach, so detached elements stop getting updates.
 */
using System.Collections.Generic;
using App.AssetPaths;
using App.Config;
using TicketProcessing;
using UnityEditor;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public abstract class NimbleVisualElement : VisualElement
    {
        private static readonly Dictionary<string, VisualTreeAsset> VisualTreeCache = new(System.StringComparer.Ordinal);

        protected ElvoLiaEditor _elvoLiaEditor;

        protected abstract string UXML_FILE_PATH { get; }
        
        /// <summary>
        /// UXML_FILE_PATH is read inside the base constructor, so overrides cannot rely on anything
        /// a subclass constructor body sets.
        /// </summary>
        public NimbleVisualElement(ElvoLiaEditor elvoLiaEditor)
        {
            VisualTreeAsset visualTree = LoadVisualTree(AssetPathManager.ToAssetPath(System.IO.Path.Combine(
                PathProvider.GetRootPath(),
                GlobalState.Text37,
                UXML_FILE_PATH)));

            // The asset must load: a null tree from an empty path or a failed load throws here.
            visualTree.CloneTree(this);

            _elvoLiaEditor = elvoLiaEditor;
            
            if (_elvoLiaEditor != null)
                _elvoLiaEditor.onUpdate += OnUpdate;
            // Unsubscribes on detach; if the element is attached again, it subscribes
            // again.
            RegisterCallback<DetachFromPanelEvent>(OnDetached);
            RegisterCallback<AttachToPanelEvent>(OnAttached);
        }

        private void OnAttached(AttachToPanelEvent evt)
        {
            if (_elvoLiaEditor != null)
            {
                // Removing before adding leaves exactly one subscription, even though the
                // constructor already subscribed.
                _elvoLiaEditor.onUpdate -= OnUpdate;
                _elvoLiaEditor.onUpdate += OnUpdate;
            }
        }

        protected virtual void OnDetached(DetachFromPanelEvent evt)
        {
            if (_elvoLiaEditor != null)
                _elvoLiaEditor.onUpdate -= OnUpdate;
        }

        private static VisualTreeAsset LoadVisualTree(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            // A cached null is not returned; that path is loaded again.
            if (VisualTreeCache.TryGetValue(assetPath, out VisualTreeAsset cachedAsset) && cachedAsset != null)
            {
                return cachedAsset;
            }

            VisualTreeAsset loadedAsset = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(assetPath);
            VisualTreeCache[assetPath] = loadedAsset;
            return loadedAsset;
        }
        
        protected virtual void OnUpdate(float deltaTime)
        {
            
        }
        
        internal virtual void Initialize()
        {
            
        }

       
    }
}
