/*
 * Tests deleting logged entries through the edit-log view model. A glucose reading and an insulin
 * dose are saved one hour back. Each is opened in its own EditLogViewModel with a parameter
 * dictionary, and its delete command is run. The test waits for two recorded CloseAllModalPages
 * calls, then checks that neither the reading nor the dose remains in a two-minute window around
 * their time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.ViewModel;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class EditLogTests
    {
        [Fact]
        public async Task ALoggedReadingAndALoggedDoseAreDeletedFromTheirLogs()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var at = DateTimeOffset.Now.AddHours(-1);
            var readings = AppHost.Locate<IBGEventDataService>();
            await AppHost.Locate<IPersonalDataService>().LogBloodGlucoseLevel(new BDQuantity(111, UnitOfMeasure.MilligramsPerDeciliter), at);
            var doses = AppHost.Locate<IDoseLoggingService>();
            var dose = await doses.SaveInjection(new IdmMedication("med1"), 3, UnitOfMeasure.InsulinUnit, at, at, InjectionSite.InjectionSites.Unspecified);
            // The stored reading is read back because the edit page is given the entry object
            // itself, not only its value.
            var reading = (await readings.GetAsync(at.AddMinutes(-1), at.AddMinutes(1), null)).Single();

            // The keys are spelled as the view model reads them, "MedicatioName" included.
            var editReading = AppHost.Open<EditLogViewModel>(new Dictionary<string, object>
            {
                { "Time", at }, { "Dosage", "111" }, { "MedicatioName", AppResources.LogDataBloodSugar }, { "BloodGlucoseLogEntry", reading }
            });
            // Units follows the entry given: mg/dL for a reading, the insulin unit text for a
            // dose.
            Assert.Equal("mg/dL", editReading.Units);
            editReading.DeleteLogCommand.Execute(null);
            var editDose = AppHost.Open<EditLogViewModel>(new Dictionary<string, object>
            {
                { "Time", at }, { "Dosage", "3" }, { "MedicatioName", "Humalog" }, { "DoseEvent", dose }
            });
            Assert.Equal(AppResources.LogDataInsulinUnit, editDose.Units);
            editDose.DeleteLogCommand.Execute(null);

            // Each deletion ends with one CloseAllModalPages call, so two calls mean that both
            // deletions have finished.
            await AppHost.Until(() => app.Navigation.CallsTo("CloseAllModalPages").Count() == 2);
            // The window of one minute either side of `at` holds only the entries saved above.
            Assert.Empty(await readings.GetAsync(at.AddMinutes(-1), at.AddMinutes(1), null));
            Assert.Empty(await doses.GetDoseHistory(at.AddMinutes(-1), at.AddMinutes(1)));
        }
    }
}
