/*
 * Builds a tappable card from a shadowed frame holding a 34×34 icon above a styled label. Each
 * bindable property pushes its new value straight into the child view through its change callback,
 * so the children show whatever was last set. The frame serves both as the Content and as the
 * TouchableLayout that TouchableView is given.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// A tool of the coach hub as a card: its icon over its name. A tap runs ClickedCommand.
    /// </summary>
    public class ActionTile : TouchableView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ActionTile), null,
                propertyChanged: (bindable, oldV, newV) => ((ActionTile)bindable)._image.Source = (ImageSource)newV);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ActionTile), null,
                propertyChanged: (bindable, oldV, newV) => ((ActionTile)bindable)._label.Text = (string)newV);

        readonly BDImage _image;
        readonly BDLabel _label;

        public ActionTile()
        {
            _image = new BDImage { WidthRequest = 34, HeightRequest = 34, HorizontalOptions = LayoutOptions.Start };
            // The style and corner radius are read from Application.Current.Resources by key, so
            // both keys must exist before a tile is built. A missing key throws from the indexer.
            _label = new BDLabel { Style = (Style)Application.Current.Resources["Font14Primary2LabelStyle"], AutomationId = "ActionTileText" };
            var frame = new FrameWithShadowEffect
            {
                HasShadow = true,
                CornerRadius = (float)Application.Current.Resources["CardsCornerRadiusSmall"],
                Padding = 12,
                Content = new StackLayout { Spacing = 8, Children = { _image, _label } }
            };
            Content = frame;
            TouchableLayout = frame;
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
