using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// A scroll view whose platform renderer hides the horizontal scroll bar and lets touches
    /// through while the view is input transparent.
    /// </summary>
    public class ExtendedScrollView : ScrollView
    {
    }
}
