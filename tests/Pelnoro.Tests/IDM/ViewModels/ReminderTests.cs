/*
 * Drives the whole app's pages through AppStart. NewReminderPage signs in, opens the reminders
 * page through its app link, taps the new-reminder button, and returns once the new-reminder page
 * is current. Each test fills in the form on the main loop and taps create. It then waits for the
 * list page to show a reminder name, and checks the saved reminder through the reminders manager
 * and the list's labels. All flattens an element and its logical children so that labels can be
 * searched by AutomationId and text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Model.Notifications;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Pages;
using Pelnoro.Tests.App.Pages;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class ReminderTests
    {
        /// <summary>
        /// The reminders page opened by its app link (its reminders manager made on the main
        /// loop), then a new reminder set on its new-reminder page.
        /// </summary>
        static async Task<AppStart> NewReminderPage()
        {
            var start = await AppStart.Run();
            // Sign-in starts from the welcome page, so that page is awaited first.
            await AppStart.Until(() => start.CurrentPage is WelcomePage, 30);
            await start.SignIn();
            // Page and control calls go through MainLoop.Run so that they run on the main loop.
            await MainLoop.Run(() => start.App.SendOnAppLinkRequestReceived(new Uri("bdralrenor://v0001/reminders")));
            await AppStart.Until(() => start.CurrentPage is NotificationsRemindersPage);
            // The button is found by its name and clicked as a user would.
            await MainLoop.Run(() => start.Find<Button>("NewReminderButton").SendClicked());
            await AppStart.Until(() => start.CurrentPage is NewRemindersPage);
            return start;
        }

        [Fact]
        public async Task ADailyBloodSugarReminderSetFromTheRemindersPageIsSavedListedAndScheduledForEachDay()
        {
            await using var start = await NewReminderPage();

            await MainLoop.Run(() =>
            {
                // The current page's BindingContext is its view model, read here on the main loop.
                var reminder = (NewRemindersViewModel)start.CurrentPage.BindingContext;
                reminder.OnReminderTypeSelected.Execute(reminder.ReminderSelectionOptions.Single(o => o.Type == ReminderTypes.LogBloodSugar));
                reminder.OnDayTypeRangeSelected.Execute(reminder.DayTypeOptions.Single(o => o.Type == DayTypes.Daily));
                // With a type and days chosen but no time, the form is incomplete; setting the
                // time completes it.
                Assert.False(reminder.IsFormComplete);
                reminder.SetSelectedTime(new TimeSpan(8, 30, 0));
                Assert.True(reminder.IsFormComplete);
                start.Find<Button>("CreateReminderButton").SendClicked();
            });

            // The page goes back to the list once the reminder is created, and the list shows it.
            await AppStart.Until(() => start.CurrentPage is NotificationsRemindersPage && start.Find<Label>("ReminderName") != null);
            // Single requires exactly one blood sugar reminder to have been saved.
            var saved = IoCRegistry.Locate<IRemindersManager>().GetRemindersByType(ReminderTypes.LogBloodSugar).Single();
            // Daily means all seven weekdays; both sides are sorted, so the order they are stored
            // in does not matter.
            Assert.Equal(Enum.GetValues<DayOfWeek>().OrderBy(d => d), saved.DayOfWeek.OrderBy(d => d));
            Assert.Equal(new[] { new TimeSpan(8, 30, 0) }, saved.TimesOfDay);
            // One notification per day at the single time: 7 days × 1 time = 7 ids.
            Assert.Equal(7, saved.NotificationIds.Count());
            // The list's label text is read on the main loop and must equal the reminder's type
            // string.
            Assert.Equal(saved.ReminderTypeString, await AppStart.OnMainLoop(() => start.Find<Label>("ReminderName").Text));
        }

        /// <summary>
        /// Custom days: the page shows the weekdays once Custom is chosen, and two tapped there
        /// are the reminder's days, which the list shows with its time.
        /// </summary>
        [Fact]
        public async Task ACustomReminderForTwoWeekdaysTappedOnThePageIsSavedForThoseDays()
        {
            await using var start = await NewReminderPage();
            // The view model is fetched once on the main loop and reused by both later blocks.
            var reminder = await AppStart.OnMainLoop(() => (NewRemindersViewModel)start.CurrentPage.BindingContext);
            await MainLoop.Run(() =>
            {
                reminder.OnReminderTypeSelected.Execute(reminder.ReminderSelectionOptions.Single(o => o.Type == ReminderTypes.LogBloodSugar));
                reminder.OnDayTypeRangeSelected.Execute(reminder.DayTypeOptions.Single(o => o.Type == DayTypes.Custom));
            });

            // The weekday labels are searched in a second main-loop run, after the run that chose
            // Custom.
            await MainLoop.Run(() =>
            {
                foreach (var name in new[] { "Monday", "Thursday" })
                {
                    // Single requires exactly one day label with that AutomationId and text.
                    var day = All(start.CurrentPage).OfType<Label>().Single(l => l.AutomationId == "ReminderDayOption" && l.Text == name);
                    // Shown must report the label as visible; the failure message names the day.
                    Assert.True(AppStart.Shown(day), day.Text + " is not shown");
                    var row = (View)day.Parent;
                    // The tap recognizer sits on the label's parent row, so the row is tapped;
                    // Single requires exactly one such recognizer.
                    row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row);
                }
                reminder.SetSelectedTime(new TimeSpan(8, 30, 0));
                start.Find<Button>("CreateReminderButton").SendClicked();
            });

            await AppStart.Until(() => start.CurrentPage is NotificationsRemindersPage && start.Find<Label>("ReminderName") != null);
            var saved = IoCRegistry.Locate<IRemindersManager>().GetRemindersByType(ReminderTypes.LogBloodSugar).Single();
            // Only the two tapped days are saved, compared in sorted order.
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Thursday }, saved.DayOfWeek.OrderBy(d => d));
            // Its row in the list tells its days and time under its name.
            Assert.Equal(("Monday, Thursday", "08:30"), await AppStart.OnMainLoop(() => (start.Find<Label>("ReminderDays").Text, start.Find<Label>("ReminderTimes").Text)));
        }

        /// <summary>
        /// Yields the element first, then each logical child's subtree in turn (depth first, parent
        /// before children).
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
    }
}
