// Stand-ins for the Android parts of two libraries: the starts of Rg.Plugins.Popup's and
// ZXing.Net.Mobile.Forms' Android platforms, which need nothing here (the Forms UI stand-ins run on
// the headless platform), and Rg.Plugins.Popup's back key for the activity (SendBackPressed).
using System;
using System.Linq;
using Android.Content;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context)
        {
        }

        /// <summary>
        /// The activity's back key: the popup on top takes it, or, if it does not, is popped through
        /// PopupNavigation; with no popup shown, the fallback (the activity's own handling) runs.
        /// Returns whether a popup was shown.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!popup.SendBackButtonPressed())
            {
                _ = PopupNavigation.Instance.RemovePageAsync(popup);
            }
            return true;
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
