/*
 * Maps a lookup ID to an identity user ID and to that user's account-related identifiers, saved as
 * one JSON document.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    public class UserLookup : DocBaseModel
    {
        public UserLookup()
        {
        }

        /// <summary>
        /// The id is stored as given, with no prefix added. idmUserId fills both SubjectId and
        /// IdmUserId, so the two start equal but can later be changed independently.
        /// </summary>
        public UserLookup(string id, string idmUserId)
            : this()
        {
            Id = id;
            SubjectId = idmUserId;
            IdmUserId = idmUserId;
        }

        [JsonProperty("idmUserId")]
        public string IdmUserId { get; set; }

        [JsonProperty("syncGatewayId")]
        public string SyncGatewayId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "supportIdentifier")]
        public string SupportIdentifier { get; set; }

        [JsonProperty(PropertyName = "prescriptionCode")]
        public string PrescriptionCode { get; set; }

        /// <summary>
        /// The third-party meter account's provisioning response, kept for later requests.
        /// </summary>
        [JsonProperty(PropertyName = "caldaraUserProvision")]
        public string CaldaraUserProvision { get; set; }
    }
}
