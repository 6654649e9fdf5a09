using Newtonsoft.Json;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Analytics
{
    /// <summary>
    /// Body of a batch upload: one API key and a list of events sent in a single request.
    /// </summary>
    public class AmplitudeRequest
    {
        /// <summary>
        ///     Amplitude API key
        /// </summary>
        [JsonProperty(PropertyName = "api_key")]
        public string ApiKey { get; set; }

        /// <summary>
        ///     List of log events to save in Amplitude
        /// </summary>
        [JsonProperty(PropertyName = "events")]
        public List<AmplitudeEventLogEntry> Events { get; set; }
    }
}
