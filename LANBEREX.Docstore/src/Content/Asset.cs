/*
 * Holds one media asset read from raw JSON. The constructor takes the id from "sys.id" and the
 * title, file and description from "fields." keys, falling back to top-level keys when the nested
 * value is empty or missing. ImageId passes through to the wrapped AssetFile.
 */
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Asset
    {
        #region constructor

        public Asset()
        {
        }

        public Asset(JObject jsonJObject)
        {
            // Only "sys.id" is read here; when it is missing, the id is an empty string.
            this.ContentId = JsonParser.GetString(jsonJObject, "sys.id", string.Empty);

            this.Title = JsonParser.GetString(jsonJObject, "fields.title", string.Empty);
            if (string.IsNullOrEmpty(this.Title))
            {
                this.Title = JsonParser.GetString(jsonJObject, "title", string.Empty);
            }

            // An AssetFile is created only when one of the two keys yields a file object;
            // otherwise AssetFile stays null.
            var file = (JObject)JsonParser.GetValue(jsonJObject, "fields.file", null);
            if (null == file)
            {
                file = ((JObject)JsonParser.GetValue(jsonJObject, "file", null));
            }

            if (null != file)
            {
                this.AssetFile = new AssetFile(file);
            }

            this.Description = JsonParser.GetString(jsonJObject, "fields.description", string.Empty);
            if (string.IsNullOrEmpty(this.Description))
            {
                this.Description = JsonParser.GetString(jsonJObject, "description", string.Empty);
            }
        }

        #endregion constructor

        #region public properties

        public string ContentId { get; set; }
        public string Title { get; set; }

        [JsonProperty(PropertyName = "file")]
        public AssetFile AssetFile { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Reads null and ignores writes when there is no AssetFile, so an image id cannot be set
        /// before a file exists.
        /// </summary>
        public string ImageId
        {
            get
            {
                if (this.AssetFile != null)
                {
                    return this.AssetFile.ImageId;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if(this.AssetFile != null)
                {
                    this.AssetFile.ImageId = value;
                }
            }
        }
        #endregion public properties
    }
}
