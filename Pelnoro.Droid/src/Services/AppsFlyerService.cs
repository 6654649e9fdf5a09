using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Docstore.Auth;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using Com.Appsflyer;
using Xamarin.Essentials;

namespace Pelnoro.Droid.Services
{
    public class AppsFlyerService : ServiceBase,  IAppsFlyerService
    {
        public bool IsActivated { get; set; }

        public AppsFlyerService(IErrorHandler errorHandler)
            : base(errorHandler)
        {
        }

        public void ActivateAppEvents()
        {
            if (IsActivated == true)
                return;

            try
            {
                // A missing or unreadable config entry or a null activity throws here and is
                // logged below, leaving IsActivated false.
                var options = ConfigBuilder.GetAppConfiguration().GetJson<AppsFlyerOptions>("appconfiguration-apps-flyer-options");
                var activity = Platform.CurrentActivity;
                AppsFlyerLib.Instance.Start(activity.Application,options.DeveloperID);
                // The listener only writes the attribution callbacks to the console; no data is
                // stored.
                AppsFlyerLib.Instance.RegisterConversionListener(activity, new AppsFlyerConversionDelegate());
                IsActivated = true;
            }
            catch (Exception ex)
            {
                LogError("error while initialising AppsFlyer", ex);
            }
        }

        public class AppsFlyerConversionDelegate : Java.Lang.Object, IAppsFlyerConversionListener
        {
            public AppsFlyerConversionDelegate()
            {
                System.Console.WriteLine("AppsFlyerConversionDelegate called");
            }

            public void OnAppOpenAttribution(IDictionary<string, string> p0)
            {
                System.Console.WriteLine("OnAppOpenAttribution = " + p0);
            }

            public void OnAttributionFailure(string p0)
            {
                System.Console.WriteLine("OnAttributionFailure = " + p0);
            }

            public void OnConversionDataFail(string p0)
            {
                System.Console.WriteLine("OnConversionDataFail = " + p0);
            }

            public void OnConversionDataSuccess(IDictionary<string, Java.Lang.Object> p0)
            {
                System.Console.WriteLine("OnInstallConversionFailure = " + p0);
            }

            public void OnInstallConversionDataLoaded(IDictionary<string, string> p0)
            {
                foreach (var item in p0)
                {
                    System.Console.WriteLine(item.Key + " = " + item.Value);
                }

            }

            public void OnInstallConversionFailure(string p0)
            {
                System.Console.WriteLine("OnInstallConversionFailure = " + p0);
            }
        }
    }
}
