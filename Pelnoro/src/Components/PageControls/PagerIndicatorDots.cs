/*
 * Rebuilds one round dot for each item whenever ItemsSource is set, and colours the dots so that
 * just the one at the selected index is dark.
 */
using System.Collections;
using Xamarin.Forms;

namespace Pelnoro.Components.PageControls
{
    /// <summary>
    /// A row of dots, one for each item of ItemsSource, that marks the item shown.
    /// </summary>
    public class PagerIndicatorDots : StackLayout
    {
        const double DotSize = 8;
        static readonly Color DotColor = Color.FromHex("#CCCCCC");
        static readonly Color SelectedDotColor = Color.FromHex("#666666");

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PagerIndicatorDots), null,
            propertyChanged: (bindable, oldV, newV) => ((PagerIndicatorDots)bindable).CreateDots());

        /// <summary>
        /// Kept so that dots rebuilt for a new ItemsSource keep the selection; it starts at 0, the
        /// first dot.
        /// </summary>
        int _selectedIndex;

        public PagerIndicatorDots()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = DotSize;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Marks the dot of the item at index as the one shown.
        /// </summary>
        public void SelectedItemChanged(int index)
        {
            // The index is stored even when no dot has it, which leaves every dot light until
            // enough dots exist for it to show.
            _selectedIndex = index;
            for (var i = 0; i < Children.Count; i++)
            {
                Children[i].BackgroundColor = i == index ? SelectedDotColor : DotColor;
            }
        }

        void CreateDots()
        {
            Children.Clear();
            if (ItemsSource != null)
            {
                // Items are only counted when ItemsSource itself is replaced; adding to or
                // removing from the same collection adds or removes no dot.
                foreach (var item in ItemsSource)
                {
                    Children.Add(new BoxView { WidthRequest = DotSize, HeightRequest = DotSize, CornerRadius = DotSize / 2 });
                }
            }
            SelectedItemChanged(_selectedIndex);
        }
    }
}
