/*
 * Formats a blood-glucose quantity for display in one of two units: mg/dL values become whole
 * numbers and mmol/L values are rounded to one decimal place. Any other unit throws.
 * ConvertToString and ConvertToDecimal both route mg/dL through ConvertToInt, so the two public
 * methods give the same mg/dL figure.
 */
using System;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.ViewModel.BGRange
{
    public static class BGRangeHelper
    {
        public static string ConvertToString(BDQuantity bdQuantity, UnitOfMeasure Unit)
        {
            if (Unit == UnitOfMeasure.MilligramsPerDeciliter)
            {
                return $"{ConvertToInt(bdQuantity, Unit)}";
            }
            if(Unit == UnitOfMeasure.MillimolesPerLiter)
            {
                return $"{ConvertToDecimal(bdQuantity, Unit)}";
            }

            throw new Exception("DRAGONS! Don't use this method for units other than mg/dL & mmol/L.");
        }

        public static decimal ConvertToDecimal(BDQuantity bdQuantity, UnitOfMeasure Unit)
        {
            var val = bdQuantity.ConvertTo(Unit).Value;
            if (Unit == UnitOfMeasure.MillimolesPerLiter)
            {
                // Math.Round with no mode argument rounds midpoints to even, so 5.45 becomes 5.4
                // and 5.55 becomes 5.6.
                return Math.Round(val, 1);
            }
            if (Unit == UnitOfMeasure.MilligramsPerDeciliter)
            {
                // The truncated integer is widened back to decimal, so this returns the same value
                // that ConvertToString prints.
                return ConvertToInt(bdQuantity, Unit);
            }

            throw new Exception("DRAGONS! Don't use this method for units other than mg/dL & mmol/L.");
        }

        static int ConvertToInt(BDQuantity bdQuantity, UnitOfMeasure Unit)
        {
            var val = bdQuantity.ConvertTo(Unit).Value;
            if (Unit == UnitOfMeasure.MilligramsPerDeciliter)
            {
                // decimal.ToInt32 drops the fraction toward zero rather than rounding, so 99.9
                // mg/dL becomes 99. It throws OverflowException outside the int range.
                return decimal.ToInt32(val);
            }

            throw new Exception("DRAGONS! Don't use this method for units other than mg/dL.");
        }
    }
}
