/*
 * Drives a workflow (quiz) screen that has no bottom tabs. Navigation parameters supply the
 * DisplayedQuiz being shown, the logo flag and any queued quizzes. The quiz view reports each new
 * WorkflowModelState through QuizSelectionsChangedCommand, and SaveQuizSelectionsCommand later
 * runs the extension processors on that state. It then saves their payloads against the quiz's
 * content item and sends one analytics event per selected choice. CurrentQuizState and ContextData
 * keep each other in step, so context data reaches the state whichever of the two is set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Workflow;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public abstract class BaseWorkflowViewModel : BaseBottomlessViewModel
    {
        public ExclusiveRelayCommand<WorkflowModelState> QuizSelectionsChangedCommand;

        public List<DisplayedQuiz> QueuedQuizzes;
        protected DisplayedQuiz _workflowDisplayQuiz;

        private bool _showLogo = true;
        private WorkflowModelState _currentQuizState;
        private List<object> _contextData;
        protected IExtensionProcessingService extensionProcessor
        {
            get => IoCRegistry.Locate<IExtensionProcessingService>();
        }
        protected IWorkflowPreprocessorService preprocessorService
        {
            get => IoCRegistry.Locate<IWorkflowPreprocessorService>();
        }

        public ExclusiveAsyncCommand SaveQuizSelectionsCommand { get; private set; }

        public BaseWorkflowViewModel() : base()
        {
            QuizSelectionsChangedCommand = new ExclusiveRelayCommand<WorkflowModelState>(QuizSelectionChanged);
            // Note that the arg object is ultimately the result of a WorkflowState (or here, WorkflowModelState)
            SaveQuizSelectionsCommand = new ExclusiveAsyncCommand(async (arg) =>
            {
                try
                {
                    // An argument that is not a WorkflowModelState becomes null, and
                    // SaveQuizSelections then does nothing.
                    await Task.Run(() => SaveQuizSelections(arg as WorkflowModelState));
                }
                catch (Exception e)
                {
                    LogError("Error saving quiz selections", e);
                }
            });
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Reset original node in case we've happened back with a cached state
            WorkflowDisplayQuiz = null;

            object workflowParam = null;

            if (parameters is Dictionary<WorkflowNavigationParameters, object> workflowParams)
            {
                // If the Workflow key is missing, workflowParam stays null and no quiz is set.
                workflowParams.TryGetValue(WorkflowNavigationParameters.Workflow, out workflowParam);

                if (workflowParams.ContainsKey(WorkflowNavigationParameters.ShowIxvinorLogo))
                {
                    // The direct casts here and below require a bool and a List<DisplayedQuiz>;
                    // when a key is absent, a reused instance keeps its earlier value.
                    this.ShowLogo = (bool)workflowParams[WorkflowNavigationParameters.ShowIxvinorLogo];
                }
                if (workflowParams.ContainsKey(WorkflowNavigationParameters.QueuedQuizzes))
                {
                    QueuedQuizzes = (List<DisplayedQuiz>)workflowParams[WorkflowNavigationParameters.QueuedQuizzes];
                }

            }
            else
            {
                // Any non-dictionary parameter is treated as the workflow itself.
                workflowParam = parameters;
            }

            if (workflowParam is DisplayedQuiz)
            {
                // Set is used here so that a change notification is raised, which the plain
                // property setter does not do.
                Set(() => WorkflowDisplayQuiz, ref _workflowDisplayQuiz, (DisplayedQuiz)workflowParam);
            }
        }

        public override Dictionary<string, string> PageViewEventProperties()
        {
            if (WorkflowDisplayQuiz != null)
            {
                try
                {
                    // If any link of the Workflow.Root chain throws, the exception is swallowed
                    // and null is returned, just as when no quiz is shown.
                    return new Dictionary<string, string>()
                    {
                        { "Workflow root prompt", this.WorkflowDisplayQuiz.Workflow.Root.PlainTextPrompt },
                        { "Workflow ID", this.WorkflowDisplayQuiz.Workflow.ContentId }
                    };
                }
                catch { }
            }
            return null;
        }

        public DisplayedQuiz WorkflowDisplayQuiz
        {
            get => _workflowDisplayQuiz;
            set => _workflowDisplayQuiz = value;
        }

        public WorkflowModelState CurrentQuizState
        {
            get => _currentQuizState;
            set
            {
                _currentQuizState = value;
                // The incoming state must be non-null, because it is dereferenced here and below.
                // Stored context data is copied in before preprocessing runs on the dialog.
                if (ContextData != null)
                {
                    _currentQuizState.ContextData = ContextData;
                }
                preprocessorService.ProccessDialog(ContextData, value.Dialog);
                extensionProcessor.PreprocessWorkflowState(value);
            }
        }

        public List<object> ContextData
        {
            get => _contextData;
            set
            {
                _contextData = value;
                // This mirrors the value into the current state. For example, when ContextData is
                // set after CurrentQuizState, this line copies it over; when set before, the
                // CurrentQuizState setter does.
                if (CurrentQuizState != null)
                {
                    CurrentQuizState.ContextData = value;
                }
            }
        }

        public bool ShowLogo
        {
            get => _showLogo;
            set => Set(() => ShowLogo, ref _showLogo, value);
        }

        protected virtual void QuizSelectionChanged(WorkflowModelState quizState)
        {
            // We've received this event from om the quiz
            // Broadcast to our view models for this model instance
            this.Set(() => this.CurrentQuizState, ref _currentQuizState, quizState);
        }

        protected virtual async Task SaveQuizSelections(WorkflowModelState quizState)
        {
            if (quizState != null)
            {
                // The nodes handed to the processors are, in order, the dialog, each selected
                // choice, and the dialog's NextChoice. For example, two choices and a next choice
                // give four nodes.
                List<ContentSelectionPayload> payloads = new List<ContentSelectionPayload>();
                List<BaseWorkflowNode> contextNodes = new List<BaseWorkflowNode>();
                contextNodes.Add(quizState.Dialog);
                if (quizState.SelectedChoices != null)
                {
                    contextNodes.AddRange(quizState.SelectedChoices);
                }
                if (quizState?.Dialog?.NextChoice != null)
                {
                    contextNodes.Add(quizState.Dialog.NextChoice);
                }
                // Processors are enqueued first, which yields the payloads, and are only then
                // executed against the same state.
                ExtensionProcessorResult extensionResult = await this.extensionProcessor.EnqueueAllProcessors(contextNodes, quizState);
                if (extensionResult?.ReturnPayloads != null)
                {
                    payloads.AddRange(extensionResult.ReturnPayloads);
                }
                await this.extensionProcessor.ExecuteAllProcessors(quizState);

                if (quizState.DisplayedQuiz != null)
                {
                    // The payload list may be empty when no processor returns payloads; the bulk
                    // selection is still made.
                    await this.ContentSelectorService.SelectContentItemBulk(quizState.DisplayedQuiz.ContentItem, payloads);
                }
                if (quizState.SelectedChoices != null && quizState.SelectedChoices.Count > 0)
                {
                    // One analytics event is sent per selected choice. Each carries the workflow
                    // and dialog identifiers, and its own choice details.
                    foreach (DynamicChoice selectedChoice in quizState.SelectedChoices)
                    {
                        Dictionary<string, string> trackingData = new Dictionary<string, string>();
                        trackingData.Add("Workflow ID", this.WorkflowDisplayQuiz?.Workflow.Root.ContentId);
                        trackingData.Add("Dialog ID", quizState?.Dialog.ContentId);
                        trackingData.Add("Dialog Text", quizState?.Dialog.PlainTextPrompt);
                        trackingData.Add("Content Context ID", selectedChoice.ContentContextId);
                        trackingData.Add("Choice ID", selectedChoice.ContentId);
                        trackingData.Add("Choice Text", selectedChoice.PlainText);
                        if (selectedChoice.Extensions != null)
                        {
                            // Extensions are serialized to JSON and are included only when
                            // present; the other values may be null.
                            string extensionsJson = JsonConvert.SerializeObject(selectedChoice.Extensions);
                            trackingData.Add("Choice Extensions", extensionsJson);
                        }
                        trackingData.Add("Exit URL", selectedChoice.ExitUrl);
                        trackingData.Add("Followup ID", selectedChoice.FollowUpId);

                        analyticsService.TrackEventInBackground("Overlay Workflow - Choice", trackingData);
                    }
                }
            }
        }
    }
}
