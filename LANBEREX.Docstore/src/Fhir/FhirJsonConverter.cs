using Hl7.Fhir.ElementModel;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Logging;
using LANBEREX.Docstore.Serialization;
namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// Newtonsoft converter that stores IFhirEmbeddedWrapper types as plain FHIR JSON, using the
    /// FHIR parser and serializer instead of reflection over the wrapper's properties.
    /// </summary>
    public class FhirJsonConverter : JsonConverter
    {
        private static FhirJsonParser _fhirJsonParser;
        /// <summary>
        /// Lazily creates one parser shared by all instances; concurrent first calls may each build
        /// one, and whichever is stored last is kept.
        /// </summary>
        private static FhirJsonParser FhirParser 
        {
            get 
            {
                if (_fhirJsonParser != null) {
                    return _fhirJsonParser;
                }
                _fhirJsonParser = new  FhirJsonParser(new ParserSettings { PermissiveParsing = true });
                return _fhirJsonParser;
            }
        }


        /// <summary>
        /// Settings for writing; the culture is fixed to en-US so the output does not depend on the
        /// machine's culture.
        /// </summary>
        public static JsonSerializerSettings CreateFhirJsonSerializerSettingsWrite()
        {
            var settings = new JsonSerializerSettings();
            settings.Converters = new List<JsonConverter>() { new FhirJsonConverter() };
            settings.DateParseHandling = DateParseHandling.DateTimeOffset;
            settings.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
            // By default, the JsonConvert.SerializeObject function formats datetimes according to the IsoDateFormat.
            // use this to format for Iso8601
            settings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            // hack to get round an FhirResource/Time deserailization exception that is thrown, but doesn't seem to affect the processing
            settings.Culture = new System.Globalization.CultureInfo("en-US");
            return settings;
        }
        /// <summary>
        /// Settings for reading; the same as the write settings except that the culture follows the
        /// current thread.
        /// </summary>
        public static JsonSerializerSettings CreateFhirJsonSerializerSettingsRead()
        {
            var settings = new JsonSerializerSettings();
            settings.Converters = new List<JsonConverter>() { new FhirJsonConverter() };
            settings.DateParseHandling = DateParseHandling.DateTimeOffset;
            settings.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
            // By default, the JsonConvert.SerializeObject function formats datetimes according to the IsoDateFormat.
            // use this to format for Iso8601
            settings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            // hack to get round an FhirResource/Time deserailization exception that is thrown, but doesn't seem to affect the processing
            settings.Culture = CultureInfo.CurrentCulture;
            return settings;
        }
        
        /// <summary>
        /// Only embedded wrappers are handled, so every other type goes through the default
        /// Newtonsoft handling.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (typeof(IFhirEmbeddedWrapper).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo()))
            {
                return true;
            }
            return false;
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var fhirEmbeddedInterface = typeof(IFhirEmbeddedWrapper).GetTypeInfo();

            bool useEmbedding = fhirEmbeddedInterface.IsAssignableFrom(objectType.GetTypeInfo());

            // A bare string yields a fresh, empty instance of the target type, and the string's
            // content is discarded.
            if (reader.TokenType == JsonToken.String)
            {
                existingValue = Activator.CreateInstance(objectType);
                return existingValue;
            }
            if (reader.TokenType == JsonToken.StartObject)
            {
                Resource fhirObject = null;
                if (useEmbedding)
                {
                    try
                    {
                        // The FHIR parser consumes the whole object from the reader, leaving it
                        // positioned for Newtonsoft to continue.
                        fhirObject = FhirParser.Parse<Resource>(Newtonsoft.Json.Linq.JObject.Load(reader).ToString());
                    }
                    catch (StructuralTypeException e) // docstore-305
                    {
                        // The extra Data entries carry the target type and cultures, because
                        // failures here have depended on the culture in use.
                        e.Data.Add("_objectType", objectType?.ToString() ?? "null");
                        e.Data.Add("_readerCulture", reader?.Culture?.Name ?? "N/A");
                        e.Data.Add("_currentCulture", CultureInfo.CurrentCulture.Name);

                        // Only need to flip the field if it's not already flipped.  Thread safe shouldn't be an issue because
                        // the flip is one-way only.
                        if (!CouchbaseSerializer.IsFhirR4UpgradeRequiredForFailedDocs)
                        {
                            CouchbaseSerializer.IsFhirR4UpgradeRequiredForFailedDocs = true;
                        }
                    }
                    catch (Exception e)
                    {
                        e.Data.Add("_objectType", objectType?.ToString() ?? "null");
                        e.Data.Add("_readerCulture", reader?.Culture?.Name ?? "N/A");
                        e.Data.Add("_currentCulture", CultureInfo.CurrentCulture.Name);
                        DocstoreLogger.Error(Errors.Database.ParseFhirResourceFailed, null, e);
                    }
                    // Wrapper types get a new instance holding the parsed resource; other embedded
                    // types receive the bare Resource.
                    if (objectType != null && objectType.IsAssignableToGenericType(typeof(FhirWrapper<>)))
                    {
                        existingValue = Activator.CreateInstance(objectType);
                        (existingValue as IFhirWrapper).SetWrapped(fhirObject);
                        return existingValue;
                    }
                    return fhirObject;
                }
            }

            if (reader.TokenType == JsonToken.StartArray)
            {
                // This branch assumes the target type can be created with no arguments and
                // implements IFhirCollection.
                if (existingValue == null)  // maybe this is not really obectType, but in the case of T x y: y is null, may be T not IList<T>?
                {
                    existingValue = Activator.CreateInstance(objectType);
                }


                reader.Read(); // should be the array of thingies.  Lets read each as a string, assuming they are :(

                // Each loop pass reads four tokens and assumes every element is an object with a
                // single string property, whose value is what gets added.
                while(reader.TokenType != JsonToken.EndArray)
                {
                    reader.Read(); // read value?
                    (existingValue as IFhirCollection).Add(reader.ReadAsString());
                    reader.Read();
                    reader.Read();
                }

                return existingValue;
            }
            // Any other token, or a StartObject for a type that is not embedded, ends up here.
            throw new Exception("Didn't expect this.  Programming error?");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // where is the nosave converter?
            var asEmbedded = value as IFhirEmbeddedWrapper;
            var hasNoSaver = serializer.Converters.Contains(NoSaveConverter.NoSaveInstance);
            // Only FhirWrapper subclasses are written; for any other value nothing is written at
            // all.
            if (value.GetType().IsAssignableToGenericType(typeof(FhirWrapper<>)))
            {
                // its of one of the Fhir wrapper classes
                var wrapper = value as IFhirWrapper;
                // A wrapper around a null resource writes nothing; this is not the same as writing
                // a JSON null.
                if (asEmbedded != null && wrapper.GetWrapped() != null)
                {
                    // SummaryType.False writes the full resource, not a summary.
                    writer.WriteRawValue(new FhirJsonSerializer().SerializeToString(wrapper.GetWrapped(), Hl7.Fhir.Rest.SummaryType.False));
                }
            }
        }
    }
}
