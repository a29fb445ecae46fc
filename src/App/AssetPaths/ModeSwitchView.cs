/*
 * Switches the shared ElvoLiaEditor between CreateMode and ChatMode through two focusable regions
 * of a UI Toolkit tree. Focusing the top region sets CreateMode and focusing the bottom one sets
 * ChatMode. After each change, _update shows the child elements and label text for that mode.
 * Hover adds and removes a style class on each region. The submit button reveals one element on
 * click and hides it again when it loses focus.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEditor;
using UnityEngine.UIElements;
using ElvoLia.UI;
using Localization;
using Logger = TicketProcessing.Logger;


namespace App.AssetPaths
{
    internal class ModeSwitchView
    {
        /// <summary>
        /// Root of the subtree. Every element property below runs a fresh query on it at each
        /// access, so nothing is cached.
        /// </summary>
        private VisualElement _node;

        /// <summary>
        /// These two search inside _top and _bottom with the same name, not in the root.
        /// </summary>
        private VisualElement _nodeTop => _top.Q(StringTable.NQ());
        private VisualElement _nodeBottom => _bottom.Q(StringTable.NQ());
        private VisualElement _top => _node.Q(StringTable.No());
        private VisualElement _bottom => _node.Q(StringTable.NP());
        private VisualElement _onlyMode => _node.Q(StringTable.Np());

        private Label _label => _node.Q<Label>(StringTable.Nq());

        private VisualElement _topNode => _node.Q(StringTable.NR());

        private VisualElement _bottomNode => _node.Q(StringTable.Nr());

        private Button _submitButton => _node.Q<Button>(StringTable.NS());

        private ElvoLiaEditor _elvoLiaEditor;
        
        /// <summary>
        /// _node and the editor must be set before SetupEvents, because its registrations and its
        /// first _update reach them through the query properties.
        /// </summary>
        internal ModeSwitchView(VisualElement node, ElvoLiaEditor elvoLiaEditor)
        {
            _node = node;
            _elvoLiaEditor = elvoLiaEditor;
            
            SetupEvents();
            _submitButton.clicked += OnSubmitButtonClicked;
        }
        
        private void SetupEvents()
        {
            _top.RegisterCallback<PointerOverEvent>(_topPointerOver);
            _bottom.RegisterCallback<PointerOverEvent>(_bottomPointerOver);
            _top.RegisterCallback<PointerLeaveEvent>(_topPointerLeave);
            _bottom.RegisterCallback<PointerLeaveEvent>(_bottomPointerLeave);
            _submitButton.RegisterCallback<FocusOutEvent>(_topOnFocusOut);
            
            // Without focusable set, FocusInEvent never reaches the mode handlers.
            _top.focusable = true;
            _bottom.focusable = true;
            _top.RegisterCallback<FocusInEvent>(_topOnFocus);
            _bottom.RegisterCallback<FocusInEvent>(_bottomOnFocus);

            // Brings the view in line with the editor's current mode before any input arrives.
            _update();
        }
        private void _update()
        {
            // ChatMode shows _nodeBottom and _topNode, and CreateMode shows _nodeTop and
            // _bottomNode. Any other mode hides all four.
            _nodeBottom.style.display = _elvoLiaEditor.mode == NimbleEditorMode.ChatMode ? DisplayStyle.Flex : DisplayStyle.None;
            _nodeTop.style.display = _elvoLiaEditor.mode == NimbleEditorMode.CreateMode ? DisplayStyle.Flex : DisplayStyle.None;
            _topNode.style.display = _elvoLiaEditor.mode == NimbleEditorMode.ChatMode ? DisplayStyle.Flex : DisplayStyle.None;
            _bottomNode.style.display = _elvoLiaEditor.mode == NimbleEditorMode.CreateMode ? DisplayStyle.Flex : DisplayStyle.None;
            
            switch (_elvoLiaEditor.mode)
            {
                case NimbleEditorMode.CreateMode:
                    _label.text = StringTable.De();
                    break;
                case NimbleEditorMode.ChatMode:
                    _label.text = StringTable.DF();
                    break;
                // For an unknown mode the label keeps its previous text and only a note is logged.
                default:
                    Logger.LogNote(StringTable.Ns());
                    break;
            }
        }
        
        private void OnSubmitButtonClicked()
        {
            // Shown on each click, and hidden by OnSubmitButtonFocused once the submit button
            // loses focus.
            _onlyMode.style.display = DisplayStyle.Flex;
        }

        private void OnSubmitButtonFocused() 
        {
            _onlyMode.style.display = DisplayStyle.None;
        }

        private void _topPointerOver(PointerOverEvent evt)
        {
            _top.AddToClassList(StringTable.NT());
        }
        
        private void _bottomPointerOver(PointerOverEvent evt)
        {
            _bottom.AddToClassList(StringTable.NT());
        }

        private void _topPointerLeave(PointerLeaveEvent evt)
        {
            _top.RemoveFromClassList(StringTable.NT());
        }
        
        private void _bottomPointerLeave(PointerLeaveEvent evt)
        {
            _bottom.RemoveFromClassList(StringTable.NT());
        }

        private void _topOnFocusOut(FocusOutEvent evt)
        {
            OnSubmitButtonFocused();
        }

        private void _topOnFocus(FocusInEvent evt)
        {
            // The mode is written to the shared editor first, so _update reads the new value.
            _elvoLiaEditor.mode = NimbleEditorMode.CreateMode;
            _update();
        }
        
        private void _bottomOnFocus(FocusInEvent evt)
        {
            _elvoLiaEditor.mode = NimbleEditorMode.ChatMode;
            _update();
        }
    }
}
