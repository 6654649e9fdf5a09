/*
 * Starts the servers program on a local port, copies the shipped feature-flag file with its
 * address rewritten to that port, and points the static LdClient.FlagsFile at the copy. Login then
 * runs against that authority, with a browser class that sends the authorize request itself. The
 * test checks the returned token's user, session, flags and locale, and the finally block stops
 * the app and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Services.Auth;
using LaunchDarkly.Sdk.Client;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.Servers
{
    /// <summary>
    /// The test sets the static LdClient.FlagsFile, so it shares a collection with other LdClient
    /// tests, and xUnit runs tests in one collection one at a time.
    /// </summary>
    [Collection("LdClient")]
    public class SignInTests
    {
        [Fact]
        public async Task LoginAgainstTheAuthorityGivesTheNamedUserTokensWithASyncSession()
        {
            var app = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            var flagsFile = Path.GetTempFileName();
            var flags = new FeatureFlagService();
            try
            {
                // The shipped flags file, pointed at this run's port.
                File.WriteAllText(flagsFile, File.ReadAllText(ShippedFlagsFile()).Replace("http://127.0.0.1:5080", app.Urls.Single()));
                LdClient.FlagsFile = flagsFile;
                flags.Identify(null, "key", "US");

                var token = await new AuthenticationService("authToken").Login(
                    new FollowingBrowser("alice@example.com"), flags,
                    new Dictionary<string, string> { { "languageCode", "en-US" }, { "firstScreen", "login" } },
                    new List<string> { "openid", "profile", "email", "offline_access" });

                Assert.False(token.IsError, token.ErrorMessage);
                Assert.Equal(Authority.UserLookupId("alice@example.com"), token.SessionCookie.UserLookupId);
                Assert.True(AuthToken.IsSessionCookieValid(token, DateTimeOffset.UtcNow));
                Assert.True(AuthToken.IsAccessTokenValid(token, DateTimeOffset.UtcNow));
                Assert.True(token.IsEmailVerified);
                Assert.True(token.IsRememberMeEnabled);
                Assert.Equal("en-US", token.Auth0UserMetaLocale);
                Assert.NotNull(token.RefreshToken);
            }
            finally
            {
                // Instance can be null if Identify failed before creating a client.
                flags.Instance?.Dispose();
                File.Delete(flagsFile);
                await app.StopAsync();
                await app.DisposeAsync();
            }
        }

        static string ShippedFlagsFile()
        {
            var folder = AppContext.BaseDirectory;
            // Walks up from the test output folder, one parent per pass, until
            // stubs/Servers/flags.json exists below it.
            while (!File.Exists(Path.Combine(folder, "stubs", "Servers", "flags.json")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }

            return Path.Combine(folder, "stubs", "Servers", "flags.json");
        }

        /// <summary>Plays the browser: names the user at authorize and follows its redirect to the app's callback.</summary>
        class FollowingBrowser : IBrowser
        {
            readonly string user;

            public FollowingBrowser(string user)
            {
                this.user = user;
            }

            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                // Redirects are off so the authority's first Location header is returned as the
                // callback, not followed.
                using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                var response = await http.GetAsync(options.StartUrl + "&login_hint=" + Uri.EscapeDataString(user), cancellationToken);
                var callback = response.Headers.Location?.OriginalString;
                return new BrowserResult
                {
                    ResultType = callback?.StartsWith(options.EndUrl) == true ? BrowserResultType.Success : BrowserResultType.UnknownError,
                    Response = callback
                };
            }
        }
    }
}
