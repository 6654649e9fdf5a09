/*
 * Starts AppsFlyer attribution tracking and attaches a listener that prints attribution callbacks
 * to the console. ActivateAppEvents reads options from the app configuration, starts the SDK with
 * the current activity's Application and the configured developer ID, then registers the nested
 * listener. IsActivated makes later calls return early and is set only after both steps succeed.
 * Exceptions go to the base class's LogError and are not rethrown.
 */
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
        /// <summary>
        /// The setter is public, so clearing this flag lets ActivateAppEvents run the setup again.
        /// </summary>
        public bool IsActivated { get; set; }

        public AppsFlyerService(IErrorHandler errorHandler)
            : base(errorHandler)
        {
        }

        public void ActivateAppEvents()
        {
            // Checked before the try, so a repeat call skips reading the config and restarting the
            // SDK.
            if (IsActivated == true)
                return;

            try
            {
                // A missing or unreadable config entry or a null activity throws here and is
                // logged below, leaving IsActivated false.
                var options = ConfigBuilder.GetAppConfiguration().GetJson<AppsFlyerOptions>("appconfiguration-apps-flyer-options");
                // This one activity supplies the Application for Start and the context for the
                // listener registration.
                var activity = Platform.CurrentActivity;
                AppsFlyerLib.Instance.Start(activity.Application,options.DeveloperID);
                // The listener only writes the attribution callbacks to the console; no data is
                // stored.
                AppsFlyerLib.Instance.RegisterConversionListener(activity, new AppsFlyerConversionDelegate());
                IsActivated = true;
            }
            catch (Exception ex)
            {
                // Every exception is caught here, so a later call retries the whole setup.
                LogError("error while initialising AppsFlyer", ex);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the Java SDK can accept it as a listener.
        /// </summary>
        public class AppsFlyerConversionDelegate : Java.Lang.Object, IAppsFlyerConversionListener
        {
            public AppsFlyerConversionDelegate()
            {
                System.Console.WriteLine("AppsFlyerConversionDelegate called");
            }

            public void OnAppOpenAttribution(IDictionary<string, string> attributionData)
            {
                System.Console.WriteLine("OnAppOpenAttribution = " + attributionData);
            }

            public void OnAttributionFailure(string errorMessage)
            {
                System.Console.WriteLine("OnAttributionFailure = " + errorMessage);
            }

            public void OnConversionDataFail(string errorMessage)
            {
                System.Console.WriteLine("OnConversionDataFail = " + errorMessage);
            }

            public void OnConversionDataSuccess(IDictionary<string, Java.Lang.Object> conversionData)
            {
                System.Console.WriteLine("OnInstallConversionFailure = " + conversionData);
            }

            public void OnInstallConversionDataLoaded(IDictionary<string, string> conversionData)
            {
                // Unlike the other callbacks, each entry goes on its own line; a null dictionary
                // throws here.
                foreach (var item in conversionData)
                {
                    System.Console.WriteLine(item.Key + " = " + item.Value);
                }

            }

            public void OnInstallConversionFailure(string errorMessage)
            {
                System.Console.WriteLine("OnInstallConversionFailure = " + errorMessage);
            }
        }
    }
}
