/*
 * Four independent flags, all false by default. The class does not tie them together, so IsLiked
 * and IsDisliked can both be true.
 */
namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class ContentItemInteraction
    {
        public bool IsSaved { get; set; }
        public bool IsLiked { get; set; }
        public bool IsDisliked { get; set; }
        public bool IsViewed { get; set; }
    }
}
