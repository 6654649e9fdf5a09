// Stand-in for SkiaSharp.Views.Forms (not served by NuGet): an SKCanvasView that paints on a real
// SkiaSharp surface of its own size. InvalidateSurface posts one repaint to the main thread, as the
// platform does, and a view that gets its size is painted too; each paint creates an SKSurface
// over an SKImageInfo of the view's width and height (one pixel a unit) and raises PaintSurface on
// it. The platform side hands touches in through OnTouch. Also the colour conversions. Not
// SkiaSharp's code.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKPoint location)
        {
            Location = location;
        }

        public SKPoint Location { get; }
    }

    public class SKCanvasView : View
    {
        private bool _paintPending;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get; set; }

        /// <summary>
        /// Asks for a repaint. Several requests before the main thread gets to it make one paint.
        /// </summary>
        public void InvalidateSurface()
        {
            if (_paintPending)
            {
                return;
            }
            _paintPending = true;
            Device.BeginInvokeOnMainThread(Paint);
        }

        /// <summary>
        /// Called by the platform with a touch on the view; raised as Touch when touch events are enabled.
        /// </summary>
        public void OnTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                Touch?.Invoke(this, e);
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        private void Paint()
        {
            _paintPending = false;
            var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
            // A view that has no size yet has nothing to paint on.
            if (info.Width <= 0 || info.Height <= 0)
            {
                return;
            }
            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }

        public static Color ToFormsColor(this SKColor color)
        {
            return Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);
        }
    }
}
