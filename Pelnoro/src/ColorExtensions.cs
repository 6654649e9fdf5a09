using Xamarin.Forms;

namespace Pelnoro
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Converts a Color class to a string such as "#000000".
        /// </summary>
        public static string ColorToString(this Color color)
        {
            // Each component from 0 to 1 is scaled to 0 to 255 and truncated. For example, R = 0.5
            // gives 127, written as "7F".
            var r = (int)(color.R * 255);
            var g = (int)(color.G * 255);
            var b = (int)(color.B * 255);
            var a = (int)(color.A * 255);
            return $"#{r:X2}{g:X2}{b:X2}";
        }
    }
}
