/*
 * Draws a horizontal progress bar as two rounded frames stacked in the XAML MainContainer: a
 * full-size track and an active frame whose proportional width follows ProgressPercent. Three
 * bindable properties drive it. Each property-changed callback casts the bindable back to
 * ProgressBar and adjusts ProgressFrame or BaseFrame directly. The frames are built in the
 * constructor after InitializeComponent, so every callback relies on the constructor having run
 * first.
 */
using System.Collections.Generic;
using System.Reflection;

using Xamarin.Forms;
#pragma warning disable RCS1003 // Add braces to if-else block.

namespace Pelnoro.Components
{
    public partial class ProgressBar : ContentView
    {
        /// <summary>
        /// The value is treated as a 0–100 percentage, which the callback converts to a layout
        /// fraction.
        /// </summary>
        public static BindableProperty ProgressPercentProperty = BindableProperty.Create(
            propertyName: "ProgressPercent",
            returnType: typeof(double),
            declaringType: typeof(ProgressBar),
            defaultValue: null,
            propertyChanged: (bindable, oldV, newV) => ((ProgressBar)bindable).UpdateProgressPercent((double)oldV, (double)newV));

        public static BindableProperty ProgressColorProperty = BindableProperty.Create(
            propertyName: "ProgressColor",
            returnType: typeof(Color),
            declaringType: typeof(ProgressBar),
            defaultValue: null,
            propertyChanged: (bindable, oldV, newV) => ((ProgressBar)bindable).UpdateProgressColor((Color)oldV, (Color)newV));

        /// <summary>
        /// Only a change to true has a visible effect; see AddGradientToProgressBar.
        /// </summary>
        public static BindableProperty ShowGradientProgressBarProperty = BindableProperty.Create(
            propertyName: "ShowGradientProgressBar",
            returnType: typeof(bool),
            declaringType: typeof(ProgressBar),
            defaultValue: null,
            propertyChanged: (bindable, oldV, newV) => ((ProgressBar)bindable).AddGradientToProgressBar((bool)newV));

        private Frame BaseFrame;
        private Frame ProgressFrame;

        public ProgressBar()
        {
            InitializeComponent();

            // Loads the stylesheet that supplies the progressBar, baseBar and activeBar style
            // classes used by both frames. It is an embedded resource, looked up by name in this
            // assembly.
            Resources.Add(Xamarin.Forms.StyleSheets.StyleSheet.FromAssemblyResource(typeof(ProgressBar).GetTypeInfo().Assembly, "Pelnoro.Components.Styles.ProgressBar.css"));

            BaseFrame = new Frame
            {
                StyleClass = new List<string>() { "progressBar", "baseBar" },
                HasShadow = false,
                Padding = 0,
                Margin = 0,
                CornerRadius = 6
            };

            // The track is added before ProgressFrame, so the active bar is drawn on top of it.
            MainContainer.Children.Add(BaseFrame);
            AbsoluteLayout.SetLayoutFlags(BaseFrame, AbsoluteLayoutFlags.All);
            // All-proportional flags with bounds (0,0,1,1) make the track fill the container.
            AbsoluteLayout.SetLayoutBounds(BaseFrame, new Rectangle(0, 0, 1, 1));

            ProgressFrame = new Frame
            {
                StyleClass = new List<string>() { "progressBar", "activeBar" },
                HasShadow = false,
                Padding = 0,
                Margin = 0,
                CornerRadius = 6
            };

            MainContainer.Children.Add(ProgressFrame);
            // Only the size is proportional, so X and Y stay absolute at 0 and the bar grows from
            // the left edge.
            AbsoluteLayout.SetLayoutFlags(ProgressFrame, AbsoluteLayoutFlags.SizeProportional);
            // The bar starts at 5% width, the same floor that UpdateProgressPercent keeps.
            AbsoluteLayout.SetLayoutBounds(ProgressFrame, new Rectangle(0, 0, .05, 1));
        }

        public double ProgressPercent
        {
            get { return (double)GetValue(ProgressPercentProperty); }
            set { SetValue(ProgressPercentProperty, value); }
        }

        private void UpdateProgressPercent(double oldPercent, double newPercent)
        {
            // Values of 5 or less leave the previous width in place, so the bar keeps the last
            // accepted width. For example, 3 after 40 keeps the bar at 40%.
            if (newPercent > 5) // Too small looks bad
            {
                // Converts percent to a fraction: 40 gives a width of 0.4 of the container at full
                // height.
                AbsoluteLayout.SetLayoutBounds(ProgressFrame, new Rectangle(0, 0, newPercent / 100, 1));
            }
        }

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        private void UpdateProgressColor(Color oldColor, Color newColor)
        {
            // Sets a plain color on the active frame. With the gradient on, a Background brush is
            // also set on the same frame.
            ProgressFrame.BackgroundColor = newColor;
        }

        public bool ShowGradientProgressBar
        {
            get { return (bool)GetValue(ShowGradientProgressBarProperty); }
            set { SetValue(ShowGradientProgressBarProperty, value); }
        }

        private void AddGradientToProgressBar(bool ShowGradientProgressBar)
        {
            if (ShowGradientProgressBar)
            {
                // Builds a horizontal gradient from (0,0) to (1,0), fading from Accent12Color at
                // 10% of the width to BgPointColor at the right end. The colors are read from the
                // app-wide resources at the moment the property changes.
                ProgressFrame.Background = new LinearGradientBrush()
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 0),
                    GradientStops = new GradientStopCollection()
                    {
                        new GradientStop(
                            color: (Color) Application.Current.Resources["Accent12Color"],
                            offset: 0.1f),
                        new GradientStop(
                            color: (Color) Application.Current.Resources["BgPointColor"],
                            offset: 1)
                    }
                };
                BaseFrame.BackgroundColor = (Color)Application.Current.Resources["ProgressBarTrackColor"];
                // The track gets its own color and is faded to 30% so that the gradient bar stands
                // out.
                BaseFrame.Opacity = 0.3;
            }
        }
    }
}
