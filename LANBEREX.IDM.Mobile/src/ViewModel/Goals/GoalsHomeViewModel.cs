/*
 * Runs the goals home screen: it loads the user's goal history, finds the active goal (one not yet
 * succeeded whose start-to-end window contains now) and moves PageState between spinner,
 * assessment quiz, goals list and active goal. A GoalSelected message starts a one-second poll of
 * the goals service, which stops once history arrives or after the timeout, when an error alert is
 * shown. When an active goal is found, assigning CurrentGoal rebuilds GoalsItemList, a flat list
 * of typed cells that taps expand, collapse or route to other pages. A repository change listener
 * refreshes those cells in place when goal history documents change. The poll flags and the timer
 * are written from timer callbacks, task continuations and the main thread alike.
 */
using System;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Mobile;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Goals;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Internal;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using LANBEREX.IDM.Mobile.Services.Data;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    /// <summary>
    /// PageState selects the screen mode, while GoalHistory, CurrentGoalHistoryItem and CurrentGoal
    /// hold the loaded data from which the list cells are built.
    /// </summary>
    public class GoalsHomeViewModel : BaseGoalsViewModel
    {
        /// <summary>
        /// Both backing collections start out empty rather than null, so bindings have something to
        /// show before the first load.
        /// </summary>
        private ObservableCollection<GoalWrapper> _availableGoals = new ObservableCollection<GoalWrapper>();
        private ObservableCollection<GoalListItemModel> _goalsItemList = new ObservableCollection<GoalListItemModel>();

        /// <summary>
        /// Each of these expression-bodied properties asks the registry for the service every time
        /// it is read; nothing is cached.
        /// </summary>
        private IGoalsService _goalsService => IoCRegistry.Locate<IGoalsService>();
        private IContentSelectorService _contentSelectorService => IoCRegistry.Locate<IContentSelectorService>();
        private INotificationService _notificationService => IoCRegistry.Locate<INotificationService>();

        /// <summary>
        /// True while a history request started by the poll timer is still outstanding, so later
        /// ticks do not pile up requests. It is cleared by OnPollReturn on failure and by the
        /// finally block of OnGoalReturn.
        /// </summary>
        private bool isBusyPolling;
        private bool _showSpinner;
        /// <summary>
        /// The setter raises no change notification, so ChangeGoal raises it by hand after setting
        /// the value.
        /// </summary>
        public bool ShowSpinner
        {
            get { return _showSpinner; }
            set { _showSpinner = value; }
        }

        /// <summary>
        /// Wires each command to its handler. It also subscribes to GoalMessage, so a goal
        /// selection made on another page starts polling here.
        /// </summary>
        public GoalsHomeViewModel()
        {
            AvailableSelectedCommand = new ExclusiveAsyncCommand(OnGoalSelected);
            HistorySelectedCommand = new ExclusiveRelayCommand<GoalSummary>(OnHistorySelected);
            PreviewGoalCommand = new ExclusiveRelayCommand<Goal>(OnPreviewGoal);
            GoalItemTappedCommand = new ExclusiveRelayCommand<GoalListItemModel>(OnGoalItemTapped);
            GoToAssessmentCommand = new ExclusiveAsyncCommand(GoToAssessment);
            GoToGoalHistoryCommand = new ExclusiveAsyncCommand(GotoGoalsHistoryPage);
            GoToChatCommand = new ExclusiveAsyncCommand(GoToChat);
            ChangeGoalCommand = new ExclusiveAsyncCommand(ChangeGoal);
            messageQueue.Register<GoalMessage>(this, HandleMessage);
            GoToArticleCommand = new ExclusiveAsyncCommand(GotoArticle);
            IoCRegistry.Locate<IRepositoryService>();
        }

        /// <summary>
        /// Fetches related articles and full history first, off the UI thread. It then clears the
        /// list on the main thread and refills it in a fixed order: top cell at index 0, today's
        /// minimized cell at index 1, an optional show cell, the chat button, the article cells,
        /// the history header and the history groups. OnGoalItemTapped relies on index 1 being the
        /// today or expanded-history slot.
        /// </summary>
        public async Task UpdateGoalsListModel()
        {
            var articles = await GenerateArticles();
            var threadService = IoCRegistry.Locate<IThreadService>();
            var fullHistory = await BuildFullGoalsHistory();
            // Changes to an ObservableCollection raise CollectionChanged on the calling thread,
            // and the view is bound to it, so the rebuild runs on the main thread.
            threadService.InvokeOnMainThread(() =>
            {
                try
                {

                    if (GoalsItemList == null)
                    {
                        GoalsItemList = new ObservableCollection<GoalListItemModel>();
                    }
                    GoalsItemList.Clear();
                    GoalsItemList.Add(new GoalListItemModel { Type = ItemType.TopCell, ViewModel = this });
                    GoalsItemList.Add(GetMinimizedHistory());
                    // The show toggle appears only when more than one daily up to today exists. On
                    // day three of a goal there are three items (today and two earlier days), so
                    // it appears; on day one only today exists and there is nothing to expand.
                    if (GetHistoryItems().Count > 1)
                    {
                        GoalsItemList.Add(new GoalListItemModel { Type = ItemType.ShowCell });
                    }
                    // Reads CurrentGoal.ChatPrompt, so CurrentGoal must be set. If it is null, the
                    // throw lands in the catch below and the list stays partly built.
                    GoalsItemList.Add(new GoalListItemModel
                    {
                        Type = ItemType.ActionButton,
                        Description = CurrentGoal.ChatPrompt,
                        ActionText = AppResources.GoalsLetsChat,
                        Command = GoToChatCommand,
                    });
                    if (articles != null)
                    {
                        foreach (var article in articles)
                        {
                            GoalsItemList.Add(article);
                        }
                    }
                    GoalsItemList.Add(new GoalListItemModel { Type = ItemType.Header, Description = AppResources.GoalsHomeHistory });
                    if (fullHistory != null)
                    {
                        foreach (var article in fullHistory)
                        {
                            GoalsItemList.Add(article);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.Error("Error rendering goal", e);
                }
            });
        }

        /// <summary>
        /// Groups every history item first by goal type and then by goal. It produces one History
        /// cell per type, whose AdditionalData is a list of GoalHistoryHeader crumbs, one per
        /// history item. It returns an empty list when there is no GoalHistory. On any exception it
        /// returns the groups finished before the failure.
        /// </summary>
        private async Task<List<GoalListItemModel>> BuildFullGoalsHistory()
        {
            if (GoalHistory == null)
            {
                return new List<GoalListItemModel>();
            }
            var ret = new List<GoalListItemModel>();
            try
            {
                // Loads all goal content so that each history item's GoalId can be resolved to a
                // Goal with a type, a display name and an icon.
                var goals = await _goalsService.GetAllGoalContent();

                var typedHistory = new Dictionary<string, Dictionary<Goal, List<LANBEREX.Docstore.Content.GoalHistoryItem>>>();

                //group goals by type
                foreach (var item in GoalHistory.AllHistory().OrderBy(item => item.EndUTC))
                {
                    var goal = getGoalHelper(goals, item.GoalId);
                    // History items whose goal id is not among the loaded goals are skipped,
                    // because the steps below read the goal's type, name and icon.
                    if (!Logging.Assert(goal != null, $"Could not find goal {item.GoalId} in list of goals"))
                    {
                        continue;
                    }
                    if (!typedHistory.ContainsKey(goal.GoalType))
                    {
                        typedHistory[goal.GoalType] = new Dictionary<Goal, List<LANBEREX.Docstore.Content.GoalHistoryItem>>();
                    }
                    if (!typedHistory[goal.GoalType].ContainsKey(goal))
                    {
                        typedHistory[goal.GoalType][goal] = new List<LANBEREX.Docstore.Content.GoalHistoryItem>();
                    }
                    typedHistory[goal.GoalType][goal].Add(item);
                }

                //create a cell for each history type
                foreach (var goalType in typedHistory)
                {
                    // Maps each type key to a label. Both activity keys share one label, and every
                    // other key falls to the default "other" label, so the initial value is always
                    // replaced.
                    var titleString = "UNKNOWN";
                    switch (goalType.Key)
                    {
                        case "BG-A":
                            titleString = AppResources.GoalsBgHistoryLabel;
                            break;
                        case "Activity-A":
                        case "Activity-B":
                            titleString = AppResources.GoalsActivityHistoryLabel;
                            break;
                        case "Insulin-A":
                            titleString = AppResources.GoalsInsulinHistoryLabel;
                            break;
                        case "Nutrition-A":
                            titleString = AppResources.GoalsNutritionHistoryLabel;
                            break;
                        case "RR-A":
                            titleString = AppResources.GoalsRRHistoryLabel;
                            break;
                        default:
                            titleString = AppResources.GoalsOtherHistoryLabel;
                            break;
                    }

                    var crumbs = new List<GoalHistoryHeader>();
                    var model = new GoalListItemModel
                    {
                        Type = ItemType.History,
                        Description = titleString,
                        IconSource = "",
                        AdditionalData = crumbs
                    };
                    // Counts every history item that becomes a crumb in this type group, whether
                    // it succeeded or not. The count is passed to GoalsHistorySubtext as its
                    // format argument.
                    var completedGoals = 0;
                    //add a crumb for each goal
                    foreach (var goal in goalType.Value)
                    {
                        //foreach goal history item
                        foreach (var ghItem in goal.Value)
                        {
                            completedGoals++;
                            var crumb = new GoalHistoryHeader { Title = goal.Key.DisplayName };
                            // Uses the same rule as GetActiveHistoryItem: not succeeded, and now
                            // lies within the start and end times in local time, inclusive at both
                            // ends.
                            crumb.IsGoalActive = !ghItem.GoalSucceeded() && ghItem.StartUTC.ToLocalTime().CompareTo(DateTimeOffset.Now) <= 0 && ghItem.EndUTC.ToLocalTime().CompareTo(DateTimeOffset.Now) >= 0;
                            // Dailies are generated for the device's current UTC offset. The first
                            // and last entries give the date range for the subtitle.
                            var dailies = ghItem.GenerateEffectiveDailies(DateTimeOffset.Now.Offset);
                            Logging.Assert(dailies != null, "Dailies should not be null");
                            Logging.Assert(dailies.Count > 0, "Dailies should not be empty");
                            // A null or empty dailies list makes these lookups throw. The outer
                            // catch logs it and returns the groups completed so far.
                            var start = dailies.ElementAt(0).Date;
                            var end = dailies.ElementAt(dailies.Count - 1).Date;
                            // This is whatever culture Localize reports. The "M" format gives
                            // month and day in that culture, for example "March 5" in en-US.
                            var usCulture = Localize?.GetCurrentCultureInfo();
                            var startStr = start.ToString("M", usCulture);
                            var endStr = "";
                            // Subtitle cases: a single day gives "March 5"; the same month gives
                            // "March 5 - 12"; Japanese adds 日 to the bare day, giving "3月5日 -
                            // 12日"; different months give "March 28 - April 3".
                            if (start == end)
                            {
                                crumb.Subtitle = startStr;
                            }
                            else
                            {
                                if (start.Year == end.Year && start.Month == end.Month)
                                {
                                    endStr = end.Day.ToString();
                                    if (usCulture.Name == "ja-JP" || usCulture.Name == "ja")
                                    {
                                        endStr += "日";
                                    }
                                }
                                else
                                {
                                    endStr = end.ToString("M", usCulture);
                                }
                                crumb.Subtitle = startStr + " - " + endStr;
                            }
                            crumb.HistoryItems = new List<GoalHistoryItem>();
                            // A fraction from 0 to 1. For example, 3 successful days out of 7
                            // gives about 0.43. The count is never zero here, because an empty
                            // list already threw above.
                            crumb.PercentComplete = (double)ghItem.CountSuccessDays(dailies) / (double)dailies.Count;
                            crumb.IconSource = goal.Key.ActiveIconSvg;
                            crumb.GoalType = goal.Key.GoalType;
                            // One view-side GoalHistoryItem per day, with CompletedCount 1 for a
                            // successful day and 0 otherwise. The fully qualified Docstore.Content
                            // name elsewhere keeps it apart from this type.
                            foreach (var daily in dailies)
                            {
                                crumb.HistoryItems.Add(new GoalHistoryItem
                                {
                                    Title = daily.Date.ToString("M", usCulture),
                                    CompletedCount = daily.Success ? 1 : 0,
                                    GoalTitle = crumb.Title
                                });
                            }
                            crumbs.Add(crumb);
                        }
                        // Set once per goal, so the group cell ends up with the icon of the last
                        // goal enumerated in that type.
                        model.IconSource = goal.Key.ActiveIconSvg;
                    }
                    model.Subtext = string.Format(AppResources.GoalsHistorySubtext, completedGoals);
                    ret.Add(model);
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error building goal history", e);
            }
            return ret;
        }


        /// <summary>
        /// A linear search by ContentId. It returns the first match, or null when no goal has that
        /// id.
        /// </summary>
        private Goal getGoalHelper(List<Goal> goals, string id)
        {
            foreach (var goal in goals)
            {
                if (goal.ContentId == id)
                {
                    return goal;
                }
            }
            return null;
        }
        //gets a list of goal list cells from a list of related articles
        private async Task<List<GoalListItemModel>> GenerateArticles()
        {
            // Returns an empty list when there is no current goal or it has no related article
            // ids. Otherwise it returns a header followed by one cell per article that resolves,
            // in id order. Missing articles are logged and skipped, and an exception returns
            // whatever was built before it.
            var ret = new List<GoalListItemModel>();
            try
            {
                if (!Logging.Assert(CurrentGoal != null, "CurrentGoal was null"))
                {
                    return ret;
                }
                if (CurrentGoal.RelatedArticleIds.Count == 0)
                {
                    return ret;
                }

                ret.Add(new GoalListItemModel { Type = ItemType.Header, Description = AppResources.GoalsRelatedArticles });
                var analyticsEventArgs = new Dictionary<string, string>();
                analyticsEventArgs.Add("Goal ID", CurrentGoal.Id);
                analyticsEventArgs.Add("Related Articles", string.Join(",", CurrentGoal.RelatedArticleIds.ToArray()));
                // The analytics event is sent every time the list is built, before any article has
                // been fetched.
                analyticsService?.TrackEventInBackground("Goals - Related Articles", analyticsEventArgs);
                foreach (var articleId in CurrentGoal.RelatedArticleIds)
                {
                    // Articles are awaited one at a time, so the total wait grows with the number
                    // of related ids.
                    var article = await ContentService.FindContentById<ArticleDoc>(articleId);
                    if (article != null)
                    {
                        // AdditionalData carries the ArticleDoc itself. The default branch of
                        // OnGoalItemTapped passes it to GoToArticleCommand, which ends up in
                        // GotoArticle.
                        var model = new GoalListItemModel
                        {
                            Type = ItemType.RelatedArticle,
                            Subtext = article.Author,
                            Description = article.Title,
                            IconSource = "md_chevron_right.svg",
                            SecondaryIconSource = article.AuthorLogoUrl,
                            AdditionalData = article,
                            Command = GoToArticleCommand,
                        };
                        ret.Add(model);
                    }
                    else
                    {
                        Logging.Error("Article is empty for id: " + articleId);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error setting up articles", e);
            }
            return ret;
        }

        /// <summary>
        /// Expects the ArticleDoc that a related-article cell supplies. It sends an analytics event
        /// and then navigates by the article's Id.
        /// </summary>
        private Task GotoArticle(object value)
        {
            var req = value as ArticleDoc;
            var analyticsEventArgs = new Dictionary<string, string>();
            analyticsEventArgs.Add("Article ID", req.Id);
            analyticsService?.TrackEventInBackground("Goals - Navigate to Article", analyticsEventArgs);

            navigationService.NavigateTo<ArticleDetailsViewModel>(req.Id, true, false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only GoalSelected is handled: it starts polling for the new goal and shows the spinner
        /// until history comes back. Other message types are ignored.
        /// </summary>
        private void HandleMessage(GoalMessage message)
        {
            if (message.MessageType == GoalMessage.GoalMessageType.GoalSelected)
            {
                StartPollingForGoal();
                PageState = GoalsPageState.Spinner;
            }
        }
        private bool _isFirstAppearance = true;
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            _isFirstAppearance = false;
        }
        /// <summary>
        /// Builds the single collapsed cell for today. Its AdditionalData is today's daily, or null
        /// when no daily falls on today.
        /// </summary>
        private GoalListItemModel GetMinimizedHistory()
        {
            var ret = new ObservableCollection<GoalListItemModel>();


            return new GoalListItemModel
            {
                Type = ItemType.MinimizedHistory,
                AdditionalData = GetTodaysDailey(),
                Description = AppResources.TodayString,
                ViewModel = this
            };
        }
        /// <summary>
        /// Walks the dailies from newest to oldest and returns the first whose calendar date
        /// matches today's local date. It returns null when none matches or when anything throws,
        /// for example when CurrentGoalHistoryItem is null.
        /// </summary>
        protected DailyStatusViewModel GetTodaysDailey()
        {
            try
            {
                var now = DateTimeOffset.Now;
                foreach (var daily in CurrentGoalHistoryItem.GenerateEffectiveDailies(DateTimeOffset.Now.Offset).Reverse())
                {
                    if (now.DateTime.Year == daily.Date.Year)
                    {
                        if (now.DateTime.Month == daily.Date.Month)
                        {
                            if (now.DateTime.Day == daily.Date.Day)
                            {
                                return daily;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error getting todays dailey", e);
            }
            return null;
        }
        /// <summary>
        /// Returns ExpandedHistory cells, newest first, for every daily dated no later than now;
        /// future days are left out. For example, with a goal running March 1 to 7 and today being
        /// March 3, it yields Today, March 2, March 1. Today's cell uses TodayString, and the
        /// others use the "M" date format in the current culture.
        /// </summary>
        private ObservableCollection<GoalListItemModel> GetHistoryItems()
        {
            var ret = new ObservableCollection<GoalListItemModel>();
            try
            {
                var now = DateTimeOffset.Now.TrimTime();
                foreach (var daily in CurrentGoalHistoryItem.GenerateEffectiveDailies(DateTimeOffset.Now.Offset).Reverse())
                {
                    if (now.DateTime.CompareTo(daily.Date) >= 0)
                    {
                        if (now.DateTime.Year == daily.Date.Year)
                        {
                            if (now.DateTime.Month == daily.Date.Month)
                            {
                                if (now.DateTime.Day == daily.Date.Day)
                                {
                                    ret.Add(new GoalListItemModel
                                    {
                                        Type = ItemType.ExpandedHistory,
                                        Description = AppResources.TodayString,
                                        AdditionalData = daily,
                                        ViewModel = this,
                                    });
                                    continue;
                                }
                            }
                        }
                        ret.Add(new GoalListItemModel
                        {
                            Type = ItemType.ExpandedHistory,
                            Description = daily.Date.ToString("M"),
                            AdditionalData = daily,
                            ViewModel = this,
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error getting hidtory items", e);
            }
            return ret;
        }

        /// <summary>
        /// Loads the unlocked goals. If the assessment has not been completed, it clears goal tags
        /// and shows the quiz. Otherwise it rebuilds AvailableGoals on the main thread, marking
        /// each goal that has a succeeded history entry, and switches to the goals list.
        /// </summary>
        private async Task UpdateGoalLists(bool navigateAwayIfActiveGoalFound)
        {
            IsReady = false;

            // The goals are fetched before the assessment check, so this call is made even when
            // the quiz is about to be shown.
            var goals = await _goalsService.GetUnlockedGoals();

            if (!_goalsService.HasCompletedAssessment())
            {
                await _goalsService.ClearAllGoalsTags();
                PageState = GoalsPageState.AssessmentQuiz;
                return;
            }

            IoCRegistry.Locate<IThreadService>().InvokeOnMainThread(() =>
            {
                AvailableGoals = new ObservableCollection<GoalWrapper>();
                // A lazy LINQ query, so it is re-evaluated over the whole history for each goal at
                // the Any check below.
                var completedGoalHistory = GoalHistory != null ? GoalHistory.AllHistory().Where(g => g.GoalSucceeded()) : new List<LANBEREX.Docstore.Content.GoalHistoryItem>();
                foreach (var goal in goals)
                {
                    var goalWrapper = new GoalWrapper { Goal = goal };
                    goalWrapper.HasCompletedGoal = completedGoalHistory.Where(g => g.GoalId == goal.ContentId).Any();
                    AvailableGoals.Add(goalWrapper);
                }
                if (AvailableGoals.Count == 0 && _goalsService.HasCompletedAssessment())
                {
                    Logging.Error("User Has completed the assement but has no goals available.");
                }
                // The AvailableGoals setter raises nothing, so the notification is raised here,
                // after the collection has been filled.
                RaisePropertyChanged(nameof(AvailableGoals));
                PageState = GoalsPageState.GoalsList;
            });
        }

        public string Nickname { get; set; }

        /// <summary>
        /// Runs on every appearance. It refreshes the nickname, may move DiGA users off the
        /// spinner, requests goal history and passes the result to SetupPageState, and makes sure
        /// the change listener is registered.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            Nickname = UserProfileService?.GetUserDocUnsafe()?.NickName;

            //start in Goals Home mode
            if (PageState == GoalsPageState.Spinner && FeatureEnabledService.IsUserInDiGAProgram())
            {
                PageState = GoalsPageState.GoalsList;
            }

            // ContinueWith runs SetupPageState whether the request faulted or not. OnGoalReturn
            // checks IsFaulted itself.
            _goalsService.GetGoalHistory().ContinueWith(SetupPageState);

            SetupChangeListeners();
        }

        /// <summary>
        /// After OnGoalReturn has finished, whether or not it faulted, this falls back to loading
        /// the goal lists if no current goal was set.
        /// </summary>
        private void SetupPageState(Task<GoalHistory> goalTask)
        {
            OnGoalReturn(goalTask).ContinueWith(task =>
            {
                if (task.Exception != null)
                {
                    Logging.Error("Error on goal return", task.Exception);
                }

                if (CurrentGoal == null)
                {
                    UpdateGoalLists(false).ContinueWithExceptionLogging("Error updating goals on appearing");
                }
            });
        }
        /// <summary>
        /// When removeHomeFromStack is true, this page's navigation key is passed along so the
        /// status page can drop the home page from the back stack.
        /// </summary>
        private void GotoLoggingPage(GoalSummary activeGoal, bool removeHomeFromStack)
        {
            var param = new GoalStatusViewModel.NavigationParameter
            {
                Goal = activeGoal,
                ViewModelKeyToRemove = removeHomeFromStack ? navigationService.GetKey<GoalsHomeViewModel>() : null
            };
            navigationService.NavigateTo<GoalStatusViewModel>(param, true, false);
        }

        /// <summary>
        /// Asks for confirmation. Only the Default (Yes) button cancels the goal; No or a null
        /// result leaves everything as it is. If CurrentGoal is null, CancelGoal receives a null
        /// id.
        /// </summary>
        async private Task ChangeGoal(Object parameter)
        {
            var message = new AlertEventArgs
            {
                Title = string.Empty,
                Message = AppResources.ChangeGoalDialogText,
                Buttons = new List<AlertButtonConfig>
                {
                    new AlertButtonConfig(AlertButtonType.Default, AppResources.Yes),
                    new AlertButtonConfig(AlertButtonType.Cancel, AppResources.No)
                }
            };
            var buttonClicked = await _notificationService.AlertAsync(message);
            if (buttonClicked?.ButtonType == AlertButtonType.Default)
            {
                ShowSpinner = true;
                RaisePropertyChanged(() => ShowSpinner);
                await _goalsService.CancelGoal(CurrentGoal?.ContentId);
            }
        }

        /// <summary>
        /// Navigates with the command parameter. When tapped from a History cell, that parameter is
        /// the cell's list of GoalHistoryHeader crumbs.
        /// </summary>
        private Task GotoGoalsHistoryPage(Object parameter)
        {
            var param = new GoalStatusViewModel.NavigationParameter();
            navigationService.NavigateTo<GoalHistoryViewModel>(parameter, true, false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// HandleGoalCompletion calls this with the id of the goal that just ended.
        /// </summary>
        private Task GotoGoalCompletionPage(Object parameter)
        {
            var param = new GoalStatusViewModel.NavigationParameter();
            navigationService.NavigateTo<GoalCompletionViewModel>(parameter, true, false);
            return Task.CompletedTask;
        }

        // on tap-down event
        private Task GoToAssessment(Object parameter)
        {
            // The spinner is set after navigating, so the home page is in the spinner state when
            // the user returns. OnPageAppearing then moves DiGA users to the goals list.
            navigationService.NavigateTo<GoalsAssessmentViewModel>(null, true, false);
            PageState = GoalsPageState.Spinner;
            return Task.CompletedTask;
        }

        // on tap-down event
        private Task GoToChat(Object parameter)
        {
            // Reads CurrentGoal, so an active goal must be loaded. The chat dialog id becomes the
            // navigation parameter.
            var analyticsEventArgs = new Dictionary<string, string>();
            analyticsEventArgs.Add("Chat Dialog ID", CurrentGoal.ChatDialogId);
            analyticsEventArgs.Add("Goal ID", CurrentGoal.Id);
            analyticsService?.TrackEventInBackground("Goals - Navigate to Chat", analyticsEventArgs);
            navigationService.NavigateTo<RalrenorChatViewModel>(CurrentGoal.ChatDialogId, true, false);
            return Task.CompletedTask;
        }

        // on tap-down event
        public ExclusiveAsyncCommand AvailableSelectedCommand { get; private set; }
        private Task OnGoalSelected(Object parameter)
        {
            return Task.CompletedTask;
        }

        // on tap-down event
        public ExclusiveRelayCommand<GoalSummary> HistorySelectedCommand { get; private set; }
        private void OnHistorySelected(GoalSummary obj)
        {
            Console.WriteLine("History goal selected" + obj.PrimaryText);
        }

        // on tap-down event
        public ExclusiveRelayCommand<Goal> PreviewGoalCommand { get; private set; }
        /// <summary>
        /// The null-conditional keeps the analytics call from throwing on a null goal. The goal
        /// object itself, null or not, is the navigation parameter.
        /// </summary>
        private void OnPreviewGoal(Goal obj)
        {
            var analyticsEventArgs = new Dictionary<string, string>();
            analyticsEventArgs.Add("Goal ID", obj?.Id);
            analyticsService?.TrackEventInBackground("Goals - Navigate to Goal", analyticsEventArgs);
            navigationService.NavigateTo<GoalInfoViewModel>(obj, true, false);
        }

        /// <summary>
        /// The third bullet is hidden when its resource is empty or holds the literal text "null".
        /// </summary>
        public bool ThirdGoalVisible
        {
            get
            {
                if (string.IsNullOrEmpty(AppResources.GoalsBulletThree)) return false;
                if (AppResources.GoalsBulletThree == "null") return false;
                return true;
            }
        }
        public ExclusiveRelayCommand<GoalListItemModel> GoalItemTappedCommand { get; private set; }
        /// <summary>
        /// Dispatches a tap by cell type. Show and hide edit the list in place around index 1. Day
        /// cells act only for an unsuccessful day, and only for today when the cell is expanded.
        /// The chat and history cells run their commands, and any other cell runs its own Command
        /// with its AdditionalData. Every exception is logged.
        /// </summary>
        private void OnGoalItemTapped(GoalListItemModel item)
        {
            try
            {
                if (item.Type == ItemType.ShowCell)
                {
                    // Index 1 holds the minimized today cell in the order UpdateGoalsListModel
                    // builds. Removing it shifts the show cell one place up before IndexOf looks
                    // for it.
                    GoalsItemList.RemoveAt(1);
                    var index = GoalsItemList.IndexOf(item);
                    GoalsItemList.RemoveAt(index);
                    GoalsItemList.Insert(index, new GoalListItemModel { Type = ItemType.HideCell });
                    //add the rest of the daily items into the list at the proper position
                    {
                        //add the items into the goal item list
                        var items = GetHistoryItems();
                        // Inserting at the same index from the last item back to the first keeps
                        // the newest-first order. For example, [Top, Show, Chat] becomes [Top,
                        // Today, Mar 2, Mar 1, Hide, Chat].
                        for (var i = items.Count - 1; i >= 0; i--)
                        {
                            GoalsItemList.Insert(index, items[i]);
                        }
                    }

                }
                else if (item.Type == ItemType.HideCell)
                {
                    // Removes expanded days and the hide cell from index 1 until another type
                    // appears there. The two inserts at index 1 then restore [Top, Minimized,
                    // Show, ...].
                    while (GoalsItemList[1].Type == ItemType.ExpandedHistory || GoalsItemList[1].Type == ItemType.HideCell)
                    {
                        GoalsItemList.RemoveAt(1);
                    }
                    GoalsItemList.Insert(1, new GoalListItemModel { Type = ItemType.ShowCell });
                    var minimized = GetMinimizedHistory();
                    GoalsItemList.Insert(1, minimized);
                }
                else if (item.Type == ItemType.MinimizedHistory || item.Type == ItemType.ExpandedHistory)
                {
                    // A minimized cell with no daily for today carries null here, and the
                    // resulting throw is caught and logged below.
                    if (!(item.AdditionalData as DailyStatusViewModel).Success)
                    {
                        if (item.Type == ItemType.ExpandedHistory)
                        {
                            if (DateTimeOffset.Now.Year == (item.AdditionalData as DailyStatusViewModel).Date.Year &&
                                DateTimeOffset.Now.Month == (item.AdditionalData as DailyStatusViewModel).Date.Month &&
                                DateTimeOffset.Now.Day == (item.AdditionalData as DailyStatusViewModel).Date.Day)
                            {
                                //only allow the user to tap on todays's date
                            }
                            else
                            {
                                return;
                            }
                        }
                        // If the goal has extensions, each one is started without awaiting, so
                        // they run concurrently, and the content is not affirmed. Without
                        // extensions, the goal content is affirmed instead.
                        if (CurrentGoal != null && CurrentGoal.ExtensionIds != null)
                        {
                            if (CurrentGoal.ExtensionIds.Count > 0)
                            {
                                foreach (var extension in CurrentGoal.ExtensionIds)
                                {
                                    // The extension id gets the "ext.." prefix to form the
                                    // repository document key that ExecuteExtension loads.
                                    ExecuteExtension("ext.." + extension).ContinueWithExceptionLogging("error executing extension for goal action");
                                }
                                return;
                            }
                            ContentSelectorService.AffirmContent(new LANBEREX.Docstore.Content.ContentItem(CurrentGoal.ContentId) { ContentType = CurrentGoal.ContentType });
                        }
                    }
                }
                else if (item.Type == ItemType.ActionButton)
                {
                    // Chat and history cells run fixed commands rather than item.Command. The
                    // history cell passes its crumbs list as the parameter.
                    GoToChatCommand.Execute(null);
                }
                else if (item.Type == ItemType.History)
                {
                    GoToGoalHistoryCommand.Execute(item.AdditionalData);
                }
                else
                {
                    item.Command?.Execute(item.AdditionalData);
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error on goals tap", e);
            }
        }

        /// <summary>
        /// Created once and reused across polls. OnGoalReturn sets it to null when an active goal
        /// appears, so the next poll builds a new timer.
        /// </summary>
        private Timer pollTimer;
        /// <summary>
        /// Timestamp of the latest tick, in Unix milliseconds. It is only used in a debug log.
        /// </summary>
        private long last;
        /// <summary>
        /// Resets the flags and the start time, creates a one-second auto-reset timer the first
        /// time, and enables it. The timeout is measured from startTime against timeoutMs.
        /// </summary>
        private void StartPollingForGoal()
        {
            Logging.Info($"Starting polling for goals");
            last = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            isPolling = true;
            isBusyPolling = false;
            if (pollTimer == null)
            {
                pollTimer = new Timer(1000);
                pollTimer.Elapsed += OnPollTimer;
                pollTimer.AutoReset = true;
            }
            startTime = DateTimeOffset.Now;
            pollTimer.Enabled = true;
        }

        /// <summary>
        /// Loads the Extension document by id and runs it with the extension's own content context
        /// id.
        /// </summary>
        private async Task ExecuteExtension(string extensionId)
        {
            var extProcessorService = IoCRegistry.Locate<IExtensionProcessingService>();
            var extension = await RepoService.GetAsync<Extension>(extensionId);
            await extProcessorService.ExecuteExtension(extension, new ExtensionArguments { ContentContextId = extension.ContentContextId });
        }

        private bool isPolling = false;
        /// <summary>
        /// Elapsed is raised on a thread-pool thread. Each tick first checks the timeout and then
        /// starts one history request, unless one is already in flight. For example, with polling
        /// started at t=0, a tick at t=31000 ms exceeds 30000, so polling stops and the error alert
        /// is shown.
        /// </summary>
        private void OnPollTimer(Object source, ElapsedEventArgs e)
        {
            // The debug line only fires when a tick arrives after the timer has been disabled.
            if (!pollTimer.Enabled)
            {
                Logging.Debug($"time between polls was {DateTimeOffset.Now.ToUnixTimeMilliseconds() - last} isBusyPolling {isBusyPolling}");
            }
            last = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - startTime.ToUnixTimeMilliseconds() > timeoutMs)
            {
                // The last repository sync time is formatted with en-US culture for the log, or
                // "nosync" when there has never been a sync.
                var lastSync = RepoService.GetLastSynctime() == null ? "nosync" : RepoService.GetLastSynctime().Value.ToString("HH:mm:ss.fff", new CultureInfo("en-US"));
                Logging.Info($"Last sync time was {lastSync}");
                Logging.Error("Timed out looking for goals.");
                // Polling is stopped before the alert is shown, and the page returns to the goals
                // list.
                pollTimer.Enabled = isPolling = false;
                PageState = GoalsPageState.GoalsList;
                var title = BundleResourceManager.Translate("GoalsErrorTitle");
                var message = BundleResourceManager.Translate("GoalsPollError");
                var button = BundleResourceManager.Translate("GoalsOkButton");
                var alert = new AlertEventArgs
                {
                    Title = title,
                    Message = message,
                    AlertType = AlertEventType.Error,
                };
                alert.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, button, null));
                notificationService.Alert(alert);

                return;
            }
            // The busy flag blocks overlapping requests. It is cleared by OnPollReturn on failure
            // or by the finally block in OnGoalReturn.
            if (!isBusyPolling)
            {
                isBusyPolling = true;
                // ContinueWith hands the finished task, faulted or not, to OnPollReturn.
                _goalsService.GetGoalHistory().ContinueWith(OnPollReturn);
            }
        }

        /// <summary>
        /// Shared by the appearing path and the poll path. A faulted task stops polling, and a null
        /// history does nothing. Otherwise it stops the timer, stores the history and looks for the
        /// active item. With no active item, HandleGoalCompletion runs; if it reports false,
        /// polling resumes. With an active item, the goal id is recorded and the goal content is
        /// loaded.
        /// </summary>
        async private Task OnGoalReturn(Task<GoalHistory> goalTask)
        {
            try
            {
                if (goalTask.IsFaulted)
                {
                    isBusyPolling = false;
                    Logging.Error("An error occured polling for goals", goalTask.Exception);
                    if (pollTimer != null)
                    {
                        pollTimer.Enabled = isPolling = isBusyPolling = false;
                    }
                    return;
                }

                // The task is known not to have faulted here. A canceled task would still throw on
                // Result, and the catch below logs that.
                var goalHistory = goalTask.Result;
                if (goalHistory != null)
                {
                    if (pollTimer != null)
                    {
                        pollTimer.Enabled = isPolling = false;
                        isBusyPolling = false;
                    }

                    GoalHistory = goalHistory;
                    CurrentGoalHistoryItem = GetActiveHistoryItem(goalHistory);
                    var personal = IoCRegistry.Locate<IPersonalDataService>();
                    if (CurrentGoalHistoryItem == null)
                    {
                        if (!await HandleGoalCompletion())
                        {
                            if (pollTimer != null)
                            {
                                // Resumes polling while waiting for the selected goal to appear.
                                // The finally block then sets isBusyPolling back to false, so the
                                // next tick can issue a new request. On the appearing path, where
                                // pollTimer is null, nothing restarts.
                                pollTimer.Enabled = isPolling = true;
                                isBusyPolling = true;
                            }
                        }
                        return;
                    }
                    //goal is active goal 
                    pollTimer = null;
                    // The stored id is what HandleGoalCompletion later reads to detect that this
                    // goal has ended. It is written without awaiting, after the timer has been
                    // dropped above.
                    personal.SetLastActiveGoalId(CurrentGoalHistoryItem.GoalId).ContinueWithExceptionLogging("error updating active goal");
                    await UpdateActiveGoal(goalHistory);
                }
            }
            catch (Exception e)
            {
                Logging.Error("An error occured on poll return", e);
            }
            finally
            {
                isBusyPolling = false;
            }
        }

        /// <summary>
        /// Returns true with no action while an active item exists. With no active item but a
        /// stored last goal id, the goal has just ended: it clears the current goal, awards earned
        /// tags, clears the stored id, opens the completion page on success, sends analytics and
        /// reloads the lists, then returns true. It returns false when nothing is stored.
        /// </summary>
        protected async Task<bool> HandleGoalCompletion()
        {
            CurrentGoalHistoryItem = GetActiveHistoryItem(GoalHistory);

            var personal = IoCRegistry.Locate<IPersonalDataService>();
            if (CurrentGoalHistoryItem == null)
            {
                var lastActiveGoalId = await personal.GetLastActiveGoalId();
                if (!string.IsNullOrEmpty(lastActiveGoalId))
                {

                    // Get event properties to be sent to Analytics Service
                    var eventProperties = new Dictionary<string, string>();

                    // Get the last completed goal
                    var lastGoalHistory = GetLastGoalHistoryItemByGoalId(lastActiveGoalId);

                    // Setting CurrentGoal to null skips the list rebuild, because the setter
                    // rebuilds only for a non-null goal.
                    CurrentGoal = null;
                    CurrentGoalHistoryItem = null;
                    // Every tag from EarnedTags is added with weight 1.0 each time a completion is
                    // handled.
                    foreach (var tag in GoalHistory.EarnedTags())
                    {
                        AddTagToUser(tag);
                    }

                    personal.SetLastActiveGoalId(null).ContinueWithExceptionLogging("error updating active goal");

                    if (lastGoalHistory.GoalSucceeded())
                    {
                        eventProperties.Add("Goal Status", "Success");
                        await GotoGoalCompletionPage(lastActiveGoalId);
                    }
                    else
                    {
                        eventProperties.Add("Goal Status", "Fail");
                    }

                    eventProperties.Add("Goal ID", lastGoalHistory.GoalId);

                    // Send event
                    analyticsService?.TrackEventInBackground("Goals - Completion", eventProperties);

                    await UpdateGoalLists(false);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        protected void AddTagToUser(ContentTag tag)
        {
            UserProfileService.AddUserProfileTagMulti(new Docstore.Models.IdmUser.Tag(tag.TagType, tag.Name, 1.0f));
        }


        //api returns list of goal history items in reverse order
        //iterating backwards should take us from most recent completed goal to oldest completed goal
        protected LANBEREX.Docstore.Content.GoalHistoryItem GetLastGoalHistoryItemByGoalId(string id)
        {
            // Reverse and then the first match gives the matching item nearest the end of
            // AllHistory's sequence, or null when no item has that id.
            foreach (var gh in GoalHistory.AllHistory().Reverse())
            {
                if (gh.GoalId == id)
                {
                    return gh;
                }
            }
            return null;
        }

        /// <summary>
        /// Assigning CurrentGoal starts the list rebuild without waiting for it. The page then
        /// switches to the active-goal view, while the list may still be filling.
        /// </summary>
        async private Task UpdateActiveGoal(GoalHistory goalHistory)
        {
            CurrentGoal = await ContentService.FindContentById<Goal>(CurrentGoalHistoryItem.GoalId);
            PageState = GoalsPageState.ActiveGoal;
        }

        /// <summary>
        /// Returns the first item in AllHistory order that has not succeeded and whose local start
        /// and end times enclose now, inclusive. For example, a goal from March 1 00:00 to March 7
        /// 23:59 is active on March 3 unless it has already succeeded.
        /// </summary>
        private LANBEREX.Docstore.Content.GoalHistoryItem GetActiveHistoryItem(GoalHistory goalHistory)
        {
            Logging.Assert(goalHistory != null, "Goal history sohuld not be null");
            foreach (var item in goalHistory.AllHistory())
            {
                var now = DateTimeOffset.Now;
                Logging.Debug($"goal history item {item.GoalId} succeded : {item.GoalSucceeded()}");
                if (!item.GoalSucceeded() && item.StartUTC.ToLocalTime().CompareTo(now) <= 0 && item.EndUTC.ToLocalTime().CompareTo(now) >= 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// On failure it only logs and clears the busy flag, so the timer keeps running and the
        /// next tick retries until the timeout.
        /// </summary>
        private void OnPollReturn(Task<GoalHistory> goalTask)
        {
            if (goalTask.IsFaulted)
            {
                Logging.Error("Error on poll", goalTask.Exception);
                isBusyPolling = false;
                return;
            }
            OnGoalReturn(goalTask).ContinueWithExceptionLogging("Error on goal return");
        }

        private LANBEREX.Docstore.Content.GoalHistoryItem _currentGoalHistoryItem;
        public LANBEREX.Docstore.Content.GoalHistoryItem CurrentGoalHistoryItem
        {
            get { return _currentGoalHistoryItem; }
            // UpdateTask writes the backing field directly, so that path raises no notification
            // for this property.
            protected set { _currentGoalHistoryItem = value; RaisePropertyChanged("CurrentGoalHistoryItem"); }
        }

        private Goal _currentGoal;
        public Goal CurrentGoal
        {
            get { return _currentGoal; }
            // A non-null goal starts UpdateGoalsListModel without awaiting it, so the notification
            // below is raised before the list has been rebuilt.
            protected set
            {
                _currentGoal = value;
                if (CurrentGoal != null)
                {
                    UpdateGoalsListModel().ContinueWithExceptionLogging("error updating goals list");
                }

                RaisePropertyChanged("CurrentGoal");
            }
        }

        private GoalHistory _goalHistory;
        public GoalHistory GoalHistory
        {
            get { return _goalHistory; }
            // UpdateTask also assigns _goalHistory directly, so no notification is raised on that
            // path.
            protected set { _goalHistory = value; RaisePropertyChanged("GoalHistory"); }
        }
        public ExclusiveAsyncCommand GoToAssessmentCommand { get; private set; }
        public ExclusiveAsyncCommand GoToGoalHistoryCommand { get; private set; }
        public ExclusiveAsyncCommand GoToArticleCommand { get; private set; }
        public ExclusiveAsyncCommand GoToChatCommand { get; private set; }

        public ExclusiveAsyncCommand ChangeGoalCommand { get; set; }

        public ObservableCollection<GoalWrapper> AvailableGoals
        {
            get { return _availableGoals; }
            // This setter raises no notification; UpdateGoalLists raises it explicitly after
            // filling the collection.
            protected set { _availableGoals = value; }
        }

        public ObservableCollection<GoalListItemModel> GoalsItemList
        {
            get { return _goalsItemList; }
            // Replacing the collection raises a notification, while edits to it are reported by
            // ObservableCollection itself.
            protected set { _goalsItemList = value; RaisePropertyChanged("GoalsItemList"); }
        }


        private GoalsPageState _pageState;
        public GoalsPageState PageState
        {
            get { return _pageState; }
            // Set from the main thread, timer callbacks and task continuations, so the
            // notification is raised on whichever thread assigns it.
            protected set { _pageState = value; RaisePropertyChanged("PageState"); }
        }

        /// <summary>
        /// Set when polling starts. OnPollTimer measures the timeout from this value.
        /// </summary>
        private DateTimeOffset startTime;
        /// <summary>
        /// The change-listener callback ignores the event data and refetches everything through
        /// UpdateTask.
        /// </summary>
        private void UpdateFromGoalHistory(object sender, LANBEREX.Docstore.Mobile.RepoQueryChangedEventArgs<GoalHistory> glucoseEventArgs)
        {
            UpdateTask().ContinueWithExceptionLogging("Error updating goalhistory when changed");

        }

        /// <summary>
        /// Thirty seconds. With a one-second timer, that allows about thirty ticks before the error
        /// alert appears.
        /// </summary>
        private long timeoutMs = 30000;

        /// <summary>
        /// Token returned by the repository for the goal history listener. SetupChangeListeners
        /// checks it to avoid registering a second listener.
        /// </summary>
        private RepoChangeListenerToken _goalHistoryChangeListener;

        /// <summary>
        /// Refetches goal history and returns if it is null. With an active item, it refreshes
        /// existing cells in place on the main thread: the top cell is re-pointed at this view
        /// model, expanded days get their new daily and label, and the minimized cell gets today's
        /// daily. With no active item, it runs HandleGoalCompletion.
        /// </summary>
        public async Task UpdateTask()
        {
            _goalHistory = await _goalsService.GetGoalHistory();
            if (GoalHistory == null)
            {
                return;
            }
            _currentGoalHistoryItem = GetActiveHistoryItem(GoalHistory);
            if (CurrentGoalHistoryItem != null)
            {

                var threadService = IoCRegistry.Locate<IThreadService>();
                await BuildFullGoalsHistory();
                threadService.InvokeOnMainThread(() =>
                {
                    foreach (var item in GoalsItemList)
                    {
                        switch (item.Type)
                        {
                            case ItemType.TopCell:
                                {
                                    item.ViewModel = this;
                                }
                                break;
                            case ItemType.ExpandedHistory:
                                {
                                    var oldDaily = item.AdditionalData as DailyStatusViewModel;
                                    var now = DateTimeOffset.Now;
                                    // Cells are matched by exact Date equality. A cell whose date
                                    // no longer appears among the dailies keeps its old data.
                                    foreach (var daily in CurrentGoalHistoryItem.GenerateEffectiveDailies(DateTimeOffset.Now.Offset))
                                    {
                                        if (daily.Date.CompareTo(oldDaily.Date) == 0)
                                        {
                                            item.AdditionalData = daily;
                                            if (now.DateTime.Year == oldDaily.Date.Year)
                                            {
                                                if (now.DateTime.Month == oldDaily.Date.Month)
                                                {
                                                    if (now.DateTime.Day == oldDaily.Date.Day)
                                                    {
                                                        var todayString = AppResources.TodayString;
                                                        item.Description = todayString;
                                                        // This continue belongs to the inner loop over
                                                        // dailies. It skips the date label for today's cell
                                                        // and moves on to the next daily.
                                                        continue;
                                                    }
                                                }
                                            }
                                            var temp = daily.Date.ToString("M");
                                            item.Description = temp;
                                        }
                                    }
                                }
                                break;
                            case ItemType.MinimizedHistory:
                                {
                                    item.AdditionalData = GetTodaysDailey();
                                }
                                break;
                        }
                    }
                });
            }
            else
            {
                await HandleGoalCompletion();
            }
        }

        private void SetupChangeListeners()
        {
            // Registers only when there is no token or the old one is deactivated, so repeated
            // appearances do not stack listeners.
            if (_goalHistoryChangeListener == null || _goalHistoryChangeListener.IsDeactivated)
            {
                _goalHistoryChangeListener = RepoService.AddDocumentChangeListener<GoalHistory>(null, UpdateFromGoalHistory);
            }
        }

        private void PauseChangeListeners()
        {
            // Requires SetupChangeListeners to have created the token first; on a null token this
            // call throws.
            _goalHistoryChangeListener.Pause();
        }
    }
}
