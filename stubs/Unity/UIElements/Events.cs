// A stand-in for the Unity host: UI Toolkit events, their callbacks and their dispatch through the element tree.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public enum TrickleDown
    {
        NoTrickleDown = 0,
        TrickleDown = 1
    }

    public enum PropagationPhase
    {
        None = 0,
        TrickleDown = 1,
        AtTarget = 2,
        BubbleUp = 4
    }

    public interface IEventHandler
    {
        void SendEvent(EventBase e);
    }

    public abstract class EventBase : IDisposable
    {
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public long timestamp { get; } = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }

        internal virtual bool Bubbles => true;
        internal virtual bool TricklesDown => true;
        // Pointer, mouse, key, wheel and drag events do not reach disabled elements.
        internal virtual bool SkipsDisabled => false;

        public void StopPropagation() => isPropagationStopped = true;

        public void StopImmediatePropagation()
        {
            isPropagationStopped = true;
            isImmediatePropagationStopped = true;
        }

        public void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        public static T GetPooled() => new T();
    }

    // Panel attachment and layout.
    public class AttachToPanelEvent : EventBase<AttachToPanelEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    public class DetachFromPanelEvent : EventBase<DetachFromPanelEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    public class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    // Input events.
    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8
    }

    public abstract class InputEventBase<T> : EventBase<T> where T : InputEventBase<T>, new()
    {
        public EventModifiers modifiers { get; set; }
        public bool shiftKey => (modifiers & EventModifiers.Shift) != 0;
        public bool ctrlKey => (modifiers & EventModifiers.Control) != 0;
        internal override bool SkipsDisabled => true;
    }

    public abstract class PointerEventBase<T> : InputEventBase<T> where T : PointerEventBase<T>, new()
    {
        public Vector3 position { get; set; }
        public int button { get; set; }
    }

    public class ClickEvent : PointerEventBase<ClickEvent> { }

    public class PointerOverEvent : PointerEventBase<PointerOverEvent> { }

    public class PointerEnterEvent : PointerEventBase<PointerEnterEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    public class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    public class WheelEvent : InputEventBase<WheelEvent>
    {
        public Vector3 delta { get; set; }
    }

    public class KeyDownEvent : InputEventBase<KeyDownEvent>
    {
        public KeyCode keyCode { get; set; }
        public char character { get; set; }

        public static KeyDownEvent GetPooled(char c, KeyCode keyCode, EventModifiers modifiers)
        {
            return new KeyDownEvent { character = c, keyCode = keyCode, modifiers = modifiers };
        }
    }

    public abstract class DragAndDropEventBase<T> : InputEventBase<T> where T : DragAndDropEventBase<T>, new()
    {
        public Vector2 mousePosition { get; set; }
    }

    public class DragEnterEvent : DragAndDropEventBase<DragEnterEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    public class DragLeaveEvent : DragAndDropEventBase<DragLeaveEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
    }

    public class DragUpdatedEvent : DragAndDropEventBase<DragUpdatedEvent> { }

    public class DragPerformEvent : DragAndDropEventBase<DragPerformEvent> { }

    public class DragExitedEvent : DragAndDropEventBase<DragExitedEvent> { }

    // Focus events.
    public abstract class FocusEventBase<T> : EventBase<T> where T : FocusEventBase<T>, new()
    {
        public Focusable relatedTarget { get; set; }
    }

    public class FocusInEvent : FocusEventBase<FocusInEvent> { }

    public class FocusOutEvent : FocusEventBase<FocusOutEvent> { }

    // Value change.
    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            return new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
        }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler handler)
            {
                handler.RegisterCallback(callback);
                return true;
            }
            return false;
        }

        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler handler)
            {
                handler.UnregisterCallback(callback);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Holds the callbacks of one element. SendEvent runs an event through the tree: trickle-down
    /// from the root to the target's parent, the target, then bubble-up back to the root.
    /// </summary>
    public abstract class CallbackEventHandler : IEventHandler
    {
        private sealed class Entry
        {
            internal Type EventType;
            internal Delegate Callback;
            internal Action<EventBase> Invoker;
            internal TrickleDown Phase;
        }

        private readonly List<Entry> _callbacks = new List<Entry>();

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null)
                return;
            foreach (Entry e in _callbacks)
            {
                if (e.EventType == typeof(TEventType) && e.Phase == useTrickleDown && Equals(e.Callback, callback))
                    return;
            }
            _callbacks.Add(new Entry { EventType = typeof(TEventType), Callback = callback, Invoker = e => callback((TEventType)e), Phase = useTrickleDown });
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            _callbacks.RemoveAll(e => e.EventType == typeof(TEventType) && e.Phase == useTrickleDown && Equals(e.Callback, callback));
        }

        internal bool HasCallbacks(Type eventType)
        {
            return _callbacks.Exists(e => e.EventType == eventType);
        }

        internal void Invoke(EventBase evt, TrickleDown? phase)
        {
            Type type = evt.GetType();
            evt.currentTarget = this;
            foreach (Entry e in _callbacks.ToArray())
            {
                if (evt.isImmediatePropagationStopped)
                    return;
                if (e.EventType != type || (phase.HasValue && e.Phase != phase.Value))
                    continue;
                if (!_callbacks.Contains(e))
                    continue;
                // As in the editor, a failing callback is logged and the others still run.
                try
                {
                    e.Invoker(evt);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        internal virtual CallbackEventHandler ParentHandler => null;
        internal virtual bool EnabledForEvents => true;
        internal virtual void BeforeDispatch(EventBase evt) { }

        public virtual void SendEvent(EventBase e)
        {
            if (e == null)
                return;
            e.target ??= this;
            var target = (CallbackEventHandler)e.target;
            if (e.SkipsDisabled && !target.EnabledForEvents)
                return;
            target.BeforeDispatch(e);

            var path = new List<CallbackEventHandler>();
            for (CallbackEventHandler p = target.ParentHandler; p != null; p = p.ParentHandler)
                path.Add(p);

            if (e.TricklesDown)
            {
                e.propagationPhase = PropagationPhase.TrickleDown;
                for (int i = path.Count - 1; i >= 0 && !e.isPropagationStopped; i--)
                    path[i].Invoke(e, TrickleDown.TrickleDown);
            }

            if (!e.isPropagationStopped)
            {
                e.propagationPhase = PropagationPhase.AtTarget;
                target.Invoke(e, TrickleDown.TrickleDown);
                target.Invoke(e, TrickleDown.NoTrickleDown);
            }

            if (e.Bubbles)
            {
                e.propagationPhase = PropagationPhase.BubbleUp;
                for (int i = 0; i < path.Count && !e.isPropagationStopped; i++)
                    path[i].Invoke(e, TrickleDown.NoTrickleDown);
            }

            e.propagationPhase = PropagationPhase.None;
            e.currentTarget = null;
        }
    }

    public class FocusController
    {
        public Focusable focusedElement { get; internal set; }

        internal void SwitchFocus(Focusable next)
        {
            Focusable previous = focusedElement;
            if (previous == next)
                return;
            focusedElement = next;
            if (previous != null)
                previous.SendEvent(new FocusOutEvent { relatedTarget = next });
            if (next != null)
                next.SendEvent(new FocusInEvent { relatedTarget = previous });
        }
    }

    public abstract class Focusable : CallbackEventHandler
    {
        public virtual bool focusable { get; set; }
        public virtual FocusController focusController => null;
        public virtual bool canGrabFocus => focusable;

        public virtual void Focus()
        {
            if (canGrabFocus && focusController != null)
                focusController.SwitchFocus(this);
        }

        public virtual void Blur()
        {
            if (focusController != null && focusController.focusedElement == this)
                focusController.SwitchFocus(null);
        }
    }
}
