/*
 * A collapsible tray control that builds its whole layout in code on the first Init call: a
 * carousel of tappable cards bound to the view model's Items, a row of page dots beneath it, and a
 * small tab showing an action count. The view model comes from the IoC registry and serves as both
 * binding context and state holder. Its PropertyChanged handler turns ContainsItems into showing
 * the tab and ExpandedState into Expand or Collapse calls on the main thread. Carousel scrolling
 * moves the dot selection, with currentIndex recording the centered card. Unload resets the
 * initialized flag, so a later Init builds the layout again.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.ViewModel.Engagement;
using Pelnoro.Pages.ValueConverters;
using Pelnoro.Utils;
using Xamarin.Forms;
using System;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using FFImageLoading.Forms;
using Xamarin.Forms.Xaml;
namespace Pelnoro.Components.PageControls
{
    /// <summary>
    ///     Implementation of <see cref="ExpandableTray" />
    ///     Displays SubOnboarding engagement cards once at start of activating user lifecycle
    /// </summary>
    public class SubOnboardingTray : ExpandableTray
    {
        /// <summary>
        /// Created in Init; the scroll handler pushes the centered card index into it.
        /// </summary>
        private PagerIndicatorDots dotIndicators;
        private CarouselView carouselView;

        /// <summary>
        ///     Default constructor 
        /// </summary>
        public SubOnboardingTray()
        {
        }

        /// <summary>
        /// Stops Init from building the layout and subscribing a second time; only Unload sets it
        /// back to false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Index last pushed to the dots. It starts at 0, so scrolling that keeps the first card
        /// centered never updates the dots.
        /// </summary>
        private int currentIndex;

        /// <summary>
        ///     Abstraction for <see cref="ExpandableTray" />
        /// </summary>
        public SubOnboardingTrayViewModel ViewModel { get; set; }

        /// <summary>
        ///     Initializes the control. Sets the viewModel and various controls
        /// </summary>
        public void Init()
        {
            // Exceptions during the build are logged, not rethrown. Because the flag is only set
            // at the end of the block, a failed build leaves it false and a later Init call tries
            // again.
            try
            {
                if (!_isInitialized)
                {
                    // Every string binding path below (ContainsItems, Items, ExpandTabVisible,
                    // ActionCountString) resolves against this view model once it becomes the
                    // BindingContext.
                    ViewModel = IoCRegistry.Locate<SubOnboardingTrayViewModel>(true, true);
                    BindingContext = ViewModel;
                    // The handler is attached before the state assignments below, so changes they
                    // raise already reach it.
                    ViewModel.PropertyChanged += ViewModel_PropertyChanged;
                    ViewModel.ExpandedState = ExpandedState.Collapsed;

                    // To overcome width issue only in iOS
                    // where Carousel View cards are not
                    // displayed first load, generate empty card
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Setting ContainsItems makes the tray and holder visible before any
                        // content has loaded.
                        ViewModel.ContainsItems = true;
                    };
                    // False here hides the tab and shows the carousel, grid and dots, which bind
                    // to the same flag through InverseBoolConverter.
                    ViewModel.ExpandTabVisible = false;
                    var holderLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = 0,
                        Padding = 0,
                        BackgroundColor = (Color) Application.Current.Resources["Primary2Color"]
                    };
                    // The holder and the tray itself both hide whenever ContainsItems is false.
                    holderLayout.SetBinding(IsVisibleProperty, "ContainsItems");
                    
                    this.SetBinding(IsVisibleProperty, "ContainsItems");

                    // The first row takes the remaining height and the second is fixed at 24 units
                    // for the page dots.
                    var grid = new Grid
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = { 
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(24) }
                        }
                    };
                    ////carousel item
                    carouselView = new CarouselView()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = ResourceUtil.GetPlatformAdjustedValue<double>("SubOnboardingTrayHeight"),
                        AutomationId = "carouselView",
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                        PeekAreaInsets = 40,
                        Loop = false,
                        Margin = new Thickness(0, 56, 0, 0)
                    };
                    // Spanning both rows lets the 24-unit dot row overlay the bottom of the
                    // carousel's area instead of sitting below it.
                    Grid.SetRowSpan(carouselView, 2);
                    carouselView.SetBinding(ItemsView.ItemsSourceProperty, "Items");
                    // Scrolled fires repeatedly during a swipe; the handler filters these by
                    // centered index.
                    carouselView.Scrolled += CarouselView_Scrolled;

                    // Each card's binding context is one element of Items, so Title, Text,
                    // ImageSvg, PrimaryColor and Id are read from that element. The tap command,
                    // however, is taken from the tray's ViewModel when the template runs.
                    var itemTemplate = new DataTemplate(() =>
                    {
                        var layout = new StackLayout()
                        {
                            WidthRequest = 300,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        var frame = new FrameWithShadowEffect
                        {
                            CornerRadius = 8,
                            Padding = 16,
                            ShadowRadius = (float) Application.Current.Resources["CardsShadowRadius"], 
                            HeightRequest = ResourceUtil.GetPlatformAdjustedValue<double>("SubOnboardingTrayCardHeight"),
                            WidthRequest = ResourceUtil.GetPlatformAdjustedValue<double>("SubOnboardingTrayCardWidth"),
                            Margin = new Thickness(8, 0, 8, 0),
                            HasShadow = true,
                            ShadowColor = (Color) Application.Current.Resources["Primary2Color"]
                        };

                        // The item's PrimaryColor string is converted to the card background by
                        // StringToColorConverter, constructed with the white color resource.
                        frame.SetBinding(BackgroundColorProperty, "PrimaryColor", BindingMode.Default, new StringToColorConverter((Color) Application.Current.Resources["WhiteColor"]));
                        StackLayout outerLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            AutomationId = "outerLayout",
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        var textLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical
                        };
                        var titleLabel = new BDLabel
                        {
                            Style = (Style) Application.Current.Resources["SubonboardingTrayHeaderLabelStyle"],
                            AutomationId = "titleLabel"
                        };

                        var textLabel = new BDLabel
                        {
                            Style = (Style) Application.Current.Resources["SubonboardingTrayHintLabelStyle"],
                            AutomationId = "contentLabel"
                        };
                        
                        var image = new BDImage
                        {
                            WidthRequest = 80,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                        };


                        image.SetBinding(CachedImage.SourceProperty, "ImageSvg");
                        titleLabel.SetBinding(Label.TextProperty, "Title");
                        textLabel.SetBinding(Label.TextProperty, "Text");

                        // Every card uses the same view model command; only the parameter differs
                        // from card to card.
                        var onTappedGestureRecognizer = new TapGestureRecognizer
                        {
                            Command = ViewModel.OnLinkToEngagement
                        };

                        // The tapped item's Id becomes the command parameter.
                        onTappedGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                        frame.GestureRecognizers.Add(onTappedGestureRecognizer);

                        textLayout.Children.Add(titleLabel);
                        textLayout.Children.Add(textLabel);
                        outerLayout.Children.Add(textLayout);
                        outerLayout.Children.Add(image);
                        
                        frame.Content = outerLayout;
                        layout.Children.Add(frame);
                        return layout;
                    });

                    //Expand tab for engagements
                    var expandTab = new Frame
                    {
                        CornerRadius = 14,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        BackgroundColor = (Color) Application.Current.Resources["Accent12Color"],
                        Padding = new Thickness(8, 3, 8, 3),
                        Margin = new Thickness(0, 0, 0, 8),
                        HasShadow = false,
                        HeightRequest = 24
                    };

                    var innerExpandTabStackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0,
                    };

                    // Fixed 8x8 dot icon placed before the count text inside the tab.
                    var iconImage = new BDImage()
                    {
                        Source = ImageSource.FromFile("whitedot.svg"),
                        HeightRequest = 8,
                        WidthRequest = 8,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    var countLabel = new BDLabel
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = (Color) Application.Current.Resources["WhiteColor"],
                        AutomationId = "ActionCountLabel",
                        FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("SubonboardingTrayHintFontSize"),
                        FontAttributes = FontAttributes.Bold,
                        Margin = new Thickness(7, 0, 0, 0)
                    };

                    // The tab text comes from ActionCountString on the view model, not from the
                    // items.
                    countLabel.SetBinding(Label.TextProperty, "ActionCountString");
                    innerExpandTabStackLayout.Children.Add(iconImage);
                    innerExpandTabStackLayout.Children.Add(countLabel);
                    expandTab.Content = innerExpandTabStackLayout;

                    // The tab is visible exactly when the carousel, grid and dots are hidden,
                    // because those three bind to the same flag inverted.
                    expandTab.SetBinding(IsVisibleProperty, "ExpandTabVisible");

                    carouselView.ItemTemplate = itemTemplate;
                    carouselView.SetBinding(IsVisibleProperty, "ExpandTabVisible", converter: new InverseBoolConverter());
                    grid.Children.Add(carouselView, 0 , 0);
                    grid.SetBinding(IsVisibleProperty, "ExpandTabVisible", converter: new InverseBoolConverter());
                    dotIndicators = new PagerIndicatorDots
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Padding = 0
                    };

                    dotIndicators.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Items");
                    dotIndicators.SetBinding(IsVisibleProperty, "ExpandTabVisible", converter: new InverseBoolConverter());

                    grid.Children.Add(dotIndicators, 0, 1);

                    holderLayout.Children.Add(grid);
                    holderLayout.Children.Add(expandTab);

                    // Content loading starts without being awaited, so Init returns before Items
                    // arrive and the bindings pick them up later. Failures are only logged.
                    ViewModel.GetSubOnBoardingContent(false).
                        ContinueWithExceptionLogging("Failed to get subonboarding content");

                    // The holder is attached only after it is fully assembled, and the initialized
                    // flag is set last.
                    Children.Add(holderLayout);
                    _isInitialized = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failure to init CarouselView", ex);
            }
        }

        private void CarouselView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Events without arguments, or arriving when no view model is set, are ignored.
            if (e == null || ViewModel == null)
            {
                return;
            }
            try
            {
                // Example: while swiping from card 0 to card 1, events keep reporting
                // CenterItemIndex 0 and are skipped. The first event reporting 1 updates the dots
                // once.
                if (currentIndex != e.CenterItemIndex)
                {
                    IncrementDotIndicators(e.CenterItemIndex);
                }
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException is logged as a warning, which the message ties to a
                // scroll arriving after unload, and is then swallowed.
                Logger.Warn("Scroll sent on logout while SubOnBoarding was unloaded", ex);
            }
            catch (Exception ex)
            {
                // Any other exception is logged and rethrown to the code raising the event.
                Logger.Error("Failure to scroll CarouselView");
                throw ex;
            }
        }

        /// <summary>
        /// Updates the dot selection first and then records the index, so the next scroll event
        /// compares against the new position.
        /// </summary>
        private void IncrementDotIndicators(int newIndex)
        {
            dotIndicators.SelectedItemChanged(newIndex);
            currentIndex = newIndex;
        }

        /// <summary>
        /// The finalizer detaches the handler from the view model if one was located.
        /// </summary>
        ~SubOnboardingTray()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // The first time ContainsItems turns true while the tray is collapsed and the tab
                // is hidden, the tab is shown. Through the inverse bindings, this also hides the
                // carousel, grid and dots.
                if (e.PropertyName == "ContainsItems" && ViewModel.ContainsItems && ViewModel.ExpandedState == ExpandedState.Collapsed &&
                    !ViewModel.ExpandTabVisible)
                {
                    ViewModel.ExpandTabVisible = true;
                }
                if (e.PropertyName.Equals("ExpandedState"))
                {
                    // The switch reads ExpandedState when the delegate runs on the main thread,
                    // not when the event fired. Values other than Expanded and Collapsed do
                    // nothing.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        switch (ViewModel.ExpandedState)
                        {
                            case ExpandedState.Expanded:
                                Expand();
                                break;
                            case ExpandedState.Collapsed:
                                Collapse();
                                break;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors raised while dispatching expand or collapse are logged and not rethrown.
                Logger.Error("Failure to expand/collapse CarouselView", ex);
            }
        }

        /// <summary>
        /// UnSubscribe events and clear view
        /// </summary>
        public void Unload()
        {
            // Clearing the flag lets Init rebuild the layout. Cleanup is called without a null
            // check, so Unload needs Init to have located the view model first.
            _isInitialized = false;
            Children.Clear();
            ViewModel.Cleanup();
        }
    }
}
