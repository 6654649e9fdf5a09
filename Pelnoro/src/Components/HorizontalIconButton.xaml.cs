/*
 * Builds a pill-shaped button from a frame that holds a horizontal layout with an optional icon
 * and a label. Changes to bindable properties arrive through the Update* overrides, which copy
 * values onto the frame and then call doLayout to recompute icon size and padding. Touch effects
 * on the layout, plus one on the frame on Android, feed OnTouchEffectAction, which swaps between
 * the pressed and normal colors and fires the press callbacks on release.
 */
using System;
using System.Linq;
using LANBEREX.Common.Mobile.Effects.Touch;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalIconButton : PressableButton
    {
        /// <summary>
        /// Defaults to -1; each change is forwarded to the frame's BorderSize through
        /// UpdateBorderSize.
        /// </summary>
        public static BindableProperty BorderSizeProperty = BindableProperty.Create(nameof(BorderSize), typeof(double), typeof(HorizontalIconButton), -1.0, BindingMode.OneWay, null, (bindable, oldV, newV) => ((HorizontalIconButton)bindable).UpdateBorderSize((double)oldV, (double)newV));

        public double BorderSize
        {
            get { return (double)GetValue(BorderSizeProperty); }
            set { SetValue(BorderSizeProperty, value); }
        }

        public HorizontalIconButton()
        {
            HeightRequest = 50;
            InitializeComponent();
            InitButtonComponents(label, layout);
            // A TouchEffect is added only if the layout has none yet, so an effect already present
            // on it is not duplicated.
            if (!layout.Effects.OfType<TouchEffect>().Any())
            {
                var touchEffect = new TouchEffect() {Capture = true};
                touchEffect.TouchAction += OnTouchEffectAction;
                layout.Effects.Add(touchEffect);
            }

            addEffectOnFrame();
        }

        public BDLabel ContentLabel => label;

        public override void UpdateBackgroundColor(Color oldColor, Color newColor)
        {
            frame.BackgroundColor = newColor;
        }

        /// <summary>
        /// The frame height and the minimum sizes are set to twice the radius, so the ends are full
        /// semicircles; a radius of 25 gives a 50-unit-high button.
        /// </summary>
        public override void UpdateCornerRadius(float oldCornerRadius, float newCornerRadius)
        {
            frame.CornerRadius = newCornerRadius;
            frame.HeightRequest = newCornerRadius * 2;
            MinimumWidthRequest = newCornerRadius * 2;
            MinimumHeightRequest = newCornerRadius * 2;
            doLayout();
        }

        /// <summary>
        /// Icon alignment and size and the layout padding depend on which of IconRadius,
        /// CornerRadius, Icon and Text are set, so this is rerun after each of them changes.
        /// </summary>
        protected void doLayout()
        {
            if (Icon != null)
            {
                if (Text == null || Text == "")
                {
                    Icon.HorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    Icon.HorizontalOptions = LayoutOptions.Start;
                }
            }

            if (IconRadius != 0 && Icon != null)
            {
                Icon.WidthRequest = Icon.HeightRequest = IconRadius;
                if (CornerRadius != 0)
                {
                    // An icon-only button with rounded ends is padded by the radius on the left
                    // and eight less on the right: CornerRadius 25 gives padding 25 and 17.
                    if (Text == null || Text == "")
                    {
                        layout.Padding = new Thickness(CornerRadius, 0, CornerRadius - 8, 0);
                    }
                    else
                    {
                        layout.Padding = new Thickness(4, 0, 4, 0);
                    }
                }
                else
                {
                    layout.Padding = new Thickness(4, 0, 4, 0);
                }
            }
            else
            {
                if (CornerRadius != 0)
                {
                    if (Icon != null)
                    {
                        layout.Padding = new Thickness(4, 0, 12, 0);
                        // The icon fills the rounded height minus eight: CornerRadius 25 gives a
                        // 42-unit icon.
                        Icon.WidthRequest = Icon.HeightRequest = CornerRadius * 2 - 8;
                    }
                    else
                    {
                        layout.Padding = new Thickness(CornerRadius, 0, CornerRadius, 0);
                    }
                }
                else
                {
                    if (Icon != null)
                    {
                        // Without a corner radius the icon is sized from the frame's height
                        // request instead.
                        Icon.WidthRequest = Icon.HeightRequest = frame.HeightRequest - 8;
                    }
                    layout.Padding = new Thickness(4, 0, 4, 0);
                }
            }
        }

        public override void UpdateIconRadius(int oldRadius, int newRadius)
        {
            base.UpdateIconRadius(oldRadius, newRadius);
            doLayout();
        }

        public override void UpdateSource(ImageSource oldSource, ImageSource newSource)
        {
            // The icon is created on the first source change and inserted at index 0 so that it
            // comes before the label; doLayout then sizes it.
            if (Icon == null)
            {
                Icon = new BDImage();
                layout.Children.Insert(0, Icon);
                doLayout();
            }

            // The source is assigned when there was no previous source or the new one differs from
            // it.
            if (oldSource == null || !oldSource.Equals(newSource))
            {
                Icon.Source = newSource;
            }
        }

        protected override void UpdateIsEnabled(bool oldValue, bool newValue)
        {
            // A disabled button reuses the pressed colors for both background and text.
            frame.BackgroundColor =
                newValue == false
                    ? BackgroundColorPressed
                    : BackgroundColor;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the inner layout's background is set to match the frame's.
                layout.BackgroundColor = frame.BackgroundColor; 
            }

            label.TextColor = 
                newValue == false
                    ? TextColorPressed
                    : TextColor;
            IsEnabled = newValue;
            base.UpdateIsEnabled(oldValue, newValue);
        }

        protected void UpdateOnPressedUI()
        {
            frame.BackgroundColor = BackgroundColorPressed;
            label.TextColor = TextColorPressed;
        }

        protected void UpdateOnReleasedUI()
        {
            frame.BackgroundColor = BackgroundColor;
            label.TextColor = TextColor;
        }

        /// <summary>
        /// Pressed shows the pressed colors; Released restores the normal colors, then runs
        /// PressedCommand with a null parameter and then OnPressed with OnPressedValue. Any other
        /// touch type is ignored.
        /// </summary>
        protected override void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            if (args.Type == TouchActionType.Pressed)
            {
                UpdateOnPressedUI();
            }
            else if (args.Type == TouchActionType.Released)
            {
                UpdateOnReleasedUI();
                if (PressedCommand != null)
                    PressedCommand.Execute(null);
                if (OnPressed != null)
                    OnPressed(OnPressedValue);
            }
        }

        private void addEffectOnFrame()
        {
            // On Android a second TouchEffect is attached to the frame, using the same handler as
            // the one on the layout.
            if (Device.RuntimePlatform == Device.Android)
            {
                var touchEffect = new TouchEffect() {Capture = true};
                touchEffect.TouchAction += OnTouchEffectAction;
                frame.Effects.Add(touchEffect);
            }
        }

        public override void UpdateBorderColor(Color oldColor, Color newColor)
        {
            frame.BorderColor = newColor;
        }

        protected void UpdateBorderSize(double oldV, double newV)
        {
            frame.BorderSize = newV;
        }
    }
}
