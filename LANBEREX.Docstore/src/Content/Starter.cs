using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Content definition for Starter
    /// </summary>
    public class Starter : ContentDocument
    {
        /// <summary>
        /// default constructor (required by Newtonsoft)
        /// </summary>
        public Starter()
        {
        }

        /// <summary>
        /// Construct a starter document from contentful json
        /// </summary>
        /// <param name="rawContent"></param>
        /// <param name="locale"></param>
        /// <param name="allCountries"></param>
        public Starter(JObject rawContent, string locale, List<string> allCountries)
        {
            // SetRaw runs first, so ContentId is available to CreateId and the base tags exist
            // before they are filtered.
            SetRaw(rawContent, allCountries);
            Id = CreateId(ContentId, locale);
            SetTypeFromJson(rawContent);
            SetSortOrderFromJson(rawContent);
            SetTitleFromJson(rawContent);
            SetTextFromJson(rawContent);
            SetImageSvgFromJson(rawContent);
            SetPrimaryColorFromJson(rawContent);
            SetActionTextFromJson(rawContent);
            SetActionIconSvgFromJson(rawContent);
            SetActionColorFromJson(rawContent);
            SetExtensionIdsFromJson(rawContent);
            SetContentContextIdFromJson(rawContent);
            // Must run after SetRaw has filled Tags from the raw content.
            RemoveTagsNotInTags(rawContent); // drops tags that are not referenced in the starter json
        }

        /// <summary>
        /// Starter type, usually 'LINK' or 'TEXT'. Not bound by enum because it might change in the future, though that seems doubtful.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }
        
        /// <summary>
        /// Sorting of this starter compared to other starters
        /// </summary>
        [JsonProperty(PropertyName = "SortOrder")]
        public int SortOrder { get; set; }

        /// <summary>
        /// If this starter 'is' a link, this modifies the visible and actionable starter text. 
        /// </summary>
        [JsonProperty(PropertyName = "Title")]
        public string Title { get; set; }

        /// <summary>
        /// Main text for the starter
        /// </summary>
        [JsonProperty(PropertyName = "Text")]
        public string Text { get; set; }

        /// <summary>
        /// SVG Image for display in the starter. Many starters have no image.
        /// </summary>
        [JsonProperty(PropertyName = "ImageSvg")]
        public string ImageSvg { get; set; }

        /// <summary>
        /// Primary color of the starter
        /// </summary>
        [JsonProperty(PropertyName = "PrimaryColor")]
        public string PrimaryColor { get; set; }

        /// <summary>
        /// Text for actionable element of Starter
        /// </summary>
        [JsonProperty(PropertyName = "ActionText")]
        public string ActionText { get; set; }

        /// <summary>
        /// SVG icon for actionable element of Starter
        /// </summary>
        [JsonProperty(PropertyName = "ActionIconSvg")]
        public string ActionIconSvg { get; set; }

        /// <summary>
        /// Color for Starter actionable element
        /// </summary>
        [JsonProperty(PropertyName = "ActionColor")]
        public string ActionColor { get; set; }
        /// <summary>
        /// Ids of the extensions referenced by this starter
        /// </summary>
        [JsonProperty(PropertyName = "ExtensionIds")]
        public List<string> ExtensionIds { get; set; } = new List<string>();

        /// <summary>
        /// Styling and thus color for starter
        /// </summary>
        [JsonProperty(PropertyName = "ContentContextId")]
        public string ContentContextId { get; set; }

        /// <summary>
        /// Tags are replaced as a whole from the incoming document, along with every starter field.
        /// A document of a different type only gets the base merge.
        /// </summary>
        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);
            var starter = inDoc as Starter;
            if (starter == null)
                return;
            Type = starter.Type;
            SortOrder = starter.SortOrder;
            Title = starter.Title;
            Text = starter.Text;
            ImageSvg = starter.ImageSvg;
            PrimaryColor = starter.PrimaryColor;
            ActionText = starter.ActionText;
            ActionIconSvg = starter.ActionIconSvg;
            ActionColor = starter.ActionColor;
            // This assigns the incoming list itself, so both documents then share the same
            // ExtensionIds list.
            ExtensionIds = starter.ExtensionIds;
            ContentContextId = starter.ContentContextId;
            Tags = inDoc.Tags;
        }

        protected void SetTypeFromJson(JObject jObject)
        {
            Type = jObject.StringValue("fields.type", jObject.StringValue("type"));
        }

        protected void SetSortOrderFromJson(JObject jObject)
        {
            // Falls back to the flat key, then to -1. If IntValue still gives null,
            // GetValueOrDefault turns it into 0.
            SortOrder = jObject.IntValue("fields.sortOrder", jObject.IntValue("sortOrder", -1))
                .GetValueOrDefault();
        }

        protected void SetTitleFromJson(JObject jObject)
        {
            Title = jObject.StringValue("fields.title", jObject.StringValue("title"));
        }

        protected void SetTextFromJson(JObject jObject)
        {
            Text = jObject.StringValue("fields.text", jObject.StringValue("text"));
        }

        protected void SetImageSvgFromJson(JObject jObject)
        {
            ImageSvg = jObject.StringValue("fields.imageSvg", jObject.StringValue("imageSvg"));
        }

        protected void SetPrimaryColorFromJson(JObject jObject)
        {
            PrimaryColor = jObject.StringValue("fields.primaryColor", jObject.StringValue("primaryColor"));
        }

        protected void SetActionTextFromJson(JObject jObject)
        {
            ActionText = jObject.StringValue("fields.actionText", jObject.StringValue("actionText"));
        }

        protected void SetActionIconSvgFromJson(JObject jObject)
        {
            ActionIconSvg = jObject.StringValue("fields.actionIconSvg", jObject.StringValue("actionIconSvg"));
        }

        protected void SetActionColorFromJson(JObject jObject)
        {
            ActionColor = jObject.StringValue("fields.actionColor", jObject.StringValue("actionColor"));
        }


        /// <summary>
        /// Ids are appended to the existing list, so calling this twice would add duplicates.
        /// </summary>
        protected void SetExtensionIdsFromJson(JObject jObject)
        {
            var extensions = jObject.ArrayValue("fields.extensions", jObject.ArrayValue("extensions"));
            if (extensions != null)
                foreach (var ext in extensions)
                {
                    // The cast throws if an array item is not a JSON object.
                    var extensionId = Extension.CreateId(((JObject) ext).StringValue("sys.id"));
                    ExtensionIds.Add(extensionId);
                }
        }

        private void RemoveTagsNotInTags(JObject jObj)
        {
            // verify only matching tags

            List<string> trueTags = GetReferenceIdsFromJson(jObj, "tags");
            // Keeps only tags whose ContentId appears among the starter's tag references. If there
            // are no references, every tag is removed.
            Tags.RemoveAll(t => !trueTags.Contains(t.ContentId));
        }


        /// <summary>
        /// Entries without a sys.id are skipped. A missing field gives an empty list, never null.
        /// </summary>
        private List<string> GetReferenceIdsFromJson(JObject jObj, string fieldName)
        {
            //Grab the references and get their Ids
            var goalIds = new List<string>();
            var tips = jObj.ArrayValue($"fields.{fieldName}", jObj.ArrayValue(fieldName));
            if (tips != null)
                foreach (var tip in tips)
                {
                    var goalId = ((JObject) tip).StringValue("sys.id");
                    if (goalId != null)
                    {
                        goalIds.Add(goalId);
                    }
                }
            return goalIds;
        }

        protected void SetContentContextIdFromJson(JObject jObject)
        {
            // Reads the id of the referenced content context, trying the nested path first and
            // then the flat one.
            ContentContextId =
                jObject.StringValue("fields.contentContext.sys.id", jObject.StringValue("contentContext.sys.id"));
        }
    }
}
