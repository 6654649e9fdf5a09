/*
 * Tests the data visualization view model. The first test logs readings 0, 2, 3 and 45 days back,
 * all at 08:00 local time. It checks the seven-day summary, then selects the month range holding
 * the oldest reading and checks that month's summary. The second test ships a served insulin,
 * saves a dose of it, and checks that both the dose history and the site rotation page name the
 * dose by that insulin. Count turns a summary into its number of readings, or -1 while there is
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class DataVisualizationTests
    {
        [Fact]
        public async Task ReadingsAreSummedUpAgainstTheTargetRangeForTheLastSevenDaysAndForAnEarlierMonth()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var data = AppHost.Locate<IPersonalDataService>();
            var today = new DateTimeOffset(DateTimeOffset.Now.Date.AddHours(8));
            // Days 0, 2 and 3 lie in the last seven days; day 45 always lies in an earlier
            // calendar month than the other three.
            foreach (var (daysAgo, value) in new[] { (0, 100), (2, 200), (3, 60), (45, 150) })
            {
                await data.LogBloodGlucoseLevel(new BDQuantity(value, UnitOfMeasure.MilligramsPerDeciliter), today.AddDays(-daysAgo));
            }

            var charts = AppHost.Open<DataVisualizationViewModel>();

            // The page reloads its figures as its ranges and listeners come in: the ones shown are read once.
            BloodGlucoseData shown = null;
            // The assignment inside the lambda keeps the exact summary whose count reached 3, so
            // the assertions below read that object even if the page replaces it again.
            await AppHost.Until(() => Count(shown = charts.BloodGlucoseLogData) == 3);
            // (100 + 200 + 60) / 3 = 120.
            Assert.Equal(120m, shown.Average.Value);
            // Against the target range, 60 counts as low, 100 as in range and 200 as high: one of
            // each.
            Assert.Equal((1, 1, 1), (shown.LowTotal, shown.InRangeTotal, shown.HighTotal));

            // The month ranges arrive after the page opens; more than two entries is taken as
            // their arrival.
            await AppHost.Until(() => charts.DateRanges?.Count > 2);
            var earlier = today.AddDays(-45);
            // Single requires exactly one month range for that month and year.
            charts.SelectedDateRange = charts.DateRanges.Single(r => r.SpecialDateRange == DateRange.DateRangeType.Month && r.Month == earlier.Month && r.Year == earlier.Year);
            // Only the 45-day-old reading falls in that month, so the summary counts 1.
            await AppHost.Until(() => Count(shown = charts.BloodGlucoseLogData) == 1);
            Assert.Equal(150m, shown.Average.Value);
            // An average of 150 mg/dL is classed NORMAL.
            Assert.Equal(BloodGlucoseData.BGLevelRange.NORMAL, shown.GetAverageRange());
        }

        /// <summary>A dose of an insulin that the sync server holds is named by it in the history and at its site.</summary>
        [Fact]
        public async Task ADoseOfAServedInsulinIsNamedInTheHistoryAndAtItsSite()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            await SyncContentTests.Shipped<IdmMedication>(AppHost.Locate<IRepositoryService>(), "med..en-US..insulin-long");
            var doses = AppHost.Locate<IDoseLoggingService>();
            // Single requires the shipped insulin to be the only medication listed.
            var insulin = (await doses.GetMedicationList()).Single();
            var at = DateTimeOffset.Now.AddMinutes(-5);
            var dose = await doses.SaveInjection(insulin, 4, UnitOfMeasure.InsulinUnit, at, at, InjectionSite.InjectionSites.LeftThighTopInner);

            var charts = AppHost.Open<DataVisualizationViewModel>();
            // The medications are loaded before GetDoseEventLog is called, since that call names
            // each dose by its medication.
            await charts.RefreshMedications();
            Assert.Equal("Long-acting insulin", charts.GetDoseEventLog(new List<IDoseEvent> { dose }).Single().LogType);
            Assert.Equal("Long-acting insulin", await AppHost.Open<SiteRotationViewModel>(insulin).GetMedicationName(dose.MedicationId));
        }

        /// <summary>
        /// -1 stands for "no summary yet", so a null summary never equals the awaited counts of 3
        /// or 1.
        /// </summary>
        static double Count(BloodGlucoseData bg) => bg == null ? -1 : bg.LowTotal + bg.InRangeTotal + bg.HighTotal;
    }
}
