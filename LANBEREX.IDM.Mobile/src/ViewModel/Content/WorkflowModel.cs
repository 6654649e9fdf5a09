/*
 * Drives one workflow quiz: it holds the current dialog node, the selected choices and the
 * continue choice, and moves between dialog nodes. Loading a workflow sets DisplayedQuiz, and its
 * setter jumps to the root node through SetCurrentNode. SetCurrentNode clears the selections, runs
 * the dialog preprocessor, and then publishes the new node, continue choice and preselected
 * choices only after the extension processors' asynchronous preprocessing finishes. OnContinue
 * saves the selections, executes each selected choice and then the continue choice, follows their
 * follow-up ids, and closes the quiz when the flow does not move to another node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using IoCRegistry = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry;



namespace LANBEREX.IDM.Mobile.ViewModel.Content
{
    public class WorkflowModel : BaseWorkflowViewModel
    {
        DisplayedQuiz _displayedQuiz;
        protected ObservableCollection<DynamicChoice> _selectedChoices;
        /// <summary>
        /// The setter raises no change notification, so SelectChoicesById raises it itself.
        /// </summary>
        public ObservableCollection<DynamicChoice> SelectedChoices
        {
            get => _selectedChoices;
            set => _selectedChoices = value;
        }
        protected DynamicChoice _continueChoice;
        public DynamicChoice ContinueChoice
        {
            get => _continueChoice;
            set => _continueChoice = value;
        }
        protected Dialog _currentNode;
        public Dialog CurrentNode
        {
            get => _currentNode;
            set => _currentNode = value;
        }
        /// <summary>
        /// Handed to the dialog preprocessor and to the extension state for every node that gets
        /// entered.
        /// </summary>
        protected List<Object> ContextData = new List<object>();
        public WorkflowModel()
        {
            SelectedChoices = new ObservableCollection<DynamicChoice>();
        }
        public async Task LoadWorkflowById(string id, List<Object> contextData)
        {
            ContextData = contextData ?? new List<object>();
            DisplayedQuiz = await ContentSelectorService.GetDisplayedQuiz(id);
        }
        public void LoadWorkflow(WorkflowDoc workflowDoc, List<Object> contextData)
        {
            ContextData = contextData ?? new List<object>();
            DisplayedQuiz = new DisplayedQuiz(workflowDoc);
        }
        public DisplayedQuiz DisplayedQuiz
        {
             get => _displayedQuiz;
             // A quiz with no workflow or no root logs a warning and leaves the current node as it
             // was.
             set
             {
                _displayedQuiz = value;
                if (DisplayedQuiz != null)
                {
                    if (DisplayedQuiz.Workflow == null)
                    {
                        Logging.Warn("Quiz " + DisplayedQuiz.Id + " has no workflow");
                        return;
                    } 
                    if (DisplayedQuiz.Workflow.Root == null)
                    {
                        Logging.Warn("Quiz " + DisplayedQuiz.Id + " has no root");
                        return;
                    }
                    Logging.Info("Setting current quiz node to " + DisplayedQuiz.Workflow.Root.ContentId);
                    SetCurrentNode(DisplayedQuiz.Workflow.Root);
                }
                else
                {
                    Logging.Info("Displayed Quiz is null");
                }
            }
        }
        public WorkflowDoc Quiz
        {
            get 
            { 
                // DisplayedQuiz must be set before this is read, and GetNode depends on it.
                return DisplayedQuiz.Workflow;
            }
        }
        public void SelectChoiceById(string id)
        {
            SelectChoicesById(new List<string>{ id });
        }
        /// <summary>
        /// Replaces the whole selection instead of adding to it, and ids not found among the
        /// current node's choices are skipped. For example, ids ["a","x"] where only "a" exists
        /// leaves one selected choice. Every matched choice gets value as its InputValue, so a null
        /// value clears any earlier input.
        /// </summary>
        public void SelectChoicesById(List<string> ids, string value = null)
        {
            if (SelectedChoices == null)
            {
                SelectedChoices = new ObservableCollection<DynamicChoice>();
            }
            else
            {
                SelectedChoices.Clear();
            }
            foreach(var choiceId in ids)
            {
                var choice = CurrentNode?.Choices?.Find(qc => qc?.ContentId == choiceId);
                if (choice != null)
                {
                    choice.InputValue = value;
                    SelectedChoices.Add(choice);
                }
            }
            RaisePropertyChanged("SelectedChoices");
        }
        public async Task OnContinue()
        {
            // The source node and continue choice are captured first, because executing a choice
            // calls SetCurrentNode, which replaces the selections and later the current and
            // continue choices.
            var sourceNode = CurrentNode;
            var sourceContinueChoice = ContinueChoice;
            var targetNode = sourceNode;
            var state = GetCurrentState();
            await base.SaveQuizSelections(state);
            // The loop runs over a copy so that changes to the selections during execution cannot
            // break it. When several choices have follow-ups, the last one wins; with selections
            // A→n2 and B→n3, the target is n3, and the continue choice's follow-up overrides both.
            foreach (var choice in new List<DynamicChoice>(SelectedChoices))
            {
                ExecuteChoice(sourceNode, choice);
                if (choice?.FollowUpId != null) targetNode = GetNode(choice.FollowUpId);
            }
            if (sourceContinueChoice != null)
            {
                ExecuteChoice(sourceNode, sourceContinueChoice);
                if (sourceContinueChoice.FollowUpId != null) targetNode = GetNode(sourceContinueChoice.FollowUpId);
            }
            // The flow is treated as complete when there is no node to move to or the move does not
            // leave the source node; completion logs the content view.
            if (targetNode == null || sourceNode == null || sourceNode?.ContentId == targetNode?.ContentId || 
                (targetNode == null && sourceContinueChoice == null))
            {
                await Close(true);
            }
        }
        /// <summary>
        /// Only a choice with a FollowUpId moves the model. An unknown id makes GetNode return
        /// null, and SetCurrentNode(null) then just clears the selections.
        /// </summary>
        protected void ExecuteChoice(Dialog currentNode, DynamicChoice choice)
        {
            if (choice == null)
            {
                return;
            }
            Logging.Info("Executing choice " + choice.ContentId);
            if (choice.FollowUpId != null)
            {
                var node = GetNode(choice.FollowUpId);
                SetCurrentNode(node);
            }
            if (currentNode != null)
            {
                Logging.Info("Setting current quiz node to " + currentNode.ContentId);
            }
            else
            {
                Logging.Info("End of quiz reached");
            }
        }

        /// <summary>
        /// The state shares the live SelectedChoices and ContextData instances rather than copies.
        /// </summary>
        WorkflowModelState GetCurrentState()
        {
            return new WorkflowModelState
            {
                SelectedChoices = SelectedChoices,
                Dialog = CurrentNode,
                ContextData = ContextData,
                DisplayedQuiz = DisplayedQuiz
            };
        }

        public void SetCurrentNode(Dialog newNode)
        {
            var selectedChoices = new ObservableCollection<DynamicChoice>();
            // Selections are cleared and announced right away, before the new node is published.
            Set(() => SelectedChoices, ref _selectedChoices, selectedChoices);
            if (newNode != null)
            {
                preprocessorService.ProccessDialog(ContextData, newNode);
                var state = GetCurrentState();
                // Processors start from an empty selection on the new dialog, so only their
                // preselections come back.
                state.SelectedChoices = new ObservableCollection<DynamicChoice>();
                state.Dialog = newNode;
                // This continuation is not awaited, so the method returns while CurrentNode still
                // holds the previous node, and callers such as OnContinue see the old node until
                // it runs.
                extensionProcessor.PreprocessWorkflowState(state).ContinueWith(task =>
                {
                    if (task != null)
                    {
                        if (task.Exception != null)
                        {
                            LogError("Error setting ext processor state", task.Exception);
                        }
                        else
                        {
                            WorkflowModelState newState = task.Result;
                            selectedChoices = newState?.SelectedChoices;
                            newNode = newState?.Dialog;
                            // The continue choice is taken from the processed node's NextChoice.
                            Set(() => ContinueChoice, ref _continueChoice, newNode?.NextChoice);
                            Set(() => CurrentNode, ref _currentNode, newNode);
                            // An empty result keeps the cleared selection from above.
                            if (selectedChoices != null && selectedChoices.Any())
                            {
                                Set(() => SelectedChoices, ref _selectedChoices, selectedChoices);
                            }
                        }
                    }
                });
            }
        }
        public Dialog GetNode(String id)
        {
            // Linear scan that returns the first dialog with a matching ContentId, or null if none
            // matches.
            for (var i = 0; i < Quiz.Dialogs.Count; i++)
            {
                if (Quiz.Dialogs[i].ContentId == id)
                {
                    return Quiz.Dialogs[i];
                }
            }
            return null;
        }

        public virtual async Task Close(bool isComplete)
        {
            if (isComplete)
            {
                // Only a completed flow logs a content view, and a null DisplayedQuiz passes a
                // null content item.
                await ContentSelectorService.LogContentView(DisplayedQuiz?.ContentItem);
            }
        }
        public bool HasChoice(string id)
        {
            // Only the current node's choices are searched, and a null or empty id is never found.
            if (CurrentNode?.Choices == null || string.IsNullOrEmpty(id))
            {
                return false;
            }
            foreach (var choice in CurrentNode.Choices)
            {
                if (choice.ContentId == id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
