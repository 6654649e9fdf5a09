/*
 * Defines units in the units-of-measure system for glucose, volume, percent, counts, insulin
 * ratios and grams, and the medication statement helpers reuse them. Unlike the CodeableConcept
 * helpers, each field is one instance created when the class is initialized and shared by every
 * caller.
 */
using Hl7.Fhir.Model;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// UnitOfMeasure helper for creating units of measure.
    /// </summary>
    public static class FhirHelperUnits
    {
        public static UnitOfMeasure MilligramsPerDeciliter = new UnitOfMeasure("http://unitsofmeasure.org", "mg/dL", "mg/dL");
        public static UnitOfMeasure MillimolesPerLiter = new UnitOfMeasure("http://unitsofmeasure.org", "mmol/L", "mmol/L");
        public static UnitOfMeasure MilliLiters = new UnitOfMeasure("http://unitsofmeasure.org", "mL", "mL");
        /// <summary>
        /// Percent is the only unit whose last argument is a spelled-out word rather than a copy of
        /// its code.
        /// </summary>
        public static UnitOfMeasure Percent = new UnitOfMeasure("http://unitsofmeasure.org", "%", "percent");

        public static UnitOfMeasure Count = new UnitOfMeasure("http://unitsofmeasure.org", string.Empty, "{total}");

        public static UnitOfMeasure GramsPerInsulinUnit = new UnitOfMeasure("http://unitsofmeasure.org", "g/U", "g/U");
        public static UnitOfMeasure MilligramsPerDeciliterPerInsulinUnit = new UnitOfMeasure("http://unitsofmeasure.org", "mg/dL/U", "mg/dL/U");
        public static UnitOfMeasure InsulinUnit = new UnitOfMeasure("http://unitsofmeasure.org", "U", "U");
        public static UnitOfMeasure Grams = new UnitOfMeasure("http://unitsofmeasure.org", "g", "g");
    }
}
