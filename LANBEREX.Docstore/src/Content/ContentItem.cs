/*
 * Represents one content entry in a user's content pool. It carries a scheduling window (start
 * date, expiration, start launch count), tags, a distance value and an instance id that separates
 * the per-user copies made by CloneForUser. An item can own child items, kept in a HashSet that
 * uses ContentItemEqualityComparer. Children are therefore deduplicated by ContentId, or by
 * ContentId plus TriggeredBy for followUp items. The item's own Equals is stricter: it compares
 * id, instance, cluster, type and distance, and treats dates within one second as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Used in content preload, to create user content lists
    /// </summary>
    [Serializable]
    public class ContentItem : IHasContentTag, IEquatable<ContentItem>
    {
        public const int DefaultDistance = 25;
        public const string IdPrefix = "cit";
        public const string RequiredTag = "required";

        [JsonIgnore]
        public bool AbortAddingToUserContentPool { get; set; }

        //////////////////////////////////////////////////////////////////////
        //
        // Model
        //
        //////////////////////////////////////////////////////////////////////
        public string ContentId { get; set; }
        public string Name { get; set; }
        public string ContentClusterId { get; set; }
        public DateTimeOffset? Expiration { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public int? StartLaunchCount { get; set; }
        public string ContentType { get; set; }
        private List<string> _contentTags = new List<string>();
        public List<string> Tags
        {
            get { return _contentTags; }
        }

        [JsonIgnore]
        public string TagList
        {
            get
            {
                // Serializes the live tag list; tags required and a give the JSON text
                // ["required","a"].
                return JsonConvert.SerializeObject(Tags);
            }
        }

        public float Distance { get; set; } = DefaultDistance;
        public int InstanceId { get; set; }

        [JsonProperty("innerContentItems", NullValueHandling = NullValueHandling.Ignore)]
        private HashSet<ContentItem> _innerContentItems;

        public string TriggeredBy { get; set; }
        [JsonProperty("isChildContent", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsChildContent { get; set; }
        public string TriggeredByContentType { get; set; }
        public ContentItem()
        {
            _innerContentItems = new HashSet<ContentItem>(new ContentItemEqualityComparer());
        }

        public ContentItem(string contentfulId) : this()
        {
            ContentId = contentfulId;
        }

        public bool HasInnerContent()
        {
            // A null set and an empty set both give false, since a null Count compares as false.
            return _innerContentItems?.Count > 0;
        }

        public void AddInnerContent(ContentItem item)
        {
            // TriggeredBy must be set before Add, because the comparer hashes followUp items on
            // ContentId plus TriggeredBy. An item equal to one already in the set under the
            // comparer is not added.
            item.IsChildContent = true;
            item.TriggeredBy = ContentId;
            item.TriggeredByContentType = ContentType;
            _innerContentItems.Add(item);
        }

        public HashSet<ContentItem> GetInnerItems()
        {
            // Returns the live set, so changes made by the caller affect this item.
            return _innerContentItems;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ContentItem other)) { return false; }
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Items equal under Equals share ContentId and InstanceId, so they get the same hash.
            return (ContentId?.GetHashCode() ?? 0) + InstanceId;
        }

        [JsonIgnore]
        public object TriggeredByEvent { get; set; }

        public bool AddTag(string tag)
        {
            // Returns true only when the tag was added; a tag already present is not added again.
            if (!_contentTags.Contains(tag)) { _contentTags.Add(tag); return true; }
            return false;
        }

        public bool RemoveTag(string tag)
        {
            // Returns false and leaves the list unchanged when the tag is absent.
            if (_contentTags.Contains(tag)) { _contentTags.Remove(tag); return true; }
            return false;
        }

        public bool IsValidTime(DateTimeOffset now)
        {
            // Both bounds are inclusive: an item that expires exactly at now, or starts exactly at
            // now, is still valid.
            var isValid = true;
            if (Expiration.HasValue)
            {
                if (Expiration.Value < now) { isValid = false; }
            }

            if (StartDate.HasValue)
            {
                if (StartDate.Value > now) { isValid = false; }
            }
            return isValid;
        }

        public bool IsValidLaunchCount(int currentLaunchCount)
        {
            if (StartLaunchCount.HasValue)
            {
                // With StartLaunchCount 3, a current count of 2 gives false and 3 gives true. No
                // value means no restriction.
                return StartLaunchCount.Value <= currentLaunchCount;
            }
            return true;
        }

        public bool IsRequiredContent()
        {
            // Exact, case-sensitive match on the tag required.
            return _contentTags?.Contains(RequiredTag) ?? false;
        }

        public DateTimeOffset Timestamp { get; set; }

        public string MinimumAppVersion { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// The clone gets its own copy of the tag list; inner items are not copied.
        /// </summary>
        public ContentItem CloneForUser(string userId, int instanceId)
        {
            // The clone gets a fresh UTC Timestamp and the given InstanceId. TriggeredBy,
            // TriggeredByContentType, IsChildContent and AbortAddingToUserContentPool keep their
            // defaults.
            return new ContentItem(this.ContentId)
            {
                Name = this.Name,
                ContentClusterId = this.ContentClusterId,
                Expiration = this.Expiration,
                ContentType = this.ContentType,
                StartDate = this.StartDate,
                _contentTags = new List<string>(this.Tags),
                StartLaunchCount = this.StartLaunchCount,
                Timestamp = DateTimeOffset.UtcNow,
                InstanceId = instanceId,
                Distance = this.Distance,
                MinimumAppVersion = this.MinimumAppVersion,
                Language = this.Language
            };
        }

        public bool Equals(ContentItem other)
        {
            // Tags, Name, StartLaunchCount, Timestamp, Language and the child-related fields take
            // no part in this comparison.
            if (other == null) { return false; }

            return string.Equals(ContentId, other.ContentId)
                   && InstanceId == other.InstanceId
                   && string.Equals(ContentClusterId, other.ContentClusterId, StringComparison.Ordinal)
                   && string.Equals(ContentType, other.ContentType)
                   && Math.Abs(Distance - other.Distance) < 1e-09
                   && EqualWithinMilliseconds(StartDate, other.StartDate)
                   && EqualWithinMilliseconds(Expiration, other.Expiration);
        }

        private bool EqualWithinMilliseconds(DateTimeOffset? one, DateTimeOffset? two, long marginMs = 1000)
        {
            if (one == null && two == null) { return true; }
            if ((one == null && two != null) || (one != null && two == null)) { return false; }
            // The same instant with different offsets compares unequal. With equal offsets,
            // 10:00:00.000 and 10:00:00.900 match, while 10:00:00.000 and 10:00:01.500 do not.
            if ((one.Value.Offset != two.Value.Offset)) { return false; }
            var diff = (one.Value - two.Value);
            if (Math.Abs(diff.TotalMilliseconds) > marginMs) { return false; }
            return true;
        }

        /// <summary>
        /// Case-insensitive lookup of ContentType in ContentTypes.GalleryContentTypes.
        /// </summary>
        public bool IsGalleryContent => ContentTypes.GalleryContentTypes.Contains(this.ContentType, StringComparer.OrdinalIgnoreCase);
    }


    /// <summary>
    /// Equality comparer for sorting out duplicate content.
    /// 
    ///     Followup requires special handling, since there can be many followups related to a task.
    /// </summary>
    public class ContentItemEqualityComparer : IEqualityComparer<ContentItem>
    {
        public bool Equals(ContentItem x, ContentItem y)
        {
            // If either side is a followUp, ContentId and TriggeredBy must both match. So followUp
            // f1 triggered by t1 and f1 triggered by t2 are different, while two plain items with
            // ContentId a are the same.
            if (string.Equals(x.ContentType, "followUp") || string.Equals(y.ContentType, "followUp"))
            {
                return (x.ContentId == y.ContentId && x.TriggeredBy == y.TriggeredBy);
            }
            return x.ContentId == y.ContentId;
        }

        public int GetHashCode(ContentItem obj)
        {
            // A followUp with null TriggeredBy hashes on ContentId alone, which equals what
            // concatenating null would give.
            if (obj.TriggeredBy != null && string.Equals(obj.ContentType, "followUp"))
            {
                return (obj.ContentId + obj.TriggeredBy).GetHashCode();
            }

            // Hashing calls ContentId.GetHashCode directly, so items compared this way need a
            // non-null ContentId.
            return obj.ContentId.GetHashCode();
        }
    }
}
