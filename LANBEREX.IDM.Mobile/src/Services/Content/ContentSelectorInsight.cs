/*
 * Supplies insight starters to the queue. Each item is wrapped with the Starter the content
 * service finds for its id, every available item is selected, and flattening returns the list
 * unchanged. Sorting runs the base sort but returns the list it was given. CanShowContent hides an
 * insight already viewed at or after the item's timestamp within the same instance, and otherwise
 * defers to the base rules.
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
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.Services.Content
{
	public class SelectorQueueStateInsight : SelectorQueueState<DisplayedStarterContent<Starter>>
	{

	}

	public class ContentSelectorInsight : ContentSelectorBase<DisplayedStarterContent<Starter>, SelectorQueueStateInsight>
	{
		private readonly IContentService _contentService;

		public ContentSelectorInsight(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider, IErrorHandler errorHandler,
			IInternalStorageService storageService, IMasterContentIdLookupService idLookupService, IContentService contentService) : base(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService)
		{
			_contentService = contentService;
		}

		public override string Flavor => "insight";

		public override Task<List<DisplayedStarterContent<Starter>>> GetQueue(IdmUser user, ContentItemLog log, ContentPool pool, ContentPool offlinePool, System.DateTimeOffset timeOfRequest, bool forceRefresh, UserStats userStats)
		{
			return base.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, userStats);
		}

		/// <summary>
		/// A wrapper is returned even when the lookup yields no starter.
		/// </summary>
		protected override async Task<DisplayedStarterContent<Starter>> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
		{
			var displayStarter = new DisplayedStarterContent<Starter>();

			Starter starter = await _contentService.FindContentById<Starter>(item.ContentId);

			displayStarter.StarterContent = starter;
			displayStarter.ContentItem = item;
			return displayStarter;
		}

		protected override Task<List<DisplayedStarterContent<Starter>>> SelectContent(SelectionData selectionData, List<DisplayedStarterContent<Starter>> currentQueue, List<DisplayedStarterContent<Starter>> availableItems, ContentItem topicPlan)
		{
			return Task.Run(() => availableItems);
		}

		protected override List<DisplayedStarterContent<Starter>> FlattenDisplayList(List<DisplayedStarterContent<Starter>> list)
		{
			return list;
		}

		/// <summary>
		/// The base result is discarded and the passed list returned, so only changes the base
		/// makes to that list in place take effect.
		/// </summary>
		protected override List<DisplayedStarterContent<Starter>> SortQueue(List<DisplayedStarterContent<Starter>> queue, ContentItem topicPlan)
		{
			base.SortQueue(queue, topicPlan);
			return queue;
		}

		protected override bool CanShowContent(SelectionData selectionData, ContentItem contentItem, System.TimeSpan? timeToHideAfterView = null)
		{
			// Only show a max of 1 insight per distribution.
			var lastViewed = selectionData.Log?.LastViewed(contentItem.ContentId);
			// The insight is hidden when the last view has either no instance id or this item's
			// instance id, and that view is at or after the item's timestamp. An item stamped
			// 10:00 and viewed at 10:05 is hidden. If it was viewed at 09:55, or never viewed, it
			// falls through to the base check.
			if ((!(lastViewed?.InstanceId is string viewInstanceId) || string.Equals(viewInstanceId, contentItem.InstanceId.ToString()))
				&& (lastViewed?.TimeStamp is System.DateTimeOffset timeStamp && contentItem?.Timestamp is System.DateTimeOffset refTimestamp && timeStamp >= refTimestamp))
			{
				// This insight was viewed and is within this in queue
				return false;
			}
			
			return base.CanShowContent(selectionData, contentItem, timeToHideAfterView);
		}
	}
}
