/*
 * Converts a glucose quantity between mmol/L and mg/dL with a factor of 18: 5.5 mmol/L becomes 99
 * mg/dL, and 90 mg/dL becomes 5 mmol/L. A quantity already in the target unit is copied into a new
 * one.
 */
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using BDHL7 = LANBEREX.Docstore.Fhir;
using System;

namespace LANBEREX.Docstore.Models
{
    public class GlucoseConverter : IQuantityConverter
    {
        public BDQuantity Convert(BDQuantity from, UnitOfMeasure to)
        {
            if (from.TheUnit().Equals(to))
            {
                return new BDQuantity(from.Value, to);
            }

            try
            {
                if (to.Equals(UnitOfMeasure.MilligramsPerDeciliter) && from.TheUnit().Equals(UnitOfMeasure.MillimolesPerLiter))
                {
                    var glucoseInMMOL = from.Value;
                    return new BDQuantity(18 * glucoseInMMOL, to);
                }
                else if (to.Equals(UnitOfMeasure.MillimolesPerLiter) && from.TheUnit().Equals(UnitOfMeasure.MilligramsPerDeciliter))
                {
                    return new BDQuantity(from.Value / 18, to);
                }
            }
            catch (Exception e)
            {
                DocstoreLogger.Warn("Failed to convert unit", e);
            }

            // Any other pair of units, or an exception during conversion (which is logged as a
            // warning), gives null.
            return null;
        }
    }
}
