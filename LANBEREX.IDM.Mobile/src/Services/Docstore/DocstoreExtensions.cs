using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonServiceLocator;

using LANBEREX.Common.Mobile.Core.Services.SystemService;

using LANBEREX.Docstore;
using LANBEREX.Docstore.Mobile;

using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Linq;

using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Services.Docstore
{
    //Extensions for using the docstore 
    public static class DocstoreExtensions
    {
        #region IRepositoryService
        
        private static IDocstoreManager _docstoreManager;
        private static IDocstoreManager DocstoreManager
        {
            get
            {
                // Resolved lazily on first use and cached for the life of the process.
                _docstoreManager ??= IoCRegistry.Locate<IDocstoreManager>();
                return _docstoreManager;
            }
        }

        /// <summary>
        /// Get an offline doc for current user's preferred language
        /// </summary>
        /// <typeparam name="T">the type of offline doc</typeparam>
        /// <param name="repo">the extended repo</param>
        /// <param name="idLookupService">lookup service to find the doc for a given contentId and locale</param>
        /// <param name="contentId">the Id of content doc to look for</param>
        /// <param name="languagePreferences">the user preferred language code</param>
        public static async Task<T> GetLocalizedDoc<T>(this IRepositoryService repo, IMasterContentIdLookupService idLookupService, string contentId, IEnumerable<string> languagePreferences) where T: DocBaseModel, new() 
        {

            List<string> contentIds = null;
            try
            {
                // Materialised once so the lookup and the error details below see the same list.
                List<string> preferredOrOverrideLanguages = languagePreferences?.ToList();

                //see if the doc is available in the user's preferred languages
                contentIds = idLookupService.GetContentIdsForPreferredLocales(preferredOrOverrideLanguages, contentId);

                if (contentIds == null || !contentIds.Any())
                {
                    // A null SlimSyncEnd means the initial sync has not finished, so missing
                    // content is expected and no error is raised.
                    if (DocstoreManager.SlimSyncEnd == null)
                    {
                        // Slim sync is still in progress, don't log this as it's expected to fail
                        Logging.Warn("Content unavailable as the slim sync is in progress");

                        return null;
                    }

                    //see if the doc is available in other languages in case no doc found for user's preferred languages
                    bool available = idLookupService.AnyContentIdsAvailable(contentId);

                    Exception ex;
                    // The message tells apart content that exists in no language from content
                    // missing only in the user's languages.
                    if (available == false)
                    {
                        ex = new Exception("No content ids found in content master lookup for any language: " + contentId);
                    }
                    else
                    {
                        ex = new Exception("Content not found for user's language but exists in other languages: " + contentId);
                    }
                        
                    if (preferredOrOverrideLanguages != null)
                    {
                        var count = 0;
                        foreach (var lang in preferredOrOverrideLanguages)
                        {
                            // Keys are langs[0], langs[1] and so on, in preference order, so
                            // support logs show which languages were tried.
                            ex.Data.Add(string.Format("langs[{0}]", count), lang ?? "null");
                            count += 1;
                        }
                    }

                    Logging.Error(ex.Message, ex);
                }
                else
                {
                    string idlist = "";
                    foreach (var contentIdToLoad in contentIds)
                    {
                        // Ids are tried in the order the lookup returns them and the first
                        // document found wins, so earlier preferred locales take priority.
                        T doc = await repo.GetAsync<T>(contentIdToLoad);
                        if (doc != null)
                        {
                            return doc;
                        }
                        // Collects ids that were listed but not present locally, e.g. "a", "b"
                        // after trimming.
                        idlist = idlist + "\"" + contentIdToLoad + "\", ";
                    }
                    idlist = idlist.TrimEnd(' ', ',');
                    Logging.Warn("No content available for ids found in content master lookup: " + contentId, new Dictionary<string, object>() { { "ids", idlist } }, nameof(GetLocalizedDoc));
                }
            }
            catch (Exception e)
            {
                // This Add throws if the key already exists, which would escape the catch.
                e.Data.Add("offlineDoc", contentId);
                Logging.Error("Error getting localized doc in GetLocalizedDoc", e);
            }
            // Null means no document could be loaded for any candidate id, or an error was logged.
            return null;
        }

        #endregion
    }



    public static class DocstoreInternalStorageExtension
    {
        // JSON 
        public static async Task<T> ReadDocument<T>(this IInternalStorageService storage, string id) where T: DocBaseModel, new()
        {
            var asString = await storage.ReadASCIIAsync(id).ConfigureAwait(false);

            // A missing or blank file is treated as no document rather than a parse error.
            if (string.IsNullOrWhiteSpace(asString))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<T>(asString);
        }

        public static async Task WriteDocument<T> (this IInternalStorageService storage, T value) where T : DocBaseModel, new()
        {
            var asString = value.ToJSON();
            // The document id is the file name, so writing a document with the same id replaces
            // the earlier file.
            await storage.WriteASCIIAsync(value.Id, asString, LANBEREX.Common.Mobile.Core.Services.SystemService.FileWriteMode.REPLACE);
        }
    }
}
