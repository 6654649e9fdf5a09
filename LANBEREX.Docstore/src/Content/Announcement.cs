using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    /// <inheritdoc cref="IceContent" />
    /// <summary>
    /// Model for announcement content
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Announcement : IceContent
    {
            #region public properties

            /// <summary>
            /// The fields below are filled from raw content in SetRaw and copied across in
            /// MergeContent.
            /// </summary>
            public string Link { get; set; }

            public DateTimeOffset? StartDate { get; set; }

            public DateTimeOffset? ExpireDate { get; set; }

            #endregion public properties

            #region constructor + methods

            /// <summary>
            /// Default Constructor.
            /// </summary>
            public Announcement() : base()
            {
                // Sets the type tag that stored documents are recognised by.
                this.ContentType = "announcement";
            }

            /// <summary>
            /// Sets the raw content for the document.
            /// </summary>
            /// <param name="rawContent">The raw content.</param>
            /// <param name="allCountries">List of all target countries.</param>
            public override void SetRaw(JObject rawContent, List<string> allCountries)
            {
                // The base class fills the shared fields first; the lines below then overwrite
                // Title and the text fields.
                base.SetRaw(rawContent, allCountries);

                // Each field tries the "fields."-nested path first, then a top-level key, then
                // empty, so both nested and flat JSON shapes parse.
                this.Title = JsonParser.GetString(rawContent, "fields.announcementTitle", JsonParser.GetString(rawContent, "announcementTitle", string.Empty));
                this.StarterText = JsonParser.GetString(rawContent, "fields.starterText", JsonParser.GetString(rawContent, "starterText", string.Empty));
                this.SummaryText = JsonParser.GetString(rawContent, "fields.summaryText", JsonParser.GetString(rawContent, "summaryText", string.Empty));
                this.Link = JsonParser.GetString(rawContent, "fields.link", JsonParser.GetString(rawContent, "link", string.Empty));

                // parsedDate is shared by both date parses below.
                DateTimeOffset parsedDate;
                var dateText = JsonParser.GetString(rawContent, "fields.startDate", JsonParser.GetString(rawContent, "startDate", string.Empty));
                if (!string.IsNullOrEmpty(dateText))
                {
                    // If the parse fails, parsedDate becomes default(DateTimeOffset) and is still
                    // assigned, so a malformed date ends up as the minimum value, not null.
                    DateTimeOffset.TryParse(dateText, out parsedDate);
                    this.StartDate = parsedDate;
                }

                dateText = JsonParser.GetString(rawContent, "fields.expireDate", JsonParser.GetString(rawContent, "expireDate", string.Empty));
                if (!string.IsNullOrEmpty(dateText))
                {
                    DateTimeOffset.TryParse(dateText, out parsedDate);
                    this.ExpireDate = parsedDate;
                }
            }

            /// <summary>
            /// Merges inputed detail content document.
            /// </summary>
            /// <param name="inDocD">The inDocD.</param>
            public override void MergeContent(ContentDocument inDocD)
            {
                base.MergeContent(inDocD);
                // Only the base fields merge when the incoming document is not an Announcement.
                Announcement content = inDocD as Announcement;

                if (content == null)
                {
                    return;
                }

                // Values are copied even when null, so an empty date in the new content clears the
                // stored one.
                this.ExpireDate = content.ExpireDate;
                this.Link = content.Link;
                this.StartDate = content.StartDate;
            }

            #endregion constructor + methods
        }
}
