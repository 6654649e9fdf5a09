/*
 * Builds the sub-onboarding queue of starter items on top of ContentSelectorBase, which drives the
 * flow; GetQueue just hands the call to the base class. Each content item becomes a display entry
 * by loading its Starter record through the content service. SelectContent then drops entries that
 * lack a title, text or SVG image. SortQueue orders what remains by SortOrder, the display list is
 * not flattened, and no item is ever hidden for timing reasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.SystemService;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Holds one string of gallery ids; ClearState has an empty body, so calling it leaves
    /// LastDisplayedGalleryIds as it was.
    /// </summary>
    public class ContentSelectorServiceState
    {
        public string LastDisplayedGalleryIds { get; set; }

        public ContentSelectorServiceState() { }

        public void ClearState()
        {
        }
    }

    /// <summary>
    /// Ties the base queue state to the starter display type and adds no fields of its own.
    /// </summary>
    public class SelectorQueueStateStarter : SelectorQueueState<DisplayedStarterContent<Starter>>
    {
        public SelectorQueueStateStarter() : base() { }
    }

    public class ContentSelectorSubOnBoarding : ContentSelectorBase<DisplayedStarterContent<Starter>, SelectorQueueStateStarter>
    {
        private readonly IContentService _contentService;

        public ContentSelectorSubOnBoarding(
            IContentTypeMapper mapper,
            IRepositoryService repo,
            ILocalize localize,
            ITimeProvider timeProvider,
            IErrorHandler errorHandler,
            IInternalStorageService storageService,
            IMasterContentIdLookupService idLookupService,
            IContentService contentService)
            : base(mapper, repo, localize, timeProvider, errorHandler, storageService, idLookupService, contentService)
        {
            _contentService = contentService;
        }

        public override string Flavor
        {
            get { return "subonboarding"; }
        }

        public override Task<List<DisplayedStarterContent<Starter>>> GetQueue(
            IdmUser user,
            ContentItemLog log,
            ContentPool pool,
            ContentPool offlinePool,
            DateTimeOffset timeOfRequest,
            bool forceRefresh,
            UserStats userStats)
        {
            return base.GetQueue(user, log, pool, offlinePool, timeOfRequest, forceRefresh, userStats);
        }

        /// <summary>
        /// Awaits the Starter lookup by the item's ContentId and stores whatever it returns, null
        /// included; SelectContent later removes entries whose starter is missing or incomplete.
        /// </summary>
        protected override async Task<DisplayedStarterContent<Starter>> CreateDisplayedContent(ContentItem item, ContentTypeInfo contentTypeInfo)
        {
            DisplayedStarterContent<Starter> displayStarter = new DisplayedStarterContent<Starter>();
            var starterTip = await _contentService.FindContentById<Starter>(item.ContentId);
            displayStarter.StarterContent = starterTip;
            displayStarter.ContentItem = item;
            return displayStarter;
        }

        protected override Task<List<DisplayedStarterContent<Starter>>> SelectContent(SelectionData selectionData, List<DisplayedStarterContent<Starter>> currentQueue, List<DisplayedStarterContent<Starter>> availableItems, ContentItem topicPlan)
        {
            // A null or empty input is returned as it is, so a null list in gives a null result
            // out.
            if (availableItems == null || !availableItems.Any())
            {
                return Task.FromResult(availableItems);
            }

            // Set to the unfiltered list first, so if the filter throws, the error is logged and
            // the items are returned unfiltered.
            List<DisplayedStarterContent<Starter>> filteredItems = availableItems;
            try
            {
                // The null-conditional checks also drop entries whose StarterContent is null; for
                // example, three entries where one has a null ImageSvg leave two.
                filteredItems = availableItems.Where(item => item != null && item.StarterContent?.Title != null && item.StarterContent?.Text != null && item.StarterContent?.ImageSvg != null).ToList();
            }
            catch (Exception e)
            {
                LogError($"Failure to filter subonboarding content", e);
            }
            return Task.FromResult(filteredItems);
        }


        /// <summary>
        /// Returns the same list instance unchanged.
        /// </summary>
        protected override List<DisplayedStarterContent<Starter>> FlattenDisplayList(List<DisplayedStarterContent<Starter>> list)
        {
            return list;
        }

        protected override List<DisplayedStarterContent<Starter>> SortQueue(List<DisplayedStarterContent<Starter>> queue, ContentItem topicPlan)
        {
            if (queue == null || !queue.Any())
            {
                return queue;
            }

            var sortedQueue = queue;
            try
            {
                // OrderBy is a stable sort, so items with equal SortOrder keep their queue order;
                // for example, SortOrder 3, 1, 2 becomes 1, 2, 3. A null StarterContent throws
                // here, and the catch then returns the queue in its original order.
                sortedQueue = queue.OrderBy(ds => ds.StarterContent.SortOrder).ToList();
            }
            catch (Exception e)
            {
                LogWarning("Failed to sort subonboarding", e);
            }

            return sortedQueue;
        }

        /// <summary>
        /// Returns true for every item, whatever the view history or hide window.
        /// </summary>
        protected override bool CanShowContent(SelectionData selectionData, ContentItem contentItem, TimeSpan? timeToHideAfterView)
        {
            return true;
        }
    }
}
