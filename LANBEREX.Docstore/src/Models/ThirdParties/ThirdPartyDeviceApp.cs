/*
 * Describes a third-party device or app under camelCase JSON names, with type, status and
 * capability flags, and three timestamps that default to the creation time.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models.ThirdParties
{
    public class ThirdPartyDeviceApp
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("uniqueId")]
        public string UniqueId { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("brand")]
        public string Brand { get; set; }
        
        [JsonProperty("type")]
        public ThirdPartyDeviceAppType Type { get; set; }
        
        [JsonProperty("status")]
        public ThirdPartyDeviceAppStatus Status { get; set; }
        
        [JsonProperty("detailedType")]
        public ThirdPartySupportedDevicesApps DetailedType { get; set; }
        
        /// <summary>
        /// Both capability flags stay false unless they are set.
        /// </summary>
        [JsonProperty("requiresBluetooth")]
        public bool RequiresBluetooth { get; set; } = false;
        
        [JsonProperty("supportsMultipleConnections")]
        public bool SupportsMultipleConnections { get; set; } = false;
        
        [JsonProperty("customIcon")]
        public string CustomIcon { get; set; }
               
        /// <summary>
        /// Each initializer reads the local clock separately; when Json.NET deserializes an
        /// instance, timestamps absent from the JSON keep these construction times.
        /// </summary>
        [JsonProperty("createdOn")]
        public DateTimeOffset CreatedOn { get; set; } = DateTimeOffset.Now;

        [JsonProperty("updatedOn")]
        public DateTimeOffset UpdatedOn { get; set; } = DateTimeOffset.Now;

        [JsonProperty("lastSyncedOn")]
        public DateTimeOffset LastSyncedOn { get; set; } = DateTimeOffset.Now;        
    }
}
