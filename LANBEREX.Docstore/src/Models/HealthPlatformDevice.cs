/*
 * Records a connected health platform as a software device. Its platform type, connection status
 * and three timestamps are kept as FHIR extensions on the underlying resource rather than as JSON
 * fields. Each property reads and writes one extension URI built from HpdUriBase, so the values
 * travel with the resource itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Models
{
    public class HealthPlatformDevice : SoftwareEventDevice
    {

        //-- Health Platform specific constants
        public      const string HpdUriBase                 = "http://www.healthvendor.example/fhir/HealthPlatform";
        public      const string UriPlatformType            = HpdUriBase                    + "#PlatformType";
        public      const string UriConnectionStatus        = HpdUriBase                    + "#ConnectionStatus";
        public      const string UriConnectionUpdatedOn     = HpdUriBase                    + "#ConnectionUpdatedOn";
        public      const string UriBgLastSyncTimeStamp     = HpdUriBase                    + "#BgLastSyncTimeStamp";
        public      const string UriStepsLastSyncTimeStamp  = HpdUriBase                    + "#StepsLastSyncTimeStamp";

        
        /// <summary>
        /// EnumMember gives the JSON text, but the Platform property stores the integer value, so
        /// reordering these members changes how saved extensions read back.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum PlatformType
        {
            [EnumMember(Value = "HealthKit")] HealthKit,
            [EnumMember(Value = "googleFit")] GoogleFit,
            [EnumMember(Value = "fitbit")] FitBit,
            [EnumMember(Value = "samsungHealth")] SamsungHealth
        }

        /// <summary>
        /// ConnectionStatus stores this as an integer extension, so member order is part of the
        /// saved data.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]

        public enum ConnectionStatusType
        {
            [EnumMember(Value = "NotStarted")] NotStarted,
            [EnumMember(Value = "Connected")] Connected,
            [EnumMember(Value = "Disconnected")] Disconnected,
            [EnumMember(Value = "Syncing")] Syncing
        }
        
        public HealthPlatformDevice()
        {
        }

        /// <summary>
        /// Passes every argument to the software device base; sourcePhoneIds may be omitted.
        /// </summary>
        public HealthPlatformDevice(IdmUser user, string uniqueSoftwareIdentifier, string softwareVersion,
            string softwareManufacturer, List<string> sourcePhoneIds = null) : base(user, uniqueSoftwareIdentifier,
            softwareVersion, softwareManufacturer, sourcePhoneIds)
        {
            
        }

        
        [JsonIgnore]
        public PlatformType? Platform
        {
            // The int extension is cast back to the enum, and setting null hands a null int to
            // SetIntExtension.
            get => FhirResource.GetIntExtension(UriPlatformType).LetAs(x => (PlatformType)x);
            set => FhirResource.SetIntExtension(UriPlatformType, value == null ? null : (int)value);
        }

        [JsonIgnore]
        public ConnectionStatusType? ConnectionStatus
        {
            get => FhirResource.GetIntExtension(UriConnectionStatus).LetAs(x => (ConnectionStatusType)x);
            set => FhirResource.SetIntExtension(UriConnectionStatus, value == null ? null : (int)value);
        }


        [JsonIgnore]
        public DateTimeOffset? ConnectionUpdatedOn
        {
            // The connection change time sits in its own extension, separate from the
            // per-data-type sync times below.
            get => FhirResource.GetDateTimeOffsetExtension(UriConnectionUpdatedOn);
            set => FhirResource.SetDateTimeOffsetExtension(UriConnectionUpdatedOn, value);
        }
        
        [JsonIgnore]
        public DateTimeOffset? BgLastSyncTimeStamp
        {
            // The glucose sync time is kept apart from the step sync time, so the two data types
            // are tracked independently.
            get => FhirResource.GetDateTimeOffsetExtension(UriBgLastSyncTimeStamp);
            set => FhirResource.SetDateTimeOffsetExtension(UriBgLastSyncTimeStamp, value);
        }

        [JsonIgnore]
        public DateTimeOffset? StepsLastSyncTimeStamp
        {
            get => FhirResource.GetDateTimeOffsetExtension(UriStepsLastSyncTimeStamp);
            set => FhirResource.SetDateTimeOffsetExtension(UriStepsLastSyncTimeStamp, value);
        }

    }
}
