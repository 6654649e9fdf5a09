/*
 * Tests that shipped sync content drives the Learn, Discover, Profile, Dashboard and Settings view
 * models. Shipped reads each content document from its JSON stub into the signed-in user's
 * repository. Each test saves only the documents it needs, opens a view model and waits with
 * AppHost.Until for its asynchronous load. Where a command navigates, the test opens the next view
 * model itself with the parameter the host recorded. Two tests run workflow extensions directly
 * through the extension processing service, enqueueing processors for the dialog and the chosen
 * choice and then executing them against the same state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Model.Settings;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.QrCode;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using Newtonsoft.Json;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these never share the app host
    /// with other view model tests at the same time.
    /// </summary>
    [Collection("View models")]
    public class SyncContentTests
    {
        [Fact]
        public async Task TheRecommendedGalleryShowsTheOfflinePoolsArticlesAndATapOpensOne()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            // The shipped sync content: the offline pool, the articles it names and the content lookup.
            var repo = AppHost.Locate<IRepositoryService>();
            await Shipped<ContentPool>(repo, "cpo..offline");
            await Shipped<ContentMasterLookup>(repo, "cma..US");
            await Shipped<ArticleDoc>(repo, "con..en-US..article-checking-blood-glucose");
            await Shipped<ArticleDoc>(repo, "con..en-US..recipe-vegetable-omelette");

            var learn = AppHost.Open<LearnHomeViewModel>();
            // RecommendedArticles stays null until loading ends, so ?. keeps the wait from
            // throwing while it polls for two articles.
            await AppHost.Until(() => learn.RecommendedArticles?.Count == 2);
            // The gallery's order is the omelette first, the reverse of the order in which the
            // articles were saved.
            Assert.Equal(new[] { "Vegetable omelette", "Checking your blood glucose" }, learn.RecommendedArticles.Select(a => a.Title));

            // The command only records a navigation. The test then opens the details view model
            // itself, with the parameter of the last navigation to it.
            learn.ViewArticleDetailsCommand.Execute(learn.RecommendedArticles[1]);
            var details = AppHost.Open<ArticleDetailsViewModel>(app.Navigations.Last(n => n.To == nameof(ArticleDetailsViewModel)).Parameter);
            await AppHost.Until(() => details.Article != null);
            Assert.Equal("Checking your blood glucose", details.Article.Title);
        }

        [Fact]
        public async Task TheMealSetOpensItsWorkflowsMealsAndAMealsArticle()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var repo = AppHost.Locate<IRepositoryService>();
            await Shipped<ContentMasterLookup>(repo, "cma..US");
            await Shipped<WorkflowDoc>(repo, "wrk..en-US..meal-set");
            await Shipped<ArticleDoc>(repo, "con..en-US..meal-set-rice-ball");

            var discover = AppHost.Open<RalrenorHomeViewModel>();
            // Availability is read right after opening, with the meal set workflow already in the
            // repository.
            Assert.True(discover.IsMealSetAvailable);
            discover.GoToMealSetCommand.Execute(null);
            var mealSet = AppHost.Open<FoodSwapPageViewModel>(app.Navigations.Last(n => n.To == nameof(FoodSwapPageViewModel)).Parameter);
            await AppHost.Until(() => mealSet.Workflow != null);
            // A meal of the first category, as the page lists them: its follow-up dialog's choices.
            var category = mealSet.Workflow.Root.Choices.First();
            // A category's FollowUpId names the dialog whose ContentId equals it; that dialog's
            // first choice is the meal.
            var meal = mealSet.Workflow.Dialogs.First(d => d.ContentId == category.FollowUpId).Choices.First();

            // The detail page should show the meal set article shipped above.
            mealSet.ViewFoodSwapArticleCommand.Execute(meal);
            var detail = AppHost.Open<FoodSwapDetailViewModel>(app.Navigations.Last(n => n.To == nameof(FoodSwapDetailViewModel)).Parameter);
            await AppHost.Until(() => detail.Article != null);
            Assert.Equal("Rice ball set", detail.Article.Title);
        }

        /// <summary>
        /// The onboarding quiz answered as its page saves an answer (its extensions queued and run
        /// for the chosen choice): the Profile shows that answer as the diabetes type.
        /// </summary>
        [Fact]
        public async Task TheOnboardingQuizsAnswerIsTheDiabetesTypeTheProfileShows()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var repo = AppHost.Locate<IRepositoryService>();
            await Shipped<WorkflowDoc>(repo, "wrk..en-US..1IWcVSc6PDluGsT4W5rzMY");
            await Shipped<Extension>(repo, "ext..onboarding-profile");
            // This is the root dialog of the quiz workflow. The state selects the choice whose
            // PlainText is "Type 2", as the page would after a tap.
            var quiz = repo.Get<WorkflowDoc>("wrk..en-US..1IWcVSc6PDluGsT4W5rzMY").Root;
            var state = new WorkflowModelState { Dialog = quiz, SelectedChoices = new ObservableCollection<DynamicChoice>(quiz.Choices.Where(c => c.PlainText == "Type 2")) };

            var extensions = AppHost.Locate<IExtensionProcessingService>();
            // Processors are enqueued for both the dialog and the chosen choice. They must be
            // queued before ExecuteAllProcessors runs them with the same state.
            await extensions.EnqueueAllProcessors(new List<BaseWorkflowNode> { quiz, state.SelectedChoices[0] }, state);
            await extensions.ExecuteAllProcessors(state);

            var profile = AppHost.Open<ProfileInfoViewModel>();
            // ProfileSource is null until the profile loads, so the wait tolerates it.
            await AppHost.Until(() => profile.ProfileSource?.Any() == true);
            // The first profile entry pairs the quiz question with the saved answer.
            Assert.Equal(("What type of diabetes do you have?", "Type 2"), (profile.ProfileSource[0].Question, profile.ProfileSource[0].SelectedAnswer));
        }

        /// <summary>
        /// The reference lookup's texts: the Dashboard's greeting (read again each time the user
        /// comes back to it), Discover's content library card, and a scanned code's workflow, which
        /// its answer leaves.
        /// </summary>
        [Fact]
        public async Task TheReferenceLookupGreetsTheUserTextsTheLibraryCardAndOpensACodesWorkflow()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn("Ann");
            var repo = AppHost.Locate<IRepositoryService>();
            // The reference lookup supplies the greeting and the library card texts asserted
            // below.
            await Shipped<ReferenceLookup>(repo, "lut..US");
            await Shipped<ContentMasterLookup>(repo, "cma..US");
            await Shipped<WorkflowDoc>(repo, "wrk..en-US..check-bg");
            await Shipped<Extension>(repo, "ext..home-open-article");

            var dashboard = AppHost.Open<DashboardHomeViewModel>();
            // The name in the greeting comes from SignedIn("Ann").
            await AppHost.Until(() => dashboard.GreetingText == "Hi Ann");
            var discover = AppHost.Open<RalrenorHomeViewModel>();
            await AppHost.Until(() => discover.ContentDesription == "Browse our articles and recipes by topic.");
            Assert.Equal("Content library", discover.ContentLibraryTitle);

            // Handling the code records a navigation to the workflow page, whose parameter is a
            // dictionary keyed by WorkflowNavigationParameters.
            await AppHost.Locate<IQRCodeHandler>().HandleQRCodeAction("PELNORO-CHECK-BG");
            var opened = (Dictionary<WorkflowNavigationParameters, object>)app.Navigations.Last(n => n.To == nameof(WorkflowPageViewModel)).Parameter;
            // The Workflow entry must be a DisplayedQuiz, or the cast throws.
            var quiz = ((DisplayedQuiz)opened[WorkflowNavigationParameters.Workflow]).Workflow.Root;
            // The page opened can't be gone back from: its answer leaves, home and on to the article.
            var state = new WorkflowModelState { Dialog = quiz, SelectedChoices = new ObservableCollection<DynamicChoice>(quiz.Choices.Take(1)) };
            var extensions = AppHost.Locate<IExtensionProcessingService>();
            // This uses the same enqueue-then-execute order as the onboarding test, with the first
            // choice answered.
            await extensions.EnqueueAllProcessors(new List<BaseWorkflowNode> { quiz, state.SelectedChoices[0] }, state);
            await extensions.ExecuteAllProcessors(state);
            // CallsTo lists the recorded calls to PopToHomeThenNavigateTo; exactly one is
            // expected, and its first argument is the article id.
            Assert.Equal("article-checking-blood-glucose", app.Navigation.CallsTo("PopToHomeThenNavigateTo").Single()[0]);
        }

        /// <summary>
        /// Settings lists the support and legal entries that the flags turn on, and each opens with
        /// its content.
        /// </summary>
        [Fact]
        public async Task SettingsListTheFlaggedEntriesAndEachOpensWithItsContent()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var repo = AppHost.Locate<IRepositoryService>();
            await Shipped<ContentMasterLookup>(repo, "cma..US");
            // The four reserved FAQ articles plus the contributors article, each saved under the
            // en-US prefix.
            foreach (var faq in new[] { ReservedContentIds.FaqArticleId_1, ReservedContentIds.FaqArticleId_2, ReservedContentIds.FaqArticleId_3, ReservedContentIds.FaqArticleId_4, "contributors" })
            {
                await Shipped<ArticleDoc>(repo, "con..en-US.." + faq);
            }
            await Shipped<LegalDoc>(repo, "con..en-US..legal-imprint");

            var names = AppHost.Locate<ISettingService>().GetSettingsList().SelectMany(g => g).Select(s => s.Name).ToList();
            // Except leaves the expected names that Settings does not list, so empty means all are
            // listed; other entries may appear too.
            Assert.Empty(new[] { AppResources.SettingsFaqs, AppResources.ContributorsText, AppResources.SettingsCEMark, AppResources.SettingsOptOutTitle,
                AppResources.AccountDeletionTitle, AppResources.SettingsImprintTitle, AppResources.ScanUpcTitle }.Except(names));

            var page = AppHost.Open<SettingsHtmlContentViewModel>(new SettingsParams { PageType = SettingsHTMLPageType.FAQS });
            // Faqs is null until loaded; one entry is expected per FAQ article shipped.
            await AppHost.Until(() => page.Faqs?.Count == 4);
            Assert.Equal("How do I log a blood glucose reading?", page.Faqs[0].Title);
            foreach (var (type, text) in new[] { (SettingsHTMLPageType.IMPRINT, "<h1>Imprint</h1>"), (SettingsHTMLPageType.CONTRIBUTORS, "<h1>Contributors</h1>"),
                (SettingsHTMLPageType.OPT_OUT, "https://email-preferences.example/"), (SettingsHTMLPageType.ACCOUNT_DELETION, "mailto:") })
            {
                // The same view model is reused for each page type. The wait ends once its HTML
                // holds that type's marker text.
                page.OnNavigationStarted(new SettingsParams { PageType = type });
                await AppHost.Until(() => page.PageHtmlSource?.Contains(text) == true);
            }
            page.OnNavigationStarted(new SettingsParams { PageType = SettingsHTMLPageType.CE_MARK });
            // The CE mark page is checked right away through its state, with no HTML to wait for.
            Assert.Equal(SettingsPageState.CEMark, page.PageState);
        }

        /// <summary>
        /// Reads the stub named by the id, deserializes it as T and returns the save task for the
        /// caller to await. ReportTests uses it too.
        /// </summary>
        internal static Task Shipped<T>(IRepositoryService repo, string id) where T : DocBaseModel, new() =>
            repo.SaveAsync(JsonConvert.DeserializeObject<T>(File.ReadAllText(IdmServices.ShippedFile($"stubs/Servers/sync-content/{id}.json"))));
    }
}
