/*
 * Answers whether location is needed and granted, opens the location settings, and asks for coarse
 * location permission. RequestPermission returns a completed true when the permission is already
 * held; otherwise it returns the task of _permissionRequest, which stays pending until the
 * activity passes the user's answer to OnRequestPermissionsResult. EnableServices only opens the
 * settings screen and completes at once, without waiting for the user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Location;
using Xamarin.Essentials;

namespace LANBEREX.BLE.Droid.Location
{
    /// <summary>
    /// From Android 6, a Bluetooth LE scan needs the location permission and location turned on.
    /// The permission is asked of the user on the current activity, which hands the answer back
    /// through OnRequestPermissionsResult.
    /// </summary>
    public class AndroidLocationServicesManager : LocationServicesManagerBase
    {
        /// <summary>
        /// The activity compares the request code of a permission result with this one before
        /// calling OnRequestPermissionsResult, which itself does not check it.
        /// </summary>
        public const int LocationPermissionRequestCode = 102;

        /// <summary>
        /// Replaced by each request that finds the permission missing, so the user's answer
        /// completes only the newest task.
        /// </summary>
        private TaskCompletionSource<bool> _permissionRequest;

        public AndroidLocationServicesManager(Lazy<IBLEDialogProviderFactory> bleDialogProviderFactory)
            : base(bleDialogProviderFactory)
        {
        }

        public override bool RequiresServicesForBle()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.M;
        }

        public override bool RequiresPermissionForBle()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.M;
        }

        public override bool IsEnabled =>
            ((LocationManager)Application.Context.GetSystemService(Context.LocationService)).IsLocationEnabled;

        /// <summary>
        /// The returned task is already complete; IsEnabled must be read again once the user comes
        /// back.
        /// </summary>
        public override Task EnableServices()
        {
            var intent = new Intent(Settings.ActionLocationSourceSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }

        public override bool HasPermission()
        {
            // Only coarse location is checked and requested.
            return ContextCompat.CheckSelfPermission(Application.Context, Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
        }

        public override Task<bool> RequestPermission()
        {
            if (HasPermission())
            {
                return Task.FromResult(true);
            }
            _permissionRequest = new TaskCompletionSource<bool>();
            ActivityCompat.RequestPermissions(Platform.CurrentActivity, new[] { Android.Manifest.Permission.AccessCoarseLocation }, LocationPermissionRequestCode);
            return _permissionRequest.Task;
        }

        /// <summary>
        /// The user's answer to the location permission request.
        /// </summary>
        public void OnRequestPermissionsResult(Permission[] grantResults)
        {
            // An empty result array gives false, as does any denied entry; repeated answers are
            // ignored by TrySetResult, and an answer with no request made does nothing.
            _permissionRequest?.TrySetResult(grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted));
        }
    }
}
