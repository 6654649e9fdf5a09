/*
 * Builds an intent for the chosen settings screen and starts it from the application context.
 * Location and Bluetooth have their own settings actions; every other destination opens the app's
 * details page, addressed by a "package:" URI with the app's package name.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Integration;

namespace LANBEREX.BLE.Droid
{
    /// <summary>
    /// Opens the Android settings screen for a destination: location, Bluetooth, or the app's own
    /// page (for its permissions).
    /// </summary>
    public class DroidSettingsNavigation : SettingsNavigationBase
    {
        public override void NavigateToSettings(SettingsNavigationDestination destination)
        {
            var context = Application.Context;
            Intent intent;
            switch (destination)
            {
                case SettingsNavigationDestination.LocationServices:
                    intent = new Intent(Settings.ActionLocationSourceSettings);
                    break;
                case SettingsNavigationDestination.Bluetooth:
                    intent = new Intent(Settings.ActionBluetoothSettings);
                    break;
                default:
                    intent = new Intent(Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + context.PackageName));
                    break;
            }
            // The application context is not an activity, so Android requires NewTask to start an
            // activity from it.
            intent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }
    }
}
