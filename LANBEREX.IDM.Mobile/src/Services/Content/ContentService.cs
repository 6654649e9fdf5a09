/*
 * Fetches localized content documents and reference-lookup strings from the local document
 * repository, choosing among languages by walking an ordered list built from the user's languages
 * followed by configured backup locales. Reserved documents such as terms, privacy, manual,
 * imprint and CE mark details read their content id from app configuration and then go through the
 * generic typed finder. FindGenericContentById resolves an id to per-locale content ids, reads the
 * first locale's JSON that exists, and deserializes it into a concrete type chosen by its DocType.
 * The reference-lookup methods read a single cached ReferenceLookup document and pick one value
 * per key by language and type. The dictionary-building methods pair Lock with ReleaseLock in a
 * finally block, so the lock is released on early returns and on errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Serialization;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Workflow;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// This Service pulls all main content such as reserved contentIds from Contentful (e.g Terms & Conditions).
    /// </summary>
    public class ContentService : ServiceBase, IContentService
    {
        /// <summary>
        /// One of the four DocType values that FindGenericContentById deserializes as an
        /// ArticleDoc.
        /// </summary>
        public const string DOC_TYPE_ARTICLE = "articledoc";

        public Dictionary<string, string> ContentFromRefLookup { get; set; }

        /// <summary>
        /// Starts ContentFromRefLookup as an empty dictionary; the other dependencies are located
        /// lazily by the properties below.
        /// </summary>
        public ContentService(IErrorHandler errorHandler) : base(errorHandler)
        {
            ContentFromRefLookup = new Dictionary<string, string>();
        }

        protected IMasterContentIdLookupService _idLookupService;
        /// <summary>
        /// Located from the IoC registry on first use and then kept in the field for later calls.
        /// </summary>
        protected IMasterContentIdLookupService IdLookupService => _idLookupService ?? (_idLookupService = IoCRegistry.Locate<IMasterContentIdLookupService>());
        protected List<string> _localePreferences;

        /// <summary>
        /// Evaluated on every access, so category filtering uses the DiGA state current at the time
        /// of the call.
        /// </summary>
        private bool IsUserUnderDiGAProgramActive => FeatureEnabledService.IsUserInDiGAProgram();

        protected List<string> LocalePreferences
        {
            get
            {
                // Computed once; if GetSupportedLocales returns null the list falls back to
                // "en-US" then "en". An empty list is kept as is, which is why callers also check
                // Any().
                if (_localePreferences == null)
                {
                    _localePreferences = Localize.GetSupportedLocales(
                        ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("supported-languages")) ??
                        new List<string> { "en-US", "en" };
                }
                
                return _localePreferences;
            }
        }

        protected ReferenceLookup _referenceLookup;

        protected ReferenceLookup ReferenceLookup
        {
            // Uses the first ReferenceLookup document in the repository. A null result is not
            // stored, so the repository is queried again on the next access until a document
            // exists.
            get => _referenceLookup ?? (_referenceLookup = Repo.GetAllDocumentsOfType<ReferenceLookup>(Int32.MaxValue)?.FirstOrDefault());
        }

        /// <summary>
        /// Takes the Master language list & the preferred languages from the app configuration and creates a list for all languages to pull content from.
        /// </summary>
        /// <returns>List(string) of all the languages & preferred languages for pulling the relevant content</returns>
        public List<string> GetContentLanguageList()
        {
            // User languages come first and keep their order; backup locales are appended only
            // when not already present, compared case-insensitively. Example: user ["de-DE", "en"]
            // and backup ["EN", "en-US"] give ["de-DE", "en", "en-US"].
            var langList = Localize.GetUserSupportedLanguages() ?? new List<string>();
            var backUpLocale = ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("backup-locale") ?? new List<string>();
            foreach (var locale in backUpLocale)
            {
                if (!langList.Contains(locale, StringComparer.OrdinalIgnoreCase))
                {
                    langList.Add(locale);
                }
            }

            return langList;
        }

        /// <summary>
        /// Generic API to get the Content Specific to the Doc object. This will not resolve resources in the Docs. 
        /// This need to be done in each object seperately.
        /// Repo.GetLocalizedDoc(...) returns a Generic Type "T" of type ContentDocument.
        /// </summary>
        /// <typeparam name="T">Type of ContentDocument.</typeparam>
        /// <param name="id">Contentful Id of the content you are trying to pull.</param>
        public Task<T> FindContentById<T>(string id) where T : ContentDocument, new()
        {
            // A null, empty or whitespace id is logged and yields a completed task with a null
            // result instead of a repository call.
            if (String.IsNullOrWhiteSpace(id))
            {
                LogError("Cannot retrieve content for empty ID.", null);
                return Task.FromResult<T>(null);
            }
            var langList = GetContentLanguageList();
            // The language list is passed in preference order, user languages first and backup
            // locales last.
            return Repo.GetLocalizedDoc<T>(IdLookupService, id, langList);
        }

        /// <summary>
        /// Gets the linked LegalDoc that contains links to T&C/Privacy.
        /// </summary>
        public Task<LegalDoc> GetLegalDocById(string id)
        {
            // The method is not async, so this catch only sees exceptions thrown before the task
            // is returned; a fault inside the returned task reaches whoever awaits it.
            try
            {
                return FindContentById<LegalDoc>(id);
            }
            catch(Exception e)
            {
                LogError("Failure to pull legal document", e);
            }
            

            return Task.FromResult((LegalDoc)null);
        }

        /// <summary>
        /// Find the contributors content
        /// </summary>
        public async Task<ArticleDoc> GetContributorsContent()
        {
            try
            {
                // Awaiting inside the try means both synchronous and asynchronous failures are
                // logged here and turn into a null result.
                return await GetArticleDocById(ConfigBuilder.GetAppConfiguration().GetString("contributors-content-id"));
            }
            catch (Exception exc)
            {
                LogError("Failure to pull article document", exc);
            }
            return null;
        }

        /// <summary>
        /// Gets an article document by Id
        /// </summary>
        public Task<ArticleDoc> GetArticleDocById(string id)
        {
            try
            {
                return FindContentById<ArticleDoc>(id);
            }
            catch (Exception exc)
            {
                LogError("Failure to pull article document", exc);
            }
            return Task.FromResult((ArticleDoc)null);
        }

        /// <summary>
        /// Gets Terms & Conditions Document.
        /// </summary>
        /// <returns>LegalDoc (Contentful Document Type)</returns>
        public Task<LegalDoc> GetTermsAndConditionsDocument()
        {
            // Each reserved-document getter reads its id from a configuration key; a blank
            // configured value ends in FindContentById logging and returning null.
            return GetLegalDocById(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-id-for-tnc-article"));
        }

        /// <summary>
        /// Gets Privacy Policy Document.
        /// </summary>
        /// <returns>LegalDoc (Contentful Document Type)</returns>
        public Task<LegalDoc> GetPrivacyDocument()
        {
            return GetLegalDocById(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-id-for-privacy-article"));
        }

        /// <summary>
        /// Gets UserManual from Contentful using the ContentId outlined in the Config.
        /// </summary> 
        /// <returns>ArticleDoc (Contentful Document Type)</returns>
        public Task<ArticleDoc> GetUserManual()
        {
            return GetArticleDocById(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-user-manual"));
        }

        /// <summary>
        /// Retrieves the Doc for CE Mark details.
        /// </summary>
        /// <returns>LegalDoc (Contentful Document Type)</returns>
        public Task<LegalDoc> GetCEMarkDetails()
        {
            return GetLegalDocById(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-ce-mark"));
        }

        /// <summary>
        /// Gets MedicalDisclaimer Document
        /// </summary>
        public async Task<LegalDoc> GetMedicalDisclaimerDocument()
        {
            return await GetLegalDocById(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-medical-disclaimer"));
        }

        /// <summary>
        /// Retrieves the Docs for Imprint
        /// </summary>
        /// <returns>LegalDoc (Contentful Document Type)</returns>
        public Task<LegalDoc> GetImprintDocument()
        {
            return GetLegalDocById(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-id-imprint"));
        }

        /// <summary>
        /// Runs the generic lookup and discards the document; the returned task completes once the
        /// lookup has finished.
        /// </summary>
        public Task PreloadContent(string id)
        {
            return FindGenericContentById(id);
        }

        /// <summary>
        /// Returns null for a blank id or when no locale has JSON stored. A DocType outside the
        /// switch is returned as a plain DocBaseModel.
        /// </summary>
        public async Task<DocBaseModel> FindGenericContentById(string id)
        {
            if (String.IsNullOrWhiteSpace(id))
            {
                LogError("Cannot retrieve content for empty ID.", null);
                return null;
            }
            DocBaseModel doc = null;

            var langList = GetContentLanguageList();
            if (langList != null)
            {
                // The lookup service maps the id to per-locale content ids, tried in the order it
                // yields them; the first one with stored JSON wins.
                foreach (var locale in IdLookupService.GetContentIdsForPreferredLocales(langList, id))
                {
                    // Copied to a local so the lambda below captures this iteration's value.
                    var localeId = locale;
                    // The synchronous repository read runs on a pool thread; ConfigureAwait(false)
                    // lets the rest of the method continue off the caller's context, since it
                    // touches no UI state.
                    var text = await Task.Run(() =>
                    {
                        return Repo.GetJson(localeId);
                    }).ConfigureAwait(false);

                    // A locale with no stored JSON is skipped and the next preferred locale is
                    // tried.
                    if (text == null) continue;

                    // The first pass reads only the base fields to get DocType; the same text is
                    // then deserialized again into the matching concrete type.
                    doc = JsonConvert.DeserializeObject<DocBaseModel>(text);

                    switch (doc.DocType)
                    {
                        case "medicalinsight":
                            doc = JsonConvert.DeserializeObject<MedicalInsight>(text);
                            break;
                        case "nonMedicalInsight":
                            doc = JsonConvert.DeserializeObject<NonMedicalInsight>(text);
                            break;
                        case "tip":
                            doc = JsonConvert.DeserializeObject<Tip>(text);
                            break;
                        case "legaldoc":
                            doc = JsonConvert.DeserializeObject<LegalDoc>(text);
                            break;
                        // Both spellings are accepted. ProgramTopic needs
                        // ProgramTopicItemConverter to build its items.
                        case "programTopic":
                        case "programtopic":
                            doc = JsonConvert.DeserializeObject<ProgramTopic>(text, new ProgramTopicItemConverter());
                            break;
                        // These four types share the ArticleDoc shape.
                        case DOC_TYPE_ARTICLE:
                        case "activity":
                        case "recipe":
                        case "healthyLiving":
                            doc = JsonConvert.DeserializeObject<ArticleDoc>(text);
                            break;
                        case "starter":
                            doc = JsonConvert.DeserializeObject<Starter>(text);
                            break;
                        default:
                            break;
                    }

                    // This break leaves the locale loop, not the switch, so only the first locale
                    // with JSON is used, even when its DocType matched no case.
                    break;
                }
            }

            return doc;
        }

        #region Reference Lookup Resource Methods

        /// <summary>
        /// Returns the resolved string for a key, or an empty string when the lookup is missing,
        /// the key is unknown, no language matches or an error occurs.
        /// </summary>
        public string GetStringFromReferenceLookup(string id)
        {
            string returnToken = string.Empty;

            var userLanguageList = (LocalePreferences != null && LocalePreferences.Any()) ? LocalePreferences : new List<String>() { "en-US", "en" };

            var returnUsingLang = string.Empty;

            List<ReferenceLookup.ReferenceLookupValue> referenceLookupValues = new List<ReferenceLookup.ReferenceLookupValue>();
            try
            {
                // Goes through the registered IContentService rather than calling this instance
                // directly.
                var langList = IoCRegistry.Locate<IContentService>().GetContentLanguageList();
                if (ReferenceLookup == null) return returnToken;

                // Lut is keyed by reference id; an unknown id returns an empty string.
                if (!ReferenceLookup.Lut.TryGetValue(id, out referenceLookupValues)) return returnToken;
                
                if (referenceLookupValues == null)
                    return returnToken;

                // The primary locale is checked first and wins over every entry in the user's
                // language list; the list is only walked when no primary-locale value exists.
                var lookupValue = referenceLookupValues.FirstOrDefault(x => x.Language.Equals(IDMDefaults.PrimaryLocale));

                returnUsingLang = lookupValue?.ValueString;

                if (lookupValue == null)
                {
                    foreach (var lang in langList)
                    {
                        lookupValue = referenceLookupValues.FirstOrDefault(x => x.Language.Equals(lang));
                        if (lookupValue != null)
                        {
                            returnUsingLang = lookupValue.ValueString;
                            break;
                        }
                    }
                }

                // An empty value skips the workflow preprocessor and returns an empty string
                // directly.
                if (string.IsNullOrEmpty(returnUsingLang))
                    return string.Empty;

                // The raw value goes through the workflow preprocessor, with no context object
                // passed, before it is returned.
                returnToken = IoCRegistry.Locate<IWorkflowPreprocessorService>().ProccessString(null, returnUsingLang);
            }
            catch (Exception e)
            {
                LogError("Error getting resx from contentful with id: " + id + " ", e);
            }

            // Converts escape sequences stored in the content, such as \n, into the actual
            // characters.
            return Regex.Unescape(returnToken);
        }

        /// <summary>
        /// Maps each Q&amp;A category key the repository reports to its customer-facing bdCategory
        /// value. A key with no matching value is left out. If the repository reports a key twice,
        /// Add throws, the error is logged, and the entries gathered so far are returned.
        /// </summary>
        public async Task<Dictionary<string, ReferenceLookup.ReferenceLookupValue>> GetQnACategories()
        {
            await Lock();
            var dictionary = new Dictionary<string, ReferenceLookup.ReferenceLookupValue>();
            try
            {
                if (ReferenceLookup == null) return dictionary;

                //using bdCategory only, since it is our standard reference key for the customer-facing category name.
                var langList = GetContentLanguageList();
                // The repository is asked only for categories in the content languages, given as
                // an array.
                var tmp = Repo.GetQnACategories(langList.ToArray());

                foreach (var item in tmp)
                {
                    var list = ReferenceLookup.Lut.Where((a) => a.Key.Equals(item) && a.Value != null && a.Value.Any())?.ToList();
                    if (list != null)
                    {
                        foreach (var kvp in list)
                        {
                            // Takes the first bdCategory value, in the order the values are
                            // stored, whose language is anywhere in the list. Language preference
                            // order is not applied here.
                            var x = kvp.Value.Where((a) => a.Type.Equals("bdCategory") && langList.Contains(a.Language)).FirstOrDefault();

                            if (x != null)
                            {
                                dictionary.Add(kvp.Key, x);
                                break;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                LogError("Error getting content from reference lookup with category: bdCategory ", ex);
            }
            finally
            {
                ReleaseLock();
            }

            return dictionary;
        }

        /// <summary>
        /// Like GetStringFromReferenceLookup, but with no primary-locale step and no preprocessing.
        /// It returns the raw lookup value from the first language in the content language list
        /// that has one, or null.
        /// </summary>
        public ReferenceLookup.ReferenceLookupValue FindReferenceLookupById(string id)
        {
            var userLanguageList = (LocalePreferences != null && LocalePreferences.Any()) ? LocalePreferences : new List<String>() { "en-US", "en" };

            List<ReferenceLookup.ReferenceLookupValue> referenceLookupValues = new List<ReferenceLookup.ReferenceLookupValue>();
            ReferenceLookup.ReferenceLookupValue lookupValue = null;
            try
            {
                var langList = IoCRegistry.Locate<IContentService>().GetContentLanguageList();
                if (ReferenceLookup == null) return lookupValue;

                if (!ReferenceLookup.Lut.TryGetValue(id, out referenceLookupValues)) return lookupValue;

                if (referenceLookupValues == null)
                    return lookupValue;

                foreach (var lang in langList)
                {
                    lookupValue = referenceLookupValues.FirstOrDefault(x => x.Language.Equals(lang));
                    if (lookupValue != null)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LogError("Error getting resx from contentful with id: " + id + " ", e);
            }

            return lookupValue;
        }

        #endregion Reference Lookup Resource Methods

        /// <summary>
        /// Gets the ReferenceLookupValues partially or matching the category. 
        /// If there are multiple languages, then choose one based on the language preference.
        /// Return a list of <referenceKey(Unresolved), content)
        /// </summary>
        /// <param name="category">reference lookup type</param>
        public async Task<Dictionary<string, ReferenceLookup.ReferenceLookupValue>> FindContentByReferenceType(string category)
        {
            // Scans every Lut entry and, for each key with values of the given type, adds the
            // value in the most preferred language that has one. Types are compared exactly and
            // case-sensitively, so a category differing only in case matches nothing. Example:
            // values (en, T) and (de-DE, T) with language list ["de-DE", "en"] select the de-DE
            // value.
            await Lock();
            var dictionary = new Dictionary<string, ReferenceLookup.ReferenceLookupValue>();
            try
            {
                if (ReferenceLookup == null) return dictionary;

                var langList = GetContentLanguageList();
                ReferenceLookup.ReferenceLookupValue lookupValue = null;

                foreach (KeyValuePair<string, List<ReferenceLookup.ReferenceLookupValue>> kvp in ReferenceLookup.Lut)
                {
                    var list = kvp.Value.Where((a) => a.Type == category).ToList();
                    if (list.Any())
                    {
                        foreach (var lang in langList)
                        {
                            lookupValue = list.FirstOrDefault(x => x.Language.Equals(lang));
                            if (lookupValue != null)
                            {
                                dictionary.Add(kvp.Key, lookupValue);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError($"Error getting content from reference lookup with category: {category} ", ex);
            }
            finally
            {
                ReleaseLock();
            }

            return dictionary;
        }

        /// <summary>
        /// Builds labels for the article categories to show. Articles tagged "recommender_shun_me"
        /// or "category_shun_me" are dropped, the rest go through the DiGA filter, and each
        /// remaining VirtualContentType is mapped to its bdCategory lookup value.
        /// </summary>
        public async Task<Dictionary<string, ReferenceLookup.ReferenceLookupValue>> GetCategoriesFromReferenceKey()
        {
            await Lock();
            var dictionary = new Dictionary<string, ReferenceLookup.ReferenceLookupValue>();
            try
            {
                if (ReferenceLookup == null) return dictionary;

                List<string> langList = GetContentLanguageList();
                var tmpCategories = await Repo.GetCategoriesFromArticle(langList.ToArray());

                if (tmpCategories != null && tmpCategories.Any())
                {
                    // Except also returns each remaining item only once, by the element type's
                    // equality.
                    tmpCategories = tmpCategories.Except(tmpCategories.Where(x => x.Tags != null && x.Tags.Any(y => y.Name.Equals("recommender_shun_me") || y.Name.Equals("category_shun_me")))).ToList();

                    tmpCategories = ContentFilter.FilterDigaContent(IsUserUnderDiGAProgramActive, tmpCategories);

                    if (tmpCategories != null && tmpCategories.Count > 0)
                    {
                        // Distinct keeps each category key once, so each key is added to the
                        // dictionary at most once.
                        var categorySet = tmpCategories.OrderBy(a => a.VirtualContentType).Select(x => x.VirtualContentType).Distinct();

                        if (categorySet != null)
                        {
                            foreach (var item in categorySet)
                            {
                                var list = ReferenceLookup.Lut.Where(x => x.Key.Equals(item) && x.Value != null && x.Value.Any())?.ToList();
                                if (list != null)
                                {
                                    foreach (var kvp in list)
                                    {
                                        // As in GetQnACategories, the first stored value with a
                                        // language in the list is taken, whatever its position in
                                        // the preference order.
                                        var value = kvp.Value.Where(x => x.Type.Equals("bdCategory") && langList.Contains(x.Language)).FirstOrDefault();

                                        if (value != null)
                                        {
                                            dictionary.Add(kvp.Key, value);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error getting categories from reference lookup", ex);
            }
            finally
            {
                ReleaseLock();
            }

            return dictionary;
        }

        /// <summary>
        /// Same pipeline as GetCategoriesFromReferenceKey, applied to recipe categories, with the
        /// label type supplied by the caller instead of "bdCategory".
        /// </summary>
        public async Task<Dictionary<string, ReferenceLookup.ReferenceLookupValue>> GetRecipeCategoriesByReferenceKey(string category)
        {
            await Lock();
            var dictionary = new Dictionary<string, ReferenceLookup.ReferenceLookupValue>();
            try
            {
                if (ReferenceLookup == null) return dictionary;

                List<string> langList = GetContentLanguageList();
                var tmpCategories = await Repo.GetRecipeCategories(langList.ToArray());

                if (tmpCategories != null && tmpCategories.Any())
                {
                    tmpCategories = tmpCategories.Except(tmpCategories.Where(x => x.Tags != null && x.Tags.Any(y => y.Name.Equals("recommender_shun_me") || y.Name.Equals("category_shun_me")))).ToList();

                    tmpCategories = ContentFilter.FilterDigaContent(IsUserUnderDiGAProgramActive, tmpCategories);

                    if (tmpCategories != null && tmpCategories.Count > 0)
                    {
                        var categorySet = tmpCategories.OrderBy(a => a.VirtualContentType).Select(x => x.VirtualContentType).Distinct();

                        if (categorySet != null)
                        {
                            foreach (var item in categorySet)
                            {
                                var list = ReferenceLookup.Lut.Where(x => x.Key.Equals(item) && x.Value != null && x.Value.Any())?.ToList();
                                if (list != null)
                                {
                                    foreach (var kvp in list)
                                    {
                                        // Only values whose type equals the requested category and
                                        // whose language is in the content language list qualify.
                                        var value = kvp.Value.Where(x => x.Type.Equals(category) && langList.Contains(x.Language)).FirstOrDefault();

                                        if (value != null)
                                        {
                                            dictionary.Add(kvp.Key, value);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError($"Error getting content from reference lookup with category: {category} ", ex);
            }
            finally
            {
                ReleaseLock();
            }

            return dictionary;
        }
    }
}
