/*
 * Gives the base system info service Android's values for the device id, the carrier and the
 * screen size in pixels. The width and height go into the base's cached fields when the base asks
 * for an update.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Telephony;
using LANBEREX.Common.Mobile.Services.SystemService;

namespace LANBEREX.Common.Droid.Services.SystemService
{
    /// <summary>
    /// Android device details: the Android id, the network operator and the screen in pixels.
    /// </summary>
    public class SystemInfoNativeService : SystemInfoService
    {
        public override string GetDeviceId()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        public override string GetDeviceCarrier()
        {
            var telephony = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            // A device without a telephony service gives null here; the operator name itself may
            // be empty when no network is registered.
            return telephony?.NetworkOperatorName;
        }

        protected override void UpdateCachedDisplayDimensions()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            // The display metrics follow the current orientation, so width and height swap when
            // the device is rotated.
            _cachedWidth = metrics.WidthPixels;
            _cachedHeight = metrics.HeightPixels;
        }
    }
}
