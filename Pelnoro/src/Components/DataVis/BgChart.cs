/*
 * Draws blood-glucose readings as a Microcharts bar chart with a shaded target-range band and a
 * tap tooltip, painted with SkiaSharp inside a Xamarin.Forms ChartView. CreateChart runs on one
 * instance that acts as a factory. Its GenerateEntries, through the hourly, daily or weekly
 * builder, makes the chart series and one reading list per slot. For report charts it also fills
 * the static TargetRanges, and it returns a second BgChart that carries those lists. When that
 * chart draws, DrawBarArea paints the band and DrawBar turns each slot's readings into dots or
 * low-to-high bars, recording hit rectangles in Bars. A touch selects a bar on the factory
 * instance, the next paint draws its tooltip and then clears the selection, and the static fields
 * are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Components.DataVis.Model;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
    /// <summary>
    /// This BG Chart currently supports Daily, Weekly and Monthly Graphs
    /// </summary>
    public class BgChart : BaseBarChart
    {
        /// <summary>
        /// Rebuilt empty on every DrawContent and filled by DrawBar in draw order; ChartView_Touch
        /// hit-tests against the list of the chart its view shows, as that chart last drew it.
        /// </summary>
        private List<BgBar> Bars { get; set; } = new List<BgBar>();

        /// <summary>
        /// One list of readings per chart slot, consumed by DrawBar in rotation: each DrawBar call
        /// reads the head and then moves it to the tail, so the queue order must match the order
        /// Microcharts draws the bars. CreateChart hands it to the chart it returns.
        /// </summary>
        private Queue<List<BloodGlucoseLogEntry>> BgPoints { get; set; }
        /// <summary>
        /// The bar picked by ChartView_Touch on this instance; OnPaintSurface draws a tooltip for
        /// it and then sets it back to null, so one touch gives one tooltip.
        /// </summary>
        private BgBar _bar;
        /// <summary>
        /// Set by the first touch and not cleared in this class; until it is set, OnPaintSurface
        /// draws no tooltip.
        /// </summary>
        private bool _isGraphDrawn;
        /// <summary>
        /// Highest reading from the last GenerateEntries call that had any readings; CreateChart
        /// hands it to GetMaxGraphUnit for the Y scale, and a call with no readings leaves the
        /// earlier value in place.
        /// </summary>
        private float _maxBgValue;
        /// <summary>
        /// Counts DrawBar calls in Today mode and wraps to 0 after BgPoints.Count bars; DrawBarArea
        /// draws its non-report band only while this is 0, which for the other range types is on
        /// every call.
        /// </summary>
        private int _index = 0;
        /// <summary>
        /// Static index into TargetRanges for report bands. CreateChart resets it, DrawBarArea
        /// draws bands only while it is 0 and advances it once per band, so after one pass it
        /// equals the band count.
        /// </summary>
        private static int _bgRangeIndex = 0;
        /// <summary>
        /// Static list with one target range per time segment (4 hours, 1 day or 7 days), appended
        /// by UpdateTargetRange during a report chart's CreateChart; being static, the returned
        /// chart's DrawBarArea reads what the factory instance filled.
        /// </summary>
        public static List<BGTargetRange> TargetRanges { get; set; }
        /// <summary>
        /// Set by GenerateEntries and copied to the returned chart; DrawBar and OnPaintSurface
        /// branch on it.
        /// </summary>
        private DateRange.DateRangeType DateRangeType { get; set; }
        /// <summary>
        /// Static band limits taken from the preferred unit's target low and high;
        /// GetBarDrawingProperties uses them for every band outside the report path.
        /// </summary>
        private static BDQuantity GraphicalBgMin { get; set; }
        private static BDQuantity GraphicalBgMax { get; set; }

        /// <summary>
        /// The instance this is called on acts as a factory. Its GenerateEntries fills BgPoints and
        /// DateRangeType, which the new chart receives, while the touch and paint handlers stay
        /// bound to this instance, so _bar and _isGraphDrawn live here. isPdr selects the report
        /// look: 3 Y ticks, a gray background, visible Y axis lines and per-segment target bands.
        /// </summary>
        public override Chart CreateChart(DateRange dateRange, IList<object> logSummary, LogDataType chartType, ChartView chartView, bool isPdr = false)
        {
            // byte.MinValue is 0, so the Microcharts bar area is fully transparent and only what
            // DrawBarArea and DrawBar paint is visible.
            var barAreaAlpha = byte.MinValue;

            // Number of Y intervals passed to GetMaxGraphUnit, matching YAxisMaxTicks below.
            var yaxisinterval = isPdr ? 3 : 4;

            // Update Chart Datarange
            ChartType = chartType;
            float bgMinValue = 0;
            // Reset before GenerateEntries, because the hourly, daily and weekly walkers append
            // one range per segment to this static list.
            TargetRanges = new List<BGTargetRange>();
            _bgRangeIndex = default(int);
            DateRange = dateRange;
            IsPdr = isPdr;
            // Must run before the scale is computed: it sets _maxBgValue, read on the next line,
            // and the BgPoints and DateRangeType copied into the returned chart.
            var entries = GenerateEntries(dateRange, logSummary);
            float adjustedValue = (float) GetMaxGraphUnit(bgMinValue, _maxBgValue, yaxisinterval);
            var unit = AppPreferencesService.GetPreferredBgUnit();
            GraphicalBgMin = AppPreferencesService.TargetBgRangeLow(unit);
            GraphicalBgMax = AppPreferencesService.TargetBgRangeHigh(unit);

            // Floor for the Y scale: 300 in mg/dL, or 16 for any other non-null unit, so a chart
            // whose readings are all low still gets this axis height.
            var graphicalMax = unit == null || unit.Equals(UnitOfMeasure.MilligramsPerDeciliter) ?
                new BDQuantity(300, UnitOfMeasure.MilligramsPerDeciliter) : new BDQuantity(16, UnitOfMeasure.MillimolesPerLiter);

            chartView.EnableTouchEvents = true;
            // Detaching before attaching keeps a single subscription per handler when CreateChart
            // runs again for the same view on the same instance.
            chartView.Touch -= ChartView_Touch;
            chartView.Touch += ChartView_Touch;
            chartView.PaintSurface -= OnPaintSurface;
            chartView.PaintSurface += OnPaintSurface;

            // MaxValue is the larger of the computed top and the unit floor, so a computed 240 in
            // mg/dL becomes 300. BgPoints and DateRangeType pass on what GenerateEntries built
            // here, for DrawBar on the new chart to consume.
            BgChart chart = new BgChart
            {
                LabelTextSize = isPdr ? GetXAxisLabelTextSize(dateRange) : 28f,
                LabelColor = isPdr ? ((Color) Application.Current.Resources["Primary2Color"]).ToSKColor() : ((Color) Application.Current.Resources["MidIndigoColor"]).ToSKColor(),
                ShowYAxisLines = IsPdr,
                ShowYAxisText = true,
                LabelOrientation = Orientation.Horizontal,
                YAxisPosition = Position.Left,
                YAxisMaxTicks = isPdr ? 3 : 4,
                CornerRadius = 45.0f,
                YAxisLinesPaint = new SKPaint
                {
                    Color = SKColor.Empty
                },
                BarAreaAlpha = barAreaAlpha,
                Margin = 20f,
                MaxValue = adjustedValue < (float) graphicalMax.Value ? (float) graphicalMax.Value : adjustedValue,
                Series = entries,
                BgPoints = BgPoints,
                DateRangeType = DateRangeType,
                Typeface = GetTypeface(FontRegularResource),
                MinValue = bgMinValue,
                IsAnimated = false
            };

            if (IsPdr)
            {
                chart.BackgroundColor = ((Color) Application.Current.Resources["Gray4Color"]).ToSKColor();
            }

            // Rounding happens after the floor is applied, so the final top is the rounded value
            // of the larger of the two.
            chart.MaxValue = RoundUpMaxValue(chart.MaxValue);

            return chart;
        }

        /// <summary>
        /// Reduces the stored target ranges to those inside the date range: one per clock hour for
        /// spans up to two days, or one per calendar day otherwise, keeping the latest in each
        /// group. If nothing covers the start of the span, a range stamped at startTime is added.
        /// It takes the values of the last range dated before startTime's day, or of the list's
        /// first element when there is none earlier. Example for one day from 00:00 with ranges at
        /// 09:10, 09:40 and 14:00: the groups keep 09:40 and 14:00, and since 09:40 is more than
        /// four hours after 00:00, a start range is appended.
        /// </summary>
        private List<BGTargetRange> GetFilteredBgRange(DateRange dateRange, List<BGTargetRange> bgTargetRange,
            DateTimeOffset startTime)
        {
            List<BGTargetRange> dailyRanges = null;
            // Half-open window: a range dated exactly at EndDateTime is left out.
            var temp = bgTargetRange.OrderBy(x => x.DateTimeOffset).Where(x => x.DateTimeOffset >= dateRange.StartDateTime)
                .Where(x => x.DateTimeOffset < dateRange.EndDateTime);
            // Carry-in source: the latest range dated on a day before the first day, used to
            // extend an earlier setting into the span.
            var bgTarget = bgTargetRange.OrderBy(x => x.DateTimeOffset).Where(x => x.DateTimeOffset.Date < startTime.Date)
                .LastOrDefault();

            bool newTargetRanges = false;
            var range = dateRange.End.Subtract(dateRange.Start);
            if (range.Days <= 2)
            {
                dailyRanges = temp.OrderBy(x => x.DateTimeOffset)
                    .GroupBy(x => x.DateTimeOffset.Date.AddHours((int) x.DateTimeOffset.TimeOfDay.TotalHours))
                    .Select(hourGroup => hourGroup.LastOrDefault()).ToList();
                // Hourly mode needs a start range when the list is empty or its first entry begins
                // more than four hours after startTime, the same four hours HourlyEntries uses per
                // segment.
                newTargetRanges = dailyRanges.Count == 0 || dailyRanges.Count > 0 && dailyRanges[0].DateTimeOffset.DateTime > startTime.DateTime.AddHours(4);
            }
            else
            {
                dailyRanges = temp.GroupBy(x => x.DateTimeOffset.Date, (key, g) =>
                    {
                        return g.OrderByDescending(e => e.DateTimeOffset).FirstOrDefault();
                    }
                ).ToList();
                // Daily mode needs a start range when no entry lies on startTime's own date.
                newTargetRanges = dailyRanges.Count == 0 || dailyRanges.Count > 0 && dailyRanges[0].DateTimeOffset.Date != startTime.Date;
            }

            if (newTargetRanges)
            {
                if (bgTarget != null)
                {
                    dailyRanges.Add(new BGTargetRange(startTime, bgTarget.TargetBgLow, bgTarget.TargetBgHigh));
                }
                else
                {
                    // bgTargetRange[0] is the first element in the caller's list order, not the
                    // earliest by date.
                    dailyRanges.Add(new BGTargetRange(startTime, bgTargetRange[0].TargetBgLow, bgTargetRange[0].TargetBgHigh));
                }
            }

            // The sort key is the date alone and OrderBy is stable, so entries on one day keep
            // their order and an appended start range stays after the others from that day.
            return dailyRanges.OrderBy(x => x.DateTimeOffset.Date).ToList();
        }

        /// <summary>
        /// Flattens the daily summaries into one list of readings ordered by summary date, records
        /// the highest reading, then dispatches on the range type; each builder also replaces
        /// BgPoints. Range types other than the four listed give an empty series list.
        /// </summary>
        protected override IEnumerable<ChartSerie> GenerateEntries(DateRange dateRange, IList<object> logSummary)
        {
            var chartSeriesList = new List<ChartSerie>();
            // Current culture used for day names and labels; the builders receive it as it is.
            var asd =  IoCRegistry.Locate<ILocalize>()?.GetCurrentCultureInfo();
            // A null summary list becomes an empty reading list below, so the builders still emit
            // one slot per hour, day or week, each with value 0.
            List<DailyLoggingSummary> list =
                logSummary != null ? logSummary.Cast<DailyLoggingSummary>().ToList() : null;
            
            List<BloodGlucoseLogEntry> bGSummary = list?.OrderBy(x => x.DateTime).SelectMany(x => x.BloodGlucoseLoggingEntries).ToList();

            if (bGSummary?.Count > 0)
            {
                // Only updated when at least one reading exists.
                _maxBgValue = (float) bGSummary?.Max(x => x.Quantity.Value);
            }

            // Stored, and handed to the returned chart, because DrawBar and OnPaintSurface branch on
            // it long after this call.
            DateRangeType = dateRange.SpecialDateRange;
            var bgSummaryList = bGSummary == null ? new List<object>() : new List<object>(bGSummary);
            switch (dateRange.SpecialDateRange)
            {
                case DateRange.DateRangeType.Today:
                    chartSeriesList = HourlyEntries(dateRange, bgSummaryList, asd);
                    break;
                case DateRange.DateRangeType.Last7Days:
                    chartSeriesList = DailyEntries(dateRange, bgSummaryList, asd);
                    break;
                case DateRange.DateRangeType.Month:
                    chartSeriesList = WeeklyEntries(dateRange, bgSummaryList, asd);
                    break;
                case DateRange.DateRangeType.Custom:
                    chartSeriesList = CustomEntries(dateRange, bgSummaryList, asd);
                    break;
                default:
                    break;
            }

            return chartSeriesList;
        }

        /// <summary>
        /// Walks the span in blocks of interval hours and adds one TargetRanges entry per block
        /// through UpdateTargetRange. The latest range starting inside a block is used, and its low
        /// and high carry forward to later blocks that have none. targetBgLow and targetBgHigh are
        /// parameters, so reassigning them leaves the caller's values unchanged. Example: interval
        /// 4 over a 24-hour day gives six blocks, 00:00 to 03:59:59.999, 04:00 to 07:59:59.999, and
        /// so on.
        /// </summary>
        private void GetHourlyTargetRange(DateRange dateRange, List<BGTargetRange> filteredBgRange, int interval,
            BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                var segmentStart = dateRange.StartDateTime.DateTime;
                var segmentEnd = dateRange.StartDateTime.DateTime.AddHours(interval - 1).AddMinutes(59).AddSeconds(59)
                    .AddMilliseconds(999);
                var countHours = 0;

                // Rounded up, so a span ending part way through an hour still gets that hour
                // counted.
                var totalHours = Math.Ceiling((dateRange.End.DateTime - dateRange.Start.DateTime).TotalHours);
                while (countHours < totalHours)
                {
                    // The end is compared with <, so a range at the very last millisecond of a
                    // block is not matched.
                    var segmentTargetRanges = filteredBgRange.Where(x => x.DateTimeOffset.DateTime >= segmentStart)
                        .Where(x => x.DateTimeOffset.DateTime < segmentEnd);
                    bool newRecord = segmentTargetRanges.Count() > 0;
                    var targetRange = segmentTargetRanges.LastOrDefault();

                    if (newRecord)
                    {
                        targetBgLow = targetRange?.TargetBgLow;
                        targetBgHigh = targetRange?.TargetBgHigh;
                    }

                    UpdateTargetRange(targetRange, segmentStart, segmentEnd, newRecord, targetBgLow,
                        targetBgHigh);
                    countHours = countHours + interval;
                    segmentStart = dateRange.StartDateTime.DateTime.AddHours(countHours);
                    segmentEnd = segmentStart.AddHours(Convert.ToDouble(interval) - 1).AddMinutes(59)
                        .AddSeconds(59)
                        .AddMilliseconds(999);
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error Initializing DrawHourlyStripLine", e);
            }
        }

        /// <summary>
        /// Adds one TargetRanges entry per calendar day of the span, both end dates included. It
        /// uses the first range dated that day, or carries forward the last low and high. Example:
        /// Monday to Sunday gives a date difference of 6 and seven entries.
        /// </summary>
        private void GetDailyTargetRange(DateRange dateRange, List<BGTargetRange> filteredBgRange, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                var segmentStart = dateRange.StartDateTime.DateTime;
                var segmentEnd = segmentStart.AddDays(1);
                for (var i = 0; i <= Math.Abs((dateRange.EndDateTime.DateTime.Date - dateRange.StartDateTime.DateTime.Date).TotalDays); i++)
                {
                    var segmentTargetRanges =
                        filteredBgRange.Where(x => x.DateTimeOffset.Date.Date.Equals(segmentStart));
                    bool newRecord = segmentTargetRanges.Count() > 0;
                    var targetRange = segmentTargetRanges.FirstOrDefault();
                    if (newRecord)
                    {
                        targetBgLow = targetRange?.TargetBgLow;
                        targetBgHigh = targetRange?.TargetBgHigh;
                    }

                    // Each day's segment ends one millisecond before the next day begins.
                    UpdateTargetRange(targetRange, segmentStart, segmentEnd.AddMilliseconds(-1), newRecord, targetBgLow,
                        targetBgHigh);

                    segmentStart = segmentEnd;
                    segmentEnd = segmentStart.AddDays(1);
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error Initializing DrawDailyStrpLine", e);
            }
        }

        /// <summary>
        /// Adds one TargetRanges entry per block of interval days, starting at the span start. The
        /// loop runs until the block start passes today's date, not the span end. The latest range
        /// dated inside a block wins; otherwise the last low and high carry forward.
        /// </summary>
        private void GetWeeklyTargetRange(DateRange dateRange, List<BGTargetRange> filteredBgRange, int interval,
            BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                var segmentStart = dateRange.Start.DateTime;
                while (segmentStart.Date <= DateTime.Today.Date)
                {
                    var segmentEnd = segmentStart.AddDays(interval);
                    // Dates are compared at day precision, so a block covers interval whole days
                    // from its start date.
                    var segmentTargetRanges = filteredBgRange.Where(x => x.DateTimeOffset.Date.Date >= segmentStart.Date)
                        .Where(x => x.DateTimeOffset.Date.Date < segmentEnd);
                    bool newRecord = segmentTargetRanges.Count() > 0;
                    var targetRange = segmentTargetRanges.LastOrDefault();
                    if (newRecord)
                    {
                        targetBgLow = targetRange?.TargetBgLow;
                        targetBgHigh = targetRange?.TargetBgHigh;
                    }

                    // Unlike the hourly and daily walkers, the block end passed here is the next
                    // block's start itself, with no millisecond taken off.
                    UpdateTargetRange(targetRange, segmentStart, segmentEnd, newRecord, targetBgLow, targetBgHigh);

                    segmentStart = segmentEnd;
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error Initializing DrawWeeklyStripLine", e);
            }
        }
        
        /// <summary>
        /// Builds one slot per hour of the span. Each slot's entry value is the sum of that hour's
        /// readings, and its readings become one BgPoints list. Hour h goes to series h % 4, so 24
        /// hours make four series of six entries each, and BgPoints is then reordered to match that
        /// layout.
        /// </summary>
        protected override List<ChartSerie> HourlyEntries(DateRange dateRange, List<object> hourlybgEntries, CultureInfo cultureInfo)
        {
            var chartDataEntries = new List<ChartSerie>();
            try
            {
                var filteredBgRange = GetFilteredBgRange(dateRange, AppPreferencesService.GetBGTargetRanges(), dateRange.StartDateTime);
                var  recentBgRange = AppPreferencesService.GetBGTargetRanges().OrderByDescending(x => x.DateTimeOffset).FirstOrDefault();

                // Starting band values: those of the first filtered range, or else the newest
                // stored range; the hourly walker carries them forward.
                var targetBgLow = filteredBgRange?.FirstOrDefault()?.TargetBgLow ?? recentBgRange?.TargetBgLow;
                var targetBgHigh = filteredBgRange?.FirstOrDefault()?.TargetBgHigh ?? recentBgRange?.TargetBgHigh;
                var newSerieEntryList = hourlybgEntries?.Cast<BloodGlucoseLogEntry>().ToList();
                var hours = Math.Ceiling((dateRange.End - dateRange.Start).TotalHours);

                // Four hours per label group, and also the number of series.
                var hourInterval = 4;
                var snippetCounter = 1;
                var startTime = dateRange.Start.DateTime;
                // 12-hour labels use the "hh tt" pattern, such as "09 AM" under an English
                // culture.
                var startTimeLabel = Is24HourFormat() ? BundleResourceManager.TranslateTime(startTime) : startTime.ToString("hh tt");
                var graphCount = 1;
                BgPoints = new Queue<List<BloodGlucoseLogEntry>>();
                // Report charts only: TargetRanges gets one band per four-hour block before the
                // slots are built.
                if (IsPdr)
                {
                    GetHourlyTargetRange(dateRange, filteredBgRange, hourInterval, targetBgLow, targetBgHigh);
                }
                for (var a = 1; a <= hours; a++)
                {
                    // Both ends are inclusive: from the hour start to one millisecond before the
                    // next hour.
                    var filteredBgEntries = newSerieEntryList?.Where(x => x.DateTime >= startTime && x.DateTime <= startTime.AddHours(1).AddMilliseconds(-1));
                    // One list per hour, empty when the hour has no readings, so the queue holds
                    // one entry per hour slot.
                    BgPoints.Enqueue(new List<BloodGlucoseLogEntry>((filteredBgEntries == null || filteredBgEntries.Count() <= 0) ? new List<BloodGlucoseLogEntry>() : filteredBgEntries));

                    //Bottom Data Point
                    var chartEntries = new List<ChartEntry>();

                    // graphCount counts hours from 1. On the 4th, 8th and later multiples, the
                    // label moves to the next hour's time, so hours 0, 4, 8 (series 0) carry their
                    // own time; for example, hours 3 to 6 all get the label of hour 4.
                    if (graphCount % hourInterval == 0)
                    {
                        startTimeLabel = Is24HourFormat() ? BundleResourceManager.TranslateTime(startTime.AddHours(1)) : startTime.AddHours(1).ToString("hh tt");
                    }

                    if (filteredBgEntries == null || filteredBgEntries != null && filteredBgEntries.Count() == 0)
                    {
                        chartEntries.Add(new ChartEntry(0) { Label = startTimeLabel });
                    }
                    else
                    {
                        // Sum, not max: with several readings the bar top is their sum, which is
                        // why DrawBar places each reading from its own value in that case.
                        chartEntries.Add(new ChartEntry((float) filteredBgEntries.Sum(x => x.Quantity.Value)) { Label = startTimeLabel });
                    }

                    // snippetCounter 1 to 4 selects series index 0 to 3; the first four hours
                    // create the series and later hours append to them.
                    if (snippetCounter <= hourInterval)
                    {
                        if (chartDataEntries.Count >= snippetCounter)
                        {
                            var tempCoreEntries = new List<ChartEntry>();
                            var index = snippetCounter - 1;
                            tempCoreEntries.AddRange(chartDataEntries[index].Entries.ToList());
                            tempCoreEntries.AddRange(chartEntries);
                            chartDataEntries[index].Entries = tempCoreEntries;
                        }
                        else
                        {
                            chartDataEntries.Add(new ChartSerie()
                            {
                                Entries = chartEntries,
                                Color = ((Color) Application.Current.Resources["BgPointColor"]).ToSKColor()
                            });
                        }
                    }
                    else
                    {
                        // The fifth position wraps to series 0; the increment below then moves on
                        // to series 1 for the next hour.
                        snippetCounter = 1;
                        var tempCoreEntries = new List<ChartEntry>();
                        var index = snippetCounter - 1;
                        tempCoreEntries.AddRange(chartDataEntries[index].Entries.ToList());
                        chartEntries[0].Label = startTimeLabel;
                        tempCoreEntries.AddRange(chartEntries);
                        chartDataEntries[index].Entries = tempCoreEntries;
                    }

                    snippetCounter++;
                    graphCount++;

                    startTime = startTime.AddHours(1);
                }

                // Reorders the hour lists series by series: for 24 hours the queue becomes hours
                // 0, 4, 8, 12, 16, 20, then 1, 5, 9 and so on.
                var tempBgPoints = new List<List<BloodGlucoseLogEntry>>();
                var dataPoints = BgPoints.ToList();
                // hours / 4 is a double; the second bound on dataPoints.Count stops a short last
                // column from indexing past the list.
                var entriesPerSnippet = hours / hourInterval;
                for (var a = 0; a < hourInterval; a++)
                {
                    for (var b = 0; b < entriesPerSnippet && a + hourInterval * b < dataPoints.Count; b++)
                    {
                        tempBgPoints.Add(dataPoints[a + hourInterval * b]);
                    }
                }

                BgPoints = new Queue<List<BloodGlucoseLogEntry>>(tempBgPoints);
            }
            catch (Exception e)
            {
                Logger.Error("Error setting hourly bg entries ", e);
            }

            return chartDataEntries;
        }

        /// <summary>
        /// One slot per calendar day, both end dates included. The entry value is the day's highest
        /// reading (0 when there is none), and the label joins the culture's abbreviated day name
        /// with the day of month, such as "Mon 5". All days share a single series, so BgPoints
        /// stays in day order.
        /// </summary>
        protected override List<ChartSerie> DailyEntries(DateRange dateRange, List<object> dailyBgEntries, CultureInfo cultureInfo)
        {
            var chartSerieList = new List<ChartSerie>();
            try
            {
                var filteredBgRange = GetFilteredBgRange(dateRange, AppPreferencesService.GetBGTargetRanges(), dateRange.StartDateTime);
                var recentBgRange = AppPreferencesService.GetBGTargetRanges().OrderByDescending(x => x.DateTimeOffset)
                    .FirstOrDefault();
                var targetBgLow = filteredBgRange?.FirstOrDefault()?.TargetBgLow ?? recentBgRange?.TargetBgLow;
                var targetBgHigh = filteredBgRange?.FirstOrDefault()?.TargetBgHigh ?? recentBgRange?.TargetBgHigh;

                var bgSummaryList = dailyBgEntries?.Cast<BloodGlucoseLogEntry>().ToList();
                // This is a date difference, so Monday to Sunday gives 6 and the loop runs 7
                // times.
                var days = (dateRange.End.Date - dateRange.Start.Date).TotalDays;
                int i = 0;
                var chartEntries = new List<ChartEntry>();
                BgPoints = new Queue<List<BloodGlucoseLogEntry>>();
                if (IsPdr)
                {
                    GetDailyTargetRange(dateRange, filteredBgRange, targetBgLow, targetBgHigh);
                }

                while (i <= days)
                {
                    var bgDailyEntryList = bgSummaryList?.Where(x => x.DateTime.Date.Equals(dateRange.Start.Date.AddDays(i)));
                    BgPoints.Enqueue(new List<BloodGlucoseLogEntry>((bgDailyEntryList == null || bgDailyEntryList.Count() <= 0) ? new List<BloodGlucoseLogEntry>() : bgDailyEntryList));

                    var dayOfTheWeek = (int) dateRange.Start.Date.AddDays(i).DayOfWeek;
                    var dayOfTheMonth = dateRange.Start.Date.AddDays(i).Date.Day;

                    float? value = 0;
                    if (bgDailyEntryList != null && bgDailyEntryList.Count() > 0)
                    {
                        // Quantity is null-propagated, so Max over nullable values skips readings
                        // that have no quantity.
                        value = (float?) bgDailyEntryList.Max(x => x.Quantity?.Value);
                    }

                    var dailyDate = cultureInfo.DateTimeFormat.AbbreviatedDayNames[dayOfTheWeek] + " " + dayOfTheMonth.ToString();
                    chartEntries.Add(new ChartEntry(value) {Label = dailyDate});
                    i++;
                }

                chartSerieList.Add(new ChartSerie()
                {
                    Entries = chartEntries,
                    Color = ((Color) Application.Current.Resources["BgPointColor"]).ToSKColor()
                });
            }
            catch (Exception e)
            {
                Logger.Error("Error setting daily bg entries ", e);
            }

            return chartSerieList;
        }

        /// <summary>
        /// Steps through the span seven days at a time, one slot per week from the span start. Each
        /// slot takes the highest reading whose date lies within its seven days. Example: June 1 to
        /// June 30 has a date difference of 29, which gives weeks at offsets 0, 7, 14, 21 and 28:
        /// five slots, the last running into July.
        /// </summary>
        protected override List<ChartSerie> WeeklyEntries(DateRange dateRange, List<object> weeklyBgEntries, CultureInfo cultureInfo)
        {
            var chartSerieList = new List<ChartSerie>();
            try
            {
                var bgTargetRangeList = AppPreferencesService.GetBGTargetRanges();
                var filteredBgRange = GetFilteredBgRange(dateRange, bgTargetRangeList, dateRange.StartDateTime);
                var recentBgRange = bgTargetRangeList.OrderByDescending(x => x.DateTimeOffset).FirstOrDefault();

                var targetBgLow = filteredBgRange?.FirstOrDefault()?.TargetBgLow ?? recentBgRange?.TargetBgLow;
                var targetBgHigh = filteredBgRange?.FirstOrDefault()?.TargetBgHigh ?? recentBgRange?.TargetBgHigh;

                var bgSummaryList = weeklyBgEntries?.Cast<BloodGlucoseLogEntry>().ToList();

                var days = (dateRange.End.Date - dateRange.Start.Date).TotalDays;
                var i = 0;
                var chartEntries = new List<ChartEntry>();
                BgPoints = new Queue<List<BloodGlucoseLogEntry>>();

                if (IsPdr)
                {
                    // Report charts only: one band per seven-day block.
                    GetWeeklyTargetRange(dateRange, filteredBgRange, 7, targetBgLow, targetBgHigh);
                }

                while (i <= days)
                {
                    var startDate = dateRange.Start.DateTime;
                    var startTime = startDate.AddDays(i);
                    var endTime = startTime.AddDays(7).AddMilliseconds(-1);

                    // Reading dates are cut to midnight before comparing, so a reading late on the
                    // seventh day still falls in its week.
                    var bgWeeklyEntriesList = bgSummaryList?.Where(x => x.DateTime.Date >= startTime && x.DateTime.Date <= endTime);
                    BgPoints.Enqueue(new List<BloodGlucoseLogEntry>((bgWeeklyEntriesList == null || bgWeeklyEntriesList.Count() <= 0) ? new List<BloodGlucoseLogEntry>() : bgWeeklyEntriesList));

                    var month = dateRange.Start.Date.AddDays(i).Month;
                    var day = dateRange.Start.Date.AddDays(i).Date.Day;

                    float? value = 0;
                    if (bgWeeklyEntriesList != null && bgWeeklyEntriesList.Count() > 0)
                    {
                        value = (float?) (bgWeeklyEntriesList.Max(x => x.Quantity?.Value));
                    }

                    // The label is built from the month and day of the week's first date.
                    chartEntries.Add(new ChartEntry(value)
                    {
                        Label = WeeklySeriesLabel(month, day, cultureInfo)
                    });
                    // Weekly
                    i = i + 7;
                }

                chartSerieList.Add(new ChartSerie()
                {
                    Entries = chartEntries,
                    Color = ((Color) Application.Current.Resources["BgPointColor"]).ToSKColor()
                });
            }
            catch (Exception e)
            {
                Logger.Error("Error setting monthly bg entries ", e);
            }

            return chartSerieList;
        }

        /// <summary>
        /// Bars must be emptied before base.DrawContent, since DrawBar appends to it during that
        /// call.
        /// </summary>
        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            Bars = new List<BgBar>();

            base.DrawContent(canvas, width, height);
        }

        /// <summary>
        /// Paints the shaded target band behind the bars and stores the entry value in
        /// CurrentValue, which DrawBar uses to scale low-to-high bars. Report charts draw all
        /// TargetRanges bands at once on the first call after CreateChart. Other charts draw one
        /// band from GraphicalBgMin and GraphicalBgMax whenever _index is 0.
        /// </summary>
        protected override void DrawBarArea(SKCanvas canvas, float headerHeight,
            SKSize itemSize, SKSize barSize, SKColor color, float origin, float value, float barX, float barY)
        {
            CurrentValue = value;
            if (IsPdr)
            {
                if (_bgRangeIndex == 0)
                {
                    float itemY = 0;
                    float actualWidth = 0;
                    for (var j = 0; j < TargetRanges.Count; j++)
                    {
                        // Band j is placed j item widths plus margins to the right of the first
                        // bar; GetBarDrawingProperties reads that band's low and high from
                        // TargetRanges[_bgRangeIndex].
                        var drawingValue = GetBarDrawingProperties(headerHeight, itemSize, barSize, origin, j == 0 ? barX : (itemSize.Width + Margin) * j + barX, barY, true);

                        var actualPoint = drawingValue.barPropertyPoint;
                        var actualSize = drawingValue.barPropertySize;
                        //draw bar
                        if (itemY != 0 && itemY + barX + Margin != actualPoint.X)
                        {
                            // itemY holds the previous band's X. A band that would start further
                            // right than that X plus barX plus Margin is pulled left to that
                            // point, so bands join without gaps. Example: previous X 40, barX 50
                            // and Margin 20 give 110.
                            if (itemY + barX + Margin < actualPoint.X)
                            {
                                actualPoint.X = itemY + barX + Margin;
                            }
                        }
                        else
                        {
                            // The first band, or one already at the expected X, sets the shared
                            // width barX + Margin.
                            actualWidth = (barX + Margin);
                        }
                        // Every band but the last is barX + Margin wide and the last is four times
                        // that, for example 70 and 280 with barX 50 and Margin 20.
                        canvas.DrawRoundRect(SKRect.Create(actualPoint,
                                new SKSize(j == TargetRanges.Count-1? actualWidth*4 : actualWidth, actualSize.Height)), 0, 0,
                            new SKPaint
                            {
                                Style = SKPaintStyle.Fill,
                                Color = ((Color) Application.Current.Resources["BgRangeColor"]).ToSKColor(),
                            }
                        );

                        itemY = actualPoint.X;
                        // Advancing once per band makes each band read its own TargetRanges entry;
                        // after the loop the index is non-zero, so later calls skip this block.
                        _bgRangeIndex += 1;
                    }
                }
            }
            else
            {
                // _index is 0 at the start of each Today pass and on every call for the other
                // range types, so for those the band is repainted at each bar's position.
                if (_index == 0)
                {
                    // A single band, ten bar steps wide, using the preferred unit's target limits.
                    var drawingValue = GetBarDrawingProperties(headerHeight, itemSize, barSize, origin, barX, barY, true);

                    var actualPoint = drawingValue.barPropertyPoint;
                    var actualSize = drawingValue.barPropertySize;
                    //draw bar
                    canvas.DrawRoundRect(SKRect.Create(actualPoint,
                            new SKSize((barX + Margin) * 10, actualSize.Height)), 0, 0,
                        new SKPaint
                        {
                            Style = SKPaintStyle.Fill,
                            Color = ((Color) Application.Current.Resources["BgRangeColor"]).ToSKColor(),
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Draws one slot's readings. It takes the list at the head of BgPoints, draws it, records
        /// hit rectangles in Bars, then moves the head to the tail, so each call consumes the next
        /// slot. Today charts plot each reading as a dot. Other ranges draw a rounded bar from the
        /// lowest to the highest reading, or a dot when there is a single reading or all readings
        /// are equal.
        /// </summary>
        protected override void DrawBar(ChartSerie serie, SKCanvas canvas,
            float headerHeight, float itemX, SKSize itemSize, SKSize barSize, float origin, float barX, float barY,
            SKColor color)
        {
            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = color,
            })
            {
                var drawingValue = GetBarDrawingProperties(headerHeight, itemSize, barSize, origin, barX, barY);

                var actualPoint = drawingValue.point;
                var actualSize = drawingValue.size;
                // Dot radius in pixels; hit rectangles are 48 by 48 around each dot.
                var graphicsValueRawData = 24;
                if (DateRangeType == DateRange.DateRangeType.Today)
                {
                    // Counts bars within a pass and returns to 0 after the last one, which is when
                    // DrawBarArea repaints the non-report band.
                    _index = _index + 1;
                    if (_index == BgPoints.Count)
                    {
                        _index = 0;
                    }

                    // Only the head list is used, since the loop body always ends at the break
                    // below.
                    foreach (var list in BgPoints)
                    {
                        // An empty hour, or one holding a single zero reading, still adds a
                        // zero-size Bars entry, stamped with the current time.
                        if (list.Count == 0 || (list.Count == 1 && list[0].Quantity?.Value == 0))
                        {
                            canvas.DrawCircle(actualPoint.X, actualPoint.Y, 0, new SKPaint {Color = SKColor.Empty});
                            Bars.Add(new BgBar()
                            {
                                BarLayout = new Rectangle((int) actualPoint.X, (int) actualPoint.Y, 0, 0),
                                Value = 0,
                                MaxValue = 0,
                                MinValue = 0,
                                Average = 0,
                                IsSingleUnit = true,
                                DateTime = DateTime.Now
                            });
                        }
                        else if (list.Count == 1)
                        {
                            // A lone reading equals the entry's sum, so the bar top
                            // (actualPoint.Y) is its height and the dot is centred there.
                            canvas.DrawCircle(actualPoint.X + actualSize.Width / 2, actualPoint.Y,
                                graphicsValueRawData, paint);
                            Bars.Add(new BgBar()
                            {
                                BarLayout =
                                    new Rectangle((int) actualPoint.X + actualSize.Width / 2 - graphicsValueRawData,
                                        (int) actualPoint.Y - graphicsValueRawData,
                                        2 * graphicsValueRawData, 2 * graphicsValueRawData),
                                Value = (float) list[0].Quantity.Value,
                                MaxValue = (float) list.Max(x => x.Quantity.Value),
                                MinValue = (float) list.Min(x => x.Quantity.Value),
                                Average = (float) (list.Sum(x => x.Quantity.Value) / list.Count),
                                IsSingleUnit = true,
                                DateTime = list[0].DateTime
                            });
                        }
                        else
                        {
                            foreach (var item in list)
                            {
                                // With several readings the bar top holds their sum, so each
                                // reading's Y is computed from MaxValue instead.
                                var pointValue = (float) item.Quantity?.Value;
                                var maxYvalue = MaxValue;
                                // scale the value is the graph is inverted do +
                                var pointY = Math.Abs((maxYvalue - pointValue) * (origin - headerHeight) / maxYvalue) + Margin;
                                // pointY is the dot's top edge, so its centre is one radius lower,
                                // and the hit rectangle starts at pointY.
                                canvas.DrawCircle(actualPoint.X + actualSize.Width / 2, pointY + graphicsValueRawData, graphicsValueRawData, paint);
                                Bars.Add(new BgBar()
                                {
                                    BarLayout =
                                        new Rectangle((int) actualPoint.X + actualSize.Width / 2 - graphicsValueRawData,
                                            (int) pointY,
                                            2 * graphicsValueRawData, 2 * graphicsValueRawData),
                                    Value = pointValue,
                                    MaxValue = pointValue,
                                    MinValue = pointValue,
                                    Average = pointValue,
                                    IsSingleUnit = true,
                                    DateTime = item.DateTime
                                });
                            }
                        }

                        break;
                    }

                    // move to the next points
                    BgPoints.Enqueue(BgPoints.Dequeue());
                }
                else
                {
                    // For the other range types, only the head list is drawn as well, with at most
                    // one shape per slot.
                    foreach (var list in BgPoints)
                    {
                        if (list?.Count > 1)
                        {
                            // maxY takes the lowest reading and minY the highest; invert and
                            // maxInvert are their distances below MaxValue.
                            var maxY = list.Min(x => x.Quantity?.Value);
                            var minY = list.Max(x => x.Quantity?.Value);


                            var maxYvalue = MaxValue;
                            var invert = maxYvalue - (float) maxY.Value;
                            var maxInvert = maxYvalue - (float) minY.Value;
                            // All readings are equal, so a dot is drawn at the bar top, whose
                            // value is that reading.
                            if (maxY == minY)
                            {
                                canvas.DrawCircle(actualPoint.X + actualSize.Width / 2, actualPoint.Y,
                                    graphicsValueRawData, paint);
                                Bars.Add(new BgBar()
                                {
                                    BarLayout =
                                        new Rectangle((int) actualPoint.X + actualSize.Width / 2 - graphicsValueRawData,
                                            (int) actualPoint.Y - graphicsValueRawData,
                                            2 * graphicsValueRawData, 2 * graphicsValueRawData),
                                    Value = CurrentValue,
                                    MaxValue = (float) list.Max(x => x.Quantity.Value),
                                    MinValue = (float) list.Min(x => x.Quantity.Value),
                                    Average = (float) (list.Sum(x => x.Quantity.Value) / list.Count),
                                    IsSingleUnit = true,
                                    DateTime = list[0].DateTime
                                });
                                break;
                            }
                            else
                            {
                                // pointY is the Y of the highest reading and the top of the range
                                // bar.
                                var pointY = Math.Abs(maxInvert * (origin - headerHeight) / maxYvalue) + Margin;
                                // Height is (highest − lowest) × bar height / CurrentValue, the
                                // reading span in the bar's pixels per unit. Example: readings 80
                                // and 200, entry value 200 and bar height 400 give 120 × 2 = 240
                                // pixels. The bar is two thirds of barSize wide and shifted right
                                // by Margin.
                                canvas.DrawRoundRect(
                                    SKRect.Create(new SKPoint(actualPoint.X + Margin, pointY),
                                        new SKSize((barSize.Width * 2 / 3), (invert - maxInvert) * actualSize.Height / CurrentValue)),
                                    CornerRadius, CornerRadius, paint);
                                // IsSingleUnit is not set here; OnPaintSurface reads it to choose
                                // the highest, average and lowest tooltip for this bar.
                                Bars.Add(new BgBar()
                                {
                                    BarLayout = new Rectangle((int) (actualPoint.X + Margin), (int) pointY, (int) (barSize.Width * 2 / 3), (int) ((invert - maxInvert) * actualSize.Height / CurrentValue)),
                                    Value = CurrentValue,
                                    MaxValue = (float) list.Max(x => x.Quantity.Value),
                                    MinValue = (float) list.Min(x => x.Quantity.Value),
                                    Average = (float) (list.Sum(x => x.Quantity.Value) / list.Count),
                                    DateTime = list[0].DateTime
                                });
                                break;
                            }
                        }
                        else if (list?.Count > 0 && CurrentValue != 0)
                        {
                            // A single reading is the entry value itself, so the dot sits at the
                            // bar top.
                            canvas.DrawCircle(actualPoint.X + actualSize.Width / 2, actualPoint.Y,
                                graphicsValueRawData, paint);
                            Bars.Add(new BgBar()
                            {
                                BarLayout =
                                    new Rectangle((int) actualPoint.X + actualSize.Width / 2 - graphicsValueRawData,
                                        (int) actualPoint.Y - graphicsValueRawData,
                                        2 * graphicsValueRawData, 2 * graphicsValueRawData),
                                Value = CurrentValue,
                                MaxValue = (float) list.Max(x => x.Quantity.Value),
                                MinValue = (float) list.Min(x => x.Quantity.Value),
                                Average = (float) (list.Sum(x => x.Quantity.Value) / list.Count),
                                IsSingleUnit = true,
                                DateTime = list[0].DateTime
                            });
                        }
                        else
                        {
                            // Empty slot or zero entry value: an invisible zero-size shape plus a
                            // zero Bars entry.
                            canvas.DrawRoundRect(SKRect.Create(new SKPoint(actualPoint.X, actualPoint.Y), new SKSize(0, 0)), CornerRadius, CornerRadius,
                                new SKPaint { Color = SKColor.Empty });
                            Bars.Add(new BgBar()
                            {
                                BarLayout = new Rectangle(actualPoint.X, actualPoint.Y, 0, 0),
                                Value = 0,
                                MaxValue = 0,
                                MinValue = 0,
                                Average = 0
                            });
                        }

                        break;
                    }

                    // move to the next points
                    BgPoints.Enqueue(BgPoints.Dequeue());
                }
            }
        }

        /// <summary>
        /// Returns two geometries. The bar geometry has X at barX minus half the item width, Y at
        /// its top and a height of at least MinBarHeight. The band geometry runs from the band's
        /// high value down to its low value in screen Y. Report bands read
        /// TargetRanges[_bgRangeIndex], wrapping the index to 0 once it passes the end; otherwise
        /// GraphicalBgMin and GraphicalBgMax are used. Example in mg/dL with target 70 to 180,
        /// MaxValue 300, plot height 400 and Margin 20: high Y is 120 × 400 / 300 + 20 = 180, low Y
        /// is about 326.7, and the band is about 146.7 high.
        /// </summary>
        private (SKPoint point, SKSize size, SKPoint barPropertyPoint, SKSize barPropertySize) GetBarDrawingProperties(float headerHeight,
            SKSize itemSize, SKSize barSize, float origin, float barX, float barY, bool isBGRange = false)
        {
            var xValue = barX - itemSize.Width / 2;
            // Screen Y grows downward, so the smaller of origin and barY is the bar's top.
            var y = Math.Min(origin, barY);
            var height = Math.Max(MinBarHeight, Math.Abs(origin - barY));
            if (height < MinBarHeight)
            {
                height = MinBarHeight;
                if (y + height > Margin + itemSize.Height)
                {
                    y = headerHeight + itemSize.Height - height;
                }
            }

            BDQuantity targetBgHigh = null, targetBgLow = null;
            float pointBgRangeHighY = 0, pointBgRangeLowY = 0, pointBgRangeX = 0;
            try
            {
                if (IsPdr && isBGRange )
                {
                    if (_bgRangeIndex >= TargetRanges.Count)
                    {
                        _bgRangeIndex = 0;
                    }
                    if (TargetRanges.Count >= _bgRangeIndex + 1)
                    {
                        targetBgLow = TargetRanges[_bgRangeIndex]?.TargetBgLow;
                        targetBgHigh = TargetRanges[_bgRangeIndex]?.TargetBgHigh;
                    }
                }
                else
                {
                    targetBgHigh = GraphicalBgMax;
                    targetBgLow = GraphicalBgMin;
                }


                var maxYvalue = MaxValue;
                // A null limit makes the float cast throw; the catch logs it and the band fields
                // stay 0.
                var invertHigh = maxYvalue - (float) targetBgHigh?.Value;
                var invertLow = maxYvalue - (float) targetBgLow?.Value;
                pointBgRangeHighY = Math.Abs(invertHigh * (origin - headerHeight) / maxYvalue) + Margin;
                pointBgRangeLowY = Math.Abs(invertLow * (origin - headerHeight) / maxYvalue) + Margin;
                pointBgRangeX = xValue;
            }
            catch (Exception e)
            {
                Logging.Error("Error getting bar drawing  properties ", e);
            }

            // The band width runs from the band X to ten bar steps plus a Margin; DrawBarArea sets
            // its own widths and uses only this point and height.
            return (new SKPoint(xValue, y),
                new SKSize(barSize.Width, height),
                new SKPoint(pointBgRangeX, pointBgRangeHighY),
                new SKSize((barSize.Width + Margin) * 10 + Margin- pointBgRangeX, pointBgRangeLowY - pointBgRangeHighY)
                );
        }

        /// <summary>
        /// Appends one entry to TargetRanges per call. A found range gets the segment's
        /// MinTimeRange and MaxTimeRange. Otherwise a new range carries the forwarded low and high,
        /// stamped with the previous entry's time, or with the current time for the first entry.
        /// </summary>
        private void UpdateTargetRange(BGTargetRange targetRange, DateTimeOffset minTimeRange,
            DateTimeOffset maxTimeRange, bool newRecord, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                if (targetRange != null)
                {
                    targetRange.MinTimeRange = minTimeRange;
                    targetRange.MaxTimeRange = maxTimeRange;
                    TargetRanges.Add(targetRange);
                }
                else
                {
                    targetRange = new BGTargetRange(
                        TargetRanges.Count > 0
                            ? TargetRanges[TargetRanges.Count - 1].DateTimeOffset
                            : (DateTimeOffset) DateTime.Now, targetBgLow, targetBgHigh);
                    targetRange.MinTimeRange = minTimeRange;
                    targetRange.MaxTimeRange = maxTimeRange;
                    TargetRanges.Add(targetRange);
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error updating TargetRange ", e);
            }
        }

        /// <summary>
        /// Renders a report chart off screen and returns its first painted frame. The view is
        /// pushed below the visible page by a top margin equal to the page height. The task
        /// completes on the first PaintSurface of that off-screen view.
        /// </summary>
        public Task<SKImage> GetImage(StackLayout sl, DateRange dateRange, IList<object> logSummary)
        {
            var tcs = new TaskCompletionSource<SKImage>();
            try
            {
                // All view work runs on the main thread; the catch below only sees errors raised
                // while scheduling, since the lambda runs later.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Add a chartView
                    var bgChart = new BgChart();
                    var newChartView = new ChartView()
                    {
                        Margin = 20
                    };
                    // Hooked before the chart is assigned, so the view's first paint is not
                    // missed.
                    CompleteOnFirstPaint(newChartView, tcs);
                    // isPdr true selects the report styling and refills the static TargetRanges,
                    // which every other BgChart reads as well.
                    newChartView.Chart = bgChart.CreateChart(dateRange, logSummary,
                        LogDataType.BLOOD_GLUCOSE, newChartView, true);
                    // Sized from the main page: a quarter of its height and 60% of its width.
                    newChartView.HeightRequest = Application.Current.MainPage.Height / 4;
                    newChartView.WidthRequest = Application.Current.MainPage.Width * 0.6;
                    StackLayout chartStackLayout = new StackLayout()
                        {Margin = new Thickness(0, Application.Current.MainPage.Height, 0, 0)};
                    chartStackLayout.Children.Add(newChartView);
                    sl.Children.Add(chartStackLayout);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Draws the tooltip for the bar picked by ChartView_Touch on top of the chart. The box
        /// holds either a date, value and unit for a single reading, or three columns for highest,
        /// average and lowest, plus a pointer toward the bar. Widths come from measuring the texts
        /// with the paint for each style, and the box goes above the bar when its value lies in the
        /// lower half of the Y scale.
        /// </summary>
        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Nothing is drawn until a touch has picked a bar with a non-zero value, so zero-size
            // empty bars never show a tooltip.
            if (!_isGraphDrawn || _bar == null || _bar.Value == 0f || !(sender is ChartView)) return;
            var canvas = args.Surface.Canvas;

            var margin = 10;
            var cornerValue = 20;

            var contentPaint = MidIndigo14Paint(sender, args);
            var contentPaintBold = MidIndigo14BoldPaint(sender, args);
            var valuePaintBold = DarkIndigo16BoldPaint(sender, args);

            bool newToolTip = false;

            float xCoOrDate = 0;
            float yCoOrDate = 0;

            // widths
            float widthOfDateTextContent = 0;
            float heightOfTextContent = 0;
            // The chart shown by the view, whose Bars its own DrawBar filled; _bar comes from that
            // list.
            var bgMaybe = (BgChart) (sender as ChartView).Chart;

            var maxValue = AppResources.DataVisualizationHighest;
            var minValue = AppResources.DataVisualizationLowest;
            var averageValue = AppResources.DataVisualizationAverage;
            var spaceBar = "    ";

            var value = AppPreferencesService.GetPreferredBgUnit().ToString();

            var asd =  IoCRegistry.Locate<ILocalize>()?.GetCurrentCultureInfo();
            // The selected bar's time, formatted with the culture's short date pattern.
            var date = _bar.DateTime.Value.ToString(asd.DateTimeFormat.ShortDatePattern);
            // The leftmost and rightmost bar X, which bound where the box may be placed.
            var minXValue = (float) bgMaybe.Bars.Min(x => x.BarLayout.X);
            var maxXValue = (float) bgMaybe.Bars.Max(x => x.BarLayout.X);
            // Width of date String
            var minMaxLengthRefinement = 8;
            // Width of the three column labels; each label longer than eight characters is cut to
            // eight, with the digits of margin appended before measuring.
            var sizeMaxMinAvg = 
                contentPaintBold.MeasureText((maxValue.Length <= minMaxLengthRefinement ? maxValue : maxValue.Substring(0, minMaxLengthRefinement) + margin.ToString())) +
                contentPaintBold.MeasureText((averageValue.Length <= minMaxLengthRefinement ? averageValue : averageValue.Substring(0, minMaxLengthRefinement) + margin.ToString())) +
                contentPaintBold.MeasureText((minValue.Length <= minMaxLengthRefinement ? minValue : minValue.Substring(0, minMaxLengthRefinement) + margin.ToString()));
            // Month charts always size for the three-column layout, even for a single reading.
            var widthUsingDate = _bar.IsSingleUnit && DateRangeType != DateRange.DateRangeType.Month
                ? contentPaintBold.MeasureText(date)
                : sizeMaxMinAvg;

            var widthUsingValue = _bar.IsSingleUnit
                ? valuePaintBold.MeasureText(Math.Round(_bar.MaxValue, 2).ToString())
                : valuePaintBold.MeasureText(Math.Round(_bar.MaxValue, 2).ToString()) +
                  valuePaintBold.MeasureText(Math.Round(_bar.Average, 2).ToString()) +
                  valuePaintBold.MeasureText(Math.Round(_bar.MinValue, 2).ToString());


            // The unit text is counted three times, once per column.
            var unitLength = contentPaint.MeasureText(value) * 3;

            var maxWidth = widthUsingDate > widthUsingValue ? widthUsingDate : widthUsingValue;
            maxWidth = unitLength > maxWidth ? unitLength : maxWidth;

            // Box width is the widest of labels, values and units plus four spaces for
            // three-column boxes; a single-reading box is sized to the date plus two spaces.
            if (DateRangeType == DateRange.DateRangeType.Month)
            {
                widthOfDateTextContent = maxWidth + 4 * contentPaint.MeasureText(spaceBar);
            }
            else if (_bar.IsSingleUnit)
            {
                widthOfDateTextContent = contentPaint.MeasureText(date) + 2 * contentPaint.MeasureText(spaceBar);
            }
            else
            {
                widthOfDateTextContent = maxWidth + 4 * contentPaint.MeasureText(spaceBar);
            }

            // Height
            heightOfTextContent = 5 * margin * 4;
            // SetXCoOdForToolTip
            if (_bar.BarLayout.X + widthOfDateTextContent > maxXValue)
            {
                xCoOrDate = (float) minXValue;
            }

            // True when the box fits to the right of the bar before the last bar's X; it is passed
            // to SetXCoOdForToolTip with the bar bounds.
            newToolTip = _bar.BarLayout.X + widthOfDateTextContent < maxXValue;

            // True when the value is at most half of MaxValue; for example, with MaxValue 300 a
            // value of 120 leaves 180 ≥ 150, so the box goes above the bar.
            var averageOnTop = bgMaybe.MaxValue - (float) _bar.Value >= bgMaybe.MaxValue / 2;

            // setcoordinates
            xCoOrDate = SetXCoOdForToolTip(newToolTip, (float) minXValue, maxXValue, widthOfDateTextContent,
                (float) _bar.BarLayout.X, (float) _bar.BarLayout.Width);
            // Above: the box bottom meets the bar's top edge, with a box height of 200. Otherwise
            // a range bar's box starts at the bar's top and a dot's box starts just below the dot.
            if (averageOnTop)
            {
                yCoOrDate = (float) _bar.BarLayout.Y - heightOfTextContent;
            }
            else if (!_bar.IsSingleUnit)
            {
                yCoOrDate = (float) _bar.BarLayout.Y;
            }
            else
            {
                yCoOrDate = (float) (_bar.BarLayout.Y + _bar.BarLayout.Height);
            }


            // Fill first, then text, then the outline, so the border stays on top of the fill.
            canvas.DrawRoundRect(xCoOrDate, yCoOrDate, widthOfDateTextContent, heightOfTextContent,
                cornerValue, cornerValue, FillPaint);

            // Text Ordinates
            float textXOrdinate;
            var dualValueXordinate = xCoOrDate + contentPaintBold.MeasureText(spaceBar); // Starting Ordinate

            // Columns are a third of maxWidth plus one space apart.
            var dualValueXordinate1 = dualValueXordinate + maxWidth / 3 + contentPaint.MeasureText(spaceBar);
            var dualValueXordinate2 = dualValueXordinate1 + maxWidth / 3 + contentPaint.MeasureText(spaceBar);
            var valueCenterAlignVar =
                AdjustValueToCenter(value, contentPaint, Math.Round(_bar.MaxValue, 2).ToString(), valuePaintBold);

            // Three-column layout: labels at box top + 50, values at + 120 and units at + 160.
            if (DateRangeType == DateRange.DateRangeType.Month || !_bar.IsSingleUnit)
            {
                canvas.DrawText(
                    (maxValue.Length > minMaxLengthRefinement
                         ? maxValue.Substring(0, minMaxLengthRefinement) + ".. "
                         : maxValue),
                    dualValueXordinate + margin, yCoOrDate + 5 * margin,
                    contentPaintBold);
                canvas.DrawText(
                    (averageValue.Length > minMaxLengthRefinement
                         ? averageValue.Substring(0, minMaxLengthRefinement) + ".. "
                         : averageValue),
                    dualValueXordinate1 + margin, yCoOrDate + 5 * margin,
                    contentPaintBold);
                canvas.DrawText(
                    (minValue.Length > minMaxLengthRefinement
                         ? minValue.Substring(0, minMaxLengthRefinement) + ".. "
                         : minValue),
                    dualValueXordinate2 + margin, yCoOrDate + 5 * margin,
                    contentPaintBold);
                var averageCenterAlignVar =
                    AdjustValueToCenter(value, contentPaint, Math.Round(_bar.Average, 2).ToString(),
                        valuePaintBold);
                var minCenterAlignVar =
                    AdjustValueToCenter(value, contentPaint, Math.Round(_bar.MinValue, 2).ToString(),
                        valuePaintBold);
                // Metric value
                canvas.DrawText(Math.Round(_bar.MaxValue, 2).ToString(),
                    dualValueXordinate + valueCenterAlignVar + margin, yCoOrDate + 12 * margin, valuePaintBold);
                canvas.DrawText(Math.Round(_bar.Average, 2).ToString(),
                    dualValueXordinate1 + averageCenterAlignVar + margin, yCoOrDate + 12 * margin, valuePaintBold);
                canvas.DrawText(Math.Round(_bar.MinValue, 2).ToString(),
                    dualValueXordinate2 + minCenterAlignVar + margin, yCoOrDate + 12 * margin, valuePaintBold);

                canvas.DrawText(value, dualValueXordinate + margin, yCoOrDate + 16 * margin,
                    contentPaint);
                canvas.DrawText(value, dualValueXordinate1 + margin, yCoOrDate + 16 * margin,
                    contentPaint);
                canvas.DrawText(value, dualValueXordinate2 + margin, yCoOrDate + 16 * margin,
                    contentPaint);
            }
            else
            {
                // Single reading: date, value and unit are stacked at the same Y steps as the
                // columns.
                textXOrdinate = dualValueXordinate;
                canvas.DrawText(date, textXOrdinate, yCoOrDate + 5 * margin, contentPaintBold);
                // Metric value
                canvas.DrawText(Math.Round(_bar.MaxValue, 2).ToString(), textXOrdinate + valueCenterAlignVar,
                    yCoOrDate + 12 * margin, valuePaintBold);
                // Unit
                canvas.DrawText(value, textXOrdinate, yCoOrDate + 16 * margin, contentPaint);
            }

            canvas.DrawRoundRect(xCoOrDate, yCoOrDate, widthOfDateTextContent, heightOfTextContent,
                cornerValue, cornerValue, StrokePaint);

            var trianglePath = new SKPath {FillType = SKPathFillType.EvenOdd};
            var toolTipMidValue = (float) _bar.BarLayout.X + (float) _bar.BarLayout.Width / 2;

            // For a dot with the box below it, the pointer tip sits 20 above the box top and
            // points up; in every other case it hangs 20 below the box bottom.
            if (!averageOnTop && _bar.IsSingleUnit)
            {
                trianglePath.MoveTo(toolTipMidValue, yCoOrDate - 2 * margin);
                trianglePath.LineTo(toolTipMidValue - margin, yCoOrDate + 10);
                trianglePath.LineTo(toolTipMidValue + margin, yCoOrDate + 10);
                trianglePath.MoveTo(toolTipMidValue, yCoOrDate - 2 * margin);

                // Triangle
                canvas.DrawPath(trianglePath, FillPaint);
                // Only the two slanted edges are stroked, not the base, so the pointer joins the
                // box outline without a line across it.
                canvas.DrawLine(toolTipMidValue, yCoOrDate - 2 * margin, toolTipMidValue - margin, yCoOrDate,
                    PathStroke);
                canvas.DrawLine(toolTipMidValue, yCoOrDate - 2 * margin, toolTipMidValue + margin, yCoOrDate,
                    PathStroke);
            }
            else
            {
                trianglePath.MoveTo(toolTipMidValue, yCoOrDate + heightOfTextContent + 2 * margin);
                trianglePath.LineTo(toolTipMidValue - margin, yCoOrDate + heightOfTextContent - 10);
                trianglePath.LineTo(toolTipMidValue + margin, yCoOrDate + heightOfTextContent - 10);
                trianglePath.MoveTo(toolTipMidValue, yCoOrDate + heightOfTextContent + 2 * margin);


                // Triangle
                canvas.DrawPath(trianglePath, FillPaint);
                canvas.DrawLine(toolTipMidValue, yCoOrDate + heightOfTextContent + 2 * margin, toolTipMidValue - margin,
                    yCoOrDate + heightOfTextContent,
                    PathStroke);
                canvas.DrawLine(toolTipMidValue, yCoOrDate + heightOfTextContent + 2 * margin, toolTipMidValue + margin,
                    yCoOrDate + heightOfTextContent,
                    PathStroke);
            }

            // After drawing, _bar is cleared, so the tooltip appears on the paint right after a
            // touch and is gone on the next one.
            trianglePath.Close();
            //Clear values in bar
            _bar = null;
        }

        /// <summary>
        /// Handles every touch event of the view. It marks the chart as touched, asks for a
        /// repaint, and stores the first bar in the displayed chart's Bars whose rectangle contains
        /// the point. A touch outside every bar leaves _bar as it was.
        /// </summary>
        void ChartView_Touch(object sender, SKTouchEventArgs e)
        {
            _isGraphDrawn = true;
            if (!(sender is ChartView)) return;
            (sender as ChartView).InvalidateSurface();
            // Bars are read from the chart the view shows, not from this instance, since the
            // handler is bound to the factory instance.
            foreach (var barPoint in ((BgChart) (sender as ChartView).Chart).Bars)
            {
                var bar = barPoint.BarLayout;
                if (bar.Contains((int) e.Location.X, (int) e.Location.Y))
                {
                    _bar = barPoint;
                    return;
                }
            }
        }
    }
}
