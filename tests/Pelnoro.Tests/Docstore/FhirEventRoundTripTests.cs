/*
 * Round-trips FHIR-based events through two paths: the store's dictionary form via the test
 * helper, and, for glucose, the plain JSON form as well. Each test checks that values, times,
 * subject, medication and attachment data come back equal. A stored document whose FHIR resource
 * type is unknown loads with no resource and keeps its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using Newtonsoft.Json;
using Xunit;

namespace Pelnoro.Tests.Docstore
{
    public class FhirEventRoundTripTests
    {
        /// <summary>
        /// A user and a time with a +2 hour offset, shared by all the tests.
        /// </summary>
        private static readonly IdmUser User = new IdmUser("u1");
        private static readonly DateTimeOffset Taken = new DateTimeOffset(2021, 3, 4, 10, 20, 30, TimeSpan.FromHours(2));

        [Fact]
        public void GlucoseObservation_SavedAndLoaded_KeepsValueTimeAndSubject()
        {
            var glucose = new GlucoseEvent(User, Taken);
            // Only the mg/dL value is set. The test expects 7 mmol/L from it after loading.
            glucose.SetValueMilligramsPerDeciliterNoType(126m, Taken);

            // The store's dictionary form and the plain JSON form used for local files.
            foreach (var loaded in new[] { DocstoreTestStore.SaveAndLoad(glucose), JsonConvert.DeserializeObject<GlucoseEvent>(glucose.ToJSON()) })
            {
                // Both load paths must give the same values, so every assertion runs once per
                // path.
                Assert.Equal(glucose.Id, loaded.Id);
                Assert.Equal(126m, loaded.ValueInMilligramsPerDeciliter);
                Assert.Equal(7m, loaded.ValueInMillimolesPerLiter);
                Assert.Equal(Taken, loaded.TimeStamp);
                // The subject reference is built from the user's id "u1".
                Assert.Equal("Patient/u1", loaded.FhirResource.Subject.Reference);
            }
        }

        [Fact]
        public void InsulinDose_SavedAndLoaded_KeepsDoseUnitPeriodMedicationAndSite()
        {
            var dose = new DoseEvent(User, "42");
            var medication = new IdmMedication("med1");
            // A dose of 4.5 units over a period ending five minutes after Taken.
            dose.SetSubcuInjection("inj1", 4.5, Taken, Taken.AddMinutes(5), medication, UnitOfMeasure.InsulinUnit,
                new InjectionSite(InjectionSite.InjectionSites.RightThighMiddle));

            var loaded = DocstoreTestStore.SaveAndLoad(dose);

            Assert.Equal(new BDQuantity(4.5m, UnitOfMeasure.InsulinUnit), loaded.Dosage);
            Assert.Equal(Taken, loaded.TimeStamp);
            Assert.Equal(Taken.AddMinutes(5), loaded.TimeStampEnd);
            // Compared with the reference the medication itself produces.
            Assert.Equal(medication.GetFhirResourceReference().Reference, loaded.Medication.Reference);
            Assert.Equal("inj1", loaded.DosageId);
            Assert.Equal(InjectionSite.InjectionSites.RightThighMiddle, loaded.Site);
        }

        [Fact]
        public void StepCount_SavedAndLoaded_KeepsTotalAndHourlyBreakdown()
        {
            var steps = new StepCountEvent(User, Taken.Date);
            var hour = new FhirEventObservation.EventTimeseriesLogEntry<int> { TimeStart = Taken, TimeEnd = Taken.AddHours(1), Value = 1200 };
            // The total of 8000 is given directly. It is not the sum of the single hourly entry of
            // 1200.
            steps.SetValue(8000, Taken, new[] { hour });

            var loaded = DocstoreTestStore.SaveAndLoad(steps);

            Assert.Equal(8000, loaded.GetValueAsInt());
            Assert.Equal(Taken, loaded.TimeStamp);
            var entry = Assert.Single(loaded.LogEntries);
            Assert.Equal((hour.TimeStart, hour.TimeEnd, 1200), (entry.TimeStart, entry.TimeEnd, entry.Value));
        }

        [Fact]
        public void DataReport_SavedWithItsFile_ReadsBackTheFile()
        {
            var report = new PatientDataReport(User, "March", "Report.pdf", Taken,
                PatientDataReport.PatientDataReportType.PersonalDataReportPdf, "en-US");
            // Records every document that is saved, so the saved report can be taken back out.
            var store = RecordingDocumentStore.Create();
            var file = new byte[] { 37, 80, 68, 70 };

            // Result blocks until the attachment save finishes.
            Assert.True(report.SaveDocstoreAttachment(new System.IO.MemoryStream(file), store).Result);

            // The report as the store received it, round-tripped again through the dictionary
            // form.
            var loaded = DocstoreTestStore.SaveAndLoad((PatientDataReport)RecordingDocumentStore.Saved(store).Single());
            // The stored Base64 decodes to the original four bytes.
            Assert.Equal(file, Convert.FromBase64String(loaded.Base64EncodedData));
            Assert.Equal(("March", PatientDataReport.PatientDataReportType.PersonalDataReportPdf, "Report.pdf", 4),
                (loaded.DisplayName, loaded.ReportType.Value, loaded.AttachmentMetaData.Title, loaded.AttachmentMetaData.SizeUnsignedInt.Value));
        }

        [Fact]
        public void UnknownFhirResource_LoadsWithoutResourceInsteadOfThrowing()
        {
            // Stored data as the store would return it, with a resourceType that no model knows.
            var stored = new Dictionary<string, object>
            {
                { "id", "glu..u1..1" },
                { "fhirobject", Newtonsoft.Json.Linq.JObject.Parse("{\"resourceType\":\"NoSuchResource\"}") }
            };

            // Populating does not throw on the unknown resource.
            var loaded = LANBEREX.Docstore.DocBaseModel.CreateAndPopulateFromJsonDictionary<GlucoseEvent>(stored);

            // The resource is left null while the plain fields, such as the id, still load.
            Assert.Null(loaded.FhirResource);
            Assert.Equal("glu..u1..1", loaded.Id);
        }
    }
}
