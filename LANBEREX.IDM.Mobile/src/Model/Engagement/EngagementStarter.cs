using System;
using LANBEREX.IDM.Mobile.Model.Content;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    /// <summary>
    /// Engagement starter - could be an insight, a tip, article, slides?
    /// </summary>
    public class EngagementStarter : DisplayedContent, IEquatable<EngagementStarter>
    {

        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        /// <value>The body.</value>
        public string Body { get; set; }

        /// <summary>
        /// Gets or sets the starter queue item.
        /// </summary>
        /// <value>The starter queue item.</value>
        public StarterQueueItem StarterQueueItem{ get; set; }

        /// <summary>
        /// Gets or sets the interaction time.
        /// </summary>
        /// <value>The interaction time.</value>
        public DateTimeOffset? LastInteractionTime { get; set; }

        /// <summary>
        /// Gets or sets the icon svg.
        /// </summary>
        /// <value>The icon svg.</value>
        public string IconSvg { get; set; }

        /// <summary>
        /// Gets or sets the link.
        /// </summary>
        /// <value>The link.</value>
        public string Link { get; set; }

        /// <summary>
        /// Gets or sets the workflow content id.
        /// </summary>
        /// <value>The workflow content id.</value>
        public string WorkflowContentId { get; set; }

        /// <summary>
        /// Determines if the object is equal.
        /// </summary>
        /// <returns><c>true</c>, if equals was ised, <c>false</c> otherwise.</returns>
        /// <param name="obj">Object.</param>
        public override bool Equals(object obj) => Equals(obj as EngagementStarter);

        /// <summary>
        /// Gets a hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        // ReSharper disable once UnusedMember.Global
        public override int GetHashCode()
        {
            // Depends only on Id, so changing Id while the starter is a dictionary key or set
            // member makes it unfindable.
            return Id?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Determines if the object is equal.
        /// </summary>
        /// <returns><c>true</c>, if equals was ised, <c>false</c> otherwise.</returns>
        /// <param name="other">Other.</param>
        public bool Equals(EngagementStarter other)
        {
            if (other == null)
            {
                return false;
            }

            // Body is compared ordinally and case-sensitively. Queue items match on Id alone, and
            // two missing queue items count as equal. LastInteractionTime, IconSvg, Link and
            // WorkflowContentId play no part.
            var result =
                base.Equals(other) &&
                string.Equals(Body, other.Body) &&
                StarterQueueItem?.Id == other.StarterQueueItem?.Id;
            return result;
        }

        /// <summary>
        /// Determines whether then [starter is dismissed] interaction time requestTime withinHours.
        /// </summary>
        /// <returns><c>true</c> if [starter is dismissed] [the specified interaction time] [the specified request time] [the specified within hours]; otherwise, <c>false</c>.</returns>
        /// <param name="lastInteractionTime">Interaction time.</param>
        /// <param name="timeOfRequest">Request time.</param>
        /// <param name="durationToHideAfterInteraction">Within hours.</param>
        public static bool IsDismissed(DateTimeOffset? lastInteractionTime, DateTimeOffset timeOfRequest,
            TimeSpan durationToHideAfterInteraction)
        {
            // A null interaction time never hides the starter. The bound is inclusive: with a
            // 4-hour duration, an interaction at 10:00 hides the starter for requests up to and
            // including 14:00, but not at 14:00:01. An interaction later than the request gives a
            // negative gap, which also counts as dismissed.
            var isDismissed = lastInteractionTime.HasValue &&
                              (timeOfRequest - lastInteractionTime.GetValueOrDefault()).TotalSeconds <=
                              durationToHideAfterInteraction.TotalSeconds;
            return isDismissed;
        }
    }
}
