/*
 * Models a self-reported mood as a FHIR Observation. Stress is stored as the observation's
 * quantity value and sadness as an integer extension. Every non-default constructor ends in the
 * string-uuid one, which builds the id and sets the stress code and a 0 to 5 reference range. The
 * Stress property converts through SetValue and GetValue, while Sadness uses the extension.
 */
using Newtonsoft.Json;
using System;
using Hl7.Fhir.Model;
using System.Collections.Generic;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Fhir;

namespace LANBEREX.Docstore.Models
{
    public class MoodEvent : FhirEventObservation
    {
        const string UriBase = "http://www.bd.com/fhir/Meal";

        #region Extensions
        public const string UriMoodSadness = "http://www.bd.com/fhir/Meal#MoodSadness";
        public const string UriMoodStickers = "http://www.bd.com/fhir/Meal#MoodStickers";
        #endregion

        public const string IdPrefix = "mod";

        #region Enums
        public enum SadnessLevel
        {
            MostHappy,
            Happy,
            Neutral,
            Sad,
            MostSad
        }


        public enum StressLevel
        {
            None,
            Little,
            Some,
            Stressed,
            Very
        }
        #endregion

        #region Create Id Methods
        public static string CreateId(IdmUser user, DateTimeOffset timestamp)
        {
            // Timestamps that differ only in what TrimNanoseconds removes give the same id. The
            // same instant written with different offsets also gives the same id, because the
            // ticks are in UTC.
            return CreateId(user, DsUtilities.TrimNanoseconds(timestamp).UtcTicks.ToString());
        }

        public static string CreateId(IdmUser user, Guid uuid)
        {
            return CreateId(user, uuid.ToString());
        }

        public static string CreateId(IdmUser user, string uuid)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Every overload ends here, so an id reads mod.., then the user id, IdSeparator and
            // the uuid text.
            return (IdPrefix + ".." + user.Id + IdSeparator + uuid);
        }

        /// <summary>
        /// This is a fast way of checking IF one uuid is a mood event.
        /// A string comparison vs a more complicated json data query inside a doc.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsMoodEventId(string id)
        {
            // A null id returns false, and the prefix test ignores case, so MOD..x also matches.
            return (id != null && id.StartsWith(MoodEvent.IdPrefix + "..", StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        #region Public Constructors
        public MoodEvent()
        {
        }

        /// <summary>
        /// The chained constructor runs first and builds the id from the trimmed ticks. TimeStamp
        /// is then set to the untrimmed value that was passed in.
        /// </summary>
        public MoodEvent(IdmUser user, DateTimeOffset timestamp) : this(user, DsUtilities.TrimNanoseconds(timestamp).UtcTicks.ToString())
        {
            TimeStamp = timestamp;
        }

        public MoodEvent(IdmUser user, Guid uuid) : this(user, uuid.ToString())
        {
        }

        /// <summary>
        /// The body relies on FhirResource already existing once the base constructor has received
        /// the id and class name.
        /// </summary>
        public MoodEvent(IdmUser user, string uuid) : base(user, CreateId(user, uuid), nameof(MoodEvent))
        {
            int highLimit = 5;
            this.FhirResource.Code = FhirHelperObservation.Codes.Stress;
            this.FhirResource.ReferenceRange = new List<Observation.ReferenceRangeComponent>()
            {
                new Observation.ReferenceRangeComponent()
                {
                    Low = new Quantity() { Value = 0 },
                    High = new Quantity() { Value = highLimit },
                    Text = "Self reported level of stress.  A value of 0 being the least stressed."
                }
            };
        }

        #endregion

        #region Public Methods

        public void SetValue(StressLevel value, DateTimeOffset timeStamp)
        {
            if (FhirResource == null)
            {
                throw new InvalidOperationException("Cannot SetValue on null FhirResource");
            }
            if ((FhirResource.Subject == null) || (FhirResource.Subject.Reference == null))
            {
                throw new InvalidOperationException("Cannot set value when FhirResource does not have a valid Subject Reference");
            }
            TimeStamp = timeStamp;
            // A value and a data-absent reason are exclusive, so the reason is cleared. Stressed
            // is stored as the quantity 3 with no unit.
            FhirResource.DataAbsentReason = null;
            FhirResource.Value = new Quantity() { Unit = null, Value = (int)value };
        }

        public StressLevel? GetValue()
        {
            if ((FhirResource == null) || (FhirResource.Value == null))
            {
                return null;
            }

            // The explicit cast expects the value to be a Quantity, and any other FHIR type in
            // Value makes it throw. A stored 3 comes back as Stressed, while a number outside 0 to
            // 4 still casts to an unnamed StressLevel.
            Quantity value = (Quantity)FhirResource.Value;
            if ((value != null) && (value.Value != null) && value.Value.HasValue)
            {
                return (StressLevel)value.Value.Value;
            }

            return null;
        }
        #endregion

        #region Public Properties
        [JsonIgnore]
        public StressLevel? Stress
        {
            get { return GetValue(); }
            set
            {
                if (value.HasValue)
                {
                    // TimeStamp must have a value here, because .Value throws on null. A null
                    // Stress goes to ClearValue with the Asked reason instead.
                    SetValue(value.Value, TimeStamp.Value);
                }
                else
                {
                    ClearValue(FhirHelperObservation.DataAbsentReason.Asked);
                }
            }
        }

        [JsonIgnore]
        public SadnessLevel? Sadness
        {
            get
            {
                var extVal = FhirResource.GetIntExtension(UriMoodSadness);
                if (extVal == null || !extVal.HasValue) return null;
                return (SadnessLevel)extVal.Value;
            }
            set
            {
                // A null Sadness passes a null int to the extension helper; otherwise the enum's
                // number is stored, for example Sad as 3.
                FhirResource.SetIntExtension(UriMoodSadness, value.HasValue ? (int)value.Value : default(int?));
            }
        }

        #endregion
    }
}
