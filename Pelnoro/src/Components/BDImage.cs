using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// The app's image: a cached image whose drawing can be tinted in one colour (the SVG icons).
    /// </summary>
    public class BDImage : CachedImage
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(BDImage), Color.Default);

        /// <summary>
        /// Colour that the platform paints the image in; Default leaves the image as it is.
        /// </summary>
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
