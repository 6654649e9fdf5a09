/*
 * Draws the segments as a horizontal row of rounded boxes that share the width equally, and
 * rebuilds the whole row whenever either count changes.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// Progress through a program as SegmentCount segments, of which the first SegmentCompleted
    /// are filled.
    /// </summary>
    public class GradientProgressBar : ContentView
    {
        /// <summary>
        /// Each change of either count clears and recreates every box, so setting both counts
        /// rebuilds the row twice; at the default of 0 the row stays empty.
        /// </summary>
        public static readonly BindableProperty SegmentCountProperty =
            BindableProperty.Create(nameof(SegmentCount), typeof(int), typeof(GradientProgressBar), 0,
                propertyChanged: (bindable, oldV, newV) => ((GradientProgressBar)bindable).Render());

        public static readonly BindableProperty SegmentCompletedProperty =
            BindableProperty.Create(nameof(SegmentCompleted), typeof(int), typeof(GradientProgressBar), 0,
                propertyChanged: (bindable, oldV, newV) => ((GradientProgressBar)bindable).Render());

        readonly StackLayout _segments;

        public GradientProgressBar()
        {
            _segments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, HeightRequest = 8 };
            Content = _segments;
        }

        public int SegmentCount
        {
            get => (int)GetValue(SegmentCountProperty);
            set => SetValue(SegmentCountProperty, value);
        }

        public int SegmentCompleted
        {
            get => (int)GetValue(SegmentCompletedProperty);
            set => SetValue(SegmentCompletedProperty, value);
        }

        void Render()
        {
            _segments.Children.Clear();
            // Boxes at an index below SegmentCompleted take Primary1Color and the rest Gray2Color:
            // count 5 with 2 completed gives two filled and three gray boxes, a completed count
            // above the segment count fills all of them, and a negative one fills none.
            for (var i = 0; i < SegmentCount; i++)
            {
                _segments.Children.Add(new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 4,
                    BackgroundColor = (Color)Application.Current.Resources[i < SegmentCompleted ? "Primary1Color" : "Gray2Color"]
                });
            }
        }
    }
}
