/*
 * Builds a tappable accordion row, stacked in this order: a header with the expander text and an
 * arrow, a hidden panel with the expanded text between two shadows, and a separator line.
 * Releasing a touch on the header fades the panel in or out over 300 ms while the arrow turns.
 * After expanding, the ScrollView passed to the constructor scrolls the row into view. Expanded
 * tracks the current state, and HasExpanded records that the panel has been opened at least once.
 */
using System;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Utils;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ExpanderLayout : StackLayout, IDisposable
    {
        private ScrollView ScrollContainer;
        private StackLayout ExpandedContainer;
        private BoxView Separator;
        private BDImage Accordion;
        string expanderText;
        string expandedText;

        /// <summary>
        /// Resolved from IoCRegistry on each access rather than cached in a field.
        /// </summary>
        protected IErrorHandler errorHandler
        {
            get
            {
                return IoCRegistry.Locate<IErrorHandler>(true, false);
            }
        }

        public bool Expanded
        {
            get;
            set;
        }

        public bool HasExpanded
        {
            get;
            set;
        }

        public ExpanderLayout(ExpanderData data, ScrollView scrollContainer)
        {
            // Both texts are required: if either is null or empty, the constructor returns before
            // adding any children, leaving an empty layout with null fields.
            if (String.IsNullOrEmpty(data.ExpanderText) || String.IsNullOrEmpty(data.ExpandedText))
                return;
            expanderText = data.ExpanderText;
            expandedText = data.ExpandedText;
            ScrollContainer = scrollContainer;

            HorizontalOptions = LayoutOptions.FillAndExpand;

            StackLayout expanderLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20),
            };
            Children.Add(expanderLayout);

            expanderLayout.Children.Add(new BDLabel
            {
                Text = expanderText,
                FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("StandardFont"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                InputTransparent = true,
                AutomationId = "Questions"
            });

            Accordion = new BDImage
            {
                Source = $"md_arrow_down.svg",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                InputTransparent = true,
                HeightRequest = 10,
                WidthRequest = 20,
            };

            // Called before the arrow and separator are added, so the panel lands in Children
            // right after the header row and above the separator.
            CreateExpandedLayout();
            expanderLayout.Children.Add(Accordion);

            TouchEffect temp = new TouchEffect { Capture = true };
            temp.TouchAction += TouchLabelActionHandler;
            // The touch handler is attached to the header row only, so touches on the expanded
            // panel do not toggle it.
            expanderLayout.Effects.Add(temp);

            Separator = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(20, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BindingContext = this,
                BackgroundColor = (Color)Application.Current.Resources["Gray2Color"]
            };

            Children.Add(Separator);
        }

        private void CreateExpandedLayout()
        {
            ExpandedContainer = new StackLayout
            {
                IsVisible = false,
                Opacity = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["Gray11Color"]
            };
            Children.Add(ExpandedContainer);

            ExpandedContainer.Children.Add(new LayoutShadow { Position = LayoutShadowPosition.Top });
            ExpandedContainer.Children.Add(new ExpandedLayout(expandedText));
            ExpandedContainer.Children.Add(new LayoutShadow { Position = LayoutShadowPosition.Bottom });
        }

        /// <summary>
        /// Pressed dims the whole layout to half opacity, and Released restores it and toggles the
        /// panel. Any other touch type only restores opacity.
        /// </summary>
        private void TouchLabelActionHandler(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    Opacity = 0.5;
                    break;
                case TouchActionType.Released:
                    Opacity = 1;
                    ToggleChildLayoutVisibility();
                    break;
                default:
                    Opacity = 1;
                    break;
            }
        }

        private void ToggleChildLayoutVisibility()
        {
            // Expanded flips only inside the fade continuation, so during each 300 ms animation it
            // still holds the previous state.
            if (Expanded)
            {
                Accordion.RotateTo(0, 300, Easing.CubicOut);
                ExpandedContainer.FadeTo(0, 300, Easing.CubicOut).ContinueWith(task =>
                {
                    // ContinueWith runs on a thread-pool thread by default, so the view changes
                    // are posted back with BeginInvokeOnMainThread; the separator reappears once
                    // the panel is hidden.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            ExpandedContainer.IsVisible = false;
                            Separator.IsVisible = true;
                        }
                        catch (Exception ex)
                        {
                            errorHandler.LogWarning(this, "Error collapsing content : ", ex);
                        }
                    });
                    Expanded = !Expanded;
                });
            }
            else
            {
                Accordion.RotateTo(180, 300, Easing.CubicIn);
                // The panel starts at opacity 0 from CreateExpandedLayout and must be made visible
                // before fading in, or the opacity change would not be shown.
                ExpandedContainer.IsVisible = true;
                ExpandedContainer.FadeTo(1, 300, Easing.CubicIn).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            HasExpanded = true;
                            Expanded = !Expanded;
                            Separator.IsVisible = false;
                            // When the scroll content is taller than the viewport, the row is
                            // scrolled to the top; otherwise MakeVisible scrolls only as far as
                            // needed. For example, content 1200 high in an 800 viewport picks
                            // Start.
                            ScrollContainer.ScrollToAsync(this, ScrollContainer.ContentSize.Height > ScrollContainer.Height
                                                        ? ScrollToPosition.Start : ScrollToPosition.MakeVisible, true);
                        }
                        catch (Exception ex)
                        {
                            errorHandler.LogWarning(this, "Error expanding content : ", ex);
                        }
                    });
                });
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Empty: disposing has no effect on the layout or its children.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion
    }
}
