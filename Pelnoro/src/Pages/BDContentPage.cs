/*
 * Provides the abstract base for the app's Xamarin.Forms pages: it applies a shared control
 * template and finds the template's parts by name, then connects the page to a BaseBDViewModel
 * while the page is on screen. The constructor must set ControlTemplate before anything reads a
 * template part such as SubOnboardingTray, SafeArea or NavBorder, because every one of those
 * getters searches the applied template. OnAppearing attaches view model, tray, message queue and
 * layout handlers, and OnDisappearing removes them. Between those two calls the page shows or
 * hides the no-internet banner, slides content under an expandable sub-onboarding tray, and covers
 * tabbed home pages with a sync-in-progress overlay until a completed SyncMessage arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Extensions;
using Pelnoro.Pages.Templates;
using Xamarin.Forms;
using Pelnoro.Components.PageControls;

namespace Pelnoro.Pages
{
    /// <summary>
    /// Subclasses supply the content and may set ContainerView, NoInternetNoticeText and
    /// SettingsButton. They can override the virtual hooks NoInternetMessageChanged,
    /// OnViewModelPropertyChanged and OnKeyBoard.
    /// </summary>
    public abstract class BDContentPage : ContentPage
    {
        /// <summary>
        /// Holds the showTopNav choice from the constructor. AdjustSafeArea, AdjustNavigationbar
        /// and DisplayBackButton read it to put the native navigation bar back after the
        /// no-internet banner turns it off.
        /// </summary>
        bool isNavBarVisible;
        /// <summary>
        /// Color given back to SafeArea whenever the connectivity message hides. It starts as the
        /// constructor's topNavBackgroundColor.
        /// </summary>
        public Color SafeAreaColor { get; set; }

        /// <summary>
        /// Resolved once in the constructor. OnAppearing and UpdateSyncProgressView register the
        /// SafeAreaInset and SyncMessage handlers on it, and OnDisappearing unregisters both.
        /// </summary>
        private readonly IMessageQueue messageQueue;

        #region local preferences
        /// <summary>
        /// Resolved from the IoC registry on every access, not cached. HandleSyncProgress reads and
        /// clears the analytics start marker through it.
        /// </summary>
        protected ILocalPreferences LocalPreferences =>
            IoCRegistry.Locate<ILocalPreferences>();
        #endregion

        /// <summary>
        /// Set only by RenderTopNavigationBar: a new TopNavigationView when the top nav is shown,
        /// otherwise null. PageTitle, PageSubtitle and HasBackButton forward to it and ignore
        /// writes while it is null.
        /// </summary>
        protected BaseTopNavigationView NavigationBarView;
        /// <summary>
        /// Optional banner text. When it is null the NoInternetNotification keeps whatever text it
        /// already has.
        /// </summary>
        protected string NoInternetNoticeText;
        /// <summary>
        /// Only ever set to true in this class, once the tray reports items.
        /// CheckToHideSubOnBoarding and CheckToShowSubOnBoarding do nothing while it is false.
        /// </summary>
        protected bool HasSubOnBoarding;
        /// <summary>
        /// Scrollable content that collapses an expanded tray when the user scrolls it. Only
        /// ScrollView and ListView get a handler; any other view type, or null, is ignored by the
        /// switch statements.
        /// </summary>
        protected View ContainerView;

        BaseBDViewModel _viewModel;
        bool _useSafeAreaInset;

        /// <summary>
        /// Chains to the main constructor with no view model, a visible top nav and a white nav
        /// background, so the sub-onboarding tray is hidden.
        /// </summary>
        public BDContentPage() : this(null, true, Color.White)
        {
        }

        /// <summary>
        /// The order below matters: the template is applied first, then the tray and top nav are
        /// set up from its parts, then the view model is attached last, so its PropertyChanged
        /// handler starts against a fully built page.
        /// </summary>
        public BDContentPage(
            BaseBDViewModel viewModel,
            bool showTopNav,
            Color topNavBackgroundColor,
            bool topMarginForFullPage = false)
        {
            // The "PgBackgroundColor" key must exist in the application resources; the cast
            // expects a Color value.
            BackgroundColor = (Color)Application.Current.Resources["PgBackgroundColor"];

            ControlTemplate = new BDContentPageTemplate();

            // The tray is initialised only for pages that are not RootPage and whose view model
            // sets CheckSubOnBoarding; those pages also drop their padding. Every other page hides
            // the tray.
            if (!(this is RootPage) && viewModel != null && viewModel.CheckSubOnBoarding)
            {
                SubOnboardingTray.Init();
                AddGestureRecognizersToSubOnBoardingTray();
                Padding = new Thickness(0);
            }
            else
            {
                SubOnboardingTray.IsVisible = false;
            }

            isNavBarVisible = showTopNav;
            // The native back button is always hidden, and the native bar is shown only when
            // showTopNav is true.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, showTopNav);

            messageQueue = IoCRegistry.Locate<IMessageQueue>();

            // RenderTopNavigationBar also writes isNavBarVisible when the bar is visible. It
            // creates NavigationBarView before ViewModel is set.
            RenderTopNavigationBar(isVisible: showTopNav, topMarginForFullPage);
            // The chained assignment gives SafeAreaColor and the SafeArea strip the same color, so
            // HideConnectivityMessage can restore it later.
            SafeAreaColor = SafeArea.BackgroundColor = topNavBackgroundColor;
            PageLayout.BackgroundColor = Color.White;
            // The ViewModel setter subscribes OnViewModelPropertyChanged. BindingContext is set to
            // the same object so that bindings in subclasses resolve against it.
            ViewModel = viewModel;
            BindingContext = viewModel;

            // Keyboard messages are routed to the overridable OnKeyBoard through
            // OnKeyBoardStateChanged.
            IoCRegistry.Locate<IMessageQueue>()
                .Register<KeyboardStateMessage>(this, OnKeyBoardStateChanged);
        }

        /// <summary>
        /// Does nothing when the template has no element named "FloatingButton". Otherwise it shows
        /// the button, attaches press feedback and applies the platform shadow.
        /// </summary>
        protected void DisplayFloatingButton()
        {
            if(FloatingButton == null)
            {
                return;
            }

            FloatingButton.IsVisible = true;

            AddTouchEffect(FloatingButton);

            // iOS gets a softer shadow (radius 10, 30% black) than other platforms (radius 20, 80%
            // black).
            FloatingButton.ShadowRadius =
                Device.RuntimePlatform == Device.iOS ? 10 : 20;

            FloatingButton.ShadowColor =
                Device.RuntimePlatform == Device.iOS ? Color.FromRgba(0, 0, 0, 0.3) : Color.FromRgba(0, 0, 0, 0.8);
        }

        /// <summary>
        /// Wraps the view in a capturing TouchEffect whose events go to OnTouchEffectAction, which
        /// always drives the floating log button's image and command whatever view raised the
        /// touch.
        /// </summary>
        protected void AddTouchEffect(View layout)
        {
            var effect = new TouchEffect
            {
                Capture = true
            };

            effect.TouchAction += OnTouchEffectAction;

            layout.Effects.Add(effect);
        }

        /// <summary>
        /// A press swaps in the pressed image. A release restores the normal image and runs
        /// GoToDataLogCommand on the main thread. A move or cancel restores the normal image after
        /// 500 ms without running the command.
        /// </summary>
        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            var element = sender.GetType();
            View current = (View)sender;

            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        FloatingButtonImage.Source = "nav_log_button_Click.svg";
                    });
                    break;

                case TouchActionType.Released:
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        FloatingButtonImage.Source = "nav_log_button.svg";
                        ViewModel.GoToDataLogCommand.Execute(null);
                    });
                    break;

                case TouchActionType.Moved:
                case TouchActionType.Cancelled:
                    // The timer callback returns false, so it fires exactly once per Moved or
                    // Cancelled event.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            FloatingButtonImage.Source = "nav_log_button.svg";
                        });
                        return false;
                    });
                    break;
            }
        }

        /// <summary>
        /// Connects the tray's tap and vertical swipes to its view model commands. Swiping up and
        /// down map to OnSwipeUpCommand and OnSwipeDownCommand, which change ExpandedState, and
        /// SubOnBoardingViewModel_PropertyChanged reacts to that change.
        /// </summary>
        void AddGestureRecognizersToSubOnBoardingTray()
        {
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = SubOnboardingTray.ViewModel.OnTappedCommand
            };

            var tapGestureSwipeUpRecognizer = new TapGestureRecognizer
            {
                Command = SubOnboardingTray.ViewModel.OnSwipeUpCommand
            };

            var swipeGestureRecognizerDown = new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Down,
                Command = SubOnboardingTray.ViewModel.OnSwipeDownCommand
            };

            var swipeGestureRecognizerUp = new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Up,
                Command = SubOnboardingTray.ViewModel.OnSwipeUpCommand
            };

            SubOnboardingTray.GestureRecognizers.Add(tapGestureRecognizer);
            SubOnboardingTray.GestureRecognizers.Add(swipeGestureRecognizerUp);
            SubOnboardingTray.GestureRecognizers.Add(swipeGestureRecognizerDown);
        }

        /// <summary>
        /// Reacts to the tray view model. Expanding slides ContentPresenter and SafeArea down by
        /// ExpandMargin over 500 ms and starts watching ContainerView so scrolling collapses the
        /// tray; with ExpandMargin 200 both move to y=200. Collapsing slides both back to y=0 and
        /// stops watching.
        /// </summary>
        void SubOnBoardingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("ExpandedState"))
            {
                switch(SubOnboardingTray.ViewModel.ExpandedState)
                {
                    case LANBEREX.IDM.Mobile.ViewModel.Engagement.ExpandedState.Collapsed:
                        SafeArea.TranslateTo(0, 0, 500, Easing.CubicInOut);
                        ContentPresenter.TranslateTo(0, 0, 500, Easing.CubicInOut);
                        UnsubscribeFromGestures();
                        break;
                    case LANBEREX.IDM.Mobile.ViewModel.Engagement.ExpandedState.Expanded:
                        ContentPresenter.TranslateTo(0, SubOnboardingTray.ExpandMargin, 500, Easing.CubicIn);
                        SafeArea.TranslateTo(0, SubOnboardingTray.ExpandMargin, 500, Easing.CubicIn);
                        SetContainerGestures();
                        break;
                }
            }
            // Once the tray has items, HasSubOnBoarding latches to true. The safe-area strip is
            // then turned off on the main thread, because the tray occupies the top of the page.
            if (e.PropertyName.Equals("ContainsItems"))
            {
                if (SubOnboardingTray.ViewModel.ContainsItems)
                {
                    HasSubOnBoarding = true;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (UseSafeAreaInset && SubOnboardingTray.ViewModel.ContainsItems)
                    {
                        UseSafeAreaInset = false;
                    }
                });
            }
        }

        /// <summary>
        /// Undoes SetContainerGestures for the same ContainerView. If a subclass replaces
        /// ContainerView while the tray is expanded, the handler stays on the old view.
        /// </summary>
        void UnsubscribeFromGestures()
        {
            switch (ContainerView)
            {
                case ScrollView scrollContainer:
                    scrollContainer.Scrolled -= ScrollContainer_Scrolled;
                    break;
                case ListView listContainer:
                    listContainer.ItemAppearing -= ListView_ItemAppearing;
                    break;
            }
        }

        /// <summary>
        /// Subscribes only while the tray is expanded, so ordinary scrolling of a collapsed page
        /// runs no tray code.
        /// </summary>
        void SetContainerGestures()
        {
            switch (ContainerView)
            {
                case ScrollView scrollContainer:
                    scrollContainer.Scrolled += ScrollContainer_Scrolled;
                    break;
                case ListView listContainer:
                    listContainer.ItemAppearing += ListView_ItemAppearing;
                    break;
            }
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            CollapseSubOnBoarding();
        }

        void ScrollContainer_Scrolled(object sender, ScrolledEventArgs e)
        {
            CollapseSubOnBoarding();
        }

        /// <summary>
        /// Collapses by running OnSwipeUpCommand, and only from the Expanded state, so the many
        /// Scrolled or ItemAppearing events that follow do nothing once the tray is collapsed.
        /// </summary>
        void CollapseSubOnBoarding()
        {
            if (SubOnboardingTray.ViewModel.ExpandedState == LANBEREX.IDM.Mobile.ViewModel.Engagement.ExpandedState.Expanded)
            {
                SubOnboardingTray.ViewModel.OnSwipeUpCommand.Execute(null);
            }
        }

        /// <summary>
        /// Matches exact runtime types, so a subclass of one of these view models does not count.
        /// It dereferences ViewModel, and its caller in OnAppearing checks for null first.
        /// </summary>
        private bool IsTabbedPage =>
            ViewModel.GetType() == typeof(DashboardHomeViewModel) ||
                ViewModel.GetType() == typeof(LearnHomeViewModel) ||
                ViewModel.GetType() == typeof(GoalsHomeViewModel)||
                ViewModel.GetType() == typeof(RalrenorHomeViewModel) ||
                ViewModel.GetType() == typeof(SettingsHomeViewModel);

        /// <summary>
        /// Attaches every per-appearance handler, binds template buttons to view model commands,
        /// tells the view model it appeared, and decides whether to show the connectivity banner,
        /// the tray tab and the sync overlay.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Logging.Info($"{GetType()} is appearing");

            AdjustNavigationbar();

            if (ViewModel != null)
            {
                ViewModel.DisplayToast += HandleToast;
                // Removing before adding keeps a single handler even though the ViewModel setter
                // already subscribed it and the page may appear many times.
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                // Registers for safe-area insets. OnDisappearing unregisters this, so insets reach
                // the page only while it is visible.
                messageQueue?.Register<SafeAreaInset>(this, AdjustSafeArea);

                if (NavigationBarView != null)
                {
                    NavigationBarView.ButtonPressedCommand = ViewModel.TopNavigationCommand;
                }

                if (BottomNavigation != null)
                {
                    BottomNavigation.ButtonPressedCommand = ViewModel.BottomNavigationCommand;
                }

                // The settings button gets its command only when goals are available. It is a
                // settable property, not a template lookup, so it is null unless a subclass
                // assigns it.
                if (SettingsButton != null && ViewModel.IsGoalsAvailable)
                {
                    SettingsButton.ClickedCommand = ViewModel.GoToSettingsCommand;
                }

                ViewModel.OnPageAppearing();

                // The page's full type name is passed as the argument to the page-view logging
                // command.
                ViewModel.LogRaygunPageViewCommand.Execute(GetType().ToString());

                // The banner is checked again on each appearance. Later connectivity changes reach
                // it through OnViewModelPropertyChanged.
                if (!ViewModel.HasInternetAccess)
                {
                    DisplayNoInternetConnectivityMessage();
                }
            }

            if (SubOnboardingTray.ViewModel != null)
            {
                // Paired with the removal in OnDisappearing, so the tray handler is attached only
                // while the page is visible.
                SubOnboardingTray.ViewModel.PropertyChanged += SubOnBoardingViewModel_PropertyChanged;
                if(SubOnboardingTray.ViewModel.Items != null && SubOnboardingTray.ViewModel.ContainsItems)
                {
                    HasSubOnBoarding = true;
                    CheckToShowSubOnBoarding();
                }

                // Shows the expand tab for a collapsed tray that has items but whose tab is
                // hidden.
                if(SubOnboardingTray.ViewModel.ContainsItems && 
                    SubOnboardingTray.ViewModel.ExpandedState == LANBEREX.IDM.Mobile.ViewModel.Engagement.ExpandedState.Collapsed && 
                    !SubOnboardingTray.ViewModel.ExpandTabVisible)
                {
                    SubOnboardingTray.ViewModel.ExpandTabVisible = true;
                }
            }

            // Show SyncProgress View for Tabbed Pages if SlimSync is in progress
            if (ViewModel != null && IsTabbedPage && ViewModel.GetType() != typeof(SettingsHomeViewModel))
            {
                // The continuation may run off the UI thread. UpdateSyncProgressView marshals its
                // own work to the main thread, a faulted task is logged instead of reading Result,
                // and the layout handlers keep the overlay sized while sync runs.
                ViewModel.IsSlimSyncInProgress().ContinueWith(task =>
                {
                    if (task != null)
                    {
                        if (task.Exception != null)
                        {
                            ViewModel.LogError("Error getting slimsync status ", task.Exception);
                        }
                        else if(task.Result)
                        {
                            UpdateSyncProgressView();
                            MainLayout.LayoutChanged += MainLayout_LayoutChanged;
                            BottomNavigation.LayoutChanged += MainLayout_LayoutChanged;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Ignores every SyncMessage until IsSlimSyncComplete. It then hides and pauses the overlay
        /// on the main thread, and the dashboard re-checks onboarding first.
        /// </summary>
        void HandleSyncProgress(SyncMessage syncMessage)
        {
            if(!syncMessage.IsSlimSyncComplete)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                if(ViewModel.GetType() == typeof(DashboardHomeViewModel))
                {
                    await ViewModel.CheckUserOnboardingStatus();
                }

                SyncInprogessView.IsVisible = false;
                SyncInProgressAnimationView.Pause();

                // Analytics are sent only while the start marker preference is non-empty. The
                // displayed length is a difference in milliseconds: a start of 1000 and a current
                // time of 4500 give "3500". Clearing the marker afterwards stops a second report
                // for the same display.
                if (!string.IsNullOrEmpty(LocalPreferences.Get("AnalyticNewScreenProgressStart", string.Empty)))
                {
                    IoCRegistry.Locate<IAnalyticsService>().TrackEventInBackground("SyncInProgressRemoved", new Dictionary<string, string>
                    {
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });

                    IoCRegistry.Locate<IAnalyticsService>().TrackEventInBackground("SyncInProgressDisplayedLength", new Dictionary<string, string>
                    {
                        { "Length of Time", (DateTimeOffset.Now.ToUnixTimeMilliseconds() - syncMessage.SyncInProgressDisplayedStart.ToUnixTimeMilliseconds()).ToString() },
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });

                    LocalPreferences.Set("AnalyticNewScreenProgressStart", string.Empty);
                }
            });
        }

        /// <summary>
        /// Keeps the overlay as tall as the main layout minus the bottom bar; a main layout of 800
        /// with a bar of 60 gives 740. The value -1 means a view has not been measured yet, and in
        /// that case the height is left as it was.
        /// </summary>
        void MainLayout_LayoutChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (MainLayout.Height != -1 && BottomNavigation.Height != -1)
                {
                    SyncInprogessView.HeightRequest = MainLayout.Height - BottomNavigation.Height;
                }
            });
        }

        /// <summary>
        /// Shows the overlay on the main thread. It first sends an AnalyticSyncMessage stamped with
        /// the current time and registers for SyncMessage so HandleSyncProgress can close the
        /// overlay. It then sizes the overlay and picks an animation and header text for the exact
        /// view model type.
        /// </summary>
        void UpdateSyncProgressView()
        {
            Device.BeginInvokeOnMainThread(() =>
                {
                    var appHeight = Application.Current.MainPage.Height;
                    var appWidth = Application.Current.MainPage.Width;

                    IoCRegistry.Locate<IMessageQueue>()?.Send<AnalyticSyncMessage>(new AnalyticSyncMessage
                    {
                        SyncInProgressDisplayedStart = DateTimeOffset.Now
                    });
  
                    messageQueue.Register<SyncMessage>(this, HandleSyncProgress);
                    SyncInprogessView.IsVisible = true;

                    // Ensure that we keep the height of whole tabbed page if we failed to get main layout etc below
                    if (MainLayout.Height != -1 && BottomNavigation.Height != -1)
                    {
                        SyncInprogessView.HeightRequest = MainLayout.Height - BottomNavigation.Height;
                    }

                    // Fall back to the default screen size if hegith and width is -1.0
                    if (SyncInprogessView.Height == -1)
                    {
                        // Reading the application's main page size here supplies a fallback when
                        // the overlay itself reports -1 for height or width.
                        SyncInprogessView.HeightRequest = appHeight;
                    }

                    if (SyncInprogessView.Width == -1)
                    {
                        SyncInprogessView.WidthRequest = appWidth;
                    }

                    // Only the four home view model types get an animation and header.
                    // SettingsHomeViewModel never reaches this method from OnAppearing.
                    if(ViewModel.GetType() == typeof(DashboardHomeViewModel))
                    {
                        SyncInProgressAnimationView.Animation = "home_sync_animation.json";
                        SlimSyncHeaderText.Text = AppResources.SlimSyncHomeHeader;
                    }
                    else if(ViewModel.GetType() == typeof(LearnHomeViewModel))
                    {
                        SyncInProgressAnimationView.Animation = "learn_sync_animation.json";
                        SlimSyncHeaderText.Text = AppResources.SlimSyncLearnHeader;
                    }
                    else if (ViewModel.GetType() == typeof(GoalsHomeViewModel))
                    {
                        SyncInProgressAnimationView.Animation = "goals_sync_animation.json";
                        SlimSyncHeaderText.Text = AppResources.SlimSyncGoalsHeader;
                    }
                    else if (ViewModel.GetType() == typeof(RalrenorHomeViewModel))
                    {
                        SyncInProgressAnimationView.Animation = "ralrenor_sync_animation.json";
                        SlimSyncHeaderText.Text = AppResources.SlimSyncRalrenorHeader;
                    }
                });
        }

        /// <summary>
        /// Mirrors OnAppearing: it unregisters both message types, detaches the view model and
        /// layout handlers, and tells the view model the page disappeared.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Logging.Info($"{GetType()} is disappearing");

            messageQueue?.Unregister<SafeAreaInset>(this);
            messageQueue?.Unregister<SyncMessage>(this);

            if (ViewModel != null)
            {
                ViewModel.DisplayToast -= HandleToast;
                ViewModel.OnPageDisappearing();
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                MainLayout.LayoutChanged -= MainLayout_LayoutChanged;
                BottomNavigation.LayoutChanged -= MainLayout_LayoutChanged;
            }

            if (SubOnboardingTray.ViewModel != null)
            {
                // An expanded tray is collapsed before its handler is detached, so an
                // ExpandedState change caused by the command can still reach
                // SubOnBoardingViewModel_PropertyChanged.
                CollapseSubOnBoarding();
                SubOnboardingTray.ViewModel.PropertyChanged -= SubOnBoardingViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Only pages without a top nav size the SafeArea strip to the reported top inset. Pages
        /// with a nav bar leave the strip's height alone.
        /// </summary>
        void AdjustSafeArea(SafeAreaInset safeArea)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!isNavBarVisible)
                {
                    SafeArea.HeightRequest = safeArea.TopSafeAreaInset;
                }
            });
        }

        /// <summary>
        /// Can only turn the native bar on, never off. It restores the bar for pages built with a
        /// top nav after DisplayNoInternetConnectivityMessage has hidden it.
        /// </summary>
        void AdjustNavigationbar()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!NavigationPage.GetHasNavigationBar(this) && isNavBarVisible)
                {
                    NavigationPage.SetHasNavigationBar(this, isNavBarVisible);
                }
            });
        }

        /// <summary>
        /// Shows the no internet connectivity message.
        /// </summary>
        protected virtual void DisplayNoInternetConnectivityMessage()
        {
            // The banner shows only when the page is offline and ShowConnectivityMessage is still
            // set; otherwise the message is hidden. Any exception is logged through the view
            // model, not rethrown.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (!ViewModel.HasInternetAccess && ViewModel.ShowConnectivityMessage)
                    {
                        // Before the banner appears, the tray is unloaded where applicable and the
                        // native bar is hidden. The banner's close callback clears
                        // ShowConnectivityMessage so it stays closed.
                        CheckToHideSubOnBoarding();
                        NavigationPage.SetHasNavigationBar(this, false);
                        if (NoInternetNoticeText != null)
                        {
                            NoInternetNotification.Text = NoInternetNoticeText;
                        }

                        NoInternetNotification.IsVisible = true;
                        NoInternetNotification.OnClosedCallback = HideConnectivityMessage;

                        NoInternetMessageChanged();

                        // show the top banner if the page has custom title or has a back button
                        if (NavigationBarView != null && NavigationBarView.IsVisible)
                        {
                            // With the native bar hidden, the template's TopNavigationView stands
                            // in for it, copying the title, subtitle and back button state. Null
                            // titles become empty strings.
                            if (!string.IsNullOrEmpty(PageTitle) || !string.IsNullOrEmpty(PageSubtitle) || HasBackButton)
                            {
                                TopNavigationView.IsVisible = true;
                                NavBorder.IsVisible = true;
                                TopNavigationView.Title = string.IsNullOrEmpty(PageTitle) ? string.Empty : PageTitle;
                                TopNavigationView.Subtitle = string.IsNullOrEmpty(PageSubtitle) ? string.Empty : PageSubtitle;
                                TopNavigationView.HasBackButton = HasBackButton;
                            }
                        }
                    }
                    else
                    {
                        HideConnectivityMessage();
                    }
                }
                catch (Exception ex)
                {
                    ViewModel.LogError($"Error showing/hiding no internet connection message", ex);
                }
            });
        }
        
        /// <summary>
        /// Empty hook that runs after the banner is shown or hidden, so subclasses can adjust their
        /// layout.
        /// </summary>
        protected virtual void NoInternetMessageChanged()
        {
            
        }

        /// <summary>
        /// Close callback for the banner. Clearing ShowConnectivityMessage stops
        /// DisplayNoInternetConnectivityMessage from showing it again until the view model sets the
        /// flag once more.
        /// </summary>
        private void HideConnectivityMessage(object value)
        {
            ViewModel.ShowConnectivityMessage = false;
            HideConnectivityMessage();
        }

        /// <summary>
        /// Acts only on pages that have had tray items and whose view model no longer asks for
        /// sub-onboarding. It unloads the tray and brings back the safe-area strip.
        /// </summary>
        protected void CheckToHideSubOnBoarding()
        {
            if (HasSubOnBoarding && !ViewModel.CheckSubOnBoarding)
            {
                UseSafeAreaInset = true;
                SubOnboardingTray.Unload();
            }
        }

        /// <summary>
        /// Converse of CheckToHideSubOnBoarding: if the view model still asks for sub-onboarding,
        /// it re-initialises the tray and hides the safe-area strip.
        /// </summary>
        protected void CheckToShowSubOnBoarding()
        {
            if (HasSubOnBoarding && ViewModel.CheckSubOnBoarding)
            {
                UseSafeAreaInset = false;
                SubOnboardingTray.Init();                    
            }
        }

        /// <summary>
        /// Hides the connectivity message.
        /// </summary>
        protected virtual void HideConnectivityMessage()
        {
            // The tray and back button are restored before the safe-area strip is set from
            // UseSafeAreaInset. The banner and the template title view are hidden last, and the
            // native bar is reasserted for pages built with one.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    CheckToShowSubOnBoarding();
                    DisplayBackButton();
                    // HideConnectivityMessage is called from both the message queue and from OnViewModelPropertyChanged.
                    // When HasInternetAccess property changes first because of the data binding it tries to hide the message and then we hide it again 
                    // when we receive the message about the change. When the second hide call is called it crashes because the current thread
                    // no longer has access to the xamarin forms UI.
                    SafeArea.IsVisible = UseSafeAreaInset;
                    SafeArea.BackgroundColor = SafeAreaColor;
                    NoInternetNotification.IsVisible = false;
                    TopNavigationView.IsVisible = false;
                    NavBorder.IsVisible = false;
                    AdjustNavigationbar();

                    NoInternetMessageChanged();
                }
                catch (Exception ex)
                {
                    ViewModel.LogError($"Error hiding no internet connection message", ex);
                }
            });
        }

        /// <summary>
        /// Does nothing for pages built without a top nav. Otherwise it shows the template title
        /// view and border and turns the native bar back on.
        /// </summary>
        private void DisplayBackButton()
        {
            if (isNavBarVisible)
            {
                TopNavigationView.IsVisible = isNavBarVisible;
                NavBorder.IsVisible = true;
                NavigationPage.SetHasNavigationBar(this, isNavBarVisible);
            }
        }

        /// <summary>
        /// Toasts raised by the view model go to PageLayout. The null-conditional call skips them
        /// when the template has no PageLayout.
        /// </summary>
        private void HandleToast(object sender, ToastableMessage e)
        {
            PageLayout?.Toast(e.Message, e.Duration);
        }

        /// <summary>
        /// Defaults to false with a two-way binding. Its change callback calls UpdateShowBottomNav,
        /// which shows the bar when the new value is true; a change to false makes no visual change
        /// through this path.
        /// </summary>
        public static BindableProperty ShowBottomNavProperty = BindableProperty.Create(
            "ShowBottomNav",
            typeof(bool),
            typeof(BDContentPage),
            false,
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldV, newV) =>
            {
                ((BDContentPage)bindable).UpdateShowBottomNav((bool)oldV, (bool)newV);
            });

        /// <summary>
        /// Moves the PropertyChanged subscription from the old view model to the new one. Assigning
        /// the same instance again unsubscribes and then resubscribes it, leaving one handler.
        /// </summary>
        public BaseBDViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if(_viewModel != null)
                {
                    _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                }

                _viewModel = value;

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                }
            }
        }

        public string PageTitle
        {
            // Reads and writes go through NavigationBarView. The getter returns null and writes
            // are dropped when the page has no top nav.
            get => NavigationBarView?.Title;
            set
            {
                if (NavigationBarView != null)
                {
                    NavigationBarView.Title = value;
                }
            }
        }

        public string PageSubtitle
        {
            get => NavigationBarView?.Subtitle;
            set
            {
                if (NavigationBarView != null)
                {
                    NavigationBarView.Subtitle = value;
                }
            }
        }

        public bool HasBackButton
        {
            // Reports true when there is no navigation view, and otherwise reflects the navigation
            // view's own flag.
            get => NavigationBarView == null ? true : NavigationBarView.HasBackButton;
            set
            {
                if (NavigationBarView != null)
                {
                    NavigationBarView.HasBackButton = value;
                }
            }
        }

        /// <summary>
        /// The setter always writes SafeArea.IsVisible along with the field, even when the value is
        /// unchanged.
        /// </summary>
        public bool UseSafeAreaInset
        {
            get => _useSafeAreaInset;
            set
            {
                _useSafeAreaInset = value;
                SafeArea.IsVisible = value;
            }
        }

        /// <summary>
        /// Each template getter below caches the first non-null result of a search by element name.
        /// If the search returns null, for example because the template lacks the element, the next
        /// access searches again.
        /// </summary>
        Components.PageControls.PageLayout _pageLayout;
        protected PageLayout PageLayout
        {
            get
            {
                if (_pageLayout == null)
                {
                    _pageLayout = this.FindElementByName<PageLayout>("PageLayout");
                }

                return _pageLayout;
            }
        }

        Components.PageControls.BottomNavigationView _bottomNavigation;
        protected BottomNavigationView BottomNavigation
        {
            get
            {
                if (_bottomNavigation == null)
                {
                    _bottomNavigation = this.FindElementByName<BottomNavigationView>("BottomNavigationView");
                }
    
                return _bottomNavigation;
            }
        }

        /// <summary>
        /// Not looked up in the template; a subclass must assign it for OnAppearing to bind
        /// GoToSettingsCommand.
        /// </summary>
        protected BDImageButton SettingsButton
        {
            get;
            set;
        }

        Components.PageControls.NoInternetNotification _noInternetNotification;
        protected NoInternetNotification NoInternetNotification
        {
            get
            {
                if (_noInternetNotification == null)
                {
                    _noInternetNotification = this.FindElementByName<NoInternetNotification>("NoInternetNotification");
                }
                
                return _noInternetNotification;
            }
        }

        Components.FrameWithShadowEffect _floatingButton;
        protected FrameWithShadowEffect FloatingButton
        {
            get
            {
                if (_floatingButton == null)
                {
                    _floatingButton = this.FindElementByName<FrameWithShadowEffect>("FloatingButton");
                }

                return _floatingButton;
            }
        }

        BDImage _floatingButtonImage;
        protected BDImage FloatingButtonImage
        {
            get
            {
                if (_floatingButtonImage == null)
                {
                    // The element is found under the name "logDataButton", not
                    // "FloatingButtonImage".
                    _floatingButtonImage = this.FindElementByName<BDImage>("logDataButton");
                }

                return _floatingButtonImage;
            }
        }

        Components.PageControls.TopNavigationView _topNavigationView;
        protected TopNavigationView TopNavigationView
        {
            get
            {
                if (_topNavigationView == null)
                {
                    _topNavigationView = this.FindElementByName<TopNavigationView>("TopNavigationView");
                }

                return _topNavigationView;
            }
        }

        BoxView _safeArea;
        protected BoxView SafeArea
        {
            get
            {
                if (_safeArea == null)
                {
                    _safeArea = this.FindElementByName<BoxView>("SafeArea");
                }

                return _safeArea;
            }
        }

        BoxView _navBorder;
        protected BoxView NavBorder
        {
            get
            {
                if (_navBorder == null)
                {
                    _navBorder = this.FindElementByName<BoxView>("NavBorder");
                }

                return _navBorder;
            }
        }

        Components.PageControls.SubOnboardingTray _subOnBoardingTray;
        protected SubOnboardingTray SubOnboardingTray
        {
            get
            {
                if (_subOnBoardingTray == null)
                {
                    // The template name uses the casing "SubOnBoardingTray".
                    _subOnBoardingTray = this.FindElementByName<SubOnboardingTray>("SubOnBoardingTray");
                }

                return _subOnBoardingTray;
            }
        }

        ContentPresenter _contentPresenter;
        protected ContentPresenter ContentPresenter
        {
            get
            {
                if (_contentPresenter == null)
                {
                    _contentPresenter = this.FindElementByName<ContentPresenter>("ContentPresenter");
                }

                return _contentPresenter;
            }
        }

        StackLayout _mainLayout;
        protected StackLayout MainLayout
        {
            get
            {
                if (_mainLayout == null)
                {
                    _mainLayout = this.FindElementByName<StackLayout>("MainLayout");
                }

                return _mainLayout;
            }
        }

        Grid _syncInprogessView;
        protected Grid SyncInprogessView
        {
            get
            {
                if (_syncInprogessView == null)
                {
                    _syncInprogessView = this.FindElementByName<Grid>("SyncInprogessView");
                }

                return _syncInprogessView;
            }
        }

        BDLabel _slimSyncHeaderText;
        protected BDLabel SlimSyncHeaderText
        {
            get
            {
                if (_slimSyncHeaderText == null)
                {
                    _slimSyncHeaderText = this.FindElementByName<BDLabel>("SlimSyncHeaderText");
                }

                return _slimSyncHeaderText;
            }
        }
        
        Lottie.Forms.AnimationView _syncInProgressAnimationView;
        protected Lottie.Forms.AnimationView SyncInProgressAnimationView
        {
            get
            {
                if (_syncInProgressAnimationView == null)
                {
                    // The template name is "animationView".
                    _syncInProgressAnimationView = this.FindElementByName<Lottie.Forms.AnimationView>("animationView");
                }

                return _syncInProgressAnimationView;
            }
        }
        
        /// <summary>
        /// The duration defaults to 3000 and is passed unchanged to PageLayout.Toast. Nothing
        /// happens when the template has no PageLayout.
        /// </summary>
        protected void Toast(string message, int duration = 3000)
        {
            PageLayout?.Toast(message, duration);
        }

        public bool ShowBottomNav
        {
            get => (bool)GetValue(ShowBottomNavProperty);
            set
            {
                SetValue(ShowBottomNavProperty, value);
            }
        }

        /// <summary>
        /// The page renders the bottom bar only when the new value is true, which also highlights
        /// the view model's active tab.
        /// </summary>
        void UpdateShowBottomNav(bool oldV, bool newV)
        {
            ShowBottomNav = newV;

            if (newV)
            {
                RenderBottomNavigationBar(newV);
            }
        }

        /// <summary>
        /// Defaults to false with a two-way binding. Changes go to UpdateSpinner, which shows or
        /// hides the PageLayout spinner.
        /// </summary>
        public static BindableProperty IsSpinnerShowingProperty = BindableProperty.Create(
            "IsSpinnerShowing",
            typeof(bool),
            typeof(BDContentPage),
            false,
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldV, newV) =>
            {
                ((BDContentPage)bindable).UpdateSpinner((bool)oldV, (bool)newV);
            });

        public bool IsSpinnerShowing
        {
            get => (bool)GetValue(IsSpinnerShowingProperty);
            set => SetValue(IsSpinnerShowingProperty, value);
        }

        /// <summary>
        /// Acts only on a real change. It keeps the page's IsBusy equal to the spinner state, so
        /// true shows the spinner and sets IsBusy, and false hides it and clears IsBusy.
        /// </summary>
        void UpdateSpinner(bool oldV, bool newV)
        {
            if (newV != oldV)
            {
                if (newV)
                {
                    PageLayout?.ShowSpinner();
                    IsBusy = true;
                }
                else
                {
                    PageLayout?.HideSpinner();
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// When visible, it installs a new TopNavigationView as the NavigationPage title view and
        /// shows the border. Otherwise it clears NavigationBarView, hides the border, and on
        /// Android with topMarginForFullPage pushes the content down by 24.
        /// </summary>
        protected void RenderTopNavigationBar(bool isVisible, bool topMarginForFullPage)
        {
            if (isVisible)
            {
                isNavBarVisible = isVisible;
                NavigationBarView = new TopNavigationView();
                NavigationPage.SetTitleView(this, NavigationBarView);
                NavBorder.IsVisible = true;
            }
            else
            {
                NavigationBarView = null;
                NavBorder.IsVisible = false;
                if (Device.RuntimePlatform == Device.Android & topMarginForFullPage)
                {
                    ContentPresenter.Margin = new Thickness(0, 24, 0, 0); // Status bar height is 24
                }
            }

            AdjustNavigationbar();
        }

        /// <summary>
        /// Skipped when the template has no bottom navigation. The active tab icon is set only when
        /// showing the bar with a view model present.
        /// </summary>
        void RenderBottomNavigationBar(bool isVisible)
        {
            if (BottomNavigation != null)
            {
                BottomNavigation.IsVisible = isVisible;

                if (isVisible && ViewModel != null)
                {
                    BottomNavigation.SetActiveNavIcon(ViewModel.ActiveBottomTab);
                }
            }
        }

        /// <summary>
        /// Reacts to HasInternetAccess changes by showing or hiding the banner. Overrides should
        /// call the base method to keep that behavior.
        /// </summary>
        protected virtual void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.HasInternetAccess))
            {
                DisplayNoInternetConnectivityMessage();
            }
        }

        /// <summary>
        /// Passes only the keyboard height from the message on to the overridable hook.
        /// </summary>
        void OnKeyBoardStateChanged(KeyboardStateMessage keyboardStateMessage)
        {
            OnKeyBoard(keyboardStateMessage.KeyboardHeight);
        }

        /// <summary>
        /// Empty hook that receives the keyboard height for every KeyboardStateMessage sent while
        /// the page exists.
        /// </summary>
        public virtual void OnKeyBoard(double keyboardHeight)
        {

        }
    }
}
