/*
 * Records one whole bolus episode for a user, in a document whose ID combines the user ID and a
 * caller-given unique value. After construction the event has a medication and an Unknown status.
 * One of SetDosageSuccess, SetDosageCancelled or SetDosageError then fills in requested and
 * delivered insulin, start and end times, site, source device and status through the shared
 * private SetDosage. Timestamps pass through TrimMilliseconds on every set, and both dosage
 * setters accept only quantities in the insulin unit. Some properties save fixed key names or raw
 * error codes.
 */
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace LANBEREX.Docstore.Models.Zodiac
{
    public class ZodiacBolusEvent : DocBaseModel, IDoseEvent  // document relates to whole bolus episode not a single pulse
    {
        public const string IdPrefix = "zde";

        private DateTimeOffset? _timestamp;
        private DateTimeOffset? _timestampEnd;
        private BDQuantity _dosage;
        private BDQuantity _dosageRequested;

        /// <summary>
        /// A null or empty userId throws ArgumentNullException. uuid is used only through ToString,
        /// so a long, a Guid or another value works. For example, userId "u1" and uuid 17 give
        /// "zde..u1", then IdSeparator, then "17".
        /// </summary>
        public static string CreateId(string userId, object uuid)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            // NOTE: UUID can be a long or a Guid
            if (string.IsNullOrEmpty(uuid?.ToString()))
            {
                throw new ArgumentException("Must provide uuid or timestamp", nameof(uuid));
            }

            return $"{IdPrefix}..{userId}{IdSeparator}{uuid}";
        }

        /// <summary>
        /// Matches by the "zde.." prefix, ignoring case, and returns false for null.
        /// </summary>
        public static bool IsBolusEventId(string id) => id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);

        public ZodiacBolusEvent()
        { }

        /// <summary>
        /// MedicationId must be non-null here for the SetDosage methods to work later.
        /// </summary>
        public ZodiacBolusEvent(string userId, string medicationId, object uuid)
        {
            Id = CreateId(userId, uuid);
            SubjectId = userId;
            MedicationId = medicationId;
            CompletionStatus = ZodiacBolusCompletionStatus.Unknown;
        }

        [JsonProperty("medicationId")]
        public string MedicationId { get; set; }

        [JsonProperty("timestamp")]
        [JsonConverter(typeof(IsoDateTimeConverter))]
        public DateTimeOffset? TimeStamp
        {
            get
            {
                return _timestamp;
            }

            set
            {
                // Trim milliseconds for timestamp, which is the key.
                // Need to avoid creating multiple records due to ms rounding (and other resolution issue) inconsistencies 
                _timestamp = value?.TrimMilliseconds();
            }
        }

        // Do not changed this after deployment. This is used in routines that are
        // required to support documents from older releases.
        [JsonProperty("timestamppath")]
        public string TimeStampPath
        {
            // The getter always returns the JSON key of TimeStamp and the setter discards its
            // input. Whatever a stored document holds under this key, the instance writes the
            // constant back.
            get
            {
                return "timestamp";
            }

            set { }
        }

        [JsonProperty("timestampEnd")]
        [JsonConverter(typeof(IsoDateTimeConverter))]
        public DateTimeOffset? TimeStampEnd
        {
            get { return _timestampEnd; }
            set { _timestampEnd = value?.TrimMilliseconds(); }
        }

        [JsonProperty("dosageId")]
        public string DosageId { get; set; }

        [JsonProperty("dosage")]
        public BDQuantity Dosage
        {
            get
            {
                return _dosage;
            }

            // Validation runs before assignment, so a rejected value leaves the previous dosage in
            // place.
            set
            {
                ValidateDosage(value);
                _dosage = value;
            }
        }

        [JsonProperty("dosageRequested")]
        public BDQuantity DosageRequested
        {
            get
            {
                return _dosageRequested;
            }

            set
            {
                ValidateDosage(value);
                _dosageRequested = value;
            }
        }

        // Do not changed this after deployment. This is used in routines that are
        // required to support documents from older releases.
        [JsonProperty("injectionSite")]
        public InjectionSite InjectionSite { get; set; }

        // Provide a casual accessor.
        [JsonIgnore]
        public InjectionSite.InjectionSites Site => InjectionSite?.Site ?? InjectionSite.InjectionSites.Unspecified;

        [JsonProperty("sourcedevicerefpath")]
        public string SourceDeviceReferencePath
        {
            // Always returns the JSON key of SourceDeviceDocId, and the empty private setter drops
            // any stored value.
            get { return "sourceDeviceDocId"; }
            private set { }
        }

        [JsonProperty("sourceDeviceDocId")]
        public string SourceDeviceDocId { get; set; }

        [JsonProperty("glucoseDocId")]
        public string GlucoseDocId { get; set; }

        // Do not changed this after deployment. This is used in routines that are
        // required to support documents from older releases.
        [JsonProperty("completionStatus")]
        public ZodiacBolusCompletionStatus CompletionStatus { get; set; }

        // Do not changed this after deployment. This is used in routines that are
        // required to support documents from older releases.
        [JsonProperty("errorCode")]
        public int? ErrorCodeInt { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Converts the raw code only when it names a defined ZodiacSystemError member. For an
        /// undefined code this returns null, while ErrorCodeInt still keeps the number.
        /// </summary>
        [JsonIgnore]
        public ZodiacSystemError? ErrorCode => (ErrorCodeInt.HasValue && Enum.IsDefined(typeof(ZodiacSystemError), ErrorCodeInt))
                                                ? (ZodiacSystemError)ErrorCodeInt.Value : null;

        /// <summary>
        /// The delivered units fill both the requested and the delivered dosage, and the error
        /// fields are cleared to null.
        /// </summary>
        public void SetDosageSuccess(
            string sourceDeviceDocId,
            decimal unitsDelivered,
            DateTimeOffset timestampStart,
            DateTimeOffset? timestampEnd,
            string dosageId,
            InjectionSite site = null)
        {
            SetDosage(
                sourceDeviceDocId,
                unitsDelivered,
                unitsDelivered,
                timestampStart,
                timestampEnd,
                dosageId,
                site,
                ZodiacBolusCompletionStatus.Completed,
                null,
                null);
        }

        /// <summary>
        /// Keeps requested and delivered apart, for example 5 requested and 2 delivered, with no
        /// error recorded.
        /// </summary>
        public void SetDosageCancelled(
            string sourceDeviceDocId,
            decimal unitsRequested,
            decimal unitsDelivered,
            DateTimeOffset timestampStart,
            DateTimeOffset? timestampEnd,
            string dosageId,
            InjectionSite site = null)
        {
            SetDosage(
                sourceDeviceDocId,
                unitsRequested,
                unitsDelivered,
                timestampStart,
                timestampEnd,
                dosageId,
                site,
                ZodiacBolusCompletionStatus.Cancelled,
                null,
                null);
        }

        /// <summary>
        /// The only path that records an error message and an error code, along with the Error
        /// status.
        /// </summary>
        public void SetDosageError(
            string sourceDeviceDocId,
            decimal unitsRequested,
            decimal unitsDelivered,
            DateTimeOffset timestampStart,
            DateTimeOffset? timestampEnd,
            string errorMessage,
            int? errorCode,
            string dosageId,
            InjectionSite site = null)
        {
            SetDosage(
                sourceDeviceDocId,
                unitsRequested,
                unitsDelivered,
                timestampStart,
                timestampEnd,
                dosageId,
                site,
                ZodiacBolusCompletionStatus.Error,
                errorMessage,
                errorCode);
        }

        /// <summary>
        /// Throws before changing any field when MedicationId is null. Otherwise it overwrites
        /// every dosage-related field, so a later call fully replaces an earlier outcome; a null
        /// site clears the previous site.
        /// </summary>
        private void SetDosage(
            string sourceDeviceDocId,
            decimal unitsRequested,
            decimal unitsDelivered,
            DateTimeOffset timestampStart,
            DateTimeOffset? timestampEnd,
            string dosageId,
            InjectionSite site,
            ZodiacBolusCompletionStatus status,
            string errorMessage,
            int? errorCode)
        {
            if (MedicationId == null)
            {
                throw new InvalidOperationException("Cannot set dosage with null MedicationId");
            }

            DosageId = dosageId;
            DosageRequested = new BDQuantity(unitsRequested, UnitOfMeasure.InsulinUnit);
            Dosage = new BDQuantity(unitsDelivered, UnitOfMeasure.InsulinUnit);
            TimeStamp = timestampStart;
            TimeStampEnd = timestampEnd;
            InjectionSite = site;
            CompletionStatus = status;
            ErrorCodeInt = errorCode;
            ErrorMessage = errorMessage;
            SourceDeviceDocId = sourceDeviceDocId;
        }

        /// <summary>
        /// A null value passes. Otherwise the unit is compared by reference, so it must be the very
        /// object UnitOfMeasure.InsulinUnit, not merely an equal one.
        /// </summary>
        private void ValidateDosage(BDQuantity value)
        {
            if (value != null && (object)value.TheUnit() != (object)UnitOfMeasure.InsulinUnit)
            {
                throw new ArgumentException("UnitOfMeasure must be InsulinUnit");
            }
        }

        /// <summary>
        /// Saved as the EnumMember strings. Unknown is zero, so the parameterless constructor also
        /// leaves the status at Unknown.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ZodiacBolusCompletionStatus
        {
            [EnumMember(Value = "Unknown")]
            Unknown = 0,

            [EnumMember(Value = "Completed")]
            Completed,

            [EnumMember(Value = "Cancelled")]
            Cancelled,

            [EnumMember(Value = "Error")]
            Error
        }
    }
}
