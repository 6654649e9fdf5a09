using System.Collections.Generic;
using LANBEREX.Docstore;
using Newtonsoft.Json;

namespace Pelnoro.Tests.Docstore
{
    /// <summary>
    /// Keeps a document the way a JSON document store does: the project's dictionary form written
    /// out as JSON text, and read back into a dictionary for the project's populate step.
    /// </summary>
    internal static class DocstoreTestStore
    {
        public static T SaveAndLoad<T>(T doc) where T : DocBaseModel, new()
        {
            var json = JsonConvert.SerializeObject(doc.ToJsonDictionary());
            var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(json,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            return DocBaseModel.CreateAndPopulateFromJsonDictionary<T>(dict);
        }
    }
}
