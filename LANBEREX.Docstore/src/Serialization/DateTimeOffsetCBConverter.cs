using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Serialization
{
    /// <summary>
    /// Passes DateTimeOffset through on write and accepts a string, DateTime or DateTimeOffset on
    /// read.
    /// </summary>
    public class DateTimeOffsetCBConverter : ICouchbaseConverter
    {
        /// <summary>
        /// Determine if this converter can convert the given type.  This converter allows only selcted types
        /// because strings (for example) are assignable from the object type - which means that all conversions would
        /// use this converter.
        /// </summary>
        /// <param name="objectType">Type to determine if this converter can convert.</param>
        /// <returns>True when this converter can convert the type, false otherwise</returns>
        public bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings)
        {
            if (objectType.IsSubClassOrSameTypeAs(typeof(System.DateTimeOffset)) 
                || objectType.IsSubClassOrSameTypeAs(typeof(System.Nullable<System.DateTimeOffset>)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read the value from CB and set property accordingly.
        /// </summary>
        /// <param name="propInfo">The property of the containing object to set with the converted value.</param>
        /// <param name="value">The CB representation of this value, to be converted</param>
        /// <param name="jsonSettings">JSON settings</param>
        /// <returns>False if un-successful in converting the value, true otherwise</returns>
        public bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings)
        {
            // This dereferences value before the null check below, so a null value throws here.
            // The caller passes only non-null values.
            Type valueType = value.GetType();

            DateTimeOffset? result = default(DateTimeOffset?);
            if (value != null)
            {
                if (valueType.IsSubClassOrSameTypeAs(typeof(string)))
                {
                    // A string that does not parse leaves result empty, and the property is then
                    // reset rather than reported as a failure.
                    if (DateTimeOffset.TryParse(value as string, out var parsed) == true)
                    {
                        result = parsed;
                    }
                }
                else if(valueType.IsSubClassOrSameTypeAs(typeof(DateTime)) || valueType.IsSubClassOrSameTypeAs(typeof(DateTime?)))
                {
                    result = ((DateTime)value).ConvertToDateTimeOffset();
                }
                else if (valueType.IsSubClassOrSameTypeAs(typeof(System.DateTimeOffset)) || valueType.IsSubClassOrSameTypeAs(typeof(System.DateTimeOffset?)))
                {
                    result = ((DateTimeOffset)value);
                }
                else
                    return false;
            }

            if (result.HasValue == false)
            {
                // Checks the stored value's type, not the property's type. A string is not a
                // nullable type, so an unparsed string sets the property to null. Setting null on
                // a non-nullable DateTimeOffset property throws.
                if (valueType.IsNullableType())
                {
                    propInfo.SetValue(targetObject, default(DateTimeOffset));
                }
                else
                {
                    propInfo.SetValue(targetObject, null);
                }
            }
            else
            {
                propInfo.SetValue(targetObject, result.Value);
            }

            // Returns true even when the value could not be parsed, so the generic fallback paths
            // in the caller are not tried.
            return true;
        }

        /// <summary>
        /// Convert the given object's value to a valid Couchbase value that can be stored in the DB.  All values must
        /// be able to be stored natively in Couchbase without further conversion when this method is done.
        /// </summary>
        /// <param name="o">Object to convert.  Will not be null.</param>
        /// <param name="jsonSettings">JSON settings</param>
        /// <returns>The converted value, or null if unable to convert for any reason</returns>
        public object ToCB(object o, JsonSerializerSettings jsonSettings)
        {
            if (o == null) return null;

            return ((DateTimeOffset)o);
        }
    }
}
