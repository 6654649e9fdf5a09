using System;
using LANBEREX.IDM.Mobile.Model.Content;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    /// <summary>
    /// Insight - an editorial piece that has a link to a url
    /// </summary>
    public class Insight : DisplayedContent, IEquatable<Insight>
    {
        /// <summary>
        /// Gets or sets the workflow content id.
        /// </summary>
        /// <value>The workflow content id.</value>
        public string WorkflowContentId { get; set; }

        public string EngagementButtonText { get; set; }

        /// <summary>
        /// Gets or sets the link.
        /// </summary>
        /// <value>The link.</value>
        public string Link { get; set; }


        /// <summary>
        /// Determines if the object is equal.
        /// </summary>
        /// <returns><c>true</c>, if equals was ised, <c>false</c> otherwise.</returns>
        /// <param name="obj">Object.</param>
        public override bool Equals(object obj) => Equals(obj as Insight);

        /// <summary>
        /// Gets a hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Uses only Id, so changing Id while the insight is stored in a hash set or as a
            // dictionary key makes it unfindable.
            return Id?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Determines if the object is equal.
        /// </summary>
        /// <returns><c>true</c>, if equals was ised, <c>false</c> otherwise.</returns>
        /// <param name="other">Other.</param>
        public bool Equals(Insight other)
        {
            // A null argument is never equal. Headline is compared ordinally. Link,
            // EngagementButtonText and WorkflowContentId are ignored, so insights that differ only
            // in those count as equal.
            if (other == null)
            {
                return false;
            }

            // Compare with DisplayedContent
            return base.Equals(other) && string.Equals(Headline, other.Headline) &&
                   Id == other.Id;
        }
    }
}
