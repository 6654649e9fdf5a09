using Contentful.Core.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Contentful articles, deserialized https://www.contentful.com/developers/docs/references/content-delivery-api.
    /// </summary>
    public class ContentfulArticle
    {
        /// <summary>
        /// The title.
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// The body.
        /// </summary>
        [JsonProperty(PropertyName = "body")]
        public string Body { get; set; }

        /// <summary>
        /// This holds the rich-text form of the body from Contentful.Core, alongside the plain Body
        /// string.
        /// </summary>
        [JsonProperty(PropertyName = "bodyDocument")]
        public Document BodyDocument { get; set; }

        /// <summary>
        /// The last updated.
        /// </summary>
        [JsonProperty(PropertyName = "lastUpdated")]
        public string LastUpdated { get; set; }

        /// <summary>
        /// The language.
        /// </summary>
        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }

        /// <summary>
        /// The country.
        /// </summary>
        [JsonProperty(PropertyName = "country")]
        public List<string> Country { get; set; }
    }
}
