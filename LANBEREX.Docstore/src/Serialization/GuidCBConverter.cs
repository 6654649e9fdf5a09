/*
 * Stores Guid values as strings and parses them back into Guid or Guid? properties.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Serialization
{
    public class GuidCBConverter : ICouchbaseConverter
    {
        public bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings)
        {
            return (objectType == typeof(Guid) || objectType == typeof(Guid?) ||  objectType == typeof(Nullable<Guid>));
        }

        /// <summary>  Called when writing (converting object to) JSON </summary>
        public object ToCB(object o, JsonSerializerSettings jsonSettings)
        {
            if (o == null)
                return null;

            // Guid.ToString gives the 36-character hyphenated form, which Guid.Parse reads back.
            return ((Guid)o).ToString();
        }

        /// <summary>  Called when converting JSON to object </summary>
        public bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings)
        {
            // The value is parsed before the property type is checked, so an unparsable string
            // throws FormatException even for a property this converter would not set.
            var uuid = ConvertToGuid(value);
            if (propInfo.PropertyType == typeof(Guid))
            {
                // A missing value becomes Guid.Empty, because a non-nullable Guid cannot hold
                // null.
                if(!uuid.HasValue)
                    propInfo.SetValue(targetObject, Guid.Empty);
                else
                    propInfo.SetValue(targetObject, uuid.Value);
                return true;
            }

            if (propInfo.PropertyType == typeof(Guid?))
            {
                // A Guid? property receives null unchanged.
                propInfo.SetValue(targetObject, uuid);
                return true;
            }

            return false;
        }

        public static Guid? ConvertToGuid(object value)
        {
            var strValue = value?.ToString();
            // Because ToString is used, both a string and a boxed Guid are accepted.
            if (strValue == null) return null;

            return Guid.Parse(strValue);
        }
    }
}
