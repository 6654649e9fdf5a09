/*
 * Runs end-to-end navigation tests on the full app started by AppStart.Run. Each test waits up to
 * 30 s for the WelcomePage, then signs a user in with SignIn. It then drives the app on the main
 * loop and polls with AppStart.Until, which throws on timeout. The tests cover each registered
 * view model's page binding, an app link, expanding a goal's history, starting and ending a goal
 * from the Goals tab, and the meter pairing popup. Because of await using, each start is disposed
 * even when a test fails: its local store is deleted, the container is reset, the servers are
 * stopped and its folder is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Pelnoro.Pages;
using Pelnoro.Services;
using Pelnoro.Tests.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Pages
{
    /// <summary>
    /// Tests in this collection run one at a time, since each one replaces the process-wide
    /// container and the app instance.
    /// </summary>
    [Collection("View models")]
    public class AppNavigationTests
    {
        /// <summary>
        /// Each page is made as the navigation service makes it, from the map that App gave it.
        /// </summary>
        [Fact]
        public async Task EveryViewModelTheAppRegistersOpensItsPageOnIt()
        {
            await using var start = await AppStart.Run();
            // The splash ends first: its navigation would otherwise land in the next test's app.
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // Reads the navigation service's private _appPages map by reflection. Its keys are
            // compared below with the view model's full type name, and its values are page types.
            var pages = await AppStart.OnMainLoop(() => (Dictionary<string, Type>)typeof(BDNavigationService)
                .GetField("_appPages", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(IoCRegistry.Locate<IBDNavigationService>()));
            // Checking for one known page ensures the map is filled, so an empty map cannot pass
            // the loop trivially.
            Assert.Contains(typeof(ProgramTopicHomepage), pages.Values);
            // Failures are collected instead of asserted one at a time, so a single run reports
            // every page that is wrong.
            var failures = new List<string>();
            foreach (var page in pages)
            {
                try
                {
                    // Pages are created on the main loop; the view model a page sets as its
                    // BindingContext in its constructor is the one compared with the key.
                    var context = await AppStart.OnMainLoop(() => ((Page)Activator.CreateInstance(page.Value)).BindingContext);
                    // A null BindingContext turns into a null name, which never equals the key, so
                    // the failure line shows an empty type.
                    if (context?.GetType().ToString() != page.Key)
                    {
                        failures.Add($"{page.Key}: {context?.GetType()}");
                    }
                }
                catch (Exception e)
                {
                    // Activator.CreateInstance wraps constructor exceptions in
                    // TargetInvocationException, so the inner exception is reported, and only the
                    // first line of its text is kept.
                    failures.Add($"{page.Key}: {(e.InnerException ?? e).ToString().Split('\n').First()}");
                }
            }
            // The assertion message lists every failure, one per line.
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }

        [Fact]
        public async Task AnAppLinkOpensThePageItsPathNames()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // The app link is delivered as the platform would hand it over; navigation runs
            // asynchronously, so the next line waits for the page.
            await MainLoop.Run(() => start.App.SendOnAppLinkRequestReceived(new Uri("bdralrenor://v0001/profile")));
            await AppStart.Until(() => start.CurrentPage is ProfileInfoPage);
        }

        [Fact]
        public async Task TappingAGoalInTheHistoryShowsItsDays()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // The first day has one completion and the second has none.
            var days = new List<GoalHistoryItem> { new GoalHistoryItem { Title = "March 3", CompletedCount = 1 }, new GoalHistoryItem { Title = "March 4" } };
            var history = new List<GoalHistoryHeader> { new GoalHistoryHeader { Title = "Check your glucose", HistoryItems = days } };

            // The history list is passed as the navigation parameter of GoalHistoryViewModel.
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<GoalHistoryViewModel>(history));
            await AppStart.Until(() => start.CurrentPage is GoalHistoryPage);
            var list = await AppStart.OnMainLoop(() => start.Find<ListView>("GoalHistoryListView"));
            // Before the tap the list holds one row, the goal's header.
            await AppStart.Until(() => ((IList)list.ItemsSource).Count == 1);
            await MainLoop.Run(() => list.NotifyRowTapped(0, null));
            // Tapping the header expands it to three rows: the header followed by its two days.
            await AppStart.Until(() => ((IList)list.ItemsSource).Count == 3);
            // The second day at index 2 shows the days are added in order and are the same
            // instances that were passed in.
            Assert.Same(days[1], ((IList)list.ItemsSource)[2]);
        }

        /// <summary>
        /// A goal of the content the sync server holds, chosen after the assessment: once started,
        /// the Goals tab leaves its spinner for the goal, today's row and its history; changed
        /// there (and confirmed), it ends and the tab offers the goals again.
        /// </summary>
        [Fact]
        public async Task AGoalStartedFromTheGoalsTabShowsThereWithItsDayUntilChanged()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            await MainLoop.Run(async () =>
            {
                var repo = IoCRegistry.Locate<IRepositoryService>();
                // One sync pulls the server's content into the local store before the goals are
                // read.
                await repo.SyncOnce();
                // The assessment's answers: healthier food, and the assessment done.
                var user = await IoCRegistry.Locate<IIdmUserProfileService>().GetUserDoc();
                user.AddTag(new IdmUser.Tag("plan", "goal_food"));
                user.AddTag(new IdmUser.Tag("goal", "goal_assess_complete"));
                await repo.SaveAsync(user);
                // The user document is saved before navigating, so the Goals tab reads the new
                // tags when it loads.
                IoCRegistry.Locate<IBDNavigationService>().NavigateTo<GoalsHomeViewModel>(null);
            });
            // Waiting for the available list to be visible, and not just for the page, gets past
            // the tab's spinner.
            await AppStart.Until(() => start.CurrentPage is GoalsHome && start.Find<ListView>("AvailableGoalsListView").IsVisible);
            var available = await AppStart.OnMainLoop(() => start.Find<ListView>("AvailableGoalsListView"));
            // These answers lead to exactly one offered goal.
            await AppStart.Until(() => ((IList)available.ItemsSource).Count == 1);
            await MainLoop.Run(() => available.NotifyRowTapped(0, null));
            await AppStart.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is GoalInfoPopup);
            // Running the popup's GoalSelectedCommand starts the goal, as its button would.
            await MainLoop.Run(() => ((GoalInfoViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext).GoalSelectedCommand.Execute(null));

            // Starting the goal and reloading the tab can take longer, so the wait is 20 s.
            await AppStart.Until(() => start.CurrentPage is GoalsHome && start.Find<ListView>("GoalsListView").IsVisible, 20);
            var goal = await AppStart.OnMainLoop(() => start.Find<ListView>("GoalsListView"));
            await AppStart.Until(() => ((IList)goal.ItemsSource).Count == 5);
            var rows = await AppStart.OnMainLoop(() => goal.TemplatedItems.Select(cell => cell.GetType().Name).ToList());
            // The rows must appear in this order: the goal, today's row, the action button, a
            // header and the history.
            Assert.Equal(new[] { "GoalsTopViewCell", "MinimizedHistoryViewCell", "ActionButtonCell", "HeaderViewCell", "GoalHistoryCategoryCell" }, rows);

            // The list's footer button changes the goal, and the change asks for confirmation in
            // an Android alert dialog.
            await MainLoop.Run(() => ((Button)goal.FooterElement).SendClicked());
            await AppStart.Until(() => Android.App.AlertDialog.Showing.Any());
            // Dialog buttons that are absent come back as null; Single requires exactly one button
            // labelled "Yes", which is then clicked.
            await MainLoop.Run(() => new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }
                .Select(b => Android.App.AlertDialog.Showing.Last().GetButton((int)b)).Single(b => b?.Text == "Yes").PerformClick());
            // Once the goal has ended, the tab offers the available goals again.
            await AppStart.Until(() => start.CurrentPage is GoalsHome && start.Find<ListView>("AvailableGoalsListView").IsVisible, 20);
        }

        [Fact]
        public async Task BluetoothTurnedOffWhileTheMeterIsSearchedForShowsTryAgain()
        {
            await using var start = await AppStart.Run();
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            await MainLoop.Run(() => IoCRegistry.Locate<IBDNavigationService>().NavigateTo<ConnectBGDeviceViewModel>());
            ConnectBGDevicePage connect = null;
            // The assignment inside the condition keeps the popup once it is on top of the popup
            // stack.
            await AppStart.Until(() => (connect = PopupNavigation.Instance.PopupStack.LastOrDefault() as ConnectBGDevicePage) != null);
            var action = connect.FindByName<Button>("pairingActionBtn");

            // The tutorial state is set directly. While searching, the action button is hidden, so
            // it becoming visible later shows the Bluetooth-off state caused it.
            await MainLoop.Run(() => connect.ViewModel.TutorialState = ConnectBGTutorialState.Searching);
            await AppStart.Until(() => !action.IsVisible);
            await MainLoop.Run(() => connect.ViewModel.TutorialState = ConnectBGTutorialState.BluetoothOffView);
            await AppStart.Until(() => action.IsVisible && action.Text == AppResources.ConnectBGDeviceTryAgain, 5);
            // All popups are closed without animation, so the pairing popup does not stay open
            // while the start is disposed.
            await MainLoop.Run(() => PopupNavigation.Instance.PopAllAsync(false));
        }
    }
}
