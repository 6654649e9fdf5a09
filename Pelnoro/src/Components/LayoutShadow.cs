/*
 * Draws a four-unit edge shadow as two two-unit BoxView strips of different colors stacked side by
 * side. Setting Position clears the children and rebuilds them in PositionShadow, which picks the
 * orientation, the size of the strips and their order for the chosen edge.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public enum LayoutShadowPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public class LayoutShadow : StackLayout
    {
        public static BindableProperty PositionProperty = BindableProperty.Create(nameof(Position),
            typeof(LayoutShadowPosition), typeof(LayoutShadow), null, BindingMode.OneWay,
            propertyChanged: (bindable, oldV, newV) =>
            {
                ((LayoutShadow) bindable).UpdatePosition((LayoutShadowPosition) oldV, (LayoutShadowPosition) newV);
            });

        /// <summary>
        /// Both strips are created once in the constructor and moved between positions;
        /// PositionShadow only clears and re-adds them, never recreates them.
        /// </summary>
        private BoxView DarkGradient;
        private BoxView LightGradient;

        public LayoutShadow()
        {
            Spacing = 0;
            DarkGradient = new BoxView() {BackgroundColor = Color.FromHex("#e7e5e1")};
            LightGradient = new BoxView() {BackgroundColor = Color.FromHex("#f5f5f1")};
            PositionShadow();
        }

        public LayoutShadowPosition Position
        {
            get { return (LayoutShadowPosition) GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private void UpdatePosition(LayoutShadowPosition oldPos, LayoutShadowPosition newPos)
        {
            Position = newPos;
            PositionShadow();
        }

        private void PositionShadow()
        {
            Children.Clear();
            Orientation = StackOrientation.Vertical;
            // Orientation and size requests are reset first, because a side case only sets the
            // dimension it controls; -1 clears a request left over from an earlier position.
            WidthRequest = HeightRequest = -1;
            switch (Position)
            {
                // Left and Right place the strips across a horizontal stack that is four units
                // wide, with each strip stretched to the full height.
                case LayoutShadowPosition.Left:
                    Orientation = StackOrientation.Horizontal;
                    WidthRequest = 4;
                    DarkGradient.WidthRequest = LightGradient.WidthRequest = 2;
                    DarkGradient.VerticalOptions = LightGradient.VerticalOptions = LayoutOptions.FillAndExpand;
                    Children.Add(DarkGradient);
                    // DarkGradient is added first for Left and Top and last for Right and Bottom,
                    // so it always sits on the edge that Position names.
                    Children.Add(LightGradient);
                    break;
                // Top and Bottom keep the vertical orientation and a four-unit height, with each
                // strip stretched to the full width.
                case LayoutShadowPosition.Top:
                    HeightRequest = 4;
                    DarkGradient.HeightRequest = LightGradient.HeightRequest = 2;
                    DarkGradient.HorizontalOptions = LightGradient.HorizontalOptions = LayoutOptions.FillAndExpand;
                    Children.Add(DarkGradient);
                    Children.Add(LightGradient);
                    break;
                case LayoutShadowPosition.Right:
                    Orientation = StackOrientation.Horizontal;
                    WidthRequest = 4;
                    DarkGradient.WidthRequest = LightGradient.WidthRequest = 2;
                    DarkGradient.VerticalOptions = LightGradient.VerticalOptions = LayoutOptions.FillAndExpand;
                    Children.Add(LightGradient);
                    Children.Add(DarkGradient);
                    break;
                case LayoutShadowPosition.Bottom:
                    HeightRequest = 4;
                    DarkGradient.HeightRequest = LightGradient.HeightRequest = 2;
                    DarkGradient.HorizontalOptions = LightGradient.HorizontalOptions = LayoutOptions.FillAndExpand;
                    Children.Add(LightGradient);
                    Children.Add(DarkGradient);
                    break;
            }
        }
    }
}
