/*
 * Turns the full-page popup into a sheet with a dimmed overlay and a top bar holding a close
 * button and an optional action button. Tapping the overlay, pressing the close button or swiping
 * down on the top image all call ClosePopup. ClosePopup navigates back modally and then calls
 * Dispose, which detaches the overlay effect and the close handler. Subclasses build the bar by
 * assigning a StackLayout to Container and can supply the action button by overriding
 * GetActionButton.
 */
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Extensions;
using Pelnoro.Pages.Templates;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using System;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    public class BDSemiFullPagePopup<T> : BDFullPagePopup<T> where T : BaseBDViewModel
    {
        protected BDImageButton TopLeftButton => CloseButton;

        protected BDImageButton CloseButton;
        protected BDImageButton ActionButton;

        protected StackLayout closeContainer;

        /// <summary>
        /// The base is created closeable so its setup runs normally, then IsCloseable is set to
        /// false so the inherited corner icon is never shown; this class draws its own close
        /// button.
        /// </summary>
        public BDSemiFullPagePopup() : base(true, false, false)
        {
            // Replaces the full-page template set by the base constructor, so OverlayBox below is
            // looked up in this template.
            ControlTemplate = new BDSemiFullPagePopupTemplate();
            this.IsCloseable = false;
            // This local TouchEffect is separate from the inherited yy field, which holds the
            // close icon.
            var yy = new TouchEffect();
            yy.TouchAction += OnTouchEffectAction; ;
            OverlayBox.Effects.Add(yy);
            HasSystemPadding = Device.RuntimePlatform == Device.Android;
        }

        /// <summary>
        /// Clearing the overlay effects removes the touch effect added in the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            OverlayBox.Effects.Clear();
            if (CloseButton != null)
                CloseButton.Clicked -= OnTouchEffectAction;
        }

        /// <summary>
        /// Not cached, so every access searches the template again.
        /// </summary>
        BoxView OverlayBox =>
            this.FindElementByName<BoxView>("OverlayBox");

        StackLayout MainLayout =>
            this.FindElementByName<StackLayout>("MainLayout");

        protected virtual void OnTouchEffectAction(object sender, EventArgs args)
        {
            ClosePopup();
        }

        protected virtual void OnSwiped(object sender, EventArgs args)
        {
            ClosePopup();
        }

        /// <summary>
        /// Every close path ends here: it navigates back first and then releases handlers.
        /// </summary>
        public virtual void ClosePopup()
        {
            IoCRegistry.Locate<IBDNavigationService>().GoBackModal();
            Dispose();
        }

        protected Layout Container
        {
            set
            {
                // Only a StackLayout is accepted; any other value, or null, leaves the page
                // unchanged.
                if (value != null && value is StackLayout)
                {
                    closeContainer = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Fill,
                        AutomationId = "SemiPopupCloseContainer",
                    };

                    // Five columns: a fixed 12 on each side and three equal star columns between
                    // them. Buttons use columns 1 and 3, and column 2 stays empty as a spacer.
                    var gg = new Grid()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowSpacing = 0,
                    };
                    //Left
                    gg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Absolute) });
                    gg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    //Right
                    gg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Absolute) });
                    closeContainer.Children.Add(gg);

                    CloseButton = GetCloseButton();
                    ActionButton = GetActionButton();


                    CloseButton.Clicked += OnTouchEffectAction;
                    AbsoluteLayout.SetLayoutFlags(CloseButton, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
                    AbsoluteLayout.SetLayoutBounds(CloseButton, new Rectangle(1, 0, 1, 1));

                    // With End, which is the inherited default, the close button sits on the right
                    // in column 3 and the action button on the left; Start swaps them.
                    if (CloseAlignment == LayoutAlignment.End)
                    {
                        if (ActionButton != null)
                        {
                            Grid.SetColumn(ActionButton, 1);
                            gg.Children.Add(ActionButton);
                        }

                        Grid.SetColumn(CloseButton, 3);
                        gg.Children.Add(CloseButton);
                    }
                    else
                    {
                        Grid.SetColumn(CloseButton, 1);
                        gg.Children.Add(CloseButton);
                        if (ActionButton != null)
                        {
                            Grid.SetColumn(ActionButton, 3);
                            gg.Children.Add(ActionButton);
                        }
                    }

                    BDImage BDIMG = new BDImage
                    {
                        Source = "semi_fullpage_popup_top.svg",
                        TintColor = Color.White
                    };
                    ((StackLayout)value).Children.Insert(0, closeContainer);
                    ((StackLayout)value).Children.Insert(0, BDIMG);

                    SwipeGestureRecognizer swipe = new SwipeGestureRecognizer()
                    {
                        Direction = SwipeDirection.Down
                    };
                    swipe.Swiped += OnSwiped;
                    // A downward swipe on the top image closes the popup through OnSwiped.
                    BDIMG.GestureRecognizers.Add(swipe);
                }
            }
        }

        private BDImageButton GetCloseButton()
        {
            return new BDImageButton()
            {
                Source = "icon_close.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                Padding = new Thickness(0, 0, 0, 16),
                TintColor = (Color)Application.Current.Resources["DefaultTextColor"],
                AutomationId = "CloseButton"
            };
        }

        /// <summary>
        /// Returns null by default, so only the close button is placed; subclasses override this to
        /// add a second button.
        /// </summary>
        protected virtual BDImageButton GetActionButton()
        {
            return null;
        }
    }
}
