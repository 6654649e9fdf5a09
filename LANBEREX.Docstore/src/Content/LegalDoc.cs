/*
 * Maps a raw Contentful legal entry to a document with title, body and last-updated time, keyed by
 * content id and language. The constructor must call SetRaw before CreateId, because the id is
 * built from ContentId. Merging copies these three fields from another LegalDoc after the base
 * merge.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))] 

    public class LegalDoc : ContentDocument
    {
        public string Title { get; set; }

        public DateTimeOffset? LastUpdated { get; set; }
        public string Body { get; set; }



        
        public LegalDoc(JObject rawContent, string language, List<string> allCountries)
        {
            SetRaw(rawContent, allCountries);

            Title = JsonParser.GetString(rawContent,"fields.title");
            // Unlike the fallback-argument reads, an empty nested title also falls back to the
            // top-level key.
            if (string.IsNullOrEmpty(Title))
            {
                Title = JsonParser.GetString(rawContent, "title");
            }

            var lastUpdated = JsonParser.GetString(rawContent, "fields.lastUpdated", JsonParser.GetString(rawContent, "lastUpdated", string.Empty));

            if (!string.IsNullOrEmpty(lastUpdated))
            {
                DateTimeOffset parsedLastUpdated;
                // If parsing fails, parsedLastUpdated holds default(DateTimeOffset), and that
                // value is still assigned. Only a missing or empty string leaves LastUpdated null.
                DateTimeOffset.TryParse(lastUpdated, out parsedLastUpdated);
                LastUpdated = parsedLastUpdated;
            }

            Body = JsonParser.GetString(rawContent, "fields.body");
            if (string.IsNullOrEmpty(Body))
            {
                Body = JsonParser.GetString(rawContent, "body");
            }

            Id = ContentDocument.CreateId(ContentId, language);
        }

        public override void MergeContent(ContentDocument newContentD)
        {
            base.MergeContent(newContentD);

            var document = newContentD as LegalDoc;

            // A document of another type gets only the base merge.
            if (document == null)
            {
                return;
            }

            Body = document.Body;
            Title = document.Title;
            LastUpdated = document.LastUpdated;
        }

        public LegalDoc()
        {
        }

        public override bool IsRenderedContent()
        {
            return true;
        }
    }
}
