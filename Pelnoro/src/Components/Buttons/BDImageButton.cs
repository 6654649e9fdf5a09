/*
 * Composes an icon button from a tintable image over a label. Both children are input-transparent,
 * so a tap reaches the gesture recognizer on the button itself. Every bindable property except
 * ClickedCommand forwards its new value to the image or label in its change callback.
 * ClickedCommand is only stored and is read when a tap arrives. On a tap, the recognizer's Command
 * calls SendClicked, which checks IsEnabled, raises Clicked and then runs the command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelnoro.Components.Buttons
{
    /// <summary>
    /// An icon button: a tintable image with an optional label under it. A tap raises Clicked and
    /// runs ClickedCommand.
    /// </summary>
    public class BDImageButton : ContentView
    {
        /// <summary>
        /// The change callbacks do not fire for the default values declared here, so the children
        /// keep their own defaults until a value is set.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(BDImageButton), null,
            propertyChanged: (bindable, oldV, newV) => ((BDImageButton)bindable)._image.Source = (ImageSource)newV);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(BDImageButton), Color.Default,
            propertyChanged: (bindable, oldV, newV) => ((BDImageButton)bindable)._image.TintColor = (Color)newV);

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(BDImageButton), null,
            propertyChanged: (bindable, oldV, newV) => ((BDImageButton)bindable).UpdateLabel((string)newV));

        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(BDImageButton), null,
            propertyChanged: (bindable, oldV, newV) => ((BDImageButton)bindable)._label.Style = (Style)newV);

        public static readonly BindableProperty LabelFontAttributesProperty = BindableProperty.Create(nameof(LabelFontAttributes), typeof(FontAttributes), typeof(BDImageButton), FontAttributes.None,
            propertyChanged: (bindable, oldV, newV) => ((BDImageButton)bindable)._label.FontAttributes = (FontAttributes)newV);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BDImageButton), Color.Default,
            propertyChanged: (bindable, oldV, newV) => ((BDImageButton)bindable)._label.TextColor = (Color)newV);

        /// <summary>
        /// This property has no change callback because the command is read at each tap. Rebinding
        /// it takes effect on the next tap.
        /// </summary>
        public static readonly BindableProperty ClickedCommandProperty = BindableProperty.Create(nameof(ClickedCommand), typeof(ICommand), typeof(BDImageButton));

        readonly BDImage _image;
        readonly BDLabel _label;

        public event EventHandler Clicked;

        public BDImageButton()
        {
            _image = new BDImage { Aspect = Aspect.AspectFit, InputTransparent = true };
            // The label stays hidden until UpdateLabel gets text, so an icon without a label takes
            // no space for one.
            _label = new BDLabel { IsVisible = false, HorizontalTextAlignment = TextAlignment.Center, InputTransparent = true };
            Content = new StackLayout { Spacing = 0, Children = { _image, _label } };
            // This Command has no CanExecute, so every tap reaches SendClicked, and the enabled
            // check is made there.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(SendClicked) });
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Colour that the platform paints the icon in; Default leaves the icon as it is.
        /// </summary>
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Style LabelStyle
        {
            get => (Style)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }

        public FontAttributes LabelFontAttributes
        {
            get => (FontAttributes)GetValue(LabelFontAttributesProperty);
            set => SetValue(LabelFontAttributesProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ICommand ClickedCommand
        {
            get => (ICommand)GetValue(ClickedCommandProperty);
            set => SetValue(ClickedCommandProperty, value);
        }

        /// <summary>
        /// The tap: raises Clicked, then runs ClickedCommand when it can.
        /// </summary>
        public void SendClicked()
        {
            // A disabled button neither raises Clicked nor runs the command.
            if (!IsEnabled)
            {
                return;
            }
            // Clicked is raised before the command, whether or not the command can run.
            Clicked?.Invoke(this, EventArgs.Empty);
            // A null command, or one whose CanExecute returns false, is skipped. The command
            // always receives null as its parameter.
            if (ClickedCommand?.CanExecute(null) == true)
            {
                ClickedCommand.Execute(null);
            }
        }

        void UpdateLabel(string label)
        {
            _label.Text = label;
            // Null and empty text both hide the label. For example, setting "" after "Back"
            // collapses it.
            _label.IsVisible = !string.IsNullOrEmpty(label);
        }
    }
}
