// Stand-ins for the Android-only starts of two libraries, which need nothing here:
// Rg.Plugins.Popup's Android platform and ZXing.Net.Mobile.Forms' Android platform (the Forms UI
// stand-ins run on the headless platform).
using Android.Content;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context)
        {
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
