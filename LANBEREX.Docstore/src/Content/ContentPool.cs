using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Logging;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// A per-user document; its Id is built by CreateId from the user ID, and HasBeenModified tells
    /// callers whether any change since load needs saving.
    /// </summary>
    public class ContentPool : DocBaseModel
    {
        public const string IdPrefix = "cpo";

        [JsonProperty(PropertyName = "lastsynchronized")]
        public DateTimeOffset LastSynchronized { get; set; }

        /// <summary>
        /// The HashSet also ensures that no duplicates can be added to the Set
        /// using the Add method (using ContentItemEqualityComparer).
        /// </summary>
        [JsonProperty(PropertyName = "pool")]
        public HashSet<ContentItem> Pool { get; set; }

        /// <summary>
        /// The latest last-modified information for this content pool
        /// </summary>
        [JsonProperty(PropertyName = "modificationinfo")]
        public ModificationInfo LastModified { get; set; }

        [JsonIgnore]
        public bool HasBeenModified { get; private set; }
        
        public static string CreateId(string userID)
        {
            if (userID == null)
            {
                throw new ArgumentNullException(nameof(userID));
            }
            // For user "u1" this gives "cpo..u1"; IsContentPoolId checks the same prefix, so both
            // must change together.
            return IdPrefix + ".." + userID;
        }

        public static bool IsContentPoolId(string id)
        {
            if (id == null)
            {
                return false;
            }
            // Ordinal comparison keeps the prefix check culture-independent.
            return id.StartsWith(IdPrefix + "..", StringComparison.Ordinal);
        }

        public ContentPool()
        {
            // The comparer decides what counts as a duplicate in Add; a deserialized pool keeps
            // this comparer only if the serializer fills this set rather than replacing it.
            Pool = new HashSet<ContentItem>(new ContentItemEqualityComparer());            
        }

        public ContentPool(string userID)
            : this()
        {
            Id = CreateId(userID);
            SubjectId = userID;
            // A newly created pool has never been stored, so it is marked for saving.
            HasBeenModified = true;
        }

        /// <summary>
        /// Adds a single item to the pool if the item is not already in the pool. If a topicPlan is successfully added,
        /// any other topicPlans in the pool will be removed, since this is the latest version.
        /// </summary>
        /// <param name="item">ContentItem for adding to the pool.</param>
        /// <param name="modInfo">ModificationInfo for adding to the pool. If successfully added, the LastModified in the content will be updated and fetched from the given modInfo.</param>
        /// <returns>True if item was added to pool, false if duplicate entry in pool.</returns>
        public bool AddItemToPool(ContentItem item, ModificationInfo modInfo)
        {
            if (item == null)
            {
                return false;
            }

            bool pooled = false;
            try
            {
                // Add returns false for an item the comparer treats as already present, so
                // duplicates leave the pool and LastModified untouched.
                pooled = Pool.Add(item);

                if (pooled)
                {
                    UpdateLastModified(modInfo);
                }

                // Only a newly added topic plan evicts the others, so re-adding an existing plan
                // never removes its siblings.
                if (pooled && item.ContentType == "topicPlan")
                {
                    // remove all other topicPlans
                    Pool.RemoveWhere(x => x.ContentType == "topicPlan" && x.ContentId != item.ContentId);
                }
                //Take the modified date of the last item created or modified
                ModifiedOn = modInfo?.ModificationTime;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers only see false or a partial
                // change.
                DocstoreLogger.Error(
                    Errors.Database.AddContentItemToPoolFailed,
                    e: ex,
                    extras: new Dictionary<string, string>
                    {
                        {"item.ContentId", item?.ContentId},
                        {nameof(modInfo), modInfo?.ToString()},
                    });
            }

            return pooled;
        }
        public IEnumerable<string> IdsInPool(bool topLevelContentOnly = true)
        {
            // Top-level ids come only from pooled items; inner items are never searched here.
            if (topLevelContentOnly) return Pool.Select(item => item.ContentId);

            return AllIdsInPool();

        }
        private IEnumerable<string> AllIdsInPool()
        {
            var ids = new List<string>();
            // Top-level ids come first, then inner ids in pool order; duplicates across levels are
            // kept.
            ids.AddRange(Pool.Select(item => item.ContentId));
            foreach (var item in Pool)
            {
                if (item.HasInnerContent())
                {
                    ids.AddRange(item.GetInnerItems().Select(x => x.ContentId));
                }
            }
            return ids;
        }

        /// <summary>
        /// Removes all items of the given contentType that are not required content, and updates LastModified with the given modInfo.
        /// </summary>
        public void DrainPool(string contentType, ModificationInfo modInfo)
        {
            // Required content survives draining, and LastModified is updated even when nothing
            // matched.
            Pool.RemoveWhere(item => (item.ContentType == contentType) && !item.IsRequiredContent());
            UpdateLastModified(modInfo);
        }

        /// <summary>
        /// Gets all topLevelContent items of the specified contentType.
        /// </summary>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public IList<ContentItem> GetAllOfType(string contentType)
        {
            return Pool.Where(item => item.ContentType == contentType)
                .OrderBy(c => c.Distance)
                .ToList();
        }

        /// <summary>
        /// searches for the content item with the given contentId in the pool.
        /// returns null if content item does not exist.
        /// </summary>
        public ContentItem GetItemWithContentId(string contentId)
        {
            // Top-level items are searched before inner items, so a top-level match wins over an
            // inner one with the same id.
            ContentItem cItem = Pool.FirstOrDefault(item => item.ContentId == contentId);            
            if (cItem == null)
            {                
                return Pool.Where(item => item.HasInnerContent())
                           .SelectMany(item => item.GetInnerItems())
                           .FirstOrDefault(item => item.ContentId == contentId);
            }
            return cItem;
        }

        public void ItemDisplayed(string contentId, ModificationInfo modInfo)
        {
            // It is also then counted as synchronized
            if (LastSynchronized < modInfo.ModificationTime)
            {
                // LastSynchronized only moves forward; a null ModificationTime compares false and
                // leaves it unchanged, and modInfo itself must not be null here.
                LastSynchronized = modInfo.ModificationTime.Value;
            }

            UpdateLastModified(modInfo);
        }

        /// <summary>
        /// This item has been seen by the user, so it can be removed from the queue
        /// </summary>
        /// <returns>The item ID if item was viewed and modified; otherwise null.</returns>
        public virtual string ItemViewed(string contentId, ModificationInfo modInfo, string userRegion)
        {
            bool pooledItemModified = false;

            // find the content, if the content is not currently in the pool it will not be removed or updated
            ContentItem cItem = GetItemWithContentId(contentId);
            // Child items and quiz, onboarding and subonboarding types are never removed or
            // expired when viewed.
            if (cItem != null && 
                !cItem.IsChildContent &&
                cItem.ContentType != "quiz" &&
                cItem.ContentType != "onboarding" &&
                cItem.ContentType != "subonboarding")
            {
                if (cItem.IsGalleryContent) // Don't remove items considered to be gallery items
                {
                    if (!cItem.Expiration.HasValue)
                    {
                        // An existing expiration is kept, so viewing again does not push it later;
                        // RemoveExpiredContent adds four more hours before dropping the item.
                        cItem.Expiration = modInfo.ModificationTime + TimeSpan.FromHours(4); //Four hours from when item was read.
                    }
                }
                else
                {
                    Pool.Remove(cItem);
                    pooledItemModified =  true;
                }
            }

            if (LastSynchronized < modInfo.ModificationTime)
            {
                LastSynchronized = modInfo.ModificationTime.Value;
            }

            // even if the item is not removed from the pool, update the LastModified on the document
            UpdateLastModified(modInfo);

            // only return an acknowledgement (the ID of the item) if item was found in pool.
            return pooledItemModified ? contentId : null;
        }

        /// <summary>
        /// Removes pooled item from this pool and returns the item ID of the item that was removed.
        /// Returns null if item wasn't in pool.
        /// </summary>
        public virtual async Task<string> RemoveItemFromPool(string contentId, ModificationInfo modInfo, string userRegion, string userLocale)
        {          
            // The count is taken before removal so the return value reports whether anything was
            // actually removed.
            bool pooledItemModified = Pool.Count(item => item.ContentId == contentId) >= 1;

            Pool.RemoveWhere(item => item.ContentId == contentId);

            // Even if the item is not removed from the pool, update the LastModified on the document.
            //  (i.e. RemoveItemFromPool is also used in processing of AppliedContent maintenance)
            UpdateLastModified(modInfo);

            return pooledItemModified ? contentId : null;
        }

        public void SetChannels(List<string> channels)
        {
            if (Channels is null && channels is null)  
            {
                // Still null, no change has been made!
                return;
            }

            // Exactly one side null counts as a change, because null and empty lists are stored
            // differently.
            if (Channels is null || channels is null)   
            {
                HasBeenModified = true;
                // Note that a empty list and a null list is actually think the same thing. But this is not how they are stored, a empty list is
                // not the same as a null list. But this only applies for the chat since `null` will translate to all (while empty list is none)
            }
            else 
            {
                // Order-insensitive comparison: ["a","b"] and ["b","a"] are equal, so no change is
                // flagged.
                HasBeenModified |= !Channels.OrderBy(x => x).SequenceEqual(channels.OrderBy(x => x));
            }

            if (HasBeenModified)
            {
                // A bit pointless to update it if it has not been modified because we always update after
                Channels = channels;
            }
        }


        public void RemoveExpiredContent(DateTimeOffset now)
        {
            // An item dropped only once now passes Expiration plus four hours; a gallery item read
            // at 10:00 gets Expiration 14:00 and is removed after 18:00.
            Pool.RemoveWhere(item => item.Expiration.HasValue && item.Expiration.Value + TimeSpan.FromHours(4) < now);
        }

        public virtual void UpdateLastModified(ModificationInfo modInfo)
        {
            // LastModified is replaced only by modifications that should refresh the UI, but the
            // document is always marked modified.
            if ((modInfo != null) && modInfo.ProbablyRefreshUI)
            {
                LastModified = modInfo;
            }

            HasBeenModified = true;
        }
    }
}
