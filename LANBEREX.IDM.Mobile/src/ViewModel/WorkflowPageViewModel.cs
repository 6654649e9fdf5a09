/*
 * Drives the workflow page and its navigation after the workflow ends. On each navigation it
 * resets its options to defaults, then reads an optional dictionary keyed by
 * WorkflowNavigationParameters for context data, a follow-up page, back-navigation rules, pop
 * behaviour and the close button. It also flags runs whose quiz choices carry an answer_key tag.
 * Onboarding workflows can show one pre-exit question before leaving, and other workflows remember
 * a tagged choice. ExitWorkflow first shows any queued quizzes one at a time. When none are left,
 * it records onboarding completion or a profile tag, pops as configured and optionally opens the
 * next page.
 */
using LANBEREX.Docstore.Content;
using static LANBEREX.Docstore.Models.IdmUser;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using System.Linq;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class WorkflowPageViewModel : BaseWorkflowViewModel
    {
        /// <summary>
        /// Resolved from the registry on each access.
        /// </summary>
        private IAnalyticsService _analyticsService => IoCRegistry.Locate<IAnalyticsService>();
        private bool _canGoBack = true;

        public bool CanGoBack
        {
            get
            {
                // The effective value needs both flags: with _canGoBack true and CanEverGoBack
                // false, CanGoBack is false.
                return _canGoBack && CanEverGoBack;
            }

            // The private setters only assign the field; OnNavigationStarted uses Set for
            // parameter-driven values.
            private set
            {
                _canGoBack = value;
            }
        }

        private bool _canEverGoBack = true;

        public bool CanEverGoBack
        {
            get
            {
                return _canEverGoBack;
            }

            private set
            {
                _canEverGoBack = value;
            }
        }

        private bool _popOnDone;

        public bool PopOnDone
        {
            get
            {
                return _popOnDone;
            }

            private set
            {
                _popOnDone = value;
            }
        }

        private bool _showCloseButton;

        public bool ShowCloseButton
        {
            get
            {
                return _showCloseButton;
            }

            private set
            {
                _showCloseButton = value;
            }
        }

        private bool _popToRootOnDone;

        public bool PopToRootOnDone
        {
            get
            {
                return _popToRootOnDone;
            }

            private set
            {
                _popToRootOnDone = value;
            }
        }

        private bool _showBGRangeQuestion;

        public bool ShowBGRangeQuestion
        {
            get
            {
                return _showBGRangeQuestion;
            }

            private set
            {
                _showBGRangeQuestion = value;
                // Unlike the other flags, this one raises a change notification on every
                // assignment, even when the value is the same.
                RaisePropertyChanged(() => ShowBGRangeQuestion);
            }
        }

        private bool _isCalledFromCanadaSampling;

        public bool IsCalledFromCanadaSampling {
            get {
                return _isCalledFromCanadaSampling;
            }

            // Set by CheckCallingForCanadaSampling and cleared in ExitWorkflow after the analytics
            // event is sent.
            private set {
                _isCalledFromCanadaSampling = value;
            }
        }

        public ExclusiveRelayCommand<Dialog> PreExitWorkflowCommand;

        public ExclusiveRelayCommand ResetPreExitWorkflowCommand;

        public ExclusiveRelayCommand CompletePreExitWorkflowCommand;

        public ExclusiveRelayCommand ExitWorkflowCommand;

        /// <summary>
        /// The page to open after exit and its parameters, both taken from the navigation
        /// dictionary.
        /// </summary>
        private string nextPage;
        private object nextParameters;
        /// <summary>
        /// The choice whose first tag is added to the user profile on exit; it is set only in
        /// PreExitWorkflow for non-onboarding workflows.
        /// </summary>
        private DynamicChoice _dynamicChoice;

        public WorkflowPageViewModel()
        {
            PreExitWorkflowCommand = new ExclusiveRelayCommand<Dialog>(PreExitWorkflow);
            ResetPreExitWorkflowCommand = new ExclusiveRelayCommand(ResetPreExitWorkflow);
            CompletePreExitWorkflowCommand = new ExclusiveRelayCommand(CompletePreExitWorkFlow);
            ExitWorkflowCommand = new ExclusiveRelayCommand(ExitWorkflow);
        }

        public override void OnNavigationStarted(object parameters)
        {
            // The options are reset first so that values from a previous navigation do not carry
            // over when the new dictionary omits a key.
            _canGoBack = true;
            _canEverGoBack = true;
            _popOnDone = false;
            _showCloseButton = false;
            _popToRootOnDone = false;
            nextPage = null;
            nextParameters = null;
            // An existing ContextData list is cleared and reused, and it is created only if a
            // context entry arrives while it is null.
            if (ContextData != null) {
            ContextData.Clear();
            }

            if (parameters is Dictionary<WorkflowNavigationParameters, object>) {
                Dictionary<WorkflowNavigationParameters, object> paramDict = ((Dictionary<WorkflowNavigationParameters, object>)parameters);
                // The sampling check runs before any key is read and also sees dictionaries that
                // contain no workflow keys.
                CheckCallingForCanadaSampling(paramDict);
                if (paramDict.ContainsKey(WorkflowNavigationParameters.WorkflowContext)) {
                    if (ContextData == null) {
                        ContextData = new List<object>();
                    }
                    ContextData.Add(paramDict[WorkflowNavigationParameters.WorkflowContext]);
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.NextPage)) {
                    // Values must have the expected type: a non-string under NextPage, or a
                    // non-bool under a flag key, makes the cast throw.
                    this.nextPage = ((string)paramDict[WorkflowNavigationParameters.NextPage]);
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.NextPageParameters)) {
                    this.nextParameters = paramDict[WorkflowNavigationParameters.NextPageParameters];
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.CanGoBack)) {
                    Set(() => CanGoBack, ref _canGoBack, (bool)paramDict[WorkflowNavigationParameters.CanGoBack]);
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.CanEverGoBack)) {
                    Set(() => CanEverGoBack, ref _canEverGoBack, (bool)paramDict[WorkflowNavigationParameters.CanEverGoBack]);
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.PopOnDone)) {
                    Set(() => PopOnDone, ref _popOnDone, (bool)paramDict[WorkflowNavigationParameters.PopOnDone]);
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.PopToRootOnDone)) {
                    Set(() => PopToRootOnDone, ref _popToRootOnDone, (bool)paramDict[WorkflowNavigationParameters.PopToRootOnDone]);
                }
                if (paramDict.ContainsKey(WorkflowNavigationParameters.ShowCloseButton)) {
                    Set(() => ShowCloseButton, ref _showCloseButton, (bool)paramDict[WorkflowNavigationParameters.ShowCloseButton]);
                }

            }
            // The base handler runs only after this class's fields and ContextData have been
            // populated.
            base.OnNavigationStarted(parameters);
        }

        /// <summary>
        /// Only the value of the first entry enumerated from the dictionary is examined. An empty
        /// dictionary yields a default pair with a null value, so the flag becomes false.
        /// </summary>
        public void CheckCallingForCanadaSampling(Dictionary<WorkflowNavigationParameters, object> paramDict) {
            try {
                DisplayedQuiz displayedQuiz = paramDict.FirstOrDefault().Value as DisplayedQuiz;
                if (displayedQuiz != null && displayedQuiz.Workflow != null && displayedQuiz.Workflow.Choices != null) {
                    List<DynamicChoice> choices = displayedQuiz.Workflow.Choices;
                    if (choices != null && choices.Count > 0) {
                        foreach (DynamicChoice choice in choices) {
                            // Any exception thrown while inspecting the choices is swallowed by
                            // the empty catch, so navigation continues with the flag as it stood.
                            if (choice.Tags.Exists(x => x.Name.Equals("answer_key"))) {
                                IsCalledFromCanadaSampling = true;
                                break;
                            }
                        }
                    } else {
                        IsCalledFromCanadaSampling = false;
                    }
                } else {
                    IsCalledFromCanadaSampling = false;
                }
            } catch { }
        }
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Workflow page comes after this, so remove it if it's still present
            navigationService.RemovePage<OnboardingPageViewModel>();
        }

        /// <summary>
        /// A null quiz counts as not onboarding. Otherwise either the TypeInfo type or the content
        /// item's type equal to "onboarding" is enough.
        /// </summary>
        private bool _isOnboarding => WorkflowDisplayQuiz == null ? false : WorkflowDisplayQuiz.TypeInfo?.Type == "onboarding" || WorkflowDisplayQuiz.ContentItem?.ContentType == "onboarding";

        /// <summary>
        /// The pre-exit flow is available for onboarding workflows.
        /// </summary>
        public bool IsPreExitFlowAvailable => _isOnboarding;

        /// <summary>
        /// If the pre-exit flow is currently being displayed, IsPreExitFlowVisible will have a value of true.
        /// </summary>
        public bool IsPreExitFlowVisible => ShowBGRangeQuestion;

        /// <summary>
        /// If the answer to the first question has been selected, this will have a value of true.
        /// </summary>
        public bool IsPreExitFlowAnswered { get; private set; }

        /// <summary>
        /// There are two paths. Non-onboarding workflows may remember a tagged selected choice for
        /// ExitWorkflow, while onboarding workflows show the BG range question once, until it is
        /// answered or reset.
        /// </summary>
        private void PreExitWorkflow(Dialog dialog)
        {
            if (!IsPreExitFlowAvailable)
            {
                if (dialog.Choices == null && WorkflowDisplayQuiz != null)
                {
                    if (((ContentDocument)WorkflowDisplayQuiz.Workflow)?.ContentType == "workflow")
                    {
                        // The first selected choice is kept only if it has at least one tag, which
                        // ExitWorkflow relies on when it reads the first tag.
                        if (CurrentQuizState.SelectedChoices?.FirstOrDefault()?.Tags.Count > 0)
                        {
                            _dynamicChoice = CurrentQuizState.SelectedChoices.FirstOrDefault();
                        }
                    }
                }

                return;
            }

            // Once the question is answered, later calls do nothing until ResetPreExitWorkflow
            // clears the flag.
            if (IsPreExitFlowAnswered)
            {
                return;
            }

            if (dialog.Choices == null)
            {
                // The question is shown only for a dialog without choices.
                ShowBGRangeQuestion = true;
            }
        }

        private void ResetPreExitWorkflow()
        {
            ShowBGRangeQuestion = false;
            IsPreExitFlowAnswered = false;
        }

        private void CompletePreExitWorkFlow()
        {
            IsPreExitFlowAnswered = true;
            // Marking the question answered before hiding it means the next PreExitWorkflow call
            // will not show it again.
            ShowBGRangeQuestion = false;
        }

        private void ExitWorkflow()
        {
            // Queued quizzes take priority: each exit shows the next one and returns before any
            // completion step runs. With two quizzes queued, the first two exits show them and the
            // third completes the workflow.
            if (QueuedQuizzes != null && QueuedQuizzes.Count > 0)
            {
                DisplayedQuiz nextQuiz = QueuedQuizzes[0];
                QueuedQuizzes.Remove(nextQuiz);

                // The backing field is assigned and the change is then raised by hand for the
                // binding.
                _workflowDisplayQuiz = nextQuiz;
                RaisePropertyChanged(() => WorkflowDisplayQuiz);
                return;
            }

            // Prevent having the same onboarding quizzes show up again
            if (WorkflowDisplayQuiz != null)
            {
                // This is the same test as _isOnboarding, so completion is recorded for exactly
                // the workflows that offer the pre-exit flow.
                if (WorkflowDisplayQuiz.TypeInfo?.Type == "onboarding" || WorkflowDisplayQuiz.ContentItem?.ContentType == "onboarding")
                {
                    // mark onboarding completed
                    UserProfileService.UpdateOnboardingCompleted(DateTimeOffset.Now);
                }
            }

            // tag case
            if (_dynamicChoice != null)
            {
                // The tag is added with weight 1.0. _dynamicChoice is set only when its Tags count
                // is above zero, so the first tag is present.
                ContentTag tag = _dynamicChoice.Tags.FirstOrDefault();
                UserProfileService.AddUserProfileTag(new Tag(tag.TagType, tag.Name, 1.0f));
            }

            // Popping to root takes precedence, so PopOnDone is used only when PopToRootOnDone is
            // false.
            if (PopToRootOnDone)
            {
                if (IsCalledFromCanadaSampling)
                {
                    _analyticsService.TrackEventInBackground("CanadaSamplingSobComplete", new Dictionary<string, string>()
                    {
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") ?? "null" }
                    });
                    // The flag is cleared after the event is queued, so the event is sent once per
                    // flagged run.
                    IsCalledFromCanadaSampling = false;
                }
                navigationService.GoBackToRoot(true);
                // The pop-to-root option is cleared after navigating, so a later exit on this
                // instance falls back to PopOnDone unless a new navigation sets it again.
                PopToRootOnDone = false;
            }
            else if (PopOnDone)
            {
                navigationService.GoBack();
            }

            // The next page is opened after any pop, so it is pushed onto whatever stack remains.
            if (!string.IsNullOrEmpty(nextPage))
                navigationService.NavigateTo(nextPage, nextParameters, true, false);
        }

    }
}
