using System.Collections.Generic;
using LANBEREX.Docstore.Fhir;
using Newtonsoft.Json;
using Hl7.Fhir.Model;
using System;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Models a software device that can publish events.  Used for counting and attribution purposes.
    /// </summary>
    public class SoftwareEventDevice : FhirEventDevice
    {
        /// <summary>
        /// FHIR uri for the source phone device(s), if known, for event attribution (FhirDevice)
        /// </summary>
        public const string UriSourcePhone = "http://fhir.vendor.example/fhir/FhirEventDevice#SourcePhone";

        /// <summary>
        /// Parameterless constructor for the sake of serializing
        /// </summary>
        public SoftwareEventDevice() { }

        /// <summary>
        /// Constructor that initializes object and wraps a Hl7.Fhir.Model.Device
        /// </summary>
        /// <param name="user">The <see cref="IdmUser"/> to associate the software with.</param>
        /// <param name="uniqueSoftwareIdentifier">A value unique for every instance of the software (so unique per mobile device on which it's installed).</param>
        /// <param name="softwareVersion">A string representing the version of the software.</param>
        /// <param name="softwareManufacturer">A string identifying the manufacturer of the software.</param>
        /// <param name="sourcePhoneIds">An optional list of phone device ids that the software data is known to have come from</param>
        public SoftwareEventDevice(IdmUser user, string uniqueSoftwareIdentifier, string softwareVersion, string softwareManufacturer, List<string> sourcePhoneIds = null)
            : base(user, InitSoftwareDevice(user, uniqueSoftwareIdentifier, softwareVersion, softwareManufacturer, sourcePhoneIds))
        {
        }
           
        /// <summary>
        /// Creates a new Hl7.Fhir.Model.Device with the specified user and software parameters.
        /// </summary>
        /// <param name="user">The <see cref="IdmUser"/> to associate the software device with.</param>
        /// <param name="uniqueSwId">Unique identifier for the software (unique per mobile device on which its installed).</param>
        /// <param name="softwareVersion">A string representing the version of the software.</param>
        /// <param name="softwareManufacturer">A string identifying the manufacturer of the software.</param>
        /// <param name="sourcePhoneIds">An optional list of phone device ids</param>
        protected static Device InitSoftwareDevice(IdmUser user, string uniqueSwId, string softwareVersion, 
            string softwareManufacturer, List<string> sourcePhoneIds = null)
        {
            // The id set by the shared initializer is overwritten on the next line with a fresh
            // random id, so the same software identifier yields a new document id on every
            // construction.
            Device device = InitDevice<SoftwareEventDevice>(user, uniqueSwId);
            device.Id = $"{IdPrefix}{IdSeparator}{Guid.NewGuid()}";
            // This replaces any identifier list built before, leaving only the unique software
            // identifier as the official one.
            device.Identifier = new List<Identifier>()
            {
                new Identifier()
                {
                    Value = uniqueSwId,
                    Use = Hl7.Fhir.Model.Identifier.IdentifierUse.Official
                }
            };
            device.Type = FhirHelperDevice.Type.ThirdPartyApp;
            device.Version = new List<Device.VersionComponent>()
            {
                new Device.VersionComponent()
                {
                    Value = softwareVersion
                }
            };
            device.Manufacturer = softwareManufacturer;
            // The source phone list is stored as a JSON extension; a null list is passed through
            // as given.
            device.SetJsonExtension(UriSourcePhone, sourcePhoneIds);
            return device;
        }

        /// <summary>
        /// Gets or set the list of phone ids that another device may be best attributed to.
        /// </summary>
        [JsonIgnore]
        public List<string> PhoneDeviceDocIds
        {
            get
            {
                try
                {
                    // A missing extension reads as an empty list, but a value that cannot be read
                    // as a string list goes to the catch below.
                    return FhirResource.GetJsonExtension<List<string>>(UriSourcePhone) ?? new List<string>();
                }
                catch (Exception) // Could have been set to anything - if something goes wrong with a FhirString then forget it - should match what's in the doc.
                {
                    // The unreadable extension is overwritten with null so that later reads stop
                    // failing, and this read returns null instead of an empty list.
                    PhoneDeviceDocIds = null;
                    return null;
                }
            }
            set => FhirResource.SetJsonExtension(UriSourcePhone, value);
        }

        /// <summary>
        /// Adds a phone device id to the set of source phone ids. 
        /// </summary>
        /// <param name="id"></param>
        public void AddPhoneDeviceDocId(string id)
        {
            // The null fallback covers the case where the getter hit an unreadable value.
            List<string> idList = PhoneDeviceDocIds ?? new List<string>();
            // Duplicates are skipped and nothing is written back, so adding an id already present
            // leaves the resource untouched.
            if (!idList.Contains(id))
            {
                idList.Add(id);
                PhoneDeviceDocIds = idList;
            }
        }
    }
}
