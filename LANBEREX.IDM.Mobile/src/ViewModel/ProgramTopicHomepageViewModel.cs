/*
 * Loads one program topic and works out how much of it has been read. OnNavigationStarted stores
 * the topic id, and each OnPageAppearing runs GetTopicDetails. That method resolves every topic
 * item (starters, videos, curriculum plans and dialog groups), fills TopicContent and TopicDocs,
 * and counts read units through last-viewed interactions. The commands open dialogs, articles,
 * curriculum details, the program home and the next-topic workflow. The dialog, article and
 * curriculum commands also log a view and start a reload, so the progress is counted again.
 * _topicId and _currentTopicNumber are the state shared between navigation, loading and the
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Utils;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Topic page: lists the topic's items, computes how much of it has been read, and opens
    /// quizzes, articles, curricula and the next topic.
    /// </summary>
    public class ProgramTopicHomepageViewModel : BaseRalrenorViewModel
    {
        /// <summary>
        /// Used for the current topic number, the topic itself and the program;
        /// contentSelectorService supplies quizzes and view interactions.
        /// </summary>
        protected readonly IProgramService programService;
        protected readonly IContentSelectorService contentSelectorService;

        /// <summary>
        /// OnNavigationStarted writes the backing field directly, so setting the id on navigation
        /// raises no change notification.
        /// </summary>
        string _topicId;
        public string TopicId
        {
            get { return _topicId; }
            set
            {
                _topicId = value;
                RaisePropertyChanged(nameof(TopicId));
            }
        }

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

        string _topicProgressLabel;
        public string TopicProgressLabel
        {
            get { return _topicProgressLabel; }
            set
            {
                _topicProgressLabel = value;
                RaisePropertyChanged(nameof(TopicProgressLabel));
            }
        }

        /// <summary>
        /// A whole percentage from 0 to 100, set at the end of GetTopicDetails and reset to 0 at
        /// its start and when the page disappears.
        /// </summary>
        int _topicProgress;
        public int TopicProgress
        {
            get { return _topicProgress; }
            set
            {
                _topicProgress = value;
                RaisePropertyChanged(nameof(TopicProgress));
            }
        }

        /// <summary>
        /// This is the program's 1-based current topic number and picks one plan per curriculum.
        /// GetTopicDetails writes the field directly, so no notification is raised.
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

        /// <summary>
        /// Taken from the program's ReferenceIds count; it keeps its old value when the program is
        /// not found.
        /// </summary>
        int _totalProgramTopicsCount;
        public int TotalProgramTopicsCount
        {
            get { return _totalProgramTopicsCount; }
            set
            {
                _totalProgramTopicsCount = value;
                RaisePropertyChanged(nameof(TotalProgramTopicsCount));
            }
        }

        /// <summary>
        /// Holds every topic item that has a DocId, in topic order, including video items with
        /// their ArticleDoc attached.
        /// </summary>
        List<ProgramTopicItem> _topicContent;
        public List<ProgramTopicItem> TopicContent
        {
            get { return _topicContent; }
            set
            {
                _topicContent = value;
                RaisePropertyChanged(nameof(TopicContent));
            }
        }

         /// <summary>
         /// Typed as object because it mixes Starter documents and the TopicPlan chosen from each
         /// curriculum.
         /// </summary>
         List<object> _topicDocs;
        public  List<object> TopicDocs
        {
            get { return _topicDocs; }
            set
            {
                _topicDocs = value;
                RaisePropertyChanged(nameof(TopicDocs));
            }
        }

        ProgramTopic _programTopicObj;
        public ProgramTopic ProgramTopicObj
        {
            get { return _programTopicObj; }
            set
            {
                _programTopicObj = value;
                RaisePropertyChanged(nameof(ProgramTopicObj));
            }
        }

        /// <summary>
        /// Filled from the topic's DialogId each time the topic loads.
        /// </summary>
        string _progressDialogId;
        public string ProgressDialogId
        {
            get { return _progressDialogId; }
            set
            {
                _progressDialogId = value;
                RaisePropertyChanged(nameof(ProgressDialogId));
            }
        }

        public ExclusiveRelayCommand GoToProgramHomepageCommand { get; private set; }

        public ExclusiveAsyncCommand<string> ViewDialogQuestionCommand;
        public ExclusiveRelayCommand<string> ViewArticleDetailsCommand;
        public ExclusiveRelayCommand<string> ViewTopicDetailsCommand;
        public ExclusiveAsyncCommand<string> MoveToNextTopicCommand;

        /// <summary>
        /// The title field is set without the setter, so the page starts with an empty title and no
        /// notification is raised at construction.
        /// </summary>
        public ProgramTopicHomepageViewModel(IProgramService programService, IContentSelectorService contentSelectorService)
        {
            this.programService = programService;
            this.contentSelectorService = contentSelectorService;

            _titleText = "";
            _topicProgressLabel = AppResources.DIGATopicHomepageLabelTopicProgress;
            GoToProgramHomepageCommand = new ExclusiveRelayCommand(() => GoToProgramHomepage());
            ViewDialogQuestionCommand = new ExclusiveAsyncCommand<string>(GoToDialogQuestion);
            ViewArticleDetailsCommand = new ExclusiveRelayCommand<string>(GoToArticleDetails);
            ViewTopicDetailsCommand = new ExclusiveRelayCommand<string>(GoToTopicDetails);
            MoveToNextTopicCommand = new ExclusiveAsyncCommand<string>(MoveToNextTopic);
        }

        /// <inheritdoc />
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            string key = null;

            // The topic id may arrive as a plain string, as the first value of a dictionary, or
            // from a ProgramTopic.
            switch (parameters)
            {
                case string topicId:
                    key = topicId;
                    break;

                case Dictionary<string, string> dictionary:
                    // Only the first value in the dictionary's enumeration order is used, and its
                    // key is ignored. An empty dictionary makes ElementAt throw.
                    key = dictionary.Values?.ElementAt(0);
                    break;

                case ProgramTopic programTopic:
                    key = programTopic.ContentId;
                    break;
            }

            // Parameters that yield no id leave the earlier topic id in place.
            if (key != null)
            {
                _topicId = key;
            }
        }

        /// <inheritdoc />
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            GetTopicDetails();
        }
        /// <inheritdoc />
        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();

            // Progress is reset on leaving so the page does not briefly show an old value on its
            // next appearance.
            TopicProgress = 0;
        }

        async void GetTopicDetails()
        {
            // Fresh lists are built on each run and assigned to the properties only at the end, so
            // items from an earlier load are not kept.
            var topicContentList = new List<ProgramTopicItem>();
            var topicDocList = new List<object>();
            TopicProgress = 0;

            // The program's current topic number picks which plan of each curriculum belongs to
            // this topic.
            var currentTopicNumber = await programService.GetCurrentTopicNumber();
            // The field is set directly because the plan loop below reads it during this load.
            _currentTopicNumber = currentTopicNumber;

            // With no topic id, both display lists keep their earlier contents, but the program
            // count is still loaded below.
            if (_topicId != null)
            {
                var programTopic = await programService.GetProgramTopic(_topicId);

                // When the topic is not found, TopicContent and TopicDocs are still replaced, with
                // empty lists.
                if (programTopic != null)
                {
                    TitleText = programTopic.Title;
                    ProgressDialogId = programTopic.DialogId;

                    int readCount = 0;
                    int articleCount = 0;
                    // A null or empty item list skips counting, so TopicProgress stays at the 0
                    // set above.
                    if (programTopic.ProgramTopicItems != null && programTopic.ProgramTopicItems.Count >= 1)
                    {
                        foreach (var topic in programTopic.ProgramTopicItems)
                        {
                            // Each item type adds to the display lists in its own way; an item may
                            // also be counted again by the DocId check further down.
                            if (topic.ContentType == "starter")
                            {
                                // A starter goes into TopicDocs here. Its DocId also puts it in
                                // TopicContent and counts it as one unit further down.
                                var starter = await this.ContentService. FindContentById<Starter>(topic.DocId);
                                if (starter != null)
                                {
                                    topicDocList.Add(starter);
                                }
                            }
                            if (topic.ContentType == "video")
                            {
                                // The loaded article is attached to the item itself, so views
                                // bound to TopicContent can read it.
                                var article = await this.ContentService.FindContentById<ArticleDoc>(topic.DocId);
                                if (article != null)
                                {
                                    topic.ArticleDocObj = article;
                                }
                            }
                            if (topic.ContentType == "topicPlanGroup")
                            {
                                var topicPlanGroup = await this.ContentService.FindContentById<TopicPlanGroup>(topic.DocId);
                                if (topicPlanGroup != null)
                                {
                                    var count = 0;
                                    // For example, on topic 3 only the third plan is added and
                                    // counted. A curriculum with fewer than 3 plans then adds
                                    // nothing and counts nothing.
                                    foreach (var topicPlan in topicPlanGroup.TopicPlans)
                                    {
                                        count++;

                                        // Only the plan at the 1-based position equal to the
                                        // current topic number is shown and counted.
                                        if (count == _currentTopicNumber)
                                        {
                                            topicDocList.Add(topicPlan);

                                            // A content item counts as read once it has any
                                            // last-viewed interaction.
                                            if (await contentSelectorService.GetContentItemLastViewedInteraction(new ContentItem(topicPlan.ContentId)) != null) //already read
                                            {
                                                readCount++;
                                            }
                                            articleCount++;
                                        }
                                    }
                                }

                            }

                            // Items without a content type are treated as dialog headers; items
                            // that fail the cast are logged and skipped.
                            if (topic.ContentType == null) //dialogs
                            {
                                try
                                {
                                    // A direct cast never yields null for a non-null item, so an
                                    // item of another type lands in the InvalidCastException
                                    // handler.
                                    var dialogHeader = (DialogHeader)topic;

                                    var dialogRead = false;
                                    if (dialogHeader != null)
                                    {
                                        // DialogObjs is cleared first so repeated loads do not add
                                        // the same dialogs again.
                                        topic.DialogObjs.Clear();
                                        // Dialog ids whose quiz cannot be found are skipped; only
                                        // found quizzes are added to DialogObjs.
                                        foreach (var dialogId in dialogHeader.DialogIds)
                                        {
                                            var dialog = await contentSelectorService.GetDisplayedQuiz(dialogId);
                                            if (dialog != null)
                                            {
                                                topic.DialogObjs.Add(dialog);

                                                // A dialog group counts as one unit, read as soon as
                                                // any one of its dialogs was viewed.
                                                if (dialogRead == false)
                                                {
                                                    if (await contentSelectorService.GetContentItemLastViewedInteraction(new ContentItem(dialog.Id)) != null) //already read
                                                    {
                                                        readCount++;
                                                        dialogRead = true;
                                                    }
                                                }
                                            }
                                        }

                                        // The group counts as one unit even when none of its
                                        // dialogs were found, so such a group can only lower the
                                        // percentage.
                                        articleCount++;
                                    }
                                }
                                catch (InvalidCastException exception)
                                {
                                    LogError("Invalid cast exception through content", exception);
                                }
                            }

                            // Items without a DocId, such as dialog headers that have none, are
                            // not listed in TopicContent.
                            if (topic.DocId != null)
                            {
                                topicContentList.Add(topic);
                            }

                            // Curriculum items are excluded here because their selected plan was
                            // already counted above.
                            if (topic.DocId != null && topic.ContentType != "topicPlanGroup")
                            {
                                // For example, a topic with a starter, a video, a curriculum and
                                // one dialog group gives four units. If only the starter and the
                                // current plan were viewed, readCount is 2 and articleCount is 4.
                                if (await contentSelectorService.GetContentItemLastViewedInteraction(new ContentItem(topic.DocId)) != null) //already read
                                {
                                    readCount++;
                                }
                                articleCount++;
                            }
                        }

                        // Integer percentage, rounded down: 2 read of 3 gives 66. With no
                        // countable items it stays 0.
                        TopicProgress = articleCount > 0 ? readCount * 100 / articleCount : 0;
                    }
                }
                TopicContent = topicContentList;
                TopicDocs = topicDocList;
            }

            // The program is looked up by the configured program id on every load, whether or not
            // the topic loaded.
            var program = await programService.GetProgram(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id"));

            if (program != null)
            {
                TotalProgramTopicsCount = program.ReferenceIds.Count;
            }

            // IsReady is set even when the topic or program could not be loaded.
            IsReady = true;
            RaisePropertyChanged("IsReady");
        }

        /// <summary>
        /// Opens the quiz as a workflow that can go back and pops itself when done. When the quiz
        /// is not found, nothing is opened and no view is logged.
        /// </summary>
        async Task GoToDialogQuestion(string id)
        {
            var dialog = await contentSelectorService.GetDisplayedQuiz(id);
            if (dialog != null)
            {
                var parameters = new Dictionary<WorkflowNavigationParameters, object>
                {
                    {WorkflowNavigationParameters.Workflow, dialog},
                    {WorkflowNavigationParameters.CanGoBack, true},
                    {WorkflowNavigationParameters.PopOnDone, true},
                    {WorkflowNavigationParameters.ShowCloseButton, false}
                };

                // The reload below starts right after navigation is requested; OnPageAppearing
                // loads again when this page appears after the workflow.
                navigationService.NavigateTo<WorkflowPageViewModel>(parameters);

                // The view is logged and the details reloaded so the read progress updates.
                contentSelectorService.LogContentView(id);

                GetTopicDetails();
            }
        }

        void GoToProgramHomepage()
        {
            // Any earlier program home page is removed first, so only one copy of it is on the
            // stack.
            navigationService.RemovePage<ProgramHomepageViewModel>();
            navigationService.NavigateTo<ProgramHomepageViewModel>(null);
            TrackRalrenorEvent("Go to program home on program topic page - Clicked");
        }

        /// <summary>
        /// The article id is passed on, logged as viewed, and the details are reloaded so the read
        /// count can include it.
        /// </summary>
        void GoToArticleDetails(string article)
        {
            navigationService.NavigateTo<ArticleDetailsViewModel>(article);
            contentSelectorService.LogContentView(article);
            GetTopicDetails();
        }

        /// <summary>
        /// The parameter list sent on holds the curriculum id first and then, if found, the current
        /// plan's content id.
        /// </summary>
        async void GoToTopicDetails(string curriculum)
        {
            if (curriculum == null)
            {
                return;
            }
            var parameters = new List<string>
            {
                curriculum
            };

            // A null curriculum id returns early above, so no navigation happens in that case.
            var topicPlanGroup = await ContentService.FindContentById<TopicPlanGroup>(curriculum);

            if (topicPlanGroup != null)
            {
                // The topic number is read again from the service rather than taken from
                // _currentTopicNumber.
                var currentTopicNumber = await programService.GetCurrentTopicNumber();
                var count = 0;
                foreach (var topicPlan in topicPlanGroup.TopicPlans)
                {
                    count++;

                    // Only the plan for the current topic number is passed on and logged as
                    // viewed.
                    if (count == currentTopicNumber)
                    {
                        parameters.Add(topicPlan.ContentId);
                        contentSelectorService.LogContentView(topicPlan.ContentId);
                        GetTopicDetails();
                    }
                }
            }

            // Navigation happens even when the curriculum is not found; only its id is passed
            // then.
            navigationService.NavigateTo<CurriculumDetailsViewModel>(parameters);
        }

        /// <summary>
        /// Unlike GoToDialogQuestion, the workflow does not pop when done and shows the logo. A
        /// dialog that cannot be found leaves the page as it is and tracks no event.
        /// </summary>
        async Task MoveToNextTopic(string dialogId)
        {
            var dialog = await contentSelectorService.GetDisplayedQuiz(dialogId);
            if (dialog != null)
            {
                var parameters = new Dictionary<WorkflowNavigationParameters, object>
                {
                    {WorkflowNavigationParameters.Workflow, dialog},
                    {WorkflowNavigationParameters.CanGoBack, true},
                    {WorkflowNavigationParameters.PopOnDone, false},
                    {WorkflowNavigationParameters.ShowCloseButton, false},
                    {WorkflowNavigationParameters.ShowIxvinorLogoForGoal, false},
                    {WorkflowNavigationParameters.ShowIxvinorLogo, true}
                };
                // The topic page is removed so the next topic starts on a fresh stack entry.
                navigationService.RemovePage<ProgramTopicHomepageViewModel>();
                navigationService.NavigateTo<WorkflowPageViewModel>(parameters);
                TrackRalrenorEvent("Go to next topic on program topic page - Clicked");
            }
        }
    }
}
