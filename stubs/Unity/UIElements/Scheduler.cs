// A stand-in for the Unity host: work scheduled on elements, run when the editor loop steps.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.UIElements
{
    public struct TimerState
    {
        public long start { get; set; }
        public long now { get; set; }
        public long deltaTime => now - start;
    }

    public interface IVisualElementScheduledItem
    {
        VisualElement element { get; }
        bool isActive { get; }
        void Resume();
        void Pause();
        void ExecuteLater(long delayMs);
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent);
        IVisualElementScheduledItem Execute(Action updateEvent);
    }

    /// <summary>
    /// One clock and one list for all elements. An item runs only while its element is on a panel,
    /// as Unity runs it; the editor loop calls RunScheduled on each step.
    /// </summary>
    internal sealed class ElementScheduler : IVisualElementScheduler
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly List<ScheduledItem> Items = new List<ScheduledItem>();

        internal static long Now => Clock.ElapsedMilliseconds;

        private readonly VisualElement _element;

        internal ElementScheduler(VisualElement element)
        {
            _element = element;
        }

        public IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent)
        {
            var item = new ScheduledItem(_element, timerUpdateEvent);
            item.Resume();
            return item;
        }

        public IVisualElementScheduledItem Execute(Action updateEvent)
        {
            return Execute(_ => updateEvent());
        }

        internal static void Add(ScheduledItem item)
        {
            if (!Items.Contains(item))
                Items.Add(item);
        }

        internal static void Remove(ScheduledItem item)
        {
            Items.Remove(item);
        }

        internal static void RunDue()
        {
            long now = Now;
            foreach (ScheduledItem item in Items.ToArray())
            {
                if (!Items.Contains(item) || item.element.panel == null || now < item.NextRun)
                    continue;
                item.Run(now);
            }
        }
    }

    internal sealed class ScheduledItem : IVisualElementScheduledItem
    {
        private readonly Action<TimerState> _action;
        private long _delay;
        private long _interval = -1;
        private long _startTime;
        private long _lastRun;

        internal long NextRun;

        internal ScheduledItem(VisualElement element, Action<TimerState> action)
        {
            this.element = element;
            _action = action;
        }

        public VisualElement element { get; }
        public bool isActive { get; private set; }

        public void Resume()
        {
            _startTime = ElementScheduler.Now;
            _lastRun = _startTime;
            NextRun = _startTime + _delay;
            isActive = true;
            ElementScheduler.Add(this);
        }

        public void Pause()
        {
            isActive = false;
            ElementScheduler.Remove(this);
        }

        public void ExecuteLater(long delayMs)
        {
            _delay = delayMs;
            Resume();
        }

        public IVisualElementScheduledItem StartingIn(long delayMs)
        {
            _delay = delayMs;
            NextRun = _startTime + delayMs;
            return this;
        }

        public IVisualElementScheduledItem Every(long intervalMs)
        {
            _interval = intervalMs;
            return this;
        }

        internal void Run(long now)
        {
            try
            {
                _action(new TimerState { start = _lastRun, now = now });
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            _lastRun = now;
            if (_interval < 0)
            {
                Pause();
                return;
            }
            if (!isActive)
                return;
            NextRun = now + Math.Max(_interval, 0);
        }
    }
}
