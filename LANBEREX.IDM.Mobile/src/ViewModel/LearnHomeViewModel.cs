/*
 * Drives the learn home screen. Each time the page appears, it removes any workflow page from the
 * navigation stack. It then loads topic plan groups on a background task and, when recommendations
 * are available, a recommended content gallery reordered so that recipe, food-nutrition and
 * exercise items come first. IsReady is false while loading and is set back on the main thread
 * even if a fetch fails. Tapping a curriculum either opens its details or first starts its
 * assessment quiz workflow, and it records starting progress stats when none exist. Tapping an
 * article opens it and logs an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Contentful.Core.Models;
using LANBEREX.Common.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class LearnHomeViewModel : BaseLearnViewModel
    {
        public string Title { get; set; }
        public ExclusiveRelayCommand<TopicPlanGroup> ViewCurriculumDetailsCommand;
        public ExclusiveRelayCommand<ContentThumbnail> ViewArticleDetailsCommand;
        private readonly IContentSelectorService contentSelectorService;
        private readonly IPersonalDataService personalDataService;

        private List<ContentThumbnail> _recommendedArticles;

        /// <summary>
        /// The setter only stores the list; PageAppearingConfiguration writes the backing field
        /// through Set, which raises the change notification for bound views.
        /// </summary>
        public List<ContentThumbnail> RecommendedArticles
        {
            get => _recommendedArticles;
            set
            {
                _recommendedArticles = value;
            }
        }

        private List<TopicPlanGroup> _curriculums;

        /// <summary>
        /// Like RecommendedArticles, this setter does not notify; the loader updates it through Set
        /// instead.
        /// </summary>
        public List<TopicPlanGroup> Curriculumns
        {
            get => _curriculums;
            set
            {
                _curriculums = value;
            }
        }

        public LearnHomeViewModel(IContentSelectorService contentSelectorService, IPersonalDataService personalDataService)
        {
            CheckSubOnBoarding = true;
            this.contentSelectorService = contentSelectorService;
            this.personalDataService = personalDataService;

            ViewCurriculumDetailsCommand = new ExclusiveRelayCommand<TopicPlanGroup>(GoToCurriculumDetails);
            ViewArticleDetailsCommand = new ExclusiveRelayCommand<ContentThumbnail>(GoToArticleDetails);

            Title = AppResources.LearnHomeHeader;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Runs on every appearance, so a quiz workflow pushed by GoToCurriculumDetails does
            // not stay in the stack behind this page.
            navigationService.RemovePage<WorkflowPageViewModel>();

            // PageAppearingConfiguration is async void, so the task ends at its first await and
            // the continuation sees only exceptions thrown before then; later errors go to the
            // method's own catch.
            Task.Run(() => PageAppearingConfiguration()).ContinueWithExceptionLogging("LearnHomeViewModel - Failed in Page appearing config");
        }

        async void PageAppearingConfiguration()
        {
            try
            {
                IsReady = false;

                // ConfigureAwait(false) lets the rest of the method continue off the UI thread,
                // which is why IsReady is restored through BeginInvokeOnMainThread below.
                var topicPlanGroups = await contentSelectorService.GetTopicPlanGroups().ConfigureAwait(false);

                // A null result leaves the previously shown curriculum list in place.
                if (topicPlanGroups != null)
                {
                    Set(() => Curriculumns, ref _curriculums, topicPlanGroups);
                }

                // When this base flag is false, no fetch happens and RecommendedArticles keeps
                // whatever it held before.
                if (IsReccomendedForYouAvailable)
                {
                    var articles = await contentSelectorService.PullRecommendedContentGallery(DateTimeOffset.Now);

                    if (articles != null)
                    {
                        // Only one item per special content type is kept; a later item of the same
                        // type replaces the earlier one, which is dropped. Example: [A other, R1
                        // recipe, E exercise, R2 recipe, B other] gives [R2, E, A, B].
                        ContentThumbnail recipePieces = null;
                        ContentThumbnail exercisePieces = null;
                        ContentThumbnail digestivePieces = null;

                        var thumbnails = new List<ContentThumbnail>();
                        foreach (var thumbnail in articles)
                        {
                            if (thumbnail.ContentItem.ContentType == "recipe")
                            {
                                recipePieces = thumbnail;
                            }
                            else if (thumbnail.ContentItem.ContentType == "exercise-activity")
                            {
                                exercisePieces = thumbnail;
                            }
                            else if (thumbnail.ContentItem.ContentType == "food-nutrition")
                            {
                                digestivePieces = thumbnail;
                            }
                            else
                            {
                                thumbnails.Add(thumbnail);
                            }
                        }

                        // Each insert goes to index 0, so they run in reverse of the final order:
                        // recipe ends up first, then food-nutrition, then exercise, then the
                        // remaining items in their original order.
                        if (exercisePieces != null)
                        {
                            thumbnails.Insert(0, exercisePieces);
                        }

                        if (digestivePieces != null)
                        {
                            thumbnails.Insert(0, digestivePieces);
                        }

                        if (recipePieces != null)
                        {
                            thumbnails.Insert(0, recipePieces);
                        }

                        Set(() => RecommendedArticles, ref _recommendedArticles, thumbnails);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in either fetch or in the reordering land here, and the lists already
                // shown remain unchanged.
                LogError("ERROR: Unable to get recommended content", ex);
            }
            finally
            {
                // Runs on success and failure alike, and is marshalled because the code may be on
                // a thread-pool thread after ConfigureAwait(false).
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    IsReady = true;
                });
            }
        }

        /// <summary>
        /// This is an async void command handler, so every failure is caught and logged below
        /// rather than passed to the caller.
        /// </summary>
        private async void GoToCurriculumDetails(TopicPlanGroup curriculum)
        {
            try
            {
                Logging.Assert(curriculum != null, "curriculum was null");
                // A null curriculum returns without navigating or touching progress stats.
                if (curriculum == null) return;

                // The stats are read once and used both to choose the route and, on the no-quiz
                // path, to seed an entry for this curriculum.
                var progressStats = await personalDataService.GetProgressStats(true);
                bool navigatedAway = false;
                // A curriculum that already has a stats entry goes straight to details. Otherwise
                // its quiz runs first as a workflow, with the curriculum passed as context and
                // again as the parameter for the details page that follows.
                if (!string.IsNullOrEmpty(curriculum.AssessmentQuizId))
                {
                    if (progressStats != null && progressStats.GetCurriculumStats(curriculum.ContentId) != null)
                    {
                        navigatedAway = true;
                        navigationService.NavigateTo<CurriculumDetailsViewModel>(curriculum);
                    }
                    else
                    {
                        var quiz = await contentSelectorService.GetDisplayedQuiz(curriculum.AssessmentQuizId);
                        // If the quiz cannot be loaded, navigatedAway stays false and the code
                        // falls through to the no-quiz path below.
                        if (quiz != null)
                        {
                            navigatedAway = true;
                            var workflowParams = new Dictionary<WorkflowNavigationParameters, object>();
                            workflowParams.Add(WorkflowNavigationParameters.Workflow, quiz);
                            workflowParams.Add(WorkflowNavigationParameters.WorkflowContext, curriculum);
                            // The next page is identified by its full type name string, not by a
                            // generic type argument.
                            workflowParams.Add(WorkflowNavigationParameters.NextPage, typeof(CurriculumDetailsViewModel).ToString());
                            workflowParams.Add(WorkflowNavigationParameters.NextPageParameters, curriculum);
                            navigationService.NavigateTo<WorkflowPageViewModel>(workflowParams);
                        }
                    }
                }

                // This path is reached when the curriculum has no quiz id, or when its quiz could
                // not be loaded.
                if (!navigatedAway)
                {
                    // Stats are seeded only when they loaded, the curriculum has at least one
                    // topic plan, and no entry exists yet; the count check also keeps
                    // topicIds[topicIds.Count - 1] in range.
                    if (progressStats != null && curriculum.TopicPlans != null && curriculum.TopicPlans.Count > 0 && progressStats.GetCurriculumStats(curriculum.ContentId) == null)
                    {
                        var topicIds = new List<string>();
                        foreach (var topicPlan in curriculum.TopicPlans)
                        {
                            topicIds.Add(topicPlan.ContentId);
                        }

                        // The constructor gets the curriculum id, every topic id in plan order,
                        // and the last topic id as its third argument. For example, topics [t1,
                        // t2, t3] pass [t1, t2, t3] and t3.
                        var curriculumStats = new Docstore.Models.CurriculumStats(curriculum.ContentId, topicIds, topicIds[topicIds.Count - 1], null);
                        // The list is created lazily when the stored stats have none.
                        if (progressStats.Curriculums == null)
                        {
                            progressStats.Curriculums = new List<Docstore.Models.CurriculumStats>();
                        }
                        progressStats.Curriculums.Add(curriculumStats);
                        // The save is awaited, so it completes before the navigation below.
                        await personalDataService.SaveProgressStats(progressStats);
                    }

                    navigationService.NavigateTo<CurriculumDetailsViewModel>(curriculum);
                }
            }
            catch(Exception ex)
            {
                Logging.Error("Error navgating to curriculum", ex);
            }

        }

        /// <summary>
        /// Navigation uses the thumbnail's Id, while the analytics event reports the content item's
        /// id, title and type.
        /// </summary>
        private void GoToArticleDetails(ContentThumbnail article)
        {
            navigationService.NavigateTo<ArticleDetailsViewModel>(article.Id);
            analyticsService.TrackEventInBackground("Learn - View Recommendation", new Dictionary<string, string> { { "Article Name", article.Title }, { "Article ID", article.ContentItem.ContentId }, { "Content Type", article.ContentItem.ContentType } });
        }

    }
}
