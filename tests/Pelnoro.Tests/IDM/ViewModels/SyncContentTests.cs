using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.ViewModel;
using Newtonsoft.Json;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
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
            await AppHost.Until(() => learn.RecommendedArticles?.Count == 2);
            Assert.Equal(new[] { "Vegetable omelette", "Checking your blood glucose" }, learn.RecommendedArticles.Select(a => a.Title));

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
            Assert.True(discover.IsMealSetAvailable);
            discover.GoToMealSetCommand.Execute(null);
            var mealSet = AppHost.Open<FoodSwapPageViewModel>(app.Navigations.Last(n => n.To == nameof(FoodSwapPageViewModel)).Parameter);
            await AppHost.Until(() => mealSet.Workflow != null);
            // A meal of the first category, as the page lists them: its follow-up dialog's choices.
            var category = mealSet.Workflow.Root.Choices.First();
            var meal = mealSet.Workflow.Dialogs.First(d => d.ContentId == category.FollowUpId).Choices.First();

            mealSet.ViewFoodSwapArticleCommand.Execute(meal);
            var detail = AppHost.Open<FoodSwapDetailViewModel>(app.Navigations.Last(n => n.To == nameof(FoodSwapDetailViewModel)).Parameter);
            await AppHost.Until(() => detail.Article != null);
            Assert.Equal("Rice ball set", detail.Article.Title);
        }

        internal static Task Shipped<T>(IRepositoryService repo, string id) where T : DocBaseModel, new() =>
            repo.SaveAsync(JsonConvert.DeserializeObject<T>(File.ReadAllText(IdmServices.ShippedFile($"stubs/Servers/sync-content/{id}.json"))));
    }
}
