/*
 * Supplies goal starters to the queue with no filtering of its own. Each content item is wrapped
 * with the Goal the content service finds for its id, and selection returns every available item.
 * Flattening and sorting return the list unchanged, and CanShowContent always returns true, so the
 * base visibility rules are never applied. GetQueue simply delegates to the base.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Content
{
	/// <summary>
	/// Empty subclass that fixes the queue state type for the goal selector.
	/// </summary>
	public class SelectorQueueStateGoal : SelectorQueueState<DisplayedStarterContent<Goal>>
	{

	}

	public class ContentSelectorGoal : ContentSelectorBase<DisplayedStarterContent<Goal>, SelectorQueueStateGoal>
	{
		private readonly IContentService _contentService;

		public ContentSelectorGoal(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider, IErrorHandler errorHandler,
			IInternalStorageService storageService, IMasterContentIdLookupService idLookupService, IContentService contentService) : base(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService)
		{
			_contentService = contentService;
		}

		public override string Flavor => "goal";

		public override Task<List<DisplayedStarterContent<Goal>>> GetQueue(IdmUser user, ContentItemLog log, ContentPool pool, ContentPool offlinePool, System.DateTimeOffset timeOfRequest, bool forceRefresh, UserStats userStats)
		{
			return base.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, userStats);
		}

		/// <summary>
		/// The wrapper is returned whatever the lookup yields, so StarterContent can be null. The
		/// item itself must not be null, since its ContentId is read without a check.
		/// </summary>
		protected override async Task<DisplayedStarterContent<Goal>> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
		{
			var displayStarter = new DisplayedStarterContent<Goal>();
			Goal goal = await _contentService.FindContentById<Goal>(item.ContentId);
			displayStarter.StarterContent = goal;
			displayStarter.ContentItem = item;
			return displayStarter;
		}

		protected override Task<List<DisplayedStarterContent<Goal>>> SelectContent(SelectionData selectionData, List<DisplayedStarterContent<Goal>> currentQueue, List<DisplayedStarterContent<Goal>> availableItems, ContentItem topicPlan)
		{
			// Hands back the available list unchanged, with no limit, order or queue check
			// applied.
			return Task.Run(() => availableItems);
		}

		protected override List<DisplayedStarterContent<Goal>> FlattenDisplayList(List<DisplayedStarterContent<Goal>> list)
		{
			return list;
		}

		protected override List<DisplayedStarterContent<Goal>> SortQueue(List<DisplayedStarterContent<Goal>> queue, ContentItem topicPlan)
		{
			return queue;
		}

		protected override bool CanShowContent(SelectionData selectionData, ContentItem contentItem, System.TimeSpan? timeToHideAfterView = null)
		{
			return true;
		}
	}
}
