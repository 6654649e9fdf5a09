/*
 * Backs the onboarding popup: the quiz to run arrives as the navigation parameter, and the header
 * and image come from the reference lookup with id OnboardingPopUpTxt. Its start command executes
 * the modal back command and then repeats the onboarding page's legal-date, migration-status and
 * migration-message steps before navigating. Unlike the page, it fetches no extension document, so
 * any non-null quiz leads into the workflow and a null quiz leads to the dashboard.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static LANBEREX.Docstore.Models.ReferenceLookup;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{

    public class OnboardingPopupViewModel : BaseBDViewModel
    {
        public ExclusiveAsyncCommand GoToOnboardingWorkflowCommand { get; private set; }

        private string _header;
        private string _image;
        private DisplayedQuiz _onboardingquiz = null;
        public OnboardingPopupViewModel()
        {
            GoToOnboardingWorkflowCommand = new ExclusiveAsyncCommand(args => GoToOnboardingWorkflow());
        }
        public string Header { get { return _header; } set { _header = value; RaisePropertyChanged(nameof(Header)); } }
        public string Image { get { return _image; } set { _image = value; RaisePropertyChanged(nameof(Image)); } }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // A parameter that is not a DisplayedQuiz gives null here, which later sends the user
            // to the dashboard.
            _onboardingquiz = parameters as DisplayedQuiz;
            var m = ContentService.FindReferenceLookupById("OnboardingPopUpTxt");

            Image = m?.ImageUrl ?? string.Empty;
            var messageText = m?.ValueString ?? string.Empty;
            // A missing lookup or empty text gives an empty Header; otherwise the text is wrapped
            // in an HTML body with centered Roboto styling. m is non-null whenever messageText is
            // non-empty, so m.ValueString is read only then.
            Header = !string.IsNullOrEmpty(messageText) ? "<body style=\"font-family:Roboto;text-align:center;\"> " + m.ValueString + "</body>" : string.Empty;
        }
        async Task GoToOnboardingWorkflow()
        {
            // close popup first
            GoBackModalCommand.Execute(null);
            await UpdateLegalDatesIfEmpty();
            await AppPreferencesService.UpdateFhirR4MigrationStatus(true);
            IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage() { Status = MigrationStatusType.Default, MigrationStatusInPercentage = 100, IsFhiMigrationInProgess = true });

            // The workflow parameters match the onboarding page's: this quiz, the dashboard key as
            // next page, and CanGoBack false.
            if (_onboardingquiz != null)
            {
                Dictionary<WorkflowNavigationParameters, object> navParams = new Dictionary<WorkflowNavigationParameters, object>();
                navParams.Add(WorkflowNavigationParameters.Workflow, _onboardingquiz);
                navParams.Add(WorkflowNavigationParameters.NextPage, navigationService.GetKey<DashboardHomeViewModel>());
                navParams.Add(WorkflowNavigationParameters.CanGoBack, false);

                navigationService.NavigateTo<WorkflowPageViewModel>(navParams);
            }
            else
            {
                var manager = IoCRegistry.Locate<LANBEREX.IDM.Mobile.Services.Docstore.IDocstoreManager>();
                if (manager.SlimSyncEnd.HasValue)
                {
                    LogError("Unable to get onboarding workflow, sending user to the dashboard");
                }
                navigationService.NavigateTo<DashboardHomeViewModel>();
            }
        }
    }
}
