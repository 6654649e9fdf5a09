/*
 * Represents an HbA1c observation as a FHIR Observation, with properties that read and write the
 * wrapped resource. The measurement type is stored as the Observation code. A result is stored as
 * a percent quantity, either as a single value through Value or as a min/max pair through
 * ValueRange. Both value setters check the 0 to 100 bounds and require a subject reference before
 * writing, and clearing a value hands an Unknown data-absent reason to ClearValue. Ids combine a
 * fixed prefix, the user id and a uuid given by the caller.
 */
namespace LANBEREX.Docstore.Models
{
    using LANBEREX.Docstore.Fhir;

    using Hl7.Fhir.Model;

    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;

    public class A1cEvent : FhirEventObservation
    {
        /// <summary>
        /// Each member maps to exactly one coding in FhirHelperObservation.Codes.A1c through the
        /// MeasurementType property.
        /// </summary>
        public enum A1cMeasurementType
        {
            UserReported,
            Estimated,
            Lab
        }

        public const string IdPrefix = "a1c";

        /// <summary>
        /// Bounds are in percent: the constructor writes them as the observation's reference range,
        /// and the value setters reject anything outside 0 to 100.
        /// </summary>
        public const decimal MaximumValue = 100;
        public const decimal MinimumValue = 0;

        public A1cEvent()
        {
        }

        /// <summary>
        /// Records the type as the observation code and sets a 0 to 100 percent reference range.
        /// CreateId runs as a base-constructor argument, so a null user throws
        /// ArgumentNullException before any base code runs.
        /// </summary>
        public A1cEvent(IdmUser user, A1cMeasurementType type, string observationId)
            : base(user, CreateId(user, observationId), typeof(A1cEvent).Name)
        {
            this.MeasurementType = type;
            this.FhirResource.ReferenceRange = new List<Observation.ReferenceRangeComponent>()
            {
                new Observation.ReferenceRangeComponent()
                {
                    Low = FhirHelperObservation.Quantity.A1c.PercentQuantity(MinimumValue),
                    High = FhirHelperObservation.Quantity.A1c.PercentQuantity(MaximumValue)
                }
            };
        }

        /// <summary>
        /// For user id u1 and uuid abc, the id is "a1c..u1", then IdSeparator, then "abc", so all
        /// events of one user share the same leading part.
        /// </summary>
        public static string CreateId(IdmUser user, string uuid)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return "a1c.." + user.Id + IdSeparator + uuid;
        }

        /// <summary>
        /// Matches the "a1c.." prefix ignoring case, so "A1C..u1" also passes; null returns false
        /// instead of throwing.
        /// </summary>
        public static bool IsA1cEventlId(string id)
        {
            return id != null && id.StartsWith("a1c..", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Excluded from JSON because the value is read from and written to the Observation's Code
        /// rather than held in a field of its own.
        /// </summary>
        [JsonIgnore]
        public A1cMeasurementType? MeasurementType
        {
            get
            {
                var coding = this.FhirResource.Code;
                if (coding == null)
                {
                    return null;
                }

                // Codes are tested by code and system in the order Lab, Estimated, UserReported. A
                // code matching none of them throws NotSupportedException, so only a missing Code
                // yields null.
                if (coding.EqualByCodeAndSystem(FhirHelperObservation.Codes.A1c.Lab))
                {
                    return A1cMeasurementType.Lab;
                }

                if (coding.EqualByCodeAndSystem(FhirHelperObservation.Codes.A1c.Estimated))
                {
                    return A1cMeasurementType.Estimated;
                }

                if (coding.EqualByCodeAndSystem(FhirHelperObservation.Codes.A1c.UserReported))
                {
                    return A1cMeasurementType.UserReported;
                }

                throw new NotSupportedException("Not supported coding: " + coding);
            }

            set
            {
                if (value.HasValue)
                {
                    switch (value.Value)
                    {
                        case A1cMeasurementType.Lab:
                            this.FhirResource.Code = FhirHelperObservation.Codes.A1c.Lab;
                            break;

                        case A1cMeasurementType.Estimated:
                            this.FhirResource.Code = FhirHelperObservation.Codes.A1c.Estimated;
                            break;

                        case A1cMeasurementType.UserReported:
                            this.FhirResource.Code = FhirHelperObservation.Codes.A1c.UserReported;
                            break;

                        default:
                            // Reachable only for an enum value cast from an integer outside the
                            // three members.
                            throw new ArgumentException("Unsupported measurement type: " + value.Value, "type");
                    }
                }
                else
                {
                    // Null clears the code, after which the getter returns null.
                    this.FhirResource.Code = null;
                }
            }
        }

        /// <summary>
        /// Reads through MeasurementType, so it is false when the code is missing and throws when
        /// the code is unrecognized.
        /// </summary>
        [JsonIgnore]
        public bool IsLab => this.MeasurementType == A1cMeasurementType.Lab;

        [JsonIgnore]
        public A1cRange ValueRange
        {
            get
            {
                // The helper's pair is read as (Min, Max); a null result from the helper is
                // returned as null.
                var value = this.FhirResource.GetValueAsQuantityDecimalRange();
                if (value != null)
                {
                    return new A1cRange()
                    {
                        Min = value.Item1,
                        Max = value.Item2
                    };
                }
                else
                {
                    return null;
                }
            }

            set
            {
                if (value == null)
                {
                    // Null does not leave an empty value: it calls ClearValue with Unknown as the
                    // data-absent reason.
                    this.ClearValue(FhirHelperObservation.DataAbsentReason.Unknown);
                }
                else
                {
                    if (this.FhirResource == null)
                    {
                        throw new InvalidOperationException("Cannot SetValue on null FhirResource");
                    }

                    var range = FhirHelperObservation.Quantity.A1c.PercentQuantity(value.Min, value.Max);
                    // A lifted comparison against a missing bound is false, so a range with one
                    // open end passes. For example, Min null with Max 7.5 is accepted, while Min
                    // -1 or Max 101 throws.
                    if ((range.Low?.Value < Decimal.Zero) || (range.High?.Value > MaximumValue))
                    {
                        throw new ArgumentOutOfRangeException("value", string.Format("A1c must be between {0} and {1}", Decimal.Zero, MaximumValue));
                    }

                    // The subject reference must already be on the resource before any value is
                    // assigned.
                    if ((this.FhirResource.Subject == null) || (this.FhirResource.Subject.Reference == null))
                    {
                        throw new InvalidOperationException("Cannot set value when FhirResource does not have a valid Subject Reference");
                    }

                    // Clearing DataAbsentReason together with storing the value keeps an earlier
                    // absence reason from lingering next to the new value.
                    this.FhirResource.Value = range;
                    this.FhirResource.DataAbsentReason = null;
                }
            }
        }

        [JsonIgnore]
        public decimal? Value
        {
            get
            {
                return this.FhirResource.GetValueAsQuantityDecimal();
            }

            set
            {
                if (value == null || !value.HasValue)
                {
                    this.ClearValue(FhirHelperObservation.DataAbsentReason.Unknown);
                }
                else
                {
                    if (this.FhirResource == null)
                    {
                        throw new InvalidOperationException("Cannot SetValue on null FhirResource");
                    }

                    var quantity = FhirHelperObservation.Quantity.A1c.PercentQuantity(value);
                    // For example, 6.5 is stored as a percent quantity, 0 and 100 are accepted,
                    // and -0.1 or 100.1 throws.
                    if (quantity.Value != null && (quantity.Value < Decimal.Zero || quantity.Value > MaximumValue))
                    {
                        throw new ArgumentOutOfRangeException("value", string.Format("A1c must be between {0} and {1}", Decimal.Zero, MaximumValue));
                    }

                    if ((this.FhirResource.Subject == null) || (this.FhirResource.Subject.Reference == null))
                    {
                        throw new InvalidOperationException("Cannot set value when FhirResource does not have a valid Subject Reference");
                    }

                    this.FhirResource.Value = quantity;
                    this.FhirResource.DataAbsentReason = null;
                }
            }
        }

        public string GetValueAndUnitsAsString()
        {
            var myValue = this.Value;
            if (myValue == null)
            {
                return null;
            }

            var valueAsDecimal = myValue.Value;

            // Formats with one decimal place in the current culture, then appends the percent unit
            // code. For example, 7 becomes "7.0" followed by that code; when there is no value the
            // result is null.
            return valueAsDecimal.ToString("F1") + FhirHelperObservation.Quantity.A1c.UnitCodes.Percent;
        }

        /// <summary>
        /// Either bound may be null; ValueRange's setter passes both to the percent helper as
        /// given.
        /// </summary>
        public class A1cRange
        {
            public decimal? Min { get; set; }

            public decimal? Max { get; set; }
        }
    }
}
