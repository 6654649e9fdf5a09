using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class SignInTests
    {
        [Fact]
        public async Task AnOnboardedUserSignsInGetsTheirDataFromTheSyncServerAndSeesTheDashboard()
        {
            await using var app = await AppHost.Start();
            await AppHost.RegionChosen();
            var lookupId = Authority.UserLookupId("alice@example.com");
            var channel = new List<string> { lookupId };
            await ServerAccount(app, new UserLookup(lookupId, "alice") { Channels = channel },
                new IdmUser("alice") { NickName = "Alice", OnboardingCompletedOn = DateTimeOffset.Now.AddDays(-3), Channels = channel });
            IoCRegistry.Register<IBrowser>(() => new FollowingBrowser("alice@example.com"));

            AppHost.Open<AuthViewModel>(new AuthModel { IsNewUser = false, SupportedLocales = new List<string> { "en-US" } });

            await AppHost.Until(() => app.Navigations.Any(), 30);
            Assert.Equal(nameof(DashboardHomeViewModel), app.Navigations.Single().To);
            Assert.Equal("Alice", (await AppHost.Locate<LANBEREX.IDM.Mobile.Services.Users.IIdmUserProfileService>().GetUserDoc()).NickName);
        }

        /// <summary>
        /// A user who signs in on a phone after another user logged out there sees their own
        /// greeting and readings: the sync server gives a session none of another user's documents,
        /// such as the newer user lookup of the user who signed in before.
        /// </summary>
        [Fact]
        public async Task AUserSigningInAfterAnotherLoggedOutSeesTheirOwnGreetingAndReadings()
        {
            await using var app = await AppHost.Start();
            await AppHost.RegionChosen();
            foreach (var user in new[] { "bob", "alice" })
            {
                var lookupId = Authority.UserLookupId(user + "@example.com");
                var channel = new List<string> { lookupId };
                await ServerAccount(app, new UserLookup(lookupId, user) { Channels = channel },
                    new IdmUser(user) { NickName = user, OnboardingCompletedOn = DateTimeOffset.Now.AddDays(-3), Channels = channel });
            }

            async Task<DashboardHomeViewModel> SignIn(string user)
            {
                var navigations = app.Navigations.Count;
                IoCRegistry.Register<IBrowser>(() => new FollowingBrowser(user + "@example.com"));
                AppHost.Open<AuthViewModel>(new AuthModel { IsNewUser = false, SupportedLocales = new List<string> { "en-US" } });
                await AppHost.Until(() => app.Navigations.Count > navigations, 30);
                Assert.Equal(nameof(DashboardHomeViewModel), app.Navigations.Last().To);
                return AppHost.Open<DashboardHomeViewModel>();
            }

            (await SignIn("alice")).OnPageDisappearing();
            await AppHost.Locate<IPersonalDataService>().LogBloodGlucoseLevel(new BDQuantity(222, UnitOfMeasure.MilligramsPerDeciliter), DateTimeOffset.Now);
            Assert.False(await AppHost.Locate<IRepositoryService>().SyncToServer());
            // The profile service that the log out lets go looks the repository up when it is
            // finalized, which the emptied container of a later test cannot answer.
            GC.SuppressFinalize(AppHost.Locate<LANBEREX.IDM.Mobile.Services.Users.IIdmUserProfileService>());
            await AppHost.Locate<IAuthService>().Logout();

            var dashboard = await SignIn("bob");
            await AppHost.Until(() => dashboard.GreetingText == "Hi bob" && dashboard.IsDataLoadingCompleted, 20);
            Assert.Equal("-", dashboard.BGValue);
        }

        /// <summary>
        /// The nickname the sign-up's token carries is kept in the user's document, so the
        /// Dashboard greets the user by it, and so is one changed on the Profile page.
        /// </summary>
        [Fact]
        public async Task ANewUserIsGreetedByTheNicknameOfTheSignUpAndByOneChangedInTheProfile()
        {
            await using var app = await AppHost.Start();
            await AppHost.RegionChosen();
            IoCRegistry.Register<IBrowser>(() => new FollowingBrowser("bob@example.com"));

            AppHost.Open<AuthViewModel>(new AuthModel { IsNewUser = true, SupportedLocales = new List<string> { "en-US" } });

            await AppHost.Until(() => app.Navigations.Any(), 30);
            Assert.Equal(nameof(OnboardingPageViewModel), app.Navigations.Single().To);
            var profiles = AppHost.Locate<LANBEREX.IDM.Mobile.Services.Users.IIdmUserProfileService>();
            var userId = (await profiles.GetUserDoc()).Id;
            string Stored() => AppHost.Locate<IRepositoryService>().Get<IdmUser>(userId).NickName;
            await AppHost.Until(() => Stored() == "bob");
            var dashboard = AppHost.Open<DashboardHomeViewModel>();
            await AppHost.Until(() => dashboard.GreetingText == "Hi bob");
            dashboard.OnPageDisappearing();

            var profile = AppHost.Open<ProfileInfoViewModel>();
            await AppHost.Until(() => profile.NickName == "bob");
            profile.UpdateNickNameCommand.Execute("Dora");
            profile.OnPageDisappearing();
            await AppHost.Until(() => Stored() == "Dora");
            dashboard.OnNavigationStarted(null);
            dashboard.OnPageAppearing();
            await AppHost.Until(() => dashboard.GreetingText == "Hi Dora");
        }

        [Fact]
        public async Task ClosingTheSignInPageLeadsBackToTheWelcomePageWithNoSync()
        {
            await using var app = await AppHost.Start();
            await AppHost.RegionChosen();
            IoCRegistry.Register<IBrowser>(() => new FollowingBrowser(null));

            AppHost.Open<AuthViewModel>(new AuthModel { IsNewUser = false, SupportedLocales = new List<string> { "en-US" } });

            await AppHost.Until(() => app.Navigations.Any());
            Assert.Equal(nameof(WelcomePageViewModel), app.Navigations.Single().To);
            Assert.False(AppHost.Locate<LANBEREX.IDM.Mobile.Services.Docstore.IDocstoreManager>().IsLoggedIn());
        }

        /// <summary>
        /// A sync started before a region is chosen clears the session, with no sync ever started
        /// to wait for, and reports the missing region.
        /// </summary>
        [Fact]
        public async Task ASyncStartedBeforeARegionIsChosenEndsWithNoRegion()
        {
            await using var app = await AppHost.Start();

            var start = AppHost.Locate<IAuthService>().StartSync();

            Assert.Same(start, await Task.WhenAny(start, Task.Delay(10000)));
            Assert.Equal(StartSyncResult.StartSyncErrorType.NoRegion, start.Result.Error);
        }

        /// <summary>The user's account on the sync server: its documents pushed there by a store of the server's own.</summary>
        internal static async Task ServerAccount(AppHost app, params DocBaseModel[] documents)
        {
            var folder = Directory.CreateDirectory(Path.Combine(app.Folder, "sync")).FullName;
            var server = new RepositoryService();
            server.Initialize(new RepositoryInitOptions { LocalName = "server" + Guid.NewGuid().ToString("N"), ServerUrl = new Uri(folder).ToString(), EncryptionKey = "server" });
            foreach (var document in documents)
            {
                server.Save((dynamic)document);
            }

            await server.SyncToServer();
            server.DeleteLocalStore();
        }

        /// <summary>
        /// Plays the browser: names the user at authorize and follows its redirect to the app's
        /// callback; with no user it is closed by the user.
        /// </summary>
        internal class FollowingBrowser : IBrowser
        {
            readonly string user;

            public FollowingBrowser(string user)
            {
                this.user = user;
            }

            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                if (user == null)
                {
                    return new BrowserResult { ResultType = BrowserResultType.UserCancel };
                }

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
