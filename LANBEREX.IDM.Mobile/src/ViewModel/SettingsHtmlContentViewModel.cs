/*
 * Drives one settings page that can show any of several content kinds, chosen by a
 * SettingsHTMLPageType. Navigation parameters reach OnNavigationStarted, which calls
 * RenderContent. RenderContent resets the page state and selections, then either builds HTML at
 * once from resources and configuration or starts an async fetch whose continuation later writes
 * PageHtmlSource. The HTML built here is wrapped by GetHTMLText or the legal-doc wrapper, so it
 * picks up the app's text colour, padding and font size. Opening the user guide sets a flag that
 * OnPageAppearing uses to re-render the CE mark page later, and each render sends an analytics
 * event.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Model.Settings;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Text;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Exposes bindable properties for the view; PageState records which of the Html, CEMark,
    /// AppLog, Faqs or UserPool states the current content belongs to.
    /// </summary>
    public class SettingsHtmlContentViewModel : BaseSettingsViewModel
    {
        private SettingsHTMLPageType? _pageType;
        private string _title;
        private string _pageHtmlSource;
        private SettingsPageState _pageState;
        private List<FaqContent> _faqs;
        private List<LANBEREX.Common.Mobile.Core.LogEntry> _appLog;
        private LANBEREX.Common.Mobile.Core.LogEntry _selectedAppLogItem;
        private ContentPool _userPool;
        private ContentItem _selectedUserPoolItem;
        private FaqContent _selectedFaq;
        private string _ceMarkVersion;
        private bool _showAppLogItem;
        private bool _showUserPoolItem;
        private bool _showEmailButton;

        private readonly IContentSelectorService _contentSelectorService;

        /// <summary>
        /// _returnToCEMark is set when the user guide is opened; _hasRenderedGuide marks the first
        /// page appearance after that, so the CE mark is re-rendered only on the second one (see
        /// OnPageAppearing).
        /// </summary>
        private bool _returnToCEMark;
        private bool _hasRenderedGuide;

        public SettingsHTMLPageType? PageType
        {
            get => _pageType;
            set => Set(() => PageType, ref _pageType, value);
        }

        public string Title
        {
            get => _title;
            set => Set(() => Title, ref _title, value);
        }

        public string PageHtmlSource
        {
            get => _pageHtmlSource;
            set => Set(() => PageHtmlSource, ref _pageHtmlSource, value);
        }

        public SettingsPageState PageState
        {
            get => _pageState;
            set => Set(() => PageState, ref _pageState, value);
        }

        public List<FaqContent> Faqs
        {
            get => _faqs;
            set => Set(() => Faqs, ref _faqs, value);
        }

        public List<LANBEREX.Common.Mobile.Core.LogEntry> AppLog
        {
            get => _appLog;
            set => Set(() => AppLog, ref _appLog, value);
        }

        public LANBEREX.Common.Mobile.Core.LogEntry SelectedAppLogItem
        {
            get => _selectedAppLogItem;
            set
            {
                // Selecting a log entry turns on its detail flag; assigning null, as RenderContent
                // and CloseAppLogItem do, turns it off.
                Set(() => SelectedAppLogItem, ref _selectedAppLogItem, value);
                ShowAppLogItem = value != null;
            }
        }

        public ContentPool UserPool
        {
            get => _userPool;
            set => Set(() => UserPool, ref _userPool, value);
        }

        public ContentItem SelectedUserPoolItem
        {
            get => _selectedUserPoolItem;
            set
            {
                // Same pattern as SelectedAppLogItem: a non-null item shows the user pool detail,
                // null hides it.
                Set(() => SelectedUserPoolItem, ref _selectedUserPoolItem, value);
                ShowUserPoolItem = value != null;
            }
        }

        public FaqContent SelectedFaq
        {
            get => _selectedFaq;
            set
            {
                // Every assignment, including null, runs ProcessFaqSelection, which acts only on a
                // non-null FAQ.
                Set(() => SelectedFaq, ref _selectedFaq, value);
                ProcessFaqSelection();
            }
        }

        public string CEMarkVersion
        {
            get => _ceMarkVersion;
            set => Set(() => CEMarkVersion, ref _ceMarkVersion, value);
        }

        public bool ShowAppLogItem
        {
            get => _showAppLogItem;
            set => Set(() => ShowAppLogItem, ref _showAppLogItem, value);
        }

        public bool ShowUserPoolItem
        {
            get => _showUserPoolItem;
            set => Set(() => ShowUserPoolItem, ref _showUserPoolItem, value);
        }


        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged, unlike the
        /// Set-based properties which notify only on a change.
        /// </summary>
        public bool ShowEmailButton
        {
            get => _showEmailButton;
            set
            {
                _showEmailButton = value;
                RaisePropertyChanged(nameof(ShowEmailButton));
            }
        }

        /// <summary>
        /// Holds the unstyled text of the app log or content pool JSON; it is cleared in
        /// OnNavigationStarted.
        /// </summary>
        public string RawSource { get; set; }
        public ExclusiveRelayCommand EnableDebugModeCommand { get; private set; }

        /// <summary>
        /// Use object as the return type to avoid propagating platform-specific dependencies 
        /// across the entire code base. Portable libraries will still need to resolve
        /// this type, so we can't refer to portable specific types as the return type.
        /// </summary>
        public object EmailHelper { get; private set; }

        /*************************************
         * Constructor methods
         *************************************/

        public SettingsHtmlContentViewModel(IContentSelectorService contentSelectorService) : base()
        {
            _contentSelectorService = contentSelectorService;
            // The debug command is created once here, while the other commands below build a new
            // instance on each property read.
            EnableDebugModeCommand = new ExclusiveRelayCommand(EnableDebugMode);
        }

        /*************************************
         * Public methods
         *************************************/
        public ExclusiveRelayCommand UserGuideCommand
        {
            // Returns a new command instance on each read.
            get => new ExclusiveRelayCommand(ShowUserGuide);
        }

        private void ShowUserGuide()
        {
            // Checked in OnPageAppearing so the CE mark content is rendered again after the guide
            // has been shown.
            _returnToCEMark = true;

            var settingsParams = new SettingsParams()
            {
                PageTitle = AppResources.SettingsUserManual,
                PageType = SettingsHTMLPageType.USER_MANUAL
            };
            // Navigates to a page of this same view model type with USER_MANUAL parameters.
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(settingsParams, true, true);
        }

        public override void OnPageAppearing()
        {
            // Example: after ShowUserGuide sets the flag, the first appearance only sets
            // _hasRenderedGuide to true; the next appearance clears both flags and renders CE_MARK
            // with its localized title, so the two flags act as a two-step counter.
            if (_returnToCEMark)
            {
                if (_hasRenderedGuide)
                {
                    _returnToCEMark = false;
                    _hasRenderedGuide = false;
                    RenderContent(SettingsHTMLPageType.CE_MARK, AppResources.SettingsCEMark);
                }
                else
                {
                    _hasRenderedGuide = true;
                }
            }

            base.OnPageAppearing();
        }
        

        /// <summary>
        /// Handle the navigation start event and turn the parameters into
        /// class members to control the values.
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Clears the email button backing field and the raw text so nothing from a previously
            // shown page carries over; only CPO_DOCUMENT turns the button on again.
            _showEmailButton = false;
            RawSource = null;
            // Load the parameters
            if (parameters is SettingsParams settingsParamsParams)
            {
                // Parameters of any other type render nothing and send no analytics event.
                RenderContent(settingsParamsParams.PageType, settingsParamsParams.PageTitle);
            }
        }

        private void RenderContent(SettingsHTMLPageType pageType, string pageTitle)
        {
            // Clearing PageHtmlSource first blanks the previous page while async loaders fetch the
            // new content.
            PageType = pageType;
            Title = pageTitle;
            PageHtmlSource = null;

            // extras collects analytics properties; CE_MARK, FAQS and any unmatched type add no
            // ContentType, so their event carries only the timestamp.
            Dictionary<string, string> extras = new Dictionary<string, string>();
            string htmlSource = null;

            //Default it to Html for demo and debug button
            PageState = SettingsPageState.Html;

            // Clear the app log and user pool selections, if necessary
            SelectedAppLogItem = null;
            // Both go through their setters, so ShowAppLogItem and ShowUserPoolItem also become
            // false.
            SelectedUserPoolItem = null;

            // Synchronous cases assign htmlSource; the legal, manual, contributors and imprint
            // cases start a fetch and leave htmlSource null, and their continuations set
            // PageHtmlSource when the fetch completes.
            switch (pageType)
            {
                case SettingsHTMLPageType.CONTACT_US:
                    extras.Add("ContentType", "HelpAndSupport");
                    htmlSource = GetContactUsSource();
                    break;
                case SettingsHTMLPageType.APP_VERSION:
                    extras.Add("ContentType", "AppVersion");
                    htmlSource = GetAppVersionSource();
                    break;
                case SettingsHTMLPageType.OPT_OUT:
                    extras.Add("ContentType", "OptOut");
                    htmlSource = GetOptOutSource();
                    break;
                case SettingsHTMLPageType.T_N_C:
                    extras.Add("ContentType", "TermsAndCondition");
                    LoadTermsAndConditions();
                    break;
                case SettingsHTMLPageType.MEDICAL_DISCLAIMER:
                    extras.Add("ContentType", "MedicalDisclaimer");
                    LoadMedicalDisclaimer();
                    break;
                case SettingsHTMLPageType.PRIVACY_NOTICE:
                    extras.Add("ContentType", "PrivacyNotice");
                    LoadPrivacyNotice();
                    break;
                case SettingsHTMLPageType.USER_MANUAL:
                    extras.Add("ContentType", "UserManual");
                    LoadUserManual();
                    break;
                case SettingsHTMLPageType.CE_MARK:
                    SetCEMark();
                    // Overrides the Html default set above; APP_LOG and FAQS do the same with
                    // their own states.
                    PageState = SettingsPageState.CEMark;
                    break;
                case SettingsHTMLPageType.APP_LOG:
                    extras.Add("ContentType", "AppLog");
                    PageState = SettingsPageState.AppLog;
                    // The log is read twice: once as indented JSON for the HTML view and
                    // RawSource, and once as the entry list bound to AppLog.
                    htmlSource = GetAppLog();
                    AppLog = Logging.GetLastMessages(20);
                    break;                
                case SettingsHTMLPageType.CPO_DOCUMENT:
                    extras.Add("ContentType", "CPODocument");
                    // Always returns null; the content, and possibly the UserPool state, arrive
                    // later from a chained fetch.
                    htmlSource = GetCPODocument();
                    ShowEmailButton = true;
                    break;
                case SettingsHTMLPageType.FAQS:
                    SetFaqs();
                    PageState = SettingsPageState.Faqs;                    
                    break;
                case SettingsHTMLPageType.CONTRIBUTORS:
                    extras.Add("ContentType", "Contributors");
                    SetContributors();
                    break;
                case SettingsHTMLPageType.ACCOUNT_DELETION:
                    extras.Add("ContentType", "AccountDeletion");
                    htmlSource = GetAccountDeletionMessage();
                    break;
                case SettingsHTMLPageType.IMPRINT:
                    extras.Add("ContentType", "Imprint");
                    SetImprintContent();
                    break;

            }

            // Only non-null sources are written here, so async cases keep the null set at the top
            // until their continuation fills it.
            if (htmlSource != null)
            {
                Set(() => PageHtmlSource, ref _pageHtmlSource, htmlSource);
            }

            // Timestamp in UTC, so it does not depend on the device time zone.
            extras.Add("Datetime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            analyticsService.TrackEventInBackground("App setting content viewed", extras);
        }

        private void SetImprintContent()
        {
            try
            {
                // The try only catches errors thrown while starting the request; failures of the
                // returned task reach LoadLegalDocHelper through task.Exception.
                ContentService.GetImprintDocument().ContinueWith(LoadLegalDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading imprint content ", e);
            }
        }

        private void SetContributors()
        {
            try
            {
                // Contributors content is an article, so it goes through LoadArticleDocHelper,
                // which wraps it with GetHTMLText instead of the legal-doc wrapper.
                ContentService.GetContributorsContent().ContinueWith(LoadArticleDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading contributors content ", e);
            }
        }

        public void TrackOptOut(string action)
        {
            analyticsService.TrackEventInBackground("Email Preferences URL - Clicked");
        }

        private void EnableDebugMode()
        {            
            // Verbose mode makes GetAppVersionSource list assembly modules the next time the
            // version page is rendered.
            errorHandler.SetVerboseMode(true);
            DisplayToastCommand.Execute(new ToastableMessage()
            {
                Message = AppResources.SettingsDebugEnabledConfirmation
            });
        }

        private string GetContactUsSource()
        {
            // The configured support address is used first; an empty or missing value falls back
            // to the localized default.
            string email = ConfigBuilder.GetAppConfiguration().GetString("support-email");
            if (string.IsNullOrEmpty(email))
            {
                email = AppResources.SupportEmail;
            }
            // The address becomes a mailto link that fills the placeholder of the localized
            // support text before GetHTMLText styles the result.
            string emailText = $"<a href=\"mailto:{email}\">{email}</a>";
            var supportText = string.Format(AppResources.SupportText, emailText);
            return GetHTMLText(supportText);
        }

        private string GetAccountDeletionMessage()
        {
            // Same address lookup and fallback as GetContactUsSource, inserted into the account
            // deletion message.
            string email = ConfigBuilder.GetAppConfiguration().GetString("support-email");
            if (string.IsNullOrEmpty(email))
            {
                email = AppResources.SupportEmail;
            }
            string emailText = $"<a href=\"mailto:{email}\">{email}</a>";
            var accountDeletionMessage = string.Format($"{AppResources.AccountDeletionMessage}", emailText);
            return GetHTMLText(accountDeletionMessage);
        }

        private string GetAppVersionSource()
        {
            //Added copyright text and year in app version page
            string appVersion = $"{AppResources.Version} {SystemInfoService.GetApplicationVersion()} {AppResources.Copyright} {DateTime.Now.Year.ToString()}";
            // Module details are appended only in verbose mode, which EnableDebugMode switches on.
            if (errorHandler.IsVerboseMode())
            {
                var hashService = IoCRegistry.Locate<Common.Mobile.Core.Services.SystemService.IMD5Service>(true, false);
                // A null service skips the module list and leaves only the version line.
                if (hashService != null)
                {
                    var modules = hashService.GetAssemblyModules();
                    if (modules != null)
                    {
                        foreach (var module in modules)
                        {
                            string modName = module.FullyQualifiedName;
                            // Keeps only the part after the last slash, e.g. /some/dir/App.dll
                            // becomes App.dll; names without a slash stay as they are.
                            if (modName != null && modName.LastIndexOf("/", StringComparison.InvariantCulture) != -1)
                            {
                                modName = modName.Substring(modName.LastIndexOf("/", StringComparison.InvariantCulture) + 1);
                            }

                            // Each module adds a paragraph with its trimmed name in bold and its
                            // ModuleVersionId below it.
                            appVersion += $"<p>";
                            appVersion += $"<div><strong>" + modName + "</strong></div>";
                            appVersion += $"<div>{module.ModuleVersionId}</div>";
                            appVersion += $"</p>";

                        }
                    }
                }

            }
            return GetHTMLText(appVersion);
        }


        private string GetOptOutSource()
        {
            string optPrefsUrl = ConfigBuilder.GetAppConfiguration().GetString("marketo-website-base-url");
            // The configured preferences URL becomes a link with the id OptOutID, inserted into
            // the localized opt-out text.
            string optPrefsAnchor =
                $"<a id=\"OptOutID\" href=\"{optPrefsUrl}\">{AppResources.MarketoInnerLinkUrlText}</a>";

            string optOutText = string.Format(AppResources.MarketoOptOutText, optPrefsAnchor);
            return GetHTMLText(optOutText);
        }

        private void LoadTermsAndConditions()
        {
            try
            {
                ContentService.GetTermsAndConditionsDocument().ContinueWith(LoadLegalDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading legal setting content ", e);
            }
        }

        private void LoadLegalDocHelper(Task<LegalDoc> task)
        {
            // A null task leaves the page untouched; a faulted one is logged and writes null,
            // which leaves the page empty.
            if (task != null)
            {
                string source = null;
                if (task.Exception != null)
                {
                    LogError("Error loading legal document", task.Exception);
                }
                else
                {
                    // Result is read only after Exception is found null, since reading Result on a
                    // faulted task throws.
                    var legalDoc = task.Result;
                    if (legalDoc != null && !string.IsNullOrEmpty(legalDoc.Body))
                    {
                        source = legalDoc.Body;
                        //Read padding value from app.xaml
                        var padding = Convert.ToInt32(Application.Current.Resources["HTMLTextPadding"]);
                        source = LegalDocsHtmlUtils.WrapLegalDocInHtml(source, padding);
                    }
                }

                Set(() => PageHtmlSource, ref _pageHtmlSource, source);
            }
        }

        private void LoadArticleDocHelper(Task<ArticleDoc> task)
        {
            if (task != null)
            {
                string source = null;
                if (task.Exception != null)
                {
                    LogError("Error loading legal document", task.Exception);
                }
                else
                {
                    var legalDoc = task.Result;
                    if (legalDoc != null && !string.IsNullOrEmpty(legalDoc.HtmlDoc))
                    {
                        source = legalDoc.HtmlDoc;
                    }
                }

                // Unlike the legal helper, the result is always wrapped, so a missing article
                // yields an empty styled div rather than null.
                Set(() => PageHtmlSource, ref _pageHtmlSource, GetHTMLText(source));
            }
        }

        private void LoadMedicalDisclaimer()
        {
            try
            {
                ContentService.GetMedicalDisclaimerDocument().ContinueWith(LoadLegalDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading privacy notice", e);
            }

        }

        private void LoadPrivacyNotice()
        {
            try
            {
                ContentService.GetPrivacyDocument().ContinueWith(LoadLegalDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading privacy notice", e);
            }
        }

        private void LoadUserManual()
        {
            try
            {
                ContentService.GetUserManual().ContinueWith(LoadArticleDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading privacy notice", e);
            }

        }

        private void LoadCEMarkDetails()
        {
            try
            {
                ContentService.GetCEMarkDetails().ContinueWith(LoadLegalDocHelper);
            }
            catch (Exception e)
            {
                LogError($"Error loading privacy notice", e);
            }

        }

        private string GetAppLog()
        {
            // Serializes the 20 most recent log entries as indented JSON; RawSource keeps the
            // unwrapped JSON while the return value is styled.
            string appLog = JsonConvert.SerializeObject(Logging.GetLastMessages(20), Formatting.Indented);
            RawSource = appLog;
            return GetHTMLText(appLog);
        }

        private string GetCPODocument()
        {
            // Runs in two steps: the user document is fetched first, then the user's content pool
            // by an id built from the user id; the outer method waits for neither.
            UserProfileService.GetUserDoc().ContinueWith(task =>
            {
                if (task == null)
                {
                    return;
                }

                if (task.Exception != null)
                {
                    errorHandler.LogError(this, "Unable to get user", task?.Exception);
                    return;
                }

                var user = task.Result;

                RepoService.GetAsync<ContentPool>(ContentPool.CreateId(user.Id)).ContinueWith(

                    task1 =>
                {
                    string source = null;

                    // Both a faulted lookup and a missing pool show the same placeholder text
                    // instead of JSON.
                    if (task1 == null || task1.Exception != null)
                    {
                        errorHandler.LogError(this, $"Unable to get user {user.Id} content pool",
                            task1?.Exception);
                        source = "COULDN'T FIND CONTENT POOL";
                    }
                    else
                    {
                        var contentPool = task1.Result;
                        if (contentPool == null)
                        {
                            source = "COULDN'T FIND CONTENT POOL";
                        }
                        else
                        {
                            // Only a found pool switches PageState to UserPool, moving the page
                            // off the Html default set in RenderContent.
                            UserPool = contentPool;
                            PageState = SettingsPageState.UserPool;
                            source = JsonConvert.SerializeObject(contentPool);
                        }
                    }
                    // RawSource gets the unwrapped JSON or placeholder, and PageHtmlSource gets
                    // the styled version.
                    RawSource = source;
                    Set(() => PageHtmlSource, ref _pageHtmlSource, GetHTMLText(source));

                });
            });
            return null;
        }

        private void SetCEMark()
        {
            var versionNumber = SystemInfoService.GetApplicationVersion(true);
            // The version number fills the placeholder of the localized CE mark text.
            CEMarkVersion = string.Format(AppResources.SettingsCEMarkVersion, versionNumber);
        }

        private void SetFaqs()
        {
            // Errors reported through the task are logged here; PopulateFaq also catches and logs
            // its own exceptions.
            PopulateFaq().ContinueWithExceptionHandler(e =>
            {
                if (e != null)
                {
                    LogError($"Unable to get Faqs", e);
                }
            });

        }
        
        private async Task PopulateFaq()
        {
            try
            {
                var faqs = await ContentSelectorService.GetFaqsFromContentPacks().ConfigureAwait(false);
                // A null result keeps whatever FAQ list was already bound.
                if (faqs != null)
                {
                    Set(() => Faqs, ref _faqs, faqs);
                }
            }
            catch (Exception e)
            {
                LogError($"Unable to get faqs from Dashboard page ", e);
            }

        }


        public ExclusiveRelayCommand CloseAppLogItemCommand
        {
            get => new ExclusiveRelayCommand(CloseAppLogItem);
        }

        private void CloseAppLogItem()
        {
            // Clearing the selection also hides the detail view through the setter.
            SelectedAppLogItem = null;
        }


        public ExclusiveRelayCommand CloseUserPoolItemCommand
        {
            get => new ExclusiveRelayCommand(CloseUserPoolItem);
        }

        private void CloseUserPoolItem()
        {
            SelectedUserPoolItem = null;
        }

        private void ProcessFaqSelection()
        {
            if (SelectedFaq != null)
            {
                // Opens the article for the FAQ's content id, then clears the selection; that
                // assignment re-enters this method with null, which does nothing.
                navigationService.NavigateTo<ArticleDetailsViewModel>(SelectedFaq.ContentId, true, false);
                SelectedFaq = null;
            }
        }

        private string GetHTMLText(string text)
        {
            // ToHex gives #AARRGGBB; removing the two characters after # drops the alpha, e.g.
            // #FF336699 becomes #336699, a form the CSS color property accepts.
            string colorString = ((Color)Application.Current.Resources["DefaultTextColor"]).ToHex()?.Remove(1, 2);
            var padding = Convert.ToInt32(Application.Current.Resources["HTMLTextPadding"]);
            var size = Convert.ToInt32(Application.Current.Resources["StandardFont"]);
            // Example: padding 16 and font size 14 yield a div styled padding:
            // 16px;color:#336699;font-size:14px around the text.
            return $"<div style=\"padding: {padding}px;color:{colorString};font-size:{size}px\">{text}</div>";
        }

    }
}
