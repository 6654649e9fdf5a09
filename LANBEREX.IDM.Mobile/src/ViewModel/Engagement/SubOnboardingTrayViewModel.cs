using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content;
using System.Collections.ObjectModel;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Services.Auth;

namespace LANBEREX.IDM.Mobile.ViewModel.Engagement
{
    /// <summary>
    /// To track expanded state for this view
    /// </summary>
    public enum ExpandedState
    {
        /// <summary>
        /// Tray is expanded
        /// </summary>
        Expanded = 0,

        /// <summary>
        /// Tray is collapsed
        /// </summary>
        Collapsed = 1
    }

    /// <summary>
    /// ViewModel for the Sub Onboarding Tray
    /// </summary>
    public class SubOnboardingTrayViewModel : BaseStarterViewModel
    {
        private ObservableCollection<Starter> _items;
        private bool _expandTabVisible;
        private ExpandedState _expandedState;
        private string _actionCountString;
        private bool _containsItems;
        private IAuthService AuthService;

        /// <summary>
        /// Used to bind to the collection of insignia items
        /// </summary>
        public ObservableCollection<Starter> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                // ContainsItems is recomputed on every assignment, so setting Items to null hides
                // the tray.
                ContainsItems = Items?.Any() ?? false;
                RaisePropertyChanged(nameof(Items));
                RaisePropertyChanged(nameof(ContainsItems));
            }
        }

        /// <summary>
        /// True when sub-onboarding tray is expanded and not visible as tab
        /// </summary>
        public ExpandedState ExpandedState
        {
            get { return _expandedState; }
            set { _expandedState = value; RaisePropertyChanged(nameof(ExpandedState)); }
        }

        /// <summary>
        /// True when should be visible, false when tray has been expanded
        /// </summary>
        public bool ExpandTabVisible
        {
            get
            {
                return _expandTabVisible;
            }
            set
            {
                _expandTabVisible = value;
                RaisePropertyChanged(nameof(ExpandTabVisible));
            }
        }

        /// <summary>
        /// The string for how many actions are within the sub-onboarding tray
        /// </summary>
        public string ActionCountString
        {
            get
            {
                return _actionCountString;
            }
            set
            {
                _actionCountString = value;
                RaisePropertyChanged(nameof(ActionCountString));
            }
        }

        /// <summary>
        /// Is this view visible or now
        /// </summary>
        public bool ContainsItems
        {
            get
            {
                return _containsItems;
            }
            set
            {
                _containsItems = value;
                RaisePropertyChanged(nameof(ContainsItems));
            }
        }

        /// <summary>
        /// On tap of the tray this event is fired
        /// </summary>
        public ExclusiveRelayCommand OnTappedCommand { get; private set; }

        /// <summary>
        /// On swipe down of the tray this event is fired
        /// </summary>
        public ExclusiveRelayCommand OnSwipeDownCommand { get; private set; }

        /// <summary>
        /// On swipe up of the tray this event is fired
        /// </summary>
        public ExclusiveRelayCommand OnSwipeUpCommand { get; private set; }

        /// <summary>
        /// On tap of the tray for each item this event is fired
        /// </summary>
        public ExclusiveAsyncCommand<string> OnLinkToEngagement { get; private set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SubOnboardingTrayViewModel(IAuthService authService) : base()
        {
            OnTappedCommand = new ExclusiveRelayCommand(SubOnBoardingTapped);
            OnSwipeDownCommand = new ExclusiveRelayCommand(SwipeDown);
            OnSwipeUpCommand = new ExclusiveRelayCommand(SwipeUp);
            OnLinkToEngagement = new ExclusiveAsyncCommand<string>(async id => { await LinkToEngagement(id); });
            AuthService = authService;
        }

        private async Task LinkToEngagement(string id)
        {
            if (Items != null)
            {
                // The selected item may be null if no id matches; MarkItemsAsViewed would then
                // fail on its ContentId.
                var selectedItem = Items.FirstOrDefault(s => s?.Id == id);
                MarkItemsAsViewed(new List<Starter> { selectedItem });
                //handle link
                await HandleStarterPressed(selectedItem);
            }
        }

        //On sub-onboarding tapped
        private void SubOnBoardingTapped()
        {
            DoEnsureExpanded();
        }

        private void SwipeUp()
        {
            if (ExpandedState == ExpandedState.Expanded)
                ToggleExpandedState();
        }

        private void SwipeDown()
        {
            DoEnsureExpanded();
        }

        private void DoEnsureExpanded()
        {
            // Only a collapsed tray is toggled, so a tap or swipe down never collapses it and
            // analytics logs only real expansions.
            if(ExpandedState == ExpandedState.Collapsed)
            {
                ToggleExpandedState();
                Dictionary<string, string> analyticsInstanceMetaData = new Dictionary<string, string>()
                {
                    
                };
                analyticsService.TrackEventInBackground("SubOnBoarding - Tray expanded", analyticsInstanceMetaData);
            }
        }

        /// <summary>
        /// Makes use of the ContentSelectorService to populate with a list (if necessary)
        /// Pull to refresh is also special handled to force the poll
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        public async Task GetSubOnBoardingContent(bool refresh = false)
        {
            try
            {
                //Give the UI time to set up and revert to its default state before polling,
                //to avoid a race between login completion and the engagement tray displaying its starter.
                await Task.Delay(50);

                //populate sub onboarding and also do a refresh if requested
                if (Items == null || refresh)
                {
                    // ConfigureAwait(false) means the property updates below may run off the UI
                    // thread.
                    var repsonse = await ContentSelectorService.PollSubOnBoardingContent(true).ConfigureAwait(false);
                    // Null entries are dropped and the rest ordered by SortOrder before display.
                    repsonse = repsonse?.Where(sob => sob != null).OrderBy(sob => sob.SortOrder);
                    Items = repsonse != null ? new ObservableCollection<Starter>(repsonse) : new ObservableCollection<Starter>();

                    // With zero items ActionCountString keeps its previous value; the tray is
                    // hidden by ContainsItems instead.
                    if (Items.Count > 1)
                    {
                        ActionCountString = Items.Count.ToString() + " " + Resources.Bundles.AppResources.MultipleActionsText;
                    }
                    else if (Items.Count == 1)
                    {
                        ActionCountString = Items.Count.ToString() + " " + Resources.Bundles.AppResources.ActionText;
                    }

                    //Once the Items collection is created, check to listen for a new changed event
                    CheckToAddEventHandler();
                }

                // The expand tab is shown only when there is something to expand.
                ContainsItems = ExpandTabVisible = Items?.Any() ?? false;
            }
            catch (Exception ex)
            {
                LogError("Error getting SubOnBoarding Content", ex);
            }
        }

        protected override Task RefreshStarterData()
        {
            // Forces a re-poll with refresh true, since otherwise existing Items would skip the
            // poll.
            return Task.Run(async () =>
            {
                await GetSubOnBoardingContent(true);
            });
        }

        private void MarkItemsAsViewed(List<Starter> viewedItems)
        {
            //mark starter as viewed
            if (Items != null && Items.Count > 0)
            {
                List<Task> tasks = new List<Task>();

                foreach (Starter insignia in viewedItems)
                {
                    tasks.Add(ContentSelectorService.LogContentView(new ContentItem(insignia.ContentId)
                    {
                        ContentType = "subonboarding"
                    }));
                }

                // Marking is fire-and-forget; failures from any of the view logs are only logged.
                Task.WhenAll(tasks).ContinueWith((task) =>
                {
                    if (task != null && task.Exception != null)
                    {
                        LogError("Unable to mark sub-onboarding starters as viewed", task.Exception);
                    }
                });
            }
        }

        public override void Cleanup()
        {
            try
            {
                base.Cleanup();
                // Collapses an expanded tray so it reopens collapsed next time.
                SwipeUp();
                Items = null;
            }
            catch (Exception ex)
            {
                LogError("Error cleaning up sub-onboarding content", ex);
            }
        }

        /// <summary>
        /// Handle expanding and collapsing the Engagement Bar
        /// </summary>
        public void ToggleExpandedState()
        {
            try
            {
                switch (ExpandedState)
                {
                    case ExpandedState.Expanded:
                        ExpandTabVisible = true;
                        ExpandedState = ExpandedState.Collapsed;
                        break;
                    case ExpandedState.Collapsed:
                        ExpandTabVisible = false;
                        ExpandedState = ExpandedState.Expanded;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogError("Error in subOnboarding ToggleExpandedState", ex);
            }
        }
    }
}
