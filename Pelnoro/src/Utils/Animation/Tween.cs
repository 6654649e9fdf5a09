using System;
using System.Collections.Generic;
using Pelnoro.Utils.Animation.Easing;
using Pelnoro.Utils.Animation.Interpolation;
using Xamarin.Forms;

namespace Pelnoro.Utils.Animation
{
    /// <summary>
    /// Runs an animation of a given length on the device timer: on each frame the elapsed share
    /// of the time, eased, is handed to the interpolators, and each interpolated point goes to the
    /// callback, with false on the last frame.
    /// </summary>
    public class Tween
    {
        const int FrameMs = 16;

        readonly Action<PointD, bool> _callback;
        readonly long _durationMs;
        readonly List<IInterpolator> _interpolators = new List<IInterpolator>();
        long _startMs;

        public Tween(Action<PointD, bool> callback, long durationMs)
        {
            _callback = callback;
            _durationMs = durationMs;
        }

        /// <summary>
        /// Maps the share of time gone to the share of the way gone; none means linear.
        /// </summary>
        public IEasing Easing { get; set; }

        public bool IsRunning { get; private set; }

        public void AddInterpolator(IInterpolator interpolator)
        {
            _interpolators.Add(interpolator);
        }

        public void Start()
        {
            _startMs = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            IsRunning = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(FrameMs), Step);
        }

        /// <summary>
        /// One frame; returns whether the timer goes on.
        /// </summary>
        bool Step()
        {
            var elapsed = DateTimeOffset.Now.ToUnixTimeMilliseconds() - _startMs;
            var time = _durationMs <= 0 ? 1 : Math.Min(1, (double)elapsed / _durationMs);
            var progress = Easing?.Ease(time) ?? time;
            IsRunning = time < 1;
            foreach (var interpolator in _interpolators)
            {
                _callback(interpolator.Interpolate(progress), IsRunning);
            }
            return IsRunning;
        }
    }
}
