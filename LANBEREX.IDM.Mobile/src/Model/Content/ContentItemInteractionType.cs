/*
 * User interaction kinds on content items, backed by short, not int.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public enum ContentItemInteractionType : short
    {
        IsSaved,
        IsLiked,
        IsDisliked,
        IsViewed
    }
}
