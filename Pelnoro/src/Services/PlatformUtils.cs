/*
 * Extension methods treat Xamarin.Forms points as 2D vectors: add, subtract, scale by a float, and
 * convert to a SkiaSharp point for drawing. Each returns a new Point and leaves both inputs as
 * they were.
 */
using SkiaSharp;
using Xamarin.Forms;

namespace Pelnoro.Services
{
    /// <summary>
    /// Vector arithmetic on Forms points, for the views that draw curves through SkiaSharp.
    /// </summary>
    public static class PlatformUtils
    {
        public static Point Add(this Point point, Point other)
        {
            return new Point(point.X + other.X, point.Y + other.Y);
        }

        public static Point Subtract(this Point point, Point other)
        {
            return new Point(point.X - other.X, point.Y - other.Y);
        }

        /// <summary>
        /// The float factor widens to double, so (1.5, 2) times 2 gives (3, 4).
        /// </summary>
        public static Point Multiply(this Point point, float factor)
        {
            return new Point(point.X * factor, point.Y * factor);
        }

        public static SKPoint ToSkPoint(this Point point)
        {
            // Narrowing each double coordinate to float can drop precision.
            return new SKPoint((float)point.X, (float)point.Y);
        }
    }
}
