using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Content
{
	public class SelectorQueueStateQuiz : SelectorQueueState<DisplayedQuiz>
	{

	}

	public class ContentSelectorQuiz : ContentSelectorBase<DisplayedQuiz, SelectorQueueStateQuiz>
	{
		public ContentSelectorQuiz(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider, IErrorHandler errorHandler,
			IInternalStorageService storageService, IMasterContentIdLookupService idLookupService, IContentService contentService) : base(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService)
		{

		}

		public override string Flavor => "quiz";

		/// <summary>
		/// Records every quiz id ever passed to SelectContent on this selector; the list only
		/// grows, and ids can repeat.
		/// </summary>
		List<string> _quizzesDisplayed = new List<string>();//used to filter out onboarding quiz from being displayed more than once

		/// <summary>
		/// Downloads and creates displayed content of "Quiz" type for the given item.
		/// </summary>
		protected override async Task<DisplayedQuiz> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
		{
			DisplayedQuiz result = null;
			var doc = await LoadContentDocument<WorkflowDoc>(item.ContentId);
			if (doc is object)
			{
				result = new DisplayedQuiz(doc, item, contentTypeInfo);
			}
			return result;
		}

		/// <summary>
		/// All available quizzes are selected; their ids are recorded so onboarding quizzes are not
		/// offered again for another instance.
		/// </summary>
		protected override async Task<List<DisplayedQuiz>> SelectContent(SelectionData selectionData, List<DisplayedQuiz> currentQueue, List<DisplayedQuiz> availableItems, ContentItem topicPlan)
		{
			//should track each quiz pulled and store it in _quizzesDisplayed so we don't get this quiz more than once
			var itemsWithId = availableItems?.Where(q => q.ContentItem is object)?.Select(q => q.ContentItem.ContentId);
			if (itemsWithId is object)
			{
				_quizzesDisplayed.AddRange(itemsWithId);
			}

			return availableItems;
		}

		protected override bool CanShowContent(SelectionData selectionData, ContentItem contentItem, TimeSpan? timeToHideAfterView = null)
		{
			// Null input is reported through the assert and hides the item instead of throwing.
			if(!Logging.Assert(selectionData is object, $"Selection data was null") || !Logging.Assert(contentItem is object, $"contentItem was null"))
				return false;

			// Quizzes can only be seen once every GetLastDisplayed < LocalTime (current)
			var lastViewed = selectionData.Log?.LastViewed(contentItem.ContentId);
			var lastDismissed = selectionData.Log?.LastDismissed(contentItem.ContentId);
			// Picks the later of last view and last dismiss; when both exist and the view time is
			// not earlier, the view wins.
			var lastInteraction = lastViewed is null ? lastDismissed :
				lastDismissed is null ? lastViewed : (lastViewed.TimeStamp < lastDismissed.TimeStamp) ? lastDismissed : lastViewed;
			if (!(lastInteraction?.InstanceId is string viewInstanceId) || string.Equals(viewInstanceId, contentItem.InstanceId.ToString()))
			{
				if (lastViewed?.TimeStamp is DateTimeOffset timeStamp && contentItem?.Timestamp is DateTimeOffset refTimestamp && refTimestamp <= timeStamp)
				{
					// This quiz was viewed and is within this in queue
					return false;
				}
				// The quiz changed since it was last viewed or was never viewed, so it may show
				// again unless the dismiss rules below hide it.
				if(contentItem?.Timestamp is DateTimeOffset itemTimestamp &&
					(!(lastViewed?.TimeStamp is DateTimeOffset viewTimstamp) || viewTimstamp < itemTimestamp))//last viewed was before the last update
				{
					//update to quiz made, should be able to load the quiz again
					//but you should only be able to see a quiz a single time per quiz update
					//so if user's last interaction was 3 days ago and the last dismiss was 3 days ago quiz should not be shown
					long dismissCount = 0;
					if (Logging.Assert(selectionData.Log is object, $"selectionDataLog was null"))
						dismissCount = selectionData.Log.CountDismisses(contentItem.ContentId, itemTimestamp, null);
					if(selectionData.TypeInfo?.SelectorInfo?.MaxLaunchCount is object && dismissCount >= selectionData.TypeInfo.SelectorInfo.MaxLaunchCount)
					{
						return false;
					}
					// A dismiss after the last app launch hides the quiz until the next launch.
					if (lastDismissed?.TimeStamp is DateTimeOffset dismissStamp && dismissStamp > selectionData.Stats.LastLaunchTimestamp)
					{
						return false;
					}
				}
			}

			// An onboarding quiz already recorded as selected stays hidden when the last
			// interaction was with a different instance.
			if ((lastInteraction?.InstanceId is string lastInteractionId && !string.Equals(lastInteractionId, contentItem.InstanceId.ToString())) //this is not the last interacted item for this campaign
				&& selectionData.TypeInfo?.Type == "onboarding" //it is the onboarding type
				&& _quizzesDisplayed != null && _quizzesDisplayed.Contains(contentItem.ContentId)) //onboarding has been selected already
			{
				return false;
			}

			return base.CanShowContent(selectionData, contentItem, timeToHideAfterView);
		}

		public override async Task<List<DisplayedQuiz>> GetQueue(IdmUser user, ContentItemLog log, ContentPool pool, ContentPool offlinePool, System.DateTimeOffset timeOfRequest, bool forceRefresh, UserStats userStats)
		{
			var result = await base.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, userStats);
			// Listeners are set up after the base queue is built so they cover the quiz documents
			// it cached.
			SetupChangeListenersForCachedContent<WorkflowDoc>();
			return result;
		}
	}
}
