using Android.Graphics;
using Android.OS;
using Android.Views;
using LANBEREX.IDM.Mobile.Services;
using Xamarin.Essentials;

namespace Pelnoro.Droid.Services
{
    public class StatusBarStyleService : IStatusBarStyleService
    {
        public void SetTransparentStatusBar()
        {
            // SetStatusBarColor takes effect only from API 21; earlier versions pass this check
            // but do not colour the bar.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                Window window = Platform.CurrentActivity.Window;
                window.SetStatusBarColor(Color.Transparent);
            }
        }

        public void SetStatusBarColorForPopup()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                Window window = Platform.CurrentActivity.Window;
                // Half-opaque black, so the status bar is dimmed along with a popup overlay.
                window.SetStatusBarColor(Color.Argb(128, 0, 0, 0));
            }
        }
    }
}
