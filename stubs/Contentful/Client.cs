// Stand-in for Contentful.Core's ContentfulClient and QueryBuilder: entries are read from a local
// content folder instead of Contentful's delivery API. The folder is named by
// ContentfulClient.ContentFolder (default: the CONTENTFUL_CONTENT_DIR environment variable) and holds
// the space's entries, one file per entry, <entry id>.json, in the API's entry form:
// {"sys": {"contentType": {"sys": {"id": "legaldoc"}}}, "fields": {...}}. Not Contentful's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Contentful.Core.Search;
using Newtonsoft.Json.Linq;

namespace Contentful.Core
{
    public class ContentfulClient
    {
        public static string ContentFolder { get; set; } = Environment.GetEnvironmentVariable("CONTENTFUL_CONTENT_DIR");

        private readonly string spaceFolder;

        public ContentfulClient(HttpClient httpClient, string deliveryApiKey, string previewApiKey, string spaceId, bool usePreviewApi = false)
        {
            // Like the API, a request without an access token is refused.
            if (string.IsNullOrEmpty(usePreviewApi ? previewApiKey : deliveryApiKey))
                throw new HttpRequestException("401 Unauthorized: no access token for space " + spaceId);
            spaceFolder = ContentFolder ?? "";
        }

        public Task<T> GetEntry<T>(string entryId)
        {
            var path = Path.Combine(spaceFolder, entryId + ".json");
            if (!File.Exists(path))
                throw new HttpRequestException("404 Not Found: entry " + entryId);
            return Task.FromResult(Load(path)["fields"].ToObject<T>());
        }

        public Task<IEnumerable<T>> GetEntries<T>(QueryBuilder<T> queryBuilder)
        {
            var entries = Directory.Exists(spaceFolder) ? Directory.GetFiles(spaceFolder, "*.json").Select(Load) : Enumerable.Empty<JObject>();
            return Task.FromResult<IEnumerable<T>>(entries.Where(queryBuilder.Matches).Select(e => e["fields"].ToObject<T>()).ToList());
        }

        private static JObject Load(string path)
        {
            var entry = JObject.Parse(File.ReadAllText(path));
            entry["sys"] = entry["sys"] ?? new JObject();
            entry["sys"]["id"] = Path.GetFileNameWithoutExtension(path);
            return entry;
        }
    }
}

namespace Contentful.Core.Search
{
    public class QueryBuilder<T>
    {
        private readonly List<KeyValuePair<string, string>> filters = new List<KeyValuePair<string, string>>();

        public QueryBuilder<T> ContentTypeIs(string contentTypeId) => FieldEquals("sys.contentType.sys.id", contentTypeId);

        /// <summary>
        /// A field ending in [in] matches any of the comma-separated values; an array field matches
        /// when it holds the value.
        /// </summary>
        public QueryBuilder<T> FieldEquals(string field, string value)
        {
            filters.Add(new KeyValuePair<string, string>(field, value));
            return this;
        }

        internal bool Matches(JObject entry)
        {
            return filters.All(f =>
            {
                var isIn = f.Key.EndsWith("[in]");
                var values = isIn ? f.Value.Split(',') : new[] { f.Value };
                var token = entry.SelectToken(isIn ? f.Key.Substring(0, f.Key.Length - 4) : f.Key);
                var present = token is JArray array ? array.Select(t => t.ToString()) : new[] { token?.ToString() };
                return present.Any(values.Contains);
            });
        }
    }
}
