/*
 * Reads values from a JObject by SelectToken path without failing on absent data. Value returns
 * the matched token, or the caller's default when the object is null, the path is empty, nothing
 * matches, or the token is JSON null. The typed helpers convert or filter that result.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANBEREX.Docstore.Content.Extensions
{
    public static class JObjectExtensions
    {
        public static String StringValue(this JObject jsonObj, string path, string defaultValue = null)
        {
            Object val = jsonObj.Value(path, defaultValue);
            return val != null ? val.ToString() : defaultValue;
        }

        public static int? IntValue(this JObject jsonObject, string path, int? defaultValue = null)
        {
            Object val = jsonObject.Value(path, defaultValue);
            if (val is JValue && val != null)
                return ((JValue)val).ToObject<int>();
            return defaultValue;
        }

        public static JArray ArrayValue(this JObject jsonObj, string path, JArray defaultValue = null)
        {
            Object val = jsonObj.Value(path, defaultValue);
            // A token of any other type, such as a string, also falls back to the default.
            return val != null && val is JArray ? (JArray)val : defaultValue;
        }

        public static Object Value(this JObject jsonObj, string path, Object defaultValue = null)
        {
            object val = null;
            if (jsonObj != null && !string.IsNullOrEmpty(path) )
            {
                JToken jToken = jsonObj.SelectToken(path);
                if (jToken != null && jToken.Type != JTokenType.Null)
                    val = jToken;
            }
            return val != null ? val : defaultValue;
        }
    }
}
