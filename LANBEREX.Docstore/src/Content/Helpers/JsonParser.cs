/*
 * Static wrappers over the JObjectExtensions readers. The content classes use them to pull a
 * string, array or raw token from JSON by a SelectToken path such as "sys.id", with a
 * caller-supplied default.
 */
using System;
using Newtonsoft.Json.Linq;
using LANBEREX.Docstore.Content.Extensions;

namespace LANBEREX.Docstore.Content.Helpers
{
    public class JsonParser
    {
        public static string GetString(JObject jObject, string attrPath, string defaultValue = null)
        {
            return jObject.StringValue(attrPath, defaultValue);
        }

        public static JArray GetArray(JObject jObject, string attrPath, JArray defaultArray = null)
        {
            return jObject.ArrayValue(attrPath, defaultArray);
        }

        public static Object GetValue(JObject jObject, string attrPath, Object defaultValue = null)
        {
            return jObject.Value(attrPath, defaultValue);
        }
    }
}
