// Stand-in for Xamarin.Facebook (the Facebook SDK for Android): starting the SDK and activating app
// events are written to the log; nothing is sent.
using Android.App;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static bool AutoInitEnabled { get; set; }

        public static bool AutoLogAppEventsEnabled { get; set; }

        public static void FullyInitialize() => Android.Util.Log.Info("FacebookSdk", "initialized");
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public static class AppEventsLogger
    {
        public static void ActivateApp(Application application) => Android.Util.Log.Info("FacebookSdk", "app events activated");
    }
}
