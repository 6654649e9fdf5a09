/*
 * Two-value state for a view that expands or collapses.
 */
namespace LANBEREX.IDM.Mobile.ViewModel.Engagement
{
    public enum ExpandedState { Expanded, Collapsed }
}
