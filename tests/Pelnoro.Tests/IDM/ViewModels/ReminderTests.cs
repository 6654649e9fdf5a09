using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Model.Notifications;
using LANBEREX.IDM.Mobile.ViewModel;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class ReminderTests
    {
        [Fact]
        public async Task ADailyBloodSugarReminderIsCreatedAndScheduledForEachDayOfTheWeek()
        {
            await using var app = await AppHost.Start(new Dictionary<string, object> { ["reminders-enabled"] = true });
            await app.SignedIn();
            var created = false;
            var reminder = AppHost.Open<NewRemindersViewModel>(new EventHandler((s, e) => created = true));

            reminder.OnReminderTypeSelected.Execute(reminder.ReminderSelectionOptions.Single(o => o.Type == ReminderTypes.LogBloodSugar));
            reminder.OnDayTypeRangeSelected.Execute(reminder.DayTypeOptions.Single(o => o.Type == DayTypes.Daily));
            Assert.False(reminder.IsFormComplete);
            reminder.SetSelectedTime(new TimeSpan(8, 30, 0));
            Assert.True(reminder.IsFormComplete);
            reminder.OnCreateNewReminder.Execute(null);

            // The page goes back once the reminder is created.
            await AppHost.Until(() => created && app.Navigation.CallsTo("GoBack").Any());
            var saved = AppHost.Locate<IRemindersManager>().GetRemindersByType(ReminderTypes.LogBloodSugar).Single();
            Assert.Equal(7, saved.DayOfWeek.Count());
            var scheduled = app.Alerts.CallsTo("Notify").Select(a => (NotificationEventArgs)a[0]).ToList();
            Assert.Equal(Enum.GetValues<DayOfWeek>().OrderBy(d => d), scheduled.Select(n => n.When.DayOfWeek).OrderBy(d => d));
            Assert.All(scheduled, n => Assert.Equal(new TimeSpan(8, 30, 0), n.When.TimeOfDay));
            Assert.Single(app.Navigation.CallsTo("GoBack"));
        }
    }
}
