using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Docstore.Mobile;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Gets ContentMaster elements by Id
    /// </summary>
    public class MasterContentIdLookupService : ServiceBase, IMasterContentIdLookupService
    {
        /// <summary>
        /// The cached master lookup document. This is public so the ContentService can use it to create querys that can
        /// be resolved on the lokkDocs instead of loading the content and querying it in code.
        /// </summary>
        protected ContentMasterLookup cachedMasterLookupDoc;

        /// <summary>
        /// Content change listener
        /// </summary>
        private readonly RepoChangeListenerToken _changedListener;

        /// <summary>
        /// The docstore manager, used to check if we've synced content or what
        /// </summary>
        private IDocstoreManager _docstoreManager;

        /// <summary>
        /// Property accessor to make it easier to use.
        /// </summary>
        /// <value>The docstore manager.</value>
        private IDocstoreManager DocstoreManager
        {
            get
            {
                // The manager is resolved lazily on first use, so it need not be registered when
                // this service is constructed.
                return _docstoreManager ?? (_docstoreManager = IoCRegistry.Locate<IDocstoreManager>());
            }
        }

        /// <summary>
        /// Initializes a new instance, pulls the master lookup document and listens for changes to it.
        /// </summary>
        public MasterContentIdLookupService()
        {
            Initialize();

            // The listener token is kept in a field so the subscription stays tied to this
            // instance's lifetime.
            _changedListener = Repo.AddDocumentChangeListener<ContentMasterLookup>(null, ContentMasterLookupChanged);
        }

        /// <summary>
        /// Content master lookup changed. Call initialize again to pull the master doc and put the new one into the cache
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ContentMasterLookupChanged(object sender, RepoQueryChangedEventArgs<ContentMasterLookup> e)
        {
            PullMasterLookup();   
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        protected void Initialize()
        {
            PullMasterLookup();
        }

        /// <summary>
        /// Determines whether the content master lookup doc loaded is present
        /// </summary>
        /// <returns><c>true</c> if documents are present; otherwise, <c>false</c>.</returns>
        public bool HasMasterDoc()
        {
            //sometimes we change flavors before the master has finished pulling / caching the docs
            if (cachedMasterLookupDoc == null)
            {
                PullMasterLookup();
            }
            return cachedMasterLookupDoc != null;
        }

        /// <summary>
        /// Pulls the cached master document or null away from repo. 
        /// </summary>
        protected void PullMasterLookup()
        {
            var allMasters = Repo.GetAllDocumentsOfType<ContentMasterLookup>();
            // Only the first lookup document is used. If none exist, the cache becomes null rather
            // than keeping a stale copy.
            cachedMasterLookupDoc = allMasters?.FirstOrDefault();
        }

        /// <summary>
        /// Gets the content identifiers for preferred locales. This is so much easier than doing the whole
        /// Content.al thing.
        /// </summary>
        /// <returns>The content identifiers for preferred locales.</returns>
        /// <param name="cultures">Cultures.</param>
        /// <param name="contentId">Content identifier.</param>
        public List<string> GetContentIdsForPreferredLocales(IEnumerable<string> cultures, string contentId)
        {
            //make sure we have data
            if (!errorHandler.Assert(cultures != null, "Culture list cannot be null in GetContent lookup")) {
                // This returns an empty list when cultures is null. The case below returns null
                // instead, so callers must handle both.
                return new List<string>();
            }

            if (cachedMasterLookupDoc == null) {
                PullMasterLookup();

                if (cachedMasterLookupDoc == null) {

                    //If we have never synced content then don't worry about not having the master doc. 
                    if (!DocstoreManager.SlimSyncEnd.HasValue)
                    {
                        // Before the first slim sync has ended, a missing master document is
                        // expected, so the method returns null instead of throwing.
                        return null;
                    }

                    throw new System.NullReferenceException("MasterLookupDoc has not been initialized");
                }
            }

            List<string> contentIds = new List<string>();
            // This assumes LookupId returns a non-null dictionary. Its keys are culture names and
            // its values are content ids.
            Dictionary<string, string> lookups = cachedMasterLookupDoc.LookupId(contentId);

            // The results follow the order of cultures, so the caller's preference order is
            // preserved. For example, cultures {de-DE, en-US} with lookups {en-US: 7, de-DE: 3}
            // give [3, 7].
            foreach (string culture in cultures) {
                if (lookups.ContainsKey(culture)) {
                    contentIds.Add(lookups[culture]);
                }
            }

            if (contentIds.Count == 0) {
                Logging.Warn($"Could not find localized content for ID: {contentId} for prefered locale");
            }

            return contentIds;
        }

        /// <summary>
        /// Determines whether there are any related content ids for a content Id. Will return true even if the list of 
        /// Ids found do not match requirements for culture or content flavor - but at least we should have some kind of 
        /// related content.
        /// </summary>
        /// <returns><c>true</c> if any content identifiers available the specified contentId; otherwise, <c>false</c>.</returns>
        public bool AnyContentIdsAvailable(string contentId)
        {
            // Unlike GetContentIdsForPreferredLocales, this never pulls or throws. It returns
            // false while the cache is still empty.
            return cachedMasterLookupDoc?.LookupId(contentId)?.Any() == true;
        }
    }
}
