// Stand-in for the Android-only part of Xamarin.Essentials (Platform), which the netstandard
// assembly of the served package lacks; the package's other types are used as served.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}
