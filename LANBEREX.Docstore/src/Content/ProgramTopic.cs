/*
 * Represents a program topic built from a Contentful entry: its title, the ids of the entries it
 * links to, an optional dialog link and tags, plus the typed items attached to it. The constructor
 * runs SetRaw before CreateId, because the id comes from ContentId and the locale. Items are added
 * one at a time through SetProgramTopicItem. MergeContent replaces every topic-specific field with
 * the incoming topic's values.
 */
using System.Collections.Generic;
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    public class ProgramTopic : ContentDocument
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "dialogId")]
        public string DialogId { get; set; }

        [JsonProperty(PropertyName = "referenceIds")]
        public List<string> ReferenceIds { get; set; } = new List<string>();

        [JsonProperty(PropertyName = "programTopicItems")]
        public List<ProgramTopicItem> ProgramTopicItems = new List<ProgramTopicItem>();

        public ProgramTopic(Contentful contentfulDoc, string locale, List<string> allCountries)
        {
            var rawContent = contentfulDoc.RawContent;
            SetRaw(rawContent, allCountries);
            Id = ContentDocument.CreateId(ContentId, locale);
            SetTitleFromJson(rawContent);
            SetRefIdsFromJson(rawContent);
            SetDialogIdFromJson(rawContent);
            Tags = contentfulDoc.Tags;
        }

        private void SetDialogIdFromJson(JObject rawContent)
        {
            DialogId = rawContent.StringValue("fields.dialogId.sys.id", rawContent.StringValue("dialogId.sys.id"));
        }

        public ProgramTopic()
        {

        }

        public void SetProgramTopicItem(Contentful contentfulDoc, int i, string contentType = null, string docId = null)
        {
            // Only "contentWrapper" and "dialogHeader" add an item; any other type is ignored.
            // Nothing is deduplicated, so calling this twice for one entry adds it twice, and i
            // becomes the item's Order.
            if (contentfulDoc.ContentType == "contentWrapper")
            {
                ProgramTopicItem programTopicItemContentWrapper = new ContentWrapper(contentfulDoc, i, contentType, docId);
                ProgramTopicItems.Add(programTopicItemContentWrapper);
            }

            if (contentfulDoc.ContentType == "dialogHeader")
            {
                // DialogHeader takes no content type, so contentType is dropped here.
                ProgramTopicItem programTopicItemDialogHeader = new DialogHeader(contentfulDoc, i, docId);
                ProgramTopicItems.Add(programTopicItemDialogHeader);
            }
        }

        private void SetRefIdsFromJson(JObject rawContent)
        {
            var items = rawContent.ArrayValue("fields.items", rawContent.ArrayValue("items"));
            if (items != null)
            {
                foreach (var token in items)
                {
                    var id = ((JObject)token).StringValue("sys.id");
                    ReferenceIds.Add(id);
                }
            }
        }
        private void SetTitleFromJson(JObject jObject)
        {
            Title = jObject.StringValue("fields.title", jObject.StringValue("title"));
        }

        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);

            var document = inDoc as ProgramTopic;

            if (document == null)
            {
                return;
            }

            // The lists are assigned by reference, so both topics share the same instances
            // afterwards.
            ReferenceIds = document.ReferenceIds;
            ProgramTopicItems = document.ProgramTopicItems;
            DialogId = document.DialogId;
            Title = document.Title;
            Tags = document.Tags;

        }
    }
}
