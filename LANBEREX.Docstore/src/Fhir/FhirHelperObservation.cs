/*
 * Builds the FHIR pieces that Observations in this store are made from: interpretation and status
 * values, quantities in fixed units, relative-value levels, and the codes that say what kind of
 * observation a record is. Quantity helpers take an optional number and pass it, with a unit taken
 * from FhirHelperUnits, to that unit's GetQuantity or GetQuantityRange, so every caller shares the
 * same unit objects. Each code property builds a new CodeableConcept on every read, while the
 * interpretation concepts and status strings are public static fields shared by all users.
 * DataAbsentReasonCodeableConcept turns the DataAbsentReason enum into a coded concept and relies
 * on the enum's member names to do it.
 */
using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// A helper class to build various Observation types.
    /// </summary>
    public static class FhirHelperObservation
    {
        /// <summary>
        /// HL7 v2 table 0078 interpretation codes, for readings beyond a meter's range; these are
        /// shared mutable instances.
        /// </summary>
        public static CodeableConcept InterpretationOffScaleLow = new CodeableConcept("http://hl7.org/fhir/v2/0078", "<", "LO");
        /// <summary>
        /// Built once, when the type is first used; the second argument is the code ('&gt;' here)
        /// and the third its label ('HI'), so matching on interpretation should use the code.
        /// </summary>
        public static CodeableConcept InterpretationOffScaleHigh = new CodeableConcept("http://hl7.org/fhir/v2/0078", ">", "HI");

        /// <summary>
        /// Observation status codes used when a reading is cancelled or recorded in error.
        /// </summary>
        public static string CancelledStatus = "cancelled";
        /// <summary>
        /// These are public static fields, not const, so any code can reassign them at runtime and
        /// every later reader sees the new text.
        /// </summary>
        public static string EnteredInErrorStatus = "entered-in-error";

        /// <summary>
        /// Helpers for building Observation quantities and related values.
        /// </summary>
        public static class Quantity
        {
            /// <summary>
            /// Builds a data-absent-reason CodeableConcept.
            /// </summary>
            public static CodeableConcept DataAbsentReasonCodeableConcept(DataAbsentReason reason)
            {
                // Only Astext and NotAsked get displays that differ from the member name; other
                // members use their names.
                string display;
                switch (reason)
                {
                    case DataAbsentReason.Unknown:
                        display = "Unknown";
                        break;
                    case DataAbsentReason.Asked:
                        display = "Asked";
                        break;
                    case DataAbsentReason.Temp:
                        display = "Temp";
                        break;
                    case DataAbsentReason.NotAsked:
                        display = "Not Asked";
                        break;
                    case DataAbsentReason.Masked:
                        display = "Masked";
                        break;
                    case DataAbsentReason.Unsupported:
                        display = "Unsupported";
                        break;
                    case DataAbsentReason.Astext:
                        display = "As Text";
                        break;
                    case DataAbsentReason.Error:
                        display = "Error";
                        break;
                    // Every declared member has its own case above, so this branch runs only for a
                    // value cast from an undefined number, e.g. (DataAbsentReason)8, whose
                    // ToString gives "8".
                    default:
                        display = reason.ToString();
                        break;
                }

                // The code is the code system's lower-case form of the member name, e.g. not-asked
                // for NotAsked and astext for Astext.
                return new CodeableConcept("http://hl7.org/fhir/data-absent-reason", reason == DataAbsentReason.NotAsked ? "not-asked" : reason.ToString().ToLowerInvariant(), display);
            }

            /// <summary>
            /// Glucose readings come in two units, and the caller picks mg/dL or mmol/L; nothing
            /// here converts a value from one unit to the other.
            /// </summary>
            public static class Glucose
            {
                /// <summary>
                /// The nullable value is handed to GetQuantity unchanged, so whatever GetQuantity
                /// does with null decides what a missing reading looks like.
                /// </summary>
                public static Hl7.Fhir.Model.Quantity MilligramsPerDeciliterQuantity(decimal? value ) 
                { 
                    return UnitCodes.MilligramsPerDeciliter.GetQuantity(value);
                }

                /// <summary>
                /// Uses the same delegation with the mmol/L unit; the number keeps its meaning,
                /// e.g. 5.5 stays 5.5 under the mmol/L unit.
                /// </summary>
                public static Hl7.Fhir.Model.Quantity MillimolesPerLiterQuantity(decimal? value)
                {
                    return UnitCodes.MillimolesPerLiter.GetQuantity(value);
                }

                /// <summary>
                /// These properties forward to FhirHelperUnits on every read rather than caching,
                /// so reassigning a FhirHelperUnits field changes what they return.
                /// </summary>
                public static class UnitCodes
                {
                    public static UnitOfMeasure MilligramsPerDeciliter => FhirHelperUnits.MilligramsPerDeciliter;
                    public static UnitOfMeasure MillimolesPerLiter => FhirHelperUnits.MillimolesPerLiter;
                }
            }

            public static class A1c
            {
                public static Hl7.Fhir.Model.Quantity PercentQuantity(decimal? value)
                {
                    return UnitCodes.Percent.GetQuantity(value);
                }

                /// <summary>
                /// This overload has the same name as the one above but returns a Range built from
                /// two optional percent bounds through GetQuantityRange, not a single Quantity.
                /// </summary>
                public static Hl7.Fhir.Model.Range PercentQuantity(decimal? low, decimal? high)
                {
                    return UnitCodes.Percent.GetQuantityRange(low, high);
                }


                public static class UnitCodes
                {
                    public static UnitOfMeasure Percent => FhirHelperUnits.Percent;
                }
            }

            public static class Steps
            {
                /// <summary>
                /// The int count is widened to decimal, e.g. 8500 steps becomes 8500m, before the
                /// shared Count unit is applied to it.
                /// </summary>
                public static Hl7.Fhir.Model.Quantity CountQuantity(int? value)
                {
                    decimal? d = null;
                    // Both checks test the same HasValue; a null count produces a quantity with no
                    // value.
                    if (value.HasValue && value.HasValue)
                    {
                        d = value.Value;
                    }

                    return UnitCodes.Count.GetQuantity(d);
                }

                public static class UnitCodes
                {
                    public static UnitOfMeasure Count => FhirHelperUnits.Count;
                }
            }

            /// <summary>
            /// Each property builds a new SNOMED concept on every read; matching should compare the
            /// code string, since the third argument is only a label.
            /// </summary>
            public static class RelativeValue
            {
                public static CodeableConcept Unknown => new CodeableConcept(FhirHelper.Systems.Snomed, "261665006", "Unknown");
                public static CodeableConcept None => new CodeableConcept(FhirHelper.Systems.Snomed, "260413007", "None");
                public static CodeableConcept VeryLow => new CodeableConcept(FhirHelper.Systems.Snomed, "260362008", "Very Low");
                public static CodeableConcept Low => new CodeableConcept(FhirHelper.Systems.Snomed, "62482003", "Low");
                public static CodeableConcept Intermediate => new CodeableConcept(FhirHelper.Systems.Snomed, "11896004", "Intermediate");
                public static CodeableConcept High => new CodeableConcept(FhirHelper.Systems.Snomed, "75540009", "High");
                public static CodeableConcept VeryHigh => new CodeableConcept(FhirHelper.Systems.Snomed, "260360000", "Very High");
            }
        }

        /// <summary>
        /// Codes used to identify various different log types - IE, ObservationCategory, DiagnosticReportCategory, etc.
        /// </summary>
        public static class Codes
        {
            /// <summary>
            /// Like every property in Codes, this getter returns a fresh CodeableConcept, so a
            /// caller may add codings or text without changing what others receive.
            /// </summary>
            public static CodeableConcept FoodIntake
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "226379006", "Food and drink intake");
                }
            }

            public static CodeableConcept CarbohydrateIntake
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "162535007", "Carbohydrate Intake");
                }
            }

            public static CodeableConcept Steps
            {
                get
                {
                    // Steps uses a LANBEREX code, not SNOMED, unlike the other codes here.
                    return new CodeableConcept("http://www.bd.com", "EstimatedSteps", "Estimated number of steps taken.");
                }
            }

            public static CodeableConcept Exercise
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "256235009", "Exercise");
                }
            }

            public static CodeableConcept Stress
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "405052004", "Level of stress");
                }
            }

            public static CodeableConcept CarbohydrateIntakeMeasurement
            { 
                get
                {
                    // Differs from CarbohydrateIntake above by SNOMED code, so the two are not
                    // interchangeable in queries.
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "788472008", "Carbohydrate intake");
                }
            }


            /// <summary>
            /// CodeableConcept values used to identify A1c Observations.
            /// </summary>
            public static class A1c
            {
                /// <summary>
                /// Laboratory tested
                /// </summary>
                public static CodeableConcept Lab
                {
                    get
                    {
                        // Lab, Estimated and UserReported share one system URI and differ only by
                        // code, so the code string alone decides which kind of A1c a record holds.
                        return new CodeableConcept(FhirHelper.Systems.BD, "LabA1c", "Laboratory tested percent of total hemoglobin A1c");
                    }
                }

                /// <summary>
                /// Calculated estimation.
                /// </summary>
                public static CodeableConcept Estimated
                {
                    get
                    {
                        return new CodeableConcept(FhirHelper.Systems.BD, "EstimatedA1c", "Calculated estimation of percent of total hemoglobin A1c");
                    }
                }

                public static CodeableConcept UserReported
                {
                    get
                    {
                        return new CodeableConcept(FhirHelper.Systems.BD, "UserReported", "User Reported estimation of percent of total hemoglobin A1c");
                    }
                }
            }

            /// <summary>
            /// CodeableConcept values used to identify glucose Observations.
            /// </summary>
            public static class GlucoseMassPerVolume
            {
                /// <summary>
                /// NotSet carries the base label with no timing suffix, while each other member
                /// adds its timing to that label, e.g. ' - fasting'.
                /// </summary>
                public static class InBlood
                {
                    public static CodeableConcept NotSet
                    {
                        get
                        {
                            // All glucose meal-timing codes live in the LANBEREX system; the code
                            // string is the match key, the display is only text.
                            return new CodeableConcept(FhirHelper.Systems.BD, "NotSet", "Glucose [Mass/volume] in Blood");
                        }
                    }

                    public static CodeableConcept Preprandial
                    {
                        get
                        {
                            // Preprandial and Fasting are separate codes, so a search for one code
                            // will not return readings stored under the other.
                            return new CodeableConcept(FhirHelper.Systems.BD, "Preprandial", "Glucose [Mass/volume] in Blood - before meal");
                        }
                    }

                    public static CodeableConcept Fasting
                    {
                        get
                        {
                            return new CodeableConcept(FhirHelper.Systems.BD, "Fasting", "Glucose [Mass/volume] in Blood - fasting");
                        }
                    }

                    public static CodeableConcept Postprandial
                    {
                        get
                        {
                            return new CodeableConcept(FhirHelper.Systems.BD, "Postprandial", "Glucose [Mass/volume] in Blood - after meal");
                        }
                    }

                    public static CodeableConcept Casual
                    {
                        get
                        {
                            return new CodeableConcept(FhirHelper.Systems.BD, "Casual", "Glucose [Mass/volume] in Blood - casual");
                        }
                    }

                    public static CodeableConcept Bedtime
                    {
                        get
                        {
                            return new CodeableConcept(FhirHelper.Systems.BD, "Bedtime", "Glucose [Mass/volume] in Blood - bedtime");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Member names are written out as codes, so renaming one changes the stored data.
        /// </summary>
        public enum DataAbsentReason
        {
            /// <summary>
            /// Declaration order fixes the underlying numbers, from Unknown = 0 to Error = 7, so
            /// inserting a member shifts every later value that was stored as a number.
            /// </summary>
            Unknown,
            Asked,
            Temp,
            NotAsked,
            Masked,
            Unsupported,
            Astext,
            Error
        }
    }
}
