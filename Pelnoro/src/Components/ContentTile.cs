/*
 * A card made of a shadowed frame holding an image 120 high over an HTML label. Each bindable
 * property forwards its new value straight to the matching inner view in its change callback, so
 * bindings and code setters act alike. The frame is both the visible content and the layout handed
 * to the base view as TouchableLayout.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// The content library card of the coach hub: its picture over its description, which is
    /// HTML. A tap runs ClickedCommand.
    /// </summary>
    public class ContentTile : TouchableView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ContentTile), null,
                propertyChanged: (bindable, oldV, newV) => ((ContentTile)bindable)._image.Source = (ImageSource)newV);

        public static readonly BindableProperty HTMLLabelTextProperty =
            BindableProperty.Create(nameof(HTMLLabelText), typeof(string), typeof(ContentTile), null,
                propertyChanged: (bindable, oldV, newV) => ((ContentTile)bindable)._htmlLabel.Text = (string)newV);

        /// <summary>
        /// The default must be a float, 0f, to match the declared type; the frame starts with
        /// square corners until a radius is set.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(ContentTile), 0f,
                propertyChanged: (bindable, oldV, newV) => ((ContentTile)bindable)._frame.CornerRadius = (float)newV);

        readonly FrameWithShadowEffect _frame;
        readonly BDImage _image;
        readonly Label _htmlLabel;

        public ContentTile()
        {
            _image = new BDImage { Aspect = Aspect.AspectFill, HeightRequest = 120 };
            _htmlLabel = new Label { TextType = TextType.Html, AutomationId = "ContentTileText" };
            // Clipping keeps the picture inside the rounded corners. Zero padding lets the picture
            // reach the edges, while the inner ContentView pads the text by 16 on the sides and
            // bottom.
            _frame = new FrameWithShadowEffect
            {
                HasShadow = true,
                Padding = 0,
                IsClippedToBounds = true,
                Content = new StackLayout { Spacing = 12, Children = { _image, new ContentView { Padding = new Thickness(16, 0, 16, 16), Content = _htmlLabel } } }
            };
            Content = _frame;
            TouchableLayout = _frame;
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public string HTMLLabelText
        {
            get => (string)GetValue(HTMLLabelTextProperty);
            set => SetValue(HTMLLabelTextProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Shows a new description.
        /// </summary>
        public void UpdatData(string html)
        {
            // Goes through the bindable property, so the label is updated by the same callback as
            // a binding; setting the same string again does not run the callback.
            HTMLLabelText = html;
        }
    }
}
