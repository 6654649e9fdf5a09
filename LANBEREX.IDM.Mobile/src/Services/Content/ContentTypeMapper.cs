using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.SharedResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Content
{

    /// <summary>
    /// A service to create and maintain data for the different ContentTypes. Maps all known ContentType identifiers
    /// (in the form of ContentTypes) to ContentTypeInfo objects. 
    /// </summary>
    public class ContentTypeMapper : IContentTypeMapper
    {
        #region Public Members

        /// <summary>
        /// The repo
        /// </summary>
        protected IRepositoryService repo;
        
        /// <summary>
        /// The error handler
        /// </summary>
        protected SystemService.IErrorHandler errorHandler;
        
        /// <summary>
        /// The localize
        /// </summary>
        protected ILocalize localize;

        /// <summary>
        /// The content service
        /// </summary>
        protected IContentService contentService;

        /// <summary>
        /// The content type infos
        /// </summary>
        protected Dictionary<string, ContentTypeInfo> contentTypeInfos = new Dictionary<string, ContentTypeInfo>();

        /// <summary>
        /// The content flavorm ap
        /// </summary>
        protected Dictionary<string, string> contentFlavorMap = new Dictionary<string, string>();

        /// <summary>
        /// An internal lock object for the initialize locking 
        /// </summary>
        object initializeLock = new object();

        /// <summary>
        /// Default constructor. 
        /// </summary>
        protected ContentTypeMapper()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeMapper" /> class.
        /// </summary>
        /// <param name="repositoryservice">The repositoryservice.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="localize">Localization interface.</param>
        /// <param name="contentService">The content service.</param>
        public ContentTypeMapper(IRepositoryService repositoryservice, SystemService.IErrorHandler errorHandler, ILocalize localize, IContentService contentService)
        {
            repo = repositoryservice;

            this.errorHandler = errorHandler;
            this.localize = localize;
            this.contentService = contentService;

            // The constructor loads the embedded defaults synchronously, so type lookups work as
            // soon as the object is built. OnRepoChanged is not subscribed in the code shown.
            Initialize();
        }
        #endregion

        #region Initializer Code

        /// <summary>
        /// Called when [Repo changed] Compares the event to the documentids we say we are caching and makes updates
        /// if needed to this object's cached data.
        /// </summary>
        protected virtual async void OnRepoChanged(object sender, RepoChangedEventArgs e)
        {
            if (e?.Changes == null)
            {
                return;
            }

            // Only changes to ContentTypeInfo documents trigger a reload. Any other repository
            // change leaves the cached mappings untouched.
            if (e.Changes.Any(change => ContentTypeInfo.IsContentTypeInfoId(change.DocumentId)))
            {
                // The reload runs on a worker thread so the event handler returns quickly. Because
                // this is async void, an exception thrown by Initialize is not observed by the
                // caller.
                await Task.Run(() => {
                    Initialize();
                });
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            //make sure only one thread can create at a time.
            lock (initializeLock) {
                // The lock serialises whole rebuilds only. Readers such as GetTypeInfo do not take
                // it, so they can run while the dictionaries are being written.
                List<ContentTypeInfo> defaultInfoList = GetDefaultContentTypeInfo();

                AddInfoList(defaultInfoList);
            }
        }

        /// <summary>
        /// load the embedded resources for all standard content mappings 
        /// </summary>
        /// <returns>A list of ContentTypeInfo objects corresponding to the types defined in ContentTypes.AllAppContentTypes</returns>
        protected List<ContentTypeInfo> GetDefaultContentTypeInfo()
        {
            List<ContentTypeInfo> rVal = new List<ContentTypeInfo>();
            try {
                // A type that already has an entry is skipped. An entry added earlier, for example
                // from docstore, is never replaced by the embedded resource.
                foreach (string contentType in ContentTypes.AllAppContentTypes)
                {
                    //don't override docstore embedded types
                    if (!contentTypeInfos.ContainsKey(contentType))
                    {
                        try {
                            // The resource name comes from ContentTypeInfo.CreateId. A missing or
                            // unparsable resource is logged and that type is skipped, so the
                            // remaining types still load.
                            var data = EmbeddedResourceReader.Read(ContentTypeInfo.CreateId(contentType), null);
                            ContentTypeInfo s = JsonConvert.DeserializeObject<ContentTypeInfo>(data);
                            // A resource that deserializes to null is still added here.
                            // AddInfoList filters it out later.
                            rVal.Add(s);
                        } catch (Exception ex) {
                            errorHandler.LogError(this, $"Unable to load content info for type {contentType}", ex, null);
                        }
                    }
                }
            } catch (Exception ex) {

                errorHandler?.LogError(this, "Error parsing offline ContenTypeInfo", ex);
            }

            return rVal;
        }

        /// <summary>
        /// Adds ContentTypeInfo objects provided to the mapping 
        /// </summary>
        /// <param name="infos">Infoss.</param>
        protected void AddInfoList(IEnumerable<ContentTypeInfo> infos)
        {
            if (infos != null) { 
                try {
                    if (contentTypeInfos == null)
                    {
                        contentTypeInfos = new Dictionary<string, ContentTypeInfo>();
                    }

                    foreach (ContentTypeInfo cti in infos)
                    {
                        if (cti != null && cti.Type != null)
                        {
                            // The last info for a given Type wins. Re-adding the same list is
                            // idempotent.
                            contentTypeInfos[cti.Type] = cti;

                            if (cti.Flavor != null)
                            {
                                if (contentFlavorMap == null)
                                {
                                    contentFlavorMap = new Dictionary<string, string>();
                                }
                                // Each flavour maps to a single type, and the last one added wins.
                                // For example, if Guide and Step both have flavour INTERVENTION
                                // and Step comes later, INTERVENTION maps to Step.
                                contentFlavorMap[cti.Flavor] = cti.Type;
                            }
                        }
                    }
                } catch (Exception ex)
                {
                    // Data.Add throws if the key already exists. This handler assumes the
                    // exception has not already been tagged with these keys.
                    ex.Data.Add("message", "Error in AddInfoList");
                    ex.Data.Add("contentTypeInfos", contentTypeInfos?.ToString() ?? "null");
                    ex.Data.Add("contentFlavorMap", contentFlavorMap?.ToString() ?? "null");
                    ex.Data.Add("infos", infos?.ToString() ?? "null");

                    Logger.Error(ex);
                }
            }
        }
        #endregion

        #region IContentTypeMaparer implementation

        /// <summary>
        /// Gets the type of the content information for flavor. Call this with a ContentType string that a piece of 
        /// content is and the result will return all ContentTypeInfos that support that content including any nested
        /// content found within. 
        /// 
        /// Consider this private function:
        ///
        /// <![CDATA[
        /// private IEnumerable<ContentTypeInfo> GetContentTypeInfoForFlavor(string contentFlavor)
        /// {
        ///     return contentTypeInfos?.Where(kvp => kvp.Value.Flavor == contentFlavor).Select(kvp => kvp.Value);
        /// }
        /// ]]>
        /// 
        /// This would work if all objects were top level so you could map ContentType FUSION and get all ContentTypeInfo
        /// objects that return contentFlavor == FUSION.  However, consider the real life Intervention configuration:
        /// 
        /// Article
        /// ...GuideRoute
        /// ......Guide
        /// .........Step
        /// 
        /// For this scenario, there will be a ContentTypeInfo generated for each ContentType and 3 of them will return 
        /// "INTERVENTION" as Flavor; Guide, GuideRoute and Step.  But only one of them, GuideRoute, is Top Level and would
        /// be returned by the example implementation above. This function uses recursion to examine nested content of each
        /// ContentTypeInfo and determine if it's the right flavor or if one of it's nested types is.  In the above scenario
        /// asking for flavor Guide would return the ContentTypeInfos for all 3 ContentTypes, Guide, GuideRoute, and Step.
        /// </summary>
        /// <returns>The type of the content information for flavor.</returns>
        /// <param name="contentFlavor">Content flavor.</param>
        public IEnumerable<ContentTypeInfo> GetContentTypeInfoForFlavor(string contentFlavor)
        {
            if (contentTypeInfos != null) {
                // This ordering dereferences SelectorInfo, so an info without SelectorInfo throws
                // here. Because the LINQ chain is deferred, that exception appears when the caller
                // enumerates, not when this method returns.
                return contentTypeInfos.Where(kvp => IsTypeOrNestedTypesOfFlavor(kvp.Value, contentFlavor)).Select(kvp => kvp.Value).OrderByDescending((cti) => cti.SelectorInfo.Priority);
            }

            return new List<ContentTypeInfo>();
        }

        /// <summary>
        /// Determines if there are nested ContentTypes of the found flavor in this content type information
        /// </summary>
        /// <returns><c>true</c> if is type or nested types of flavor the specified info content flavor; otherwise, <c>false</c>.</returns>
        /// <param name="info">Info.</param>
        /// <param name="contentFlavor">Content flavor.</param>
        private bool IsTypeOrNestedTypesOfFlavor(ContentTypeInfo info, string contentFlavor)
        {
            if (info == null) {
                return false;
            }

            //check this flavor
            if (string.Equals(info.Flavor, contentFlavor)) {
                return true;
            }

            //any nested content or none?
            if (info.NestedContentTypes == null || info.NestedContentTypes.Count < 1) {
                // A null flavour is matched only when contentFlavor is also null, and that check
                // happens in the step before this one.
                return false;
            }

            //recurse through the all of the nested types and see if it has any of this flavor nested
            foreach (string nestedContentType in info.NestedContentTypes) {

                // A nested type with no registered info gives null, which counts as "not this
                // flavour". A nested-type cycle, where A contains B and B contains A with neither
                // matching, would recurse without end.
                ContentTypeInfo cti = GetTypeInfo(nestedContentType);

                if (IsTypeOrNestedTypesOfFlavor(cti, contentFlavor)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the type information for a specific content type
        /// </summary>
        /// <returns>The type information.</returns>
        /// <param name="contentType">Content type.</param>
        public ContentTypeInfo GetTypeInfo(string contentType)
        {
            ContentTypeInfo rVal = null;

            if (contentTypeInfos != null && !string.IsNullOrEmpty(contentType)) {
                contentTypeInfos.TryGetValue(contentType, out rVal);
            }

            return rVal;
        }
        
        /// <summary>
        /// Gets the flavor of the content type
        /// </summary>
        /// <returns>The content type flavor.</returns>
        /// <param name="contentType">Content type.</param>
        public string GetFlavor(string contentType)
        {
            return GetTypeInfo(contentType)?.Flavor;
        }

        /// <summary>
        /// Gets the title of the content type
        /// </summary>
        /// <returns>The content type title.</returns>
        /// <param name="contentTypeInfo">Content type.</param>
        public string GetContentTypeTitle(ContentTypeInfo contentTypeInfo)
        {
            var contentLanguageList = contentService.GetContentLanguageList();
            return contentTypeInfo?.GetTitle(contentLanguageList);
        }

        /// <summary>
        /// Gets the icon name of the content type, or a default icon if none is set.
        /// </summary>
        /// <returns>The content type icon.</returns>
        /// <param name="contentTypeInfo">Content type.</param>
        public string GetContentTypeIcon(ContentTypeInfo contentTypeInfo)
        {
            // A null contentTypeInfo throws here, whereas the title and description getters return
            // null instead.
            if (String.IsNullOrEmpty(contentTypeInfo.DefaultIcon)) {
                return "icon_guide";
            }

            return contentTypeInfo.DefaultIcon;
        }

        /// <summary>
        /// Gets the description of the content type
        /// </summary>
        /// <returns>The content type description.</returns>
        /// <param name="contentTypeInfo">Content type.</param>
        public string GetContentTypeDescription(ContentTypeInfo contentTypeInfo)
        {
            var contentLanguageList = contentService.GetContentLanguageList();
            return contentTypeInfo?.GetDescription(contentLanguageList);
        }
        #endregion
    }
}
