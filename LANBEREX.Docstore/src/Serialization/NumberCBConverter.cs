/*
 * Narrows stored numbers into int and float properties. A long becomes an int, and any value that
 * is not already a float becomes a float. ToCB passes values through unchanged.
 */
using System;
using System.Reflection;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Logging;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Serialization
{
    public class NumberCBConverter : ICouchbaseConverter
    {
        public bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings)
        {
            return objectType == typeof(int) || objectType == typeof(Single);
        }

        /// <summary>  Called when converting JToken to object </summary>
        public bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings)
        {
            if (propInfo.PropertyType == typeof(Int32) && value is Int64)
            {
                // A long outside the int range, such as 3000000000, throws OverflowException.
                propInfo.SetValue(targetObject, Convert.ToInt32((long)value));
            }
            else if (propInfo.PropertyType == typeof(Single) && value.GetType() != typeof(float))
            {
                // A double such as 0.1 is rounded to the nearest float; a string is parsed with
                // the current culture.
                var fValue = Convert.ToSingle(value);

                propInfo.SetValue(targetObject, fValue);
            } 
            else {
                // An int property that did not get a long, or a float property that already got a
                // float, is left to the caller.
                return false;
            }
            return true;
        }

        /// <summary>  Called when writing (converting object to) JToken </summary>
        public object ToCB(object o, JsonSerializerSettings jsonSettings)
        {
            return o;
        }
    }
}
