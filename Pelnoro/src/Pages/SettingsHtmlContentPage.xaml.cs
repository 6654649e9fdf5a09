/*
 * Shows a settings HTML page in a web view and re-renders the title and content whenever the view
 * model reports changes to them. On appearing, the HTML is wrapped with WrapInHtml. The
 * app-version page also gets a tap target that enables debug mode, and on the opt-out page,
 * actions from the web view are passed to opt-out tracking. Disappearing clears the tap target's
 * gestures and cleans up the web view, and OnAppearing registers the opt-out action again on each
 * appearance.
 */
using System;
using Pelnoro.Components.Buttons;
using LANBEREX.Common.Mobile.Components.WebViews;
using LANBEREX.Common.Mobile.Utils;
using LANBEREX.IDM.Mobile.Model.Settings;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Utils;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    public partial class SettingsHtmlContentPage : BDContentPage<SettingsHtmlContentViewModel>
    {
        /// <summary>
        /// Created by AddDebug and left non-null afterwards, so later AddDebug calls add nothing.
        /// </summary>
        BoxView DebugBox;
        /// <summary>
        /// Counts taps since the last reset; the seventh tap sets it back to 0.
        /// </summary>
        int DebugCounter;
        public SettingsHtmlContentPage() : base(true, Color.White, false)
        {
            InitializeComponent();
            PageTitle = ViewModel.Title;
            HasBackButton = true;
            ConfigureUserGuide();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            PageTitle = ViewModel.Title;
            // The source is set on the main thread, so OnAppearing returns before the content is
            // loaded.
            Device.BeginInvokeOnMainThread(() =>
            {
                WebView.Source = Utils.HtmlUtils.WrapInHtml(ViewModel.PageHtmlSource, "14");
            });

            if (ViewModel.PageType == SettingsHTMLPageType.APP_VERSION)
            {
                AddDebug();
            }

            if (ViewModel.PageType == SettingsHTMLPageType.OPT_OUT)
            {
                // Each action reported by the web view is forwarded to TrackOptOut.
                WebView.RegisterAction(action =>
                {
                    ViewModel.TrackOptOut(action);
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DebugBox?.GestureRecognizers.Clear();

            WebView?.Cleanup();
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // The name is read before posting to the main thread, so the queued block keeps
            // working after this handler returns.
            var propName = e.PropertyName;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (propName == nameof(ViewModel.Title))
                {
                    PageTitle = ViewModel.Title;
                }
                else if (propName == nameof(ViewModel.PageHtmlSource))
                {
                    if (WebView != null)
                    {
                        string html = "";
                        // Wrapped with the same "14" argument used in OnAppearing.
                        html = HtmlUtils.WrapInHtml(ViewModel.PageHtmlSource, "14");
                        WebView.Source = html;
                    }
                }
                else if (propName == nameof(ViewModel.PageType))
                {
                    // A page type that changes after the page appears still gets the debug target.
                    if (ViewModel.PageType == SettingsHTMLPageType.APP_VERSION)
                    {
                        AddDebug();
                    }
                }
            });
        }

        void DebugTapped(object sender, EventArgs args)
        {
            DebugCounter++;

            // Taps 1 to 6 only count up; tap 7 runs EnableDebugModeCommand once, and tap 14 runs
            // it again.
            if (DebugCounter == 7)
            {
                DebugCounter = 0;
                ViewModel.EnableDebugModeCommand.Execute(null);
            }
        }

        void ConfigureUserGuide()
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += UserGuideTapped;
            UserGuidePanel.GestureRecognizers.Add(tapGesture);
        }

        void UserGuideTapped(object sender, EventArgs e)
        {
            // The command may be null, in which case a tap does nothing.
            if (ViewModel.UserGuideCommand != null)
            {
                ViewModel.UserGuideCommand.Execute(null);
            }
        }

        void AddDebug()
        {
            // The null check runs on the calling thread, while DebugBox is assigned later inside
            // the main-thread block.
            if (DebugBox == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DebugBox = new BoxView
                    {
                        HeightRequest = 120,
                        WidthRequest = 100
                    };
                    PageLayout.Children.Add(DebugBox);
                    // Proportional position (1, 1) anchors the 116 by 116 box to the bottom-right
                    // corner, and these bounds apply when PageLayout is an AbsoluteLayout.
                    AbsoluteLayout.SetLayoutFlags(DebugBox, AbsoluteLayoutFlags.PositionProportional);
                    AbsoluteLayout.SetLayoutBounds(DebugBox, new Rectangle(1, 1, 116, 116));

                    var tapGesture = new TapGestureRecognizer();
                    tapGesture.Tapped += DebugTapped;
                    DebugBox.GestureRecognizers.Add(tapGesture);
                });
            }
        }

        void EmailContent(object sender, EventArgs args)
        {
            // Uses RawSource when it is set and falls back to PageHtmlSource when it is null.
            string richText = ViewModel.RawSource ?? ViewModel.PageHtmlSource;
            EmailHelper.SendEmailMessage(ViewModel.Title, richText);
        }
    }
}
