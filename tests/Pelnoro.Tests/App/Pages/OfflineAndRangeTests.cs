/*
 * Starts the app, waits for the welcome page, signs in, and then drives real pages on the main
 * loop. The first test turns Wi-Fi off through the Android connectivity service and waits for the
 * dashboard's no-connection label. The range tests build range view cells and type bounds into
 * their entries. A range saved in one view shows in the next view opened, and a range made invalid
 * after a save makes SaveRange return false.
 */
using System.Threading.Tasks;
using Android.Content;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Pages;
using Pelnoro.Pages.Templates;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;
using ConnectivityManager = Android.Net.ConnectivityManager;

namespace Pelnoro.Tests.App.Pages
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these app-starting tests never
    /// overlap with others in "View models".
    /// </summary>
    [Collection("View models")]
    public class OfflineAndRangeTests
    {
        [Fact]
        public async Task WithTheNetworkOffThePageShowsTheNoConnectionBanner()
        {
            await using var start = await AppStart.Run();
            // Sign-in needs the welcome page to be current, so the test waits for it first, with
            // an explicit limit of 30.
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // Navigation goes through the main loop, where UI calls have to run.
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<DashboardHomeViewModel>(null));
            await AppStart.Until(() => start.CurrentPage is DashboardHome);
            var network = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            // The try/finally pairs turning Wi-Fi off with turning it back on.
            try
            {
                network.WifiConnected = false;
                // Waits until the label both exists and is shown before its text is read.
                await AppStart.Until(() => start.Find<Label>("NoInternetMessage") is Label message && AppStart.Shown(message));
                Assert.Equal("No connection", await AppStart.OnMainLoop(() => start.Find<Label>("NoInternetMessage").Text));
            }
            finally
            {
                // Restores Wi-Fi even when an assertion fails, so later tests in the run are not
                // left offline.
                network.WifiConnected = true;
            }
        }

        /// <summary>
        /// Every range view shares one view model: the profile's range, saved in one, shows in the
        /// next one opened.
        /// </summary>
        [Fact]
        public async Task TheProfilesTargetRangeOpensWithTheRangeSavedBefore()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // Each call builds a new cell and so a new range view, which is how "the next one
            // opened" is made.
            static Task<BGRangeView> Opened() => AppStart.OnMainLoop(() => new ProfileInfoBGRangeViewCell().FindByName<BGRangeView>("viewBGRange"));
            static (string, string) Entered(BGRangeView range) => (range.FindByName<Entry>("entryRangeMin").Text, range.FindByName<Entry>("entryRangeMax").Text);

            var first = await Opened();
            // Before any save, the entries hold the starting range of 80 and 180.
            await AppStart.Until(() => Entered(first) == ("80", "180"));
            await MainLoop.Run(() =>
            {
                first.FindByName<Entry>("entryRangeMin").Text = "70";
                first.FindByName<Entry>("entryRangeMax").Text = "200";
                // 70 below 200 is a valid range, so SaveRange reports it saved.
                Assert.True(first.SaveRange());
            });
            // Waits until the shared view model holds the new high before the second view is
            // opened.
            await AppStart.Until(() => first.ViewModel.BgRangeHighText == "200");

            var next = await Opened();
            // The new view reads its entries from the same view model, so it opens with 70 and 200
            // rather than 80 and 180.
            await AppStart.Until(() => Entered(next) == ("70", "200"));
        }

        /// <summary>
        /// A range saved, then changed to one whose high is below its low, is not reported saved.
        /// </summary>
        [Fact]
        public async Task ARangeMadeInvalidAfterASaveIsNotReportedSaved()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            var range = await AppStart.OnMainLoop(() => new ProfileInfoBGRangeViewCell().FindByName<BGRangeView>("viewBGRange"));
            // The entries are filled asynchronously, so the test waits for the high of 180 before
            // saving.
            await AppStart.Until(() => range.FindByName<Entry>("entryRangeMax").Text == "180");

            await MainLoop.Run(() =>
            {
                Assert.True(range.SaveRange());
                // A high of 60 with the low still at 80 puts the high below the low.
                range.FindByName<Entry>("entryRangeMax").Text = "60";
                // The earlier successful save does not carry over: this range is checked again and
                // refused.
                Assert.False(range.SaveRange());
            });
        }
    }
}
