/*
 * Represents a welcome tip, an IceContent document with a link and optional start and expiry
 * dates. SetRaw fills it from raw JSON after the base parse. MergeContent copies the tip-specific
 * fields from an incoming copy after the base merge.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class WelcomeTip : IceContent
    {
        // START - WelcomeTip Specific Attribues
        public String Link { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? ExpireDate { get; set; }
        // END - WelcomeTip Specific Attribues

        // Constructor, setting default property values
        public WelcomeTip()
        {
            // Set default workflowId
            this.WorkflowId = WorkflowIds.FollowupTip;
            // The workflow id and content type together mark this document as a welcome tip.
            this.ContentType = "welcomeTip";
        }

        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);
            DateTimeOffset dt;

            // Set again after the base parse so the document keeps the FollowupTip workflow
            // whatever base.SetRaw assigned. Fields are read under "fields." first, with the
            // top-level key as the default and an empty string as the last fallback.
            this.WorkflowId = WorkflowIds.FollowupTip;
            this.Title = JsonParser.GetString(rawContent, "fields.tipTitle", JsonParser.GetString(rawContent, "tipTitle", String.Empty));
            this.StarterText = JsonParser.GetString(rawContent, "fields.tipStarter", JsonParser.GetString(rawContent, "tipStarter", String.Empty));
            this.SummaryText = JsonParser.GetString(rawContent, "fields.tipSummary", JsonParser.GetString(rawContent, "tipSummary", String.Empty));
            this.Link = JsonParser.GetString(rawContent, "fields.tipLink", JsonParser.GetString(rawContent, "tipLink", String.Empty));
            string strDT = JsonParser.GetString(rawContent, "fields.startdate", JsonParser.GetString(rawContent, "startdate", String.Empty));
            // A blank value leaves the date unchanged. An unparsable value still assigns dt, which
            // TryParse set to default(DateTimeOffset), so the date becomes that minimum value
            // rather than null.
            if (!String.IsNullOrEmpty(strDT))
            {
                DateTimeOffset.TryParse(strDT, out dt);
                this.StartDate = dt;
            }
            strDT = JsonParser.GetString(rawContent, "fields.expiredate", JsonParser.GetString(rawContent, "expiredate", String.Empty));
            if (!String.IsNullOrEmpty(strDT))
            {
                DateTimeOffset.TryParse(strDT, out dt);
                this.ExpireDate = dt;
            }
        }

        public override void MergeContent(ContentDocument inDocD)
        {
            // Merge base atts
            base.MergeContent(inDocD);

            // Expects inDocD to be a WelcomeTip. The dates, link and tags are taken from it
            // wholesale, nulls included.
            WelcomeTip currentWT = inDocD as WelcomeTip;
            this.StartDate = currentWT.StartDate;
            this.ExpireDate = currentWT.ExpireDate;
            this.Link = currentWT.Link;
            this.Tags = currentWT.Tags;

        }
    }
}
