using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Analytics
{
    public class AmplitudeResponse
    {
        /// <summary>
        ///     Returns the intended response to client.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }
        
        /// <summary>
        ///     Time it took for Amplitude to receive the request.
        /// </summary>
        [JsonProperty(PropertyName = "server_upload_time")]
        public long ServerUploadTime { get; set; }

        /// <summary>
        ///     Size of request.
        /// </summary>
        [JsonProperty(PropertyName = "payload_size_bytes")]
        public int PayloadSizeBytes { get; set; }

        /// <summary>
        ///     Returns how many events we sent.
        /// </summary>
        [JsonProperty(PropertyName = "events_ingested")]
        public int EventsIngested { get; set; }
    }
}
