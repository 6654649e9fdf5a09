namespace Pelnoro.Components
{
    /// <summary>
    /// The list view of LANBEREX.Common.Mobile (item tapped and selected commands) under the name
    /// that the app's XAML gives it.
    /// </summary>
    public class BDListView : LANBEREX.Common.Mobile.Components.BDListView
    {
    }
}
