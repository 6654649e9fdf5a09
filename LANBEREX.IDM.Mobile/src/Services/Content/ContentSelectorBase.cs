using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public abstract class ContentSelectorBase<TDisplay, TState>
            : ServiceBase,
              IContentSelectorBase
        where TDisplay : IDisplayedContent, new()
        where TState : SelectorQueueState<TDisplay>, new()
    {
        private readonly ITimeProvider timeProvider;
        private readonly IRepositoryService repo;
        private readonly ILocalize localize;
        private readonly IInternalStorageService storageService;
        private readonly IMasterContentIdLookupService idLookupService;
        private readonly IContentService contentService;
        protected readonly IContentTypeMapper mapper;
        protected RepoChangeListenerToken _cachedContentChangeListener;

        public virtual string Flavor => throw new NotImplementedException("Must override Flavor property");

        protected virtual string StateId => GetType().ToString() + ".State";

        public TState State { get; protected set; }

        public ContentSelectorBase(IContentTypeMapper mapper,
            IRepositoryService repo, ILocalize localize,
            ITimeProvider timeProvider,
            IErrorHandler errorHandler, IInternalStorageService storageService,
            IMasterContentIdLookupService idLookupService,
            IContentService contentService)
            : base(errorHandler)
        {
            this.timeProvider = timeProvider;
            this.repo = repo;
            this.localize = localize;
            this.storageService = storageService;
            this.idLookupService = idLookupService;
            this.mapper = mapper;
            this.contentService = contentService;
        }

        /// <summary>
        /// Loads State from the internal storage service
        /// </summary>
        protected async Task LoadState()
        {
            // State is read from storage only once per instance. Later calls keep the in-memory
            // copy, and a failed or missing read falls back to an empty TState.
            if (State == null)
            {
                try
                {
                    var json = await storageService.ReadASCIIAsync(StateId);
                    if (json != null)
                    {
                        State = JsonConvert.DeserializeObject<TState>(json);
                    }
                }
                catch (Exception ex)
                {
                    LogError($"Cannot load ContentSelecterServiceState", ex);
                }
            }

            if (State == null)
            {
                State = new TState();
            }
        }

        /// <summary>
        /// Saves State to the internal storage service
        /// </summary>
        protected async Task SaveState()
        {
            try
            {
                // A null State is saved as an empty TState so the stored file always holds a valid
                // object. Write failures are only logged.
                var state = State ?? new TState();
                var json = JsonConvert.SerializeObject(state);
                await storageService.WriteASCIIAsync(StateId, json, FileWriteMode.REPLACE);
            }
            catch (Exception ex)
            {
                LogError($"Cannot save state for {GetType().ToString()}", ex);
            }
        }

        /// <summary>
        /// Clears the Queue, and returns a boolean if State has changed
        /// </summary>
        protected bool ClearQueueUnsafe()
        {
            //Update our State
            if (State != null && !State.IsQueueCleared())
            {
                State.ClearQueue();
                return true;
            }
            return false;
        }

        public async Task ClearQueue()
        {
            await Lock();
            try
            {
                await LoadState();
                ClearQueueUnsafe();
                await SaveState();
            }
            catch (Exception ex)
            {
                LogError($"Error refreshing Queue", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Resets the state, causing the next "get queue" to decide all new content
        /// </summary>
        public async Task ResetState()
        {
            await Lock();
            try
            {
                await LoadState();
                if (State != null)
                {
                    // Clearing to default and saving writes an empty TState. Reloading then makes
                    // State a fresh instance.
                    State = default;
                    await SaveState();
                    await LoadState();
                }
            }
            catch (Exception e)
            {
                LogError($"Error refreshing Queue", e);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Updates the change item.
        /// Could be used if a know the ID of a document
        /// that has changed, but don't have the actual
        /// repo change object ie sync adapter
        /// </summary>
        /// <param name="documentId">Document identifier.</param>
        public async Task<bool> UpdateChangedItem(string documentId)
        {
            //No content pool, or cached content, we can't possibly need to do any update
            if (State?.GetCachedContent() == null)
            {
                return false;
            }

            await Lock();
            try
            {
                //Find it in the cache
                int index = State.GetCachedContent()
                                 .FindIndex((i) =>
                                 {
                                     return
                                     documentId.Contains(i.ContentItem?.ContentId);
                                 });

                //bail out if we didn't find it, or the index is otherwise out of range
                if (index < 0 || index > State.CachedContentCount)
                {
                    return false;
                }

                //Grab a reference to it
                TDisplay oldDisplay = State
                                        .GetCachedContent()
                                        .ElementAt(index);

                if (IsEqualToDefault(oldDisplay))
                    return false;

                var info = mapper.GetTypeInfo(oldDisplay.ContentItem.ContentType);

                var newDisplay = await CreateDisplayedContent(oldDisplay.ContentItem, info);

                //The item was removed!
                if (IsEqualToDefault(newDisplay))
                {
                    ClearQueueUnsafe();
                }
                else
                {
                    //The underlying content has not changed
                    var hasChanged = HasContentChanged(oldDisplay, newDisplay);

                    if (!hasChanged)
                        return false;


                    //Replace the old content with the new content
                    State.SetCachedContent(index, newDisplay);
                }

                //Save our changes
                await SaveState();
                //Check!
                return true;
            }
            catch (Exception ex)
            {
                LogError($"Error updating changed item {documentId.ToString()}", ex);
                //Clear our queue
                ClearQueueUnsafe();
                //Save our changes
                await SaveState();
                //Check!
                return true;
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task<bool> UpdateChangedItem(RepoChange change)
        {
            //No content pool, or cached content, we can't possibly need to do any update
            if (State?.GetCachedContent() == null)
            {
                return false;
            }

            await Lock();
            try
            {
                //Find it in the cache
                int index = State.GetCachedContent()
                                 .FindIndex((i) =>
                                 {
                                     return
                                     change.DocumentId.Contains(i.ContentItem?.ContentId);
                                 });

                //bail out if we didn't find it, or the index is otherwise out of range
                if (index < 0 || index > State.CachedContentCount)
                {
                    return false;
                }

                //Grab a reference to it
                TDisplay oldDisplay = State
                                        .GetCachedContent()
                                        .ElementAt(index);

                if (IsEqualToDefault(oldDisplay))
                    return false;

                var info = mapper.GetTypeInfo(oldDisplay.ContentItem.ContentType);

                var newDisplay = await CreateDisplayedContent(oldDisplay.ContentItem, info);

                //The item was removed!
                if (IsEqualToDefault(newDisplay))
                {
                    ClearQueueUnsafe();
                }
                else
                {
                    //The underlying content has not changed
                    var hasChanged = HasContentChanged(oldDisplay, newDisplay);

                    if (!hasChanged)
                        return false;


                    //Replace the old content with the new content
                    State.SetCachedContent(index, newDisplay);
                }

                //Save our changes
                await SaveState();
                //Check!
                return true;
            }
            catch (Exception ex)
            {
                LogError($"Error updating changed item {change.ToString()}", ex);
                //Clear our queue
                ClearQueueUnsafe();
                //Save our changes
                await SaveState();
                //Check!
                return true;
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Determines whether this instance has content changed the specified oldContent newContent.
        /// </summary>
        /// <returns><c>true</c> if this instance has content changed the specified oldContent newContent; otherwise, <c>false</c>.</returns>
        /// <param name="oldContent">Old content.</param>
        /// <param name="newContent">New content.</param>
        protected virtual bool HasContentChanged(TDisplay oldContent, TDisplay newContent)
        {
            //Is this a new display (default)
            if (IsEqualToDefault(oldContent))
            {
                return !IsEqualToDefault(newContent);
            }
            else
            {
                return !oldContent.Equals(newContent);
            }
        }

        /// <summary>
        /// Gets distinct cached content of a certain type
        /// </summary>
        /// <returns>The distinct cached content.</returns>
        /// <param name="type">Type.</param>
        protected virtual List<TDisplay> GetDistinctCachedContent(string type)
        {
            //Do we have content cached
            if (State?.HasCachedContent != true)
            {
                return null;
            }

            return State.GetCachedContent()
                        .Where((d) => d.ContentItem.ContentType?.Equals(type) ?? false)
                        .Distinct(new DistinctDisplayId())
                        .ToList();
        }

        protected class DistinctDisplayId : IEqualityComparer<TDisplay>
        {
            public bool Equals(TDisplay x, TDisplay y)
            {
                if (object.ReferenceEquals(x, y))
                {
                    return true;
                }

                var xContentId = x?.Id;
                var yContentId = y?.Id;

                // Display items are equal when their Id matches, and two null items count as
                // equal. GetHashCode throws for a null item or a null Id.
                return xContentId == yContentId;
            }

            public int GetHashCode(TDisplay obj)
            {
                return obj.Id.GetHashCode();
            }
        }

        private class DistinctPoolItemComparer : IEqualityComparer<ContentItem>
        {
            public bool Equals(ContentItem x, ContentItem y)
            {
                if (x == null && y != null ||
                    x != null && y == null)
                {
                    return false;
                }

                // Pool items are matched by ContentId, but GetHashCode uses the object hash.
                // Distinct can only merge equal ContentIds that also share that hash.
                return x.ContentId == y.ContentId;
            }

            public int GetHashCode(ContentItem obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                return obj.GetHashCode();
            }
        }

        public virtual async Task OnPoolLoaded(ContentPool pool, ContentPool offlinePool, ContentItemLog log)
        {
            SelectionData queueArgs = new SelectionData
            {
                Pool = pool,
                OfflinePool = offlinePool,
                TypeInfo = null,
                Log = log
            };

            var typesToPreload = GetContentTypeInfoList();
            if (typesToPreload?.Any() != true)
                return;

            foreach (var type in typesToPreload)
            {
                // Only topicPlan items are preloaded. Here queueArgs has no TimeOfRequest, so the
                // date checks compare against the default DateTimeOffset.
                if (type?.Type != "topicPlan")
                {
                    //we don't want to preload all of these items
                    continue;
                }

                //Get all of our content items that match the requested type
                //that can be shown, that is, their start and end dates are valid
                var items = pool.GetAllOfType(type.Type).Distinct(new DistinctPoolItemComparer());
                var contentItems = items?.ToList();


                if (contentItems == null || contentItems.Count < 1)
                {
                    continue;
                }


                var timeToHideAfterView = type.SelectorInfo.HideDuration;
                foreach (var item in contentItems)
                {
                    if (!CanShowContent(queueArgs, item, timeToHideAfterView))
                    {
                        continue;
                    }
                    await contentService.PreloadContent(item.ContentId).ConfigureAwait(false);
                }
            }
        }

        protected List<ContentItem> FlattenPool(ContentPool pool)
        {
            if (pool?.Pool == null)
            {
                return null;
            }

            var flatList = new List<ContentItem>();

            // Null entries are skipped. Inner items are added recursively right after their
            // parent, depth first.
            foreach (var i in pool.Pool)
            {
                if (i == null)
                {
                    continue;
                }
                flatList.Add(i);
                if (i.HasInnerContent())
                {
                    var innerPool = new ContentPool
                    {
                        Pool = i.GetInnerItems()
                    };
                    var innerList = FlattenPool(innerPool);
                    if (innerList != null && innerList.Count > 0)
                    {
                        flatList.AddRange(innerList);
                    }
                }
            }

            return flatList;
        }

        /// <summary>
        /// An item is shown only if it has a ContentId, its StartDate is at or before the request
        /// time, and its Expiration is after it. The user's launch count must also have reached
        /// StartLaunchCount, where missing stats count as 0. With StartLaunchCount 5 and
        /// LaunchCount 3, the item is hidden.
        /// </summary>
        protected virtual bool CanShowContent(SelectionData selectionData, ContentItem contentItem, TimeSpan? timeToHideAfterView)
        {
            //Validate content id and dates are valid
            if (contentItem?.ContentId == null ||
                (contentItem.StartDate != null && contentItem.StartDate > selectionData.TimeOfRequest) ||
                (contentItem.Expiration != null && contentItem.Expiration <= selectionData.TimeOfRequest))
            {
                return false;
            }

            // check if max launch count is enabled and has been met,
            // and don't add the content to the queue if it has
            var launchCount = selectionData?.Stats?.LaunchCount ?? 0;

            if (contentItem.StartLaunchCount != null &&
                contentItem.StartLaunchCount > launchCount)
            {
                return false;
            }

            //Check if the content has been viewed recently, we don't want to show it
            if (timeToHideAfterView != null && timeToHideAfterView?.TotalSeconds > 0)
            {
                var recentlyViewedTimestamp = selectionData.Log?.LastViewedTimestamp(contentItem.ContentId);
                if (recentlyViewedTimestamp != null &&
                    selectionData.TimeOfRequest - recentlyViewedTimestamp.Value < timeToHideAfterView)
                {
                    return false;
                }
            }

            //We can show it
            return true;
        }

        /// <summary>
        /// Assuming that a content pool containing a bunch of content items has already
        /// been provided (pool), look through it and return a list of all those items that
        /// are valid and of the specified type.
        /// </summary>
        /// <returns>The all available content.</returns>
        /// <param name="selectionData">Selection data.</param>
        /// <param name="timeToHideAfterView">Time to hide after view.</param>
        private async Task<List<TDisplay>> GetAllAvailableContent(SelectionData selectionData, TimeSpan? timeToHideAfterView)
        {
            var items = new List<TDisplay>();

            //We have no pool to choose from, this doesn't appear to be a content type
            //to display, bail out early.
            if (selectionData.Pool == null ||
                selectionData.TypeInfo?.Flavor != Flavor)
            {
                return items;
            }

            //Get all of our content items that match the requested type
            //that can be shown, that is, their start and end dates are valid
            string type = selectionData.TypeInfo.Type;
            var availableItems = selectionData.Pool.GetAllOfType(type).Distinct(new DistinctPoolItemComparer());
            var contentItems = availableItems?.ToList();


            if (contentItems == null ||
                contentItems.Count < 1)
            {
                return items;
            }


            foreach (var item in contentItems)
            {
                if (!CanShowContent(selectionData, item, timeToHideAfterView))
                {
                    continue;
                }

                //Create the displayable content model
                var newContent = await CreateDisplayedContent(item, selectionData.TypeInfo);

                if (item.HasInnerContent())
                {
                    var innerItems = item.GetInnerItems();
                    if (innerItems != null)
                    {
                        // The inner pool holds only this item's inner items, so nested selection
                        // never sees top-level items of the same type.
                        var innerPool = new ContentPool(selectionData.User.Id);
                        innerPool.Pool = innerItems;

                        var nestedContentList = new List<TDisplay>();

                        //Add nested content we want to show
                        foreach (var nestedType in selectionData.TypeInfo.NestedContentTypes)
                        {
                            var nestedTypeInfo = mapper.GetTypeInfo(nestedType);
                            // Nested types belonging to another flavor are skipped. The nested
                            // call then filters the inner pool with the nested type's own hide
                            // duration.
                            if (nestedTypeInfo == null || !string.Equals(selectionData.Flavor, nestedTypeInfo.Flavor))
                                continue;

                            // Create a temp selection data with an updated pool
                            var nestedSelectionData = new SelectionData(selectionData)
                            {
                                TypeInfo = nestedTypeInfo,
                                Pool = innerPool
                            };

                            //Grab newly added nested content
                            var nestedQueue = await GetAllAvailableContent(nestedSelectionData, nestedTypeInfo.SelectorInfo?.HideDuration);
                            if (nestedQueue != null && nestedQueue.Any())
                            {
                                // Remove any invalid items from the nested queue
                                nestedQueue.RemoveAll(obj => IsEqualToDefault(obj));
                                nestedContentList.AddRange(nestedQueue);
                            }
                        }

                        if (nestedContentList.Any())
                        {
                            if (IsEqualToDefault(newContent))
                            {
                                newContent = new TDisplay
                                {
                                    ContentItem = item,
                                    TypeInfo = selectionData.TypeInfo,
                                    Id = item?.ContentId,
                                    CanBeDisplayed = false
                                };
                            }

                            // Set the nested content
                            newContent.SetNestedContent(nestedContentList.ConvertAll((x) => (IDisplayedContent)x));
                        }
                    }
                }

                //Add the item to the queue
                if (!IsEqualToDefault(newContent))
                {
                    items.Add(newContent);
                }
            }

            return items;
        }

        /// <summary>
        /// Load an InfoDocument of the specified type from the document cache.
        /// <para>Userful when choosing a Selector option, and you want to load further data</para>
        /// </summary>
        /// <returns>The content document.</returns>
        /// <param name="contentId">Content identifier.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        protected Task<T> LoadContentDocument<T>(string contentId) where T : ContentDocument, new()
        {
            return contentService.FindContentById<T>(contentId);
        }

        /// <summary>
        /// Creates the displayed content.
        /// </summary>
        /// <returns>The displayed content.</returns>
        /// <param name="item">Content item</param>
        /// <param name="contentTypeInfo">Content type information</param>
        protected virtual async Task<TDisplay> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
        {
            throw new NotImplementedException("GetContent not implemented");
        }

        protected int CountItemsRecursively(IEnumerable<TDisplay> source, string contentType)
        {
            if (source == null)
            {
                return 0;
            }

            int count = 0;
            foreach (var content in source)
            {
                // Counts matching items at every nesting depth. Nested content must actually be
                // TDisplay, or the Cast throws.
                if (content.ContentItem?.ContentType == contentType)
                {
                    count++;
                }
                if (content.HasNestedContent())
                {
                    var nestedContent = content.GetNestedContent().Cast<TDisplay>();
                    count += CountItemsRecursively(nestedContent, contentType);
                }
            }
            return count;
        }

        protected virtual async Task<List<TDisplay>> SelectContent(SelectionData selectionData,
            List<TDisplay> currentQueue,
            List<TDisplay> availableItems,
            ContentItem topicPlan)
        {
            throw new NotImplementedException("SelectContent not implemented");
        }

        /// <summary>
        /// Helper method that will split further nested content into its own queue.
        /// Probably useful for PolarizingMessage and ... others
        /// </summary>
        /// <returns>The nested content.</returns>
        /// <param name="selectionData">Selection data</param>
        /// <param name="currentQueue">Current queue</param>
        /// <param name="availableItems">Available items</param>
        /// <param name="topicPlan">Optional topic plan</param>
        protected async Task<List<TDisplay>> SelectNestedContent(SelectionData selectionData,
            List<TDisplay> currentQueue,
            List<TDisplay> availableItems,
            ContentItem topicPlan)
        {
            var typeInfo = selectionData.TypeInfo;
            // We only want to continue if your nestedContent types are not empty
            // this is for when we pass down our Polarizing Message options
            if (typeInfo.NestedContentTypes == null || typeInfo.NestedContentTypes.Count <= 0)
            {
                return null;
            }

            List<TDisplay> result = null;

            // First loop through our nested content types
            foreach (var nestedType in typeInfo.NestedContentTypes)
            {
                // we need the type info so we can properly create our new DisplayedContent items
                var nestedTypeInfo = mapper.GetTypeInfo(nestedType);
                if (nestedTypeInfo == null || !string.Equals(selectionData.Flavor, nestedTypeInfo.Flavor))
                {
                    continue;
                }

                // Now grab all items of the nested type, including its inner content
                var nestedQueue = availableItems
                    .Where((t) => t.ContentItem.ContentType == nestedTypeInfo.Type)
                    //Order from lowest to higest distance value available
                    .OrderBy(t => t.ContentItem.Distance)
                    .ToList();

                //We didn't find any available items of that type, bail out
                if (nestedQueue == null || !nestedQueue.Any())
                {
                    continue;
                }

                // create new Selection Data
                var innerSelectionData = new SelectionData(selectionData)
                {
                    TypeInfo = new ContentTypeInfo(nestedTypeInfo.Type)
                };

                // we want to make a copy so we don't have to worry about adding inner content it
                // it appears repeatedly at the bottom of the stack as well.
                innerSelectionData.TypeInfo.MergeContent(nestedTypeInfo);

                // Check whether we need to override our selection limit
                if (typeInfo.SelectorInfo.NestedContentSelectionLimit != 0)
                {
                    innerSelectionData.TypeInfo.SelectorInfo.SelectionLimit = typeInfo.SelectorInfo.NestedContentSelectionLimit;
                }

                var selectedContent = await SelectContent(innerSelectionData,
                                                          currentQueue,
                                                          nestedQueue,
                                                          null);
                //Were we able to find content to show?
                if (selectedContent?.Count > 0)
                {
                    //Lazy load out result
                    if (result == null)
                    {
                        result = new List<TDisplay>();
                    }

                    // Remove any invalid items from the nested queue
                    selectedContent.RemoveAll(obj => IsEqualToDefault(obj));

                    //Add our nested content onto the result set
                    result.AddRange(selectedContent);
                }
            }

            return result;
        }

        protected static bool IsEqualToDefault(TDisplay content)
        {
            return EqualityComparer<TDisplay>.Default.Equals(content, default);
        }

        protected virtual IEnumerable<ContentTypeInfo> GetContentTypeInfoList()
        {
            return mapper.GetContentTypeInfoForFlavor(Flavor);
        }

        public virtual async Task<List<TDisplay>> GetQueue(IdmUser user,
                                                           ContentItemLog log,
                                                           ContentPool pool,
                                                           ContentPool offlinePool,
                                                           DateTimeOffset timeOfRequest,
                                                           bool forceRefresh,
                                                           UserStats userStats)
        {
            await Lock();

            //The current flavor, int, lesson.
            var flavor = Flavor;

            var queue = new List<TDisplay>();
            bool saveState = false;
            ContentItem topicPlan = null;
            try
            {
                await LoadState();

                // A null type list returns an empty queue without saving. Because the finally
                // block still runs, LastReturnedContent may still be cleared.
                if (GetContentTypeInfoList() is var types && types == null)
                {
                    //Important to bail out if there is an error
                    LogError($"No types found for flavor {flavor}", null);
                    return queue;
                }

                var queueArgs = new SelectionData
                {
                    Flavor = flavor,
                    User = user,
                    Pool = pool,
                    OfflinePool = offlinePool,
                    TypeInfo = null,
                    Log = log,
                    Stats = userStats,
                    TimeOfRequest = timeOfRequest
                };

                var topicPlanInfo = types.FirstOrDefault(cti => cti.Type == "topicPlan");
                if (topicPlanInfo != null)
                {
                    queueArgs.TypeInfo = topicPlanInfo;
                    // Only the first top-level topicPlan that passes CanShowContent is used. This
                    // same item drives SelectContent and the sort order for this call.
                    topicPlan = pool?.Pool?.FirstOrDefault(ci => ci.ContentType == "topicPlan" && CanShowContent(queueArgs, ci, topicPlanInfo.SelectorInfo.HideDuration));
                }

                //Optimization, we are going to reuse our previous content instead of making a new one from scratch
                //Process each of the content types we're interested
                //Check if we have a refresh date
                foreach (var type in types)
                {
                    // True only when the type has a RefreshInterval, State has a LastUpdate and at
                    // least that many seconds have passed. For example, with an interval of 3600 s
                    // and a last update 4000 s before the request, this is true and the type is
                    // reselected.
                    var requestedRefresh = type.SelectorInfo.RefreshInterval != null &&
                                           State.LastUpdate != null &&
                                           (timeOfRequest - State.LastUpdate.Value).TotalSeconds >= type.SelectorInfo.RefreshInterval.Value.TotalSeconds;



                    //Verify we need a refresh
                    if (State?.HasCachedContent == true &&
                        !forceRefresh &&
                        (type.SelectorInfo.RefreshInterval == null ||
                         !requestedRefresh))
                    {
                        var distinct = GetDistinctCachedContent(type.Type);
                        if (distinct == null || !distinct.Any())
                            continue;

                        //Reuse this content
                        queue.AddRange(distinct);
                        continue;
                    }

                    //Reset Queue
                    queueArgs.TypeInfo = type;

                    //Get all (unique) elements of the content type we're interested in
                    var availableItems = pool != null ? await GetAllAvailableContent(queueArgs, type.SelectorInfo.HideDuration) : null;

                    //If the type was set to default to offline content and
                    //1) the cached queue is empty or 2) there is no available
                    //content then try to get offline content
                    if (type.SelectorInfo.DefaultToOfflineContent)
                    {
                        if (availableItems == null || availableItems.Count() == 0)
                        {
                            var offlineData = new SelectionData(queueArgs)
                            {
                                Pool = offlinePool
                            };
                            availableItems = await GetAllAvailableContent(offlineData, null);
                        }
                    }

                    // SelectContent receives the queue built so far, so a selector can take
                    // earlier types into account. Types are processed in the order the mapper
                    // returns them.
                    availableItems = await SelectContent(queueArgs, queue, availableItems, topicPlan);
                    if (availableItems != null && availableItems.Any())
                    {
                        queue.AddRange(availableItems);
                    }
                }


                //Update our State
                if (State != null)
                {
                    State.LastUpdate = timeOfRequest;
                    State.SetCachedContent(queue);
                    saveState = true;
                }
            }
            catch (Exception ex)
            {
                string message = $"Error getting queue in ContentSelectorBase";
                LogError(message, ex);
            }
            finally
            {
                //Issue - 941: If we couldn't get new content, then we don't want to lock up. Unlock our
                //last returned so it can try again.
                if (State != null && !IsEqualToDefault(State.LastReturnedContent))
                {
                    //Can we make a new queue?
                    if (queue == null || !queue.Any())
                    {
                        State.LastReturnedContent = default;
                        saveState = true;
                    }
                }

                if (saveState)
                {
                    await SaveState();
                }
                ReleaseLock();
            }

            //Flatten so that our base queue does not have nested content
            var flatQueue = FlattenDisplayList(queue);

            //Sort our final queue
            flatQueue = SortQueue(flatQueue, topicPlan);

            //Return our final queue result
            return flatQueue;
        }

        /// <summary>
        /// Setups the change listeners.
        /// </summary>
        /// <typeparam name="TDocListener">The 1st type parameter.</typeparam>
        protected virtual void SetupChangeListenersForCachedContent<TDocListener>()
            where TDocListener : DocBaseModel, new()
        {
            try
            {
                // The listener watches the display Ids of cached content. Nothing is registered
                // when the cache is empty, so the previous token is kept.
                var contentIds = State.GetCachedContent()?.Select((c) => c.Id)?.ToArray();

                if (contentIds == null ||
                    !contentIds.Any())
                {
                    return;
                }

                _cachedContentChangeListener = repo.AddDocumentChangeListener<TDocListener>(contentIds, CachedContentChanged<TDocListener>, false);
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to setup change listeners for cached content", ex);
            }
        }

        /// <summary>
        /// Occurs when cached content is changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void CachedContentChanged<TDocType>(object sender, RepoQueryChangedEventArgs<TDocType> e) where TDocType : DocBaseModel
        {
            // The handler is async void, so exceptions are not observed by the caller.
            // UpdateChangedItem takes the lock for each change, and the final SaveState runs
            // outside the lock.
            if (e == null || e.Results == null)
            {
                return;
            }

            foreach (var change in e.Results)
            {
                await UpdateChangedItem(change.Value.Id).ConfigureAwait(false);
            }

            await SaveState();
        }

        protected virtual List<TDisplay> FlattenDisplayList(List<TDisplay> list)
        {
            if (list == null)
            {
                return null;
            }

            if (!list.Any())
            {
                return list;
            }

            var flatList = new List<TDisplay>();
            foreach (var display in list)
            {
                // Nested content is read before SetNestedContent(null) clears it. Children are
                // still flattened when their parent is default or not displayable, and they follow
                // the parent in order.
                var nestedContent = display.GetNestedContent()?.Cast<TDisplay>()?.ToList();
                if (!IsEqualToDefault(display) && display.CanBeDisplayed)
                {
                    display.SetNestedContent(null);
                    flatList.Add(display);
                }

                var flattenedInner = FlattenDisplayList(nestedContent);
                if (flattenedInner?.Any() == true)
                {
                    flatList.AddRange(flattenedInner);
                }
            }

            return flatList;
        }

        protected virtual List<TDisplay> SortQueue(List<TDisplay> queue, ContentItem topicPlan)
        {
            if (queue == null || queue.Count <= 1)
            {
                return queue;
            }
            queue.Sort(new TopicPlanThenType(topicPlan));
            return queue;
        }

        protected class TopicPlanThenType : IComparer<TDisplay>
        {
            private ContentItem topicPlan;

            public TopicPlanThenType(ContentItem topicPlan)
            {
                this.topicPlan = topicPlan;
            }

            /// <summary>
            /// Default entries sort last. Items that are inner items of the topic plan come first.
            /// Then items with TypeInfo come before items without it, higher Priority comes first,
            /// and lower Distance comes first.
            /// </summary>
            public int Compare(TDisplay x, TDisplay y)
            {
                // If one is null and the other isn't, we use the non-null one as our selection
                if (IsEqualToDefault(x))
                {
                    if (IsEqualToDefault(y))
                    {
                        // Two default entries are compared by Id. For a reference type default
                        // this dereferences null.
                        return string.Compare(x.Id, y.Id, StringComparison.Ordinal);
                    }
                    return 1;
                }
                else if (IsEqualToDefault(y))
                {
                    return -1;
                }

                // now, we can compare the items against each other based on
                // certain criteria
                if (topicPlan is var tp && tp != null)
                {
                    var inners = tp.GetInnerItems();
                    if (inners != null)
                    {
                        bool xIsTopicPlanOption = inners.Any(ci => ci.ContentId == x?.ContentItem?.ContentId);
                        bool yIsTopicPlanOption = inners.Any(ci => ci.ContentId == y?.ContentItem?.ContentId);

                        if (xIsTopicPlanOption && !yIsTopicPlanOption)
                        {
                            return -1;
                        }
                        else if (!xIsTopicPlanOption && yIsTopicPlanOption)
                        {
                            return 1;
                        }
                    }
                }

                //If one is a bumper and the other isn't.
                if (x.TypeInfo == null && y.TypeInfo != null)
                {
                    return 1;
                }
                else if (x.TypeInfo != null && y.TypeInfo == null)
                {
                    return -1;
                }


                // Reached only when both have TypeInfo, because the mixed cases have already
                // returned.
                if (x.TypeInfo != null || y.TypeInfo != null)
                {
                    //Check priority, lowest to highest
                    if (x.TypeInfo.SelectorInfo.Priority > y.TypeInfo.SelectorInfo.Priority)
                    {
                        return -1;
                    }
                    else if (x.TypeInfo.SelectorInfo.Priority < y.TypeInfo.SelectorInfo.Priority)
                    {
                        return 1;
                    }
                }

                //Default to distance
                if (x.ContentItem.Distance < y.ContentItem.Distance)
                {
                    return -1;
                }
                else if (x.ContentItem.Distance > y.ContentItem.Distance)
                {
                    return 1;
                }

                return 0;
            }
        }

        protected class TypeThenTopicPlan : IComparer<TDisplay>
        {
            private ContentItem topicPlan;

            public TypeThenTopicPlan(ContentItem topicPlan)
            {
                this.topicPlan = topicPlan;
            }

            /// <summary>
            /// Same keys as TopicPlanThenType, but Priority is compared before topic-plan
            /// membership. Both TypeInfo values must be non-null by the Priority check, or this
            /// throws.
            /// </summary>
            public int Compare(TDisplay x, TDisplay y)
            {
                // If one is null and the other isn't, we use the non-null one as our selection
                if (IsEqualToDefault(x))
                {
                    if (IsEqualToDefault(y))
                    {
                        return string.Compare(x.Id, y.Id, StringComparison.Ordinal);
                    }
                    return 1;
                }
                else if (IsEqualToDefault(y))
                {
                    return -1;
                }

                //If one is a bumper and the other isn't.
                if (x.TypeInfo == null && y.TypeInfo != null)
                {
                    return 1;
                }
                else if (x.TypeInfo != null && y.TypeInfo == null)
                {
                    return -1;
                }

                //Check priority, lowest to highest
                if (x.TypeInfo.SelectorInfo.Priority > y.TypeInfo.SelectorInfo.Priority)
                {
                    return -1;
                }
                else if (x.TypeInfo.SelectorInfo.Priority < y.TypeInfo.SelectorInfo.Priority)
                {
                    return 1;
                }

                // now, we can compare the items against each other based on
                // certain criteria
                if (topicPlan is var tp && tp != null)
                {
                    var inners = tp.GetInnerItems();
                    if (inners != null)
                    {
                        bool xIsTopicPlanOption = inners.Any(ci => ci.ContentId == x?.ContentItem?.ContentId);
                        bool yIsTopicPlanOption = inners.Any(ci => ci.ContentId == y?.ContentItem?.ContentId);

                        if (xIsTopicPlanOption && !yIsTopicPlanOption)
                        {
                            return -1;
                        }
                        else if (!xIsTopicPlanOption && yIsTopicPlanOption)
                        {
                            return 1;
                        }
                    }
                }

                //Default to distance
                if (x.ContentItem.Distance < y.ContentItem.Distance)
                {
                    return -1;
                }
                else if (x.ContentItem.Distance > y.ContentItem.Distance)
                {
                    return 1;
                }

                return 0;
            }
        }

        public async Task SaveLastDisplayedState(IDisplayedContent content)
        {
            await Lock();
            try
            {
                await LoadState();
                if (State != null)
                {
                    // The content must be a TDisplay, or the cast throws. It is stored so GetQueue
                    // can clear it when no new queue is available.
                    State.LastReturnedContent = (TDisplay)content;
                    await SaveState();
                }
            }
            catch (Exception ex)
            {
                LogError($"Error saving last displayed ", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task LogContentDisplay(ContentItem item, IdmUser user, ContentItemLog log)
        {
            log.DisplayContent(item);
            await repo.SaveAsync(log);
        }

        public virtual async Task LogContentView(TDisplay display, ContentItemLog log)
        {
            await LogContentView(display?.ContentItem, log);
        }

        public async Task LogContentView(ContentItem item, ContentItemLog log)
        {
            if (item == null)
            {
                return;
            }

            // The log save holds the selector lock, so a view cannot interleave with GetQueue.
            // LogContentDisplay takes no lock.
            await Lock();
            try
            {
                log.ViewContent(item);
                await repo.SaveAsync(log);
            }
            catch (Exception ex)
            {
                string message = $"Error marking viewed content";
                LogError(message, ex);
            }
            finally
            {
                ReleaseLock();
            }
        }


        protected class SelectionData
        {
            public string Flavor { get; set; }
            public IdmUser User { get; set; }
            public UserStats Stats { get; set; }
            public ContentPool Pool { get; set; }
            public ContentPool OfflinePool { get; set; }
            public ContentItemLog Log { get; set; }
            public ContentTypeInfo TypeInfo { get; set; }
            public DateTimeOffset TimeOfRequest { get; set; }

            public SelectionData()
            {
            }

            /// <summary>
            /// This copies each property by reference, so a nested copy shares the same pool, log
            /// and type info objects unless a property is replaced.
            /// </summary>
            public SelectionData(SelectionData selectionData)
            {
                Flavor = selectionData.Flavor;
                User = selectionData.User;
                Stats = selectionData.Stats;
                Log = selectionData.Log;
                Pool = selectionData.Pool;
                OfflinePool = selectionData.OfflinePool;
                TimeOfRequest = selectionData.TimeOfRequest;
                TypeInfo = selectionData.TypeInfo;
            }
        }
    }
}
