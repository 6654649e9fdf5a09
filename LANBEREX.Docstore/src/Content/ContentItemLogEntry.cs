/*
 * Holds one content item's share of a user's interaction log: its id and type, three flags that
 * callers set directly, and an append-only list of interactions. Reads filter that list by
 * interaction type and then sort or count it, so insertion order never matters.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Content
{
    public class ContentItemLogEntry
    {

        public ContentItemLogEntry()
        {
            Interactions = new List<ContentInteraction>();
            IsSaved = false;
            IsLiked = false;
            IsDisliked = false;
        }

        public ContentItemLogEntry(string contentItemId, string contentItemType) : this()
        {
            ContentItemId = contentItemId;
            ContentItemType = contentItemType;
        }


        /// <summary>
        /// item must not be null; its ContentId and ContentType become the entry's key and type.
        /// </summary>
        public ContentItemLogEntry(ContentItem item) : this(item.ContentId, item.ContentType) { }

        [JsonProperty("contentItemId")]
        public string ContentItemId { get; set; }

        [JsonProperty("contentItemType")]
        public string ContentItemType { get; set; }

        [JsonProperty("isContentSaved")]
        public bool IsSaved { get; set; } = false; 

        [JsonProperty("isContentLiked")]
        public bool IsLiked { get; set; } = false;

        [JsonProperty("isContentDisliked")]
        public bool IsDisliked { get; set; } = false;

        [JsonProperty("interactions")]
        public List<ContentInteraction> Interactions { get; set; }

        public void AddInteraction(ContentInteraction interaction) => Interactions.Add(interaction);

        /// <summary>
        /// Sorting by UtcTicks orders by absolute instant, so an interaction at 09:00+00:00 comes
        /// before one at 10:00+02:00, which is 08:00 UTC. Returns null when Interactions is null.
        /// </summary>
        public IEnumerable<ContentInteraction> InteractionHistory(ContentInteraction.ContentInteractionType contentInteractionType) => Interactions?.Where((i) => i.InteractionType == contentInteractionType)?.OrderByDescending((i) => i.TimeStamp.UtcTicks);

        /// <summary>
        /// Last interaction returns the last interaction recorded against a ContentInteractionType or null if 
        /// none exists.
        /// </summary>
        /// <param name="contentInteractionType"></param>
        /// <returns></returns>
        public ContentInteraction LastInteraction(ContentInteraction.ContentInteractionType contentInteractionType)
        {
            var history = InteractionHistory(contentInteractionType);
            if (history == null || history.Count() < 1) return null;
            return history.First();
        }

        public long CountInteractions(ContentInteraction.ContentInteractionType contentInteractionType, System.DateTimeOffset? start = null, System.DateTimeOffset? end = null)
        {
            // Missing bounds become MinValue and MaxValue, so either end can be left open; both
            // bounds are inclusive and compared as instants.
            var startVal = start != null ? (System.DateTimeOffset)start : System.DateTimeOffset.MinValue;
            var endVal = end != null ? (System.DateTimeOffset)end : System.DateTimeOffset.MaxValue; 
            return Interactions?.Where(i => i.InteractionType == contentInteractionType && i.TimeStamp >= startVal && i.TimeStamp <= endVal)?.LongCount() ?? 0;
        }
    }
}
