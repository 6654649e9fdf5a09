using Android.App;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Droid.Services.SystemService
{
    /// <summary>
    /// Screen size from the display metrics: pixels over dots per inch.
    /// </summary>
    public class ScreenSizeService : IScreenSizeService
    {
        public double GetScreenWidthInches()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            return metrics.WidthPixels / metrics.Xdpi;
        }

        public double GetScreenHeightInches()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            return metrics.HeightPixels / metrics.Ydpi;
        }

        public double GetBottomSoftNavigationHeight()
        {
            var resources = Application.Context.Resources;
            // The system's navigation_bar_height dimension; a device without one has no bar.
            var id = resources.GetIdentifier("navigation_bar_height", "dimen", "android");
            return id > 0 ? resources.GetDimensionPixelSize(id) / resources.DisplayMetrics.Density : 0;
        }
    }
}
