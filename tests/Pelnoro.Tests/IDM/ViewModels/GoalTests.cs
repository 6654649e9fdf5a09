using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class GoalTests
    {
        [Fact]
        public async Task AGoalIsChosenTrackedAndCompleted()
        {
            await using var app = await AppHost.Start(new Dictionary<string, object> { ["goals-enabled"] = true, ["reserved-content-ids-goal-content"] = "goal-pack" });
            var user = await app.SignedIn();
            user.AddTag(new IdmUser.Tag("goal", "goal_assess_complete"));
            user.AddTag(new IdmUser.Tag("plan", "check_bg"));
            var repo = AppHost.Locate<IRepositoryService>();
            await repo.SaveAsync(user);
            var checkTag = new ContentTag("t1", "check_bg", "plan");
            var goal = await Publish(new Goal(Entry("g1", "goal", @"""displayName"":""Check your blood sugar"",""duration"":1,
                ""tags"":[{""sys"":{""id"":""t1""}}],""rules"":[{""sys"":{""id"":""r1""}}]", checkTag), "en-US", new List<string> { "US" }));
            await Publish(new ContentPack(Entry("goal-pack", "contentPack", @"""items"":[{""sys"":{""id"":""g1""}}]").RawContent, "en-US", new List<string> { "US" }));

            // Chosen: the goals list offers it and its page starts it.
            var goals = AppHost.Open<GoalsHomeViewModel>();
            await AppHost.Until(() => goals.PageState == GoalsPageState.GoalsList && goals.AvailableGoals?.Count == 1);
            var info = AppHost.Open<GoalInfoViewModel>(goals.AvailableGoals.Single().Goal);
            Assert.Equal("Check your blood sugar", info.TitleText);
            await AppHost.Tap(info.GoalSelectedCommand);
            await AppHost.Until(() => app.Navigation.CallsTo("GoBack").Any());

            // Tracked: the goals page shows it as the active goal.
            goals = AppHost.Open<GoalsHomeViewModel>();
            await AppHost.Until(() => goals.PageState == GoalsPageState.ActiveGoal);
            Assert.Equal("g1", goals.CurrentGoal.ContentId);

            // Completed: the server records today's rule as met and the goal as done; the page then
            // opens the completion screen.
            var history = await AppHost.Locate<IGoalsService>().GetGoalHistory();
            history.ToggleDayCompletedInUserTimezone("g1", "r1", DateTimeOffset.Now, true);
            history.MarkGoalCompletedInUserTimezone("g1", "r1", DateTimeOffset.Now, DateTimeOffset.Now);
            await repo.SaveAsync(history);
            await AppHost.Until(() => app.Navigations.Any(n => n.To == nameof(GoalCompletionViewModel)));
            var done = AppHost.Open<GoalCompletionViewModel>(app.Navigations.Last(n => n.To == nameof(GoalCompletionViewModel)).Parameter);
            // The page shows the goal, then the days it counted.
            await AppHost.Until(() => done.Goal != null && done.NumDays > 0);
            Assert.Equal(("Check your blood sugar", 1), (done.Description, done.NumDays));
        }

        /// <summary>A goal history opened again, for another category, lists only the headers it is given.</summary>
        [Fact]
        public async Task AGoalHistoryOpenedAgainListsOnlyTheHeadersItIsGiven()
        {
            await using var app = await AppHost.Start();
            var bg = new GoalHistoryHeader { Title = "Check your blood sugar", HistoryItems = new() { new() { Title = "March 3" } } };
            var history = AppHost.Open<GoalHistoryViewModel>(new List<GoalHistoryHeader> { bg });
            await AppHost.Until(() => history.GoalHistory.Count == 1);
            history.ItemTapped(bg);

            var food = new GoalHistoryHeader { Title = "Eat a vegetable", HistoryItems = new() };
            // The page keeps its view model, so the next visit starts the same one.
            history.OnNavigationStarted(new List<GoalHistoryHeader> { food });
            await AppHost.Until(() => history.GoalHistory.Contains(food));
            Assert.Equal(new object[] { food }, history.GoalHistory);
        }

        /// <summary>A questionnaire of the assessment that fails to load is logged, not lost.</summary>
        [Fact]
        public async Task AnAssessmentQuestionnaireThatFailsToLoadIsLogged()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            // The app has read the user by the time the goals tab is open.
            await AppHost.Locate<LANBEREX.IDM.Mobile.Services.Users.IIdmUserProfileService>().GetUserDoc();
            Fake<IContentSelectorService>.Create(out var content).Handlers["GetDisplayedQuiz"] = a => Task.FromException<DisplayedQuiz>(new InvalidOperationException("load failed"));
            IoCRegistry.Register(() => content);
            var assessment = AppHost.Open<GoalsAssessmentViewModel>();

            assessment.GoToWorkflowCommand.Execute(null);
            await AppHost.Until(() => Logger.GetLastMessages().Any(e => e.Message == "Error loading goals assessment questionnaires"));
        }

        static LANBEREX.Content.Models.Contentful Entry(string id, string type, string fields, params ContentTag[] tags) => new LANBEREX.Content.Models.Contentful
        {
            Locale = "en-US",
            Tags = tags.ToList(),
            RawContent = JObject.Parse($@"{{""sys"":{{""id"":""{id}"",""revision"":1,""contentType"":{{""sys"":{{""id"":""{type}""}}}}}},
                ""fields"":{{""language"":""en-US"",""country"":[""US""],{fields}}}}}")
        };

        /// <summary>Content as the sync server delivers it: the document and its entry in the country's content lookup.</summary>
        static async Task<T> Publish<T>(T content) where T : ContentDocument, new()
        {
            var repo = AppHost.Locate<IRepositoryService>();
            var lookup = await repo.GetAsync<ContentMasterLookup>(ContentMasterLookup.CreateId("US")) ?? new ContentMasterLookup("US");
            lookup.Publish(content.Id, "en-US", "US", new List<string> { "US" }, content.ContentType);
            await repo.SaveAsync(content);
            await repo.SaveAsync(lookup);
            return content;
        }
    }
}
