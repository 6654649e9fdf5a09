using System.Windows.Input;
using LANBEREX.Common.Mobile.Effects.Touch;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public delegate void PressedCallback(object value);

    public delegate void BookmarkPressedCallback(string contentId, string contentType, bool isBookmarked);

    /// <summary>
    /// Hands every touch of a button on, for the chat page's own scrolling on Android.
    /// </summary>
    public delegate void TouchedAndroidHackCallback(object sender, TouchActionEventArgs args);

    public delegate void ToggleCallback(ToggleButton button);

    /// <summary>
    /// Base of the app's drawn buttons: holds their look (text, colours plain and pressed, corner
    /// radius, icon) and hands each change to the Update methods that the derived button draws
    /// with. A press runs PressedCommand and OnPressed with OnPressedValue; the derived button
    /// decides from its touches when it is pressed.
    /// </summary>
    public abstract class PressableButton : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PressableButton), null,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateText((string)oldV, (string)newV));

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(PressableButton), -1.0,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateLabel());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PressableButton), Color.Default,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateLabel());

        public static readonly BindableProperty TextColorPressedProperty = BindableProperty.Create(nameof(TextColorPressed), typeof(Color), typeof(PressableButton), Color.Default);

        /// <summary>
        /// Declared with the same name as VisualElement's BackgroundColor, so this property hides
        /// the base one: the derived button paints its own parts with it.
        /// </summary>
        public static new readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(PressableButton), Color.Default,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateBackgroundColor((Color)oldV, (Color)newV));

        public static readonly BindableProperty BackgroundColorPressedProperty = BindableProperty.Create(nameof(BackgroundColorPressed), typeof(Color), typeof(PressableButton), Color.Default);

        public static readonly BindableProperty BackgroundColorDisabledProperty = BindableProperty.Create(nameof(BackgroundColorDisabled), typeof(Color), typeof(PressableButton), Color.Default,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateBackgroundColorDisabled((Color)oldV, (Color)newV));

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PressableButton), Color.Default,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateBorderColor((Color)oldV, (Color)newV));

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(PressableButton), 0f,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateCornerRadius((float)oldV, (float)newV));

        public static readonly BindableProperty IconRadiusProperty = BindableProperty.Create(nameof(IconRadius), typeof(int), typeof(PressableButton), 0,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateIconRadius((int)oldV, (int)newV));

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(PressableButton), null,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateSource((ImageSource)oldV, (ImageSource)newV));

        public static readonly BindableProperty SourcePressedProperty = BindableProperty.Create(nameof(SourcePressed), typeof(ImageSource), typeof(PressableButton), null,
            propertyChanged: (bindable, oldV, newV) => ((PressableButton)bindable).UpdateSourcePressed((ImageSource)oldV, (ImageSource)newV));

        public static readonly BindableProperty PressedCommandProperty = BindableProperty.Create(nameof(PressedCommand), typeof(ICommand), typeof(PressableButton));

        /// <summary>
        /// The label that shows Text, set by InitButtonComponents.
        /// </summary>
        protected BDLabel btnLabel;

        /// <summary>
        /// The layout that holds the button's parts, set by InitButtonComponents.
        /// </summary>
        protected View btnLayout;

        public PressedCallback OnPressed;

        public object OnPressedValue;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color TextColorPressed
        {
            get => (Color)GetValue(TextColorPressedProperty);
            set => SetValue(TextColorPressedProperty, value);
        }

        public new Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color BackgroundColorPressed
        {
            get => (Color)GetValue(BackgroundColorPressedProperty);
            set => SetValue(BackgroundColorPressedProperty, value);
        }

        public Color BackgroundColorDisabled
        {
            get => (Color)GetValue(BackgroundColorDisabledProperty);
            set => SetValue(BackgroundColorDisabledProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public int IconRadius
        {
            get => (int)GetValue(IconRadiusProperty);
            set => SetValue(IconRadiusProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public ImageSource SourcePressed
        {
            get => (ImageSource)GetValue(SourcePressedProperty);
            set => SetValue(SourcePressedProperty, value);
        }

        public ICommand PressedCommand
        {
            get => (ICommand)GetValue(PressedCommandProperty);
            set => SetValue(PressedCommandProperty, value);
        }

        /// <summary>
        /// The icon that the derived button shows Source in, once it has one.
        /// </summary>
        public BDImage Icon { get; protected set; }

        /// <summary>
        /// Joins the button to its label and layout: the label takes the text as it stands.
        /// </summary>
        protected void InitButtonComponents(BDLabel label, View layout)
        {
            btnLabel = label;
            btnLayout = layout;
            UpdateLabel();
            UpdateLayout();
        }

        protected virtual void UpdateText(string oldText, string newText)
        {
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if (btnLabel == null)
            {
                return;
            }
            btnLabel.Text = Text;
            if (FontSize > 0)
            {
                btnLabel.FontSize = FontSize;
            }
            if (TextColor != Color.Default)
            {
                btnLabel.TextColor = TextColor;
            }
        }

        /// <summary>
        /// Lays the parts out anew; the derived button does it for its own parts.
        /// </summary>
        protected virtual void UpdateLayout()
        {
        }

        public virtual void UpdateBackgroundColor(Color oldColor, Color newColor)
        {
        }

        public virtual void UpdateBackgroundColorDisabled(Color oldColor, Color newColor)
        {
        }

        public virtual void UpdateBorderColor(Color oldColor, Color newColor)
        {
        }

        public virtual void UpdateCornerRadius(float oldCornerRadius, float newCornerRadius)
        {
        }

        public virtual void UpdateIconRadius(int oldRadius, int newRadius)
        {
        }

        public virtual void UpdateSource(ImageSource oldSource, ImageSource newSource)
        {
        }

        public virtual void UpdateSourcePressed(ImageSource oldSource, ImageSource newSource)
        {
        }

        /// <summary>
        /// Puts the button back in the look of its state.
        /// </summary>
        public virtual void ResetButtonUI()
        {
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                UpdateIsEnabled(!IsEnabled, IsEnabled);
            }
        }

        protected virtual void UpdateIsEnabled(bool oldValue, bool newValue)
        {
            UpdateEnabledLook(newValue);
        }

        /// <summary>
        /// A disabled button shows its content half transparent.
        /// </summary>
        protected virtual void UpdateEnabledLook(bool enabled)
        {
            if (Content != null)
            {
                Content.Opacity = enabled ? 1.0 : 0.5;
            }
        }

        protected abstract void OnTouchEffectAction(object sender, TouchActionEventArgs args);
    }
}
