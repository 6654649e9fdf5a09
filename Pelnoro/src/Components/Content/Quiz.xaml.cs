/*
 * Walks a user through a branching quiz whose dialogs are HTML pages shown in a WebView. Setting
 * WorkflowDisplay or calling UpdateWorkflow starts at the workflow's root dialog.
 * PrepareDialogDisplay records each shown dialog in WorkflowPath, injects the quiz script and
 * stylesheet into its HTML and loads it. The page script reports answers through
 * OnQuizResponseChanged, which fills CurrentQuizState.SelectedChoices and toggles the Next button.
 * Next follows a follow-up id to another dialog, reusing or trimming the recorded path, or raises
 * WorkflowEnded when there is none; GoBack redisplays the previous recorded dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.SharedResources;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using Lottie.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.String;

namespace Pelnoro.Components.Content {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Quiz : ContentView {
        /// <summary>
        /// The change handler forwards to the private UpdateWorkflow, which restarts at the root
        /// without clearing WorkflowPath, unlike the public overload.
        /// </summary>
        public static BindableProperty WorkflowDisplayProperty =
            BindableProperty.Create(nameof(WorkflowDisplay), typeof(DisplayedQuiz), typeof(Quiz),
                propertyChanged: (bindable, oldV, newV) => {
                    var ct = (Quiz) bindable;
                    ct.UpdateWorkflow((DisplayedQuiz) oldV, (DisplayedQuiz) newV);
                });

        /// <summary>
        /// Backs ShowIxvinorLogo, whose value PrepareWebView passes to the page script as showSmile
        /// each time a dialog loads.
        /// </summary>
        public static BindableProperty ShowSmileProperty =
            BindableProperty.Create(nameof(ShowIxvinorLogo), typeof(bool), typeof(Quiz), false,
                propertyChanged: (bindable, oldV, newV) => {
                    var ct = (Quiz) bindable;
                    ct.UpdateShowSmile((bool) oldV, (bool) newV);
                });

        /// <summary>
        /// Assigned at the end of PrepareDialogDisplay; OnQuizResponseChanged and the Next handler
        /// dereference it, so a dialog must have been displayed before page events or Next clicks
        /// arrive.
        /// </summary>
        public WorkflowModelState CurrentQuizState;

        /// <summary>
        /// Each event is raised with a WorkflowModelState as sender and null arguments.
        /// </summary>
        public event EventHandler QuizLoading;
        public event EventHandler QuizLoaded;
        public event EventHandler SelectionChanged;
        public event EventHandler QuizUnloading;
        public event EventHandler WorkflowEnded;

        /// <summary>
        /// Dialogs in the order first visited, at most one entry per ContentId because
        /// PrepareDialogDisplay adds a state only when its ContentId is not yet present.
        /// </summary>
        public List<WorkflowModelState> WorkflowPath = new List<WorkflowModelState>();

        public Quiz() {
            InitializeComponent();
            if (WorkflowDisplay != null)
                WebView.Source = WorkflowDisplay.Workflow.Root.HtmlDoc;
            MainContainer.BackgroundColor = Color.Transparent;
            // The page script posts its events here as raw JSON strings.
            WebView.RegisterAction(data => { OnQuizResponseChanged(data); });
            NextButton.Clicked += NextButtonClickedHandler;
        }

        public DisplayedQuiz WorkflowDisplay {
            get => (DisplayedQuiz) GetValue(WorkflowDisplayProperty);
            set => SetValue(WorkflowDisplayProperty, value);
        }

        private void UpdateWorkflow(DisplayedQuiz oldWorkflow, DisplayedQuiz newWorkflow) {
            if (newWorkflow != null) {
                WorkflowDisplay = newWorkflow;

                var workflowState = new WorkflowModelState {
                    Dialog = WorkflowDisplay.Workflow.Root,
                    DisplayedQuiz = WorkflowDisplay
                };
                PrepareDialogDisplay(workflowState);
            }
        }

        public void UpdateWorkflow(DisplayedQuiz newWorkflow) {
            if (newWorkflow != null && newWorkflow != WorkflowDisplay) {
                // Clearing makes the new root index 0, so GoBack cannot step back into the
                // previous workflow.
                WorkflowPath.Clear();
                WorkflowDisplay = newWorkflow;

                var workflowState = new WorkflowModelState {
                    Dialog = WorkflowDisplay.Workflow.Root,
                    DisplayedQuiz = WorkflowDisplay
                };
                PrepareDialogDisplay(workflowState);
            }
        }

        public bool ShowIxvinorLogo {
            get => (bool) GetValue(ShowSmileProperty);
            set => SetValue(ShowSmileProperty, value);
        }

        private void UpdateShowSmile(bool oldV, bool newV) {
            ShowIxvinorLogo = newV;
        }

        public int GetCurrentIndex() {
            return GetIndexOf(CurrentQuizState);
        }

        /// <summary>
        /// Matches on Dialog.ContentId rather than reference, so any state for the same dialog
        /// finds its recorded position. Null or unmatched states give 0, the same as the root, so
        /// GoBack then reports false.
        /// </summary>
        public int GetIndexOf(WorkflowModelState workflowState) {
            if (workflowState != null) {
                for (var i = 0; i < WorkflowPath.Count; i++) {
                    if (WorkflowPath[i].Dialog.ContentId == workflowState.Dialog.ContentId) return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// For example, with path [A, B, C] and C current, the index is 2 and B's recorded state,
        /// with its saved selections, is shown again; at the root it returns false and changes
        /// nothing.
        /// </summary>
        public bool GoBack() {
            var idx = GetCurrentIndex();
            if (idx > 0) {
                PrepareDialogDisplay(WorkflowPath[idx - 1]);
                return true;
            }

            return false;
        }

        private void OnQuizResponseChanged(string data) {
            // Marshals onto the UI thread because the handler changes NextButton and raises events
            // that listeners may use to update the UI.
            Device.BeginInvokeOnMainThread(() => {
                var jsonData = JObject.Parse(data);

                try {
                    var eventName = (string) jsonData["eventName"];

                    switch (eventName) {
                        case "selectionChanged":

                            // The cast yields null when the path is absent, which lands in the
                            // branch that clears the selection; each entry is a choice ContentId.
                            var array = (JArray) jsonData.SelectToken("data.selectedItems");

                            if (array != null && array.Count > 0) {
                                var selectedIds = new List<string>();

                                foreach (JToken o in array) {
                                    var str = (string) o;
                                    selectedIds.Add(str);
                                }

                                // An existing collection is cleared and refilled rather than
                                // replaced, so anything holding it sees the new selection.
                                if (CurrentQuizState.SelectedChoices == null)
                                    CurrentQuizState.SelectedChoices = new ObservableCollection<DynamicChoice>();
                                else
                                    CurrentQuizState.SelectedChoices.Clear();

                                // Selections take the dialog's choice order, not the page's: with
                                // choices [a, b, c] and ids ["c", "a"], SelectedChoices becomes
                                // [a, c], so Next later follows a's FollowUpId. Ids matching no
                                // choice are dropped.
                                foreach (var choice in CurrentQuizState.Dialog.Choices) {
                                    if (selectedIds.Contains(choice.ContentId)) {
                                        CurrentQuizState.SelectedChoices.Add(choice);
                                    }
                                }

                                NextButton.IsVisible = true;
                            }
                            else {
                                CurrentQuizState.SelectedChoices?.Clear();
                                NextButton.IsVisible = false;
                            }

                            SelectionChanged?.Invoke(CurrentQuizState, null);
                            break;
                        // A text input answers a single choice: any earlier selection is replaced
                        // by at most that choice, with the typed text stored in its InputValue. An
                        // empty id or value leaves the selection empty and hides Next.
                        case "inputChanged":
                            var eventData = (JObject) jsonData["data"];
                            var choiceId = (string) eventData["id"];
                            var inputValue = (string) eventData["value"];

                            if (CurrentQuizState.SelectedChoices == null)
                                CurrentQuizState.SelectedChoices = new ObservableCollection<DynamicChoice>();
                            else
                                CurrentQuizState.SelectedChoices.Clear();

                            if (!IsNullOrEmpty(choiceId) && !IsNullOrEmpty(inputValue)) {
                                foreach (var choice in CurrentQuizState.Dialog.Choices) {
                                    if (choice.ContentId == choiceId) {
                                        choice.InputValue = inputValue;
                                        CurrentQuizState.SelectedChoices.Add(choice);
                                        break;
                                    }
                                }

                                NextButton.IsVisible = true;
                            }
                            else {
                                NextButton.IsVisible = false;
                            }

                            SelectionChanged?.Invoke(CurrentQuizState, null);
                            break;
                        // Enter acts as Next only while Next is visible, that is, while a valid
                        // answer is present.
                        case "enterKeyTapped":
                            if (NextButton.IsVisible) {
                                NextButtonClickedHandler(null, null);
                            }

                            break;
                    }
                }
                catch (Exception e) {
                    // Failures inside the switch, such as casts of unexpected JSON shapes, are
                    // logged and uploaded instead of propagating.
                    Logging.LogExceptionAndUploadToRaygun("Unable to parse quiz data change", e);
                }
            });
        }
        
        private void NextButtonClickedHandler(object sender, EventArgs args) {
            QuizUnloading?.Invoke(CurrentQuizState, null);

            NextButton.IsVisible = false;

            string nextDialogId = null;

            // A dialog's fixed NextChoice takes precedence over any selection; otherwise the first
            // selected choice decides the branch.
            if (CurrentQuizState.Dialog.NextChoice != null) {
                nextDialogId = CurrentQuizState.Dialog.NextChoice.FollowUpId;
            }
            else if (CurrentQuizState.SelectedChoices != null && CurrentQuizState.SelectedChoices.Count > 0) {
                nextDialogId = CurrentQuizState.SelectedChoices[0].FollowUpId;
            }

            if (!IsNullOrEmpty(nextDialogId)) {
                // The follow-up is looked up by ContentId; if no dialog matches, nothing is
                // displayed and WorkflowEnded is not raised, while Next stays hidden.
                foreach (var dialog in WorkflowDisplay.Workflow.Dialogs) {
                    if (dialog.ContentId == nextDialogId) {
                        WorkflowModelState wms = null;

                        // Handles answering again after GoBack. With path [A, B, C] and A current,
                        // a follow-up of B reuses B's recorded state and keeps C; a follow-up of D
                        // removes entries from index 1, and PrepareDialogDisplay then appends D,
                        // giving [A, D].
                        var idx = GetCurrentIndex();
                        if (idx < WorkflowPath.Count - 1) {
                            var tmpIdx = idx + 1;
                            if (nextDialogId != WorkflowPath[tmpIdx].Dialog.ContentId) {
                                WorkflowPath.RemoveRange(tmpIdx, WorkflowPath.Count - tmpIdx);
                                wms = new WorkflowModelState {
                                    Dialog = dialog,
                                    DisplayedQuiz = WorkflowDisplay
                                };
                            }
                            else {
                                wms = WorkflowPath[tmpIdx];
                            }
                        }
                        else {
                            wms = new WorkflowModelState {
                                Dialog = dialog,
                                DisplayedQuiz = WorkflowDisplay
                            };
                        }

                        PrepareDialogDisplay(wms);
                        break;
                    }
                }
            }
            else {
                WorkflowEnded?.Invoke(CurrentQuizState, null);
            }
        }

        private void PrepareDialogDisplay(WorkflowModelState quizState) {
            // QuizLoading receives the incoming state, before it becomes CurrentQuizState.
            QuizLoading?.Invoke(quizState, null);
            
            // A revisited dialog keeps its original position instead of being appended again.
            var wms = WorkflowPath?.FirstOrDefault(x => x?.Dialog?.ContentId == quizState?.Dialog?.ContentId);
            if (wms == null) WorkflowPath.Add(quizState);
            
            var dialog = quizState.Dialog;
            // With no dialog, QuizLoading has been raised and the state may have been recorded,
            // but nothing is shown and CurrentQuizState stays as it was.
            if (dialog == null) return;

            // Dialogs without choices can advance at once; otherwise Next waits for a selection
            // event or for restored selections.
            NextButton.IsVisible = (dialog.Choices == null || dialog.Choices.Count == 0);

            if (dialog.NextChoice != null) {
                NextButton.Text = dialog.NextChoice.Text;
            }
            else {
                NextButton.Text = AppResources.NextButtonText;
            }

            // The lambda below continues after its first await, when CurrentQuizState already
            // refers to quizState, so the selections to restore are taken from a clone made now.
            var clonedState = quizState.Clone();

            var displayQuizFunc = new System.Action(async () => {
                await WebView.FadeTo(0, 150, Easing.CubicOut);
                WebView.Source = PrepareQuizHtml(dialog.HtmlDoc);
                await WebView.FadeTo(1, 300, Easing.CubicIn);
                PrepareWebView();
                PrepareQuizSelections(clonedState.SelectedChoices);
                // There is a weird bug that only happens on the current Android client
                // When the layout has been 'refreshed' the touch on the nav bar back button does not trigger the popPage
                // so to fix this, we're just going to call a blank JavaScript function to 'clear' the queue
                if (Device.RuntimePlatform == Device.Android) {
                    WebView.EvalJSFunction("noop();");
                }
            });
            // The call returns at the first await, so CurrentQuizState is set and QuizLoaded
            // raised before the new HTML is loaded; prepareView and prepareChoices run only after
            // the fade-in.
            displayQuizFunc();
            CurrentQuizState = quizState;
            QuizLoaded?.Invoke(CurrentQuizState, null);
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it strips the checkbox icon markup,
        /// moves span ids onto their enclosing divs, replaces the placeholders with the embedded
        /// script and the stylesheet tinted with this view's BackgroundColor, and swaps the font
        /// family name.
        /// </summary>
        private string PrepareQuizHtml(string htmlDoc) {
            var html = htmlDoc;
            if(!IsNullOrEmpty(html)) {
                html = html.Replace("<i class=\"material-icons unchecked\">check_box_outline_blank</i><i class=\"material-icons checked\">check_box</i>", "");
                html = html.Replace("<div><span id=\"", "<div id=\"");
                html = html.Replace("</span></div>", "</div>");
                // load javascript file from embedded resources
                var js = "<script>" + EmbeddedResourceReader.Read("Quiz.js") + "</script>";
                var stylesheet = "<style>" + EmbeddedResourceReader.Read("Quiz.css") + "</style>";
                var backgroundColor = BackgroundColor;
                stylesheet = stylesheet.Replace(
                    "%background_color%",
                    BackgroundColor.ColorToString());
                html = html.Replace("%quiz_stylesheet%", stylesheet);
                html = html.Replace("%quiz_javascript%", js);
                html = html.Replace("Roboto", "SourceSansPro");
            }

            return html;
        }

        /// <summary>
        /// JsonConvert.ToString quotes and escapes the text as a JSON string; backslashes and
        /// single quotes are then escaped so the JSON survives inside a single-quoted JavaScript
        /// literal, e.g. "Don't" becomes 'Don\'t'.
        /// </summary>
        private void PrepareWebView() {
            // Set attribute 'Show Smile' 
            var args = $"{{\"selectAllText\": {JsonConvert.ToString(AppResources.SelectAllThatApply)}, \"showSmile\": {(ShowIxvinorLogo?"true":"false")}";
            args += "}";
            var jsArgs = args.Replace("\\", "\\\\").Replace("'", "\\'");
            WebView.EvalJSFunction($"prepareView('{jsArgs}')");
        }
        
        /// <summary>
        /// Sends, for example, {"selectedChoices": [{"contentId": "a", "value": "x"}]} so the page
        /// re-marks earlier answers. A null or empty collection sends nothing and leaves Next as
        /// PrepareDialogDisplay set it.
        /// </summary>
        private void PrepareQuizSelections(ObservableCollection<DynamicChoice> selectedChoices) {
            // Set pre-selected items to trigger NextButton to call OnQuizResponseChanged to bind selected answers
            if (selectedChoices != null && selectedChoices.Count > 0) {
                var args = "{\"selectedChoices\": [";
                var items = "";
                foreach (var choice in selectedChoices) {
                    if (items.Length > 0) items += ",";
                    items += "{\"contentId\": " + JsonConvert.ToString(choice.ContentId) +
                             ", \"value\": " + JsonConvert.ToString(choice.InputValue) + "}";
                }

                args += items;
                args += "]}";
                var jsArgs = args.Replace("\\", "\\\\").Replace("'", "\\'");
                WebView.EvalJSFunction($"prepareChoices('{jsArgs}')");
                // Restored selections already form an answer, so Next is shown without waiting for
                // a page event.
                NextButton.IsVisible = true;
            }
        }
    }
}
