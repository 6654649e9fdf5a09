/*
 * Deserializes polymorphic ProgramTopicItem JSON by loading each object into a token tree and
 * choosing the concrete type from its shape: objects with a DialogIds property become
 * DialogHeader, all others ContentWrapper.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore;

namespace LANBEREX.IDM.Mobile.Serialization
{
    public class ProgramTopicItemConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(ProgramTopicItem).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken timeObj = JToken.Load(reader);

            // A DialogIds property that holds JSON null still selects DialogHeader; only a missing
            // property falls through to ContentWrapper.
            if (timeObj["DialogIds"] != null)
            {
                return timeObj.ToObject<DialogHeader>();
            }
            else
            {
                return timeObj.ToObject<ContentWrapper>();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
