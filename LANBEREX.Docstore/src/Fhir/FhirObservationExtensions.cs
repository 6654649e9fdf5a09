/*
 * Pulls numbers out of an Observation's value when it is a Quantity or a Range. Both methods
 * return null for a null observation, a missing value, or any other value type.
 */
using Hl7.Fhir.Model;
using System;

namespace LANBEREX.Docstore.Fhir
{
    public static class FhirObservationExtensions
    {
        public static decimal? GetValueAsQuantityDecimal(this Observation observation)
        {
            if (observation == null || observation.Value == null)
                return null;

            Quantity v = observation.Value as Quantity;
            // Example: a Quantity of 5.4 gives 5.4, and a Quantity with no Value gives null.
            if (v != null && v.Value != null && v.Value.HasValue == true)
            {
                return v.Value.Value;
            }

            return null;
        }

        /// <summary>
        ///  Returns the min and max value of the range,  Null value corresponds to undefined.
        /// </summary>
        /// <param name="observation"></param>
        /// <returns></returns>
        public static Tuple<decimal?, decimal?> GetValueAsQuantityDecimalRange(this Observation observation)
        {
            if (observation == null || observation.Value == null)
                return null;

            // Written as Hl7.Fhir.Model.Range so the name resolves to the FHIR Range type.
            Hl7.Fhir.Model.Range v = observation.Value as Hl7.Fhir.Model.Range;
            if (v != null)
            { 
                decimal? low = null;
                decimal? high = null;
                // A missing bound becomes null in the tuple. For example, a range with only Low 3
                // yields (3, null).
                if (v.Low != null)
                {
                    low = v.Low.Value;
                }
                if (v.High != null)
                {
                    high = v.High.Value;
                }
                return new Tuple<decimal?, decimal?>(low, high);
            }

            // A value that is not a Range yields null rather than (null, null), so callers can
            // tell "not a range" apart from "range with no bounds".
            return null;
        }
    }
}
