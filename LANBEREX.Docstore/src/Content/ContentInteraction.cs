/*
 * Records one user interaction with a content item: a timestamp, a type string, an optional
 * payload and an instance id, serialized to JSON under those names. InteractionType gives typed
 * access to the same Type string through ToInteractionType and FromInteractionType. Those two
 * methods map each of the twelve enum members to one string constant and back. Only the string is
 * stored, so deserialization accepts any value. An unknown string surfaces only when
 * InteractionType is read, as an InvalidOperationException.
 */
using System;

using Newtonsoft.Json;

namespace LANBEREX.Docstore.Content
{
    public class ContentInteraction
    {
        /// <summary>
        /// Adding a member requires a new constant plus a branch in both conversion methods;
        /// otherwise reading or setting InteractionType for it throws.
        /// </summary>
        public enum ContentInteractionType
        {
            Viewed,
            Saved,
            Removed,
            Displayed,
            SelectedChoice,
            Dismissed,
            Liked,
            RemoveLikeInteraction,
            Disliked,
            RemoveDislikeInteraction,
            Accepted,
            Affirmed
        }

        /// <summary>
        /// Inside this class the bare name Affirmed means this constant; the enum member is reached
        /// as ContentInteractionType.Affirmed.
        /// </summary>
        public const string Affirmed = "affirmed";
        public const string ViewInteractionType = "viewed";
        public const string SaveInteractionType = "saved";
        public const string RemoveInteractionType = "removed";
        public const string LikeInteractionType = "liked";
        /// <summary>
        /// Removal types append "-removed" to the base value, so "liked" becomes "liked-removed".
        /// </summary>
        public const string RemoveLikeInteractionType = "liked-removed";
        public const string DislikeInteractionType = "disliked";
        public const string RemoveDislikeInteractionType = "disliked-removed";
        public const string DisplayedInteractionType = "displayed";
        public const string SelectedChoiceInteractionType = "selected";
        public const string DismissedInteractionType = "dismissed";
        public const string AcceptedInteractionType = "accepted";


        /// <summary>
        /// A DateTimeOffset keeps the UTC offset it was set with, and that offset is serialized
        /// along with the instant.
        /// </summary>
        [JsonProperty("timestamp")]
        public DateTimeOffset TimeStamp { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Optional payload
        /// </summary>
        [JsonProperty("payload")]
        public string Payload { get; set; }

        /// <summary>
        /// Support for independent model objects sharing the same 
        /// ContentId, allows instances to be stored seperately.
        /// </summary>
        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        /// <summary>
        /// Excluded from JSON. Only Type is written, so the string and the enum view cannot drift
        /// apart.
        /// </summary>
        [JsonIgnore]
        public ContentInteractionType InteractionType
        {
            // Converts on every read, so a Type that is null or not one of the constants makes
            // this getter throw.
            get => ToInteractionType(Type);
            set => Type = FromInteractionType(value);
        }

        /// <summary>
        /// Uses no instance state. The order of the checks does not matter because the constants
        /// are all distinct.
        /// </summary>
        public ContentInteractionType ToInteractionType(string typeString)
        {
            // Comparisons are ordinal and case-sensitive: "viewed" maps to Viewed, while "Viewed"
            // falls through to the exception.
            if (typeString == ViewInteractionType)
                return ContentInteractionType.Viewed;
            if (typeString == SaveInteractionType)
                return ContentInteractionType.Saved;
            if (typeString == RemoveInteractionType)
                return ContentInteractionType.Removed;
            if (typeString == DisplayedInteractionType)
                return ContentInteractionType.Displayed;
            if (typeString == SelectedChoiceInteractionType)
                return ContentInteractionType.SelectedChoice;
            if (typeString == DismissedInteractionType)
                return ContentInteractionType.Dismissed;
            if (typeString == LikeInteractionType)
                return ContentInteractionType.Liked;
            if (typeString == RemoveLikeInteractionType)
                return ContentInteractionType.RemoveLikeInteraction;
            if (typeString == DislikeInteractionType)
                return ContentInteractionType.Disliked;
            if (typeString == RemoveDislikeInteractionType)
                return ContentInteractionType.RemoveDislikeInteraction;
            if (typeString == AcceptedInteractionType)
                return ContentInteractionType.Accepted;
            if (typeString == Affirmed)
                return ContentInteractionType.Affirmed;
            throw new InvalidOperationException($"ContentInteraction.Type ({typeString}) is invalid string");
        }

        private string FromInteractionType(ContentInteractionType type)
        {
            switch (type)
            {
                case ContentInteractionType.Viewed:
                    return ViewInteractionType;
                case ContentInteractionType.Saved:
                    return SaveInteractionType;
                case ContentInteractionType.Removed:
                    return RemoveInteractionType;
                case ContentInteractionType.Liked:
                    return LikeInteractionType;
                case ContentInteractionType.RemoveLikeInteraction:
                    return RemoveLikeInteractionType;
                case ContentInteractionType.Disliked:
                    return DislikeInteractionType;
                case ContentInteractionType.RemoveDislikeInteraction:
                    return RemoveDislikeInteractionType;
                case ContentInteractionType.Displayed:
                    return DisplayedInteractionType;
                case ContentInteractionType.SelectedChoice:
                    return SelectedChoiceInteractionType;
                case ContentInteractionType.Dismissed:
                    return DismissedInteractionType;
                case ContentInteractionType.Accepted:
                    return AcceptedInteractionType;
                case ContentInteractionType.Affirmed:
                    return Affirmed;
                // Reached only for values outside the declared members, such as an integer cast to
                // the enum.
                default:
                    throw new InvalidOperationException($"ContentInteractionType ({type.ToString()}) is invalid enum");
            }
        }
    }
}
