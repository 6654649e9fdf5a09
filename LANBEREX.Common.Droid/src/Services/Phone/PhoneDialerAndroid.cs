/*
 * Opens the phone's dialer with the number filled in; the user still starts the call.
 * CanMakePhoneCalls tells whether the device reports telephony at all.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using LANBEREX.Common.Mobile.Core.Services.Phone;

namespace LANBEREX.Common.Droid.Services.Phone
{
    /// <summary>
    /// Hands the number to the phone's dialer.
    /// </summary>
    public class PhoneDialerAndroid : IPhoneDialer
    {
        public bool CanMakePhoneCalls()
        {
            return Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony);
        }

        public void MakePhoneCall(string number)
        {
            // ActionDial only fills in the dialer, so no call permission is needed.
            var intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number));
            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
