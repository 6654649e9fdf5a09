using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;

namespace LANBEREX.IDM.Mobile.Services.Content
{
	public class ContentSelectorTip : ContentSelectorBase<EngagementStarter, SelectorQueueStateTip>
	{
	    private static List<string> defaultContentIds = new List<string>();
		public const int MaxDefaultQueueLength = 5;

	    public ContentSelectorTip(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider, IErrorHandler errorHandler, IInternalStorageService storageService, IMasterContentIdLookupService lookupService, LANBEREX.IDM.Mobile.Services.Content.IContentService contentService) : base(mapper, repo, localize, timeProvider, errorHandler, storageService, lookupService, contentService)
	    {
	    }

	    public override string Flavor => "ice";

	    public static List<string> DefaultContentIds => defaultContentIds;

	    protected bool IsOfflineMode(ContentPool pool)
	    {
            var lastContent = State?.GetCachedContent()?.LastOrDefault();
            // Offline means the pool has no id and the last cached card is either absent or one of
            // the default tips. Real content at the end of the cache counts as online even when
            // the pool id is null.
            return pool?.Id == null && (lastContent == null || defaultContentIds.Contains(lastContent.ContentItem.ContentId));
        }

		protected override async Task<EngagementStarter> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
		{
            if (item == null)
			    return null;

			if (contentTypeInfo.Flavor == "ice")
			{
				// create an engagement starter - we will denormalize the content into this document when it is cached
                var starter = new EngagementStarter
                {
                    ContentItem = item,
                    TypeInfo = contentTypeInfo,
                    Id = item.ContentId,
                    Body = ""
                };
			    // Every starter carries a queue item with Id 0 so that the switch branches and the
			    // WorkflowId assignment below can always write to it without null checks.
			    starter.StarterQueueItem = new StarterQueueItem() { Id = 0 }; // dummy queue item

				// load the ice content associated with the starter
                IceContent iceContent = null;
				switch (item.ContentType)
				{
                    case "announcement":
                    case "insights":
                    case "nonMedicalInsight":
                    case "welcomeTip":
                    case "tip":
						var tip = await LoadContentDocument<Tip>(item?.ContentId);
						iceContent = tip;
						// Tip-like documents below the required app version are rejected along
						// with missing ones, so the caller receives null and the item is dropped.
						if (iceContent == null || IsBelowRequiredAppVersion(iceContent.MinimumAppVersion))
                        {
                            Logging.Warn($"Could not load content for tip {item?.ContentId}");
                            return null;
                        }

                        // populate + denormalize the starter with information from the ice content
                        starter.Headline = iceContent.StarterText;
                        starter.Link = ((Tip)iceContent).Link;
                        starter.IconSvg = ((Tip)iceContent).IconSvg;
                        starter.Body = iceContent.SummaryText;
                        starter.WorkflowContentId = iceContent.WorkflowContentId;
                        break;
                    case "followUp":
                        var followUp = await LoadContentDocument<FollowUp>(item?.ContentId);
                        iceContent = followUp;
                        if (iceContent == null)
                        {
                            Logging.Warn($"Could not load content for followUp {item?.ContentId}");
                            return null;
                        }

                        // populate + denormalize the starter with information from the ice content
                        starter.StarterQueueItem.ContentId = item.TriggeredBy;
                        starter.StarterQueueItem.WorkflowContentId = iceContent.WorkflowContentId;
                        starter.StarterQueueItem.LinkUrl = iceContent.LinkUrl;
                        string titlePlaceHolder = "%title%";
                        string starterTextPlaceHolder = "%starterText%";
                        string summaryTextPlaceHolder = "%summaryText%";
                        // A follow-up takes its text from the item that triggered it. Gallery
                        // items are loaded as articles and fill only %title%, while other items
                        // are loaded as ice content and can fill all three placeholders.
                        if (ContentTypes.GalleryContentTypes.Contains(item.TriggeredByContentType))
                        {
                            var article = await LoadContentDocument<ArticleDoc>(item.TriggeredBy);
                            if (article == null)
                            {
                                Logging.Warn($"Could not load triggeredby ArticelDoc for followup {followUp.Id}");
                                return null;
                            }
                          
                            starter.Headline = iceContent.StarterText?.Replace(titlePlaceHolder, article.Title);
                            starter.StarterQueueItem.StarterQuestion = iceContent.SummaryText?.Replace(titlePlaceHolder, article.Title);
                        }
                        else
                        {
                            var content = await LoadContentDocument<IceContent>(item.TriggeredBy);
                            if (content == null)
                            {
                                Logging.Warn($"Could not load triggeredby IceContent for followup {followUp.Id}");
                                return null;
                            }
                            starter.Headline = iceContent.StarterText
                                ?.Replace(starterTextPlaceHolder, content.StarterText)
                                ?.Replace(titlePlaceHolder, content.Title)
                                ?.Replace(summaryTextPlaceHolder, content.SummaryText);

                            starter.StarterQueueItem.StarterQuestion = iceContent.SummaryText?
                                .Replace(starterTextPlaceHolder, content.StarterText)?
                                .Replace(titlePlaceHolder, content.Title)?
                                .Replace(summaryTextPlaceHolder, content.SummaryText);
                        }
                        break;
                    default:
                        iceContent = await LoadContentDocument<IceContent>(item?.ContentId);
                        if (iceContent == null)
                        {
                            Logging.Warn($"Could not load content for tip {item?.ContentId}");
                            return null;
                        }

                        // populate + denormalize the starter with information from the ice content
                        starter.Headline = iceContent.StarterText;
                        starter.StarterQueueItem.ContentId = item.ContentId;
                        starter.StarterQueueItem.StarterQuestion = iceContent.SummaryText;
                        starter.StarterQueueItem.WorkflowContentId = iceContent.WorkflowContentId;
                        starter.StarterQueueItem.LinkUrl = iceContent.LinkUrl;
                        break;
                }

                // This should never be null as a todo item requires its paired engagementStarter document to have a workflow defined
                // It will be the responsibility of content authors to make sure their published content is correct
                starter.StarterQueueItem.WorkflowId = iceContent.WorkflowId;
                return starter;
            }

            return null;

		}

		private static bool IsBelowRequiredAppVersion(string minimumAppVersion)
		{
			Version parsed;
			return Version.TryParse(minimumAppVersion, out parsed) && parsed < new Version("2.0");
		}

		protected override bool CanShowContent(SelectionData selectionData, ContentItem contentItem, TimeSpan? timeToHideAfterView)
		{
            
			// exclude welcome tip if already sent
			if ((State?.HasWelcomeBeenAcknowledged ?? false) && contentItem.ContentType == "welcomeTip")
				return false;

			return base.CanShowContent(selectionData, contentItem, timeToHideAfterView);
		}

		protected override async Task<List<EngagementStarter>> SelectContent(SelectionData selectionData,
			List<EngagementStarter> currentQueue, List<EngagementStarter> availableItems, ContentItem topicPlan)
        {
            
            var contentTypeInfo = selectionData.TypeInfo;

		    var hasNestedContent = contentTypeInfo.NestedContentTypes != null && contentTypeInfo.NestedContentTypes.Count > 0;

            // if the content is only to display when there is selected content in the topic plan, and there is not
            // then don't bother and just exit
			if (!hasNestedContent && topicPlan != null && contentTypeInfo.SelectorInfo.HideIfTopicPlanModeAndNoContentInPlan)
				return null;

			// filter the list to our content type, with the closest distances first
			var filteredAvailableItems = availableItems
						.Where(t => t.ContentItem.ContentType == contentTypeInfo.Type)
						.OrderBy(t => t.ContentItem.Distance)
						.ToList() ?? new List<EngagementStarter>();

			// if we dont have enough content for this type, cut out now and dont bother
			var filteredCount = filteredAvailableItems?.Count;

			if ((filteredCount == null || filteredCount < 1) && !hasNestedContent)
				return null;

			// determine how many to select
			// either the selectors max or default - the current queue length
			int? numberToSelect = filteredCount;
            if (contentTypeInfo.SelectorInfo.SelectionLimit > 0)
                numberToSelect = contentTypeInfo.SelectorInfo.SelectionLimit;
            var currentSelectionCount = 0;
			if (currentQueue != null)
			{
                // for insights tile, we are restricting the count on insights_v2 currently - when you complete an Act/Learn, we get rid of all the INSIGHTS_V2 items
			    currentSelectionCount = CountItemsRecursively(currentQueue, contentTypeInfo.Type);

                // The limit is counted across nested children of this type too. Once the queue
                // holds at least the limit, nothing more is selected.
                if (currentSelectionCount > 0 && contentTypeInfo.SelectorInfo.SelectionLimit > 0)
				{
                    // there are current insights in the queue and the limit is set, return early if we are at the limit
                    if (currentSelectionCount >= contentTypeInfo.SelectorInfo.SelectionLimit)
                        return null;

                    // restrain the number to select
                    numberToSelect = contentTypeInfo.SelectorInfo.SelectionLimit - currentSelectionCount;
				}
			}

            // select content from our available items that are not already in the list
			List<EngagementStarter> result = null;

			if (filteredAvailableItems.Count > 0)
			{
				// A null queue counts as empty, so the full default queue length remains.
				var remainingQueueForDefaults = MaxDefaultQueueLength - (currentQueue?.Count ?? 0);

                // Only selection-limited types are capped to the remaining default queue space.
                // Unlimited types keep numberToSelect at the matched count.
                if(contentTypeInfo.SelectorInfo.SelectionLimit > 0 && numberToSelect.GetValueOrDefault() > 0)
                {
                    // dont add defaults beyond the maximum queue size
                    if (remainingQueueForDefaults <= 0)
                        numberToSelect = 0;
                    else
                        numberToSelect = Math.Min(remainingQueueForDefaults, numberToSelect.Value);
                }

                // fill up to the default limit if its a tip type
                if (contentTypeInfo.Type == "tip")
                {
                    // Defaults are filled only when no available item is child content.
                    if (!availableItems.Any(i => i.ContentItem.IsChildContent))
                    {
                        // default to our currentQueue if our availableItems is empty. that will happen if the user
                        // is completing an insight and the currentSelectorInProgress is healthy
                        var selectedContentCount = currentQueue?.Count ?? 0;
                        var filteredCountForDefaults = filteredCount.GetValueOrDefault();
                        // The number of defaults is the selection limit minus what is already
                        // queued and what matched. For example, a limit of 5 with 2 queued items
                        // and 1 match requests 2 offline tips.
                        var remainingSelectionCount = contentTypeInfo.SelectorInfo.SelectionLimit -
                                              (selectedContentCount + filteredCountForDefaults);
                        if (remainingSelectionCount > 0)
                        {
                            // Offline tips are shuffled with random Guids before Take, so each
                            // fill picks a different subset.
                            var defaultTips = selectionData.OfflinePool.GetAllOfType("tip")
                                .OrderBy(_ => Guid.NewGuid())
                                .Take(remainingSelectionCount);
                            if (defaultTips != null)
                            {
                                var defaultSelectorTips = await Task.WhenAll(defaultTips.Select(item =>
                                {
                                    return CreateDisplayedContent(item, contentTypeInfo);
                                }));
                               
                                // Defaults that fail to build come back as null and are dropped,
                                // so fewer tips than requested may be added.
                                var defaultEngagementStarters= defaultSelectorTips.Where(i => i != null);
                                if(defaultEngagementStarters != null && defaultEngagementStarters.Any())
                                    filteredAvailableItems.AddRange(defaultEngagementStarters);
                            }
                        }
                    }

                    // randomize our list if we are not in offline mode
				    if (!IsOfflineMode(selectionData.Pool))
                        filteredAvailableItems = filteredAvailableItems.OrderBy(arg => Guid.NewGuid()).ToList();
				}

				if (numberToSelect != null && numberToSelect > 0)
				{

                    // we only want the top selected here - both storage and display is handled elsewhere
                    // for the insight tile, these will be sorted since its based off of the insights_v2 which are all selections from the selector
					var selected = filteredAvailableItems.Take(numberToSelect.Value)?.ToList();

					if (selected != null && selected.Count > 0)
					{
						result = new List<EngagementStarter>();
						foreach (var selectedStarter in selected)
						{
							if (selectedStarter.HasNestedContent())
							{
                                var content = selectedStarter.GetNestedContent()?.Cast<EngagementStarter>().ToList();
								// Nested children are selected by the same rules. When none
								// qualify, the nested list is cleared rather than left holding
								// stale children.
								var nestedContent = await SelectNestedContent(selectionData, currentQueue, content, topicPlan);

                                // set the content to the nested content we found, or clear it out
                                if (nestedContent != null && nestedContent.Any())
									selectedStarter.SetNestedContent(nestedContent);
								else
									selectedStarter.SetNestedContent(null);
							}

							result.Add(selectedStarter);
						}
					}
				}

			}

			return result;
		}

		public async Task<EngagementStarter> GetViewableInsightFromFlattenedList(List<EngagementStarter> flattened, ContentPool pool, DateTimeOffset timeOfRequest, ContentItemLog log)
		{
			await Lock();

			try
			{

				await LoadState();

				if (flattened != null && flattened.Any())
				{
				    var isOffline = IsOfflineMode(pool);

					// The scan resumes from the saved ListIndex rather than from zero, so cards
					// before the last returned position are skipped until the list is exhausted
					// and the index resets.
					for (int i = State.ListIndex; i < flattened.Count; i++)
					{
						var content = flattened[i];

						// check the log to see when it was last viewed
                        var timeLastViewed = content.LastInteractionTime;
                        
                        // when offline we rely on the log since we never refresh everything
                        if (isOffline)
                        {
                            // When offline, the cached interaction time may be stale, so the later
                            // of the cached time and the log's last view time is used. A log time
                            // never moves the view time earlier.
                            var logTime = log?.LastViewedTimestamp(content.ContentItem.ContentId);
                            if (logTime.HasValue)
                            {
                                // override the time last viewed if we have something from the log
                                if (!timeLastViewed.HasValue || logTime.Value > timeLastViewed.Value)
                                {
                                    timeLastViewed = logTime;
                                }
                            }
                        }

						// check that it can be displayed
						if (content.CanBeDisplayed)
						{
							// check to see if its dismissible
							if (content.TypeInfo.SelectorInfo.HideDuration != null)
							{
								// The card is skipped while it is still inside its hide window.
								// For example, with a one-day HideDuration, a card viewed twelve
								// hours before timeOfRequest is passed over.
								if (EngagementStarter.IsDismissed(timeLastViewed, timeOfRequest,
									content.TypeInfo.SelectorInfo.HideDuration.Value))
								{
									continue;
								}
							}

							// The index and card are stored together so the next call starts at
							// this same card. SaveState in the finally block persists them on
							// every exit, including the error path.
							State.ListIndex = i;
							State.LastReturnedContent = content;
							return content;
						}
					}
				}

				// When nothing is viewable, the state is reset so the next request scans from the
				// start of the list.
				State.LastReturnedContent = null;
				State.ListIndex = 0;
				return null;
			}
			catch (Exception ex)
			{
				LogError("Error getting viewabe Insight from cached queue", ex);
				return null;
			}
			finally
			{
				await SaveState();
				ReleaseLock();
			}
		}

		protected override List<EngagementStarter> SortQueue(List<EngagementStarter> queue, ContentItem topicPlan)
		{
			// queue is sorted by type order, then topic plan order
			if (queue == null || queue.Count <= 1)
				return queue;

			// The sort is done in place, so the caller's list itself is reordered and then
			// returned.
			queue.Sort(new TypeThenTopicPlan(topicPlan));

			return queue;
		}

		public override async Task<List<EngagementStarter>> GetQueue(IdmUser user,
			ContentItemLog log,
			ContentPool pool,
			ContentPool offlinePool,
			DateTimeOffset timeOfRequest,
			bool forceRefresh,
			UserStats userStats)
		{

		    var result = await base.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, userStats);
            // Listeners are registered after the base queue has been built, so that changed
            // follow-ups refresh the cached content.
            SetupChangeListenersForCachedContent<FollowUp>(); // init change listeners to refresh the cache when follow-ups change
            return result;
		}
	}
}
