/*
 * Builds a tip from Contentful JSON and ties it to the follow-up workflow. SetRaw reads each field
 * from its "fields." path first and its top-level name second. ParseIncludedEntries then scans the
 * included entries to choose the workflow content id and LinkUrl. MergeContent copies the tip
 * values from another document.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content.Extensions;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Content type for Tip
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Tip : IceContent
    {
        /// <summary>
        /// Key read from an extension's value, first as written and then lowercased; the two action
        /// names below are matched against the lowercased action text.
        /// </summary>
        private static string AttrAction = "Action";
        private static string ActionDeepLink = "deeplink";
        private static string ActionOpenLink = "openlink";

        public string Link { get; set; }

        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? ExpireDate { get; set; }

        public string IconSvg { get; set; }
        public int? SortOrder { get; set; }

        public Tip()
        {
            WorkflowId = WorkflowIds.FollowupTip;
            WorkflowContentId = "X8c1iPxdsqcs4coKm0sq6";
            ContentType = "tip";
        }

        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);
            // Reapplied after base.SetRaw so a parsed tip ends with these workflow values; an
            // included dialog may later replace the content id.
            WorkflowId = WorkflowIds.FollowupTip;
            WorkflowContentId = "X8c1iPxdsqcs4coKm0sq6";
            // These text fields fall back to an empty string when neither path is present, while
            // MinimumAppVersion below has no such fallback.
            Title = rawContent.StringValue("fields.tipTitle", rawContent.StringValue("tipTitle", String.Empty));
            StarterText = rawContent.StringValue("fields.tipStarter", rawContent.StringValue("tipStarter", String.Empty));
            SummaryText = rawContent.StringValue("fields.tipSummary", rawContent.StringValue("tipSummary", String.Empty));
            IconSvg = rawContent.StringValue("fields.iconSvg", rawContent.StringValue("iconSvg", String.Empty));
            Link = rawContent.StringValue("fields.tipLink", rawContent.StringValue("tipLink", String.Empty));
            NavigationType = rawContent.StringValue("fields.navigationType.sys.id",
                rawContent.StringValue("navigationType.sys.id", String.Empty));
            NavigationTarget = rawContent.StringValue("fields.navigationTarget.sys.id",
                rawContent.StringValue("navigationTarget.sys.id", String.Empty));
            MinimumAppVersion = rawContent.StringValue("fields.minSupportedAppVersion",
                rawContent.StringValue("minSupportedAppVersion"));
            // Only the fields path is read here, with 99 as the fallback order.
            SortOrder = rawContent.IntValue("fields.sortOrder", 99);
            var dateText = rawContent.StringValue("fields.startdate", rawContent.StringValue("startdate", string.Empty));
            if (!string.IsNullOrEmpty(dateText))
            {
                DateTimeOffset dt;
                // Text that does not parse leaves dt at its default value, which is then stored,
                // so the date is non-null whenever the field had any text.
                DateTimeOffset.TryParse(dateText, out dt);
                StartDate = dt;
            }

            dateText = rawContent.StringValue("fields.expiredate", rawContent.StringValue("expiredate", string.Empty));
            if (!string.IsNullOrEmpty(dateText))
            {
                DateTimeOffset dt;
                DateTimeOffset.TryParse(dateText, out dt);
                ExpireDate = dt;
            }
        }

        /// <summary>
        /// Relies on NavigationType, NavigationTarget and Link already read by SetRaw; when
        /// NavigationType is blank, only the tags and the base parsing are applied.
        /// </summary>
        public override void ParseIncludedEntries(Contentful contentfulDoc, List<string> allCountries)
        {
            Tags = contentfulDoc.Tags;

            base.ParseIncludedEntries(contentfulDoc, allCountries);

            if (!String.IsNullOrWhiteSpace(NavigationType))
            {
                // set content ids
                foreach (var jtObj in contentfulDoc.IncludeEntries.Children<JObject>())
                {
                    string contentType = jtObj.StringValue("sys.contentType.sys.id", String.Empty);
                    switch (contentType)
                    {
                        // A dialog with a VirtualContentType supplies the workflow content id;
                        // with several such dialogs, the last one in the included list wins.
                        case "dialog":
                            var dialog = new Dialog(jtObj);
                            if (dialog.VirtualContentType == null)
                                continue;

                            WorkflowContentId = dialog.ContentId;

                            break;
                        case "extension":
                            string deepLink = null;
                            var extension = new Extension();
                            extension.SetRaw(jtObj, allCountries);
                            var extensionValue = extension.Value;
                            // The action is read under Action, then action, then empty, and
                            // compared lowercased, so DeepLink or OPENLINK also match.
                            var action = JsonParser.GetString(extensionValue, AttrAction,
                                JsonParser.GetString(extensionValue, AttrAction.ToLower(), string.Empty));
                            // A deep link needs a navigation target and is kept only when the
                            // builder returns non-blank text; later extensions overwrite a LinkUrl
                            // set by earlier ones.
                            if (action.ToLower() == ActionDeepLink && !string.IsNullOrWhiteSpace(NavigationTarget))
                            {
                                deepLink = DeepLinker.BuildAppDeepLink(extension, NavigationTarget);
                                if (!string.IsNullOrWhiteSpace(deepLink))
                                    LinkUrl = deepLink;
                            }
                            else if (action.ToLower() == ActionOpenLink && !string.IsNullOrWhiteSpace(Link))
                            {
                                LinkUrl = Link;
                            }
                            break;

                    }
                }
            }
        }
        
        /// <summary>
        /// Only the tip-specific fields are copied after the base merge; a document that is not a
        /// Tip gets the base merge alone.
        /// </summary>
        public override void MergeContent(ContentDocument inDoc)
        {
            base.MergeContent(inDoc);
            var tip = inDoc as Tip;
            if (tip == null)
                return;
            StartDate = tip.StartDate;
            ExpireDate = tip.ExpireDate;
            Link = tip.Link;
            SortOrder = tip.SortOrder;
            IconSvg = tip.IconSvg;
        }
    }
}
