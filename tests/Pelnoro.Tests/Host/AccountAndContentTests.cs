/*
 * Starts the local servers on a free port over a temporary sync folder and checks the JSON
 * documents in that folder. The content master and the quiz it names are present. A login
 * authorize request creates no account. A sign-up creates a lookup, a user document with the same
 * channels and the user's stats, and a second sign-up keeps the same user id. The server is
 * stopped and the folder deleted whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.Host
{
    public class AccountAndContentTests
    {
        [Fact]
        public async Task TheSyncServerHoldsTheContentAndASignUpCreatesTheUsersAccountOnce()
        {
            var sync = Directory.CreateTempSubdirectory("pelnoro-sync").FullName;
            // Port 0 lets the system pick a free port; app.Urls.Single() gives the address
            // actually bound.
            var app = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0", "--sync", sync });
            await app.StartAsync();
            try
            {
                // The content master names the onboarding quiz, which the server holds.
                var master = JsonNode.Parse(File.ReadAllText(Path.Combine(sync, "cma..US.json")));
                Assert.Equal("wrk..en-US..1IWcVSc6PDluGsT4W5rzMY", master["lut"]["1IWcVSc6PDluGsT4W5rzMY"]["docId"].GetValue<string>());
                Assert.True(File.Exists(Path.Combine(sync, "wrk..en-US..1IWcVSc6PDluGsT4W5rzMY.json")));

                // Redirects are not followed, so each authorize call is judged by its own 302
                // rather than by a request to the custom-scheme callback.
                using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                async Task Authorize(string firstScreen) => Assert.Equal(HttpStatusCode.Redirect, (await browser.GetAsync(app.Urls.Single()
                    + $"/authorize?response_type=code&client_id=pelnoro-app&redirect_uri=bdralrenorauth%3A%2F%2Fcallback&state=s&firstScreen={firstScreen}&login_hint=bob%40example.com")).StatusCode);

                // The lookup document's name is derived from the login hint through
                // Authority.UserLookupId, so whether the file exists tells whether an account was
                // created.
                var lookupFile = Path.Combine(sync, Authority.UserLookupId("bob@example.com") + ".json");
                await Authorize("login");
                Assert.False(File.Exists(lookupFile));

                await Authorize("signUp");
                var lookup = JsonNode.Parse(File.ReadAllText(lookupFile));
                var userId = lookup["idmUserId"].GetValue<string>();
                var user = JsonNode.Parse(File.ReadAllText(Path.Combine(sync, userId + ".json")));
                Assert.Equal("idmuser", user["docType"].GetValue<string>());
                Assert.Equal(lookup["channels"].ToJsonString(), user["channels"].ToJsonString());
                // The user's stats, which tell the app on its next start that the first sync was done.
                var stats = JsonNode.Parse(File.ReadAllText(Path.Combine(sync, LANBEREX.Docstore.Models.UserStats.CreateId(userId) + ".json")));
                Assert.Equal(LANBEREX.Docstore.DocBaseModel.CreateDocType<LANBEREX.Docstore.Models.UserStats>(), stats["docType"].GetValue<string>());

                // A second sign-up keeps the account.
                await Authorize("signUp");
                Assert.Equal(userId, JsonNode.Parse(File.ReadAllText(lookupFile))["idmUserId"].GetValue<string>());
            }
            finally
            {
                await app.StopAsync();
                await app.DisposeAsync();
                Directory.Delete(sync, true);
            }
        }
    }
}
