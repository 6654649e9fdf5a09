/*
 * Builds one program-topic entry from a Contentful entry that carries an image, a colour and SVG
 * markup on top of the shared label, order, type and doc id. The constructor fills the base fields
 * first. It then resolves the image link against the entry's asset dictionary and copies the two
 * strings. Each of these reads tries the nested fields.* path and passes the matching top-level
 * key as the fallback.
 */
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    public sealed class ContentWrapper : ProgramTopicItem
    {
        public ContentWrapper()
        {
        }


        public ContentWrapper(Contentful rawContentfulDoc, int i, string contentType, string docId)
        {
            SetProgramTopicItem(rawContentfulDoc, i, contentType, docId);
            SetImageFromJsonObject(rawContentfulDoc);
            SetColorFromJObject(rawContentfulDoc.RawContent);
            SetImageSvgFromJson(rawContentfulDoc.RawContent);
        }

        [JsonProperty(PropertyName = "Image")]
        public Asset Image { get; set; }

        [JsonProperty(PropertyName = "Color")]
        public string Color { get; set; }

        [JsonProperty(PropertyName = "ImageSvg")]
        public string ImageSvg { get; set; }

        private void SetColorFromJObject(JObject jObject)
        {
            Color = jObject.StringValue("fields.color", jObject.StringValue("color"));
        }

        private void SetImageFromJsonObject(Contentful rawContentfulDoc)
        {
            var jObject = rawContentfulDoc.RawContent;
            var imageField = jObject.StringValue("fields.image.sys.id", jObject.StringValue("image.sys.id"));
            // A link whose id is not in Assets leaves Image null rather than throwing.
            if (imageField != null && rawContentfulDoc.Assets.ContainsKey(imageField))
            {
                Image = rawContentfulDoc.Assets[imageField];
            }
        }

        private void SetImageSvgFromJson(JObject jObject)
        {
            ImageSvg = jObject.StringValue("fields.imageSvg", jObject.StringValue("imageSvg"));
        }
    }
}
