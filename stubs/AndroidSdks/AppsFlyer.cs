// Stand-in for AppsFlyer's Android SDK (Com.Appsflyer): starting it and registering a conversion
// listener are written to the log; no attribution data ever comes back.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Com.Appsflyer
{
    public interface IAppsFlyerConversionListener : IJavaObject
    {
        void OnAppOpenAttribution(IDictionary<string, string> p0);
        void OnAttributionFailure(string p0);
        void OnConversionDataFail(string p0);
        void OnConversionDataSuccess(IDictionary<string, Java.Lang.Object> p0);
        void OnInstallConversionDataLoaded(IDictionary<string, string> p0);
        void OnInstallConversionFailure(string p0);
    }

    public sealed class AppsFlyerLib : Java.Lang.Object
    {
        public static AppsFlyerLib Instance { get; } = new AppsFlyerLib();

        public void Start(Application application, string devKey) => Android.Util.Log.Info("AppsFlyer", "started");

        public void RegisterConversionListener(Context context, IAppsFlyerConversionListener listener) =>
            Android.Util.Log.Info("AppsFlyer", "conversion listener registered");
    }
}
