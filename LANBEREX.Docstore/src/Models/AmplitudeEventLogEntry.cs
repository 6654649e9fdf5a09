/*
 * Holds one analytics event as a log entry ready for JSON, with each property written under a
 * snake_case field name through JsonProperty. The id inherited from EventLogEntry is exposed as
 * insert_id. User properties start as an empty dictionary, while event properties start null until
 * callers assign them. AddSupportIdentifier writes the support id into the user properties under a
 * fixed key, apart from the "sid" field.
 */
namespace LANBEREX.Docstore.Models
{
    using Newtonsoft.Json;

    using System.Collections.Generic;

    /// <summary>
    /// Event log entry whose JSON names follow the analytics service's snake_case field names.
    /// </summary>
    public class AmplitudeEventLogEntry : EventLogEntry
    {
        public AmplitudeEventLogEntry()
        {
        }

        public AmplitudeEventLogEntry(IdmUser user)
            :base(user)
        {
        }

        /// <summary>
        /// Read-only and computed from the inherited Id, so the serialized insert_id always matches
        /// the entry id, and JSON input cannot set it.
        /// </summary>
        [JsonProperty(PropertyName = "insert_id")]
        public string InsertId => this.Id;

        [JsonProperty(PropertyName = "device_id")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "event_type")]
        public string EventType { get; set; }

        [JsonProperty(PropertyName = "time")]
        public long Time { get; set; }

        /// <summary>
        /// Starts as an empty dictionary so callers can add entries at once; the setter can still
        /// replace it with null, which AddSupportIdentifier handles.
        /// </summary>
        [JsonProperty(PropertyName = "user_properties")]
        public Dictionary<string, string> UserProperties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// No initializer, so this stays null until assigned.
        /// </summary>
        [JsonProperty(PropertyName = "event_properties")]
        public Dictionary<string, string> EventProperties { get; set; }

        [JsonProperty(PropertyName = "app_version")]
        public string AppVersion { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }

        [JsonProperty(PropertyName = "os_name")]
        public string OsName { get; set; }

        [JsonProperty(PropertyName = "os_version")]
        public string OsVersion { get; set; }

        [JsonProperty(PropertyName = "device_brand")]
        public string DeviceBrand { get; set; }

        [JsonProperty(PropertyName = "device_manufacturer")]
        public string DeviceManufacturer { get; set; }

        [JsonProperty(PropertyName = "device_model")]
        public string DeviceModel { get; set; }

        [JsonProperty(PropertyName = "ip")]
        public string Ip { get; set; }

        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }

        /// <summary>
        /// Nullable, so an entry with no session holds null instead of a number.
        /// </summary>
        [JsonProperty(PropertyName = "session_id")]
        public long? SessionId { get; set; }

        [JsonProperty(PropertyName = "idfa")]
        public string Idfa { get; set; }

        [JsonProperty(PropertyName = "adid")]
        public string Adid { get; set; }

        /// <summary>
        /// Written as "sid"; AddSupportIdentifier does not set this property, only the user
        /// properties entry.
        /// </summary>
        [JsonProperty(PropertyName = "sid")]
        public string SupportIdentifier { get; set; }

        [JsonProperty(PropertyName = "region")]
        public string Region { get; set; }

        /// <summary>
        /// Kept out of the JSON payload; used only locally.
        /// </summary>
        [JsonIgnore]
        public int ReQueueCount { get; set; }

        /// <summary>
        /// Always leaves the given value under "Support Identifier"; a different existing value is
        /// logged and then replaced.
        /// </summary>
        public void AddSupportIdentifier(string supportIdentifier)
        {
            // The setter may have left null here, so a fresh dictionary is made before the key
            // lookups below.
            if (this.UserProperties == null)
            {
                this.UserProperties = new Dictionary<string, string>();
            }

            if (!this.UserProperties.ContainsKey("Support Identifier"))
            {
                this.UserProperties.Add("Support Identifier", supportIdentifier);
            }
            else
            { // this should never happen
                // The stored value is compared with string Equals, which is ordinal and
                // case-sensitive, so ids differing only in case count as a mismatch.
                if (!this.UserProperties["Support Identifier"].Equals(supportIdentifier))
                {
                    // Only a mismatch is logged; an equal value passes silently to the assignment
                    // below.
                    DocstoreLogger.Warn("This is odd... the support identifier on the amp event doesn't match the user provided support id.  Overwriting.", null);
                }
            }

            // Runs on both branches, so the add branch assigns the same value twice with no
            // effect.
            this.UserProperties["Support Identifier"] = supportIdentifier;
        }
    }
}
