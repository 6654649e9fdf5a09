/*
 * Fetches legal and article content from Contentful and turns it into ContentfulArticle objects.
 * Each fetch builds its own HttpClient and ContentfulClient from app configuration keys and always
 * uses the delivery API, not preview. GetArticleFromContentMaster resolves a content master's
 * translations into articles for one country, then picks one by app language, then by backup
 * languages, then the first result. GetArticleFromJson maps an already-fetched JSON object onto an
 * article. The last two log failures and return a null or partly filled result instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Auth;
using Contentful.Core;
using Contentful.Core.Search;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public class ContentfulService : ServiceBase, IContentfulService
    {
        HttpClient HttpClient { get; set; }

        /// <summary>
        /// Re-read and deserialized from the app configuration on every access; nothing is cached.
        /// </summary>
        public ContentfulClientOptions ContentfulConfig
        {
            get
            {
                return ConfigBuilder.GetAppConfiguration().GetJson<ContentfulClientOptions>(
                    "appconfiguration-contentful-client-options");
            }
        }

        public ContentfulService()
        {
        }

        /// <summary>
        /// Fetches one entry by id; unlike GetArticleFromContentMaster, exceptions from the fetch
        /// are not caught here and reach the caller.
        /// </summary>
        public async Task<ContentfulArticle> GetArticle(string entryID)
        {
            using (var client = new HttpClient())
            {
                // With preview off, ContentfulClient uses the delivery key and published content
                // only, so drafts are never returned.
                var isPreview = false;
                var contentfulClient = new ContentfulClient(client, ConfigBuilder.GetAppConfiguration().GetString(
                                                                "contentful-cd-api-key"),
                                                            ConfigBuilder.GetAppConfiguration().GetString(
                                                                "contentful-preview-api-key"),
                                                            ConfigBuilder.GetAppConfiguration().GetString("contentful-space-id"),
                                                            isPreview);
                return await contentfulClient.GetEntry<ContentfulArticle>(entryID).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Looks up the content master, collects the ids of its linked translations and fetches the
        /// "legaldoc" entries among them for the given country. For example, with language "fr",
        /// backups ["de","en"] and fetched languages ["en","de"], no "fr" match exists, so "de" is
        /// returned because it comes first in the backup list.
        /// </summary>
        public async Task<ContentfulArticle> GetArticleFromContentMaster(string entryID, string language, List<string> backupLanguages, string country)
        {
            using (var client = new HttpClient())
            {
                var isPreview = false;
                var contentfulClient = new ContentfulClient(client, ConfigBuilder.GetAppConfiguration().GetString(
                                                                "contentful-cd-api-key"),
                                                            ConfigBuilder.GetAppConfiguration().GetString(
                                                                "contentful-preview-api-key"),
                                                            ConfigBuilder.GetAppConfiguration().GetString("contentful-space-id"),
                                                            isPreview);
                // Stays null unless a fallback is chosen below; the exact-language match returns
                // directly from inside the loop.
                ContentfulArticle resultArticle = null;

                try
                {
                    // Translations are link objects, so only their "sys.id" values are used to
                    // build the "sys.id[in]" filter.
                    var master = await contentfulClient.GetEntry<ContentfulContentMaster>(entryID).ConfigureAwait(false);
                    var potentialArticles = new List<ContentfulArticle>();
                    // Always equals potentialArticles.Count; it is only used to tell whether any
                    // entry came back.
                    var potentialArticleCount = 0;

                    // Build list of matching content ids
                    var contentIds = master.Translations.Select(trans => trans.SelectToken("sys.id")?.ToString())
                        .ToList();

                    // Build query to fetch matching entries based on content ids
                    var query = new QueryBuilder<ContentfulArticle>().ContentTypeIs("legaldoc")
                                                                    .FieldEquals("sys.id[in]", string.Join(",", contentIds))
                                                                    .FieldEquals("fields.country", country);

                    // Fetch results
                    var results = await contentfulClient.GetEntries(query);

                    // Loop through all returned results to match language/country
                    foreach (var fetchedArticle in results)
                    {
                        // Return the fetched article if it meets the language criteria
                        if (string.Equals(language, fetchedArticle.Language, StringComparison.OrdinalIgnoreCase))
                            return fetchedArticle;

                        // If the TnC articles are not in the correct language, build a list of potentials and use the first one
                        potentialArticles.Add(fetchedArticle);
                        potentialArticleCount += 1;
                    }

                    // Zero means no entry matched the ids and country, so control falls through to
                    // the error log and null is returned.
                    if (potentialArticleCount > 0)
                    {
                        // If we are still here, we did not find a match in the correct language based on the actual language from idm
                        // So check our backup languages
                        if (backupLanguages != null)
                        {
                            // The order of backupLanguages is the priority order, and the first
                            // language with a matching article wins.
                            foreach (var lang in backupLanguages)
                            {
                                resultArticle = potentialArticles.FirstOrDefault(a => string.Equals(a.Language, lang, StringComparison.OrdinalIgnoreCase));

                                if (resultArticle != null)
                                    return resultArticle;
                            }
                        }

                        // Default to the first article returned, something went wrong
                        resultArticle = potentialArticles.FirstOrDefault();

                        // Reached only when neither the app language nor any backup matched, so a
                        // warning records that the first result was used instead.
                        if (resultArticle != null)
                            Logger.Warn($"TnC and/or Privacy not published in correct language.  Returning default: {resultArticle.Title}",
                                        new Dictionary<string, string>()
                                        {
                                            {"country", country}, 
                                            {"applang", language}
                                        });

                    }

                    // A null result here means nothing was published for this country.
                    if (resultArticle == null)
                        Logger.Error($"TnC and/or Privacy not published for: {country}",
                                        new Dictionary<string, string>()
                                        {
                                            {"country", country},
                                            {"applang", language}
                                        });
                }
                catch (Exception x)
                {
                    // Any failure in the fetch or the matching is logged rather than rethrown, so
                    // the caller gets no exception.
                    Logger.Error("Failure to get contentful cm", x);
                }

                return resultArticle;
            }
        }

        /// <summary>
        /// Copies the known keys from a JSON object onto a new article. Missing keys leave their
        /// properties unset, and a null json yields an empty article, never null.
        /// </summary>
        public ContentfulArticle GetArticleFromJson(JObject json)
        {
            var resultArticle = new ContentfulArticle();

            try
            {
                // Reused as the out slot for every TryGetValue below.
                JToken foo = null;

                if (json?.TryGetValue("title", out foo) == true)
                    resultArticle.Title = foo.ToString();

                if (json?.TryGetValue("body", out foo) == true)
                    resultArticle.Body = foo.ToString();

                // Deserialized into Contentful's rich-text Document model rather than kept as a
                // string.
                if (json?.TryGetValue("bodyDocument", out foo) == true)
                    resultArticle.BodyDocument = foo.ToObject<Contentful.Core.Models.Document>();

                if (json?.TryGetValue("lastUpdated", out foo) == true)
                    resultArticle.LastUpdated = foo.ToString();

                if (json?.TryGetValue("language", out foo) == true)
                    resultArticle.Language = foo.ToString();

                // Expects an array of strings, and each element becomes one entry in Country.
                if (json?.TryGetValue("country", out foo) == true)
                    resultArticle.Country = foo.Values<string>().ToList();
            }
            catch (Exception x)
            {
                // Fields assigned before the failure are kept, so a partly filled article is
                // returned.
                Logger.Error("Failure to convert contentful article", x);
            }

            return resultArticle;
        }
    }
}
