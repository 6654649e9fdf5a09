using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Organization = Hl7.Fhir.Model.Organization;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Represents a device that can be used as a reference to another event.
    /// </summary>
    public class FhirEventDevice : FhirDocument<Device>
    {
        public const string UriBase = "http://www.bd.com/fhir/FhirEventDevice";
        public const string IdPrefix = "dev";

        public FhirEventDevice()
        {
        }

        public static bool IsFhirEventDeviceId(string id)
        {
            return id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates the couchbase identifier for a device, this is for a device attached to a user.
        /// </summary>
        /// <param name="bluetoothAddress">The bluetooth address.</param>
        /// <param name="user">The device's owner.</param>
        public static string CreateCouchId(string bluetoothAddress, IdmUser user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            // Colons become dashes and spaces are dropped, e.g. "AA:BB: CC" becomes "AA-BB-CC"; a
            // null address leaves an empty final segment.
            string bleMac = bluetoothAddress?.Replace(':', '-').Replace(" ", string.Empty);
            // Unlike the exercise id there is no "..", so this only satisfies IsFhirEventDeviceId
            // if IdSeparator is ".".
            return $"{IdPrefix}{IdSeparator}{user.FhirResource.Id}{IdSeparator}{bleMac}";
        }

        /// <summary>
        /// Constructs a device object
        /// </summary>
        public FhirEventDevice(IdmUser user, Device resource) : base(resource)
        {
            // Throws NullReferenceException on a null user.
            this.SubjectId = user.Id;
        }

        public FhirEventDevice(string bleAddress, IdmUser user, Device resource) : this(user, resource)
        {
            this.BluetoothAddress = bleAddress;
        }

        // Really shouldn't be here but, putting here because we need these values for the UI to pass into the
        // doc store. 

        /// <summary>
        /// iOS only gives us a platform value
        /// </summary>
        [JsonProperty(PropertyName = "ble.paired")]
        public bool BluetoothPaired { get; set; }

        /// <summary>
        /// Also a random identifier from iOS for UI-purposes.
        /// </summary>
        [JsonProperty(PropertyName = "ble.address")]
        public string BluetoothAddress { get; set; }

        /// <summary>
        /// Mapping for iOS purposes
        /// </summary>
        [JsonProperty(PropertyName = "ddmeta")]
        public IDictionary<string, object> DeviceMetadata { get; set; }

        protected static Device InitDevice<T>(IdmUser user, string id)
            where T : FhirEventDevice
        {
            // The type parameter is not used; the id here is taken as the Bluetooth address for
            // CreateCouchId.
            var device = new Device()
            {
                Id = CreateCouchId(id, user),
                Type = FhirHelperDevice.Type.BDAppWithName("LANBEREX"),
                Status = Device.FHIRDeviceStatus.Active
            };

            return device;
        }

        [JsonIgnore]
        public string Identifier
        {
            get => this.FhirResource?.Identifier?.Find(x => x.Use == Hl7.Fhir.Model.Identifier.IdentifierUse.Official)?.Value;
            set
            {
                // Stays -1 when the list was just created, so the new identifier is appended.
                int idx = -1;
                if (this.FhirResource.Identifier == null)
                {
                    this.FhirResource.Identifier = new List<Identifier>();
                }
                else
                {
                    idx = this.FhirResource.Identifier.FindIndex(id => id.Use == Hl7.Fhir.Model.Identifier.IdentifierUse.Official);
                }

                var identifier = new Identifier()
                {
                    Value = value,
                    Use = Hl7.Fhir.Model.Identifier.IdentifierUse.Official
                };

                if (idx < 0)
                {
                    this.FhirResource.Identifier.Add(identifier);
                }
                else
                {
                    // Replaces only the first Official identifier; others are kept.
                    this.FhirResource.Identifier[idx] = identifier;
                }
            }
        }

        [JsonIgnore]
        public string Version
        {
            // Reads the last version entry; the setter always replaces the whole list with a
            // single entry.
            get => this.FhirResource?.Version?.FindLast(_ => true)?.Value;
            set { this.FhirResource.Version = new List<Device.VersionComponent>() { new Device.VersionComponent() { Value = value } }; }
        }

        [JsonIgnore]
        public string Manufacturer
        {
            get => this.FhirResource?.Manufacturer;
            set => this.FhirResource.Manufacturer = value;
        }

        [JsonIgnore]
        public string Display { get; set; }
    }
}
