/*
 * Builds a goal from raw Contentful JSON with one tag and one rule and stores it with its content
 * master lookup entry. It starts the goal through the goals service, then marks the rule met in
 * the stored history. A later read must show the goal succeeded and the tag earned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Goals;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    [Collection("LdClient")]
    public class GoalTests
    {
        [Fact]
        public async Task AStartedGoalSucceedsWhenItsRuleIsMetAndEarnsItsSuccessTag()
        {
            using var services = new IdmServices();
            var goal = new Goal(new LANBEREX.Content.Models.Contentful
            {
                Locale = "en-US",
                Tags = new List<ContentTag> { new ContentTag("t1", "3_walk", "plan") },
                RawContent = JObject.Parse(@"{""sys"":{""id"":""g1"",""revision"":1,""contentType"":{""sys"":{""id"":""goal""}}},
                    ""fields"":{""language"":""en-US"",""country"":[""US""],""goalType"":""activity"",""duration"":3,
                    ""tags"":[{""sys"":{""id"":""t1""}}],""rules"":[{""sys"":{""id"":""r1""}}]}}")
            }, "en-US", new List<string> { "US" });
            // The tag named 3_walk becomes the one earned on success, which is checked at the end.
            goal.SuccessTag = goal.Tags[0];
            // As content sync leaves it: the document and its entry in the content master lookup.
            var lookup = new ContentMasterLookup("US");
            lookup.Publish(goal.Id, "en-US", "US", new List<string> { "US" }, "goal");
            services.Repo.Save(lookup);
            services.Repo.Save(goal);

            var goals = services.Get<IGoalsService>();
            // Starting gives exactly one history entry, and it has not succeeded because no rule
            // is marked met yet.
            var started = (await goals.StartGoal("g1")).AllHistory().Single();
            Assert.False(started.GoalSucceeded());

            // The backend's rule engine marks the rule met in the synced history.
            var synced = await services.Repo.GetAsync<GoalHistory>(GoalHistory.CreateId(services.User.Id));
            synced.MarkGoalCompletedInUserTimezone("g1", "r1", DateTimeOffset.Now, DateTimeOffset.Now);
            services.Repo.Save(synced);

            // Asked of the goals service again, so the answer must include the history saved just
            // above.
            var history = await goals.GetGoalHistory();
            Assert.True(history.AllHistory().Single().GoalSucceeded());
            Assert.Contains(history.EarnedTags(), t => t.Name == "3_walk");
        }
    }
}
