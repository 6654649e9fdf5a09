using System;
using System.Reflection;
using Newtonsoft.Json;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Serialization
{
    /// <summary>
    /// Stores DateTime as DateTimeOffset and reads DateTime properties back from a DateTimeOffset
    /// or a string.
    /// </summary>
    public class DateTimeCBConverter : ICouchbaseConverter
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
            // Matches exact types only, so nullable DateTime is claimed here even though FromCB
            // does not set it.
            return (objectType == typeof(System.DateTime))
                || (objectType == typeof(System.Nullable<System.DateTime>));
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
            // For a nullable DateTime property this returns false, and the caller falls back to
            // its generic conversion paths.
            if (propInfo.PropertyType == typeof(System.DateTime))  // only supports System.DateTime, not System.Nullable<System.DateTime>
            {
                if ((value is DateTimeOffset) || (value is string))
                {
                    if(value is DateTimeOffset)
                    {
                        // Exception converting from DateTimeOffset to DateTime - out of range
                        DateTime converted = ((DateTimeOffset)value).ConvertToDateTime();
                        // Rejects results outside the DateTime tick range rather than storing a
                        // wrapped value.
                        if( (converted.Ticks < DateTime.MinValue.Ticks) || (converted.Ticks > DateTime.MaxValue.Ticks) )
                        {
                            throw new InvalidOperationException("Value is out of DateTime range: " + value);
                        }

                        propInfo.SetValue(targetObject, converted);
                    }
                    else
                        propInfo.SetValue(targetObject, Convert.ToDateTime(value));

                    return true;
                }
            }
            return false;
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

            // DateTimeOffset is not in the native type list. ToJsonDictionary stores it as
            // returned here.
            return ((DateTime)o).ConvertToDateTimeOffset();
        }
    }
}
