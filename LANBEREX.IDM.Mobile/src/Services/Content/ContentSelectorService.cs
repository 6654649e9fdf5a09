/*
 * Builds queues of personalised content by handing each selector the user, the interaction log,
 * the user's pool, the offline pool and the user stats, and returns what the selector chose. It
 * also looks up reserved and categorised content directly through the content service or
 * repository. Every interaction is written through one locked read-modify-save on the user's
 * ContentItemLog. That log is cached in a single field shared by the selection and logging paths,
 * and Reset clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Selects personalised content from the user's content pool through the selector flavors and
    /// keeps the user's interactions with it (views, displays, saves, likes, choices) in the
    /// content item log.
    /// </summary>
    public class ContentSelectorService : ServiceBase, IContentSelectorService
    {
        /// <summary>
        /// Id of the pool that holds the content shown when the user's own pool has none.
        /// </summary>
        public const string OfflinePoolUserId = "offline";

        private readonly IRepositoryService _repo;
        private readonly ITimeProvider _timeProvider;
        private readonly IContentService _contentService;
        private readonly ContentSelectorGallery _gallery;
        private readonly ContentSelectorInsight _insight;
        private readonly ContentSelectorSubOnBoarding _subOnBoarding;
        private readonly ContentSelectorQuiz _quiz;
        private readonly ContentSelectorGoal _goal;
        /// <summary>
        /// Holds the same five selector instances as the fields above, in the order Reset visits
        /// them.
        /// </summary>
        private readonly List<IContentSelectorBase> _selectors;
        /// <summary>
        /// Holds the log of one user at a time. GetLogAsync and GetLog reload it when the id no
        /// longer matches, and Interact changes this same instance before saving it, so later reads
        /// see the change without a repository round trip.
        /// </summary>
        private ContentItemLog _cachedLog;

        public event EventHandler ContentChanged;

        /// <summary>
        /// All five selectors get the same dependencies; the service keeps only the repository,
        /// clock and content service for itself.
        /// </summary>
        public ContentSelectorService(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider,
            IErrorHandler errorHandler, IInternalStorageService storageService, IMasterContentIdLookupService idLookupService,
            IContentService contentService) : base(errorHandler)
        {
            _repo = repo;
            _timeProvider = timeProvider;
            _contentService = contentService;
            _gallery = new ContentSelectorGallery(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService);
            _insight = new ContentSelectorInsight(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService);
            _subOnBoarding = new ContentSelectorSubOnBoarding(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService);
            _quiz = new ContentSelectorQuiz(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService);
            _goal = new ContentSelectorGoal(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService);
            _selectors = new List<IContentSelectorBase> { _gallery, _insight, _subOnBoarding, _quiz, _goal };
        }

        /// <summary>
        /// Uses the injected clock when there is one, so tests can fix the time; otherwise it uses
        /// the system clock.
        /// </summary>
        private DateTimeOffset Now => _timeProvider?.CurrentDateTime ?? DateTimeOffset.Now;

        #region Selection

        /// <summary>
        /// Without a signed-in user it returns an empty list and never calls the selector. A null
        /// result from the selector also becomes an empty list, so callers never get null.
        /// </summary>
        private async Task<List<T>> Queue<T, TState>(ContentSelectorBase<T, TState> selector, DateTimeOffset timeOfRequest, bool forceRefresh)
            where T : IDisplayedContent, new() where TState : SelectorQueueState<T>, new()
        {
            var user = await UserProfileService.GetUserDoc();
            if (user == null)
            {
                return new List<T>();
            }

            var log = await GetLogAsync(user.Id);
            var pool = await _repo.GetAsync<ContentPool>(ContentPool.CreateId(user.Id));
            // The offline pool is read every time and passed along next to the user's own pool.
            var offlinePool = await _repo.GetAsync<ContentPool>(ContentPool.CreateId(OfflinePoolUserId));
            var stats = await _repo.GetAsync<UserStats>(UserStats.CreateId(user.Id));
            return await selector.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, stats) ?? new List<T>();
        }

        public async Task<IEnumerable<ContentThumbnail>> PullRecommendedContentGallery(DateTimeOffset timeOfRequest, bool forceRefresh = false)
        {
            return await Queue(_gallery, timeOfRequest, forceRefresh);
        }

        public async Task<Starter> PollInsights(DateTimeOffset timeOfRequest, bool forceRefresh)
        {
            // Only the first insight in the queue is used, and the result is null when the queue
            // is empty or that item has no starter.
            return (await Queue(_insight, timeOfRequest, forceRefresh)).FirstOrDefault()?.StarterContent;
        }

        public async Task<IEnumerable<Starter>> PollSubOnBoardingContent(bool forceRefresh)
        {
            // Items without starter content are dropped, and the current time is used because
            // callers pass none.
            return (await Queue(_subOnBoarding, Now, forceRefresh)).Select(s => s.StarterContent).Where(s => s != null).ToList();
        }

        public async Task<DisplayedQuiz> GetFirstQuiz(DateTimeOffset timeOfRequest, bool forceRefresh)
        {
            return (await Queue(_quiz, timeOfRequest, forceRefresh)).FirstOrDefault();
        }

        public async Task<List<Goal>> GetAvailableGoals()
        {
            // Goals never force a refresh of the selector's queue.
            return (await Queue(_goal, Now, false)).Select(g => g.StarterContent).Where(g => g != null).ToList();
        }

        public async Task<DisplayedQuiz> GetOnboardingQuiz(TimeSpan? timeout = null)
        {
            // The app configuration value replaces the built-in onboarding id when it is set.
            var quiz = GetDisplayedQuiz(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-onboarding", ReservedContentIds.Onboarding));
            // When the delay finishes first the method returns null, but the lookup keeps running
            // in the background. Without a timeout it waits for as long as the lookup takes.
            if (timeout.HasValue && await Task.WhenAny(quiz, Task.Delay(timeout.Value)) != quiz)
            {
                return null;
            }
            // Its content item is of the onboarding type, which is what marks onboarding completed when it ends.
            var onboarding = await quiz;
            if (onboarding != null)
            {
                // GetDisplayedQuiz always sets ContentItem, so it is not null here.
                onboarding.ContentItem.ContentType = "onboarding";
            }
            return onboarding;
        }

        public async Task<DisplayedQuiz> GetDisplayedQuiz(string contentId)
        {
            var workflow = await _contentService.FindContentById<WorkflowDoc>(contentId);
            // The id may name other content (an article): only a workflow document is a quiz.
            return workflow?.DocType != LANBEREX.Docstore.DocBaseModel.CreateDocType<WorkflowDoc>() ? null : new DisplayedQuiz(workflow) { ContentItem = new ContentItem(contentId) };
        }

        public async Task<List<TopicPlanGroup>> GetTopicPlanGroups()
        {
            var langs = _contentService.GetContentLanguageList() ?? new List<string>();
            var groups = _repo.GetAllDocumentsOfType<TopicPlanGroup>() ?? new List<TopicPlanGroup>();
            // A group passes when it has no locale, when no content languages are set, or when its
            // locale is listed. Groups sharing a content id are then reduced to the first one the
            // repository returned. For example, with languages en and de, an en and a de copy of
            // content x both pass, and only the earlier one is kept before sorting by SortOrder.
            return await Task.FromResult(groups
                .Where(g => g.Locale == null || langs.Count == 0 || langs.Contains(g.Locale))
                .GroupBy(g => g.ContentId ?? g.Id).Select(g => g.First())
                .OrderBy(g => g.SortOrder).ToList());
        }

        public Task<TopicPlanGroup> GetTopicContent(string contentId)
        {
            return _contentService.FindContentById<TopicPlanGroup>(contentId);
        }

        public async Task<List<Starter>> GetStarterPromo()
        {
            // The promo list is empty when the reserved id is not found, and it never has more
            // than one item.
            var promo = await _contentService.FindContentById<Starter>(ReservedContentIds.StarterPromo);
            return promo == null ? new List<Starter>() : new List<Starter> { promo };
        }

        public async Task<List<FaqContent>> GetFaqsFromContentPacks()
        {
            var faqs = new List<FaqContent>();
            // The four reserved FAQ ids are looked up one after another, and any that are missing
            // are skipped.
            foreach (var id in new[] { ReservedContentIds.FaqArticleId_1, ReservedContentIds.FaqArticleId_2, ReservedContentIds.FaqArticleId_3, ReservedContentIds.FaqArticleId_4 })
            {
                var faq = await _contentService.FindContentById<FaqContent>(id);
                if (faq != null) faqs.Add(faq);
            }
            return faqs;
        }

        public async Task<ContentItem> GetActiveTopicPlanContentItem()
        {
            var user = await UserProfileService.GetUserDoc();
            var pool = user == null ? null : await _repo.GetAsync<ContentPool>(ContentPool.CreateId(user.Id));
            // Returns the first item of type topicPlan in the user's pool, or null when there is
            // no user, no pool or no such item.
            return pool?.GetAllOfType("topicPlan")?.FirstOrDefault();
        }

        public async Task<bool> IsContentIdAlreadyAdded(string contentId)
        {
            var user = await UserProfileService.GetUserDoc();
            var pool = user == null ? null : await _repo.GetAsync<ContentPool>(ContentPool.CreateId(user.Id));
            return pool?.GetItemWithContentId(contentId) != null;
        }

        public Task<List<QnA>> GetQnAListByCategory(string bdCategory)
        {
            var langs = _contentService.GetContentLanguageList() ?? new List<string>();
            // The repository query runs on a thread-pool thread, and a null result becomes an
            // empty list.
            return Task.Run(() => _repo.GetQnAListByCategory(bdCategory, langs.ToArray()) ?? new List<QnA>());
        }

        public async Task<IEnumerable<ContentThumbnail>> PullArticlesBasedOnCategory(string category)
        {
            var articles = await _repo.GetArticlesByCategory(category, _contentService.GetContentLanguageList());
            return ToThumbnails(articles);
        }

        public async Task<IEnumerable<ContentThumbnail>> GetRecipesBasedOnCategory(string category)
        {
            var recipes = await _repo.GetRecipesForCategory(category, _contentService.GetContentLanguageList());
            return ToThumbnails(recipes);
        }

        private static List<ContentThumbnail> ToThumbnails(IEnumerable<ArticleDoc> articles)
        {
            // The thumbnail id falls back to the document id when ContentId is null, and the
            // document type becomes the item's content type.
            return articles?.Select(a => new ContentThumbnail(new ContentItem(a.ContentId ?? a.Id) { ContentType = a.DocType }, a)).ToList()
                   ?? new List<ContentThumbnail>();
        }

        public List<string> GetGuideTypes()
        {
            // A new list is built on every call, so callers may change it.
            return new List<string> { "video", "tutorial" };
        }

        public async Task<bool> Reset(bool triggerContentChangedEvent = true)
        {
            try
            {
                // Selectors are reset one at a time in list order. If one throws, the rest are not
                // reset, the cached log is kept and no event is raised.
                foreach (var selector in _selectors)
                {
                    await selector.ResetState();
                }
                // Clearing the cache makes the next read reload the log from the repository.
                _cachedLog = null;
                if (triggerContentChangedEvent)
                {
                    ContentChanged?.Invoke(this, EventArgs.Empty);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogError("Could not reset the content selection", ex);
                return false;
            }
        }

        #endregion

        #region Interaction log

        public async Task<ContentItemLog> GetLogAsync(string userid, bool updateCache = false)
        {
            // A new, unsaved log is used when the repository has none for this user. It is first
            // stored when an interaction is saved through Interact.
            if (updateCache || _cachedLog == null || _cachedLog.Id != ContentItemLog.CreateId(userid))
            {
                _cachedLog = await _repo.GetAsync<ContentItemLog>(ContentItemLog.CreateId(userid)) ?? new ContentItemLog(userid);
            }
            return _cachedLog;
        }

        public ContentItemLog GetLog(string userid, bool updateCache = false)
        {
            if (updateCache || _cachedLog == null || _cachedLog.Id != ContentItemLog.CreateId(userid))
            {
                // Synchronous twin of GetLogAsync that reads and writes the same cache field.
                _cachedLog = _repo.Get<ContentItemLog>(ContentItemLog.CreateId(userid)) ?? new ContentItemLog(userid);
            }
            return _cachedLog;
        }

        private async Task<ContentItemLog> CurrentLog()
        {
            var user = await UserProfileService.GetUserDoc();
            return user == null ? null : await GetLogAsync(user.Id);
        }

        /// <summary>
        /// Applies one change to the user's log and saves it under the service lock.
        /// </summary>
        private async Task Interact(Action<ContentItemLog> change)
        {
            // The lock covers loading, changing and saving, so two interactions in flight cannot
            // interleave their changes on the shared cached log.
            await Lock();
            try
            {
                var log = await CurrentLog();
                if (log == null)
                {
                    LogError("Cannot log a content interaction without a user", null);
                    // Returning here still runs the finally block, so the lock is released and
                    // nothing is saved.
                    return;
                }
                // Exceptions from the change or from SaveAsync are not caught and reach the caller
                // after the lock is released.
                change(log);
                await _repo.SaveAsync(log);
            }
            finally
            {
                ReleaseLock();
            }
        }

        public Task LogContentView(string contentId) => LogContentView(new ContentItem(contentId));

        /// <summary>
        /// A null item completes at once without taking the lock. The timestamp is read when the
        /// change runs inside the lock, not when this method is called.
        /// </summary>
        public Task LogContentView(ContentItem contentItem) => contentItem == null ? Task.CompletedTask : Interact(log => log.ViewContent(contentItem, Now));

        public Task LogContentDisplay(ContentItem contentItem) => Interact(log => log.DisplayContent(contentItem, Now));

        public async Task<DateTimeOffset?> FirstViewedTimestampAsync(ContentItem contentItem)
        {
            return (await CurrentLog())?.FirstViewedTimestamp(contentItem?.ContentId);
        }

        public DateTimeOffset? FirstViewedTimestamp(ContentItem contentItem)
        {
            // Synchronous lookup that reads the user without awaiting and uses GetLog, sharing the
            // same cached log as the async path.
            var user = UserProfileService.GetUserDocUnsafe();
            return user == null ? null : GetLog(user.Id).FirstViewedTimestamp(contentItem?.ContentId);
        }

        public async Task SaveContentItemArticleById(string contentId, TimeSpan? timeout = null)
        {
            var find = _contentService.FindContentById<ArticleDoc>(contentId);
            // Unlike GetOnboardingQuiz, a timeout here throws instead of returning null.
            if (timeout.HasValue && await Task.WhenAny(find, Task.Delay(timeout.Value)) != find)
            {
                throw new TimeoutException($"Article {contentId} was not found in time");
            }
            var article = await find;
            // An article that cannot be found is still saved, with a null content type.
            await SaveContentItem(new ContentItem(contentId) { ContentType = article?.DocType });
        }

        public Task SaveContentItem(ContentItem contentItem) => Interact(log => log.SaveContent(contentItem, Now));

        /// <summary>
        /// A null list changes nothing, but the log is still written back.
        /// </summary>
        public Task SaveContentItem(List<ContentItem> contentItems) => Interact(log => contentItems?.ForEach(item => log.SaveContent(item, Now)));

        public Task UnsaveContentItem(ContentItem contentItem) => Interact(log => log.RemoveContent(contentItem, Now));

        public Task IncrementDismissedCount(ContentItem contentItem) => Interact(log => log.DismissContent(contentItem, null, Now));

        public Task LikeContentItem(ContentItem contentItem, bool like) => Interact(log => log.LikeContent(contentItem, like, Now));

        public Task DislikeContentItem(ContentItem contentItem, bool dislike) => Interact(log => log.DislikeContent(contentItem, dislike, Now));

        public Task AcceptContent(ContentItem contentItem) => Interact(log => log.AcceptContent(contentItem, null, Now));

        public Task AffirmContent(ContentItem contentItem) => Interact(log => log.AffirmContent(contentItem, null, Now));

        public Task SelectContentItem(ContentItem item, ContentSelectionPayload payload, DateTimeOffset? timestamp = null)
        {
            // The payload is stored as JSON text. GetChoiceSelectionsForWorkflowInTimeRange turns
            // it back into ContentSelectionPayload objects.
            return Interact(log => log.SelectContent(item, JsonConvert.SerializeObject(payload), timestamp ?? Now));
        }

        public Task SelectContentItemBulk(ContentItem item, List<ContentSelectionPayload> payloads, DateTimeOffset? timestamp = null)
        {
            // A given timestamp is shared by every payload; without one, each payload takes the
            // current time when it is logged.
            return Interact(log => payloads?.ForEach(payload => log.SelectContent(item, JsonConvert.SerializeObject(payload), timestamp ?? Now)));
        }

        private async Task<ContentItemLogEntry> Entry(ContentItem contentItem)
        {
            // Only the first log entry with the matching content id is used, and there is none
            // without a user.
            return (await CurrentLog())?.Log?.FirstOrDefault(e => e.ContentItemId == contentItem?.ContentId);
        }

        /// <summary>
        /// The three checks are false when there is no user, no log entry or no flag.
        /// </summary>
        public async Task<bool> IsContentItemSaved(ContentItem contentItem) => (await Entry(contentItem))?.IsSaved == true;

        public async Task<bool> IsContentItemLiked(ContentItem contentItem) => (await Entry(contentItem))?.IsLiked == true;

        public async Task<bool> IsContentItemDisliked(ContentItem contentItem) => (await Entry(contentItem))?.IsDisliked == true;

        public async Task<ContentInteraction> GetContentItemLastViewedInteraction(ContentItem contentItem)
        {
            return (await CurrentLog())?.LastViewed(contentItem?.ContentId);
        }

        public async Task<ContentItemInteraction> GetContentItemInteractions(ContentItem contentItem)
        {
            var entry = await Entry(contentItem);
            // An object is always returned; with no log entry, every flag is false.
            return new ContentItemInteraction
            {
                IsSaved = entry?.IsSaved == true,
                IsLiked = entry?.IsLiked == true,
                IsDisliked = entry?.IsDisliked == true,
                IsViewed = entry?.InteractionHistory(ContentInteraction.ContentInteractionType.Viewed)?.Any() == true
            };
        }

        public async Task<SavedContentSummary> GetSavedContent()
        {
            var summary = new SavedContentSummary();
            var log = await CurrentLog();
            // Saved entries are grouped by content type, and a null type goes under the
            // empty-string key.
            foreach (var group in log?.Log?.Where(e => e.IsSaved).GroupBy(e => e.ContentItemType ?? string.Empty) ?? Enumerable.Empty<IGrouping<string, ContentItemLogEntry>>())
            {
                var thumbnails = new List<ContentThumbnail>();
                foreach (var entry in group)
                {
                    summary.SavedContentIDSet.Add(entry.ContentItemId);
                    // Each saved item is looked up as an article in turn, and the thumbnail is
                    // created even when the lookup returns null.
                    var article = await _contentService.FindContentById<ArticleDoc>(entry.ContentItemId);
                    thumbnails.Add(new ContentThumbnail(new ContentItem(entry.ContentItemId) { ContentType = entry.ContentItemType }, article));
                }
                summary.SavedContentGalleries[group.Key] = thumbnails;
            }
            return summary;
        }

        private async Task<IEnumerable<ContentInteraction>> Interactions(string contentId, ContentInteraction.ContentInteractionType type, DateTimeOffset start, DateTimeOffset end)
        {
            var entry = (await CurrentLog())?.Log?.FirstOrDefault(e => e.ContentItemId == contentId);
            // Both bounds are inclusive. For example, a view at exactly the given end time is
            // counted.
            return entry?.InteractionHistory(type)?.Where(i => i.TimeStamp >= start && i.TimeStamp <= end) ?? Enumerable.Empty<ContentInteraction>();
        }

        public async Task<int> GetContentItemViewedCountForTimeRange(string contentId, DateTimeOffset start, DateTimeOffset end)
        {
            return (await Interactions(contentId, ContentInteraction.ContentInteractionType.Viewed, start, end)).Count();
        }

        public async Task<int> GetContentItemDisplayedCountForTimeRange(string contentId, DateTimeOffset start, DateTimeOffset end)
        {
            return (await Interactions(contentId, ContentInteraction.ContentInteractionType.Displayed, start, end)).Count();
        }

        public async Task<List<ContentSelectionPayload>> GetChoiceSelectionsForWorkflowInTimeRange(string contentId, DateTimeOffset start, DateTimeOffset end)
        {
            // Selections with an empty payload are skipped before deserializing.
            return (await Interactions(contentId, ContentInteraction.ContentInteractionType.SelectedChoice, start, end))
                .Where(i => !string.IsNullOrEmpty(i.Payload))
                .Select(i => JsonConvert.DeserializeObject<ContentSelectionPayload>(i.Payload))
                .ToList();
        }

        #endregion
    }
}
