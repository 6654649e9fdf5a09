/*
 * Reads insight title, starter and summary text from a raw Contentful entry, with ContentType
 * fixed to "nonMedicalInsight".
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class NonMedicalInsight : IceContent
    {
        public NonMedicalInsight()
        {
            ContentType = "nonMedicalInsight";
        }

        /// <summary>
        /// Does the same field reads as MedicalInsight.SetRaw but has no rule-id mapping, so
        /// WorkflowId and WorkflowContentId keep whatever the base set. Each key falls back to its
        /// top-level form, then to an empty string.
        /// </summary>
        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);

            Title = JsonParser.GetString(rawContent, "fields.insightTitle", JsonParser.GetString(rawContent, "insightTitle", string.Empty));
            StarterText = JsonParser.GetString(rawContent, "fields.insightStarter", JsonParser.GetString(rawContent, "insightStarter", string.Empty));
            SummaryText = JsonParser.GetString(rawContent, "fields.Identification", JsonParser.GetString(rawContent, "Identification", string.Empty));
        }

        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);
        }
    }
}
