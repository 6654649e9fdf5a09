using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services.Data;
using Microcharts;
using Microcharts.Forms;
using Pelnoro.Components.DataVis;
using Pelnoro.Tests.Droid;
using Pelnoro.Tests.IDM;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    [Collection("LdClient")]
    public class DataChartTests
    {
        [Fact]
        public async Task TodaysGlucoseChartSumsEachHoursReadingsIntoItsBar()
        {
            using var services = new IdmServices();
            await FormsApp.Start();
            BundleResourceManager.ResetCultureInfo();
            var mgdl = GlucoseEvent.MilligramsPerDeciliter;
            await services.Get<IAppPreferencesService>().UpdateBgRange(new BDQuantity(70, mgdl), new BDQuantity(180, mgdl));
            var today = new DateRange(DateRange.DateRangeType.Today);
            BloodGlucoseLogEntry Reading(double hours, int value) =>
                new BloodGlucoseLogEntry { DateTime = today.Start.AddHours(hours), Quantity = new BDQuantity(value, mgdl) };
            // The days' summaries as the data screen hands them on: yesterday's late reading
            // falls outside today's chart.
            var summaries = new List<object>
            {
                new DailyLoggingSummary { DateTime = today.Start.AddDays(-1), BloodGlucoseLoggingEntries = new[] { Reading(-2, 250) } },
                new DailyLoggingSummary { DateTime = today.Start, BloodGlucoseLoggingEntries = new[] { Reading(8.5, 120), Reading(8.75, 180), Reading(14, 90) } }
            };

            BarChart chart = null;
            await MainLoop.Run(() => chart = (BarChart)new BgChart().CreateChart(today, summaries, LogDataType.BLOOD_GLUCOSE, new ChartView()));

            // Four series of six hours each: serie k holds the hours k, k + 4, k + 8 ...
            var series = chart.Series.Select(s => s.Entries.Select(e => e.Value).ToList()).ToList();
            Assert.Equal(4, series.Count);
            Assert.All(series, s => Assert.Equal(6, s.Count));
            Assert.Equal(300f, series[0][2]);
            Assert.Equal(90f, series[2][3]);
            Assert.Equal(390f, series.SelectMany(s => s).Sum(v => v ?? 0));
            Assert.True(chart.MaxValue >= 300);
        }
    }
}
