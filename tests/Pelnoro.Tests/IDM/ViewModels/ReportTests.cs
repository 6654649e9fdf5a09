/*
 * Checks the patient data report flow inside the app host. A signed-in user logs glucose readings
 * and one insulin dose, and a one-week report is generated in CSV format. The readings are then
 * written as CSV through the app's column map, and the result is shown, saved to the repository
 * and reopened from the saved document. A second test checks the date rules of the format view
 * model on its own, without the app host.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class ReportTests
    {
        [Fact]
        public async Task AReportOfTheChosenDaysIsProducedAsCsvShownAndSaved()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn("Ann");
            var data = AppHost.Locate<IPersonalDataService>();
            // Today is local midnight, so the readings fall at 9 o'clock on days 3, 1 and 20 back.
            // A range from today-7 to today leaves out the 250 reading and keeps 90 and 130.
            var today = DateTime.Today;
            foreach (var (daysAgo, value) in new[] { (3, 130), (1, 90), (20, 250) })
            {
                await data.LogBloodGlucoseLevel(new BDQuantity(value, UnitOfMeasure.MilligramsPerDeciliter), new DateTimeOffset(today.AddDays(-daysAgo).AddHours(9)));
            }

            // A dose today, after the To day's midnight: the report covers all of that day.
            await SyncContentTests.Shipped<IdmMedication>(AppHost.Locate<IRepositoryService>(), "med..en-US..insulin-long");
            var doses = AppHost.Locate<IDoseLoggingService>();
            await doses.SaveInjection((await doses.GetMedicationList()).Single(), 4, UnitOfMeasure.InsulinUnit, DateTimeOffset.Now, DateTimeOffset.Now, InjectionSite.InjectionSites.LeftThighTopInner);

            // The From and To days are the view model's parameter. The label assertion that
            // follows confirms that option index 1 is CSV.
            var format = AppHost.Open<PdrFormatViewModel>(new[] { today.AddDays(-7), today });
            Assert.Equal(new[] { "PDF", "CSV" }, format.FormatOptions.Select(f => f.Label));
            format.UpdateFormatCommand.Execute(format.FormatOptions[1]);
            Assert.True(format.CanGenerate);
            var report = await format.GeneratePatientReportData();

            Assert.Equal("Ann", report.UserName);
            // A day without readings may carry a null list, so it counts as empty instead of
            // failing the SelectMany.
            var readings = report.BGHistoryData.SelectMany(d => d.BloodGlucoseLoggingEntries ?? new List<BloodGlucoseLogEntry>()).ToList();
            Assert.Equal(new[] { 90m, 130m }, readings.Select(r => r.Quantity.Value).OrderBy(v => v));
            // 110 is (90 + 130) / 2; the 250 reading from 20 days back lies outside the week.
            Assert.Equal(110m, report.BloodGlucoseData.Average.Value);
            // The single dose was logged now, later than the To day's midnight, and it still
            // counts.
            Assert.Single(report.InsulinHistoryData);

            // The report page writes the readings as CSV rows under the app's column names.
            var csv = new MemoryStream();
            // Leaving the using block disposes the writers, which flushes the rows into the
            // stream. leaveOpen on the StreamWriter keeps the MemoryStream open so the view model
            // can still read it.
            using (var writer = new CsvWriter(new StreamWriter(csv, leaveOpen: true), CultureInfo.GetCultureInfo("en-US")))
            {
                writer.Configuration.RegisterClassMap<PdrCsvColumnLayoutMap>();
                writer.WriteRecords(readings.Select(r => new PdrCsvColumnLayout { Date = r.DateTime.ToString("d"), Time = r.DateTime.ToString("t"), BloodGlucoseMeasurement = r.Quantity.Value.ToString() }));
            }

            // The report is opened from the CSV stream, and it should yield one row per reading
            // written, so two.
            var shown = AppHost.Open<DataReportViewModel>(new NewReportData { Stream = csv, DisplayName = "My report", ReportType = PatientDataReport.PatientDataReportType.PersonalDataReportCsv });
            Assert.Equal(2, shown.DataReport.Count);
            shown.SaveReportCommand.Execute(null);
            // Saving completes asynchronously, so the test polls IsSaved.
            await AppHost.Until(() => shown.IsSaved);

            // Single also asserts that exactly one report document was stored.
            var saved = AppHost.Locate<IRepositoryService>().GetAllDocumentsOfType<PatientDataReport>().Single();
            Assert.Equal(("My report", PatientDataReport.PatientDataReportType.PersonalDataReportCsv), (saved.DisplayName, saved.ReportType));
            // This view model is opened from the saved document, not the stream, and its rows must
            // match the shown ones.
            var reopened = AppHost.Open<DataReportViewModel>(saved);
            Assert.True(reopened.IsSaved);
            Assert.Equal(shown.DataReport.Select(r => r.BloodGlucoseMeasurement), reopened.DataReport.Select(r => r.BloodGlucoseMeasurement));
        }

        [Fact]
        public void ReportDatesOutOfOrderOrMoreThanTwoMonthsApartAreRefused()
        {
            // A From day after the To day gives the "To is before From" error and an invalid
            // state.
            var format = new PdrFormatViewModel { FromDate = new DateTime(2024, 3, 10), ToDate = new DateTime(2024, 3, 1) };
            Assert.Equal((AppResources.PdrGenerateErrorToIsBeforeFrom, false), (format.ErrorText, format.IsValid));

            // A To day of 1 June, far past a From of 10 March, moves From up to 2 April instead of
            // staying invalid.
            format.ToDate = new DateTime(2024, 6, 1);
            Assert.Equal(new DateTime(2024, 4, 2), format.FromDate);
            Assert.True(format.IsValid);
        }
    }
}
