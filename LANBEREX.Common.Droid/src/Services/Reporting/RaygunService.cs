using System;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using Mindscape.Raygun4Net;
using Xamarin.Essentials;

namespace LANBEREX.Common.Droid.Services.Reporting
{
    /// <summary>
    /// Raygun on Android: reports go through the client that MainApplication attaches with APP_KEY,
    /// timings through Raygun Pulse on the current activity.
    /// </summary>
    public class RaygunService : RaygunServiceBase
    {
        /// <summary>
        /// The app's Raygun API key.
        /// </summary>
        public const string APP_KEY = "YOUR_RAYGUN_APP_KEY";

        public RaygunService(ISystemInfoService systemInfoService, IRegionInformationService regionInformationService)
            : base(systemInfoService, regionInformationService)
        {
        }

        protected override void Send(Exception e, List<string> tags, Dictionary<string, object> attrs)
        {
            // Current is null until MainApplication attaches the client.
            RaygunClient.Current?.SendInBackground(e, tags, attrs);
        }

        public override void RegisterForCrashReporting(object activity = null)
        {
            if (RaygunClient.Current == null)
            {
                RaygunClient.Attach(APP_KEY);
            }
        }

        public override void AttachPulse()
        {
            RaygunClient.AttachPulse(Platform.CurrentActivity);
        }

        public override void LogPageView(string name, long milliseconds)
        {
            RaygunClient.Current?.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, name, milliseconds);
        }

        public override void LogNetworkCall(string name, long milliseconds)
        {
            RaygunClient.Current?.SendPulseTimingEvent(RaygunPulseEventType.NetworkCall, name, milliseconds);
        }
    }
}
