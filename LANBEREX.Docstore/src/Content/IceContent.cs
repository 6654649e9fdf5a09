/*
 * Content document with title, text, workflow and link fields that, unlike its base, reports
 * itself as rendered content. Its id is rebuilt with the shared ContentDocument.CreateId both at
 * construction and whenever raw content is set, and merges copy its own fields after the base
 * merge.
 */
using LANBEREX.Content.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class IceContent : ContentDocument
    {
        public string Title { get; set; }
        public string StarterText { get; set; }
        public string SummaryText { get; set; }
        /// <summary>
        /// Navigation type and target are left out of JSON and are not copied by MergeContent.
        /// </summary>
        [JsonIgnore]
        public string NavigationType { get; set; }
        [JsonIgnore]
        public string NavigationTarget { get; set; }
        public int WorkflowId { get; set; }
        public virtual string WorkflowContentId { get; set; }
        public virtual string LinkUrl { get; set; }
        public string MinimumAppVersion { get; set; }

        public IceContent() { }

        public IceContent(string contentType, string contentId, int contentRevision, string locale) : base(contentType, contentId, contentRevision, locale)
        {
            Id = ContentDocument.CreateId(contentId, locale);
        }

        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);
            // Recomputed after the base parse so the id reflects the ContentId and Locale just
            // read.
            Id = ContentDocument.CreateId(ContentId, Locale);
        }

        /// <summary>
        /// Does nothing in this class; overriding types supply the behaviour.
        /// </summary>
        public virtual void ParseIncludedEntries(Contentful contentfulDoc, List<string> allCountries)
        {
        }

        public override void MergeContent(ContentDocument newContentD)
        {
            base.MergeContent(newContentD);
            if (!(newContentD is IceContent iceD))
            {
                return;
            }
            Title = iceD.Title;
            WorkflowId = iceD.WorkflowId;
            WorkflowContentId = iceD.WorkflowContentId;
            StarterText = iceD.StarterText;
            SummaryText = iceD.SummaryText;
            LinkUrl = iceD.LinkUrl;
            MinimumAppVersion = iceD.MinimumAppVersion;
        }

        public override Boolean IsRenderedContent()
        {
            return true;
        }
    }

    /// <summary>
    /// Names image keys as constants; HeroImage is the only one.
    /// </summary>
    public class ImageIds
    {
        public const String HeroImage = "heroImage";
    }
}
