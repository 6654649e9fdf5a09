/*
 * Hosts a step-by-step quiz control and keeps the page's controls in step with a view model. The
 * back arrow, close button and logo follow view-model properties, and quiz lifecycle events are
 * passed on as view-model commands. The back arrow shows when the view model allows going back or
 * the quiz is past its first dialog, and CanEverGoBack can always hide it. When a dialog unloads,
 * its selections are saved and the next dialog is handed to a pre-exit flow. The back button first
 * resets or replays that flow before stepping the quiz or the page back.
 */
using System;
using System.ComponentModel;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using GalaSoft.MvvmLight.Command;
using Pelnoro.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowPage : BDContentPage<WorkflowPageViewModel>
    {
        public WorkflowPage() : base(false, Color.Transparent) 
        {
            InitializeComponent();
            Padding = new Thickness(0);

            Device.BeginInvokeOnMainThread(() => { SafeArea.BackgroundColor = Color.White; });

            if (DeviceUtils.GetPhoneType() == PhoneType.IPHONE_NOTCH)
            {
                BackIcon.Padding = new Thickness(12, 32, 0, 0);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null quiz display leaves the control with whatever workflow it already holds.
            if (this.ViewModel.WorkflowDisplayQuiz != null)
            {
                Quiz.WorkflowDisplay = this.ViewModel.WorkflowDisplayQuiz;
            }
            BackIcon.IsVisible = (ViewModel.CanGoBack || (Quiz.GetCurrentIndex() > 0)) && ViewModel.CanEverGoBack;
            CloseButton.IsVisible = ViewModel.ShowCloseButton;

            Quiz.ShowIxvinorLogo = ViewModel.ShowLogo;

            // Subscribed on each appearance and removed in OnDisappearing, so the handler is
            // attached once per visible period.
            BGOnboardingView.OnClickAccept += OnBGQuestionComplete;
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // All control updates are queued onto the main thread because they touch UI elements.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(ViewModel.WorkflowDisplayQuiz):
                        Quiz.UpdateWorkflow(ViewModel.WorkflowDisplayQuiz);
                        break;
                    case nameof(ViewModel.CanGoBack):
                        // CanEverGoBack is applied here as in OnAppearing, so it can veto the arrow.
                        BackIcon.IsVisible = (ViewModel.CanGoBack || (Quiz.GetCurrentIndex() > 0)) && ViewModel.CanEverGoBack;
                        break;
                    case nameof(ViewModel.ShowLogo):
                        Quiz.ShowIxvinorLogo = ViewModel.ShowLogo;
                        break;
                }
            });
        }

        void OnQuizLoading(object data, EventArgs args)
        {
            // Payloads that are not a workflow state are ignored; otherwise the state is recorded
            // on the view model.
            if (!(data is LANBEREX.IDM.Mobile.ViewModel.Content.Extensions.WorkflowModelState state))
                return;

            ViewModel.CurrentQuizState = state;
        }

        void OnQuizLoaded(object data, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                BackIcon.IsVisible = (ViewModel.CanGoBack || Quiz.GetCurrentIndex() > 0) && ViewModel.CanEverGoBack;
            });
        }

        void OnQuizSelectionChanged(object data, EventArgs args)
        {
            if (!(data is LANBEREX.IDM.Mobile.ViewModel.Content.Extensions.WorkflowModelState state))
                return;

            ViewModel.QuizSelectionsChangedCommand.Execute(data);
        }
        void OnQuizUnloading(object data, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!ViewModel.HasInternetAccess && ViewModel.ShowConnectivityMessage)
                    SafeArea.BackgroundColor = (Color)Application.Current.Resources["ErrorColor"];
                else
                    SafeArea.BackgroundColor = Color.White;
            });
            // Selections are saved before the next dialog is looked up.
            ViewModel.SaveQuizSelectionsCommand.Execute(data);

            // Example: at index 2 of 4 dialogs the next index is 3, so dialog 3 goes to
            // PreExitWorkflowCommand; on the last dialog (index 3) the next index is 4 and nothing
            // is sent.
            int nextQuestionIndex = Quiz.GetCurrentIndex() + 1;
            var dialogs = ViewModel.WorkflowDisplayQuiz.Workflow.Dialogs;
            if (nextQuestionIndex < dialogs.Count)
            {
                ViewModel.PreExitWorkflowCommand.Execute(dialogs[nextQuestionIndex]);
            }
        }

        void OnWorkflowEnded(object data, EventArgs args)
        {
            ViewModel.ExitWorkflowCommand.Execute(null);
        }

        void OnBackClicked(object sender, EventArgs args)
        {
            var quizNonBackOperationComplete = true;

            // While the pre-exit flow is showing, it is only reset and the flag stays true, so the
            // quiz also steps back.
            if (ViewModel.IsPreExitFlowAvailable)
            {
                if (ViewModel.IsPreExitFlowVisible)
                {
                    ViewModel.ResetPreExitWorkflowCommand.Execute(null);
                }
                else
                {
                    // Otherwise the flow is reset and replayed for the current dialog; if that
                    // makes it visible, this back press ends there.
                    ViewModel.ResetPreExitWorkflowCommand.Execute(null);
                    var dialog = ViewModel.WorkflowDisplayQuiz.Workflow.Dialogs[Quiz.GetCurrentIndex()];
                    ViewModel.PreExitWorkflowCommand.Execute(dialog);
                    quizNonBackOperationComplete = ViewModel.IsPreExitFlowVisible ? false : true;
                }

            }

            // When the quiz cannot step back any further, the page-level GoBackCommand runs
            // instead.
            if (quizNonBackOperationComplete && !Quiz.GoBack())
            {
                ViewModel.GoBackCommand.Execute(null);
            }
        }

        void OnCloseClicked(object sender, EventArgs args)
        {
            // Leaves the workflow by returning to the root of the navigation stack, not just one
            // page back.
            LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<IBDNavigationService>().GoBackToRoot();
        }

        void OnBGQuestionComplete()
        {
            this.ViewModel.CompletePreExitWorkflowCommand.Execute(null);
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page stays put while
            // CanGoBack is false.
            if (!ViewModel.CanGoBack)
                return true;

            return base.OnBackButtonPressed();
        }


        protected override void OnDisappearing()
        {
            // Removes the handler added in OnAppearing, so repeated appearances do not stack
            // subscriptions.
            BGOnboardingView.OnClickAccept -= OnBGQuestionComplete;
            base.OnDisappearing();
        }
    }
}
