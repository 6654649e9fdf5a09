/*
 * Models one blood glucose reading as a FHIR Observation held in FhirResource. IDs are built from
 * the user plus a device/reading pair, a GUID or a timestamp. Readers convert the stored Quantity
 * between mg/dL and mmol/L on demand by a factor of 18. Every SetValue overload funnels into the
 * Quantity overload, which range-checks the number, requires a subject reference, then stores
 * value, code and timestamp. Codes are limited to the blood codes in the description table, and
 * missing or unknown codes read back as NotSet, while meal type lives in an integer extension on
 * the resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.LibResources;
using Hl7.Fhir.Model;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// The ID-building constructors all chain to the (user, observationId) constructor; the
    /// parameterless one sets nothing itself.
    /// </summary>
    public class GlucoseEvent : FhirEventObservation
    {
        public const string UriBase        = "http://www.healthvendor.example/fhir/Glucose";
        public const string UriMealType    = UriBase + "#MealType";
        /// <summary>
        /// Every CreateId overload writes this prefix followed by "..", and IsGlucoseEventId tests
        /// for that same start.
        /// </summary>
        public const string IdPrefix       = "glu";
        public static readonly UnitOfMeasure MilligramsPerDeciliter =
            FhirHelperObservation.Quantity.Glucose.UnitCodes.MilligramsPerDeciliter;
        public static readonly UnitOfMeasure MillimolesPerLiter =
            FhirHelperObservation.Quantity.Glucose.UnitCodes.MillimolesPerLiter;

        /// <summary>
        /// These bounds are quoted in the out-of-range message thrown by SetValue.
        /// </summary>
        [JsonIgnore]
        public const double MaximumValue = 999;
        [JsonIgnore]
        public const double MinimumValue = 0;

        public static readonly UnitOfMeasure[] SupportedUnits =
        {
            MilligramsPerDeciliter,
            MillimolesPerLiter
        };

        /// <summary>
        /// One table decides both which codes are supported and their display text. Lookups walk
        /// the entries with EqualByCodeAndSystem instead of indexing, so an equivalent concept
        /// built elsewhere still matches.
        /// </summary>
        private static readonly Dictionary<CodeableConcept, string> SupportObservationCodeDescriptions =
            new Dictionary<CodeableConcept, string>
            {
                {FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet, DocstoreStrings.GlucoseTypeNotSet},
                {FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Fasting, DocstoreStrings.GlucoseTypeFasting},
                {
                    FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Postprandial,
                    DocstoreStrings.GlucoseTypePostprandial
                },
                {
                    FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Preprandial,
                    DocstoreStrings.GlucoseTypePreprandial
                },
                {FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Bedtime, DocstoreStrings.GlucoseTypeBedtime},
                {FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Casual, DocstoreStrings.GlucoseTypeCasual}
            };

        /// <summary>
        /// Taken from the table's keys, so adding a table entry both supports a code and gives it a
        /// description.
        /// </summary>
        public static readonly CodeableConcept[] SupportedObservationCodes =
            SupportObservationCodeDescriptions.Keys.ToArray();

        /// <summary>
        /// Colons become hyphens, so device AA:BB with reading 7 yields glu.., the user ID,
        /// separator, AA-BB, separator, 7. A null device or reading ID leaves its segment empty. A
        /// null user throws ArgumentNullException before anything is built.
        /// </summary>
        public static string CreateId(IdmUser user, string sourceDeviceId, string readingId)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            var source = sourceDeviceId?.Replace(':', '-');
            var reading = readingId?.Replace(':', '-');

            return $"{IdPrefix}..{user.Id}{IdSeparator}{source}{IdSeparator}{reading}";
        }

        /// <summary>
        /// The GUID appears in its default hyphenated 36-character form.
        /// </summary>
        public static string CreateId(IdmUser user, Guid uuid)
        {
            return $"{IdPrefix}..{user.Id}{IdSeparator}{uuid}";
        }

        /// <summary>
        /// Uses UtcTicks of the trimmed timestamp, so two offsets naming the same instant give the
        /// same ID.
        /// </summary>
        public static string CreateId(IdmUser user, DateTimeOffset timestamp)
        {
            return $"{IdPrefix}..{user.Id}{IdSeparator}{timestamp.TrimNanoseconds().UtcTicks}";
        }

        /// <summary>
        /// deviceSourceId is appended straight after the ticks with no separator, so a null or
        /// empty one yields the same ID as the timestamp-only overload.
        /// </summary>
        public static string CreateId(IdmUser user, DateTimeOffset timestamp, string deviceSourceId)
        {
            return $"{IdPrefix}..{user.Id}{IdSeparator}{timestamp.TrimNanoseconds().UtcTicks}{deviceSourceId}";
        }

        /// <summary>
        /// Case-insensitive prefix test; a null id gives false because the null-conditional result
        /// is compared with true.
        /// </summary>
        public static bool IsGlucoseEventId(string id)
        {
            return id?.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase) == true;
        }

        [JsonProperty("note")]
        public string Note { get; set; }

        public GlucoseEvent()
        {
        }
        
        /// <summary>
        /// Besides deriving the ID from timestamp, this overload also stores it as TimeStamp.
        /// </summary>
        public GlucoseEvent(IdmUser user, DateTimeOffset timestamp)
            : this(user, CreateId(user, timestamp))
        {
            TimeStamp = timestamp;
        }
        
        public GlucoseEvent(IdmUser user, DateTimeOffset timestamp, string deviceSourceId)
            : this(user, CreateId(user, timestamp, deviceSourceId))
        {
        }

        public GlucoseEvent(IdmUser user, Guid uuid)
            : this(user, CreateId(user, uuid))
        {
        }

        /// <summary>
        /// Passes nameof(GlucoseEvent) to the base and starts the code at NotSet, so
        /// ObservationCode and its description resolve before any SetValue call.
        /// </summary>
        public GlucoseEvent(IdmUser user, string observationId)
            : base(user, observationId, nameof(GlucoseEvent))
        {
            FhirResource.Code = FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet;
        }

        [JsonIgnore]
        public bool IsFasting
        {
            get
            {
                // Only the Fasting code counts; a missing code reads as not fasting rather than
                // throwing.
                var code = FhirResource.Code;
                if (code == null) return false;
                return fastingCodes.Any(x => x.EqualByCodeAndSystem(code));
            }
        }

        public static bool IsObservationCodeSupported(CodeableConcept code)
        {
            return SupportedObservationCodes.Any(scc => code.EqualByCodeAndSystem(scc));
        }
        
        
        private static CodeableConcept[] fastingCodes = new[]
        {
            FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Fasting
        };

        /// <summary>
        /// Null or unsupported stored codes are reported as NotSet, so callers see only codes that
        /// match an entry of the description table.
        /// </summary>
        [JsonIgnore]
        public CodeableConcept ObservationCode =>
            FhirResource.Code != null && IsObservationCodeSupported(FhirResource.Code)
                ? FhirResource.Code
                : FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet;

        public string GetObservationDescription()
        {
            return GetObservationDescription(ObservationCode);
        }

        /// <summary>
        /// Returns the text of the first table entry matching by code and system, or null for a
        /// null or unmatched concept.
        /// </summary>
        public static string GetObservationDescription(CodeableConcept cc)
        {
            if (cc == null) return null;
            foreach (var pair in SupportObservationCodeDescriptions)
            {
                if (cc.EqualByCodeAndSystem(pair.Key)) return pair.Value;
            }

            return null;
        }

        [JsonIgnore]
        public decimal? ValueInMilligramsPerDeciliter => GetValue(MilligramsPerDeciliter);

        [JsonIgnore]
        public decimal? ValueInMillimolesPerLiter => GetValue(MillimolesPerLiter);

        /// <summary>
        /// Returns the stored Quantity in desiredUnit: unchanged if the units already agree,
        /// otherwise converted between the two glucose units. Returns null when the resource or its
        /// value is missing.
        /// </summary>
        private decimal? GetValue(UnitOfMeasure desiredUnit)
        {
            // The factor between mg/dL and mmol/L: it multiplies one way and divides the other.
            const decimal MilligramPerDeciliterToMillimolesPerLiterDivisor = (decimal)18.0;

            if (FhirResource?.Value == null) return null;

            // This is a direct cast, so a value of any other FHIR type throws InvalidCastException
            // here.
            var quantity = (Quantity) FhirResource.Value;
            var quantityUnit = UnitOfMeasure.FromQuantity(quantity);

            if (desiredUnit.Equals(quantityUnit))
            {
                return quantity.Value;
            }

            // Stored in mmol/L, wanted in mg/dL: 5.5 mmol/L becomes 18 × 5.5 = 99.0 mg/dL.
            if (desiredUnit.Equals(FhirHelperObservation.Quantity.Glucose.UnitCodes.MilligramsPerDeciliter) &&
                quantityUnit.Equals(MillimolesPerLiter))
            {
                var q = quantity?.Value;
                return q.HasValue? MilligramPerDeciliterToMillimolesPerLiterDivisor * q : null;
            }

            // Stored in mg/dL, wanted in mmol/L: 180 mg/dL becomes 180 / 18 = 10 mmol/L.
            if (desiredUnit.Equals(FhirHelperObservation.Quantity.Glucose.UnitCodes.MillimolesPerLiter) &&
                quantityUnit.Equals(MilligramsPerDeciliter))
            {
                var q = quantity.Value;
                return q.HasValue? q / MilligramPerDeciliterToMillimolesPerLiterDivisor : null ;
            }

            // Reached for any other unit pair, such as a desiredUnit outside SupportedUnits or a
            // stored quantity in a third unit.
            throw new NotImplementedException("Unsupported GlucoseUnits");
        }

        public BDQuantity GetValueAsQuantity(UnitOfMeasure desiredUnit)
        {
            var value = GetValue(desiredUnit);
            // Wraps the converted value with the requested unit, or returns null when there is no
            // value.
            return value == null ? null : new BDQuantity((decimal) value, desiredUnit);
        }


        /// <summary>
        /// Returns a two-element display pair. The first interpretation is checked for off-scale
        /// low, then off-scale high, giving "LO" or "HI" with an empty unit. Otherwise the pair
        /// holds the converted value string (null if absent) and the unit's text.
        /// </summary>
        public string[] GetValueAndUnitAsStringArray(UnitOfMeasure uom)
        {
            //see if we have an off-scale high or low; those are in the Interpretation
            if (FhirResource.Interpretation != null
                && FhirResource.Interpretation.Count > 0
                && FhirResource.Interpretation.FirstOrDefault().EqualByCodeAndSystem(FhirHelperObservation.InterpretationOffScaleLow))
            {
                return new[] { "LO", "" };
            }

            if (FhirResource.Interpretation != null
                && FhirResource.Interpretation.Count > 0
                && FhirResource.Interpretation.FirstOrDefault().EqualByCodeAndSystem(FhirHelperObservation.InterpretationOffScaleHigh))
            {
                return new[] { "HI", "" };
            }

            //otherwise return the actual reading and units
            return new[] { GetValue(uom)?.ToString(), uom.ToString() };
        }

        /// <summary>
        /// Every check runs before anything is written, so a rejected call leaves value, code and
        /// timestamp untouched. quantity must not be null, since its Value is read at once.
        /// </summary>
        public void SetValue(Quantity quantity, CodeableConcept code, DateTimeOffset timeStamp)
        {
            if (FhirResource == null) throw new InvalidOperationException("Cannot SetValue on null FhirResource");

            // The inclusive 0 to 999 check applies only when the quantity carries a number: 999
            // passes, 999.1 throws, and a value-less quantity is stored unchecked.
            if (quantity.Value.HasValue)
            {
                if (quantity.Value.HasValue)
                {
                if (quantity.Value.Value < 0 || quantity.Value.Value > 999)
                {
                    throw new ArgumentOutOfRangeException(nameof (quantity), string.Format("Glucose must be between {0} and {1} and was {2}", MinimumValue, MaximumValue, quantity.Value.Value.ToString()));
                }
                }

            }
            
            // The subject check runs after the range test, so an out-of-range value is reported
            // first.
            if (FhirResource.Subject == null || FhirResource.Subject.Reference == null) throw new InvalidOperationException("Cannot set value when FhirResource does not have a valid Subject Reference");
            
            FhirResource.Value = quantity;
            // Code and timestamp go through the shared setter, which also clears DataAbsentReason.
            SetCodeAndTimestamp(code, timeStamp);
        }

        /// <summary>
        /// Can be called alone to change code and time without touching the value. It writes the
        /// code even when that code is null, and it wipes DataAbsentReason.
        /// </summary>
        public void SetCodeAndTimestamp(CodeableConcept code, DateTimeOffset timeStamp)
        {
            if (FhirResource == null) throw new InvalidOperationException("Cannot SetValue on null FhirResource");
            FhirResource.Code = code;
            TimeStamp = timeStamp;
            // Clearing any previous errors:
            FhirResource.DataAbsentReason = null;
        }

        public void SetValue(decimal? value, UnitOfMeasure units, CodeableConcept observationCode,
            DateTimeOffset timestamp)
        {
            // Only the two glucose units are accepted; anything else throws ArgumentException
            // before a Quantity is built.
            if (!units.Equals(MilligramsPerDeciliter) && !units.Equals(MillimolesPerLiter))
                throw new ArgumentException("Invalid units passed to Glucose Value: " + units);
            
            var quantity = units.GetQuantity(value);
            SetValue(quantity, observationCode, timestamp);
        }
        
        /// <summary>
        /// The double is cast to decimal first, and NaN, infinity or a magnitude beyond decimal's
        /// range throws OverflowException in that cast.
        /// </summary>
        public void SetValue(double value, UnitOfMeasure units, CodeableConcept observationCode, DateTimeOffset timestamp)
	    {
	        SetValue((decimal?) value, units, observationCode, timestamp);
	    }

 

        /// <summary>
        /// Stores a reading in mmol/L with the NotSet code. The 0 to 999 limit applies to the
        /// mmol/L number itself.
        /// </summary>
        public void SetValueMillimolesPerLiterNoType(decimal value, DateTimeOffset timestamp)
        {
            var observationCode = FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet;
            var units = FhirHelperObservation.Quantity.Glucose.UnitCodes.MillimolesPerLiter;
            SetValue(value, units, observationCode, timestamp);
            
        }
        
        /// <summary>
        /// Works like the mmol/L variant, but the reading is in mg/dL.
        /// </summary>
        public void SetValueMilligramsPerDeciliterNoType(decimal value, DateTimeOffset timestamp)
        {
            var observationCode = FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet;
            var units = FhirHelperObservation.Quantity.Glucose.UnitCodes.MilligramsPerDeciliter;

            SetValue(value, units, observationCode, timestamp);
            
        }

        /// <summary>
        /// Kept in an integer extension under UriMealType on the FHIR resource rather than as its
        /// own JSON field. Setting null passes a null int to SetIntExtension.
        /// </summary>
        [JsonIgnore]
        public MealType? MealType
        {
            // The stored int is cast to MealType without a range check, so an integer with no
            // matching member still comes back as that number.
            get { return FhirResource.GetIntExtension(UriMealType).LetAs(x => (MealType) x); }
            set { FhirResource.SetIntExtension(UriMealType, value == null ? null : (int) value); }
        }
    }
    
}
