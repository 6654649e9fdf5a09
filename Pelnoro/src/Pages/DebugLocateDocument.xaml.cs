/*
 * Lets the user type text into an entry and press Find, which runs the view model's
 * FindDocumentCommand with that text. When the view model reports a new DocumentContent, the
 * content is escaped, padded, wrapped in HTML by HtmlUtils and set as the web view's source on the
 * main thread. The Find handler is attached in the constructor and again on appearing, and
 * detached on disappearing.
 */
using LANBEREX.Common.Mobile.Components.WebViews;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Utils;

using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    public partial class DebugLocateDocument : BDContentPage<DebugLocateDocumentViewModel>
    {
        private Entry TextEntry;
        HybridWebView WebView;
        Pelnoro.Components.Buttons.PrimaryButton SearchButton;
        public DebugLocateDocument() : base(true, Color.White, false)
        {
            InitializeComponent();
            PageTitle = ViewModel.Title;
            HasBackButton = true;

            MainContainer.Children.Add(TextEntry = new Entry()
            {
                Margin = new Thickness(16, 16, 16, 16),
                TextColor = (Color)Application.Current.Resources["DefaultTextColor"],
                FontSize = (double)Application.Current.Resources["StandardFont"]
            });
            MainContainer.Children.Add(WebView =  new HybridWebView
            {
                Style = new Style(typeof(Pelnoro.Components.BDLabel)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            });

            SearchButton = new Pelnoro.Components.Buttons.PrimaryButton { Text = "Find", Margin = new Thickness(16, 0, 16, 0) };
            SearchButton.Clicked += SearchClickedHandler;
            MainContainer.Children.Add(SearchButton);


        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps a single subscription. On first appearance the
            // constructor's handler is removed and re-added rather than doubled, and after
            // OnDisappearing the removal does nothing and the add restores it.
            SearchButton.Clicked -= SearchClickedHandler;
            SearchButton.Clicked += SearchClickedHandler;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The handler is detached whenever the page disappears and is attached again when
            // it reappears.
            SearchButton.Clicked -= SearchClickedHandler;
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // WebView is assigned during construction, so the null check skips notifications that
            // arrive before then.
            if (e.PropertyName == nameof(ViewModel.DocumentContent) && WebView != null)
            {
                // Each '<' becomes "&lt;" so the content shows as text rather than tags, and each
                // literal backslash-n pair becomes a real newline. For example, a<b\n turns into
                // a&lt;b followed by a line break.
                var viewSource = $"" +
                        "<div style=\"padding: 16px;\">" +
                            ViewModel.DocumentContent
                                .Replace("<", "&lt;")
                                .Replace(@"\n", "\n") +
                        "</div>";
                viewSource = HtmlUtils
                    .WrapInHtml(viewSource, "14");
                // Posting to the main thread means the web view is updated from the UI thread,
                // whichever thread raised the change.
                Device.BeginInvokeOnMainThread(() =>
                {
                    WebView.Source = viewSource;
                });
            }
        }

        private void SearchClickedHandler(object sender, EventArgs args)
        {
            // The raw entry text, unchecked, is the command's parameter.
            ViewModel.FindDocumentCommand.Execute(TextEntry.Text);
        }
    }
}
