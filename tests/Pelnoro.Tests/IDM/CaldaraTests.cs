/*
 * Tests the Caldara meter service in the IDM layer. One test starts the project's local servers on
 * a free port and checks that a licence refusal ends InitSession with LicenseValidation, with no
 * native session and no user provision. The other captures the reading handler the service
 * subscribes on its native service. It then feeds that handler batches of readings to check how
 * repeats and earlier readings of a day are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Servers;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    /// <summary>
    /// Tests in the LdClient collection run one at a time, never in parallel with each other.
    /// </summary>
    [Collection("LdClient")]
    public class CaldaraTests
    {
        [Fact]
        public async Task AMeterAccountTheLicenceServerRefusesEndsInLicenseValidationAndNoSession()
        {
            // Port 0 lets the OS choose a free port; server.Urls then gives the address actually
            // bound.
            var server = ServersProgram.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            try
            {
                // The flags' default local server address is rewritten to the bound one.
                using var services = new IdmServices(flags => flags.Replace("http://127.0.0.1:5080", server.Urls.Single()));
                var sessions = 0;
                // Counts native InitSession calls; the test expects none once the licence is
                // refused.
                IoCRegistry.Register<ICaldaraNativeService>(() => Device.Make<ICaldaraNativeService>((name, a) => name == "InitSession" ? ++sessions : null));
                IoCRegistry.Register<IDeviceManager>(() => Device.Make<IDeviceManager>((name, a) => null));
                IoCRegistry.Register<ICaldaraService, CaldaraService>();
                IoCRegistry.Register<CaldaraDeviceService>();

                var error = await Assert.ThrowsAsync<CaldaraException>(() => services.Get<CaldaraDeviceService>().InitSession());

                Assert.Equal(CaldaraException.ErrorType.LicenseValidation, error.Error);
                Assert.Equal(0, sessions);
                Assert.Null((await services.Get<LANBEREX.IDM.Mobile.Services.Users.IIdmUserProfileService>().GetUserLookup(false)).CaldaraUserProvision);
            }
            finally
            {
                // Stopping and disposing the server in finally runs even when an assertion fails.
                await server.StopAsync();
                await server.DisposeAsync();
            }
        }

        [Fact]
        public async Task AMeterReadingSentAgainIsStoredOnceAndAnEarlierOneOfTheDayIsAdded()
        {
            using var services = new IdmServices();
            Func<List<(BDQuantity, DateTimeOffset)>, Task> parsed = null;
            // add_OnReadingsParsed is the event's add accessor, so the handler the service
            // subscribes is captured into parsed.
            IoCRegistry.Register<ICaldaraNativeService>(() => Device.Make<ICaldaraNativeService>((name, a) => name == "add_OnReadingsParsed" ? parsed = (Func<List<(BDQuantity, DateTimeOffset)>, Task>)a[0] : null));
            IoCRegistry.Register<IDeviceManager>(() => Device.Make<IDeviceManager>((name, a) => null));
            IoCRegistry.Register<ICaldaraService>(() => Device.Make<ICaldaraService>((name, a) => null));
            IoCRegistry.Register<IThreadService>(() => Device.Make<IThreadService>((name, a) => null));
            IoCRegistry.Register<CaldaraDeviceService>();
            services.Repo.Save(new ThirdPartyDeviceAppSet(services.User) { DevicesAndApps = new List<ThirdPartyDeviceApp> { ThirdPartyDevicesAndAppsFactory.CreateBGDevice("Guide", "Meter") } });
            // The service is resolved so that it subscribes its handler; the instance itself is
            // not used further.
            services.Get<CaldaraDeviceService>();
            var day = new DateTimeOffset(new DateTime(2024, 5, 14));
            // Each call builds 100 mg/dL readings at the given hours of the test day.
            List<(BDQuantity, DateTimeOffset)> At(params int[] hours) => hours.Select(h => (new BDQuantity(100, UnitOfMeasure.MilligramsPerDeciliter), day.AddHours(h))).ToList();

            // 12:00 comes again while 18:00 of that day is stored; 8:00 is new.
            await parsed(At(12, 18));
            await parsed(At(12));
            await parsed(At(8));

            var stored = await services.Get<IBGEventDataService>().GetAsync(day, day.AddDays(1), null);
            // The repeated 12:00 reading is stored once and the earlier 8:00 reading is still
            // added, for three readings in all.
            Assert.Equal(new[] { 8, 12, 18 }, stored.Select(e => e.DateTime.Hour).OrderBy(h => h));
        }
    }
}
