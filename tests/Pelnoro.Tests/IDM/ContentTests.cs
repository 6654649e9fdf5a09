/*
 * Runs the app's content services from IdmServices against the shipped Contentful entries. The
 * first test fetches the terms through their content master with language and country fallbacks.
 * The second checks that each app content type has selector type info. The third records a user's
 * choices, saves, likes and views, then reads them back by time range and from the stored log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Content;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services.Content;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    /// <summary>
    /// Tests in the LdClient collection run one at a time, since IdmServices sets static client
    /// settings and resets the shared container.
    /// </summary>
    [Collection("LdClient")]
    public class ContentTests
    {
        [Fact]
        public async Task TheTermsAreFetchedThroughTheirContentMasterInTheAppLanguageOrAFallback()
        {
            using var services = new IdmServices();
            var contentful = services.Get<IContentfulService>();
            // The master id comes from the built app configuration, so the test follows whatever
            // the shipped config names.
            var masterId = services.Get<IConfigBuilder>().GetAppConfiguration().GetString("tnc-content-master-id");

            var terms = await contentful.GetArticleFromContentMaster(masterId, "en-US", new List<string> { "en" }, "US");
            Assert.Equal("Terms and Conditions", terms.Title);
            Assert.Contains("local test build", terms.Body);

            // No translation in the app language: the first one published for the country.
            Assert.Equal("en-US", (await contentful.GetArticleFromContentMaster(masterId, "de-DE", new List<string> { "fr-FR" }, "US")).Language);
            // None published for the country.
            Assert.Null(await contentful.GetArticleFromContentMaster(masterId, "en-US", null, "DE"));
        }

        /// <summary>
        /// The app's start loads an embedded type info for each of its content types; a type
        /// without one gives its selector nothing to show.
        /// </summary>
        [Fact]
        public void EveryContentTypeOfTheAppHasItsTypeInfo()
        {
            using var services = new IdmServices();
            var mapper = services.Get<IContentTypeMapper>();
            Assert.All(ContentTypes.AllAppContentTypes, type => Assert.NotNull(mapper.GetTypeInfo(type)?.SelectorInfo));
        }

        [Fact]
        public async Task TheUsersChoicesSavesAndLikesAreKeptAndReadBackForTheirContent()
        {
            using var services = new IdmServices();
            var selector = services.Get<IContentSelectorService>();
            var article = new ContentItem("a1") { ContentType = "article" };
            var quiz = new ContentItem("w1") { ContentType = "workflow" };
            // One minute back, so the first range query below covers every action here, while the
            // second, which ends at before, covers none.
            var before = DateTimeOffset.Now.AddMinutes(-1);

            await selector.SelectContentItem(quiz, new ContentSelectionPayload { ChoiceId = "c2" });
            await selector.SaveContentItem(article);
            await selector.LikeContentItem(article, true);
            await selector.LogContentView(article);
            // Two views, read back below as a count of 2 and as two history entries.
            await selector.LogContentView(article);

            var choices = await selector.GetChoiceSelectionsForWorkflowInTimeRange("w1", before, DateTimeOffset.Now.AddMinutes(1));
            Assert.Equal("c2", Assert.Single(choices).ChoiceId);
            // A two-day range ending a minute before the selection holds no choices.
            Assert.Empty(await selector.GetChoiceSelectionsForWorkflowInTimeRange("w1", before.AddDays(-2), before));
            Assert.Equal(2, await selector.GetContentItemViewedCountForTimeRange("a1", before, DateTimeOffset.Now.AddMinutes(1)));
            var interactions = await selector.GetContentItemInteractions(article);
            Assert.True(interactions.IsSaved && interactions.IsLiked && interactions.IsViewed && !interactions.IsDisliked);
            Assert.Contains("a1", (await selector.GetSavedContent()).SavedContentIDSet);

            await selector.UnsaveContentItem(article);
            // Unsaving clears the saved state that the interactions reported above.
            Assert.False(await selector.IsContentItemSaved(article));
            // The log is the user's document, so a fresh read from the store sees the same.
            Assert.Equal(2, selector.GetLog(services.User.Id, updateCache: true).ViewHistory("a1").Count());
        }
    }
}
