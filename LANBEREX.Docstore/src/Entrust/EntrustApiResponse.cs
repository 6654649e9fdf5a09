/*
 * Classes that Json.NET fills from a JSON object with "type", "message" and "enrollment" members,
 * plus a holder that pairs a P12 value with its passphrase. Every enrollment field stays a raw
 * string, so no date, number or certificate parsing happens during deserialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Entrust
{
    public class EntrustApiResponse
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("message")]
        public EntrustMessage Message { get; set; }

        [JsonProperty("enrollment")]
        public EntrustEnrollment Enrollment { get; set; }
    }

    public class EntrustEnrollment
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("subjectName")]
        public string SubjectName { get; set; }

        [JsonProperty("issuerName")]
        public string IssuerName { get; set; }

        /// <summary>
        /// Kept as a single string; no date range is parsed here.
        /// </summary>
        [JsonProperty("validityPeriod")]
        public string ValidityPeriod { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Certificate text; UserCertResponse strips the BEGIN/END CERTIFICATE lines and newlines
        /// from it before storing.
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }
    }

    public class EntrustMessage
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Untyped entries, so each item becomes whatever Json.NET produces for that token, such as
        /// a JObject or a primitive value.
        /// </summary>
        [JsonProperty("details")]
        public List<object> Details { get; set; }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Json.NET uses the C# names P12 and Passphrase.
    /// </summary>
    public class EntrustCertificateInformation
    {
        public string P12 { get; set; }
        public string Passphrase { get; set; }
    }
}
