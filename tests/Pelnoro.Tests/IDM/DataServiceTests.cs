/*
 * Exercises the IDM data services against the test IdmServices container. It covers glucose and
 * dose logging read back, the daily step rules for platform and manual entries, repeated platform
 * readings saved once, and a legacy migration whose save fails. Each test builds its own
 * IdmServices in a using block. Some replace IoCRegistry registrations with Device.Make proxies
 * before resolving the service under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.ThirdParties.Common;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xunit;
using static LANBEREX.Docstore.Models.InjectionSite;

namespace Pelnoro.Tests.IDM
{
    [Collection("LdClient")]
    public class DataServiceTests
    {
        /// <summary>
        /// A fixed time at offset zero, used as the reading and dose time and as the centre of the
        /// one-hour windows.
        /// </summary>
        static readonly DateTimeOffset T0 = new DateTimeOffset(2024, 3, 5, 8, 0, 0, TimeSpan.Zero);

        [Fact]
        public async Task ABloodGlucoseReadingAndAnInsulinDoseAreLoggedAndReadBack()
        {
            using var services = new IdmServices();
            var bg = services.Get<IBGEventDataService>();
            // 126 mg/dL is logged, then read back from a window of one hour either side.
            Assert.True(await bg.LogAsync(new BloodGlucoseLogEntry { DateTime = T0, Quantity = new BDQuantity(126, GlucoseEvent.MilligramsPerDeciliter) }, T0, null));
            var reading = (await bg.GetAsync(T0.AddHours(-1), T0.AddHours(1), null)).Single();
            Assert.Equal(126m, reading.Quantity.Value);

            var doses = services.Get<IDoseLoggingService>();
            Assert.NotNull(await doses.SaveInjection(new IdmMedication("med-1"), 4, UnitOfMeasure.InsulinUnit, T0, T0, InjectionSites.LeftArmTopInner));
            var dose = (await doses.GetDoseHistory(T0.AddHours(-1), T0.AddHours(1))).Single();
            Assert.Equal(4m, dose.Dosage.Value);
            // The injection site is kept with the dose.
            Assert.Equal(InjectionSites.LeftArmTopInner, dose.Site);
        }

        [Fact]
        public async Task StepsAreKeptOnceADayAPlatformReadingReplacingTheDayAndAManualEntryAddingToIt()
        {
            using var services = new IdmServices();
            var activity = services.Get<IActivityService>();
            var device = new HealthPlatformDevice(services.User, "google-fit", "1", "Google");
            HealthPlatformDataModel Reading(int steps) => new HealthPlatformDataModel { TimeStamp = T0, Reading = new BDQuantity(steps, FhirHelperUnits.Count) };

            await activity.LogSteps(new List<HealthPlatformDataModel> { Reading(3000) }, device);
            // A second platform reading for the same day replaces the first: 4200, not 7200.
            await activity.LogSteps(new List<HealthPlatformDataModel> { Reading(4200) }, device);
            // The manual 800 steps add to the platform's total: 4200 + 800 = 5000, in a single day
            // entry.
            Assert.True(await activity.LogSteps(new List<FhirEventObservation.EventTimeseriesLogEntry<int>>
                { new FhirEventObservation.EventTimeseriesLogEntry<int> { TimeStart = T0.AddHours(2), TimeEnd = T0.AddHours(3), Value = 800 } }, T0, null, isManual: true));

            var day = (await activity.GetStepsCountEntries(T0.Date, T0.Date.AddDays(1))).Single();
            Assert.Equal(5000, day.StepCount);
            // The day entry is also the latest step event.
            Assert.Equal(day.Id, (await activity.GetLatestStepCountEvent()).Id);

            // Deleting by the day entry's id leaves no steps for that day.
            Assert.True(await activity.DeleteSteps(day.Id));
            Assert.Empty(await activity.GetStepsCountEntries(T0.Date, T0.Date.AddDays(1)));
        }

        [Fact]
        public async Task TwoStoredStepEventsOfADayMatchingThePlatformsTotalAreKeptAsOneDay()
        {
            using var services = new IdmServices();
            var device = new HealthPlatformDevice(services.User, "google-fit", "1", "Google");
            var day = new DateTimeOffset(DateTime.Today);
            // Two stored events of 1200 and 800 together match the platform's 2000 for the day.
            foreach (var steps in new[] { 1200, 800 })
            {
                var stored = new StepCountEvent(services.User, day, device);
                stored.SetValue(steps, day);
                services.Repo.Save(stored);
            }

            var platform = new HealthPlatformDataModel { TimeStamp = day, Reading = new BDQuantity(2000, FhirHelperUnits.Count) };
            Assert.True(await new StepsDataService().SaveThirdPartyReadings(new List<HealthPlatformDataModel> { platform }, device));

            // One day entry remains, holding the platform's 2000, not 4000 from adding the reading
            // to the stored pair.
            Assert.Equal(2000, (await services.Get<IActivityService>().GetStepsCountEntries(day, day.AddDays(1))).Single().StepCount);
        }

        [Fact]
        public async Task APlatformsBloodGlucoseReadingStoredInAnotherTimeZoneIsKeptUnchangedWhenReadAgain()
        {
            using var services = new IdmServices();
            var device = new HealthPlatformDevice(services.User, "google-fit", "1", "Google");
            // Picks an offset other than the machine's own: +5 hours, or zero where the local
            // offset is already +5.
            var offset = DateTimeOffset.Now.Offset == TimeSpan.FromHours(5) ? TimeSpan.Zero : TimeSpan.FromHours(5);
            var at = DateTimeOffset.Now.AddHours(-1).ToOffset(offset);
            // Drops the sub-second part of the timestamp, leaving whole seconds.
            at = at.AddTicks(-(at.Ticks % TimeSpan.TicksPerSecond));
            var readings = new List<HealthPlatformDataModel> { new HealthPlatformDataModel { TimeStamp = at, Reading = new BDQuantity(126, GlucoseEvent.MilligramsPerDeciliter) } };
            var platform = new BGDataService();

            // The first save stores the reading and answers true.
            Assert.True(await platform.SaveThirdPartyReadings(readings, device));
            // The same reading again: nothing has changed, so nothing is deleted or saved.
            Assert.False(await platform.SaveThirdPartyReadings(readings, device));
            // Exactly one reading remains, with its value unchanged.
            Assert.Equal(126m, (await services.Get<IBGEventDataService>().GetAsync(at.AddHours(-1), at.AddHours(1), device)).Single().Quantity.Value);
        }

        [Fact]
        public async Task ALegacyReadingWhoseMonthCannotBeSavedEndsTheMigrationAndIsKept()
        {
            using var services = new IdmServices();
            var legacy = new GlucoseEvent(services.User, T0);
            legacy.FhirResource.Device = new Hl7.Fhir.Model.ResourceReference("Device/meter-1");
            services.Repo.Save(legacy);
            // IsConnected answers true; any other member of this proxy answers null.
            IoCRegistry.Register<IConnectivity>(() => Device.Make<IConnectivity>((name, a) => name == "get_IsConnected" ? true : null));
            // The profile service replaced below leaves the container before ResetContainer sees it,
            // so it is not finalized, as ResetContainer does for the ones it finds.
            GC.SuppressFinalize(services.Get<IIdmUserProfileService>());
            // The user's document can't be read while the month is written, so the save fails.
            IoCRegistry.Register<IIdmUserProfileService>(() => Device.Make<IIdmUserProfileService>((name, a) => name switch
            {
                "GetUserDocUnsafe" => services.User,
                "GetUserDoc" => Task.FromException<IdmUser>(new IOException("storage")),
                _ => null
            }));
            var bg = services.Get<IBGEventDataService>();

            // The migration must end within ten seconds even though the month save fails.
            await bg.ProcessLegacyRecordsAndFhirDocs(null).WaitAsync(TimeSpan.FromSeconds(10));

            // The legacy reading is still found after the failed save.
            Assert.True(bg.DoWeHaveLegacyDocs());
        }
    }
}
