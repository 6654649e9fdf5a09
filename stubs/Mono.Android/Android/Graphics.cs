// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: colors, typefaces
// and drawables as plain values (nothing is drawn).
using System;

namespace Android.Graphics
{
    /// <summary>An ARGB color, convertible to the int Android uses.</summary>
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF);
        }

        public static Color Transparent => new Color(0);

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    public sealed class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        internal Color Color { get; }

        internal PorterDuff.Mode Mode { get; }
    }

    public enum TypefaceStyle
    {

        Normal = 0,

        Bold = 1
    }

    public sealed class Typeface : Java.Lang.Object
    {
        Typeface(string familyName, TypefaceStyle style)
        {
            FamilyName = familyName;
            Style = style;
        }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        internal string FamilyName { get; }

        public TypefaceStyle Style { get; }

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource: it keeps its color filter.</summary>
    public class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        /// <summary>
        /// This stub only keeps the filter so it can be read back later; Android also redraws the
        /// drawable with it, and nothing is drawn here.
        /// </summary>
        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        internal Drawable[] Layers { get; }
    }

    public sealed class Icon : Java.Lang.Object
    {
        internal Icon(int resId)
        {
            ResId = resId;
        }

        public int ResId { get; }
    }
}
