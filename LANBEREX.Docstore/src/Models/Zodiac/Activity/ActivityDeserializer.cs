/*
 * Deserializes JSON into concrete ActivityEvent subclasses: reflection maps each subclass's simple
 * name to its type, and ReadJson picks the target type from the object's "Type" property.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    public class ActivityDeserializer : JsonConverter
    {
        private static readonly Dictionary<string, Type> TypeMapRegistration = new Dictionary<string, Type>();
        private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings() { ContractResolver = new ActivityClassConverter() };

        static ActivityDeserializer()
        {
            // Keys are Type.Name without namespace, so of two same-named subclasses only the last
            // one enumerated stays.
            foreach (var type in typeof(ActivityEvent).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(ActivityEvent))))
            {
                TypeMapRegistration[type.Name] = type;
            }
        }

        public override bool CanWrite
        {
            // Returning false makes Json.NET serialize these values itself instead of calling
            // WriteJson.
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact base type matches; properties declared as a subclass bypass this
            // converter.
            return (objectType == typeof(ActivityEvent));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var item = JObject.Load(reader);

            // A missing "Type" falls back to the key "Type", and an unregistered name throws
            // KeyNotFoundException; {"Type":"Foo"} resolves only if a subclass named Foo exists.
            return JsonConvert.DeserializeObject(item.ToString(), TypeMapRegistration[(item["Type"] ?? "Type").Value<string>()], SpecifiedSubclassConversion);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject obj = new JObject();
            var type = value.GetType();
            // Each public property is written under its CLR name.
            foreach (PropertyInfo prop in type.GetProperties())
            {
                string propName = prop.Name;
                var val = prop.GetValue(value, null);
                obj.Add(propName, JToken.FromObject(val));
            }

            obj.WriteTo(writer);
        }
    }
}
