using System;
using Android.App;
using Android.Gms.Ads.Identifier;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;

namespace LANBEREX.Common.Droid.Services
{
    /// <summary>
    /// The device's advertising id from Google Play services; null when they cannot give one.
    /// </summary>
    public class AdvertisingService : IAdvertisingService
    {
        public string GetAdvertisingID()
        {
            try
            {
                return AdvertisingIdClient.GetAdvertisingIdInfo(Application.Context).Id;
            }
            catch (Exception ex)
            {
                Logger.Warn("Advertising id not available", ex);
                return null;
            }
        }
    }
}
