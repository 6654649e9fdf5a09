/*
 * Models a localized content document. SetRaw fills it from a raw JSON entry (locale, revision,
 * id, type, preload flag, countries) and then derives its channel list. MergeContent later copies
 * another instance's fields in and adds startup and backend channels. Channel names come from
 * ContentChannels.GenerateChannels over channel roots and countries, with DataPreloader supplying
 * the preload argument. Names already in Channels are skipped, so repeated calls only append new
 * ones. Ids are built by CreateId as prefix, separator, locale, separator, content id, and ParseId
 * reads the content id back.
 */
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Content
{
    public class ContentDocument : DocBaseModel
    {
        public const string NoLocale = "en";

        public const string Country_Global = "Global";

        public const string GlobalChannel = "!";

        public const string IdPrefix = "con";

        public const string LocalePropertyName = "language";

        public const string ContentTypePropertyName = "contentType";

        [JsonProperty(PropertyName = LocalePropertyName)]
        public string Locale { get; set; }

        [JsonProperty(PropertyName = ContentTypePropertyName)]
        public virtual string ContentType { get; set; }


        [JsonProperty(PropertyName = "contentId")]
        public virtual string ContentId { get; set; }

        [JsonProperty(PropertyName = "contentRevision")]
        public int ContentRevision { get; set; }

        [JsonProperty(PropertyName = "preload")]
        public bool Preload { get; set; }

        [JsonProperty(PropertyName = "tags")]
        public List<ContentTag> Tags
        {
            get => _tags;
            set
            {
                // Each incoming tag is cloned for the current Locale, so Locale must be set before
                // Tags for the clones to carry it; MergeContent keeps that order.
                _tags = new List<ContentTag>();
                foreach (ContentTag tag in value)
                {
                    _tags.Add(tag.CloneForLanguage(Locale));
                }
            }
        }

        public static string CreateId(string contentId, string locale)
        {
            // For contentId "abc" and locale "de" this yields "con", IdSeparator, "de",
            // IdSeparator, "abc".
            return string.Format("{0}{1}{2}{1}{3}", IdPrefix, IdSeparator, locale, contentId);
        }

        [JsonIgnore]
        private List<ContentTag> _tags = new List<ContentTag>();

        [JsonProperty(PropertyName = "country")]
        public List<string> Countries { get; set; } = new List<string>();

        [JsonIgnore]
        protected virtual string[] ChannelRoots { get; set; } = new string[] { "content-", "content_backend-" };
        public override List<string> Channels { get; set; } = new List<string>();

        public ContentDocument()
        {
            Tags = new List<ContentTag>();
        }


        public virtual void SetRaw(JObject rawContent, List<string> allCountries)
        {
            Locale = JsonParser.GetString(rawContent, "fields.language", String.Empty);
            // A non-numeric revision leaves rev at 0.
            int.TryParse((string)rawContent["sys"]["revision"], out int rev);
            ContentRevision = rev;
            ContentId = JsonParser.GetString(rawContent, "sys.id", String.Empty);

            // The current ContentType is the fallback, so a value set earlier or by a subclass
            // survives when the path is absent.
            ContentType = JsonParser.GetString(rawContent, "sys.contentType.sys.id", ContentType);

            bool preload = ParsePreloaded(rawContent, "fields.preloaded");
            Preload = preload;

            JArray countriesArray = JsonParser.GetArray(rawContent, "fields.country", new JArray());
            // Parsed countries are appended to the existing list rather than replacing it.
            foreach (var country in countriesArray)
            {
                Countries.Add(country.ToString());
            }

            // The Global marker or a global content type replaces the list with a copy of
            // allCountries, dropping the parsed entries.
            if (Countries.Contains(Country_Global) || ContentChannels.IsGobal(ContentType))
            {
                Countries = new List<string>(allCountries);
            }
            SetChannels(Countries, ChannelRoots);
        }

        private void SetChannels(List<string> countries, string[] channelRoots)
        {
            Channels.AddRange(ContentChannels.GenerateChannels(channelRoots, DataPreloader.GetInstance().ShouldPreloadDocument(this), countries).Where(x => !Channels.Contains(x)));
        }

        public List<string> GetChannels(List<string> countries, string[] channelRoots)
        {
            Channels.AddRange(ContentChannels.GenerateChannels(channelRoots, DataPreloader.GetInstance().ShouldPreloadDocument(this), countries).Where(x => !Channels.Contains(x)));
            // Returns the instance's own Channels list after appending, not a copy.
            return Channels;
        }

        public static bool ParsePreloaded(JObject rawContent, string path)
        {
            // Anything other than a parseable boolean, including a missing path, gives false.
            bool.TryParse(JsonParser.GetString(rawContent, path, "false"), out bool preloaded);
            return preloaded;
        }

        public ContentDocument(string contentType, string contentId, int contentRevision, string locale)
        {
            ContentType = contentType;
            ContentId = contentId;
            ContentRevision = contentRevision;
            Locale = locale;
        }

        public static bool IsContentDocumentId(string documentId)
        {
            if (documentId == null) { return false; }
            // Checks a fixed literal prefix rather than combining IdPrefix and IdSeparator.
            return documentId.StartsWith("con..", StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Merges the member fields of newContent in to the current instance.
        /// The ID of the document is not adjusted.
        /// </summary>
        public virtual void MergeContent(ContentDocument newContent)
        {
            // Computed before Countries is replaced; afterwards both lists would be the same
            // object and the difference would always be empty.
            string[] removedCountries = Countries.Except(newContent.Countries).ToArray();
            Countries = newContent.Countries;
            Locale = newContent.Locale;
            ContentRevision = newContent.ContentRevision;
            Tags = newContent.Tags;
            Preload = newContent.Preload;
            // Channels now refers to newContent's list object, so the channels added below also
            // appear in newContent.Channels.
            Channels = newContent.Channels;
            if (Preload)
            {
                GetChannels(Countries, new[] { "content_startup-" });
            }
            if (removedCountries.Any())
            {
                // Countries dropped by the merge receive backend channels, added to that same
                // list.
                SetChannels(removedCountries.ToList(), new[] { "content_backend-" });
            }

        }

        public static string ParseId(string id)
        {
            // Takes the third separator-delimited part, which is the content id in CreateId's
            // layout; an id with fewer than three parts throws IndexOutOfRangeException.
            return id.Split(new string[] { IdSeparator }, StringSplitOptions.None)[2];
        }

        public virtual bool IsRenderedContent()
        {
            return false;
        }
    }
}
