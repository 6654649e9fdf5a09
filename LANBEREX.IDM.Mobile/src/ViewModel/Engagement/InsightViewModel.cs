/*
 * Holds the insight last polled from the content selector and reports it as displayed once per
 * distinct insight. Polls run on each device manager message and on content changes through
 * RefreshStarterData. Tapping runs the base starter handling, then clears the insight.
 * InsightTriggered sets the dashboard's insight visibility, locating the dashboard view model on
 * first use.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Messaging;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Utils;

namespace LANBEREX.IDM.Mobile.ViewModel.Engagement
{
    /// <summary>
    /// ViewModel to hold Insight
    /// </summary>
    public class InsightViewModel : BaseStarterViewModel
    {
        //Store the viewing of the Insight to prevent duplicates
        private Starter _lastTrackedInsight = new Starter();

        private Starter _insight;
        private DashboardHomeViewModel _dashboardHomeViewModel;

        /// <summary>
        /// Populated value from poll
        /// </summary>
        public Starter Insight { get { return _insight; } set { _insight = value; RaisePropertyChanged(nameof(Insight)); } }

        /// <summary>
        /// Look up insight linking
        /// </summary>
        public bool CanLinkToInsight { get; set; }

        /// <summary>
        /// Fired when the insight button is tapped
        /// </summary>
        public ExclusiveAsyncCommand OnInsightButtonTappedCommand { get; set; }

        public InsightViewModel()
        {
            OnInsightButtonTappedCommand = new ExclusiveAsyncCommand(async task => { await LinkToInsight(); });
            // Each DeviceManagerMessage triggers a new poll, provided a message queue exists.
            messageQueue?.Register<DeviceManagerMessage>(this, UpdateInsights);
        }

        private void UpdateInsights(DeviceManagerMessage msg)
        {
            // Not awaited; PollInsights and the tracking it calls catch and log their own
            // failures.
            PollInsights();
        }

        protected override Task RefreshStarterData()
        {
            return PollInsights();
        }

        private async Task LinkToInsight()
        {
            await HandleStarterPressed(Insight);
            // Cleared after handling so the tapped insight is not offered again before the next
            // poll.
            Insight = null;
        }

        public async Task PollInsights()
        {
            //poll insight
            try
            {
                // If polling throws, Insight keeps its previous value and the tracking below still
                // runs for it.
                Insight = await ContentSelectorService.PollInsights(DateTimeOffset.Now, true);

            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to populate insights", ex);
            }
            if (Insight != null)
            {
                TrackInsightDisplayed();
            }
        }

        private void TrackInsightDisplayed()
        {
            try
            {
                // The initial empty Starter lets the first real insight be tracked. Starter.Equals
                // decides what counts as a repeat, and repeats are not tracked again.
                if (!_lastTrackedInsight.Equals(Insight))
                {
                    TrackStarterAnalytics(Insight, "Insight - Displayed");
                    _lastTrackedInsight = Insight;
                }
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Failure to log insight displayed", ex);
            }
        }

        public void InsightTriggered(bool val)
        {
            if (_dashboardHomeViewModel == null)
            {
                // Located once and cached for later calls.
                _dashboardHomeViewModel = IoCRegistry.Locate<DashboardHomeViewModel>();
            }
            _dashboardHomeViewModel.IsInsightVisible = val;
        }
    }
}
