/*
 * Describes a glucose data source, either an app or a meter, as a FHIR device event. It adds a
 * connection status, a display name, and update and sync times, which Json.NET writes under their
 * lower-case names. DeviceType and UniqueId are left out of JSON. The static InitBGMDevice builds
 * the FHIR Device that the constructors then wrap.
 */
using System;
using System.Runtime.Serialization;
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LANBEREX.Docstore.Models
{
    public class GlucoseEventDevice : FhirEventDevice
    {

        /// <summary>
        /// StringEnumConverter writes each member by its EnumMember text instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum SourceType
        {
            [EnumMember(Value = "App")] App,

            [EnumMember(Value = "Glucometer")] Glucometer
        }
        
        [JsonIgnore]
        public SourceType DeviceType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ConnectionStatus
        {
            [EnumMember(Value = "NotConnected")] NotConnected,
            [EnumMember(Value = "Connected")] Connected
        }

        /// <summary>
        /// Without a resource or type, the device defaults to App.
        /// </summary>
        public GlucoseEventDevice()
        {
            DeviceType = SourceType.App;
        }

        public GlucoseEventDevice(IdmUser user, Device resource, SourceType type) : base(user, resource)
        {
            DeviceType = type;
        }

        /// <summary>
        /// Also records the given address in the base's BluetoothAddress.
        /// </summary>
        public GlucoseEventDevice(string bleAddress, IdmUser user, Device resource,
            SourceType type) : base(user, resource)
        {
            DeviceType = type;
            BluetoothAddress = bleAddress;
        }

        //---BG Meter-Specific Information
        public static Device InitBGMDevice<T>(IdmUser user, string bleAddress)
            where T : FhirEventDevice
        {
            // The ID comes from CreateCouchId on the Bluetooth address and user, and the device is
            // marked active and typed as a blood glucose meter.
            var fhirDevice = new Device
            {
                Id = CreateCouchId(bleAddress, user), // bluetooth address as device identifier 
                Status = Device.FHIRDeviceStatus.Active,
                Type = FhirHelperDevice.Type.BGM //The device is a blood glucose meter
            };
            return fhirDevice;
        }

        [JsonIgnore]
        public string UniqueId { get; set; }
        
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("status")]
        public ConnectionStatus Status { get; set; }
        
        [JsonProperty("updatedOn")]
        public DateTimeOffset UpdatedOn { get; set; }
        
        [JsonProperty("lastSyncedOn")]
        public DateTimeOffset LastSyncedOn { get; set; }
        
    }
}
