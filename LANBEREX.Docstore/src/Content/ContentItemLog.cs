/*
 * Keeps one user's record of interactions with content items as a list of per-item entries. Each
 * entry holds a running interaction history plus saved, liked and disliked flags. Every recording
 * method goes through InteractWithContent, which finds or creates the entry for the item's
 * ContentId, appends a timestamped ContentInteraction and hands the entry back so the caller can
 * set a flag. Query methods look the entry up by content id and read its history, latest
 * interaction, counts within a time window, or flags. The document id is derived from the user id,
 * so the id of a user's log can be computed from the user id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Logging;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Content
{
    
    /// <summary>
    ///  User log of content currently:
    /// 
    ///    Saves/Bookmarked 
    ///    Likes/Dislikes 
    ///    Viewed 
    ///
    /// You can use this class model to indicate a saved log, however this
    /// first entry should be based on a child of Log, as what these items
    /// really are is user interactions.
    /// </summary> 
    public class ContentItemLog: DocBaseModel
    {
        public const string IdPrefix = "clg";

        /// <summary>
        /// Ids take the form prefix, two dots, user id; for user "u42" CreateId gives "clg..u42".
        /// </summary>
        public static string CreateId(string userId) => IdPrefix + ".." + userId;
        /// <summary>
        /// Checks the prefix together with the two-dot separator using ordinal comparison, so a
        /// null id, or an id starting with "clg" but lacking the separator, returns false.
        /// </summary>
        public static bool IsContentItemLogId(string id) => id != null && id.StartsWith(IdPrefix + "..", StringComparison.Ordinal);

        public ContentItemLog()
        {
            // Starting with an empty list lets the first interaction add an entry straight away;
            // deserialization can still replace the list, which GetOrCreateLog guards against.
            Log = new List<ContentItemLogEntry>();
        }

        public ContentItemLog(string idmUserid): this()
        {
            // The document id and SubjectId both come from the same user id, so IsContentItemLogId
            // holds for every log built this way.
            Id = CreateId(idmUserid);
            SubjectId = idmUserid;
        }
    
        [JsonProperty("log")]
        public List<ContentItemLogEntry> Log { get; set; } 

        //
        // CONTENT INTERACTION METHODS
        //

        public void SaveContent(ContentItem contentItem, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Saved, timestamp).IsSaved = true;

        /// <summary>
        /// Earlier Saved interactions stay in the history; only the IsSaved flag is cleared, and
        /// that flag is what GetSavedContentItemIds and IsContentSaved read.
        /// </summary>
        public void RemoveContent(ContentItem contentItem, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Removed, timestamp).IsSaved= false; 

        public void LikeContent(ContentItem contentItem, bool like, DateTimeOffset? timestamp = null)
        { 
            // Passing false records a RemoveLikeInteraction rather than deleting the earlier Liked
            // entry, so the history keeps both while IsLiked ends as the value of the latest call.
            // Liking leaves IsDisliked untouched.
            var interaction = (like) ? ContentInteraction.ContentInteractionType.Liked : ContentInteraction.ContentInteractionType.RemoveLikeInteraction; 
            InteractWithContent(contentItem, interaction, timestamp).IsLiked = like; 
        }

        public void DislikeContent(ContentItem contentItem, bool dislike, DateTimeOffset? timestamp = null)
        {
            // Mirrors LikeContent: IsDisliked follows the latest call and is independent of
            // IsLiked.
            var iActionType = (dislike) ? ContentInteraction.ContentInteractionType.Disliked : ContentInteraction.ContentInteractionType.RemoveDislikeInteraction;
            InteractWithContent(contentItem, iActionType, timestamp).IsDisliked = dislike;    
        }
        
        /// <summary>
        /// Views and displays only add history and set no flag; their timestamps feed ViewHistory,
        /// LastViewed, LastDisplayed and CountDisplays.
        /// </summary>
        public void ViewContent(ContentItem contentItem, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Viewed, timestamp); 

        public void DisplayContent(ContentItem contentItem, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Displayed, timestamp); 

        /// <summary>
        /// ViewHistory is sorted newest first, so this returns the most recent view time. It is
        /// null when the item has never been viewed.
        /// </summary>
        public DateTimeOffset? FirstViewedTimestamp(string contentItemId) => ViewHistory(contentItemId)?.Select((t) => (DateTimeOffset?)t).FirstOrDefault();

        /// <summary>
        ///  Virtual content interactions
        /// </summary>
        public void SelectContent(ContentItem contentItem, string payload, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.SelectedChoice, timestamp, payload);

        /// <summary>
        /// Dismiss, accept and affirm, like select, store the caller's payload string on the
        /// interaction as given.
        /// </summary>
        public void DismissContent(ContentItem contentItem, string payload, DateTimeOffset? timestamp = null)  => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Dismissed, timestamp, payload);

        public void AcceptContent(ContentItem contentItem, string payload, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Accepted, timestamp, payload);

        public void AffirmContent(ContentItem contentItem, string payload, DateTimeOffset? timestamp = null) => InteractWithContent(contentItem, ContentInteraction.ContentInteractionType.Affirmed, timestamp, payload);


        /// <summary>
        /// A null timestamp becomes DateTimeOffset.Now, the local time with its offset; history
        /// reads compare absolute instants, so mixed offsets still order correctly. The entry is
        /// returned so one-line callers can set a flag on it.
        /// </summary>
        private ContentItemLogEntry InteractWithContent(ContentItem contentItem, ContentInteraction.ContentInteractionType interactionType, DateTimeOffset? timestamp = null, string payload = null)
        {
            var existingLog = GetOrCreateLog(contentItem);
            var iAction = new ContentInteraction
            {
                InteractionType = interactionType,
                TimeStamp = timestamp ?? DateTimeOffset.Now,
                Payload = payload,
                InstanceId = contentItem?.InstanceId.ToString()
            };
            existingLog.AddInteraction(iAction);
            return existingLog;
        }

        /// <summary>
        ///  Interal Accessors
        /// </summary>
        private ContentItemLogEntry GetOrCreateLog(ContentItem contentItem)
        {
            if (contentItem == null) return null;
            // One entry per ContentId: an existing entry is reused, so repeated interactions with
            // the same item accumulate in a single history.
            var existingLog = GetExistingLog(contentItem.ContentId);
            if (existingLog == null)
            {
                existingLog = new ContentItemLogEntry(contentItem);
                // Log can be null after deserializing a document whose log field is null, so it is
                // recreated before the new entry is added.
                if(Log == null) Log = new List<ContentItemLogEntry>();
                Log.Add(existingLog);
            }
            return existingLog; 
        }

        /// <summary>
        /// Linear search with ordinal string equality; returns null when Log is null or nothing
        /// matches, and the callers below turn that into null, zero or false.
        /// </summary>
        private ContentItemLogEntry GetExistingLog(string contentItemId) => Log?.Where(l => l.ContentItemId == contentItemId).FirstOrDefault();

        /// <summary>
        /// Timestamps come newest first because InteractionHistory sorts descending; the result is
        /// null, not empty, when the item has no entry.
        /// </summary>
        public IEnumerable<DateTimeOffset> ViewHistory(string contentItemId) => GetExistingLog(contentItemId)?.InteractionHistory(ContentInteraction.ContentInteractionType.Viewed).Select((i) => i.TimeStamp);

        public IEnumerable<string> AllViewedContent() => Log?.Where((i) => i.Interactions.Where(inter => inter.Type == "viewed").Any())?.Select((i) => i.ContentItemId);

        /// <summary>
        /// LastViewed is the newest Viewed interaction, so this gives the same value as
        /// FirstViewedTimestamp.
        /// </summary>
        public DateTimeOffset? LastViewedTimestamp(string contentItemId) => LastViewed(contentItemId)?.TimeStamp;

        public ContentInteraction LastViewed(string contentItemId) => GetExistingLog(contentItemId)?.LastInteraction(ContentInteraction.ContentInteractionType.Viewed);

        public DateTimeOffset? LastDisplayedTimestamp(string contentItemId) => LastDisplayed(contentItemId)?.TimeStamp;

        public ContentInteraction LastDisplayed(string contentItemId) => GetExistingLog(contentItemId)?.LastInteraction(ContentInteraction.ContentInteractionType.Displayed);

        /// <summary>
        /// Counts Displayed interactions inside the optional inclusive window, or 0 when the item
        /// has no entry; displays at 9:00, 10:00 and 11:00 with start 10:00 and no end count 2.
        /// </summary>
        public long CountDisplays(string contentItemId, DateTimeOffset? start = null, DateTimeOffset? end = null) => GetExistingLog(contentItemId)?.CountInteractions(ContentInteraction.ContentInteractionType.Displayed, start, end) ?? 0;

        public ContentInteraction LastDismissed(string contentItemId) => GetExistingLog(contentItemId)?.LastInteraction(ContentInteraction.ContentInteractionType.Dismissed);

        public long CountDismisses(string contentItemId, DateTimeOffset? start = null, DateTimeOffset? end = null) => GetExistingLog(contentItemId)?.CountInteractions(ContentInteraction.ContentInteractionType.Dismissed, start, end) ?? 0;

        public IEnumerable<DateTimeOffset> SaveHistory(string contentItemId) => GetExistingLog(contentItemId)?.InteractionHistory(ContentInteraction.ContentInteractionType.Saved)?.Select((i) => i.TimeStamp);

        public IEnumerable<DateTimeOffset> DismissHistory(string contentItemId) => GetExistingLog(contentItemId)?.InteractionHistory(ContentInteraction.ContentInteractionType.Dismissed)?.Select((i) => i.TimeStamp);

        /// <summary>
        /// Reads the IsSaved flag rather than the history, so an item saved and then removed is
        /// excluded; the type must equal ContentItemType exactly.
        /// </summary>
        public IEnumerable<string> GetSavedContentItemIds(string contentItemType) => Log?.Where(i => i.IsSaved && i.ContentItemType == contentItemType)?.Select(i => i.ContentItemId);

        /// <summary>
        /// Returns null, not false, when Log is null.
        /// </summary>
        public bool? IsContentSaved(string contentId) => Log?.Any(i => i.IsSaved && i.ContentItemId == contentId);

        public IEnumerable<string> GetLikedContentItemIds(string contentItemType) => Log?.Where(i => i.IsLiked && i.ContentItemType == contentItemType)?.Select(i => i.ContentItemId); 

        public IEnumerable<string> GetDislikedContentItemIds(string contentItemType) => Log?.Where(i => i.IsDisliked && i.ContentItemType == contentItemType)?.Select(i => i.ContentItemId); 

        public IEnumerable<string> GetContentItemIdsForTypeAndProp(string contentItemType, string propName)
        {
            try
            {
                // propName is looked up by reflection among the entry's C# property names, such as
                // IsLiked, not the JSON names such as isContentLiked, and its value is cast to
                // bool.
                return Log?.Where(i => (bool)i.GetType().GetProperty(propName).GetValue(i, null) && i.ContentItemType == contentItemType)?.Select(i => i.ContentItemId);
            }
            catch (Exception)
            {
                DocstoreLogger.Error(Errors.Database.GetContentItemIDsByTypeAndPropFailed, new Dictionary<string, string> { { "{class name}", nameof(ContentItemLog) }, { "{contentItemType}", contentItemType }, { "{propName}", propName } });
                // Failure yields an empty list rather than null.
                return new List<string>();
            }
        }

        public bool GetContentItemLikeLogValueForIdAndProperty(string contentId, string propName)
        {
            try
            {
                var logEntry = GetExistingLog(contentId);
                if (logEntry != null)
                {
                    // Reflection runs right away inside the try, so an unknown property name or a
                    // non-bool value is logged as a warning and reported as false, the same result
                    // as an item with no entry.
                    var result = logEntry.GetType().GetProperty(propName).GetValue(logEntry, null); 
                    return (bool)result;
                }
                return false;
            }
            catch (Exception e)
            {
                DocstoreLogger.Warn($"Error in ContentItemLog.GetContentItemLikeLogValueForIdAndProperty for type {contentId} and prop {propName}", e);
                return false;
            }
        }
        #region NEW API

        /// <summary>
        ///  Clear history erases all history
        /// </summary>
        public void ClearHistory() => Log.Clear();


        #endregion
    }
}
