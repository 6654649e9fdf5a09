/*
 * Drives the legal agreement screen. The Agree button is enabled only while the checkbox is ticked
 * and internet access is present, and it is recomputed whenever either changes. The AuthModel
 * received on navigation is passed on to the auth page when the user agrees. The terms and privacy
 * links fetch an article by a configured id, with one retry. They render its rich-text body to
 * HTML when one exists and show the result in a scrolling popup. If no article arrives, they show
 * a configured fallback URL instead.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils;
using CsvHelper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using System.Text;
using Contentful.Core.Models;
using System.Windows.Input;
using LANBEREX.Common.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class LegalPageViewModel : Landing.LandingViewModelBase
    {
        bool _isEnabled;
        public ICommand AgreeCommand { get; private set; }
        public ICommand TocCommand { get; private set; }
        public ICommand PrivacyCommand { get; private set; }

        public ICommand CheckboxCommand { get; private set; }
        /// <summary>
        /// Written by UpdateAgreeButtonState to reflect both the checkbox and connectivity.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        bool _checkboxState;

        /// <summary>
        /// Every write, including the reset in OnNavigationStarted, also recomputes IsEnabled.
        /// </summary>
        public bool CheckboxState
        {
            get => _checkboxState;
            set
            {
                _checkboxState = value;
                RaisePropertyChanged(nameof(CheckboxState));
                UpdateAgreeButtonState();
            }
        }

        public LegalPageViewModel()
        {
            AgreeCommand = new Command(ShowAuthPage);
            TocCommand = new Command(ShowToC);
            PrivacyCommand = new Command(ShowPrivacy);
            CheckboxCommand = new Command(CheckboxChecked);
        }

        AuthModel _authModel;

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // The as-cast gives null for any other parameter type, and that null is what
            // ShowAuthPage later passes on.
            _authModel = parameters as AuthModel;
            // Reset on each navigation, so the box must be ticked again and Agree starts disabled.
            CheckboxState = false;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Keeps the welcome and auth pages from staying in the stack beneath this page.
            navigationService.RemovePage<WelcomePageViewModel>();
            navigationService.RemovePage<AuthViewModel>();
        }

        async void ShowToC()
        {
            AmplitudeService.SaveAmplitudeEntry("Terms and Conditions - View", null, "", true);
            // The configuration keys name the article id and the config key of the fallback URL
            // used if the fetch fails.
            await GetLegalDoc(ConfigBuilder.GetAppConfiguration().GetString("tnc-content-master-id"),
                    "terms-and-conditions-fallback");
        }

        async void ShowPrivacy()
        {

            AmplitudeService.SaveAmplitudeEntry("Privacy Notice - View", null, "", true);
            await GetLegalDoc(ConfigBuilder.GetAppConfiguration().GetString("privacy-content-master-id"),
                "privacy-notice-fallback");
        }

        private void CheckboxChecked()
        {
            // The toggle reads the field, and the property setter then raises the notification and
            // updates the Agree button.
            CheckboxState = !_checkboxState;
        }

        async Task GetLegalDoc(string documentId, string fallbackURLKey)
        {
            // retryCount is local and starts at 0, so the condition below allows exactly one
            // retry: at most two fetch attempts per call.
            int retryCount = 0;
            IsReady = false;
            // When offline, only an alert is shown; no fetch is attempted, and IsReady is still
            // restored at the end.
            if (!RefreshHasInternetAccess())
            {
                await notificationService.AlertAsync(
                        AppResources.AuthConnectivityAlertTitle,
                        AppResources.AuthConnectivityAlertGenericMessage,
                        AppResources.Ok);
            }
            else
            {
                ContentfulArticle article = await GetContentFulArticle(documentId);
                if (article == null && retryCount < 1)
                {
                    article = await GetContentFulArticle(documentId);
                    retryCount++;
                }
                if (article != null)
                {
                    // Rich text is preferred: it is rendered to HTML and wrapped, and an empty
                    // render is passed through unwrapped.
                    if (article.BodyDocument != null)
                    {
                        Contentful.Core.Models.HtmlRenderer htmlRenderer = new HtmlRenderer();
                        var bodyHtml = await htmlRenderer.ToHtml(article.BodyDocument);
                        if (!string.IsNullOrEmpty(bodyHtml))
                        {
                            bodyHtml = LegalDocsHtmlUtils.WrapLegalDocInHtml(bodyHtml);
                        }
                        ShowPopupTextScroll(article.Title, bodyHtml);
                    }
                    else
                    {
                        // Without a rich-text document, the plain Body string is shown as is.
                        ShowPopupTextScroll(article.Title, article.Body);
                    }
                }
                else
                {
                    string fallbackURL = ConfigBuilder.GetAppConfiguration().GetString(fallbackURLKey);
                    // If the fallback key has no value, nothing is shown.
                    if (!string.IsNullOrEmpty(fallbackURL))
                    {
                        ShowPopupTextScroll(fallbackURL);
                    }
                }
            }
            // Reached on every path that does not throw.
            IsReady = true;
        }

        /// <summary>
        /// The popup receives "title" and "text" keys here, while the other overload sends only a
        /// "url" key.
        /// </summary>
        public void ShowPopupTextScroll(string title, string text)
        {
            var parameters = new Dictionary<string, string>
                            {
                                {"title", title},
                                {"text", text}
                            };

            navigationService.NavigateTo<PopupTextScrollViewModel>(parameters);
        }

        public void ShowPopupTextScroll(string url)
        {
            var parameters = new Dictionary<string, string>
                            {
                                {"url", url}
                            };

            navigationService.NavigateTo<PopupTextScrollViewModel>(parameters);
        }


        private void ShowAuthPage()
        {
            AmplitudeService.SaveAmplitudeEntry("Agreed on Legal Docs - Clicked", null, "", true);
            // Passes on the AuthModel captured in OnNavigationStarted, which carries the new-user
            // flag and locales.
            navigationService.NavigateTo<AuthViewModel>(_authModel);
        }

        /// <summary>
        /// A connectivity change recomputes the Agree button, so it disables when the connection
        /// drops even if the box is ticked.
        /// </summary>
        protected override void ConnectivityChangeHandler(object sender, Common.Mobile.Core.Services.Net.ConnectivityChangedEventArgs eArgs)
        {
            base.ConnectivityChangeHandler(sender, eArgs);
            UpdateAgreeButtonState();
        }

        void UpdateAgreeButtonState()
        {
            // Example: ticked but offline gives false; ticked and online gives true.
            IsEnabled = HasInternetAccess && CheckboxState;
        }
    }
}
