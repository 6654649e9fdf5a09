/*
 * Starts the Facebook SDK and its automatic app-event logging once per service instance. A
 * successful run sets IsActivated, so later calls return early. A failure is logged through the
 * base class and leaves IsActivated false, so the next call tries again.
 */
using System;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Android.App;
using Xamarin.Essentials;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.Docstore.Auth;
using LANBEREX.Common.Mobile.Core.Services;

namespace Pelnoro.Droid.Services
{
    public class FacebookService : ServiceBase,  IFacebookService
    {
        public bool IsActivated { get; set; }

        public FacebookService(IErrorHandler errorHandler)
            :base(errorHandler)
        {
        }

        public void ActivateAppEvents()
        {
            if (IsActivated == true)
                return;

            try
			{
                FacebookSdk.AutoInitEnabled = true;
                FacebookSdk.FullyInitialize();
                FacebookSdk.AutoLogAppEventsEnabled = true;
                // Needs a current activity; its Application is what gets registered.
                AppEventsLogger.ActivateApp(Platform.CurrentActivity.Application);

                IsActivated = true;
            }
			catch (Exception ex)
			{
                LogError("error while initialising facebook", ex);
			}
        }
    }
}
