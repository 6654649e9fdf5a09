/*
 * Base type for entries shown inside a program topic, holding label, content type, doc id and
 * display order. The subclasses here call SetProgramTopicItem first in their constructors to fill
 * all four. ArticleDocObj and DialogObjs are JsonIgnore, so they live only in memory and are never
 * serialized.
 */
using System.Collections.Generic;
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    public class ProgramTopicItem
    {
        [JsonProperty(PropertyName = "Label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "ContentType")]
        public string ContentType { get; set; }

        [JsonProperty(PropertyName = "DocId")]
        public string DocId { get; set; }

        [JsonProperty(PropertyName = "Order")]
        public int Order { get; set; }

        public void SetProgramTopicItem(Contentful contentfulDoc, int i, string contentType = null, string docId = null)
        {
            SetLabelFromJObject(contentfulDoc.RawContent);
            DocId = docId;
            ContentType = contentType;
            // Order takes the caller's index i unchanged.
            Order = i;
        }

        private void SetLabelFromJObject(JObject jObject)
        {
            Label = jObject.StringValue("fields.label", jObject.StringValue("label"));
        }
        [JsonIgnore]
        public ArticleDoc ArticleDocObj { get; set; }

        [JsonIgnore]
        public List<object> DialogObjs { get; set; }  = new List<object>();
    }
}
