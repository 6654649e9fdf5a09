/*
 * Animates a nine-bar level meter on a Skia canvas. UpdateRMS raises a target level and starts a
 * 33 ms timer if none is running. Each OnTimer tick moves t one ninth toward the target, and on
 * reaching it sets the target to 0 so the bars fall back. Stop ends the timer at its next tick.
 * The painter sets bar heights from a three-hump curve scaled by t, tallest in the middle.
 */
using Xamarin.Forms;
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using static Pelnoro.Services.PlatformUtils;

namespace Pelnoro.Components {
    public class MicrophoneIndicator : ContentView {
        
        protected SKCanvasView Canvas = new SKCanvasView();

        private bool running = false;
        /// <summary>
        /// Starts at -1 so the first non-negative rms is above it.
        /// </summary>
        private float target = -1f;
        private float t = 0f;
        /// <summary>
        /// Change in t per tick.
        /// </summary>
        private float amount = 1f / 9f;
        private bool targetHit = false;
        private long last;

        public MicrophoneIndicator() {
            Content = Canvas;
            Canvas.PaintSurface += OnMainCanvasViewPaintSurface;
        }

        public void UpdateRMS(double rms) {
            if (rms > target) {
                targetHit = false;
                // E.g. rms 0.4 gives a target of 0.6, capped at 1; only a larger rms replaces the
                // target.
                target = (float) Math.Min(rms * 1.5, 1);
                
            }

            if (running) {
                return;
            }

            last = DateTimeOffset.Now.Ticks;
            // 330000 ticks is 33 ms.
            Device.StartTimer(new TimeSpan(330000), OnTimer);
            running = true;
        }

        public void Stop() {
            running = false;
        }

        protected bool OnTimer() {
            
            float n;
            if (target > t) {
                n = amount;
            } else {
                n = amount * -1;
            }

            t += n;

            // Example: with target 0.6, t rises 1/9 per tick and after 6 ticks is about 0.667, so
            // the target drops to 0 and t falls back, clamped at 0.
            if (t >= target && !targetHit) {
                targetHit = true;
                target = 0;
            }
            
            if (t < 0) {
                t = 0;
            }

            Canvas.InvalidateSurface();
            return running;
        }
        
        void OnMainCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args) {
            var info = args.Info;
            var surface = args.Surface;
            var canvas = surface.Canvas;

            canvas.Scale((float)info.Width / (float)Canvas.Width); //Scale if on retina, etc.
            canvas.Clear();

            SKColor probationColor = ((Color)Application.Current.Resources["GradientStartColor"]).ToSKColor();
            SKColor backgroundColor = ((Color)Application.Current.Resources["GradientEndColor"]).ToSKColor();

            float width = 10;
            float spaceBetween = width / 2;
            int numberOfLines = 9;
            
            SKPaint barPaint = new SKPaint {
                Style = SKPaintStyle.Stroke,
                IsAntialias = true,
                StrokeWidth = width,
                StrokeCap = SKStrokeCap.Round,
                Color = backgroundColor
            };
            float height = (float)Canvas.Height;

            float MAX_HEIGHT = 60f;
            // 5·9 + 10·9 = 135 units.
            float totalCanvasWidth = spaceBetween * numberOfLines + width * numberOfLines;

            // Draw the bar lines in the gradient.

            Point p0 = new Point(0, 0);
            // Side humps at 1/6 and 5/6 use control height 20t and the middle hump 60t; the curve
            // touches 0 at 2/6 and 4/6.
            Point p1 = new Point(totalCanvasWidth * 1 / 6, MAX_HEIGHT / 3 * t);
            Point p2 = new Point(totalCanvasWidth * 2 / 6, 0);

            Point p3 = new Point(totalCanvasWidth * 3 / 6, MAX_HEIGHT * t);
            Point p4 = new Point(totalCanvasWidth * 4 / 6, 0);

            Point p5 = new Point(totalCanvasWidth * 5 / 6, MAX_HEIGHT / 3 * t);
            Point p6 = new Point(totalCanvasWidth, 0);

            for (int i = 0; i < numberOfLines; i++) {
                // Bar x positions run 10, 25, …, 130.
                float x = spaceBetween * i + width * (i + 1);
                float y = PointOnThreePartSpline(p0, p1, p2, p3, p4, p5, p6, x / totalCanvasWidth).Y;

                // Bars grow upwards from 30 units above the bottom edge.
                var end = new SKPoint(x, height - 30);
                var start = new SKPoint(x, height - (y + 30));

                // Because barPaint is shared, the gradient set here stays on every later bar.
                if (i == 3 || i == 4) {
                    barPaint.Shader = SKShader.CreateLinearGradient(end, start, new SKColor[] { backgroundColor, probationColor }, null, SKShaderTileMode.Clamp);
                }
                canvas.DrawLine(start, end, barPaint);

            }
        }

        //p0 -- start point
        //p6 -- end point
        //pi -- interior points
        //t -- % of length of the "curve." t in [0.0,1.0]
        SKPoint PointOnThreePartSpline(Point p0, Point p1, Point p2, Point p3, Point p4, Point p5, Point p6, float t) {

            SKPoint point = new SKPoint(0, 0);

            // Picks a third of the curve and rescales t into it, e.g. 70/135 ≈ 0.52 falls in the
            // middle part with a local t of about 0.57.
            if (t < 0.33) {
                point = this.PointOnQuadraticBezier(p0, p1, p2, t / 0.33f);
            } else if (t < 0.66) {
                point = this.PointOnQuadraticBezier(p2, p3, p4, (t - 0.33f) / 0.33f);
            } else {
                point = this.PointOnQuadraticBezier(p4, p5, p6, (t - 0.66f) / 0.33f);
            }

            return point;
        }

        //p0 -- start point
        //p2 -- end point
        //p1 -- middle point
        //t -- % of length of the "curve." t in [0.0,1.0]
        SKPoint PointOnQuadraticBezier(Point p0, Point p1, Point p2, float t) {
            // Equals (1−t)²p0 + 2t(1−t)p1 + t²p2; with both ends at 0, y at local 0.5 is half of
            // p1.Y, e.g. 30t for the middle hump.
            return p1
                .Add(p0.Subtract(p1).Multiply((float)Math.Pow(1 - t, 2)))
                .Add(p2.Subtract(p1).Multiply((float)Math.Pow(t, 2)))
                .ToSkPoint();
        }
    }
}
