/*
 * Shows a saved collection of patient data reports and opens one in a modal detail page.
 * Navigation hands in a SavedContent whose title and report collection seed the bindable
 * properties. Choosing a report registers for a bool message before navigating. When the detail
 * page is left without the report saved, it sends true, which reloads the list from the repository
 * and then drops the registration.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DataReportListViewModel : BaseSettingsViewModel
    {
        /// <summary>
        /// Repository queried for PatientDataReport documents when the list is refreshed.
        /// </summary>
        private readonly IRepositoryService repoService;

        public SavedContent Report { get; set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private ObservableCollection<PatientDataReport> _dataReportSource;
        /// <summary>
        /// Null when the navigation parameter had no report collection, so the view sees both null
        /// and empty sources.
        /// </summary>
        public ObservableCollection<PatientDataReport> DataReportSource
        {
            get
            {
                return _dataReportSource;
            }
            set
            {
                _dataReportSource = value;
                RaisePropertyChanged(nameof(DataReportSource));
            }
        }

        public DataReportListViewModel(IRepositoryService repoService)
        {
            this.repoService = repoService;
            ReportDetailCommand = new ExclusiveRelayCommand<PatientDataReport>(GotoReport);
        }

        public ExclusiveRelayCommand<PatientDataReport> ReportDetailCommand { get; private set; }

        /// <summary>
        /// Registers for the bool message before opening the modal, so the value sent when
        /// DataReportViewModel disappears reaches RefreshContentList. The selected report becomes
        /// the navigation parameter that DataReportViewModel reads in its own OnNavigationStarted.
        /// </summary>
        void GotoReport(PatientDataReport patientData)
        {
            messageQueue?.Register<bool>(this, RefreshContentList);
            navigationService?.NavigateToModal<DataReportViewModel>(patientData);
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Any other parameter type leaves Report, Title and DataReportSource as they were.
            if (parameters is SavedContent)
            {
                Report = parameters as SavedContent;
                Title = (parameters as SavedContent).Title;
                // Copies the collection into a new ObservableCollection; a null collection yields
                // a null source rather than an empty one.
                DataReportSource = (parameters as SavedContent).ReportCollection != null
                    ? new ObservableCollection<PatientDataReport>((parameters as SavedContent).ReportCollection)
                    : null;
            }
        }

        /// <summary>
        /// Runs as async void from the message queue. With true, the repository is checked first: a
        /// null result gives an empty list, and otherwise GetReportCollection supplies the items.
        /// The registration is removed whether or not the flag was set, so each GotoReport pairs
        /// with at most one refresh.
        /// </summary>
        private async void RefreshContentList(bool IsBookmarkUpdated)
        {
            // if report is saved, then refresh the contents based on the bookmark updated
            if (IsBookmarkUpdated)
            {
                var reportCollection = this.repoService.GetAllDocumentsOfType<PatientDataReport>(int.MaxValue);
                if (reportCollection != null)
                {
                    var results = await GetReportCollection();
                    DataReportSource = new ObservableCollection<PatientDataReport>(results);
                }
                else
                {
                    DataReportSource = new ObservableCollection<PatientDataReport>();
                }
            }

            messageQueue.Unregister<bool>(this);
        }

        /// <summary>
        /// Gets the reports based on user login
        /// </summary>
        /// <returns></returns>
        async Task<System.Collections.Generic.IEnumerable<PatientDataReport>> GetReportCollection()
        {
            // With no logged-in user document the result is an empty list instead of the
            // repository contents.
            var userDoc = await UserProfileService.GetUserDoc();
            return userDoc == null ? new System.Collections.Generic.List<PatientDataReport>()
                                   : this.repoService.GetAllDocumentsOfType<PatientDataReport>(int.MaxValue);
        }
    }
}
