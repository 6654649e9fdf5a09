/*
 * Builds a goal content document from a raw content entry, and copies one goal's fields onto
 * another during merges. The constructor first lets the base class parse the raw JSON, then
 * derives the id, then runs one small reader per field, each looking under "fields." with the
 * top-level key's value supplied as the alternative. Reference lists such as related articles,
 * extensions and tags are reduced to their "sys.id" strings by a shared helper. Tags come from the
 * entry wrapper and are then cut down to the ones the entry itself references.
 */
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Properties without an explicit name serialize in camel case, e.g. DurationDays as
    /// "durationDays".
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Goal : ContentDocument
    {
        public List<string> RelatedArticleIds { get; set; } = new List<string>();
        public List<string> ExtensionIds { get; set; } = new List<string>();
        public List<string> RuleContentIds { get; set; } = new List<string>();

        public Goal() : base()
        {
        }

        public Goal(Contentful contentfulDoc, string locale, List<string> allCountries) : base()
        {
            var jObj = contentfulDoc.RawContent;

            // Runs before the id is built, because CreateId reads ContentId as it stands after
            // this call.
            base.SetRaw(jObj, allCountries);

            Id = CreateId(ContentId, locale);

            SetGoalTypeFromJson(jObj);
            SetDisplayNameFromJson(jObj);
            SetDescriptiomFromJson(jObj);
            SetIconColorFromJson(jObj);
            SetActiveIconSvgFromJson(jObj);
            SetInactiveIconSvgFromJson(jObj);
            SetDurationDaysFromJson(jObj);
            SetMinimumAppVersionFromJson(jObj);
            SetEventTypeFromJson(jObj);
            SetRelatedArticleIdsFromJson(jObj);
            SetExtensionIdsFromJson(jObj);
            SetChatPromptFromJson(jObj);
            SetChatDialogIdFromJson(jObj);
            SetSelectionTextFromJson(jObj);
            SetAnyRuleFromJson(jObj);

            // Tags must be assigned before RemoveTagsNotInTags, which filters this list; the list
            // object is the one held by contentfulDoc, so that filtering changes it there too.
            Tags = contentfulDoc.Tags;
            SetSuccessIdFromJson(jObj);
            SetFailIdFromJson(jObj);
            RemoveTagsNotInTags(jObj);
            SetRuleContentIdsFromJson(jObj);
        }

        /// <summary>
        /// Joins prefix, locale and content id with the separator, e.g. locale "en-US" and id "abc"
        /// give prefix, separator, "en-US", separator, "abc".
        /// </summary>
        public static string CreateId(string contentId, string locale) => $"{IdPrefix}{IdSeparator}{locale}{IdSeparator}{contentId}";

        public string GoalType { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string IconColor { get; set; }
        public string ActiveIconSvg { get; set; }
        public string InactiveIconSvg { get; set; }
        public int DurationDays { get; set; }
        public string MinimumSupportedAppVersion { get; set; }
        public string EventType { get; set; }
        public string ChatDialogId { get; set; }
        public string ChatPrompt { get; set; }
        public string SelectionText { get; set; }
        public string AnyRule { get; set; }
        [JsonProperty(PropertyName = "successId")]
        public string SuccessId { get; set; }
        [JsonProperty(PropertyName = "failId")]
        public string FailId { get; set; }
        [JsonProperty(PropertyName = "successTag")]
        public ContentTag SuccessTag { get; set; }
        [JsonProperty(PropertyName = "failTag")]
        public ContentTag FailTag { get; set; }

        public override void MergeContent(ContentDocument inGoalD)
        {
            // The base fields are merged even when the incoming document is not a Goal; only the
            // goal-specific copying below is skipped.
            base.MergeContent(inGoalD);
            if (!(inGoalD is Goal goalD))
            {
                return;
            }

            GoalType = goalD.GoalType;
            DisplayName = goalD.DisplayName;
            Description = goalD.Description;
            IconColor = goalD.IconColor;
            ActiveIconSvg = goalD.ActiveIconSvg;
            InactiveIconSvg = goalD.InactiveIconSvg;
            DurationDays = goalD.DurationDays;
            MinimumSupportedAppVersion = goalD.MinimumSupportedAppVersion;
            EventType = goalD.EventType;
            // An empty or null incoming list leaves the current related articles in place, while
            // extension ids below are replaced by any non-null list, even an empty one.
            if (goalD.RelatedArticleIds != null && goalD.RelatedArticleIds.Count > 0)
            {
                RelatedArticleIds = new List<string>(goalD.RelatedArticleIds);
            }

            if (goalD.ExtensionIds != null)
            {
                ExtensionIds = new List<string>(goalD.ExtensionIds);
            }

            ChatPrompt = goalD.ChatPrompt;
            ChatDialogId = goalD.ChatDialogId;
            SelectionText = goalD.SelectionText;
            AnyRule = goalD.AnyRule;
            // Rule ids and tags are assigned by reference, so both documents share these list
            // objects afterwards.
            RuleContentIds = goalD.RuleContentIds;
            Tags = goalD.Tags;
            SuccessTag = goalD.SuccessTag;
            FailTag = goalD.FailTag;
        }

        private void SetGoalTypeFromJson(JObject jObj)
        {
            // The top-level lookup runs first and its result is passed as the alternative for the
            // "fields." path; the other string readers follow the same shape.
            GoalType = jObj.StringValue("fields.goalType", jObj.StringValue("goalType"));
        }

        private void SetDisplayNameFromJson(JObject jObj)
        {
            DisplayName = jObj.StringValue("fields.displayName", jObj.StringValue("displayName"));
        }

        private void SetDescriptiomFromJson(JObject jObj)
        {
            Description = jObj.StringValue("fields.description", jObj.StringValue("description"));
        }

        private void SetIconColorFromJson(JObject jObj)
        {
            IconColor = jObj.StringValue("fields.iconColor", jObj.StringValue("iconColor"));
        }

        private void SetActiveIconSvgFromJson(JObject jObj)
        {
            ActiveIconSvg = jObj.StringValue("fields.activeIconSvg", jObj.StringValue("activeIconSvg"));
        }

        private void SetInactiveIconSvgFromJson(JObject jObj)
        {
            InactiveIconSvg = jObj.StringValue("fields.inactiveIconSvg", jObj.StringValue("inactiveIconSvg"));
        }

        private void SetDurationDaysFromJson(JObject jObj)
        {
            var duration = jObj.IntValue("fields.duration", jObj.IntValue("duration"));
            // When no duration is found, DurationDays keeps its current value, which is 0 for a
            // new goal.
            if (duration != null)
            {
                DurationDays = duration.Value;
            }
        }

        private void SetMinimumAppVersionFromJson(JObject jObj)
        {
            MinimumSupportedAppVersion = jObj.StringValue("fields.minSupportedAppVersion", jObj.StringValue("minSupportedAppVersion"));
        }

        private void SetEventTypeFromJson(JObject jObj)
        {
            EventType = jObj.StringValue("fields.eventType", jObj.StringValue("eventType"));
        }

        private void SetSelectionTextFromJson(JObject jObj)
        {
            SelectionText = jObj.StringValue("fields.selectionText", jObj.StringValue("selectionText"));
        }

        private void SetRuleContentIdsFromJson(JObject jObj)
        {
            // Reads only under "fields", with no top-level alternative; a missing rules array
            // gives an empty list, and a null id token becomes a null entry.
            RuleContentIds = jObj.SelectTokens("$.fields.rules[*].sys.id").Select(x => (string)x).ToList();
        }

        private void SetRelatedArticleIdsFromJson(JObject jObj)
        {
            RelatedArticleIds = GetReferenceIdsFromJson(jObj, "relatedArticles");
        }

        private void SetExtensionIdsFromJson(JObject jObj)
        {
            ExtensionIds = GetReferenceIdsFromJson(jObj, "extensions");
        }
        private void SetChatDialogIdFromJson(JObject jObj)
        {
            // Takes the id of the linked dialog entry rather than the entry itself.
            ChatDialogId = jObj.StringValue("fields.chatDialog.sys.id", jObj.StringValue("chatDialog.sys.id"));
        }

        private void SetChatPromptFromJson(JObject jObj)
        {
            ChatPrompt = jObj.StringValue("fields.chatPrompt", jObj.StringValue("chatPrompt"));
        }

        private void RemoveTagsNotInTags(JObject jObj)
        {
            var trueTags = GetReferenceIdsFromJson(jObj, "tags");
            // Keeps only tags whose ContentId is listed in the entry's own tag references; if the
            // entry lists no tags, every tag is removed.
            Tags.RemoveAll(t => !trueTags.Contains(t.ContentId));
        }

        private void SetFailIdFromJson(JObject rawContent)
        {
            FailId = rawContent.StringValue("fields.failTag.sys.id", rawContent.StringValue("failTag.sys.id"));
        }

        private void SetSuccessIdFromJson(JObject rawContent)
        {
            SuccessId = rawContent.StringValue("fields.successTag.sys.id", rawContent.StringValue("successTag.sys.id"));
        }

        private void SetAnyRuleFromJson(JObject jObj)
        {
            AnyRule = jObj.StringValue("fields.anyRule", jObj.StringValue("anyRule"));
        }

        private List<string> GetReferenceIdsFromJson(JObject jObj, string fieldName)
        {
            var result = new List<string>();
            // Returns an empty list, never null, when the array is absent, so callers can assign
            // the result directly.
            var jArray = jObj.ArrayValue("fields." + fieldName, jObj.ArrayValue(fieldName));
            if (jArray != null)
            {
                foreach (var referenceRaw in jArray)
                {
                    // Each element is cast to JObject, so a non-object element throws
                    // InvalidCastException; references without "sys.id" are skipped, and order is
                    // kept.
                    var id = ((JObject)referenceRaw).StringValue("sys.id");
                    if (id != null)
                    {
                        result.Add(id);
                    }
                }
            }

            return result;
        }
    }
}
