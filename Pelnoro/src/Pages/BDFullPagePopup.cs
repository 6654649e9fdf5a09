/*
 * Provides popup pages on top of Rg.Plugins.Popup. BDPopupPage holds the view model, cached
 * template lookups, toast and spinner helpers, and keyboard messages. BDPopupPage<T> creates a
 * fresh IoC-registered view model of type T and makes it the binding context. BDFullPagePopup<T>
 * adds a full-screen template, a bottom slide animation, optional safe-area padding and a close
 * icon. Base constructors run first, so the view model exists before BDFullPagePopup subscribes to
 * it. On each show, OnAppearing hooks view-model events and queues padding,
 * OnAppearingAnimationEnd builds or toggles the close icon, and OnDisappearing removes the
 * subscriptions.
 */
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Components.PageControls;
using Pelnoro.Extensions;
using Pelnoro.Pages.Templates;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Pelnoro.Pages
{
    public class BDFullPagePopup<T> : BDPopupPage<T> where T : BaseBDViewModel
    {
        /// <summary>
        /// Decides where the close icon goes in OnAppearingAnimationEnd: Start pins it near the
        /// left edge, and any other value pins it to the right.
        /// </summary>
        public LayoutAlignment CloseAlignment { get; set; } = LayoutAlignment.End;

        public bool AddSafeAreaPadding { get; set; }

        protected readonly IMessageQueue messageQueue;

        /// <summary>
        /// Stays 0 when the parameterless constructor is used; otherwise it holds the caller's
        /// value minus 8.
        /// </summary>
        protected readonly double CloseIconTopMargin;

        protected readonly Color SafeAreaBackgroundColor;

        /// <summary>
        /// The close icon, created once on the first appearance that is closeable and then only
        /// shown or hidden.
        /// </summary>
        protected BDImageButton yy;

        BoxView _safeArea;
        /// <summary>
        /// Looks up the named template element on first use and caches it; a null result is not
        /// cached, so the lookup repeats until it succeeds.
        /// </summary>
        protected BoxView SafeArea =>
            _safeArea == null ?
            _safeArea = this.FindElementByName<BoxView>("SafeArea") :
            _safeArea;

        StackLayout _mainLayout;
        protected StackLayout MainLayout =>
            _mainLayout == null ?
            _mainLayout = this.FindElementByName<StackLayout>("MainLayout") :
            _mainLayout;

        ContentPresenter _contentPresenter;
        protected ContentPresenter ContentLayout =>
            _contentPresenter == null ?
            _contentPresenter = this.FindElementByName<ContentPresenter>("ContentPresenter") :
            _contentPresenter;

        bool IsCircleCloseImage { get; set; }

        public BDFullPagePopup(bool isCloseable = true, bool addSafeAreaPadding = false, bool isCircleCloseImage = false)
        {
            OnConstructorCalled(isCloseable, addSafeAreaPadding, isCircleCloseImage);
        }

        public BDFullPagePopup(double closeIconTopMargin, Color safeAreaBackgroundColor, bool isCloseable = true, bool addSafeAreaPadding = false, bool isCircleCloseImage = false)
        {
            // Subtracting 8 balances the 8-unit Y offset used for right-aligned layout bounds. For
            // example, passing 20 gives a 12 margin, and 8 + 12 puts the icon 20 below the
            // safe-area top.
            this.CloseIconTopMargin = closeIconTopMargin - 8;
            this.SafeAreaBackgroundColor = safeAreaBackgroundColor;
            OnConstructorCalled(isCloseable, addSafeAreaPadding, isCircleCloseImage);
        }

        private void OnConstructorCalled(bool isCloseable, bool addSafeAreaPadding, bool isCircleCloseImage)
        {
            // The template must be set before MainLayout is looked up below, because the lookup
            // searches the template's elements.
            ControlTemplate = new BDFullPagePopupTemplate();
            this.BackgroundColor = Color.White;
            AddSafeAreaPadding = addSafeAreaPadding;
            // Overrides the base constructor's true, so system padding stays on only for Android.
            HasSystemPadding = Device.RuntimePlatform == Device.Android;
            this.Animation = new MoveAnimation()
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };
            // Relies on ViewModel having been set by the BDPopupPage<T> constructor, which runs
            // before this one.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            IsCloseable = isCloseable;
            IsCircleCloseImage = isCircleCloseImage;
            if (addSafeAreaPadding)
                MainLayout.StyleId = "pagebg";

            // Android replaces the white background set above with a transparent one.
            if (Device.RuntimePlatform == Device.Android)
            {
                this.BackgroundColor = Color.Transparent;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Queued on the main thread so the padding is applied after the current appearing work
            // finishes.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (AddSafeAreaPadding)
                {
                    // Reads the insets through the iOS platform configuration; the background
                    // colour below is applied only when running on iOS.
                    MainLayout.Padding = On<iOS>().SafeAreaInsets();
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        MainLayout.BackgroundColor = SafeAreaBackgroundColor;
                    }
                }
            });
            ViewModel?.OnPageAppearing();
            // Subscribed on every appearance and removed in OnDisappearing, so only one
            // subscription is live while the page is shown.
            ViewModel.DisplayToast += HandleToast;
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
            Device.BeginInvokeOnMainThread(() =>
            {
                // IsCloseable is checked again on every appearance, so changing it between shows
                // hides or reveals the existing icon.
                if (IsCloseable)
                {
                    if (yy == null)
                    {
                        yy = new BDImageButton()
                        {
                            Source = IsCircleCloseImage ? "icon_close_circle.svg" : "icon_close.svg",
                            WidthRequest = 24,
                            HeightRequest = 24,
                            Padding = new Thickness(0, 0, 12, 12),
                            AutomationId = "CloseBtn",
                            Margin = new Thickness(0, CloseIconTopMargin, 0, 0)
                        };

                        PageLayout.Children.Add(yy);
                        // Uses the top padding applied in OnAppearing when safe-area padding is
                        // on, and 0 otherwise.
                        double safeAreaTop = AddSafeAreaPadding ? MainLayout.Padding.Top : 0;
                        if (CloseAlignment == LayoutAlignment.Start)
                        {
                            AbsoluteLayout.SetLayoutFlags(yy, AbsoluteLayoutFlags.None);
                            // These bounds take effect only when PageLayout arranges its children
                            // as an AbsoluteLayout. Here they are absolute: x 20, y 32 below the
                            // safe-area top, 44 by 44.
                            AbsoluteLayout.SetLayoutBounds(yy, new Rectangle(20, safeAreaTop + 32, 44, 44));
                        }
                        else
                        {
                            AbsoluteLayout.SetLayoutFlags(yy, AbsoluteLayoutFlags.XProportional);
                            // With XProportional, an x of 1 aligns the icon's right edge with the
                            // container's right edge. The height grows by CloseIconTopMargin so
                            // the 44-unit box still fits below the margin.
                            AbsoluteLayout.SetLayoutBounds(yy, new Rectangle(1, safeAreaTop + 8, 44, 44 + CloseIconTopMargin));
                        }

                        // Bound only when the icon is created, so the icon uses the view model
                        // present at that time.
                        yy.ClickedCommand = ViewModel.GoBackModalCommand;
                    }
                    yy.IsVisible = true;
                }
                else
                {
                    if (yy != null)
                        yy.IsVisible = false;
                }
            });

            if (ViewModel != null)
            {
                // Removing before adding keeps at most one copy of the handler, even though the
                // constructor and OnAppearing also subscribe it.
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // The icon is hidden as the exit animation starts and is shown again at the next
            // OnAppearingAnimationEnd.
            if (yy != null)
                yy.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (ViewModel != null)
            {
                // Tell the view model the page is gone now
                ViewModel.OnPageDisappearing();
                // Stop listening to changes for the view model
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                ViewModel.DisplayToast -= HandleToast;
            }
        }

        private void HandleToast(object sender, ToastableMessage message)
        {
            // Toasts are dropped silently if the template has no PageLayout.
            if (PageLayout != null)
            {
                PageLayout.Toast(message.Message, message.Duration);
            }
        }

        /// <summary>
        /// If set to true, the X icon to return to previous page will be hidden.
        /// </summary>
        public bool IsCloseable { get; set; }
    }

    public abstract class BDPopupPage<T> : BDPopupPage where T : BaseBDViewModel
    {
        /// <summary>
        /// Hides the base property with a typed view; the cast throws if base.ViewModel holds a
        /// BaseBDViewModel that is not a T.
        /// </summary>
        public new T ViewModel
        {
            get
            {
                return (T)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        public BDPopupPage()
        {
            // Associate an instance of the view model. If for some reason there's already an instance of this view model,
            // we should dispose it and create a new one.
            var existingViewModelInstance = IoCRegistry.Locate<T>(false, false);
            if (existingViewModelInstance != null)
            {
                // Dispose and remove existing instance of the ViewModel
                IoCRegistry.UnregisterInstance(existingViewModelInstance);
            }
            // Create a new instance of the view model
            IoCRegistry.Register<T>();
            // Now get a reference to the new instance
            var newViewModelInstance = IoCRegistry.Locate<T>(true, false);
            // If no instance can be located, ViewModel and BindingContext stay unset.
            if (newViewModelInstance != null)
            {
                // The same instance serves XAML bindings and the page's own code.
                BindingContext = this.ViewModel = newViewModelInstance;
            }
        }
    }

    /// <summary>
    /// A base popup page from which all the popup pages of the app inherit.
    /// </summary>
    public class BDPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public BDPopupPage()
        {
            BackgroundColor = Color.Black;
            // Routes keyboard state messages from the shared message queue to the OnKeyBoard hook
            // below.
            IoCRegistry.Locate<IMessageQueue>().Register<KeyboardStateMessage>(this, OnKeyBoardStateChanged);
            // BDFullPagePopup changes this to apply only on Android.
            HasSystemPadding = true;
        }

        /// <summary>
        /// Lets outside callers run the appearing-animation-end logic directly, including building
        /// the close icon in BDFullPagePopup.
        /// </summary>
        public void PageAppeared()
        {
            OnAppearingAnimationEnd();
        }

        public virtual void PageDisappeared()
        {
            OnDisappearingAnimationEnd();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding stops repeated appearances from stacking duplicate handlers;
            // ViewModel must be non-null here.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Empty hook that subclasses override to react to view-model property changes while the
        /// page is shown.
        /// </summary>
        protected virtual void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        /// <summary>
        /// Does nothing here; BDSemiFullPagePopup overrides it to detach its effects and handlers.
        /// </summary>
        public virtual void Dispose() { }

        /// <summary>
        /// A reference to the page's view model. This ViewModel will be used to set data and execute commands.
        /// </summary>
        public BaseBDViewModel ViewModel { get; set; }

        PageLayout _pageLayout;
        protected PageLayout PageLayout =>
            _pageLayout == null ?
            _pageLayout = this.FindElementByName<PageLayout>("PageLayout") :
            _pageLayout;

        protected void Toast(string message, int duration = 3000)
        {
            if (PageLayout != null)
            {
                PageLayout.Toast(message, duration);
            }
        }

        /// <summary>
        /// Runs on the calling thread, whereas HideSpinner marshals to the main thread; IsBusy is
        /// set even when no PageLayout is found.
        /// </summary>
        protected void ShowSpinner()
        {
            if (PageLayout != null)
                PageLayout.ShowSpinner();
            IsBusy = true;
        }

        protected void HideSpinner()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (PageLayout != null)
                    PageLayout.HideSpinner();
                IsBusy = false;
            });
        }

        void OnKeyBoardStateChanged(KeyboardStateMessage keyboardStateMessage)
        {
            OnKeyBoard(keyboardStateMessage.KeyboardHeight);
        }

        /// <summary>
        /// Empty hook that receives the keyboard height from each KeyboardStateMessage.
        /// </summary>
        protected virtual void OnKeyBoard(double keyboardHeight)
        {

        }

    }
}
