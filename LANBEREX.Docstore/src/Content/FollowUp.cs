/*
 * Models a follow-up content document. The constructor tags its type, SetRaw reads text fields and
 * a workflow number from raw JSON after the base fields, and MergeContent copies the associated
 * content type from another follow-up. WorkflowContentId is worked out again on every read from
 * AssociatedContentType and, for insights, from WorkflowId.
 */
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class FollowUp : IceContent
    {
        private string _workflowContentId = null;

        public string AssociatedContentType { get; set; }

        /// <summary>
        /// Each read overwrites the backing field, so a value assigned through the setter usually
        /// does not survive the next read.
        /// </summary>
        public override string WorkflowContentId
        {
            get
            {
                //Ensure that the right Id is used for associated FollowUp
                //Note - kind of short term an ugly hack. The begining of the hack if you will
                //       Eventually other rules will spring up and we will want to move this business
                //       logic elsewhere.
                switch (AssociatedContentType)
                {
                    case ContentTypes.ContentTypeActivity: //"activity"
                        _workflowContentId = "3gyNR8yWUwa8eUAc6awSEQ";
                        break;
                    case ContentTypes.ContentTypeRecipe: //"recipe"
                        _workflowContentId = "knUH0R6ctGygIwgm2EmwU";
                        break;
                    case ContentTypes.ContentTypeTip: //"tip"
                        _workflowContentId = "X8c1iPxdsqcs4coKm0sq6";
                        break;
                    case ContentTypes.ContentTypeInsight: //"insights"
                        // If WorkflowId matches neither template, the field is left as it was, so
                        // the getter returns whatever was assigned or computed before.
                        if(WorkflowId == WorkflowIds.InsightTemplate1)
                            _workflowContentId = "2ZEAsjbPUAIGKoQwESq8EA";
                        else if(WorkflowId == WorkflowIds.InsightTemplate2)
                            _workflowContentId = "1kB6O8MPSgyMiEmCS8QeIq";
                        break;
                    // A null AssociatedContentType also lands here, as does the empty string that
                    // SetRaw stores when the field is missing, so the result is null.
                    default:
                        _workflowContentId = null;
                        break;
                }

                return _workflowContentId;
            }
            set
            {
                _workflowContentId = value;
            }
        }
        public FollowUp()
        {
            ContentType = ContentTypes.ContentTypeFollowUp;
        }

        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);
            Title = JsonParser.GetString(rawContent, "fields.title", JsonParser.GetString(rawContent,"title", string.Empty));
            // There is no top-level fallback here, unlike the other fields. A missing or
            // non-numeric value leaves wkId at 0; for example "12" gives 12 and "abc" gives 0.
            int.TryParse((string) rawContent["fields"]?["workflowId"],  out int wkId);
            WorkflowId = wkId;
            StarterText = JsonParser.GetString(rawContent, "fields.starterText", JsonParser.GetString(rawContent, "starterText", string.Empty));
            SummaryText = JsonParser.GetString(rawContent, "fields.starterTextFollowup",JsonParser.GetString(rawContent,"starterTextFollowup", string.Empty));
            AssociatedContentType = JsonParser.GetString(rawContent, "fields.associatedContentType", JsonParser.GetString(rawContent,"associatedContentType", string.Empty));
        }

        public override void MergeContent(ContentDocument inDocD)
        {
            base.MergeContent(inDocD);
            if (!(inDocD is FollowUp inDoc))
            {
                return;
            }
            // Copying this also changes what WorkflowContentId returns, because that value is
            // derived from it.
            AssociatedContentType = inDoc.AssociatedContentType;
        }
    }
}
