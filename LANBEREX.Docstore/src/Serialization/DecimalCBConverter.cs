/*
 * Converts decimal properties between stored values and objects. ToCB writes decimals as
 * invariant-culture strings, and FromCB reads stored values back through ConvertToDecimal.
 */
using System;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Serialization
{
    public class DecimalCBConverter : ICouchbaseConverter
    {
        public bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings)
        {
            // Accepts decimal and decimal? only.
            return objectType == typeof(decimal) ||
                   objectType == typeof(decimal?) ||
                   objectType == typeof(Nullable<decimal>) ||
                   objectType == typeof(decimal);
        }

        /// <summary>  Called when converting JSON to object </summary>
        public bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings)
        {
            if ((propInfo.PropertyType == typeof(decimal)) ||
                (propInfo.PropertyType == typeof(decimal)))
            {
                // A non-nullable decimal is set here only when the stored value is a long; any
                // other value type returns false.
                if (value is long)
                {
                    var dValue = ConvertToDecimal(value, jsonSettings);
                    // Because value is a long here, ConvertToDecimal returns a number, so the zero
                    // fallback is not reached for this input.
                    propInfo.SetValue(targetObject, dValue ?? decimal.Zero);
                    return true;
                }
            }
            else if (propInfo.PropertyType == typeof(decimal?) ||
                     propInfo.PropertyType == typeof(Nullable<decimal>))
            {
                // A nullable decimal takes any stored value, and null stays null.
                var dValue = ConvertToDecimal(value, jsonSettings);
                propInfo.SetValue(targetObject, dValue);
                return true;
            }
            return false;
        }

        public static decimal? ConvertToDecimal(object value, JsonSerializerSettings jsonSettings)
        {
            // ConvertToDecimal maps null to null, converts long exactly and returns decimal
            // unchanged.
            if (value == null)
                return null;

            if (value is long)
                return Convert.ToDecimal((long)value);
            if (value is decimal)
                return (decimal)value;

            // Any other value goes through the invariant culture, so the string "12.5" gives 12.5m
            // whatever the thread culture is; text that is not a number throws FormatException.
            return  Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>  Called when writing JSON to CB </summary>
        public object ToCB(object o, JsonSerializerSettings jsonSettings)
        {
            if (o == null)
                return null;

            // Unboxing accepts a boxed decimal; a decimal? that holds a value boxes as decimal, so
            // it passes too.
            decimal dValue = (decimal)o;
            // Decimals are stored as strings, which keeps full precision; the invariant culture
            // writes the same separator that ConvertToDecimal reads back.
            return dValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
