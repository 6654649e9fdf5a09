/*
 * Colours the current activity's status bar, either fully transparent or half-transparent black
 * behind popups. Both methods act only on API 21 and later. They change the window of whichever
 * activity is current at call time.
 */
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
            // SetStatusBarColor exists only from API 21; earlier versions fail this check and
            // leave the bar uncoloured.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window window = Platform.CurrentActivity.Window;
                window.SetStatusBarColor(Color.Transparent);
            }
        }

        public void SetStatusBarColorForPopup()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window window = Platform.CurrentActivity.Window;
                // Alpha 128 of 255 is about half opacity over black.
                window.SetStatusBarColor(Color.Argb(128, 0, 0, 0));
            }
        }
    }
}
