/*
 * Draws a round microphone button on two Skia canvases: mainCanvas paints a filled disk, a soft
 * pulse ring sized from the view model's RMS and a diagonal slash when offline, while
 * backgroundCanvas paints a rotating orange arc spinner. Changes to the view model's IsRunning
 * start or stop the pulse and play the animation view forwards or backwards, and changes to
 * IsOffline repaint and toggle IsEnabled. A 20 ms Device timer drives redraws for as long as
 * UpdateUI returns shouldUpdateUI. The pulse fields are written by SetupPulse on the main thread
 * and read by the main painter. A touch release inside Content fires PressedCommand and OnPressed
 * unless the forward animation is still playing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel.Chat;
using Lottie.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components {
    public partial class MicButton : PressableButton {

        /// <summary>
        /// Scales the pulse ring: its radius is 2·maxRadius plus maxRadius·PulsePercent.
        /// </summary>
        protected float PulsePercent;
        protected long PulseStartTimeMs;
        protected float LastRMS;
        protected float TargetRMS;
        /// <summary>
        /// Length of each interpolation step; a new RMS target is sampled once per period.
        /// </summary>
        protected int PulsePeriodMs = 100;
        bool shouldAnimatePulse;
        /// <summary>
        /// Returned by UpdateUI, so setting it false ends a running timer at its next tick.
        /// </summary>
        bool shouldUpdateUI = true;
        /// <summary>
        /// One-shot flag: the next SetupPulse zeroes PulsePercent, shrinking the ring back, then
        /// clears the flag.
        /// </summary>
        bool cleanUpPulse = false;

        /// <summary>
        /// Spinner start time in Unix milliseconds; the spinner phase is measured from it.
        /// </summary>
        long start;
        bool isSpinnerOn;
        /// <summary>
        /// True from PlayAnimation until the animation finishes or plays in reverse; touch releases
        /// are ignored while it is set.
        /// </summary>
        bool isPlaying;
        
        public MicrophoneViewModel ViewModel;
        
        public MicButton () {
            InitializeComponent ();

            ViewModel = new MicrophoneViewModel();
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            
            mainCanvas.PaintSurface += OnMainCanvasViewPaintSurface;
            backgroundCanvas.PaintSurface += OnBackgroundCanvasViewPaintSurface;

            // Adds a capturing TouchEffect only when layout has none, so a second handler is not
            // attached.
            if (!layout.Effects.Any(x => x is TouchEffect)) {

                //so we can make the button have everything inside happen (mic, pulse, etc)
                var touchEffect = new TouchEffect { Capture = true };
                touchEffect.TouchAction += OnTouchEffectAction;
                layout.Effects.Add(touchEffect);
            }

            IsEnabled = !ViewModel.IsOffline;

            AnimationView.OnFinish += AnimationView_OnFinish;
        }

        private void AnimationView_OnFinish(object sender, EventArgs e) {
            isPlaying = false;
        }

        public void StartSpinner() {
            // A repeat call returns here, so it does not start a second timer while the spinner
            // runs.
            if (isSpinnerOn) {
                return;
            }

            isSpinnerOn = true;
            shouldUpdateUI = true;

            Device.StartTimer(TimeSpan.FromMilliseconds(20), UpdateUI);
            start = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        public void StopSpinner() {
            isSpinnerOn = false;
            // Redraws once so the background painter clears the arc; shouldUpdateUI is left
            // unchanged, so a running timer keeps ticking.
            backgroundCanvas.InvalidateSurface();
        }

        /// <summary>
        /// Ends timers at their next tick, detaches the view model and main painter, then nulls
        /// ViewModel; posted property-change work checks for that null.
        /// </summary>
        public void CleanUp() {
            shouldUpdateUI = false;
            shouldAnimatePulse = false;
            cleanUpPulse = false;
            if (ViewModel != null) {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            mainCanvas.PaintSurface -= OnMainCanvasViewPaintSurface;
            ViewModel = null;
        }
        
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

            // Both canvases size their drawing from mainCanvas Width and Height, so a size change
            // needs a repaint.
            Device.BeginInvokeOnMainThread(() => {
                mainCanvas.InvalidateSurface();
            });
        }

        protected override void OnTouchEffectAction(object sender, TouchActionEventArgs args) {
            if (args.Type == TouchActionType.Released) {
                // A release outside Content does nothing.
                if(ViewExtensions.PointIsWithinBounds(Content, args.Location)) {

                    if (isPlaying) {
                        //mic transition animation, ignore the press
                        return;
                    }
            
                    if (PressedCommand != null) {
                        PressedCommand.Execute(OnPressedValue);
                    }

                    if (OnPressed != null) {
                        OnPressed(OnPressedValue);
                    }
                }
            }
        }
        
        protected long Now()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        protected void StartPulseAnimation()
        {
            //Timer to animate the pulse
            Device.StartTimer(TimeSpan.FromMilliseconds(20), UpdateUI);
            // Resetting the period start makes the first SetupPulse interpolate from LastRMS.
            PulseStartTimeMs = Now();
            shouldAnimatePulse = true;
            shouldUpdateUI = true;
        }

        protected void StopPulseAnimation() {
            cleanUpPulse = true;
            shouldAnimatePulse = false;
            // The timer survives only if the spinner still needs it; even so, the next tick still
            // posts one redraw that runs the cleanUpPulse reset before the timer stops.
            shouldUpdateUI = isSpinnerOn;
        }

        protected void SetupPulse()
        {
            if (cleanUpPulse) {
                PulsePercent = 0;
                cleanUpPulse = false;
                return;
            }
                        
            //Handle change of rms target over time
            if (Now() - PulseStartTimeMs > PulsePeriodMs)
            {
                LastRMS = TargetRMS;
                TargetRMS = ViewModel.RMS;
                PulseStartTimeMs = Now();
            }
            
            // Example: start 1000, period 100, now 1050, LastRMS 0.2, TargetRMS 0.6 gives
            // PulsePercent 0.4.
            PulsePercent = LinearInterpolation(Now(), PulseStartTimeMs, PulseStartTimeMs + PulsePeriodMs, LastRMS, TargetRMS);
        }
        
        void OnMainCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // Pixels per view unit, e.g. 300 px over 100 units scales by 3, so the drawing can use
            // view units.
            canvas.Scale((float)info.Width / (float)mainCanvas.Width); //Scale if on retina, etc.
            canvas.Clear(); 
            
            List<SKPoint> points = new List<SKPoint>();
            SKColor skBackgroundColor;

            if (ViewModel.IsRunning) {
                skBackgroundColor = ((Color)Application.Current.Resources["Primary1Color"]).ToSKColor();
            } else {
                skBackgroundColor = ((Color)Application.Current.Resources["Accent6Color"]).ToSKColor();
            }

            SKColor foregroundColor = Color.White.ToSKColor();

            SKPaint backgroundPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = skBackgroundColor,
                IsAntialias = true,
                StrokeWidth = 0
            };
            
            float height = (float)mainCanvas.Height;
            float width = (float)mainCanvas.Width;
            
            //Pulse ring
            float maxRadius = height / 6;
            var backgroundColor = skBackgroundColor.ToFormsColor();
            using (SKPaint pulsePaint = new SKPaint {
                Shader = SKShader.CreateRadialGradient(
                    new SKPoint(width / 2, height / 2),
                    height / 2,
                    new [] { backgroundColor.ToSKColor(), backgroundColor.MultiplyAlpha(0).ToSKColor() },
                    new [] { 0.6f, 1f },
                    SKShaderTileMode.Clamp)
            }) {
                // With height 120, maxRadius is 20: the ring reaches 40 + 20·PulsePercent, which
                // is 60 at 1, and the gradient is solid out to 36 and transparent at 60.
                canvas.DrawCircle(width / 2, height / 2, (maxRadius * 2) + maxRadius * PulsePercent, pulsePaint);
                // The disk is drawn after the ring so it covers the ring's inner part.
                canvas.DrawCircle(width / 2, height / 2, (maxRadius * 2), backgroundPaint);
            }

            SKPaint foregroundPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                IsAntialias = true,
                Color = foregroundColor,
                StrokeWidth = 4
            };
            
            SKColor shadowColor = new SKColor(0x00, 0x00, 0x00, 70);
            foregroundPaint.ImageFilter = SKImageFilter.CreateDropShadow(2, 2, 4, 4, shadowColor, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground);
            
            // The x offset is √((2r)²/2) = r√2 and the y offset is r/√2; with r 20 the ends sit
            // about (±28.3, ±14.1) from centre, inside the 40-radius disk.
            points.Add(new SKPoint((float) ((width / 2) + Math.Sqrt((Math.Pow(maxRadius * 2, 2) / 2))),
                (float) ((height / 2) + Math.Sqrt(Math.Pow(maxRadius, 2) / 2))));
            points.Add(new SKPoint((float) ((width / 2) - Math.Sqrt((Math.Pow(maxRadius * 2, 2) / 2))),
                (float) ((height / 2) - Math.Sqrt(Math.Pow(maxRadius, 2) / 2))));

            if (ViewModel.IsOffline) {
                canvas.DrawLine(points[0], points[1], foregroundPaint);
            }
        }
        
        void OnBackgroundCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args) {

            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            
            canvas.Scale((float)info.Width / (float)backgroundCanvas.Width); //Scale if on retina, etc.
            canvas.Clear(); 
            
            // When the spinner is off, the canvas stays cleared; StopSpinner relies on this.
            if (!isSpinnerOn) {
                return;
            }

            SKColor skBackgroundColor = ((Color)Application.Current.Resources["LightOrangeColor"]).MultiplyAlpha(.5).ToSKColor();

            SKPaint spinnerPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = skBackgroundColor,
                IsAntialias = true,
                StrokeWidth = 0
            };
                        
            float height = (float)backgroundCanvas.Height;
            float width = (float)backgroundCanvas.Width;

            float maxRadius = height / 2.6f;

            // t cycles from 0 to 1 every 2000 ms.
            double t = Interpolate(DateTimeOffset.Now.ToUnixTimeMilliseconds() - start, 2000);
            double r = 0;
            double startAnglePercent = 0;
            
            SKRect rect1 = new SKRect(width / 2 - maxRadius, height / 2 - maxRadius, width / 2 + maxRadius, height / 2 + maxRadius);
            SKPath path1 = new SKPath();
            
            // First half: the sweep grows, e.g. t 0.25 gives r 0.5 and a 150° sweep. Second half:
            // the start advances, e.g. t 0.75 gives a 180° start and a 150° sweep. At exactly 0.5
            // both stay 0.
            if(t < 0.5) {
                r = t / 0.5;
                startAnglePercent = 0;
            } else if (t > 0.5) {
                r = 1;
                startAnglePercent = (t - 0.5) / 0.5;
            }
            // Moving to the centre first and then closing the path turns the arc into a pie slice.
            path1.MoveTo(width/2, height/2);
            path1.ArcTo(rect1, (float) (360 * startAnglePercent), (float) (300 * (r - startAnglePercent)), false);
            path1.Close();

            // Rotates the whole canvas one turn every 4000 ms, e.g. 1000 ms elapsed gives 90°, and
            // does so before the path is drawn.
            canvas.RotateDegrees( 360 * ((float) Interpolate(DateTimeOffset.Now.ToUnixTimeMilliseconds() - start, 4000)), width / 2,  height / 2);

            canvas.DrawPath(path1, spinnerPaint);
        }

        protected float LinearInterpolation(long currentTime, long startTime, long endTime, float startPosition, float endPosition)
        {
            // Weighted average of the two positions by distance from each end time.
            return (startPosition * (endTime - currentTime) + endPosition * (currentTime - startTime)) / (endTime - startTime);
        }
        
        protected double Interpolate(long current, long period)
        {
            // The modulo wraps elapsed time into one period, giving a fraction from 0 up to just
            // below 1.
            current = current % period;
            return ((double)current) / ((double) period);
        }
        
        bool UpdateUI()
        {
            // The try only surrounds posting the work; the lambda itself runs later on the main
            // thread.
            try {
                Device.BeginInvokeOnMainThread(()=> {
                    backgroundCanvas.InvalidateSurface();

                    // The main canvas is redrawn only while pulsing or for the single reset pass.
                    if (shouldAnimatePulse || cleanUpPulse) {
                        SetupPulse();
                        mainCanvas.InvalidateSurface();
                    }
                });
            } catch (Exception e) {
                Logging.Warn("Failed to update UI in MicButton \n" + e.ToString());
            }
            
            // Device.StartTimer repeats while this returns true.
            return shouldUpdateUI;
        }

        protected void PlayAnimation() {
            // Set before the 150 ms delay, so taps during the delay are ignored too.
            isPlaying = true;
            
            Device.BeginInvokeOnMainThread(async () => {
                await Task.Delay(150);
                AnimationView.Speed = 1;
                AnimationView.Play();
            });
        }

        protected void PlayReverseAnimation() {
            // Clears isPlaying at once, so taps are accepted while the reverse animation plays.
            isPlaying = false;
            AnimationView.Speed = -1;
            AnimationView.Play();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
         
            // The handler may be raised off the main thread; the null check covers CleanUp running
            // before the posted work.
            Device.BeginInvokeOnMainThread(() => {
                if (ViewModel == null) {
                    return;
                }
                switch(e.PropertyName) {
                    case nameof(MicrophoneViewModel.IsRunning): {
                        //Stop or start the pulse
                        if (ViewModel.IsRunning) {
                                            
                            // Repaints first so the disk switches to Primary1Color straight away.
                            mainCanvas.InvalidateSurface();
                            StartPulseAnimation();
                            PlayAnimation();
                        } else {
                            PlayReverseAnimation();
                            StopPulseAnimation();
                        }

                        break;
                    }
                    // nameof yields the same "IsOffline" string as the type-qualified form.
                    case nameof(ViewModel.IsOffline): {
                        mainCanvas.InvalidateSurface();
                        IsEnabled = !ViewModel.IsOffline;
                        break;
                    }
                }
            });
        }
    }
}
