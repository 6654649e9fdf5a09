/*
 * Reads insight text from a raw Contentful entry and uses its rule id to pick the workflow that
 * follows it. ContentType is fixed to "insights" at construction.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class MedicalInsight  : IceContent
    {

        public MedicalInsight()
        {
            ContentType = "insights";
        }


        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);

            var ruleId = JsonParser.GetString(rawContent, "fields.ruleId", JsonParser.GetString(rawContent, "ruleId", string.Empty));
            // Matching is exact and case-sensitive. A missing rule id reads as an empty string, so
            // no null check is needed. Any id other than "I01" or "I02" leaves the workflow fields
            // as the base set them.
            if (ruleId.Equals("I01"))
            {
                WorkflowId = WorkflowIds.InsightTemplate1;
                WorkflowContentId = ReservedContentIds.WorkflowFollowup1Bg;
            }
            else if (ruleId.Equals("I02"))
            {
                WorkflowId = WorkflowIds.InsightTemplate2;
                WorkflowContentId = ReservedContentIds.WorkflowFollowup3Bg;
            }

            Title = JsonParser.GetString(rawContent, "fields.insightTitle", JsonParser.GetString(rawContent, "insightTitle", string.Empty));
            StarterText = JsonParser.GetString(rawContent, "fields.insightStarter", JsonParser.GetString(rawContent, "insightStarter", string.Empty));
            SummaryText = JsonParser.GetString(rawContent, "fields.Identification", JsonParser.GetString(rawContent, "Identification", string.Empty));
        }

        /// <summary>
        /// Adds nothing to the base merge.
        /// </summary>
        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);
        }
    }
}
