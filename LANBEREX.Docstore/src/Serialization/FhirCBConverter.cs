/*
 * Moves FHIR wrapper properties between stored JSON and objects. CanConvert accepts any type that
 * implements IFhirEmbeddedWrapper. FromCB declines when settings are supplied without a
 * FhirJsonConverter. A JToken is then deserialized straight into the property type. A dictionary
 * or key-value sequence is first serialized to JSON text and then deserialized into a generic
 * FhirEmbedOnlyWrapper property; any failure is logged and returns false. ToCB builds a JToken
 * with the given settings or with the FHIR write defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Serialization
{
    public class FhirCBConverter : ICouchbaseConverter
    {
        public bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings)
        {
            if (typeof(Fhir.IFhirEmbeddedWrapper).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo()))
                return true;

            return false;
        }

        /// <summary>  Called when converting JToken to object </summary>
        public bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings)
        {
            // Supplied settings must list a FhirJsonConverter, and a null Converters list counts
            // as missing. Null settings pass this check and are handled in each branch below.
            if (jsonSettings != null &&
                (jsonSettings.Converters?.Select(c => c.GetType()).Any(type => type == typeof(FhirJsonConverter)) != true))
            {
                return false;
            }

            if (value is JToken jValue)
            {
                // This branch does not check for a wrapper type and catches no exceptions; null
                // settings mean Newtonsoft defaults.
                object deserializedObject = JsonConvert.DeserializeObject(value.ToString(), propInfo.PropertyType, jsonSettings);
                propInfo.SetValue(targetObject, deserializedObject);
                return true;
            }

            if (value is Dictionary<string, object>)
            {
                // Only a generic property type that derives from FhirEmbedOnlyWrapper<> is filled
                // from a dictionary.
                if (propInfo.PropertyType.IsGenericType && propInfo.PropertyType.IsAssignableToGenericType(typeof(FhirEmbedOnlyWrapper<>)))
                {
                    try {
                        var serSettings = jsonSettings ?? FhirJsonConverter.CreateFhirJsonSerializerSettingsRead();
                        // Serializing to text and reading it back lets the FHIR converter in the
                        // settings rebuild the resource from plain dictionary entries.
                        object deserializedObject = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(value, serSettings), propInfo.PropertyType, serSettings);
                        
                        propInfo.SetValue(targetObject, deserializedObject);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and control falls through to return false.
                        DocstoreLogger.Error(Errors.Database.SerializeDeserializeFhirCBFailed, e:ex);
                    }
                    
                }
            }
            else if (value is IEnumerable<KeyValuePair<string, object>>)
            {
                // Handles key-value sequences other than Dictionary in the same way; Dictionary is
                // tested first because it also matches this type.
                if (propInfo.PropertyType.IsGenericType && propInfo.PropertyType.IsAssignableToGenericType(typeof(FhirEmbedOnlyWrapper<>)))
                {
                    try
                    {
                        var serSettings = jsonSettings ?? FhirJsonConverter.CreateFhirJsonSerializerSettingsRead();
                        object deserializedObject = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(value, serSettings), propInfo.PropertyType, serSettings);

                        propInfo.SetValue(targetObject, deserializedObject);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        DocstoreLogger.Error(Errors.Database.SerializeDeserializeFhirCBFailed, e: ex);
                    }

                }
            }

            // Reached for other value types, for property types that are not wrappers, and after a
            // logged failure.
            return false;
        }

        /// <summary>  Called when writing (converting object to) JSON </summary>
        public object ToCB(object o, JsonSerializerSettings jsonSettings)
        {
            if (o == null)
                return null;

            // Without settings, the FHIR write defaults from FhirJsonConverter are used.
            JsonSerializer serializer = JsonSerializer.Create(jsonSettings ?? FhirJsonConverter.CreateFhirJsonSerializerSettingsWrite());
            return JToken.FromObject(o, serializer);
        }
    }
}
