/*
 * Checks how Localize saves its chosen culture through ILocalizeConfigStore and how it matches the
 * user's languages against the app's locales. Store keeps the config in a field, so a second
 * Localize built over the same store reads what the first one saved.
 */
using System.Collections.Generic;
using System.Globalization;
using LANBEREX.Common.Droid;
using LANBEREX.Common.Mobile.Core;
using Xunit;

namespace Pelnoro.Tests.PelnoroDroid
{
    public class LocalizeTests
    {
        /// <summary>
        /// GetConfig returns null until SetConfig has been called.
        /// </summary>
        sealed class Store : ILocalizeConfigStore
        {
            public LocalizeConfig Config;
            public LocalizeConfig GetConfig() => Config;
            public void SetConfig(LocalizeConfig config) => Config = config;
        }

        [Fact]
        public void AChosenCultureIsKeptInTheStoreAndReadBackAtTheNextStart()
        {
            var store = new Store();
            var localize = new Localize();
            localize.InitAndLoadConfiguration(store);
            // Nothing has been saved yet, so there is no configuration.
            Assert.False(localize.HasConfiguration());

            // SetLocale writes through the store given at init, which is what the next Localize
            // reads.
            localize.SetLocale(new CultureInfo("de-AT"));

            var next = new Localize();
            next.InitAndLoadConfiguration(store);
            Assert.True(next.HasConfiguration());
            Assert.Equal("de-AT", next.GetCurrentCultureInfo().Name);
            Assert.Equal("de", next.GetLanguage());
            Assert.Equal("AT", next.GetCountry());
        }

        [Fact]
        public void TheAppsLocalesAreOrderedByTheUsersLanguagesMatchingCultureThenParent()
        {
            var localize = new Localize();
            localize.SetUserSupportedLanguages(new List<string> { "fr-CA", "de-AT", "it-IT" });

            // fr-CA matches exactly, de-AT matches through its parent "de", it-IT matches nothing,
            // and the app's en-US is dropped since the user doesn't speak it.
            Assert.Equal(new[] { "fr-CA", "de" }, localize.GetSupportedLocales(new List<string> { "en-US", "de", "fr-CA" }));
            // None of the user's languages: the app's own list.
            Assert.Equal(new[] { "en-US", "es" }, localize.GetSupportedLocales(new List<string> { "en-US", "es" }));
            // en-GB's parent is "en", not "en-US", so nothing matches.
            Assert.Empty(localize.CultureOrParentContainedInList(new List<string> { "en-US" }, new CultureInfo("en-GB")));
        }
    }
}
