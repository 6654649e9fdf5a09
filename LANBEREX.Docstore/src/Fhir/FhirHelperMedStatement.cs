/*
 * Builds values for medication statements: insulin and millilitre quantities, a subcutaneous route
 * concept and an insulin-injection method concept, with unit definitions passed through from
 * FhirHelperUnits. The route and method getters build a new CodeableConcept on each read.
 */
using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirHelperMedStatement
    {
        public static class Quantity
        {
            /// <summary>
            /// Builds the quantity directly rather than through a UnitOfMeasure and puts the
            /// insulin code in both Code and Unit; for example, 4.5 gives value 4.5 with code and
            /// unit "U".
            /// </summary>
            public static Hl7.Fhir.Model.Quantity InsulinUnits(decimal value)
            {
                return new Hl7.Fhir.Model.Quantity
                {
                    System = "http://unitsofmeasure.org",
                    Code = UnitCodes.InsulinUnitCode,
                    Unit = UnitCodes.InsulinUnitCode,
                    Value = value,
                };
            }

            /// <summary>
            /// Delegates to the shared MilliLiters unit, so the result follows that unit's
            /// definition.
            /// </summary>
            public static Hl7.Fhir.Model.Quantity MilliLiterQuantity(decimal value)
            {
                return UnitCodes.MilliLiters.GetQuantity(value);
            }

            public static class UnitCodes
            {
                public static UnitOfMeasure MilligramsPerDeciliter => FhirHelperUnits.MilligramsPerDeciliter;
                public static UnitOfMeasure MillimolesPerLiter => FhirHelperUnits.MillimolesPerLiter;
                public static UnitOfMeasure MilliLiters => FhirHelperUnits.MilliLiters;
                /// <summary>
                /// This is a static field rather than a constant, so InsulinUnits reads it on each
                /// call and any reassignment shows up in later quantities.
                /// </summary>
                public static string InsulinUnitCode = "U";
            }
        }

        public static class Route
        {
            public static CodeableConcept SubCutaneousRoute
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "34206005", "Subcutaneous route");
                }
            }
        }

        public static class Method
        {
            public static CodeableConcept InsulinInjection
            {
                get
                {
                    return new CodeableConcept(FhirHelper.Systems.Snomed, "308755006", "Subcutaneous injection of insulin (procedure)");
                }
            }
        }
    }
}
