using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Analytics
{
    /// <summary>
    /// AD848: wrapper service to track events for multiple 3rd party analytics partners
    /// </summary>
    public interface IAnalyticsService
    {
        Task CreateSession(AnalyticsSessionType option, string appStateManagerState);

        Task TrackEvent(string eventType, Dictionary<string, string> eventProperties);

        /// <summary>
        /// Returns without a task, so the caller cannot observe when the event finishes or whether
        /// it fails.
        /// </summary>
        void TrackEventInBackground(string eventType, Dictionary<string, string> eventProperties = null);

        /// <summary>
        /// The meaning of the returned bool is not defined by this interface.
        /// </summary>
        bool Stop();
    }
}
