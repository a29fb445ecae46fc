/*
 * Manages a drop area that takes GameObjects and script asset paths and shows each as a removable
 * chip in a wrapping row, with a "Clear all" button. A drop passes through OnItemDragAndDropped to
 * GetObjDragAndDrop, which records the reference and returns a lookup result, then to
 * TryAddNewRefElement. That step creates a chip, highlights an existing one or refuses past the
 * limit of 20. A new chip then gets closures for removing and inspecting it. The reference list
 * and the chip list are kept parallel, so an index into one addresses the other.
 */
using System.Collections.Generic;
using System.IO;
using App.AssetPaths;
using ElvoLia.Editor;
using ElvoLia.Tickets;
using ElvoLia.UI;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;

namespace ElvoLia.UI
{
    /// <summary>
    /// Just manages the top area where you can drag and drop elements for resolving against.
    /// </summary>
    public class DragAndDropWrapper
    {
        private ElvoLiaEditor nimbleEditor;
        private VisualElement rootElement;
        private VisualElement scrollView;
        private Button clearAll;
        /// <summary>
        /// Typed for GameObjects, but ItemReceived delivers object, and the handler also accepts
        /// string asset paths.
        /// </summary>
        private DragNDrop<GameObject> dndSpace;

        private VisualElement Container => this.rootElement.Q<VisualElement>(EditorGUIDs.dragAndDropReferenceId);
        private VisualElement DragAndDropArea => this.rootElement.Q<VisualElement>(EditorGUIDs.dragAndDropSceneId);
        private Button ClearAllVisualElement => this.rootElement.Q<Button>(EditorGUIDs.clearAllRefId);
        
        internal List<TicketReference> GetTicketReferences => new List<TicketReference>(references);    // returning copy intentionally
        private List<TicketReference> references = new List<TicketReference>();
        /// <summary>
        /// Entry i here is the chip for references[i]: both lists gain an entry in the same drop,
        /// and each removal takes from both.
        /// </summary>
        private List<ReferenceElement> referencesUIElements = new List<ReferenceElement>();

        public DragAndDropWrapper(ElvoLiaEditor nimbleEditor, VisualElement root)
        {
            this.rootElement = root;
            
            this.scrollView = new VisualElement();
            this.scrollView.name = "referenceSpace";
            this.scrollView.style.marginLeft = 12;
            this.scrollView.style.marginRight = 12;
            this.scrollView.style.marginBottom = 8;
            
            // Putting the row first places the chips ahead of the container's other children.
            this.Container.Insert(0, this.scrollView);
            
            this.scrollView.style.flexWrap = Wrap.Wrap;
            this.scrollView.style.flexDirection = FlexDirection.Row;
            
            this.clearAll = new Button();
            clearAll.AddToClassList("const-clearAll");
            
            clearAll.style.borderBottomLeftRadius = 13;
            clearAll.style.borderBottomRightRadius = 13;
            clearAll.style.borderTopLeftRadius = 13;
            clearAll.style.borderTopRightRadius = 13;
            
            clearAll.style.height = 26;
            clearAll.style.marginTop = 3;
            clearAll.style.marginBottom = 2;
            clearAll.style.paddingRight = 10;
            clearAll.style.paddingRight = 10;
            
            clearAll.text = "Clear all";
            clearAll.clicked += ClearAllReferences;
            // clearAll is itself a child of the row, which is why RefreshUIState treats one child
            // as empty.
            this.scrollView.Add(clearAll);
            
            // This separate button only flashes the drop area's hover style; see OnClearAllDrag.
            this.ClearAllVisualElement.clicked += this.OnClearAllDrag;
            // Each geometry change passes the row's resolved height to the editor.
            this.scrollView.RegisterCallback<GeometryChangedEvent>(this.OnContainerResized);
            
            // Drag and Drop 
            this.dndSpace = new DragNDrop<GameObject>(this.DragAndDropArea, rootElement);
            this.dndSpace.ItemReceived += this.OnItemDragAndDropped;
            
            this.nimbleEditor = nimbleEditor;
            
            this.RefreshUIState();
        }

        private void TryAddGameObjectToDnDContainer(ReferenceElement elem, GameObject obj)
        {
            void OnClick()
            {
                // Matches by object, removes the chip from both the list and the row, then hides
                // "Clear all" if no chips remain.
                this.references.RemoveAll(x => x.gameObject == obj);
                this.referencesUIElements.Remove(elem);
                this.scrollView.Remove(elem);
                this.RefreshUIState();
                this.EvaluateOnClear();
            }

            void InspectMe()
            {
                Selection.activeObject = obj;
                PageNavigator.SetEditorProperty(obj);
            }
            

            elem.Setup(obj.name, GlobalState.Text17, OnClick, InspectMe);
        }

        private void TryAddScriptReference(ReferenceElement elem, string assetPath)
        {
            string droppedPath = assetPath;
            void OnClick()
            {
                this.references.RemoveAll(x => x.scriptPath == droppedPath);
                this.referencesUIElements.Remove(elem);
                this.scrollView.Remove(elem);
                this.RefreshUIState();
                this.EvaluateOnClear();
            }
            
            // Slashes are normalised before the file name is taken and the script is loaded. The
            // closure below reads this normalised path, but removal compares against the path as
            // dropped, kept in its own variable because in C# the capture is of the variable, so
            // a closure over assetPath would see the normalised value.
            assetPath = AssetPathManager.NormalizeSlashes(assetPath);
            string fileName = Path.GetFileName(assetPath);
            
            void InspectMe()
            {
                // The script is loaded at click time from the normalised path, and a null result
                // does nothing.
                MonoScript asset = AssetDatabase.LoadAssetAtPath<MonoScript>(assetPath);
                if (asset != null)
                {
                    Selection.activeObject = asset;
                    UnityObjectHelper.Validate(asset);
                }
            }
            
            elem.Setup(fileName, GlobalState.Text18, OnClick, InspectMe);
        }

        private void OnClearAllDrag()
        {
            this.DragAndDropArea.AddToClassList("scene-stripes-hover");
            this.DragAndDropArea.RemoveFromClassList("scene-stripes");
            // Swaps to the hover stripes and, after 750 ms, RestoreDragAndDrop swaps back.
            this.DragAndDropArea.schedule.Execute(this.RestoreDragAndDrop).StartingIn(750);
        }

        /// <summary>
        /// There are three outcomes. -9999 (limit reached) returns false with no element. -1 (new
        /// entry) inserts a chip and returns true. An index of 0 or more returns false with the
        /// existing chip, whose label gets the info text.
        /// </summary>
        private bool TryAddNewRefElement(int objIndexer, out ReferenceElement element)
        {
            EvaluateOnClear();
            
            element = null;

            if (objIndexer == -9999)
            {
                return false;
            }
            
            if (objIndexer == -1)
            {
                var newLabel = new ReferenceElement();
                TicketProcessing.Logger.LogFlagged(EditorGUIDs.dragAndDropLabel, false);
                // New chips go in at the front, so clearAll stays last, while the list appends so
                // it stays aligned with references.
                this.scrollView.Insert(0, newLabel);
                this.referencesUIElements.Add(newLabel);
                element = newLabel;
                RefreshUIState();
            }
            else
            {
                element = referencesUIElements[objIndexer];
                PageNavigator.ApplyInfoText(element.Q<VisualElement>(EditorGUIDs.refLabel));
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Checks if object reference already exists in cache.
        /// </summary>
        /// <param name="obj">object to verify</param>
        /// <returns>returns inforation if the references are visible and where to end reference list scroll view</returns>
        private int GetObjDragAndDrop(GameObject obj)
        {
            // The limit is checked before the duplicate search. At 20 references, any drop returns
            // -9999, even one already present, so nothing is added or highlighted.
            if (this.references.Count >= 20)
            {
                return -9999;
            }

            // The index is taken before appending, so a new entry yields -1 even though it now
            // sits at the end.
            int index = this.references.FindIndex(e => e.gameObject == obj);

            if (index == -1)
            {
                this.references.Add(new TicketReference(obj));
            }

            return index;
        }
        
        private int GetObjDragAndDrop(string scriptObjAssetPath)
        {
            if (this.references.Count >= 20)
            {
                return -9999;
            }
            
            // The path is compared as dropped, without normalising, which matches the comparison
            // in the chip's removal closure.
            int index = this.references.FindIndex(e => e.scriptPath == scriptObjAssetPath);

            if (index == -1)
            {
                this.references.Add(new TicketReference(scriptObjAssetPath));
            }

            return index;
        }

        private void EvaluateOnClear()
        {
        }

        private void RefreshUIState()
        {
            // A count of 1 means only clearAll is present, so the button hides with no chips.
            this.clearAll.style.display = this.scrollView.childCount <= 1 ? DisplayStyle.None : DisplayStyle.Flex;
        }

        internal void ClearAllReferences()
        {
            this.referencesUIElements.Clear();

            // A snapshot of the children, so removals don't change the sequence being walked.
            List<VisualElement> visualElements = new List<VisualElement>(this.scrollView.Children());
            foreach (VisualElement item in visualElements)
            {
                // clearAll stays in the row so RefreshUIState can keep counting it as the one
                // permanent child.
                if (item == this.clearAll) 
                    continue;
                
                this.scrollView.Remove(item);
            }
            
            this.references.Clear();
            this.RefreshUIState();
        }

        private void OnContainerResized(GeometryChangedEvent evt)
        {
            nimbleEditor.IncreaseTextBoxMaxHeight(this.scrollView.resolvedStyle.height);
        }

        private void OnItemDragAndDropped(object item)
        {
            // Items that are neither a GameObject nor a string are ignored.
            if (item is GameObject obj)
            {
                this.OnGameObjectDropped(obj);
                return;
            }

            if (item is string assetPath)
            {
                this.OnScriptDropped(assetPath);
                return;
            }
        }
        
        private void OnScriptDropped(string objs)
        {
            int index = GetObjDragAndDrop(objs);
            if (this.TryAddNewRefElement(index, out ReferenceElement element))
            {
                this.TryAddScriptReference(element, objs);
            }
        }

        private void OnGameObjectDropped(GameObject obj)
        {
            int index = GetObjDragAndDrop(obj);
            if (this.TryAddNewRefElement(index, out ReferenceElement element))
            {
                this.TryAddGameObjectToDnDContainer(element, obj);
            }
        }
        
        private void RestoreDragAndDrop()
        {
            this.DragAndDropArea.RemoveFromClassList("scene-stripes-hover");
            this.DragAndDropArea.AddToClassList("scene-stripes");
        }
    }
}
