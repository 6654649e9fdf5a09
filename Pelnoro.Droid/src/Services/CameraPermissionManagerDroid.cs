/*
 * Requests the Android camera runtime permission and turns Android's callback-style answer into an
 * awaitable bool. RequestCameraPermissionAsync returns true at once when the permission is already
 * held. Otherwise it stores a fresh TaskCompletionSource, asks the current activity for the
 * permission and awaits that source. The awaited task is completed only in
 * OnRequestPermissionsResult, so the activity's permission result must be passed there. A denial
 * also calls the inherited HandleAccessDenied.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using LANBEREX.IDM.Mobile.Services.Camera;
using Xamarin.Essentials;
using Application = Android.App.Application;

namespace Pelnoro.Droid.Services
{
#pragma warning disable CS0618 // Type or member is obsolete

    public class CameraPermissionManagerDroid : CameraPermissionManagerBase
    {
        private const String _cameraPermission = Android.Manifest.Permission.Camera;
        /// <summary>
        /// Shared with the activity's permission callback; results carrying any other request code
        /// are ignored here.
        /// </summary>
        public const int CameraPermissionRequestCode = 101;
        /// <summary>
        /// Pending request; each DoCameraRequest replaces it, so only the latest request gets
        /// completed.
        /// </summary>
        TaskCompletionSource<bool> _cameraPermissionRequestCompletion;

        public CameraPermissionManagerDroid()
        {
        }

        public bool HasPermission()
        {
            var permissionCode = ContextCompat.CheckSelfPermission(Application.Context, _cameraPermission);
            return permissionCode == Permission.Granted;
        }

        public override async Task<bool> RequestCameraPermissionAsync()
        {
            bool result = false;

            if (HasPermission())
            {
                result = true;
            }
            else
            {
                result = await DoCameraRequest();

                if (!result)
                {
                    HandleAccessDenied();
                }
            }

            return result;
        }

        private async Task<bool> DoCameraRequest()
        {
            _cameraPermissionRequestCompletion = new TaskCompletionSource<bool>();

            // Returns immediately; the user's answer arrives later through
            // OnRequestPermissionsResult.
            ActivityCompat.RequestPermissions(Platform.CurrentActivity, new string[] { _cameraPermission }, CameraPermissionRequestCode);

            return await _cameraPermissionRequestCompletion.Task;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == CameraPermissionRequestCode)
            {
                // An empty grantResults array counts as denied; only the first entry matters
                // because one permission was requested.
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    // permissions granted
                    _cameraPermissionRequestCompletion?.TrySetResult(true);
                }
                else
                {
                    // permission denied
                    _cameraPermissionRequestCompletion.TrySetResult(false);
                }

            }
        }
    }

#pragma warning restore CS0618 // Type or member is obsolete
}
