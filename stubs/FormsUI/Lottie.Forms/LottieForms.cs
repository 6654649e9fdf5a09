// Stand-in for Lottie.Forms (not served by NuGet): an AnimationView that holds the animation's
// name, speed, loop and playing state. It renders no frames, so a play that does not loop ends at
// once and raises OnFinish on the main thread; a looping play goes on until Pause. Not Lottie's code.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));

        public static readonly BindableProperty IsPlayingProperty =
            BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);

        public static readonly BindableProperty LoopProperty =
            BindableProperty.Create(nameof(Loop), typeof(bool), typeof(AnimationView), false);

        public static readonly BindableProperty SpeedProperty =
            BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);

        public event EventHandler OnFinish;

        /// <summary>
        /// The animation file, e.g. "home_sync_animation.json".
        /// </summary>
        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }

        /// <summary>
        /// Playback speed; a negative speed plays the animation backwards.
        /// </summary>
        public float Speed
        {
            get => (float)GetValue(SpeedProperty);
            set => SetValue(SpeedProperty, value);
        }

        public void Play()
        {
            IsPlaying = true;
            if (Loop)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPlaying = false;
                OnFinish?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Pause()
        {
            IsPlaying = false;
        }
    }
}
