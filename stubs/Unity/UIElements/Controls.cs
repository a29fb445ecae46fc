// A stand-in for the Unity host: the UI Toolkit controls that the plug-in uses; values and texts are stored, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class Manipulator
    {
        private VisualElement _target;

        public VisualElement target
        {
            get => _target;
            set
            {
                if (_target != null)
                    UnregisterCallbacksFromTarget();
                _target = value;
                if (_target != null)
                    RegisterCallbacksOnTarget();
            }
        }

        protected abstract void RegisterCallbacksOnTarget();
        protected abstract void UnregisterCallbacksFromTarget();
    }

    /// <summary>
    /// Raises clicked when a click event reaches its enabled target.
    /// </summary>
    public class Clickable : Manipulator
    {
        public event Action clicked;

        public Clickable(Action handler)
        {
            clicked = handler;
        }

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<ClickEvent>(OnClick);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<ClickEvent>(OnClick);
        }

        private void OnClick(ClickEvent evt)
        {
            if (target.enabledInHierarchy)
                clicked?.Invoke();
        }
    }

    public static class VisualElementExtensions
    {
        public static void AddManipulator(this VisualElement ele, Manipulator manipulator)
        {
            if (manipulator != null)
                manipulator.target = ele;
        }

        public static void RemoveManipulator(this VisualElement ele, Manipulator manipulator)
        {
            if (manipulator != null && manipulator.target == ele)
                manipulator.target = null;
        }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = string.Empty;
    }

    public class Label : TextElement
    {
        public Label() : this(string.Empty) { }
        public Label(string text) { this.text = text; }
    }

    public class Button : TextElement
    {
        private Clickable _clickable;

        public Button() : this(null) { }

        public Button(Action clickEvent)
        {
            focusable = true;
            clickable = new Clickable(clickEvent);
        }

        public Clickable clickable
        {
            get => _clickable;
            set
            {
                if (_clickable != null)
                    this.RemoveManipulator(_clickable);
                _clickable = value;
                if (_clickable != null)
                    this.AddManipulator(_clickable);
            }
        }

        public event Action clicked
        {
            add
            {
                if (_clickable == null)
                    clickable = new Clickable(null);
                _clickable.clicked += value;
            }
            remove
            {
                if (_clickable != null)
                    _clickable.clicked -= value;
            }
        }
    }

    /// <summary>
    /// A field holding a value: setting a different value sends a ChangeEvent from the field.
    /// </summary>
    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        private TValueType _value;

        protected BaseField(string label)
        {
            this.label = label;
            focusable = true;
        }

        public string label { get; set; }

        public virtual TValueType value
        {
            get => _value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(_value, value))
                    return;
                TValueType previous = _value;
                SetValueWithoutNotify(value);
                SendEvent(ChangeEvent<TValueType>.GetPooled(previous, _value));
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue)
        {
            _value = newValue;
        }
    }

    public class TextField : BaseField<string>
    {
        public TextField() : this(null) { }

        public TextField(string label) : base(label)
        {
            SetValueWithoutNotify(string.Empty);
            // Typed characters go into the field unless a callback stopped the key first.
            RegisterCallback<KeyDownEvent>(OnKeyDown);
        }

        public string text
        {
            get => value;
            set => this.value = value;
        }

        public bool multiline { get; set; }
        public int maxLength { get; set; } = -1;

        public override void SetValueWithoutNotify(string newValue)
        {
            newValue ??= string.Empty;
            if (maxLength >= 0 && newValue.Length > maxLength)
                newValue = newValue.Substring(0, maxLength);
            base.SetValueWithoutNotify(newValue);
        }

        private void OnKeyDown(KeyDownEvent evt)
        {
            char c = evt.character;
            if (c == '\0')
                return;
            if (c == '\b')
            {
                if (value.Length > 0)
                    value = value.Substring(0, value.Length - 1);
                return;
            }
            if ((c == '\n' || c == '\r') && !multiline)
                return;
            if (char.IsControl(c) && c != '\n')
                return;
            value += c;
        }
    }

    public class Toggle : BaseField<bool>
    {
        public Toggle() : this(null) { }

        public Toggle(string label) : base(label)
        {
            // A click flips the value.
            RegisterCallback<ClickEvent>(_ => value = !value);
        }

        public string text { get; set; }
    }

    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>
    {
        protected BaseSlider(string label, TValueType start, TValueType end) : base(label)
        {
            lowValue = start;
            highValue = end;
        }

        public TValueType lowValue { get; set; }
        public TValueType highValue { get; set; }

        public override void SetValueWithoutNotify(TValueType newValue)
        {
            // Kept between the two ends, whichever way round they are.
            TValueType min = lowValue.CompareTo(highValue) <= 0 ? lowValue : highValue;
            TValueType max = lowValue.CompareTo(highValue) <= 0 ? highValue : lowValue;
            if (newValue.CompareTo(min) < 0)
                newValue = min;
            if (newValue.CompareTo(max) > 0)
                newValue = max;
            base.SetValueWithoutNotify(newValue);
        }
    }

    public class Slider : BaseSlider<float>
    {
        public Slider() : this(null, 0f, 10f) { }
        public Slider(float start, float end) : this(null, start, end) { }
        public Slider(string label, float start = 0f, float end = 10f) : base(label, start, end) { }
    }

    public class FloatField : BaseField<float>
    {
        public FloatField() : this(null) { }
        public FloatField(string label) : base(label) { }
    }

    public class Vector3Field : BaseField<Vector3>
    {
        public Vector3Field() : this(null) { }
        public Vector3Field(string label) : base(label) { }
    }

    /// <summary>
    /// Children go into the content container inside the viewport; the offset is stored as set.
    /// </summary>
    public class ScrollView : VisualElement
    {
        private readonly VisualElement _content;

        public ScrollView()
        {
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            _content = new VisualElement { name = "unity-content-container" };
            hierarchy.Add(contentViewport);
            contentViewport.hierarchy.Add(_content);
        }

        public override VisualElement contentContainer => _content;
        public VisualElement contentViewport { get; }
        public Vector2 scrollOffset { get; set; }
    }

    public class Tab : VisualElement
    {
        public Tab() : this(null) { }
        public Tab(string label) { this.label = label; }
        public string label { get; set; }
    }

    /// <summary>
    /// The tabs are its Tab children, in order; selecting another index raises activeTabChanged.
    /// </summary>
    public class TabView : VisualElement
    {
        private int _selected;

        public event Action<Tab, Tab> activeTabChanged;

        private List<Tab> Tabs() => this.Query<Tab>().ToList();

        public Tab activeTab
        {
            get
            {
                List<Tab> tabs = Tabs();
                return _selected >= 0 && _selected < tabs.Count ? tabs[_selected] : null;
            }
        }

        public int selectedTabIndex
        {
            get => _selected;
            set
            {
                List<Tab> tabs = Tabs();
                if (value < 0 || value >= tabs.Count || value == _selected)
                    return;
                Tab previous = activeTab;
                _selected = value;
                activeTabChanged?.Invoke(previous, tabs[value]);
            }
        }
    }

    public class TwoPaneSplitView : VisualElement
    {
    }

    public class TemplateContainer : VisualElement
    {
        public TemplateContainer() { }
        public TemplateContainer(string templateId) { this.templateId = templateId; }
        public string templateId { get; }
    }

    public class DropdownMenuAction
    {
    }

    /// <summary>A menu is drawn and chosen from by the user; the stand-in keeps no entries.</summary>
    public class DropdownMenu
    {
        public void AppendAction(string actionName, Action<DropdownMenuAction> action)
        {
        }
    }
}

namespace UnityEditor.UIElements
{
    using UnityEngine.UIElements;

    public class Toolbar : VisualElement { }

    public class ToolbarButton : Button
    {
        public ToolbarButton() { }
        public ToolbarButton(System.Action clickEvent) : base(clickEvent) { }
    }

    public class ToolbarMenu : TextElement
    {
        public DropdownMenu menu { get; } = new DropdownMenu();
    }

    public class ToolbarSearchField : VisualElement, INotifyValueChanged<string>
    {
        private string _value = string.Empty;

        public ToolbarSearchField()
        {
            focusable = true;
        }

        public string value
        {
            get => _value;
            set
            {
                value ??= string.Empty;
                if (value == _value)
                    return;
                string previous = _value;
                _value = value;
                SendEvent(ChangeEvent<string>.GetPooled(previous, value));
            }
        }

        public void SetValueWithoutNotify(string newValue) => _value = newValue ?? string.Empty;
    }
}

namespace UnityEngine.UIElements
{
    public class Image : VisualElement
    {
        public Texture image { get; set; }
    }
}
