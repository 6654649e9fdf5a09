using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Services.Content;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    [Collection("LdClient")]
    public class ContentTests
    {
        [Fact]
        public async Task TheTermsAreFetchedThroughTheirContentMasterInTheAppLanguageOrAFallback()
        {
            using var services = new IdmServices();
            var contentful = services.Get<IContentfulService>();
            var masterId = services.Get<IConfigBuilder>().GetAppConfiguration().GetString("tnc-content-master-id");

            var terms = await contentful.GetArticleFromContentMaster(masterId, "en-US", new List<string> { "en" }, "US");
            Assert.Equal("Terms and Conditions", terms.Title);
            Assert.Contains("local test build", terms.Body);

            // No translation in the app language: the first one published for the country.
            Assert.Equal("en-US", (await contentful.GetArticleFromContentMaster(masterId, "de-DE", new List<string> { "fr-FR" }, "US")).Language);
            // None published for the country.
            Assert.Null(await contentful.GetArticleFromContentMaster(masterId, "en-US", null, "DE"));
        }
    }
}
