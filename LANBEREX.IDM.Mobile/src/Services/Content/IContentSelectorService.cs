/*
 * Main content contract. It pulls recommended galleries, insights, quizzes, topic plans, promos,
 * FAQs, goals, Q&A and category-based articles or recipes, and records views, displays, saves,
 * likes, dislikes, dismissals and workflow selections for each ContentItem. Many pulls take a
 * request time and a forceRefresh flag, and listeners can follow changes through ContentChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface IContentSelectorService
    {
        /// <summary>
        /// forceRefresh defaults to false here, but callers of PollInsights and GetFirstQuiz must
        /// pass it.
        /// </summary>
        Task<IEnumerable<ContentThumbnail>> PullRecommendedContentGallery(DateTimeOffset timeOfRequest, bool forceRefresh = false);

        Task<Starter> PollInsights(DateTimeOffset timeOfRequest, bool forceRefresh);

        Task<IEnumerable<Starter>> PollSubOnBoardingContent(bool forceRefresh);

        Task<DisplayedQuiz> GetFirstQuiz(DateTimeOffset timeOfRequest, bool forceRefresh);

        /// <summary>
        /// With no timeout given, the argument is null.
        /// </summary>
        Task<DisplayedQuiz> GetOnboardingQuiz(TimeSpan? timeout = null);

        Task<List<TopicPlanGroup>> GetTopicPlanGroups();

        Task<TopicPlanGroup> GetTopicContent(string contentId);

        Task<List<Starter>> GetStarterPromo();

        Task<List<FaqContent>> GetFaqsFromContentPacks();

        Task LogContentView(string contentId);

        Task LogContentView(ContentItem contentItem);

        /// <summary>
        /// Async and sync forms of the same query; the result is nullable.
        /// </summary>
        Task<DateTimeOffset?> FirstViewedTimestampAsync(ContentItem contentItem);

        DateTimeOffset? FirstViewedTimestamp(ContentItem contentItem);

        Task LogContentDisplay(ContentItem contentItem);

        Task SaveContentItemArticleById(string contentId, TimeSpan? timeout = null);

        Task SaveContentItem(ContentItem contentItem);

        Task SaveContentItem(List<ContentItem> contentItems);

        Task UnsaveContentItem(ContentItem contentItem);

        Task IncrementDismissedCount(ContentItem contentItem);

        /// <summary>
        /// The bool sets or clears the like, and DislikeContentItem does the same for dislikes.
        /// </summary>
        Task LikeContentItem(ContentItem contentItem, bool like);

        Task DislikeContentItem(ContentItem contentItem, bool dislike);

        Task<bool> IsContentIdAlreadyAdded(string contentId);

        Task<bool> IsContentItemSaved(ContentItem contentItem);

        Task<bool> IsContentItemLiked(ContentItem contentItem);

        Task<bool> IsContentItemDisliked(ContentItem contentItem);

        Task<ContentInteraction> GetContentItemLastViewedInteraction(ContentItem contentItem);

        Task<ContentItemInteraction> GetContentItemInteractions(ContentItem contentItem);

        Task<SavedContentSummary> GetSavedContent();

        List<string> GetGuideTypes();

        /// <summary>
        /// The timestamp is optional, and the bulk form takes several payloads for one item.
        /// </summary>
        Task SelectContentItem(ContentItem item, ContentSelectionPayload payload, DateTimeOffset? timestamp = null);

        Task SelectContentItemBulk(ContentItem item, List<ContentSelectionPayload> payloads, DateTimeOffset? timestamp = null);

        /// <summary>
        /// Async and sync forms; updateCache defaults to false.
        /// </summary>
        Task<ContentItemLog> GetLogAsync(string userid, bool updateCache = false);

        ContentItemLog GetLog(string userid, bool updateCache = false);

        Task<DisplayedQuiz> GetDisplayedQuiz(string contentId);

        event EventHandler ContentChanged;

        /// <summary>
        /// ContentChanged fires unless false is passed.
        /// </summary>
        Task<bool> Reset(bool triggerContentChangedEvent = true);

        Task<ContentItem> GetActiveTopicPlanContentItem();

        /// <summary>
        /// The three range queries take a content id with start and end offsets.
        /// </summary>
        Task<int> GetContentItemViewedCountForTimeRange(string contentId, DateTimeOffset start, DateTimeOffset end);

        Task<int> GetContentItemDisplayedCountForTimeRange(string contentId, DateTimeOffset start, DateTimeOffset end);

        Task<List<ContentSelectionPayload>> GetChoiceSelectionsForWorkflowInTimeRange(string contentId, DateTimeOffset start, DateTimeOffset end);

        Task AcceptContent(ContentItem contentItem);

        Task AffirmContent(ContentItem contentItem);

        Task<List<Goal>> GetAvailableGoals();

        Task<List<QnA>> GetQnAListByCategory(string bdCategory);

        Task<IEnumerable<ContentThumbnail>> PullArticlesBasedOnCategory(string category);

        Task<IEnumerable<ContentThumbnail>> GetRecipesBasedOnCategory(string category);
    }
}
