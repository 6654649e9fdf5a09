/*
 * Drives the onboarding start page: on navigation it fills UserNickname from the user profile
 * document, and on appearing it asks the navigation service to remove the legal and auth pages.
 * The start command updates legal dates and the FHIR R4 migration status and sends a 100 percent
 * migration message, then loads the onboarding quiz. With a quiz and a fetched extension document,
 * the user goes to the workflow page with the dashboard as next page. With no quiz or no
 * extension, the user goes to the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{

    public class OnboardingPageViewModel : BaseBottomlessViewModel
    {
        public string UserNickname;
        public ExclusiveAsyncCommand GoToOnboardingWorkflowCommand { get; private set; }
        /// <summary>
        /// This field is static, so all instances share it and it keeps the last extension found
        /// even after a later lookup fails; only GetExtensionDocAsync writes it.
        /// </summary>
        public static OnboardingWorkflowExtension OnboardingWorkflowExtensionData;
        /// <summary>
        /// goToOnboardingWorkflow assigns this before calling GetExtensionDocAsync, which reads it,
        /// so that order must hold.
        /// </summary>
        private DisplayedQuiz onBoardingQuiz = null;
        public OnboardingPageViewModel()
        {
            GoToOnboardingWorkflowCommand = new ExclusiveAsyncCommand(args => goToOnboardingWorkflow());
        }

        /// <summary>
        /// Because this is async void, the caller does not wait, and UserNickname stays empty until
        /// the profile document arrives. InformalGivenName is preferred, and NickName is used only
        /// when that is null, empty or whitespace.
        /// </summary>
        public override async void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            UserNickname = "";
            var d = await UserProfileService?.GetUserDoc();
            if (d != null)
            {
                UserNickname = d.InformalGivenName;
                if (string.IsNullOrWhiteSpace(UserNickname))
                {
                    UserNickname = d.NickName;
                }
            }
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            navigationService.RemovePage<LegalPageViewModel>();
            navigationService.RemovePage<AuthViewModel>();
        }

        async Task goToOnboardingWorkflow()
        {
            // These steps run before the quiz lookup and whatever its result, so every path to the
            // workflow or dashboard first stores the migration status and sends the 100 percent
            // message.
            await UpdateLegalDatesIfEmpty();

            await AppPreferencesService.UpdateFhirR4MigrationStatus(true);
            IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage() { Status = MigrationStatusType.Default, MigrationStatusInPercentage = 100, IsFhiMigrationInProgess = true });
            // load up the onboarding quiz
            onBoardingQuiz = await ContentSelectorService.GetOnboardingQuiz(null);
            if (onBoardingQuiz != null)
            {
                // check if an extension exists for this onboarding flow
                var extension = await GetExtensionDocAsync();

                // if it does not exist, assume this is an existing user and navigate to the dashbaord
                if (extension == null)
                {
                    navigationService.NavigateTo<DashboardHomeViewModel>();
                    return;
                }

                // otherwise go through modified onboard flow for new users
                Dictionary<WorkflowNavigationParameters, object> navParams = new Dictionary<WorkflowNavigationParameters, object>();
                // The workflow gets the quiz, the dashboard's key as its next page, and CanGoBack
                // set to false.
                navParams.Add(WorkflowNavigationParameters.Workflow, onBoardingQuiz);
                navParams.Add(WorkflowNavigationParameters.NextPage, navigationService.GetKey<DashboardHomeViewModel>());
                navParams.Add(WorkflowNavigationParameters.CanGoBack, false);
                navigationService.NavigateTo<WorkflowPageViewModel>(navParams);
            }
            else
            {
                var manager = IoCRegistry.Locate<LANBEREX.IDM.Mobile.Services.Docstore.IDocstoreManager>();
                // A missing quiz is logged only when SlimSyncEnd has a value; the dashboard
                // navigation happens either way.
                if (manager.SlimSyncEnd.HasValue)
                {
                    LogError("Unable to get onboarding workflow, sending user to the dashboard");
                }
                navigationService.NavigateTo<DashboardHomeViewModel>();
            }
        }

        private async Task<Extension> GetExtensionDocAsync()
        {
            // Without a completed slim sync, no fetch is tried and null is returned, which sends
            // the caller to the dashboard.
            if (!DocstoreManager.isSlimSyncDone)
            {
                LogError("Failed to load extension because of slimSync is not completed");
                return default;
            }

            // The extension id is taken only from the first dialog's first choice's first
            // extension. A null or empty list along the way yields null.
            string onboardingextensionId = onBoardingQuiz.Workflow?.Dialogs?.FirstOrDefault()?.Choices?.FirstOrDefault()?.Extensions?.FirstOrDefault();
            if (onboardingextensionId == null)
            {
                return default;
            }

            var extension = await RepoService.GetAsync<Extension>(onboardingextensionId);
            if (extension != null)
            {
                OnboardingWorkflowExtensionData = new OnboardingWorkflowExtension() { OnboardingExtentionId = extension.Id, OnboardingExtensionDetail = extension };
                return extension;
            }

            // error handling
            var e = new Exception("Failed to load extension for Onboarding");
            e.Data.Add("id", onboardingextensionId);
            errorHandler.LogError(this, e.Message, e, null);

            // After the first failed fetch, up to three more attempts follow one second apart: at
            // worst four fetches and about three seconds of waiting. Then null is returned and the
            // static data keeps its earlier value.
            int retryCount = 0;

            while (retryCount < 3)
            {
                await System.Threading.Tasks.Task.Delay(1000);

                extension = await RepoService.GetAsync<Extension>(onboardingextensionId);

                if (extension != null)
                {
                    OnboardingWorkflowExtensionData = new OnboardingWorkflowExtension() { OnboardingExtentionId = extension.Id, OnboardingExtensionDetail = extension };
                    break;
                }

                retryCount++;
            }

            return extension;
        }

        /// <summary>
        /// Pairs the fetched extension's Id with the extension itself; both come from the same
        /// document.
        /// </summary>
        public class OnboardingWorkflowExtension
        {
            public string OnboardingExtentionId { get; set; }
            public Extension OnboardingExtensionDetail { get; set; }
        }
    }
}
