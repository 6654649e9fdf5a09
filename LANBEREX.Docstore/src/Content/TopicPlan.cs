using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// A plan held inside a TopicPlanGroup rather than stored as a document of its own.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TopicPlan
    {
        /// <summary>
        /// Articles Ids in order
        /// </summary>
        public List<string> ArticleIds { get; set; } = new List<string>();

        /// <summary>
        /// Articles that are in the plan
        /// </summary>
        [JsonIgnore]
        public List<ArticleDoc> Articles { get; set; } = new List<ArticleDoc>();

        public string ContentId { get; set; }

        /// <summary>
        /// Internal name of the topic plan
        /// </summary>
        [JsonIgnore]
        public string InternalName { get; set; }

        /// <summary>
        /// Display name of the topic plan
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// associated Asset
        /// </summary>
        public Asset Image { get; set; }
        /// <summary>
        /// download location
        /// </summary>
        [JsonIgnore]
        public string ImageUrl => Image?.AssetFile?.FullyQualifiedUrl;
        /// <summary>
        /// Id for the Quiz on completion of this topic plan
        /// </summary>
        public string ExitQuizId { get; set; }

        /// <summary>
        /// when the user interface displays this object.
        /// </summary>
        [JsonIgnore]
        public int SortOrder { get; set; }
    }
}
