/*
 * Reuses the related-article cell layout, changing only the horizontal placement of its icon.
 */
using Xamarin.Forms;

namespace Pelnoro.Components.Goals
{
    public class HistoryCell : RelatedArticleViewCell
    {
        public HistoryCell() : base()
        {
            // The base constructor has already built Icon, so the centering overrides its
            // placement.
            Icon.HorizontalOptions = LayoutOptions.Center;
        }
    }
}
