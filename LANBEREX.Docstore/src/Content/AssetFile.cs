/*
 * Holds a file's URL and content type. They are set directly or read from a JSON object, where the
 * flat keys win over the nested "fields.file" keys. Protocol-relative URLs are turned into
 * absolute HTTPS ones on read.
 */
using LANBEREX.Docstore.Content.Helpers;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class AssetFile
    {
        #region constructor

        /// <summary>
        /// Leaves both values null, unlike the JObject constructor, which yields empty strings for
        /// missing values.
        /// </summary>
        public AssetFile() : this(null, null) { }

        public AssetFile(string contentType, string url)
        {
            this.ContentType = contentType;
            this.Url = url;
        }

        public AssetFile(JObject o)
        {
            // Tries a top-level "url" first, then the nested CMS path; a missing value leaves it
            // empty.
            this.Url = JsonParser.GetString(o, "url", string.Empty);

            if (string.IsNullOrEmpty(this.Url))
            {
                this.Url = JsonParser.GetString(o, "fields.file.url", string.Empty);
            }

            this.ContentType = JsonParser.GetString(o, "contentType", string.Empty);

            if (string.IsNullOrEmpty(this.ContentType))
            {
                this.ContentType = JsonParser.GetString(o, "fields.file.contentType", string.Empty);
            }
        }

        #endregion

        #region public properties

        public string FullyQualifiedUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.Url) && !this.Url.StartsWith("http", StringComparison.InvariantCulture))
                {
                    return "https:" + this.Url;
                }
                return this.Url;
            }
        }

        public string ContentType { get; set; }
        public string Url { get; set; }
        public string ImageId { get; set; }
        #endregion
    }
}
