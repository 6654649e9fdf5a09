/*
 * Tests the bar charts of the data screens. Each test first calls Start, which creates the
 * services, starts Forms and resets the resource culture. A test then stores a glucose target
 * range and builds a chart with CreateChart on the main loop. It checks the result either by
 * reading the BarChart's series values or by drawing it onto an 800 x 600 bitmap with Draw and
 * reading pixels. The three tests check that readings are summed per hour, that the in-range band
 * moves and scales with the target range, and that building a second chart leaves the pixels of an
 * already built chart unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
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
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    /// <summary>
    /// Sharing the collection keeps these tests from running alongside others that replace the
    /// global Forms application.
    /// </summary>
    [Collection("LdClient")]
    public class DataChartTests
    {
        /// <summary>
        /// The app's services, with the Forms app started in the shipped culture.
        /// </summary>
        static async Task<IdmServices> Start()
        {
            var services = new IdmServices();
            await FormsApp.Start();
            // The culture is reset after Forms starts, so labels and formats come from the shipped
            // resources whatever an earlier test left behind.
            BundleResourceManager.ResetCultureInfo();
            return services;
        }

        /// <summary>
        /// The chart drawn on an 800 x 600 bitmap.
        /// </summary>
        static SKBitmap Draw(Chart chart)
        {
            // The bitmap's size matches the size passed to chart.Draw. Only the canvas is disposed
            // here; the caller owns the returned bitmap and must dispose it.
            var bitmap = new SKBitmap(800, 600);
            using (var canvas = new SKCanvas(bitmap))
            {
                chart.Draw(canvas, 800, 600);
            }
            return bitmap;
        }

        [Fact]
        public async Task TodaysGlucoseChartSumsEachHoursReadingsIntoItsBar()
        {
            // The services are disposed at the end of the test, even when an assertion fails.
            using var services = await Start();
            var mgdl = GlucoseEvent.MilligramsPerDeciliter;
            // The range is stored before CreateChart runs, so the chart is built against a known
            // range of 70 to 180 mg/dL instead of whatever an earlier test stored.
            await services.Get<IAppPreferencesService>().UpdateBgRange(new BDQuantity(70, mgdl), new BDQuantity(180, mgdl));
            var today = new DateRange(DateRange.DateRangeType.Today);
            // Builds a reading at a time offset in hours from today's start; Reading(-2, 250)
            // falls at 22:00 the day before.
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
            // CreateChart returns a general Chart; the cast fails if the glucose chart is not a
            // BarChart.
            await MainLoop.Run(() => chart = (BarChart)new BgChart().CreateChart(today, summaries, LogDataType.BLOOD_GLUCOSE, new ChartView()));

            // Four series of six hours each: serie k holds the hours k, k + 4, k + 8 ...
            var series = chart.Series.Select(s => s.Entries.Select(e => e.Value).ToList()).ToList();
            // Four series of six entries cover the 24 hours of the day.
            Assert.Equal(4, series.Count);
            Assert.All(series, s => Assert.Equal(6, s.Count));
            // The readings at 8.5 and 8.75 hours both fall in hour 8, and 8 = 0 + 4 × 2, so they
            // land in series 0 at index 2: 120 + 180 = 300.
            Assert.Equal(300f, series[0][2]);
            // Hour 14 = 2 + 4 × 3, so the 90 reading lands in series 2 at index 3.
            Assert.Equal(90f, series[2][3]);
            // The total is 300 + 90 = 390, which shows that yesterday's 250 was left out. Entries
            // without a value count as 0.
            Assert.Equal(390f, series.SelectMany(s => s).Sum(v => v ?? 0));
            // The chart's scale must reach at least the tallest bar, 300.
            Assert.True(chart.MaxValue >= 300);
        }

        /// <summary>
        /// The chart's in-range band, between its low and high zones, follows the user's target
        /// range on the readings' scale.
        /// </summary>
        [Fact]
        public async Task TheInRangeBandFollowsTheUsersTargetRange()
        {
            using var services = await Start();
            var mgdl = GlucoseEvent.MilligramsPerDeciliter;
            // Stores the range, draws a chart with no data, and returns the first and last pixel
            // rows in column 400 that have the exact BgRangeColor. A smaller y is higher on the
            // image, so Top is the edge at the high limit.
            async Task<(int Top, int Bottom)> Band(int low, int high)
            {
                await services.Get<IAppPreferencesService>().UpdateBgRange(new BDQuantity(low, mgdl), new BDQuantity(high, mgdl));
                var rows = new List<int>();
                await MainLoop.Run(() =>
                {
                    // With no summaries there are no bars, so nothing covers the band in the
                    // scanned column.
                    var chart = new BgChart().CreateChart(new DateRange(DateRange.DateRangeType.Today), new List<object>(), LogDataType.BLOOD_GLUCOSE, new ChartView());
                    using var bitmap = Draw(chart);
                    // The Forms resource color is converted to SKColor so it can be compared
                    // exactly with the bitmap's pixels.
                    var band = ((Color)Application.Current.Resources["BgRangeColor"]).ToSKColor();
                    rows.AddRange(Enumerable.Range(0, 600).Where(y => bitmap.GetPixel(400, y) == band));
                });
                // Min and Max throw if no pixel in the column matches the band color, so a missing
                // band fails the test.
                return (rows.Min(), rows.Max());
            }

            var wide = await Band(70, 180);
            var narrow = await Band(100, 140);
            // One scale: the wide band spans 110 mg/dL, the narrow one 40, their highs are 40 apart and their lows 30.
            var perMgdl = (wide.Bottom - wide.Top) / 110.0;
            // A scale above one pixel per mg/dL rules out a band that is missing or flattened.
            Assert.True(perMgdl > 1);
            // The narrow band spans 140 - 100 = 40 mg/dL; the 2 px tolerance absorbs rounding to
            // whole pixel rows.
            Assert.True(Math.Abs(narrow.Bottom - narrow.Top - 40 * perMgdl) <= 2);
            // The narrow band's top sits lower by 180 - 140 = 40 mg/dL.
            Assert.True(Math.Abs(narrow.Top - wide.Top - 40 * perMgdl) <= 2);
            // The narrow band's bottom sits higher by 100 - 70 = 30 mg/dL.
            Assert.True(Math.Abs(wide.Bottom - narrow.Bottom - 30 * perMgdl) <= 2);
        }

        /// <summary>
        /// A second chart built and drawn while one is shown, as the report's GetImage does (its
        /// report styling aside, a flag all charts share), leaves the shown chart drawing its own
        /// doses and readings.
        /// </summary>
        [Fact]
        public async Task AShownChartKeepsDrawingItsOwnDataWhenAnotherIsBuilt()
        {
            using var services = await Start();
            var mgdl = GlucoseEvent.MilligramsPerDeciliter;
            await services.Get<IAppPreferencesService>().UpdateBgRange(new BDQuantity(70, mgdl), new BDQuantity(180, mgdl));
            var today = new DateRange(DateRange.DateRangeType.Today);
            // Builds one subcutaneous dose of the given units at the given hour, wrapped in a
            // single day's insulin summary, the shape CreateChart receives for insulin data.
            List<object> Doses(int hour, double units)
            {
                var dose = new DoseEvent(services.User, hour);
                dose.SetSubcuInjection("d" + hour, units, today.Start.AddHours(hour), null, new IdmMedication("med1"), UnitOfMeasure.InsulinUnit, null);
                return new List<object> { new DailyInsulinLoggingSummary { DateTime = today.Start, DoseEvents = new List<IDoseEvent> { dose } } };
            }
            List<object> Readings(int hour, int value) => new List<object> { new DailyLoggingSummary { DateTime = today.Start,
                BloodGlucoseLoggingEntries = new[] { new BloodGlucoseLogEntry { DateTime = today.Start.AddHours(hour), Quantity = new BDQuantity(value, mgdl) } } } };
            // Draws the shown chart, then builds and draws a second chart from a fresh creator
            // using other data, then draws the shown chart again. Comparing the raw bitmap bytes
            // means a change in any pixel fails the test.
            void AssertKeepsItsOwn(Func<BaseBarChart> creator, LogDataType type, List<object> own, List<object> other)
            {
                var shown = creator().CreateChart(today, own, type, new ChartView());
                using var before = Draw(shown);
                // The second chart's bitmap is only needed for the drawing pass, so it is disposed
                // at once.
                Draw(creator().CreateChart(today, other, type, new ChartView())).Dispose();
                using var after = Draw(shown);
                Assert.Equal(before.Bytes, after.Bytes);
            }

            await MainLoop.Run(() =>
            {
                // The other data sits at a different hour with a different amount, so if it leaked
                // into the shown chart the pixels would differ.
                AssertKeepsItsOwn(() => new InsulinChart(), LogDataType.INSULIN, Doses(8, 4), Doses(14, 6));
                AssertKeepsItsOwn(() => new BgChart(), LogDataType.BLOOD_GLUCOSE, Readings(8, 120), Readings(14, 90));
            });
        }
    }
}
