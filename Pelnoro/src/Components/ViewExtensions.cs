using Xamarin.Forms;

namespace Pelnoro.Components
{
    public static class ViewExtensions
    {
        /// <summary>
        /// The font of the family in the given style, named as the font files are:
        /// "SourceSansPro-Bold", "Fieldwork-Regular" and so on.
        /// </summary>
        public static string GetFontFamily(this FontAttributes attributes, FontFamilyType fontFamily = FontFamilyType.SourceSansPro)
        {
            string style;
            switch (attributes)
            {
                case FontAttributes.Bold:
                    style = "Bold";
                    break;
                case FontAttributes.Italic:
                    style = "Italic";
                    break;
                case FontAttributes.Bold | FontAttributes.Italic:
                    style = "BoldItalic";
                    break;
                default:
                    style = "Regular";
                    break;
            }
            return $"{fontFamily}-{style}";
        }

        /// <summary>
        /// The font that an element with these attributes shows in.
        /// </summary>
        public static string GetFontFamily(this Element element, FontAttributes attributes, FontFamilyType fontFamily = FontFamilyType.SourceSansPro)
        {
            return attributes.GetFontFamily(fontFamily);
        }

        /// <summary>
        /// Whether a point in the view's own units lies on the view.
        /// </summary>
        public static bool PointIsWithinBounds(this View view, Point point)
        {
            return point.X >= 0 && point.Y >= 0 && point.X <= view.Width && point.Y <= view.Height;
        }
    }
}
