/*
 * Tests the dashboard view model in a started, signed-in app host. The first test logs two glucose
 * readings, one yesterday evening and one just after midnight today. It waits for the dashboard to
 * finish loading, then checks the dashboard's value and its en-US "last logged" time against the
 * later reading, and checks that the graph may be shown. The second test only opens the dashboard
 * and waits until the device manager lists a tracker of type "googleFit".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.ViewModel;
using Xunit;

namespace Pelnoro.Tests.IDM.ViewModels
{
    [Collection("View models")]
    public class DashboardTests
    {
        [Fact]
        public async Task TheDashboardShowsTodaysLatestReading()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();
            var today = DateTimeOffset.Now.Date;
            var data = AppHost.Locate<IPersonalDataService>();
            // `today` is local midnight, so this reading is at 20:00 the day before; its presence
            // makes the assertions prove that the dashboard picks today's latest reading rather
            // than the only one.
            await data.LogBloodGlucoseLevel(new BDQuantity(98, UnitOfMeasure.MilligramsPerDeciliter), new DateTimeOffset(today.AddDays(-1).AddHours(20)));
            // 00:01 on the current date: later than the 20:00 reading and on today's date.
            var latest = new DateTimeOffset(today.AddMinutes(1));
            await data.LogBloodGlucoseLevel(new BDQuantity(142, UnitOfMeasure.MilligramsPerDeciliter), latest);

            var dashboard = AppHost.Open<DashboardHomeViewModel>();

            // Values are read only after the load flag is set, because loading continues after
            // Open returns.
            await AppHost.Until(() => dashboard.IsDataLoadingCompleted);
            Assert.Equal("142", dashboard.BGValue);
            // The expected text uses the en-US "t" short-time pattern, so 00:01 gives "Last logged
            // today at 12:01 AM".
            Assert.Equal("Last logged today at " + latest.ToString("t", new System.Globalization.CultureInfo("en-US")), dashboard.BGRecentLogTime);
            Assert.True(dashboard.CanShowBGGraph);
        }

        /// <summary>
        /// The Dashboard registers the fitness trackers that the flags name (Google Fit, which the
        /// devices page leaves out while its own flag is off).
        /// </summary>
        [Fact]
        public async Task TheDashboardRegistersTheFitnessTrackersOfTheFlags()
        {
            await using var app = await AppHost.Start();
            await app.SignedIn();

            AppHost.Open<DashboardHomeViewModel>();

            var devices = AppHost.Locate<IDeviceManager>();
            // This wait is the test's only check.
            await AppHost.Until(() => devices.AvailableDevices.Any(d => d.DeviceTypeName == "googleFit"));
        }
    }
}
