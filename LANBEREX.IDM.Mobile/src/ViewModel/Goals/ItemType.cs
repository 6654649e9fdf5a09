/*
 * Kinds of list items on goal screens, from the top cell and action button to history rows and the
 * show or hide cells.
 */
namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    public enum ItemType
    {
        TopCell,
        ActionButton,
        RelatedArticle,
        Header,
        History,
        MinimizedHistory,
        ExpandedHistory,
        HideCell,
        ShowCell
    }
}
