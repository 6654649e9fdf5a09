/*
 * Builds a localized group of topic plans from Contentful JSON. The constructor reads the group's
 * own fields and records the position of each topic plan the group references. It then turns
 * matching entries from a separate array of topic plan entries into TopicPlan objects sorted by
 * that position, resolving images through a shared asset dictionary. MergeContent copies group
 * values from another document, and CreateId forms the document id from the prefix, locale and
 * content id.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Topic Plan Group document
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TopicPlanGroup : ContentDocument
    {
        /// <summary>
        /// prefix used for id values.
        /// </summary>
        public const string IdPrefix = "tpg";

        /// <summary>
        /// Default constructor (needed by Newtonsoft)
        /// </summary>
        public TopicPlanGroup()
        {
        }

        /// <summary>
        /// specialized constructor targeting parsing data from Contentful
        /// </summary>
        /// <param name="rawContent"></param>
        /// <param name="topicPlans"></param>
        /// <param name="assets">assets held by the main parsing routine</param>
        /// <param name="locale"></param>
        /// <param name="allCountries"></param>
        public TopicPlanGroup(JObject rawContent, JArray topicPlans, Dictionary<string, Asset> assets, string locale, List<string> allCountries)
        {
            // SetRaw comes first so ContentId is available for the Id.
            SetRaw(rawContent, allCountries);
            Id = CreateId(ContentId, locale);
            SetAssessmentQuizIdFromJson(rawContent);
            SetDisplayNameFromJson(rawContent);
            SetImageFromJson(rawContent, assets);
            SetPrimaryColorFromJson(rawContent);
            SetSortOrderFromJson(rawContent);

            //Dictionaries don't have order
            var topicPlanMap = rawContent.ArrayValue("fields.topicPlans",
                rawContent.ArrayValue("topicPlans"));
            // Without a topicPlans reference array in the group, no topic plans are built, even
            // when the topicPlans argument has entries.
            if (topicPlanMap != null)
            {
                // Maps each referenced plan id to its position in the group's list; a repeated id
                // keeps its first position and does not advance the index, so references A, B, A,
                // C give A=0, B=1, C=2.
                Dictionary<string, int> topicPlanOrder = new Dictionary<string, int>();
                var index = 0;
                foreach (JObject topicPlanRef in topicPlanMap)
                {
                    var topicId = topicPlanRef.StringValue("sys.id");
                    if (!topicPlanOrder.ContainsKey(topicId))
                    {
                        topicPlanOrder.Add(topicId, index);
                        index++;
                    }
                }

                SetTopicPlansFromJson(topicPlans, topicPlanOrder, assets);
            }
            SetMinimumAppVersionFromJson(rawContent);
        }

        /// <summary>
        /// Joins the tpg prefix, locale and content id with IdSeparator, so the same content gets
        /// one id per locale.
        /// </summary>
        public static string CreateId(string contentId, string locale)
        {
            return $"{IdPrefix}{IdSeparator}{locale}{IdSeparator}{contentId}";
        }

        /// <summary>
        /// When the user interface will display this object
        /// </summary>
        [JsonProperty(PropertyName = "sortOrder")]
        public int SortOrder { get; set; }
        /// <summary>
        /// Contentful Id for the associated Quiz
        /// </summary>
        public string AssessmentQuizId { get; set; }

        /// <summary>
        /// Title visible to the consumer via the user interface.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Primary image downloaded with the TopicPlan metadata
        /// </summary>
        public Asset Image { get; set; }

        /// <summary>
        /// location for image
        /// </summary>
        [JsonIgnore]
        public string ImageUrl => Image?.AssetFile?.FullyQualifiedUrl;

        /// <summary>
        /// Color to display for the tile.
        /// </summary>
        public string PrimaryColor { get; set; }

        /// <summary>
        /// Informational, to indicate the minimum version of the app that can make use of this data.
        /// </summary>
        public string MinimumSupportedAppVersion { get; set; }
        /// <summary>
        /// list of associated topic plans
        /// </summary>
        public List<TopicPlan> TopicPlans { get; set; } = new List<TopicPlan>();

        /// <summary>
        /// TopicPlans is copied into a new list that shares the TopicPlan objects with the source;
        /// a null source list leaves the current plans in place.
        /// </summary>
        public override void MergeContent(ContentDocument inGroupD)
        {
            base.MergeContent(inGroupD);
            var groupD = inGroupD as TopicPlanGroup;
            if (groupD == null)
                return;
            AssessmentQuizId = groupD.AssessmentQuizId;
            DisplayName = groupD.DisplayName;
            Image = groupD.Image;
            if (groupD.TopicPlans != null)
                TopicPlans = new List<TopicPlan>(groupD.TopicPlans); 
            PrimaryColor = groupD.PrimaryColor;
            MinimumSupportedAppVersion = groupD.MinimumSupportedAppVersion;
            SortOrder = groupD.SortOrder;
        }
        
        /// <summary>
        /// The top-level sortOrder, defaulting to -1, is the fallback for fields.sortOrder; a null
        /// result becomes 0 through GetValueOrDefault.
        /// </summary>
        protected void SetSortOrderFromJson(JObject jObject)
        {
            SortOrder = jObject.IntValue("fields.sortOrder", jObject.IntValue("sortOrder", -1))
                .GetValueOrDefault();
        }

        /// <summary>
        /// The quiz is stored by its Contentful entry id only and is not resolved to a quiz object
        /// here.
        /// </summary>
        private void SetAssessmentQuizIdFromJson(JObject jObj)
        {
            AssessmentQuizId = jObj.StringValue("fields.assessmentQuiz.sys.id",
                jObj.StringValue("assessmentQuiz.sys.id"));
        }

        private void SetDisplayNameFromJson(JObject jObj)
        {
            DisplayName = jObj.StringValue("fields.displayName",
                jObj.StringValue("displayName"));
        }



        /// <summary>
        /// Image is set only when the referenced id is a key of the assets dictionary; otherwise it
        /// keeps its current value.
        /// </summary>
        private void SetImageFromJson(JObject jObj, Dictionary<string, Asset> assets)
        {
            string id = jObj.StringValue("fields.image.sys.id",
                jObj.StringValue("image.sys.id"));
            if (id != null && assets != null && assets.ContainsKey(id))
                Image = assets[id];
            
        }

        private void SetPrimaryColorFromJson(JObject jObj)
        {
            PrimaryColor = jObj.StringValue("fields.primaryColor",
                jObj.StringValue("primaryColor"));
            
        }

        /// <summary>
        /// Takes only entries whose content type is topicPlan. Each one is built and added even
        /// when the group does not reference it; in that case its SortOrder is -1 and it sorts
        /// ahead of the referenced plans. Because List.Sort is not stable, plans with equal
        /// SortOrder have no guaranteed relative order.
        /// </summary>
        private void SetTopicPlansFromJson(JArray topicPlans, Dictionary<string, int> topicPlanOrder, Dictionary<string, Asset> assets)
        {
            if (topicPlans != null)
            {
                foreach (JObject topicPlanObj in topicPlans)
                {
                    if (topicPlanObj.StringValue("sys.contentType.sys.id") != "topicPlan")
                        continue;
                    string contentId = topicPlanObj.StringValue("sys.id");
                    // InternalName defaults to empty, DisplayName is trimmed when present, and
                    // SortOrder comes from the group's reference positions.
                    var tp = new TopicPlan
                    {
                        ContentId = contentId,
                        InternalName = topicPlanObj.StringValue("fields.planId", string.Empty),
                        DisplayName = topicPlanObj.StringValue("fields.name",
                                topicPlanObj.StringValue("name"))
                            ?.Trim(),
                        ExitQuizId = topicPlanObj.StringValue("fields.exitQuiz.sys.id",
                            topicPlanObj.StringValue("exitQuiz.sys.id")),
                        SortOrder = topicPlanOrder.ContainsKey(contentId) ? topicPlanOrder[contentId] : -1
                    };
                    string id = topicPlanObj.StringValue("fields.image.sys.id",
                        topicPlanObj.StringValue("image.sys.id"));
                    // Same asset lookup as the group image: an unresolved id leaves the plan's
                    // Image null.
                    if (id != null && assets != null && assets.ContainsKey(id))
                        tp.Image = assets[id];

                    // Article ids keep the order of the plan's contents array; references without
                    // a sys.id are skipped.
                    var contents = topicPlanObj.ArrayValue("fields.contents",
                        topicPlanObj.ArrayValue("contents"));
                    if (contents != null)
                        foreach (JObject articleRef in contents)
                        {
                            var articleId = articleRef.StringValue("sys.id");
                            if (articleId != null)
                                tp.ArticleIds.Add(articleId);
                        }

                    TopicPlans.Add(tp);
                }

                // Sort Topic Plans by the order specified in the plan group. Dictionaries are not ordered
                if (TopicPlans != null)
                    TopicPlans.Sort((x, y) =>
                        x.SortOrder.CompareTo(y.SortOrder));
            }
        }
        /// <summary>
        /// Kept as raw text; this class does not compare it against any version.
        /// </summary>
        private void SetMinimumAppVersionFromJson(JObject jObj)
        {
            MinimumSupportedAppVersion = jObj.StringValue(
                "fields.minSupportedAppVersion",
                jObj.StringValue("minSupportedAppVersion"));
        }
    
    }
}
