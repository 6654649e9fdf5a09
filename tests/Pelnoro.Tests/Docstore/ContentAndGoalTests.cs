/*
 * Round-trips content and user documents through the JSON store helper and checks what survives. A
 * goal built from a content entry keeps its fields, channels and referenced tags. A goal history
 * earns fail and all-goals tags and refuses a new goal while one is running. An item log keeps no
 * view time for an item that was never viewed. An anti tag replaces its plain form, and a BG
 * target range keeps its time and bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Content.Models;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Pelnoro.Tests.Docstore
{
    public class ContentAndGoalTests
    {
        [Fact]
        public void GoalContent_PublishedFromEntry_SavedAndLoaded_KeepsFieldsAndReferencedTags()
        {
            // The entry lists two tags, but its raw fields reference only "t1", both as a tag and
            // as the success tag.
            var entry = new LANBEREX.Content.Models.Contentful
            {
                Locale = "de",
                Tags = new List<ContentTag> { new ContentTag("t1", "3_walk", "plan"), new ContentTag("t2", "other_tag", "plan") },
                RawContent = JObject.Parse(@"{""sys"":{""id"":""g1"",""revision"":3,""contentType"":{""sys"":{""id"":""goal""}}},
                    ""fields"":{""language"":""de"",""country"":[""DE""],""goalType"":""activity"",""duration"":7,
                    ""tags"":[{""sys"":{""id"":""t1""}}],""successTag"":{""sys"":{""id"":""t1""}}}}")
            };
            var goal = new Goal(entry, "de", new List<string> { "DE", "US" });
            // Assigns the same tag object that the goal keeps in Tags.
            goal.SuccessTag = goal.Tags[0];

            var loaded = DocstoreTestStore.SaveAndLoad(goal);

            // The id comes from Goal.CreateId with "g1" and "de". The revision of 3 and the
            // duration of 7 come from the raw entry.
            Assert.Equal((Goal.CreateId("g1", "de"), "g1", 3, "activity", 7, "t1"),
                (loaded.Id, loaded.ContentId, loaded.ContentRevision, loaded.GoalType, loaded.DurationDays, loaded.SuccessId));
            Assert.Equal(new[] { "content-DE", "content_backend-DE" }, loaded.Channels);
            // Only tags the entry itself references stay, each carrying the document's language.
            var tag = Assert.Single(loaded.Tags);
            Assert.Equal(("t1", "3_walk", "plan", "de"), (tag.ContentId, tag.Name, tag.TagType, tag.Locale));
            // After loading, the success tag equals the single kept tag.
            Assert.Equal(tag, loaded.SuccessTag);
        }

        [Fact]
        public void GoalHistory_SavedAndLoaded_EarnsFailTagOnceAndAllGoalsTagAfterTwoFailures()
        {
            // Both goals start and end in the past: the first from -20 to -18 days, the second
            // from -15 to -13 days.
            var history = new GoalHistory("u1");
            var failTag = new ContentTag("t9", "9_retry", "goalactivity");
            var start = DateTimeOffset.UtcNow.AddDays(-20);
            history.InitGoalInUserTimeZone("g1", start, start.AddDays(2), new List<string> { "r1" }, false, null, failTag);
            // A clone, so each goal carries its own fail-tag object.
            history.InitGoalInUserTimeZone("g2", start.AddDays(5), start.AddDays(7), new List<string> { "r1" }, false, null, failTag.Clone());

            var loaded = DocstoreTestStore.SaveAndLoad(history);

            Assert.Equal(2, loaded.AllHistory().Count());
            // The fail tag is earned once, not once per goal. The all-goals tag is earned after
            // the two failures. Names are sorted before comparing.
            Assert.Equal(new[] { "9_retry", GoalHistory.AllGoalsTag.Name }, loaded.EarnedTags().Select(t => t.Name).OrderBy(n => n));
            // While a goal is running no other goal starts.
            history.InitGoalInUserTimeZone("g3", DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddDays(3), new List<string> { "r1" }, false);
            // Runs against the in-memory history, where "g3" is still running, so "g4" is not
            // created and null is returned.
            Assert.Null(history.InitGoalInUserTimeZone("g4", DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddDays(3), new List<string> { "r1" }, false));
        }

        [Fact]
        public void ContentItemLog_AnItemDisplayedButNeverViewed_HasNoFirstViewTime()
        {
            var log = new ContentItemLog("u1");
            // Displayed only, never viewed.
            log.DisplayContent(new ContentItem("c1"));

            Assert.Null(DocstoreTestStore.SaveAndLoad(log).FirstViewedTimestamp("c1"));
        }

        [Fact]
        public void UserTag_AntiFormReplacesThePlainTag_AndSurvivesTheStore()
        {
            var user = new IdmUser("u1");
            // The plain tag is added first, then its anti form with the same type and value.
            user.AddTag(new IdmUser.Tag("plan", "plan_diet"));
            var anti = new IdmUser.Tag("plan", "plan_diet");
            anti.SetAnti();
            user.AddTag(anti);

            // A single tag remains, so the anti form replaced the plain one rather than being
            // added beside it.
            var tag = Assert.Single(DocstoreTestStore.SaveAndLoad(user).Tags);

            Assert.Equal(ContentTag.VirtualAntiTagPrefix + "plan_diet", tag.Value);
            // BaseTag strips the anti prefix again.
            Assert.Equal("plan_diet", tag.BaseTag());
        }

        [Fact]
        public void BgTargetRanges_SavedAndLoaded_KeepTimeAndBounds()
        {
            var prefs = new UserAppPreferences(new IdmUser("u1"));
            // A +1 hour offset, which must survive the round trip unchanged.
            var set = new DateTimeOffset(2021, 1, 2, 3, 4, 5, TimeSpan.FromHours(1));
            prefs.BGTargetRanges.Add(new BGTargetRange(set, new BDQuantity(70, UnitOfMeasure.MilligramsPerDeciliter), new BDQuantity(180, UnitOfMeasure.MilligramsPerDeciliter)));

            var range = Assert.Single(DocstoreTestStore.SaveAndLoad(prefs).BGTargetRanges);

            // The helper reads JSON with date parsing off, so the time reaches the model as text
            // and keeps its offset.
            Assert.Equal(set, range.DateTimeOffset);
            Assert.Equal(new BDQuantity(70, UnitOfMeasure.MilligramsPerDeciliter), range.TargetBgLow);
            Assert.Equal(new BDQuantity(180, UnitOfMeasure.MilligramsPerDeciliter), range.TargetBgHigh);
        }
    }
}
