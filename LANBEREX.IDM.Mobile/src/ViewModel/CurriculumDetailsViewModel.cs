/*
 * Loads a curriculum (a TopicPlanGroup) from the navigation parameter and builds one
 * TopicPlanMetadata per topic plan, holding its articles, whether each was viewed and the plan's
 * completion figures. A string or dictionary parameter is first tried as a quiz id, and if a quiz
 * with content resolves, the quiz workflow opens instead of the curriculum. The articles are
 * opened through ViewArticleDetailsCommand, which records SelectedArticleMetadata. An
 * ArticleViewedMessage then recomputes the progress of the plan holding that article and stores it
 * in SelectedTopicPlanMetadata, which the popup-dismissal handler reads to offer a completed
 * plan's exit quiz at most once. Each time the page appears, the user's progress stats are polled
 * so that a first visit can set DefaultTopicPlanId and mark the curriculum as viewed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class CurriculumDetailsViewModel : BaseLearnViewModel
    {
        private readonly IContentService contentService;
        private readonly IContentSelectorService contentSelectorService;
        /// <summary>
        /// Reads and saves the user's progress stats, both when polling on page appearance and when
        /// recording that an exit quiz was offered.
        /// </summary>
        private readonly IPersonalDataService personaleDataService;


        public ExclusiveRelayCommand<TopicPlanMetadata> FetchTopicPlanArticlesCommand;

        public ExclusiveRelayCommand<ArticleMetadata> ViewArticleDetailsCommand;

        /// <summary>
        /// Set when an article is opened and compared with incoming ArticleViewedMessage ids;
        /// cleared on navigation start and when the page disappears, so later messages are ignored.
        /// </summary>
        public ArticleMetadata SelectedArticleMetadata;

        /// <summary>
        /// The plan that holds the last article flagged as viewed; ArticleDetailDismissed reads it
        /// to decide whether to offer an exit quiz.
        /// </summary>
        public TopicPlanMetadata SelectedTopicPlanMetadata;
        public TopicPlanMetadata UnlockedTopicPlanMetada;
        /// <summary>
        /// Comes from the second id of a two-element list parameter, or else from the curriculum
        /// stats on the first visit; a value from navigation stops the stats from overriding it.
        /// </summary>
        public string DefaultTopicPlanId;
        /// <summary>
        /// Assigned only inside PollCurriculumStats, under a condition that requires Viewed to be
        /// false, so it is set to false there.
        /// </summary>
        public bool IsCurriculumViewed;

        TopicPlanGroup _curriculum;
        /// <summary>
        /// The setter raises no change notification; OnNavigationStarted assigns it through Set so
        /// bindings are notified.
        /// </summary>
        public TopicPlanGroup Curriculum
        {
            get => _curriculum;
            set => _curriculum = value;
        }

        private List<TopicPlanMetadata> _topicPlans = new List<TopicPlanMetadata>();
        /// <summary>
        /// Replaced as a whole list through Set rather than changed in place when a curriculum
        /// loads.
        /// </summary>
        public List<TopicPlanMetadata> TopicPlans { get => _topicPlans; }

        /// <summary>
        /// True while FetchTopicPlanArticles is loading articles.
        /// </summary>
        private bool _fetchingArticles;
        public bool FetchingArticles { get => _fetchingArticles; }
        

        public CurriculumDetailsViewModel(
            IContentService contentService, 
            IContentSelectorService contentSelectorService,
            IPersonalDataService personalDataService)
        {
            this.contentService = contentService;
            this.contentSelectorService = contentSelectorService;
            this.personaleDataService = personalDataService;
            FetchTopicPlanArticlesCommand = new ExclusiveRelayCommand<TopicPlanMetadata>(FetchTopicPlanArticles);
            ViewArticleDetailsCommand = new ExclusiveRelayCommand<ArticleMetadata>(GoToArticleDetails);
            // messageQueue may be null, in which case neither message handler is registered and
            // viewed flags and exit quizzes are not processed.
            messageQueue?.Register<ArticleViewedMessage>(this, FlagArticleViewed);
            messageQueue?.Register<PopupPageDismissalMessage>(this, ArticleDetailDismissed);
        }

        /// <summary>
        /// Resolves the parameter in stages: a possible quiz id, then a two-id list, then a
        /// curriculum id string, and finally a TopicPlanGroup, which is the only case that loads
        /// content and sets IsReady back to true.
        /// </summary>
        public async override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Clears the state left by any earlier visit before the new parameter is processed.
            IsReady = false;
            SelectedArticleMetadata = null;
            DefaultTopicPlanId = null;

            if (parameters is string || parameters is Dictionary<string, string>)
            {
                var itemId = string.Empty;
                if (parameters is Dictionary<string, string>)
                {
                    // Only the first value of the dictionary is used as the id, so the dictionary
                    // is expected to hold at least one entry.
                    itemId = (parameters as Dictionary<string, string>).Values?.ElementAt(0);
                }
                else
                {
                    itemId = parameters as string;
                }

                // If a quiz is found for this id and it has a content id, the quiz opens and the
                // curriculum is not loaded; otherwise the same string goes on to be treated as a
                // curriculum id.
                var displayedQuiz =  await contentSelectorService.GetDisplayedQuiz(itemId);
                if (displayedQuiz != null)
                {
                    if (displayedQuiz.ContentItem?.ContentId != null)
                    {
                        OpenQuiz(displayedQuiz);
                        return;
                    }
                }
            }

            // A list is read as [curriculum id, topic plan id] only when it holds exactly two ids;
            // any other count leaves the parameter as a list, so nothing further loads.
            if (parameters is List<string> splitIds)
            {
                if (splitIds.Count == 2)
                {
                    // If no curriculum is found, the result is null and fails the TopicPlanGroup
                    // check below.
                    parameters = await contentService.FindContentById<TopicPlanGroup>(splitIds[0]);
                    DefaultTopicPlanId = splitIds[1];
                }
                splitIds = null;
            };

            if (parameters is string)
            {
                parameters = await contentService.FindContentById<TopicPlanGroup>(parameters as string);
            }

            if (parameters is TopicPlanGroup)
            {
                IsReady = false;
                TopicPlanGroup modules = (TopicPlanGroup)parameters;
                Set(() => Curriculum, ref _curriculum, modules);
                try
                {
                    // Built in a local list and assigned once at the end, so bindings see only the
                    // finished set of plans.
                    var topicPlans = new List<TopicPlanMetadata>();
                    foreach (TopicPlan tp in Curriculum.TopicPlans)
                    {
                        var percentComplete = 0.0;
                        var lessonsComplete = 0;
                        var numberOfLessons = 0;
                        //check that the modules contain lessons
                        var aTopicPlanList = new List<ArticleMetadata>();
                        
                        // A plan with no article ids still gets an entry, with zero lessons and 0
                        // percent complete.
                        if (tp.ArticleIds != null)
                        {
                            foreach (var articleId in tp.ArticleIds)

                            {
                                var aMetaData = new ArticleMetadata();
                                // Articles that cannot be found are skipped and count neither as
                                // lessons nor as completed.
                                var contentArticle = await contentService.FindContentById<ArticleDoc>(articleId);
                                if (contentArticle != null)
                                {
                                    // An article counts as viewed when it has a last-viewed
                                    // interaction.
                                    ContentInteraction interaction = await contentSelectorService.GetContentItemLastViewedInteraction(new ContentItem(contentArticle.ContentId));
                                    var isViewed = interaction != null;
                                    if (isViewed)
                                    {
                                        lessonsComplete += 1;
                                    }
                                    numberOfLessons += 1;
                                    aMetaData.Article = contentArticle;
                                    aMetaData.IsViewed = isViewed;
                                    aTopicPlanList.Add(aMetaData);
                                    aMetaData = null;
                                }
                            }
                            // Integer arithmetic: 3 of 4 viewed gives 300 / 4 = 75; 2 of 3 gives
                            // 200 / 3 = 66; zero lessons gives 0.
                            percentComplete = numberOfLessons > 0 ? lessonsComplete * 100 / numberOfLessons : 0;
                        }
                        topicPlans.Add(new TopicPlanMetadata
                        {
                            TopicPlan = tp,
                            PercentCompleted = percentComplete,
                            NumberOfLessonsLeft = (numberOfLessons - lessonsComplete),
                            IsLocked = false,
                            Articles = aTopicPlanList
                        });
                        aTopicPlanList = null;
                    };
                    Set(() => TopicPlans, ref _topicPlans, topicPlans);
                    
                }
                catch (Exception ex)
                {
                    LogError("Error parsing topicplan group", ex);
                }
                finally
                {
                    IsReady = true;
                }
            }
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Removes the quiz workflow page from the navigation stack, then starts the stats poll
            // without awaiting it and logs any exception.
            navigationService.RemovePage<WorkflowPageViewModel>();
            PollCurriculumStats().ContinueWithExceptionLogging("Error Occurred in PollCurriculumStats");
        }

        /// <summary>
        /// Page-view properties for analytics, or null when no curriculum has loaded.
        /// </summary>
        public override Dictionary<string, string> PageViewEventProperties() => Curriculum != null ? new Dictionary<string, string>
        {
            { "Curriculum Name", Curriculum.DisplayName },
            { "Curriculum ID", Curriculum.ContentId }
        } : null;

        private void OpenQuiz(DisplayedQuiz quiz)
        {
            if (quiz != null)
            {
                Dictionary<WorkflowNavigationParameters, object> workflowparams = new Dictionary<WorkflowNavigationParameters, object>
                {
                    { WorkflowNavigationParameters.Workflow, quiz },
                    { WorkflowNavigationParameters.CanGoBack, false },
                    { WorkflowNavigationParameters.PopToRootOnDone, true },
                    { WorkflowNavigationParameters.ShowCloseButton, true }
                };
                // Opens the quiz as a workflow without back navigation, then removes this page
                // from the stack.
                navigationService.NavigateTo<WorkflowPageViewModel>(workflowparams, false, false);
                navigationService.RemovePage<CurriculumDetailsViewModel>();
            }
        }

        /// <summary>
        /// Appends the plan's articles to its existing Articles list without clearing it first and
        /// does not recompute PercentCompleted or NumberOfLessonsLeft. Requires both ArticleIds and
        /// Articles to be non-null.
        /// </summary>
        private async void FetchTopicPlanArticles(TopicPlanMetadata topicPlanMetadata)
        {
            Set(() => FetchingArticles, ref _fetchingArticles, true);
            foreach (var articleId in topicPlanMetadata.TopicPlan.ArticleIds)
            {
                var contentArticle = await contentService.FindContentById<ArticleDoc>(articleId);
                if (contentArticle != null)
                {
                    var articleMetadata = new ArticleMetadata {
                        Article = contentArticle
                    };
                    ContentInteraction interaction = await contentSelectorService.GetContentItemLastViewedInteraction(new ContentItem { ContentId = contentArticle.ContentId });
                    articleMetadata.IsViewed = interaction != null;
                    topicPlanMetadata.Articles.Add(articleMetadata);
                }
            }
            Set(() => FetchingArticles, ref _fetchingArticles, false);
        }

        private void GoToArticleDetails(ArticleMetadata article)
        {
            // Remembered so that the ArticleViewedMessage sent for this article can be matched by
            // content id.
            SelectedArticleMetadata = article;
            navigationService.NavigateToModal<ArticleDetailsViewModel>(article.Article);
        }

        /// <summary>
        /// Marks the selected article as viewed and recomputes progress for the first topic plan
        /// that contains it.
        /// </summary>
        private void FlagArticleViewed(ArticleViewedMessage articleViewedMessage)
        {
            if (SelectedArticleMetadata == null)
            {
                return;
            }
            if (articleViewedMessage.Article.ContentId == SelectedArticleMetadata.Article.ContentId)
            {
                SelectedArticleMetadata.IsViewed = true;
                RaisePropertyChanged("SelectedArticleMetadata");
                // loop through all articles in topic plan and store on local model item
                for (int i = 0; i < TopicPlans.Count; i++)
                {
                    var topicPlan = TopicPlans[i];
                    var articleFound = false;
                    var articlesCompleted = 0;
                    // The count reflects the new viewed flag only if SelectedArticleMetadata is
                    // the same instance that is held in this plan's Articles list.
                    foreach (var article in topicPlan.Articles)
                    {
                        if (article.IsViewed)
                        {
                            articlesCompleted ++;
                        }
                        if (article.Article != null && article.Article.ContentId == SelectedArticleMetadata.Article.ContentId)
                        {
                            articleFound = true;
                        }
                    }
                    if (articleFound)
                    {
                        // articleFound guarantees at least one article, so the divisor is never
                        // zero; for example, 2 viewed of 5 gives 40 percent with 3 lessons left.
                        var percentComplete = (articlesCompleted * 100) / topicPlan.Articles.Count;
                        topicPlan.PercentCompleted = percentComplete;
                        topicPlan.NumberOfLessonsLeft = topicPlan.Articles.Count - articlesCompleted;
                        SelectedTopicPlanMetadata = topicPlan;
                        RaisePropertyChanged("SelectedTopicPlanMetadata");
                        // Stops at the first matching plan, so an article shared by several plans
                        // updates only the earliest one.
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Runs on any popup dismissal and acts only when the plan last updated by
        /// FlagArticleViewed is at 100 percent and has an exit quiz that has not yet been offered.
        /// </summary>
        private async void ArticleDetailDismissed(PopupPageDismissalMessage msg)
        {
            if (SelectedTopicPlanMetadata != null && SelectedTopicPlanMetadata.TopicPlan != null && SelectedTopicPlanMetadata.PercentCompleted >= 100.0)
            {
                UserProgressStats progressStats = await personaleDataService.GetProgressStats(false);
                if (progressStats == null) { return; }

                CurriculumStats curriculumStats = progressStats.GetCurriculumStats(Curriculum.ContentId);
                if (curriculumStats == null) { return; }

                // Fully qualified to refer to the docstore topic plan type.
                Docstore.Content.TopicPlan topicPlan = SelectedTopicPlanMetadata.TopicPlan;
                if (!String.IsNullOrEmpty(topicPlan.ExitQuizId))
                {
                    TopicPlanStats tpStats = curriculumStats.GetTopicPlanStats(topicPlan.ContentId);
                    // ExitQuizOffered keeps the exit quiz from being shown more than once per
                    // topic plan; without stats for the plan, nothing is shown.
                    if (tpStats != null && !tpStats.ExitQuizOffered)
                    {
                        DisplayedQuiz quiz = await contentSelectorService.GetDisplayedQuiz(topicPlan.ExitQuizId);
                        if (quiz != null)
                        {
                            Dictionary<WorkflowNavigationParameters, object> workflowparams = new Dictionary<WorkflowNavigationParameters, object>
                            {
                                { WorkflowNavigationParameters.Workflow, quiz },
                                { WorkflowNavigationParameters.CanGoBack, false },
                                { WorkflowNavigationParameters.PopOnDone, true }
                            };
                            navigationService.NavigateTo<WorkflowPageViewModel>(workflowparams);

                            // The flag is set only after navigation to the quiz and is saved
                            // without being awaited; a failed save is logged only, so the stored
                            // stats may keep the old value.
                            tpStats.ExitQuizOffered = true;
                            personaleDataService.SaveProgressStats(progressStats).ContinueWithExceptionHandler(ex =>
                            {
                                if (ex != null)
                                {
                                    LogError("Unable to save progress stats for for curriculum " + Curriculum.ContentId + " and topic plan " + topicPlan.ContentId, ex);
                                }
                            });
                        }
                    }
                }
            }
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            // Clearing the selection makes viewed messages that arrive while the page is hidden be
            // ignored.
            SelectedArticleMetadata = null;
        }

        /// <summary>
        /// Prevents overlapping polls when the page appears again before a previous poll has
        /// finished.
        /// </summary>
        bool isPolling = false;
        private async Task PollCurriculumStats()
        {
            if (isPolling)
            {
                return;
            }
            CurriculumStats curriculumStats = null;
            UserProgressStats progressStats = null;
            try
            {
                isPolling = true;
                int attempts = 0;
                // Makes up to five attempts with a 200 ms pause after each miss; if the stats
                // never appear, the miss is logged and nothing else changes.
                while (curriculumStats == null && attempts < 5)
                {
                    progressStats = await personaleDataService?.GetProgressStats();
                    curriculumStats = progressStats?.GetCurriculumStats(Curriculum?.ContentId);
                    if (curriculumStats == null)
                    {
                        attempts++;
                        System.Threading.Thread.Sleep(200);
                    }
                }

                if (curriculumStats == null)
                {
                    Logging.Error("Could not get stats for curriculum " + Curriculum?.ContentId);
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Error polling for Curriculum Stats for " + Curriculum?.ContentId, ex);
            }
            finally
            {
                // Reset in finally, so a failed poll does not block later ones.
                isPolling = false;
            }

            // Applies only on the first view of the curriculum and only when navigation did not
            // already supply a topic plan id.
            if (curriculumStats != null && !curriculumStats.Viewed && DefaultTopicPlanId == null)
            {
                DefaultTopicPlanId = curriculumStats.DefaultTopicPlanId;
                IsCurriculumViewed = curriculumStats.Viewed;
                // Marked as viewed before saving, so later polls skip this branch once the save
                // succeeds.
                curriculumStats.Viewed = true;

                try
                {
                    await personaleDataService?.SaveProgressStats(progressStats);
                }
                catch (Exception ex)
                {
                    // A failed save is logged, and the default topic plan id is still published
                    // below.
                    Logger.Error("Unable to save progress stats for curriculum " + Curriculum?.ContentId + " to mark as viewed", ex);
                }

                RaisePropertyChanged("DefaultTopicPlanId");
            }
        }
    }
}
