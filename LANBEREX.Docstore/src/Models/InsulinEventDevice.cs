/*
 * Wraps a FHIR Device resource for an insulin-related device. The unlock-key flag is kept as a
 * boolean extension on that resource, and the source type is kept only in memory.
 * InitChronosDevice builds an active Device resource with its id taken from the Bluetooth address
 * and the user, which the four-argument constructor can then wrap.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using Hl7.Fhir.Model;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Fhir;

namespace LANBEREX.Docstore.Models
{
    public class InsulinEventDevice : FhirEventDevice
    {
        public const string UriBase = "http://www.bd.com/fhir/Device";
        public const string UriIsUnlockKey = "http://www.bd.com/fhir/Device#IsUnlockKey";

        // JSON NOTE
        // This has to be ignored so that the outgoing JSON is as expected.
        [JsonIgnore]
        public SourceType DeviceType { get; set; }

        public InsulinEventDevice()
        {
            DeviceType = SourceType.App;
            // This goes through the IsUnlockKey setter, which writes nothing when no FhirResource
            // is present.
            IsUnlockKey = false;
        }

        public InsulinEventDevice(string bleAddress, IdmUser user, Device resource, SourceType type) : base(user, resource)
        {
            DeviceType = type;
            BluetoothAddress = bleAddress;
            IsUnlockKey = false;
        }

        public static Device InitChronosDevice<T>(IdmUser user, string bleAddress) where T : FhirEventDevice
        {
            var device = new Device
            {
                Status = Device.FHIRDeviceStatus.Active
            };
            device.Id = CreateCouchId(bleAddress, user);
            device.Type = FhirHelperDevice.Type.Chronos;
            return device;
        }

        //
        // Is unlock key?
        [JsonIgnore]
        public bool IsUnlockKey
        {
            get
            {
                // With no resource or no extension the flag reads as false, so an absent flag and
                // a false one look the same.
                return FhirResource?.GetBoolExtension(UriIsUnlockKey) ?? false;
            }
            set
            {
                FhirResource?.SetBoolExtension(UriIsUnlockKey, (bool?)value);
            }
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public enum SourceType
        {
            /// <summary>
            /// The EnumMember strings are what StringEnumConverter writes and reads, so the stored
            /// text stays tied to these values rather than to the member names.
            /// </summary>
            [EnumMember(Value = "App")]
            App,
            [EnumMember(Value = "SmartPen")]
            SmartPen,
            [EnumMember(Value = "BDWC")]
            BDWC
        }
     }
}
