using System;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Mobile.Core.Services.Reporting
{
    /// <summary>
    /// Shared part of the platform Raygun services: every report carries the user's region, country
    /// and language as tags; the platform sends it and times pages and network calls.
    /// </summary>
    public abstract class RaygunServiceBase : IRaygunService
    {
        /// <summary>
        /// Tag naming the environment that a report comes from.
        /// </summary>
        public static readonly string RAYGUN_ENVIORNMENT = "Production";

        protected readonly ISystemInfoService SystemInfoService;
        protected readonly IRegionInformationService RegionInformationService;

        protected RaygunServiceBase(ISystemInfoService systemInfoService, IRegionInformationService regionInformationService)
        {
            SystemInfoService = systemInfoService;
            RegionInformationService = regionInformationService;
        }

        public void SendInBackground(Exception e)
        {
            SendInBackground(e, null, null);
        }

        public void SendInBackground(Exception e, List<string> tags)
        {
            SendInBackground(e, tags, null);
        }

        public void SendInBackground(Exception e, Dictionary<string, object> attrs)
        {
            SendInBackground(e, null, attrs);
        }

        public void SendInBackground(Exception e, List<string> tags, Dictionary<string, object> attrs)
        {
            var allTags = new List<string>(tags ?? new List<string>());
            // A region service that cannot answer yet leaves the report without these tags.
            try
            {
                AddTag(allTags, "REGION", RegionInformationService?.GetRegion());
                AddTag(allTags, "COUNTRY", RegionInformationService?.GetCountry());
                AddTag(allTags, "LANGUAGE", RegionInformationService?.GetLanguage());
            }
            catch (Exception)
            {
            }
            Send(e, allTags, attrs ?? new Dictionary<string, object>());
        }

        static void AddTag(List<string> tags, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                tags.Add($"{name}-{value}");
            }
        }

        protected abstract void Send(Exception e, List<string> tags, Dictionary<string, object> attrs);

        public abstract void RegisterForCrashReporting(object activity = null);

        /// <summary>
        /// Starts timing the app's pages.
        /// </summary>
        public abstract void AttachPulse();

        public abstract void LogPageView(string name, long milliseconds);

        public abstract void LogNetworkCall(string name, long milliseconds);
    }
}
