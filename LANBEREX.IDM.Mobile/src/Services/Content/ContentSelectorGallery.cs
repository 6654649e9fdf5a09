/*
 * Picks article thumbnails for a gallery. Each content item becomes a thumbnail built from its
 * loaded ArticleDoc, and SelectContent takes a bounded run of them sorted nearest distance first,
 * resuming after the thumbnail of the same type held in the cached state. Nested content inside a
 * picked thumbnail is replaced by its own nested selection. GetQueue runs the base queue building
 * first and only then registers change listeners for cached ArticleDoc content, while the random
 * variant shuffles the content type list.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Content
{
	public class ContentSelectorGallery : ContentSelectorBase<ContentThumbnail, SelectorQueueState<ContentThumbnail>>
	{

		public ContentSelectorGallery(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider, IErrorHandler errorHandler,
			IInternalStorageService storageService, IMasterContentIdLookupService idLookupService, IContentService contentService) : base(mapper, repo, localize, timeProvider, errorHandler, storageService,
				idLookupService, contentService)
		{
		}

		public override string Flavor => "gallery";


		/// <summary>
		/// Returns null in three cases: the item has no content id, the type's document type is not
		/// ArticleDoc (compared ignoring case), or the document does not load. A null
		/// contentTypeInfo skips the type check.
		/// </summary>
		protected override async Task<ContentThumbnail> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
		{
			if (item?.ContentId is null)
				return null;
			if (contentTypeInfo is object && !string.Equals(contentTypeInfo.ContentDocType, "ArticleDoc", StringComparison.OrdinalIgnoreCase))
				return null;
			ContentThumbnail convertedContent = null;

			var doc =
				await LoadContentDocument<ArticleDoc>(item.ContentId);
			if (doc is object)
			{
				convertedContent = new ContentThumbnail(item, doc);
				convertedContent.Title = doc.Title;
				convertedContent.ImageUrl = doc.HeroImageUrl;
				convertedContent.TypeInfo = contentTypeInfo;
			}
			return convertedContent;
		}

		protected override bool CanShowContent(SelectionData selectionData, ContentItem contentItem, TimeSpan? timeToHideAfterView = null)
		{
			return base.CanShowContent(selectionData, contentItem, timeToHideAfterView);
		}

		/// <summary>
		/// SelectContent adds nothing once the current queue holds this many items; zero or less
		/// turns the cap off.
		/// </summary>
		protected virtual int MaxQueueLength => 3;

		protected override async Task<List<ContentThumbnail>> SelectContent(SelectionData selectionData,
			List<ContentThumbnail> currentQueue, List<ContentThumbnail> availableItems, ContentItem topicPlan)
		{
			var typeInfo = selectionData.TypeInfo;
			// Nested content types force selection past both the topic-plan hide rule and the
			// early exit for an empty filtered list.
			var forceUpdated = typeInfo.NestedContentTypes is object && typeInfo.NestedContentTypes.Count > 0;
			if (!forceUpdated && topicPlan is object && typeInfo.SelectorInfo.HideIfTopicPlanModeAndNoContentInPlan)
				return null;
			if (MaxQueueLength > 0 && currentQueue is object && currentQueue.Count >= MaxQueueLength)
				return null;
			List<ContentThumbnail> filteredAvailableItems;
			// Only a specific type filters by type here; the wildcard type keeps all available
			// items. Both branches sort by distance, nearest first.
			if (typeInfo.Type != "*")
			{
				filteredAvailableItems = availableItems.Where(t => t.ContentItem.ContentType == typeInfo.Type).OrderBy(t => t.ContentItem.Distance).ToList();
			}
			else
			{
				filteredAvailableItems = availableItems.OrderBy(t => t.ContentItem.Distance).ToList();
			}
			var availCount = filteredAvailableItems?.Count;
			if (!availCount.HasValue || availCount.Value < 1)
			{
				if (!forceUpdated)
					return null;
			}
			// A negative limit takes every filtered item. Otherwise the limit is reduced by items
			// of this type already queued, counted through nested content: limit 3 with 1 queued
			// selects 2, and with 3 queued it selects nothing.
			var numberToSelect = typeInfo.SelectorInfo.SelectionLimit;
			var currentSelectCount = 0;
			if (typeInfo.SelectorInfo.SelectionLimit < 0)
			{
				numberToSelect = filteredAvailableItems.Count;
			}
			else if (currentQueue is object)
			{
				currentSelectCount = CountItemsRecursively(currentQueue, typeInfo.Type);
				if (currentSelectCount > 0 && typeInfo.SelectorInfo.SelectionLimit > 0)
				{
					if (currentSelectCount >= typeInfo.SelectorInfo.SelectionLimit)
					{
						return null;
					}
					else
					{
						numberToSelect = typeInfo.SelectorInfo.SelectionLimit - currentSelectCount;
					}
				}
			}


			List<ContentThumbnail> result = new();
			if (filteredAvailableItems is object && filteredAvailableItems.Any())
			{
				// When no thumbnail of this type is cached, or it is no longer listed, startIndex
				// stays -1 and selection starts at 0. With 5 items, a cached one at index 4 wraps
				// to 0, and one at index 1 starts at 2.
				var startIndex = -1;
				var currentDisplayedThumb = State?.FirstCachedContent(thumb => thumb?.ContentItem?.ContentType == typeInfo.Type);
				if (currentDisplayedThumb?.ContentItem is object)
				{
					startIndex = filteredAvailableItems.FindIndex(thumb => thumb?.ContentItem?.ContentId == currentDisplayedThumb.ContentItem.ContentId);
				}

				var nextIndex = (startIndex + 1) % (availCount.Value);
				// The index wraps only at the start, so running past the end throws
				// ArgumentOutOfRangeException and ends the selection: 5 items starting at 3 with 3
				// to select yields only the items at 3 and 4.
				for (int i = 0; i < numberToSelect; i++)
				{
					ContentThumbnail nextThumbnail;
					try
					{
						nextThumbnail = filteredAvailableItems[nextIndex];
						if (nextThumbnail is null)
							break;
						// The picked thumbnail's nested list is overwritten in place, or set to
						// null when its own selection is empty.
						if (nextThumbnail.HasNestedContent())
						{
							var nested = nextThumbnail.GetNestedContent() is IEnumerable enumerable ? enumerable.Cast<ContentThumbnail>().ToList() : null;
							var selected = await SelectNestedContent(selectionData, currentQueue, nested, topicPlan);
							if (selected is object && selected.Any())
								nextThumbnail.SetNestedContent(selected);
							else
								nextThumbnail.SetNestedContent(null);
						}
						result.Add(nextThumbnail);
						nextIndex++;

					}
					catch (ArgumentOutOfRangeException)
					{
						break;
					}
				}



			}
			return result.Any() ? result : null;
		}

		/// <summary>
		/// Appends from the front of queueRandom until the total reaches totalMaxLength, changing
		/// and returning the given queue: 1 queued, 4 random and a limit of 3 add the first 2. A
		/// null queue becomes a new list only when queueRandom has items; otherwise it is returned
		/// as is.
		/// </summary>
		public static List<ContentThumbnail> MergeQueues(List<ContentThumbnail> queue, List<ContentThumbnail> queueRandom, int totalMaxLength)
		{
			if (queueRandom is object && queueRandom.Any())
			{
				queue ??= new List<ContentThumbnail>();
				var numberToTake = totalMaxLength - queue.Count;
				if (numberToTake > 0)
				{
					numberToTake = Math.Min(queueRandom.Count, numberToTake);

					queue.AddRange(queueRandom.GetRange(0, numberToTake));
				}
			}

			return queue;
		}

		public override async Task<List<ContentThumbnail>> GetQueue(IdmUser user, ContentItemLog log, ContentPool pool, ContentPool offlinePool, DateTimeOffset timeOfRequest, bool forceRefresh, UserStats userStats)
		{
			var result = await base.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, userStats);
			SetupChangeListenersForCachedContent<ArticleDoc>();
			return result;
		}
	}

	public class ContentSelectorGalleryRandom : ContentSelectorGallery
	{
		public override string Flavor => "galleryRandom";


		protected override int MaxQueueLength => 3;

		public ContentSelectorGalleryRandom(IContentTypeMapper mapper, IRepositoryService repo, ILocalize localize, ITimeProvider timeProvider, IErrorHandler errorHandler,
			IInternalStorageService storageService, IMasterContentIdLookupService idLookupService, IContentService contentService) : base(mapper, repo, localize, timeProvider, errorHandler,
				storageService, idLookupService, contentService)
		{

		}

		/// <summary>
		/// OrderBy is deferred, so each enumeration of the result draws fresh Guid keys and may
		/// give a different order.
		/// </summary>
		protected override IEnumerable<ContentTypeInfo> GetContentTypeInfoList()
		{
			// return content type selection knowledge in a random order
			return base.GetContentTypeInfoList().OrderBy(cti => Guid.NewGuid());
		}


	}
}
