// Stand-in for Google Play services' advertising id client (Android.Gms.Ads.Identifier): the
// device's advertising id is a random UUID made once per process, with ad tracking not limited.
using System;
using Android.Content;

namespace Android.Gms.Ads.Identifier
{
    public static class AdvertisingIdClient
    {
        static readonly Info DeviceInfo = new Info(Guid.NewGuid().ToString(), false);

        public static Info GetAdvertisingIdInfo(Context context) => DeviceInfo;

        public sealed class Info : Java.Lang.Object
        {
            public Info(string id, bool isLimitAdTrackingEnabled)
            {
                Id = id;
                IsLimitAdTrackingEnabled = isLimitAdTrackingEnabled;
            }

            public string Id { get; }

            public bool IsLimitAdTrackingEnabled { get; }
        }
    }
}
