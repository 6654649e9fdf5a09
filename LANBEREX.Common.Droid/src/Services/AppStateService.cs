using Android.App;
using LANBEREX.Common.Mobile.Core.Services;

namespace LANBEREX.Common.Droid.Services
{
    /// <summary>
    /// Asks Android how important the app's process is: foreground or visible counts as foreground.
    /// </summary>
    public class AppStateService : IAppStateService
    {
        public bool IsInForeground()
        {
            var info = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(info);
            return info.Importance == ActivityManager.Importance.Foreground || info.Importance == ActivityManager.Importance.Visible;
        }
    }
}
