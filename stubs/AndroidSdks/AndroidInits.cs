// Stand-ins for the Android-only starts of three libraries, which need nothing here:
// Couchbase Lite's Android support (loads the native store and sets its folder on a phone; the
// Couchbase stand-in is managed and keeps its own folder), Rg.Plugins.Popup's Android platform and
// ZXing.Net.Mobile.Forms' Android platform (the Forms UI stand-ins run on the headless platform).
using Android.Content;

namespace Couchbase.Lite.Support
{
    public static class Droid
    {
        public static void Activate(Context context)
        {
        }
    }
}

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
