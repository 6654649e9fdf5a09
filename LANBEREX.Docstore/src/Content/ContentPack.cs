/*
 * Builds a content pack document from a raw JSON object and merges later updates into it. Each
 * field is read from the nested fields.* path, with the flat key's value supplied as the fallback
 * argument, so both layouts are read. Referenced item ids and deep-link extension ids are
 * collected from arrays of objects carrying sys.id. The inherited tag list is then cut down to the
 * ids listed in the raw tags array, and the document id combines ContentId with the locale.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    public class ContentPack : ContentDocument
    {
        [JsonProperty(PropertyName = "contentPackType", NullValueHandling = NullValueHandling.Ignore)] public string Type { get; set; }
        /// <summary>
        /// The JSON key internalName maps to the property String.
        /// </summary>
        [JsonProperty(PropertyName = "internalName", NullValueHandling = NullValueHandling.Ignore)] public string String  { get; set; }
        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)] public string Title { get; set; }
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)] public string Description { get; set; }
        [JsonProperty(PropertyName = "curriculum", NullValueHandling = NullValueHandling.Ignore)] public string Curriculum { get; set; }  
        [JsonProperty(PropertyName = "referenceIds", NullValueHandling = NullValueHandling.Ignore)] public List<string> ReferenceIds { get; set; } = new List<string>();

        /// <summary>
        /// Unlike the other fields, this list has no NullValueHandling setting, so a null value is
        /// written out as null.
        /// </summary>
        [JsonProperty(PropertyName = "deepLinkExtIds")] public List<string> DeepLinkExtIds {get; set; } = new List<string>();

        public ContentPack()
        {
            
        }
        public ContentPack(JObject rawContent, string locale, List<string> allCountries)
        {
            // ContentId is read right after SetRaw, so SetRaw must leave it set; the tag filter
            // runs last, after every other field has been read.
            SetRaw(rawContent, allCountries);
            Id = CreateId(ContentId, locale);
            
            SetTypeFromJson(rawContent);
            SetStringFromJson(rawContent);
            SetTitleFromJson(rawContent);
            SetDescriptionFromJson(rawContent);
            SetCurriculumFromJson(rawContent);
            SetTypeRefIdsFromJson(rawContent); 
            SetExtensionIdsFromJson(rawContent); 
            RemoveTagsNotInTags(rawContent);
        }

        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);
            // Documents that are not packs get only the base merge. Otherwise every pack field is
            // overwritten, nulls included, and the list fields take the incoming lists by
            // reference, so later changes to either document's lists show in both.
            if(!(inDoc is ContentPack doc)) return;
            Type = doc.Type; 
            ReferenceIds = doc.ReferenceIds; 
            String = doc.String; // internal
            Title = doc.Title;
            Description = doc.Description;
            Curriculum = doc.Curriculum;
            DeepLinkExtIds = doc.DeepLinkExtIds;
            Tags = doc.Tags;
        }

        private void SetTypeRefIdsFromJson(JObject rawContent)
        {
            // Appends to ReferenceIds in array order without clearing it; each element is cast to
            // JObject, so a non-object element throws.
            var items = rawContent.ArrayValue("fields.items", rawContent.ArrayValue("items"));
            if (items != null)
            {
                foreach (JObject item in items)
                {
                    ReferenceIds.Add(item.StringValue("sys.id"));
                }
            }
        }

        private void SetStringFromJson(JObject rawContent) => String = rawContent.StringValue("fields.internalName", rawContent.StringValue("internalName"));

        private void SetTitleFromJson(JObject rawContent) => Title = rawContent.StringValue("fields.title", rawContent.StringValue("title"));

        private void SetDescriptionFromJson(JObject rawContent) => Description = rawContent.StringValue("fields.description", rawContent.StringValue("description"));

        private void SetCurriculumFromJson(JObject rawContent) => Curriculum = rawContent.StringValue("fields.curriculum.sys.id", rawContent.StringValue("curriculum.sys.id"));

        private void SetTypeFromJson(JObject rawContent) => Type = rawContent.StringValue("fields.type", rawContent.StringValue("type"));

        protected void SetExtensionIdsFromJson(JObject rawContent)
        {
            var items = rawContent.ArrayValue("fields.deepLink", rawContent.ArrayValue("deepLink"));
            if (items != null)
            {
                foreach (JObject item in items)
                {
                    // Each linked entry's sys.id is turned into an extension document id with
                    // Extension.CreateId rather than stored as is.
                    var id = Extension.CreateId(item.StringValue("sys.id"));
                    DeepLinkExtIds.Add(id);
                }
            }
        }

        private void RemoveTagsNotInTags(JObject jObj)
        {
            var trueTags = GetReferenceIdsFromJson(jObj, "tags");
            // Keeps only tags whose ContentId appears in the raw tags array: for tags A, B and C
            // with raw tags [A, C], B is removed. When there is no tags array, every tag is
            // removed.
            Tags.RemoveAll((t) => trueTags.Contains(t.ContentId) == false);
        }

        private List<string> GetReferenceIdsFromJson(JObject jObj, string fieldName)
        {
            List<string> referenceIds = new List<string>();
            var items = jObj.ArrayValue("fields." + fieldName, jObj.ArrayValue(fieldName));
            if (items != null)
            {
                foreach (JObject item in items)
                {
                    var sys = item.StringValue("sys.id");
                    // Elements without a sys.id are skipped.
                    if (sys != null)
                    {
                        referenceIds.Add(sys);
                    }
                }
            }

            return referenceIds;
        }
    }
}
