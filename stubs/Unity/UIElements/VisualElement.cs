// A stand-in for the Unity host: the UI Toolkit element tree (names, classes, stored styles, hierarchy, panels, events).
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface ITransform
    {
        Vector3 position { get; set; }
        Quaternion rotation { get; set; }
        Vector3 scale { get; set; }
    }

    public interface IPanel
    {
        VisualElement visualTree { get; }
        FocusController focusController { get; }
    }

    /// <summary>
    /// A panel that a host window puts its root element on: elements under it are attached (they
    /// get AttachToPanelEvent, can take focus and run their scheduled work).
    /// </summary>
    public sealed class Panel : IPanel
    {
        internal readonly List<VisualElement> PendingGeometry = new List<VisualElement>();

        /// <summary>A panel with a new root element (a window's rootVisualElement).</summary>
        public Panel() : this(new VisualElement())
        {
        }

        public Panel(VisualElement root)
        {
            visualTree = root;
            VisualElement.Track(this);
            root.SetPanel(this);
        }

        public VisualElement visualTree { get; }
        public FocusController focusController { get; } = new FocusController();
    }

    public class VisualElement : Focusable, ITransform
    {
        private readonly List<VisualElement> _children = new List<VisualElement>();
        private readonly List<string> _classes = new List<string>();
        private readonly InlineStyle _style = new InlineStyle();
        private IVisualElementScheduler _scheduler;
        private VisualElementStyleSheetSet _styleSheets;
        private VisualElement _parent;
        private Panel _panel;

        public VisualElement()
        {
            pickingMode = PickingMode.Position;
            visible = true;
            enabledSelf = true;
        }

        public string name { get; set; }
        public string tooltip { get; set; }
        public bool visible { get; set; }
        public PickingMode pickingMode { get; set; }

        // Styles: stored, not laid out.
        public IStyle style => _style;
        public IResolvedStyle resolvedStyle => new Resolved(this);

        public Rect layout => new Rect(0, 0, PixelsOf(_style.width), PixelsOf(_style.height));

        private static float PixelsOf(StyleLength l)
        {
            return l.keyword == StyleKeyword.Undefined && l.value.unit == LengthUnit.Pixel ? l.value.value : 0f;
        }

        private sealed class Resolved : IResolvedStyle
        {
            private readonly VisualElement _e;
            internal Resolved(VisualElement e) { _e = e; }
            public float width => PixelsOf(_e._style.width);
            public float height => PixelsOf(_e._style.height);
            public float opacity => _e._style.Has("opacity") ? _e._style.opacity.value : 1f;
            public DisplayStyle display => _e._style.display.value;
        }

        // Transform.
        private Vector3 _position;
        private Quaternion _rotation = Quaternion.identity;
        private Vector3 _scale = new Vector3(1, 1, 1);
        public ITransform transform => this;
        Vector3 ITransform.position { get => _position; set => _position = value; }
        Quaternion ITransform.rotation { get => _rotation; set => _rotation = value; }
        Vector3 ITransform.scale { get => _scale; set => _scale = value; }

        // Classes.
        public bool ClassListContains(string cls) => _classes.Contains(cls);

        public void AddToClassList(string className)
        {
            if (!string.IsNullOrEmpty(className) && !_classes.Contains(className))
                _classes.Add(className);
        }

        public void RemoveFromClassList(string className) => _classes.Remove(className);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable)
                AddToClassList(className);
            else
                RemoveFromClassList(className);
        }

        public VisualElementStyleSheetSet styleSheets => _styleSheets ??= new VisualElementStyleSheetSet();

        // Enabled state.
        public bool enabledSelf { get; private set; }
        public bool enabledInHierarchy => enabledSelf && (_parent == null || _parent.enabledInHierarchy);
        public void SetEnabled(bool value) => enabledSelf = value;

        // Hierarchy.
        public VisualElement parent => _parent;
        public IPanel panel => _panel;
        public virtual VisualElement contentContainer => this;
        public Hierarchy hierarchy => new Hierarchy(this);

        public int childCount => contentContainer == this ? _children.Count : contentContainer.childCount;

        public void Add(VisualElement child)
        {
            if (contentContainer == this)
                hierarchy.Add(child);
            else
                contentContainer.Add(child);
        }

        public void Insert(int index, VisualElement element)
        {
            if (contentContainer == this)
                hierarchy.Insert(index, element);
            else
                contentContainer.Insert(index, element);
        }

        public void Remove(VisualElement element)
        {
            if (contentContainer == this)
                hierarchy.Remove(element);
            else
                contentContainer.Remove(element);
        }

        public void RemoveAt(int index)
        {
            if (contentContainer == this)
                hierarchy.RemoveAt(index);
            else
                contentContainer.RemoveAt(index);
        }

        public void Clear()
        {
            if (contentContainer == this)
                hierarchy.Clear();
            else
                contentContainer.Clear();
        }

        public VisualElement ElementAt(int index) => contentContainer == this ? _children[index] : contentContainer.ElementAt(index);
        public VisualElement this[int key] => ElementAt(key);
        public int IndexOf(VisualElement element) => contentContainer == this ? _children.IndexOf(element) : contentContainer.IndexOf(element);
        public IEnumerable<VisualElement> Children() => contentContainer == this ? _children.ToArray() : contentContainer.Children();

        public void RemoveFromHierarchy()
        {
            _parent?.hierarchy.Remove(this);
        }

        public bool Contains(VisualElement child)
        {
            for (VisualElement p = child; p != null; p = p._parent)
            {
                if (p == this)
                    return true;
            }
            return false;
        }

        public struct Hierarchy
        {
            private readonly VisualElement _owner;

            internal Hierarchy(VisualElement owner)
            {
                _owner = owner;
            }

            public VisualElement parent => _owner._parent;
            public int childCount => _owner._children.Count;
            public VisualElement this[int key] => _owner._children[key];
            public VisualElement ElementAt(int index) => _owner._children[index];
            public int IndexOf(VisualElement element) => _owner._children.IndexOf(element);
            public IEnumerable<VisualElement> Children() => _owner._children.ToArray();

            public void Add(VisualElement child) => Insert(_owner._children.Count, child);

            public void Insert(int index, VisualElement child)
            {
                if (child == null)
                    throw new ArgumentNullException(nameof(child));
                if (child == _owner || child.Contains(_owner))
                    throw new ArgumentException("Cannot add an element to itself or to one of its children.");
                if (child._parent == _owner)
                {
                    int old = _owner._children.IndexOf(child);
                    _owner._children.RemoveAt(old);
                    if (old < index)
                        index--;
                    _owner._children.Insert(Math.Min(index, _owner._children.Count), child);
                    return;
                }
                child.RemoveFromHierarchy();
                _owner._children.Insert(index, child);
                child._parent = _owner;
                if (_owner._panel != null)
                    child.SetPanel(_owner._panel);
            }

            public void Remove(VisualElement child)
            {
                if (child == null || child._parent != _owner)
                    throw new ArgumentException("This element is not a child of this element.");
                _owner._children.Remove(child);
                child._parent = null;
                child.SetPanel(null);
            }

            public void RemoveAt(int index) => Remove(_owner._children[index]);

            public void Clear()
            {
                foreach (VisualElement child in _owner._children.ToArray())
                    Remove(child);
            }
        }

        internal void SetPanel(Panel newPanel)
        {
            if (_panel == newPanel)
                return;
            if (_panel != null)
            {
                if (_panel.focusController.focusedElement is VisualElement f && Contains(f))
                    _panel.focusController.focusedElement = null;
                SendEvent(DetachFromPanelEvent.GetPooled());
            }
            _panel = newPanel;
            if (_panel != null)
            {
                SendEvent(AttachToPanelEvent.GetPooled());
                // The first layout follows on the next step.
                _panel.PendingGeometry.Add(this);
            }
            foreach (VisualElement child in _children.ToArray())
                child.SetPanel(newPanel);
        }

        // Scheduling.
        public IVisualElementScheduler schedule => _scheduler ??= new ElementScheduler(this);

        /// <summary>
        /// Runs the scheduled work that is due and sends the first GeometryChangedEvent to elements
        /// attached since the last run. The editor loop calls this on each step.
        /// </summary>
        public static void RunScheduled()
        {
            ElementScheduler.RunDue();
            foreach (Panel p in AllPanels())
            {
                VisualElement[] pending = p.PendingGeometry.ToArray();
                p.PendingGeometry.Clear();
                foreach (VisualElement e in pending)
                {
                    if (e._panel == p && e.HasCallbacks(typeof(GeometryChangedEvent)))
                        e.SendEvent(GeometryChangedEvent.GetPooled());
                }
            }
        }

        private static readonly List<WeakReference<Panel>> Panels = new List<WeakReference<Panel>>();

        private static IEnumerable<Panel> AllPanels()
        {
            var alive = new List<Panel>();
            Panels.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (WeakReference<Panel> w in Panels)
            {
                if (w.TryGetTarget(out Panel p))
                    alive.Add(p);
            }
            return alive;
        }

        internal static void Track(Panel p) => Panels.Add(new WeakReference<Panel>(p));

        // Focus and events.
        public override FocusController focusController => _panel?.focusController;
        public override bool canGrabFocus => focusable && _panel != null && enabledInHierarchy && visible && _style.display != DisplayStyle.None;
        internal override CallbackEventHandler ParentHandler => _parent;
        internal override bool EnabledForEvents => enabledInHierarchy;

        internal override void BeforeDispatch(EventBase evt)
        {
            // A click goes with a press, which focuses the nearest focusable element under it.
            if (evt is ClickEvent)
            {
                for (VisualElement e = this; e != null; e = e._parent)
                {
                    if (e.canGrabFocus)
                    {
                        e.Focus();
                        break;
                    }
                }
            }
        }

        public override string ToString() => GetType().Name + " " + name;
    }

    public sealed class VisualElementStyleSheetSet
    {
        private readonly List<StyleSheet> _sheets = new List<StyleSheet>();

        public int count => _sheets.Count;
        public StyleSheet this[int index] => _sheets[index];

        public void Add(StyleSheet styleSheet)
        {
            if (styleSheet == null)
                throw new ArgumentNullException(nameof(styleSheet));
            if (!_sheets.Contains(styleSheet))
                _sheets.Add(styleSheet);
        }

        public bool Remove(StyleSheet styleSheet) => _sheets.Remove(styleSheet);
        public bool Contains(StyleSheet styleSheet) => _sheets.Contains(styleSheet);
        public void Clear() => _sheets.Clear();
    }
}
