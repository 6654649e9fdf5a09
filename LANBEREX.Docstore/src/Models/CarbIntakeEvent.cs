/*
 * Stores one carbohydrate intake as a FHIR observation whose id is built from the user id and the
 * intake time in UTC ticks. The constructor sets the observation code and an Unknown value.
 * SetValue and GetValue turn a CarbIntakeLevel into a relative-value concept and back, and LogType
 * keeps its kind as an integer extension. Stored values a reader doesn't recognize come back as
 * Unknown instead of throwing.
 */
using System;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Carbohydrate intake entry stored as an observation; the level lives in the observation value
    /// and the logging kind in an integer extension, as in <see cref="ExerciseEvent"/>.
    /// </summary>
    public class CarbIntakeEvent : FhirEventObservation
    {
        public const string UriBase = "http://www.bd.com/fhir/CarbIntake";
        /// <summary>
        /// Key of the integer extension that LogType reads and writes.
        /// </summary>
        public const string UriLogType = UriBase + "#IntakeLogType";

        public const string IdPrefix = "crb";

        public static string CreateId(string userId, DateTimeOffset timestamp)
        {
            // Uses the UtcTicks of the trimmed timestamp as decimal text, so the same instant
            // written with different offsets gives the same id.
            return CreateId(userId, DsUtilities.TrimNanoseconds(timestamp).UtcTicks.ToString());
        }

        public static string CreateId(string userId, string timestamp)
        {
            if (userId == null) throw new ArgumentNullException(nameof(userId));

            return IdPrefix + ".." + userId + IdSeparator + timestamp;
        }

        public CarbIntakeEvent() : base()
        {
        }

        /// <summary>
        /// CreateId runs as the base argument, so a null user throws ArgumentNullException there,
        /// before the base constructor runs.
        /// </summary>
        public CarbIntakeEvent(IdmUser user, DateTimeOffset timestamp) : base(user, CreateId(user?.Id, timestamp), nameof(CarbIntakeEvent))
        {
            this.FhirResource.Code = FhirHelperObservation.Codes.CarbohydrateIntake;
            this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Unknown;
            this.TimeStamp = timestamp;
        }

        /// <summary>
        /// The kind of logging done.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IntakeLogType LogType
        {
            get
            {
                int? value = this.FhirResource?.GetIntExtension(UriLogType);
                // Anything that isn't a defined member gives Unknown: no extension, a null
                // resource, or a stored 7.
                return value.HasValue && Enum.IsDefined(typeof(IntakeLogType), value.Value) ? (IntakeLogType)value.Value : IntakeLogType.Unknown;
            }

            // Stored as the enum's number: Unknown is 0 and DailyLog is 1.
            set { this.FhirResource.SetIntExtension(UriLogType, (int)value); }
        }

        public void SetValue(CarbIntakeLevel level)
        {
            switch (level)
            {
                case CarbIntakeLevel.None:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.None;
                    break;
                case CarbIntakeLevel.Low:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Low;
                    break;
                case CarbIntakeLevel.Medium:
                    // Medium is stored as the Intermediate concept, and GetValue maps that concept
                    // back to Medium.
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Intermediate;
                    break;
                case CarbIntakeLevel.High:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.High;
                    break;
                // A number outside the enum, such as (CarbIntakeLevel)9, is also stored as
                // Unknown.
                default:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Unknown;
                    break;
            }
        }

        public CarbIntakeLevel GetValue()
        {
            // Matches by code and system only, so a value of any other FHIR type or any other
            // concept yields Unknown.
            if (this.FhirResource?.Value is CodeableConcept concept)
            {
                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.None)) return CarbIntakeLevel.None;
                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.Low)) return CarbIntakeLevel.Low;
                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.Intermediate)) return CarbIntakeLevel.Medium;
                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.High)) return CarbIntakeLevel.High;
            }

            return CarbIntakeLevel.Unknown;
        }

        public enum IntakeLogType
        {
            Unknown = 0,
            DailyLog
        }

        public enum CarbIntakeLevel
        {
            Unknown = 0,
            None,
            Low,
            Medium,
            High
        }
    }
}
