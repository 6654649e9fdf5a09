/*
 * Tests the log-data page and the site rotation page. Insulin saves an insulin the way the sync
 * server would deliver it. LogDataWithAddedInsulin adds an insulin to the user's list by answering
 * the add button's list modal with the matching item. The tests log a reading and a dose together,
 * and check that empty and zero readings are skipped while 900 is stored as 600. They also turn
 * steps on and log a count, toggle an insulin out of the user's list and back in, and check that
 * two saves in a row on the site rotation page close it only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Hl7.Fhir.Model;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class LogDataTests
    {
        [Fact]
        public async Task ABloodGlucoseValueAndADoseOfAnAddedInsulinAreLogged()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            // The insulin is saved before the page opens, so the add list can offer it.
            var insulin = await Insulin("Humalog");
            var logData = await LogDataWithAddedInsulin(app, "Humalog");
            var at = DateTimeOffset.Now.AddMinutes(-5);

            // One tap logs both entries; the insulin entry refers to the medication by Id and
            // gives a fractional dose as text.
            await AppHost.Tap(logData.LogDataCommand, new List<DataLogProperties>
            {
                new DataLogProperties { Type = LogDataType.BLOOD_GLUCOSE, Value = "123", DateTime = at },
                new DataLogProperties { Type = LogDataType.INSULIN, Id = insulin.Id, Value = "4.5", DateTime = at }
            });

            var doses = AppHost.Locate<IDoseLoggingService>();
            // Logging finishes after Tap returns, so the history is polled; .Result blocks inside
            // the polling lambda until each query completes.
            await AppHost.Until(() => doses.GetDoseHistory(at.AddHours(-1), at.AddHours(1)).Result.Any());
            var dose = (await doses.GetDoseHistory(at.AddHours(-1), at.AddHours(1))).Single();
            Assert.Equal(4.5m, dose.Dosage.Value);
            Assert.Equal(insulin.Id, dose.MedicationId);
            var bg = await AppHost.Locate<IBGEventDataService>().GetLastAsync(true);
            // Converting to mg/dL makes the comparison hold in whatever unit the reading was
            // stored.
            Assert.Equal(123m, bg.Quantity.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value);
        }

        [Fact]
        public async Task EmptyAndZeroValuesAreNotLoggedAndAReadingAboveTheInputRangeIsKeptAtItsTop()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var logData = AppHost.Open<LogDataViewModel>();
            // TrySetResult keeps only the first message and ignores any later ones.
            var logged = new TaskCompletionSource<LogDataChangedMessage>();
            // The listener is registered before the tap so the message cannot be missed.
            AppHost.Locate<IMessageQueue>().Register<LogDataChangedMessage>(this, m => logged.TrySetResult(m));
            var at = DateTimeOffset.Now.AddMinutes(-5);

            await AppHost.Tap(logData.LogDataCommand, new List<DataLogProperties>
            {
                new DataLogProperties { Type = LogDataType.BLOOD_GLUCOSE, Value = "", DateTime = at.AddMinutes(-2) },
                new DataLogProperties { Type = LogDataType.BLOOD_GLUCOSE, Value = "0", DateTime = at.AddMinutes(-1) },
                new DataLogProperties { Type = LogDataType.BLOOD_GLUCOSE, Value = "900", DateTime = at }
            });

            // WaitAsync throws, failing the test, if no LogDataChangedMessage arrives within 10
            // seconds.
            await logged.Task.WaitAsync(TimeSpan.FromSeconds(10));
            var readings = (await AppHost.Locate<IBGEventDataService>().GetAsync(at.AddHours(-1), at.AddHours(1), null)).ToList();
            // Single shows that the "" and "0" entries were not stored; 900, above the input
            // range, is stored as 600.
            Assert.Equal(600m, readings.Single().Quantity.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value);
        }

        [Fact]
        public async Task StepsTurnedOnInTheCustomizeListAreLogged()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var logData = AppHost.Open<LogDataViewModel>();
            // The customize list is filled explicitly before LogList is searched for "Steps".
            await logData.GetCustomizeMedicationList();
            var steps = logData.LogList.Single(l => l.Name == "Steps");
            Assert.False(logData.AreStepsEnabled);

            // Tapping the customize command with the Steps item turns steps on.
            await AppHost.Tap(logData.CustomizeMedicationCommand, steps);
            Assert.True(logData.AreStepsEnabled);
            var at = DateTimeOffset.Now.AddMinutes(-5);
            await AppHost.Tap(logData.LogDataCommand, new List<DataLogProperties> { new DataLogProperties { Type = LogDataType.STEPS, Value = "4200", DateTime = at } });

            // The day's count, stamped at the start of the day.
            var entries = await AppHost.Locate<IActivityService>().GetStepsCountEntries(at.AddDays(-1), at.AddDays(1));
            Assert.Equal(4200, entries.Single().StepCount);
        }

        [Fact]
        public async Task AnInsulinRemovedInTheCustomizeListAndAddedBackIsKept()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var insulin = await Insulin("Humalog");
            var logData = await LogDataWithAddedInsulin(app, "Humalog");
            await logData.GetCustomizeMedicationList();
            // The same item is tapped twice below: the first tap removes the insulin from the
            // user's list, the second adds it back.
            var humalog = logData.LogList.Single(l => l.Name == "Humalog");

            await AppHost.Tap(logData.CustomizeMedicationCommand, humalog);
            Assert.Empty(logData.UserInsulinList);
            await AppHost.Tap(logData.CustomizeMedicationCommand, humalog);
            // The insulin added back keeps the Id of the saved medication.
            Assert.Equal(insulin.Id, logData.UserInsulinList.Single().Id);
        }

        [Fact]
        public async Task ADoseWithoutASiteThatIsSavedTwiceInARowIsLoggedOnce()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            // The page is opened with a saved insulin and no injection site chosen.
            var siteRotation = AppHost.Open<SiteRotationViewModel>(await Insulin("Humalog"));
            siteRotation.Value = "4";
            // Past the pause in which the page ignores a save after it opened.
            await Task.Delay(300);

            // The two saves run back to back with nothing awaited between them.
            siteRotation.SaveCommand.Execute(null);
            siteRotation.SaveCommand.Execute(null);
            // Each save that goes through stores the dose and closes the page.
            Assert.Single(app.Navigation.CallsTo("GoBackModal"));
        }

        /// <summary>The log page, with the insulin that the user picks from the list the add button offers.</summary>
        static async Task<LogDataViewModel> LogDataWithAddedInsulin(AppHost app, string name)
        {
            var logData = AppHost.Open<LogDataViewModel>();
            // The handler gets the ListModalVmParameter as its first argument and answers Positive
            // with only the items whose Text equals name, as a user picking that insulin would.
            app.Navigation.Handlers["NavigateToModalForResult"] = a => System.Threading.Tasks.Task.FromResult(new ModalResultMessage(
                ModalResultMessage.ModalResultStatus.Positive, ((ListModalViewModel.ListModalVmParameter)a[0]).ListItems.Where(i => i.Text == name).ToList()));
            await AppHost.Tap(logData.ShowAddMedicationCommand);
            // The user's insulin list fills after the tap, so the helper waits for its single
            // entry.
            await AppHost.Until(() => logData.UserInsulinList?.Count == 1);
            return logData;
        }

        /// <summary>An insulin of the medication list that the sync server delivers.</summary>
        static async Task<IdmMedication> Insulin(string name)
        {
            // A fresh id formatted with "N" (32 hex digits, no dashes) keeps each call's insulin
            // distinct.
            var medication = new IdmMedication(new Medication { Id = Guid.NewGuid().ToString("N"), Code = new CodeableConcept { Text = name } });
            await AppHost.Locate<IRepositoryService>().SaveAsync(medication);
            return medication;
        }
    }
}
