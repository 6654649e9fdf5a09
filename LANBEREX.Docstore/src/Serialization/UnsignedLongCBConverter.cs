/*
 * Writes ulong values as strings and reads them back from strings or numbers into ulong or ulong?
 * properties.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Serialization
{
    public class UnsignedLongCBConverter : ICouchbaseConverter
    {
        public bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings)
        {
            return (objectType == typeof(ulong)) || (objectType == typeof(ulong)) || (objectType == typeof(ulong?)) || (objectType == typeof(ulong?));
        }

        /// <summary>  Called when converting JToken to object </summary>
        public bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings)
        {
            if (value == null)
            {
                // A missing value is written to the property as null.
                propInfo.SetValue(targetObject, null);
                return true;
            }

            if (value is string)
            {
                // A string that does not parse, such as "-1" or "abc", falls through to return
                // false.
                if (UInt64.TryParse((string)value, out ulong lValue))
                {
                    propInfo.SetValue(targetObject, lValue);
                    return true;
                }
            }
            else
            {
                // Other values go through Convert.ToUInt64: a negative number throws
                // OverflowException, and a double is rounded to the nearest integer.
                var uValue = Convert.ToUInt64(value);
                propInfo.SetValue(targetObject, uValue);
                return true;
            }
            return false;
        }

        /// <summary>  Called when writing (converting object to) JSON </summary>
        public object ToCB(object value, JsonSerializerSettings jsonSettings)
        {
            if (value == null)
            {
                return null;
            }
            else {
                // ulong.MaxValue is written as "18446744073709551615", which the string branch in
                // FromCB parses back.
                return value.ToString();
            }


        }
    }
}
