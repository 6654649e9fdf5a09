/*
 * Shows one configured content program's homepage: each time the page appears it loads the
 * program, the user's current topic and the curriculum, then fills the bindable title, progress,
 * topic and date strings. The program id is read from app configuration under
 * "reserved-content-ids-diga-program-id", and that same id is used for the program, the feature
 * check and the first-viewed lookup. The fixed labels come from AppResources once, in the
 * constructor. The _program and _topic fields filled by the load are also read by the navigation
 * commands. IsReady is raised last so the view can tell when loading has finished.
 */
using System;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Data;
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class ProgramHomepageViewModel
        : BaseRalrenorViewModel
    {
        /// <summary>
        /// Set only by GetProgramDetails; Program exposes it read-only and raises no change
        /// notification, so views should not bind to it directly.
        /// </summary>
        ContentPack _program;
        public ContentPack Program
        {
            get { return _program; }
        }

        /// <summary>
        /// Passed as-is to the topic homepage. It stays null until a topic is loaded, is cleared
        /// once the program is completed, and otherwise keeps its last loaded value.
        /// </summary>
        ProgramTopic _topic;
        public ProgramTopic Topic
        {
            get { return _topic; }
        }

        protected readonly IContentSelectorService contentSelectorService;
        protected readonly IProgramService programService;

        public ProgramHomepageViewModel(IContentSelectorService contentSelectorService, IProgramService programService)
        {
            this.contentSelectorService = contentSelectorService;
            this.programService = programService;

            // Commands are created before any load so that bindings can attach to them as soon as
            // the view model exists.
            GoToReportTypePageCommand = new ExclusiveRelayCommand(()=> GoToReportTypePage());
            GoToProgramTopicHomepageCommand = new ExclusiveRelayCommand(() => GoToProgramTopicHomepage());
            ViewCurriculumDetailsCommand = new ExclusiveRelayCommand<TopicPlanGroup>(GoToCurriculumDetails);

            // The labels are set once here; their setters only matter if a caller replaces a label
            // later.
            _exploreTopicLabel = AppResources.DIGAProgramHomepageLabelTopicExploreAll;
            _currentTopicProgress = AppResources.DIGAProgramHomepageLabelTopicInProgress;
            _currentTopicLabel = AppResources.DIGAProgramHomepageLabelCurrentTopic;
            _overallProgressLabel = AppResources.DIGAProgramHomepageLabelOverallProgress;
            _startDateLabel = AppResources.DIGAProgramHomepageLabelSuggestedStartDate;
            _suggestedEndDateLabel = AppResources.DIGAProgramHomepageLabelSuggestedEndDate;
            _viewTopicButtonLabel = AppResources.DIGAProgramHomepageViewTopicBtnLabel;
            _dataReportLabel = AppResources.DIGAProgramHomepageReportLabel;
            _dataReportButtonLabel = AppResources.DIGAProgramHomepageReportBtnLabel;
        }

        /// <inheritdoc />
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
        }

        void GoToProgramTopicHomepage()
        {
            // Any existing topic homepage is removed first, and a new one is then pushed with the
            // current _topic.
            navigationService.RemovePage<ProgramTopicHomepageViewModel>();
            navigationService.NavigateTo<ProgramTopicHomepageViewModel>(_topic);
            TrackRalrenorEvent("View topic on program home - Clicked");
        }

        void GoToReportTypePage()
        {
            // The report popup receives no parameter.
            navigationService.NavigateTo<PdrPopupViewModel>(null);
            TrackRalrenorEvent("Create report on program home - Clicked");
        }

        /// <inheritdoc />
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // GetProgramDetails is async void, so this method returns before loading finishes; the
            // view learns that loading is done through IsReady. The load runs again on every
            // appearance.
            GetProgramDetails();
        }

        /// <summary>
        /// currentTopicNumber is 1-based. For example, with topic 3 of 8 reference ids,
        /// OverallProgressEntry becomes "2 &lt;out-of&gt; 8 &lt;complete&gt;", CurrentTopicNumber
        /// becomes 2, CurrentTopicEntry becomes "&lt;topic&gt; 3", and the topic is fetched from
        /// ReferenceIds[2].
        /// </summary>
        async void GetProgramDetails()
        {
            _program = await programService.GetProgram(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id"));

            // When no program is returned, every field keeps its old value and only IsReady is
            // set.
            if (Program != null)
            {
                TitleText = Program.Title;
                IntroParagraph = Program.Description;

                var currentTopicNumber = await programService.GetCurrentTopicNumber();

                // A value of 1 or more means the user has a topic in progress. Topics before it
                // count as complete.
                if (currentTopicNumber >= 1)
                {
                    OverallProgressEntry = (currentTopicNumber - 1) + " " + AppResources.DIGAProgramHomepageDetailsOutOfCopy + " " + Program.ReferenceIds.Count + " " + AppResources.DIGAProgramHomepageDetailsCompleteCopy;

                    CurrentTopicNumber = currentTopicNumber - 1;
                    CurrentTopicEntry = AppResources.DIGAProgramHomepageDetailsTopicCopy + " " + currentTopicNumber;

                    // The topic is fetched only while the feature service does not report the
                    // program as complete or over. Otherwise _topic keeps whatever value it held
                    // before.
                    if (!FeatureEnabledService.IsProgramCompleteOrOver("de_diga1_complete", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id")))
                    {
                        _topic = await programService.GetProgramTopic(Program.ReferenceIds[currentTopicNumber - 1]);
                    }
                }
                else
                {
                    // A number below 1 with the program not completed leaves the progress and
                    // topic fields unchanged.
                    if (await programService.HasCompletedProgram())
                    {
                        OverallProgressEntry = AppResources.DIGAProgramHomepageDetailsCompleteCopy;
                        // When the program is completed, CurrentTopicNumber is set to the full
                        // topic count, so it equals TotalCount.
                        CurrentTopicNumber = Program.ReferenceIds.Count;
                        _topic = null;
                        CurrentTopicEntry = "";
                    }
                }

                // TotalCount is set whatever the progress branch did.
                TotalCount = Program.ReferenceIds.Count;

                var obj = new Docstore.Content.ContentItem(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id"));
                if (obj != null)
                {
                    // The start date is the first time the program content was viewed. If it was
                    // never viewed, it falls back to now, so the start date shows today.
                    var totalTime = await ContentSelectorService.FirstViewedTimestampAsync(obj);
                    if (totalTime == null)
                        totalTime = DateTimeOffset.Now;

                    // "d" formats the date with the current culture's short date pattern. The
                    // suggested end is 90 days after the start, so a start of 1 March gives an end
                    // of 30 May.
                    StartDateEntry = totalTime.Value.ToString("d");
                    var totalTimeWith90Days = totalTime.Value.AddDays(90);
                    SuggestedEndDateEntry = totalTimeWith90Days.ToString("d");
                }

                // The property is set, so a change notification is raised for Curriculumn
                // here.
                Curriculumn = await programService.GetCurriculum(_program);
            }

            // This is reached after every await above, or at once when the program is null, and
            // the notification is raised explicitly by name.
            IsReady = true;
            RaisePropertyChanged("IsReady");
        }

        /// <summary>
        /// The public name Curriculumn is what views bind to, so any binding must use exactly that
        /// spelling.
        /// </summary>
        TopicPlanGroup _curriculum;
        public TopicPlanGroup Curriculumn
        {
            get
            {
                return _curriculum;
            }
            set
            {
                _curriculum = value;
                RaisePropertyChanged(nameof(Curriculumn));
            }
        }

        /// <summary>
        /// Every bindable property below follows the same pattern: the setter stores the value and
        /// always raises a change notification, even when the value is unchanged.
        /// </summary>
        string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set
            {
                _titleText = value;
                RaisePropertyChanged(nameof(TitleText));
            }
        }

        string _introParagraph;
        public string IntroParagraph
        {
            get { return _introParagraph; }
            set
            {
                _introParagraph = value;
                RaisePropertyChanged(nameof(IntroParagraph));
            }
        }

        string _startDateLabel;
        public string StartDateLabel
        {
            get { return _startDateLabel; }
            set
            {
                _startDateLabel = value;
                RaisePropertyChanged(nameof(StartDateLabel));
            }
        }

        string _startDateEntry;
        public string StartDateEntry
        {
            get { return _startDateEntry; }
            set
            {
                _startDateEntry = value;
                RaisePropertyChanged(nameof(StartDateEntry));
            }
        }

        string _suggestedEndDateLabel;
        public string SuggestedEndDateLabel
        {
            get { return _suggestedEndDateLabel; }
            set
            {
                _suggestedEndDateLabel = value;
                RaisePropertyChanged(nameof(SuggestedEndDateLabel));
            }
        }

        string _suggestedEndDateEntry;
        public string SuggestedEndDateEntry
        {
            get { return _suggestedEndDateEntry; }
            set
            {
                _suggestedEndDateEntry = value;
                RaisePropertyChanged(nameof(SuggestedEndDateEntry));
            }
        }

        /// <summary>
        /// This holds the number of completed topics, which is the 1-based current topic minus one,
        /// or the total count once the program is completed.
        /// </summary>
        int _currentTopicNumber;
        public int CurrentTopicNumber
        {
            get { return _currentTopicNumber; }
            set
            {
                _currentTopicNumber = value;
                RaisePropertyChanged(nameof(CurrentTopicNumber));
            }
        }

        int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged(nameof(TotalCount));
            }
        }

        string _overallProgressLabel;
        public string OverallProgressLabel
        {
            get { return _overallProgressLabel; }
            set
            {
                _overallProgressLabel = value;
                RaisePropertyChanged(nameof(OverallProgressLabel));
            }
        }

        /// <summary>
        /// Built by concatenating localized fragments, or set to the "complete" text alone once the
        /// program is completed.
        /// </summary>
        string _overallProgressEntry;
        public string OverallProgressEntry
        {
            get { return _overallProgressEntry; }
            set
            {
                _overallProgressEntry = value;
                RaisePropertyChanged(nameof(OverallProgressEntry));
            }
        }

        string _currentTopicLabel;
        public string CurrentTopicLabel
        {
            get { return _currentTopicLabel; }
            set
            {
                _currentTopicLabel = value;
                RaisePropertyChanged(nameof(CurrentTopicLabel));
            }
        }

        string _currentTopicEntry;
        public string CurrentTopicEntry
        {
            get { return _currentTopicEntry; }
            set
            {
                _currentTopicEntry = value;
                RaisePropertyChanged(nameof(CurrentTopicEntry));
            }
        }

        string _currentTopicProgress;
        public string CurrentTopicProgress
        {
            get { return _currentTopicProgress; }
            set
            {
                _currentTopicProgress = value;
                RaisePropertyChanged(nameof(CurrentTopicProgress));
            }
        }

        string _exploreTopicLabel;
        public string ExploreTopicLabel
        {
            get { return _exploreTopicLabel; }
            set
            {
                _exploreTopicLabel = value;
                RaisePropertyChanged(nameof(ExploreTopicLabel));
            }
        }

        string _viewTopicButtonLabel;
        public string ViewTopicButtonLabel
        {
            get { return _viewTopicButtonLabel; }
            set
            {
                _viewTopicButtonLabel = value;
                RaisePropertyChanged(nameof(ViewTopicButtonLabel));
            }
        }

        string _dataReportLabel;
        public string DataReportLabel
        {
            get { return _dataReportLabel; }
            set
            {
                _dataReportLabel = value;
                RaisePropertyChanged(nameof(DataReportLabel));
            }
        }

        string _dataReportButtonLabel;
        public string DataReportButtonLabel
        {
            get { return _dataReportButtonLabel; }
            set
            {
                _dataReportButtonLabel = value;
                RaisePropertyChanged(nameof(DataReportButtonLabel));
            }
        }

        public ExclusiveRelayCommand GoToReportTypePageCommand { get; private set; }

        public ExclusiveRelayCommand GoToProgramTopicHomepageCommand { get; private set; }

        public ExclusiveRelayCommand<TopicPlanGroup> ViewCurriculumDetailsCommand { get; private set; }

        /// <summary>
        /// A null group is ignored. Any exception thrown while navigating is logged rather than
        /// propagated.
        /// </summary>
        async void GoToCurriculumDetails(TopicPlanGroup curriculum)
        {
            try
            {
                if (curriculum != null)
                {
                    navigationService.NavigateTo<CurriculumDetailsViewModel>(curriculum);
                    TrackRalrenorEvent("View curriculum on program home - Clicked");
                }
            }
            catch (Exception exception)
            {
                Logging.Error("Error navgating to curriculum", exception);
            }
        }
    }
}
