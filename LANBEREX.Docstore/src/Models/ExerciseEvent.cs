using System;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Observation = Hl7.Fhir.Model.Observation;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Exercise entry stored as an observation; the level lives in the observation value and the
    /// logging kind in an integer extension.
    /// </summary>
    public class ExerciseEvent : FhirEventObservation
    {
        public const string UriBase = "http://www.bd.com/fhir/Exercise";
        public const string UriLogType = UriBase + "#ExerciseLogType";

        public const string IdPrefix = "exr";

        /// <summary>
        /// Trims the timestamp first, so two instants that differ only below the trimmed precision
        /// yield the same id.
        /// </summary>
        public static string CreateId(string userId, DateTimeOffset timestamp)
        {
            return CreateId(userId, DsUtilities.TrimNanoseconds(timestamp).UtcTicks.ToString());
        }

        /// <summary>
        /// Id shape is prefix, "..", user id, IdSeparator, timestamp; IsExerciseId relies on the
        /// "exr.." start, so the prefix and the double dot must stay together.
        /// </summary>
        public static string CreateId(string userId, string timestamp)
        {
            if (userId == null) throw new ArgumentNullException(nameof(userId));

            return IdPrefix + ".." + userId + IdSeparator + timestamp;
        }

        public static bool IsExerciseId(string id)
        {
            return id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);
        }

        public ExerciseEvent() : base()
        {
        }

        /// <summary>
        /// The id uses the trimmed UtcTicks, like the static CreateId(userId, DateTimeOffset), so
        /// both produce the same id for the same instant.
        /// </summary>
        public ExerciseEvent(IdmUser user, DateTimeOffset timestamp) : this(user, DsUtilities.TrimNanoseconds(timestamp).UtcTicks.ToString())
        {
            this.TimeStamp = timestamp;
        }

        /// <summary>
        /// A null user reaches CreateId as a null id and throws ArgumentNullException before the
        /// base constructor runs.
        /// </summary>
        public ExerciseEvent(IdmUser user, string timestamp) : base(user, CreateId(user?.Id, timestamp), nameof(ExerciseEvent))
        {
            this.FhirResource.Code = FhirHelperObservation.Codes.Exercise;
            // New entries start with the Unknown relative value until SetValue is called.
            this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Unknown;
        }

        /// <summary>
        /// The kind of logging done (e.g. day or session).
        /// </summary>
        [JsonIgnore]
        public ExerciseLogType LogType
        {
            get
            {
                int? value = this.FhirResource?.GetIntExtension(UriLogType);
                // A missing extension or an integer outside the enum both read as Unknown, so
                // stored values never leak out as undefined enum members.
                if (!value.HasValue || !Enum.IsDefined(typeof(ExerciseLogType), value.Value))
                {
                    return ExerciseLogType.Unknown;
                }

                return (ExerciseLogType)value.Value;
            }

            set { this.FhirResource.SetIntExtension(UriLogType, (int)value); }
        }

        /// <summary>
        /// Sets the value as exercise level.
        /// </summary>
        /// <param name="level">The exercise level.</param>
        public void SetValue(ExerciseLevel level)
        {
            if (this.FhirResource == null)
            {
                throw new InvalidOperationException("Cannot SetValue on null FhirResource");
            }

            // Medium maps to the Intermediate concept; GetValue maps it back the same way, so the
            // two switches must change together.
            switch (level)
            {
                case ExerciseLevel.None:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.None;
                    break;

                case ExerciseLevel.VeryLow:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.VeryLow;
                    break;

                case ExerciseLevel.Low:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Low;
                    break;

                case ExerciseLevel.Medium:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Intermediate;
                    break;

                case ExerciseLevel.High:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.High;
                    break;

                case ExerciseLevel.VeryHigh:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.VeryHigh;
                    break;

                case ExerciseLevel.Unknown:
                // Any value outside the enum is stored as Unknown rather than throwing.
                default:
                    this.FhirResource.Value = FhirHelperObservation.Quantity.RelativeValue.Unknown;
                    break;
            }
        }

        /// <summary>
        /// Gets the value as a <see cref="ExerciseLevel"/>.
        /// </summary>
        /// <returns>The value as an exercise level.</returns>
        public ExerciseLevel GetValue()
        {
            if (this.FhirResource?.Value == null)
            {
                return ExerciseLevel.Unknown;
            }

            // value is either a quantity or a codeable concept
            // if it's a Codeable concept
            if (this.FhirResource.Value is CodeableConcept concept)
            {
                // Matching uses code and system only, so a differing display text still matches.
                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.None))
                {
                    return ExerciseLevel.None;
                }

                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.VeryLow))
                {
                    return ExerciseLevel.VeryLow;
                }

                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.Low))
                {
                    return ExerciseLevel.Low;
                }

                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.Intermediate))
                {
                    return ExerciseLevel.Medium;
                }

                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.High))
                {
                    return ExerciseLevel.High;
                }

                if (concept.EqualByCodeAndSystem(FhirHelperObservation.Quantity.RelativeValue.VeryHigh))
                {
                    return ExerciseLevel.VeryHigh;
                }
            }

            // Reached for a quantity value, or for a concept that matches none of the known
            // levels.
            return ExerciseLevel.Unknown;
        }

        public enum ExerciseLogType
        {
            /// <summary>
            /// Not specified.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Logged as end of day.
            /// </summary>
            Day,

            /// <summary>
            /// Logged as a session.
            /// </summary>
            Session
        }

        public enum ExerciseLevel
        {
            /// <summary>
            /// The value is unknown.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// The indicated value is none or negligible
            /// </summary>
            None,

            /// <summary>
            /// The indicated value is very low.
            /// </summary>
            VeryLow,

            /// <summary>
            /// The indicated value is low.
            /// </summary>
            Low,

            /// <summary>
            /// The indicated value is intermediate.
            /// </summary>
            Medium,

            /// <summary>
            /// The indicated value is high.
            /// </summary>
            High,

            /// <summary>
            /// The indicated value is very high.
            /// </summary>
            VeryHigh
        }
    }
}
