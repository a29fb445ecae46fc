using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    /// <summary>
    /// Fades and shrinks an element towards its low values and back, on the element's scheduler.
    /// It pulses continuously from construction (the waiting "dots") until StopDotAnimation; a
    /// trigger plays one pulse and then rests at the rest value.
    /// </summary>
    internal class PulseAnimation
    {
        private const long FrameMs = 16;

        private readonly VisualElement _target;
        private readonly float _period;
        private readonly float _lowOpacity;
        private readonly float _lowScale;
        private readonly float _restValue;
        private IVisualElementScheduledItem _item;
        private long _elapsedMs;
        private bool _loop;

        internal PulseAnimation(VisualElement target, float period, float lowOpacity, float lowScale, float restValue)
        {
            _target = target;
            _period = period;
            _lowOpacity = lowOpacity;
            _lowScale = lowScale;
            _restValue = restValue;
            _loop = true;
            Start();
        }

        /// <summary>
        /// Plays a single pulse from the start, then stops at rest.
        /// </summary>
        internal void TriggerTween()
        {
            _loop = false;
            Start();
        }

        internal void StopDotAnimation()
        {
            _loop = false;
            _item?.Pause();
            Apply(0f);
        }

        private void Start()
        {
            if (_target == null)
                return;

            _elapsedMs = 0;
            _item?.Pause();
            _item = _target.schedule.Execute(Step).Every(FrameMs);
        }

        private void Step()
        {
            _elapsedMs += FrameMs;
            float periodMs = Mathf.Max(1f, _period * 1000f);
            if (!_loop && _elapsedMs >= periodMs)
            {
                _item.Pause();
                Apply(0f);
                return;
            }

            // 0 at rest, 1 at the low point half way through each period.
            float phase = (_elapsedMs % periodMs) / periodMs;
            Apply(0.5f - 0.5f * (float)Math.Cos(phase * 2.0 * Math.PI));
        }

        private void Apply(float depth)
        {
            if (_target == null)
                return;

            _target.style.opacity = Mathf.Lerp(_restValue, _lowOpacity, depth);
            float scale = Mathf.Lerp(_restValue, _lowScale, depth);
            _target.transform.scale = new Vector3(scale, scale, 1f);
        }
    }

    internal static class VisualElementExtensions
    {
        internal static void Show(this VisualElement element, bool show)
        {
            element.style.display = show ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// A pulse that rests until triggered, for texts that glide in when they change.
        /// </summary>
        internal static PulseAnimation SayWithGlide(VisualElement element, float period, float lowOpacity, float lowScale, float restValue)
        {
            var animation = new PulseAnimation(element, period, lowOpacity, lowScale, restValue);
            animation.StopDotAnimation();
            return animation;
        }
    }
}
