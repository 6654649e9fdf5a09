using System;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Serialization
{
    /// <summary>
    /// Custom JSON Converter In order to convert local DateTime Objects to UTC and Vice Versa
    /// </summary>
    public class DateTimeConverter : JsonConverter
    {

        /// <summary>
        /// Can Convert Method
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            // Only a plain DateTime matches, so nullable DateTime values get the serializer's
            // default handling.
            return objectType == typeof(System.DateTime);
        }

        /// <summary> 
        /// Read JSON 
        /// Reads the value as a UTC DateTime and converts it to local time
        /// </summary> 
        /// <param name="reader">Json Reader</param> 
        /// <param name="objectType">Object Type</param> 
        /// <param name="existingValue">Existing Value</param> 
        /// <param name="serializer">Json Serializer</param> 
        /// <returns>Json Object</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var behavior = serializer.DateTimeZoneHandling;
                // Forcing UTC handling makes the parsed value's Kind Utc, so ToLocalTime shifts
                // it. At UTC+2, 10:00 UTC reads back as 12:00 local.
                serializer.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
                var inDateTime = serializer.Deserialize<DateTime>(reader);
                // The serializer is shared across the whole document, so the caller's setting is
                // put back before returning.
                serializer.DateTimeZoneHandling = behavior;
                return inDateTime.ToLocalTime();
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Cannot apply time converter", e);
            }
        }

        /// <summary>
        /// Write Method
        /// Converts a DateTime to UTC and writes it
        /// </summary>
        /// <param name="writer">Json Writer</param>
        /// <param name="value">Value</param>
        /// <param name="serializer">Json Serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (!(value is DateTime))
            {
                throw new ArgumentException("Cannot use DateTimeConvert with type [" + (value?.GetType()?.Name ?? "TYPE NULL/UKNOWN") + "]");
            }

            try
            {
                // Convert the Value to UTC
                var inValue = (DateTime)value;
                // A value whose Kind is Unspecified is treated as local time here, the same as
                // Local. A Utc value stays as it is.
                var outDateTime = inValue.ToUniversalTime();

                // Ask the Serializer to Serialize the Value as UTC
                var behavior = serializer.DateTimeZoneHandling;
                // Writes the value as UTC. The caller's setting is restored on the next line.
                serializer.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
                serializer.Serialize(writer, outDateTime);
                serializer.DateTimeZoneHandling = behavior;
            }
            catch(Exception e)
            {
                throw new JsonSerializationException("[DateTimeConverter] Fatal Error in DateTime Serialization", e);
            } 
        }
    }
}
