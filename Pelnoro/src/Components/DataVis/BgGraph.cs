/*
 * Draws a blood glucose chart on top of GraphBase from daily logging summaries and the user's unit
 * and target range preferences. InitGraph sets up the y axis, draws the target band as strip
 * lines, buckets readings into time windows through GenerateBgPoints, and adds scatter or range
 * column series with tooltips. In PDR mode with stored target ranges, the band is split into time
 * segments. DrawMultipleStripelines picks an hourly, daily or weekly drawer from the x axis
 * interval type, and each drawer carries the last known low and high forward into segments that
 * have no range of their own. Every segment is recorded in TargetRanges through UpdateTargetRange.
 * IsInitializing stops a second InitGraph from running while one is still in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Domain.DataVis;
using LANBEREX.IDM.Mobile.Services.Domain.Engagement;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Components.DataVis.Model;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
    public class BgGraph : GraphBase
    {
        /// <summary>
        /// When false, InitGraph still sets up the axes and strip lines but adds no tooltip
        /// behavior and no series, and leaves the current Series untouched.
        /// </summary>
        public bool SetupData = true;
        /// <summary>
        /// Filled by UpdateTargetRange while segmented strip lines are drawn. Neighbouring segments
        /// with the same low and high share one entry whose MaxTimeRange is pushed forward.
        /// </summary>
        public List<BGTargetRange> TargetRanges { get; set; } = new List<BGTargetRange>();
        public BgGraph() : base()
        {

        }

        /// <summary>
        /// Resolved from the IoC registry on every access rather than stored, so each read in
        /// InitGraph does a fresh lookup.
        /// </summary>
        protected IAppPreferencesService appPreferencesService
        {
            get { return IoCRegistry.Locate<IAppPreferencesService>(); }
        }

        /// <summary>
        /// Runs in this order: base setup, y axis defaults, PDR axis overrides, strip lines, choice
        /// of bucket size, then data points and series. Strip lines must come after the PDR block
        /// because the multi-segment drawers read the x axis interval and interval type.
        /// </summary>
        public override void InitGraph(
            double chartWidth,
            double chartHeight,
            string graphTitle,
            DateRange daterange,
            IList<DailyLoggingSummary> bloodGlucoseHistory,
            int primaryAxisPlotOffset,
            bool showAxis = false, bool isPDR = false
        )
        {
            try
            {
                // Re-entry guard. A nested call returns at once, and the finally block clears the
                // flag even when an exception was logged.
                if (IsInitializing)
                {
                    return;
                }
                IsInitializing = true;
                // isPDR is not passed to the base; this class handles PDR itself below.
                base.InitGraph(chartWidth, chartHeight, graphTitle, daterange, bloodGlucoseHistory, primaryAxisPlotOffset, showAxis);
                
                var unitOfMeasure = appPreferencesService.GetPreferredBgUnit();
                var graphicalBgMin = appPreferencesService.TargetBgRangeLow(unitOfMeasure);
                var graphicalBgMax = appPreferencesService.TargetBgRangeHigh(unitOfMeasure);
                // A null unit is treated as mg/dL with a default ceiling of 290. Any other unit
                // gets 16 mmol/L.
                var bgDefaultMax = (unitOfMeasure == null || unitOfMeasure.Equals(UnitOfMeasure.MilligramsPerDeciliter)) ? new BDQuantity(290, UnitOfMeasure.MilligramsPerDeciliter) : new BDQuantity(16.0M, UnitOfMeasure.MillimolesPerLiter);

                // The chart title is cleared; the graphTitle argument only goes to the base.
                Title = null;

                // An AutomationId set by the caller is kept; "BgGraph" is only a fallback.
                if (string.IsNullOrEmpty(AutomationId))
                {
                    AutomationId = "BgGraph";
                }
                //y axis
                ((NumericalAxis)SecondaryAxis).Title.TextColor = (Color)Application.Current.Resources["DefaultTextColor"];
                ((NumericalAxis)SecondaryAxis).Minimum = 0;
                ((NumericalAxis)SecondaryAxis).Interval = Convert.ToDouble(Math.Round(bgDefaultMax / 5.0M));
                ((NumericalAxis)SecondaryAxis).Maximum = Convert.ToDouble(bgDefaultMax.Value);

                var bgTargetRanges = appPreferencesService.GetBGTargetRanges();
                #region Generate Strip Lines
                TimeSpan groupBy;

                if (isPDR)
                {
                    AreaBorderWidth = 2.0;
                    AreaBorderColor = (Color)Application.Current.Resources["Gray10Color"];
                    // Span in days picks the x axis title. For example, 14 gives weekly, 7 gives
                    // daily and 2 gives hourly. A span of exactly 8 passes neither the first nor
                    // the second test, so it gets the hourly title.
                    double range = (daterange.EndDateTime.DateTime - daterange.StartDateTime.DateTime).TotalDays;
                    if (range > 8)
                    {
                        PrimaryAxis.Title.Text = AppResources.GraphWeeklyText;
                    }
                    else if (range < 8 && range > 3)
                    {
                        PrimaryAxis.Title.Text = AppResources.GraphDailyText;
                    }
                    else
                    {
                        PrimaryAxis.Title.Text = AppResources.GraphHourlyText;
                    }

                    PrimaryAxis.Title.Margin = 0;
                    PrimaryAxis.Title.TextColor = (Color)Application.Current.Resources["Gray8Color"];
                    SecondaryAxis.Title.Text = unitOfMeasure.ToString();
                    SecondaryAxis.Title.TextColor = (Color)Application.Current.Resources["Gray8Color"];
                    // Without stored ranges the preferred target high stands in for the highest
                    // target.
                    decimal maxBg = bgTargetRanges.Count > 0 ? bgTargetRanges.Max(x => x.TargetBgHigh.Value) : graphicalBgMax.Value;
                    // Adds up every entry of only the first summary in the list. With an empty
                    // history this is null, and both comparisons below then fall through to the
                    // default ceiling.
                    var totalBgValue = bloodGlucoseHistory.FirstOrDefault()?.BloodGlucoseLoggingEntries.Sum(x => x.Quantity.Value);
                    // The y ceiling is the largest of three values: the highest target, that sum,
                    // and the default ceiling. For example, in mg/dL with a target high of 180 and
                    // first-day entries of 120 + 150 = 270, the first step gives 270 and the next
                    // gives 290. The axis then tops out at 290 with an interval of 145.
                    var value = maxBg > totalBgValue ? maxBg : totalBgValue;
                    value = value > bgDefaultMax.Value ? value : bgDefaultMax.Value;

                    //For Y-Axis
                    ((NumericalAxis)SecondaryAxis).Maximum = Math.Ceiling(Convert.ToDouble(value));
                    ((NumericalAxis)SecondaryAxis).Interval = Convert.ToDouble(value) / 2;

                    // PDR hourly charts get x axis ticks every 4 hours. DrawHourlyStripLine later
                    // uses the same value as its segment length.
                    if (((DateTimeAxis)PrimaryAxis).IntervalType == DateTimeIntervalType.Hours)
                    {
                        ((DateTimeAxis)PrimaryAxis).Interval = 4;
                    }
                }
                    // Draws a single band, or segmented bands in PDR mode when stored target
                    // ranges exist.
                    DrawStripLines(daterange, graphicalBgMin, graphicalBgMax, bgTargetRanges, isPDR);

                // Bucket size for GenerateBgPoints. Today groups by minute, Week by day, Month by
                // 7 days, Custom by GetCustomResolution, and anything else by day.
                switch (daterange.SpecialDateRange)
                {
                    case DateRange.DateRangeType.Today:
                        groupBy = new TimeSpan(0, 0, 1, 0); // Every minute
                        break;
                    case DateRange.DateRangeType.Week:
                        groupBy = new TimeSpan(1, 0, 0, 0); // 1 Day
                        break;
                    case DateRange.DateRangeType.Month:
                        groupBy = new TimeSpan(7, 0, 0, 0); // 7 Days
                        break;
                    case DateRange.DateRangeType.Custom:
                        groupBy = GetCustomResolution(daterange);
                        break;
                    default:
                        groupBy = new TimeSpan(1, 0, 0, 0); // 1 day
                        break;
                }
                #endregion

                // Today and Week windows are anchored to local midnight of the current date, not
                // to daterange.Start.
                DateTimeOffset origin = DateTimeOffset.Now;

                #region Populate Data
                if (SetupData)
                {
                    List<ChartDataPoint> chartDataPoints;
                    if (daterange.SpecialDateRange == DateRange.DateRangeType.Today)
                    {
                        chartDataPoints = GenerateBgPoints(
                            new DateTimeOffset(origin.Year, origin.Month, origin.Day, 0, 0, 0, origin.Offset),
                            groupBy,
                            unitOfMeasure,
                            daterange,
                            graphicalBgMin,
                            graphicalBgMax,
                            bloodGlucoseHistory,
                            daterange.End
                        );
                    }
                    else if (DateRange.DateRangeType.Week == daterange.SpecialDateRange)
                    {

                        // Week buckets start at midnight seven days back and step one day at a
                        // time up to daterange.End.
                        DateTimeOffset origin2 = new DateTimeOffset(origin.Year, origin.Month, origin.Day, 0, 0, 0, origin.Offset).AddDays(-7);
                        chartDataPoints = GenerateBgPoints(origin2, groupBy, unitOfMeasure, daterange, graphicalBgMin, graphicalBgMax, bloodGlucoseHistory, daterange.End);
                    }
                    else
                    {
                        chartDataPoints = GenerateBgPoints(daterange.Start, groupBy, unitOfMeasure, daterange, graphicalBgMin, graphicalBgMax, bloodGlucoseHistory, daterange.End);
                    }
                    // Raises the y ceiling to 110% of the tallest bucket. For example, a High of
                    // 2100 sets Maximum to 2310, which leaves headroom above the bar.
                    foreach (var point in chartDataPoints)
                    {
                        if (point.High * 1.1 > ((NumericalAxis)SecondaryAxis).Maximum)
                        {
                            // for very big values(ex:2100) the chart is taking max interval is 100 regardless of displayed interval
                            // so added 10% extra to max value to show bar correctly
                            ((NumericalAxis)SecondaryAxis).Maximum = point.High * 1.1;
                        }
                    }

                    // A new tooltip behavior is created and added to ChartBehaviors each time data
                    // is set up.
                    tool = new ChartTooltipBehavior();
                    tool.BackgroundColor = Color.White;
                    tool.BorderWidth = 1;
                    tool.Margin = new Thickness(0, 0, 0, 0);
                    tool.BorderColor = (Color)Application.Current.Resources["GraphTooltipBorderColor"];
                    tool.Duration = 10;
                    ChartBehaviors.Add(tool);

                    // Series added earlier are removed, so each initialisation leaves only the
                    // series added below.
                    Series.Clear();

                    double bgRadius = 12;
                    if (daterange.SpecialDateRange == DateRange.DateRangeType.Today)
                    {
                        // For Today, every point is drawn as a 16 by 16 marker, one per minute
                        // that has readings.
                        ScatterSeries scatter = new ScatterSeries();
                        scatter.ItemsSource = chartDataPoints;
                        scatter.Color = (Color)Application.Current.Resources["BgPointColor"];
                        scatter.ScatterWidth = 16;
                        scatter.ScatterHeight = 16;
                        scatter.EnableTooltip = true;
                        scatter.TooltipTemplate = new DataTemplate(typeof(BgTodayToolTip));
                        Series.Add(scatter);
                    }
                    else
                    {
                        #region Plotting Data Points
                        // Buckets whose High equals Low, such as one reading or several equal
                        // readings, would give a zero-height column. They are also drawn as
                        // scatter markers. The zero-value filler points are left out by the Fake
                        // check.
                        List<ChartDataPoint> points = new List<ChartDataPoint>();
                        foreach (var pt in chartDataPoints)
                        {
                            if (pt.High == pt.Low && !((BgDataPoint)pt).Fake)
                            {
                                points.Add(pt);
                            }
                        }
                        foreach (var point in points)
                        {
                            // Size is set to 0 on the same objects the range column series also
                            // uses.
                            point.Size = 0;
                        }
                        RangeColumnSeries rangeColumnSeries = new RangeColumnSeries();
                        rangeColumnSeries.CornerRadius = new ChartCornerRadius(bgRadius, bgRadius, bgRadius, bgRadius);
                        // The column series gets every point, filler points for empty buckets
                        // included.
                        rangeColumnSeries.ItemsSource = chartDataPoints;
                        rangeColumnSeries.Color = (Color)Application.Current.Resources["BgPointColor"];
                        rangeColumnSeries.EnableTooltip = true;
                        rangeColumnSeries.TooltipTemplate = new DataTemplate(typeof(BgToolTip));
                        Series.Add(rangeColumnSeries);

                        // The extra scatter series is added only when at least one flat bucket
                        // exists.
                        if (points.Count > 0)
                        {
                            ScatterSeries scatterSeries = new ScatterSeries();
                            scatterSeries.ItemsSource = points;
                            scatterSeries.Color = (Color)Application.Current.Resources["BgPointColor"];
                            scatterSeries.ScatterWidth = 16;
                            scatterSeries.ScatterHeight = 16;
                            scatterSeries.EnableTooltip = true;
                            // Month markers use the range tooltip; other non-Today ranges use the
                            // single-reading tooltip.
                            if (daterange.SpecialDateRange == DateRange.DateRangeType.Month)
                            {
                                scatterSeries.TooltipTemplate = new DataTemplate(typeof(BgToolTip));
                            }
                            else
                            {
                                scatterSeries.TooltipTemplate = new DataTemplate(typeof(BgTodayToolTip));
                            }
                            Series.Add(scatterSeries);
                        }
                        #endregion
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the chart can be left with only the steps
                // finished before the failure.
                Logging.Error($"Error Initializing BG Graph", ex);
            }
            finally
            {
                IsInitializing = false;
            }
        }

        /// <summary>
        /// Buckets readings into windows of groupBy length starting at start, and returns one
        /// BgDataPoint per window that has readings. The point's max, min and average are in
        /// userPreferredBGUOM. For non-Today ranges that have data, zero-value filler points are
        /// added for empty windows up to dateRangeEnd. Real points come first, then fillers; the
        /// list is not sorted by time.
        /// </summary>
        public static List<ChartDataPoint> GenerateBgPoints(
            DateTimeOffset start,
            TimeSpan groupBy,
            UnitOfMeasure userPreferredBGUOM,
            DateRange dateRange,
            BDQuantity graphicalBGMin,
            BDQuantity graphicalBGMax,
            IList<DailyLoggingSummary> bloodGlucoseHistory,
            DateTimeOffset dateRangeEnd
        )
        {
            List<ChartDataPoint> chartDataPoints = new List<ChartDataPoint>();
            if (bloodGlucoseHistory == null)
            {
                // A null history yields an empty list; an empty history also ends up empty.
                return new List<ChartDataPoint>();
            }

            var orderedLoggingSummary = bloodGlucoseHistory.OrderBy(x => x.DateTime).ToList();
            Dictionary<DateTimeOffset, List<BDQuantity>> interval = new Dictionary<DateTimeOffset, List<BDQuantity>>();

            // Keeps the first window start, because start itself moves forward as entries are
            // placed.
            var origin = start.AddSeconds(0);
            var end = start.Add(groupBy);
            foreach (var x in orderedLoggingSummary)
            {
                var BgLogEntriesDays = x.BloodGlucoseLoggingEntries.OrderBy(x => x.DateTime).ToList();
                foreach (var y in BgLogEntriesDays)
                {
                    var quantity = y.Quantity;
                    // Moves the window forward until the entry falls before its end. The
                    // comparison uses DateTime, so the offsets of both sides are ignored. For
                    // example, with one-day windows from midnight of day 0, an entry on day 2 at
                    // 10:00 moves the window twice, to day 2 through day 3. Entries earlier than
                    // the current window are not moved back and land in it.
                    while (y.DateTime.CompareTo(end.DateTime) >= 0)
                    {
                        start = start.Add(groupBy);
                        end = end.Add(groupBy);
                    }

                    if (y.DateTime.CompareTo(end.DateTime) < 0)
                    {
                        // Windows are keyed by their start, so later entries in the same window
                        // add to the same list.
                        if (!interval.ContainsKey(start))
                        {
                            interval[start] = new List<BDQuantity>();
                        }
                        interval[start].Add(quantity);
                    }
                }
            }

            // Walks every window start from origin up to, but not including, dateRangeEnd, and
            // records the ones with no readings.
            DateTimeOffset cursor = origin;
            List<DateTimeOffset> missedInterval = new List<DateTimeOffset>();
            while (cursor < dateRangeEnd)
            {
                if (!interval.ContainsKey(cursor))
                {
                    missedInterval.Add(cursor);
                }
                cursor = cursor.Add(groupBy);
            }

            foreach (var t in interval)
            {
                // Start values are set so that the first converted reading becomes both max and
                // min.
                decimal maxBg = decimal.MinValue;
                decimal minBg = decimal.MaxValue;
                decimal average = 0;
                decimal total = 0;
                int count = 0;
                foreach (var item in t.Value)
                {
                    BDQuantity convertedBgEntry = null;
                    try
                    {
                        // Each reading is converted to the preferred unit. A reading that fails to
                        // convert is logged and left out of the total, the count, the max and the
                        // min.
                        convertedBgEntry = item.ConvertTo(userPreferredBGUOM);
                    }
                    catch (Exception ex)
                    {
                        Logging.Error($"Failure converting mixed bg units for display", ex);
                    }
                    if (convertedBgEntry != null)
                    {
                        total += convertedBgEntry.Value;
                        count++;
                        if (convertedBgEntry.Value >= maxBg)
                        {
                            maxBg = convertedBgEntry.Value;
                        }
                        if (convertedBgEntry.Value <= minBg)
                        {
                            minBg = convertedBgEntry.Value;
                        }
                    }
                }
                // Plain mean of the converted readings in this window. For example, 100, 140 and
                // 180 give 140.
                average = decimal.Divide(total, count);
                var chartData = new BgDataPoint(t.Key.DateTime, dateRange.SpecialDateRange, maxBg, minBg, average, userPreferredBGUOM, graphicalBGMin.Value, graphicalBGMax.Value);
                // Range carries the window length into the point.
                chartData.Range = groupBy;
                chartDataPoints.Add(chartData);
            }


            // No filler points are added for Today, or when no window had data at all.
            if (chartDataPoints.Count > 0 && dateRange.SpecialDateRange != DateRange.DateRangeType.Today)
            {
                foreach (var date in missedInterval)
                {
                    //dateRange Min will always be present as emptyvalue is plotted for only for the range b/w dateRange Min and dateRange Max
                    BgDataPoint chartData = new BgDataPoint(date.DateTime, dateRange.SpecialDateRange, Decimal.Zero, Decimal.Zero, 0, userPreferredBGUOM, graphicalBGMin.Value, graphicalBGMax.Value);
                    chartData.Range = groupBy;
                    chartData.Size = 0;
                    // Fake marks filler points so InitGraph can keep them out of the scatter
                    // overlay.
                    chartData.Fake = true;
                    chartDataPoints.Add(chartData);
                }
            }
            return chartDataPoints;
        }

        #region Bg Range StripLine functional area

        /// <summary>
        /// Drawing the graph range strip line.
        /// </summary>
        /// <param name="daterange">Daterange.</param>
        /// <param name="graphicalBGMin">Graphical bg minimum.</param>
        /// <param name="graphicalBGMax">Graphical bg maximum.</param>
        /// <param name="bgTargetRange">Bg target range.</param>
        private void DrawStripLines(DateRange daterange, BDQuantity graphicalBGMin, BDQuantity graphicalBGMax, List<BGTargetRange> bgTargetRange, bool isPDR)
        {
            #region Bg Range StripLine
            // A single band is drawn unless this is a PDR chart with at least one stored target
            // range.
            if (!isPDR || bgTargetRange.Count == 0)
            {
                DrawSingleStripeline(graphicalBGMin, graphicalBGMax);
            }
            else
            {
                DrawMultipleStripelines(daterange, bgTargetRange);
            }
            #endregion
        }
        /// <summary>
        /// Drawing single stripline if  is no BG target range
        /// </summary>
        /// <param name="graphicalBGMin"></param>
        /// <param name="graphicalBGMax"></param>
        private void DrawSingleStripeline(BDQuantity graphicalBGMin, BDQuantity graphicalBGMax)
        {
            // One band across the whole x axis. For example, a low of 70 and a high of 180 give
            // Start 70 and Width 110.
            var stripeline = new NumericalStripLine()
            {
                Start = Convert.ToDouble(graphicalBGMin.Value),
                Width = Convert.ToDouble((graphicalBGMax - graphicalBGMin).Value),
                FillColor = (Color)Application.Current.Resources["BgRangeColor"]
            };
            ((NumericalAxis)SecondaryAxis).StripLines.Add(stripeline);
        }
        /// <summary>
        /// Drawing respective striplines based on available bg target range and time interval
        /// </summary>
        /// <param name="daterange"></param>
        /// <param name="bgTargetRange"></param>
        private void DrawMultipleStripelines(DateRange daterange, List<BGTargetRange> bgTargetRange)
        {
            // The x axis interval is used as the segment length: hours, days or weeks depending on
            // the drawer.
            int interval = Convert.ToInt32(((DateTimeAxis)PrimaryAxis).Interval);
            // Gets the ranges that apply inside the date range, with a seed entry at the start
            // when needed.
            var filteredBgRange = GetFilteredBgRange(daterange, bgTargetRange, daterange.StartDateTime);
            var latestBgRange = bgTargetRange.OrderByDescending(x => x.DateTimeOffset).FirstOrDefault();
            // Starting low and high for carry-forward: the first filtered range, or the newest
            // stored range when the filtered list is empty.
            var targetBgLow = filteredBgRange?.FirstOrDefault()?.TargetBgLow ?? latestBgRange?.TargetBgLow;
            var targetBgHigh = filteredBgRange?.FirstOrDefault()?.TargetBgHigh ?? latestBgRange?.TargetBgHigh;
            
            // Hours use hourly segments and Days use one-day segments. Every other interval type,
            // Auto and Minutes included, uses segments of interval days.
            switch (((DateTimeAxis)PrimaryAxis).IntervalType)
            {
                case DateTimeIntervalType.Hours:
                    DrawHourlyStripLine(daterange, filteredBgRange, interval, targetBgLow, targetBgHigh);
                    break;
                case DateTimeIntervalType.Days:
                    DrawDailyStripLine(daterange, filteredBgRange, interval, targetBgLow, targetBgHigh);
                    break;
                case DateTimeIntervalType.Auto:
                case DateTimeIntervalType.Minutes:
                    DrawWeeklyStripLine(daterange, filteredBgRange, interval, targetBgLow, targetBgHigh);
                    break;
                default:
                    DrawWeeklyStripLine(daterange, filteredBgRange, interval, targetBgLow, targetBgHigh);
                    break;
            }
        }
        /// <summary>
        /// Drawing weekly stripe line based on the available bg target range for 7 days(Month or anything else) 
        /// </summary>
        /// <param name="daterange"></param>
        /// <param name="filteredBgRange"></param>
        /// <param name="interval"></param>
        private void DrawWeeklyStripLine(DateRange daterange, List<BGTargetRange> filteredBgRange, int interval, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                DateTime segmentStart = daterange.Start.DateTime;
                // Adds one segment every interval days from the range start through today's date,
                // whatever the range end is.
                while (segmentStart.Date <= DateTime.Today.Date)
                {
                    var segmentEnd = segmentStart.AddDays(interval);
                    // Ranges dated inside this segment by calendar date. The last one decides the
                    // band, and its low and high carry forward into later empty segments.
                    var segmentwiseBgRange = filteredBgRange.Where(x => x.DateTimeOffset.Date.Date >= segmentStart.Date).Where(x => x.DateTimeOffset.Date.Date < segmentEnd);
                    var isTargetRageAvailable = segmentwiseBgRange.Count() > 0;
                    var bgTargetRange = segmentwiseBgRange.LastOrDefault();
                    var stripline = PlotStripLine(bgTargetRange, targetBgLow, targetBgHigh, segmentStart, segmentEnd, isTargetRageAvailable);
                    if (isTargetRageAvailable)
                    {
                        targetBgLow = bgTargetRange?.TargetBgLow;
                        targetBgHigh = bgTargetRange?.TargetBgHigh;
                    }
                    // Records the segment with the values now in effect. For a segment without its
                    // own range, that means the carried values.
                    UpdateTargetRange(bgTargetRange, segmentStart, segmentEnd, isTargetRageAvailable, targetBgLow, targetBgHigh);
                    segmentStart = segmentEnd;
                    ((NumericalAxis)SecondaryAxis).StripLines.Add(stripline);
                }
            }
            catch (Exception ex)
            {
                Logging.Error($"Error Initializing DrawWeeklyStripLine", ex);
            }
        }
        /// <summary>
        /// Drawing Hourly stripe line based on the available bg target range for TOD(Today)
        /// </summary>
        /// <param name="daterange"></param>
        /// <param name="filteredBgRange"></param>
        /// <param name="interval"></param>
        private void DrawHourlyStripLine(DateRange daterange, List<BGTargetRange> filteredBgRange, int interval, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                int segmentIndex;
                DateTime segmentStart = daterange.StartDateTime.DateTime;
                // Each segment ends at the last millisecond of its block. For example, with
                // interval 4 and a start of 00:00, the first segment ends at 03:59:59.999.
                DateTime segmentEnd = daterange.StartDateTime.DateTime.AddHours(interval - 1).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);
                // Steps through the x axis span in hours. A 24-hour span with interval 4 gives
                // indices 0, 4, 8, 12, 16 and 20, which makes six segments.
                for (segmentIndex = 0; segmentIndex < Convert.ToInt32((((DateTimeAxis)PrimaryAxis).Maximum - ((DateTimeAxis)PrimaryAxis).Minimum).Value.TotalHours);)
                {
                    // Ranges whose local time falls inside this block of hours; the last one
                    // decides the band.
                    var segmentwiseBgRange = filteredBgRange.Where(x => x.DateTimeOffset.DateTime >= segmentStart).Where(x => x.DateTimeOffset.DateTime < segmentEnd);
                    var isTargetRageAvailable = segmentwiseBgRange.Count() > 0;
                    var bgTargetRange = segmentwiseBgRange.LastOrDefault();
                    var stripline = PlotStripLine(bgTargetRange, targetBgLow, targetBgHigh, segmentStart, segmentEnd, isTargetRageAvailable);
                    if (isTargetRageAvailable)
                    {
                        targetBgLow = bgTargetRange?.TargetBgLow;
                        targetBgHigh = bgTargetRange?.TargetBgHigh;
                    }
                    UpdateTargetRange(bgTargetRange, segmentStart, segmentEnd, isTargetRageAvailable, targetBgLow, targetBgHigh);
                    // Every segment but the last gets an explicit end. In the 24-hour example,
                    // index 20 is left open, and PlotStripLine itself only sets SegmentEnd for
                    // Days.
                    if (segmentIndex != Convert.ToInt32((((DateTimeAxis)PrimaryAxis).Maximum - ((DateTimeAxis)PrimaryAxis).Minimum).Value.TotalHours) - interval)
                    {
                        stripline.SegmentEnd = segmentEnd;
                    }
                    segmentIndex += interval;
                    // The next block is measured from the range start rather than the previous
                    // end, so the blocks line up with the hour grid.
                    segmentStart = daterange.StartDateTime.DateTime.AddHours(segmentIndex);
                    segmentEnd = segmentStart.AddHours(Convert.ToDouble(interval) - 1).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);
                    ((NumericalAxis)SecondaryAxis).StripLines.Add(stripline);
                }
            }
            catch (Exception ex)
            {
                Logging.Error($"Error Initializing DrawHourlyStripLine", ex);
            }
        }
        /// <summary>
        /// Drawing daily stripe line based on the available bg target range for a week.
        /// </summary>
        /// <param name="daterange"></param>
        /// <param name="filteredBgRange"></param>
        /// <param name="interval"></param>
        private void DrawDailyStripLine(DateRange daterange, List<BGTargetRange> filteredBgRange, int interval, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                DateTime segmentStart = daterange.StartDateTime.DateTime;
                DateTime segmentEnd = segmentStart.AddDays(1);
                // Runs once per calendar day, both ends included. For example, a start on day 1
                // and an end on day 7 give a difference of 6 and seven iterations.
                for (int count = 0; count <= Math.Abs((daterange.EndDateTime.DateTime.Date - daterange.StartDateTime.DateTime.Date).TotalDays); count++)
                {
                    // Matches a range by its date equal to segmentStart, which can only match when
                    // segmentStart has no time of day.
                    var segmentwiseBgRange = filteredBgRange.Where(x => x.DateTimeOffset.Date.Date.Equals(segmentStart));
                    var isTargetRageAvailable = segmentwiseBgRange.Count() > 0;
                    // GetFilteredBgRange already keeps only the latest range of each day for the
                    // Days axis, so taking the first one here is enough.
                    var bgTargetRange = segmentwiseBgRange.FirstOrDefault();
                    var stripline = PlotStripLine(bgTargetRange, targetBgLow, targetBgHigh, segmentStart, segmentEnd, isTargetRageAvailable);
                    if (isTargetRageAvailable)
                    {
                        targetBgLow = bgTargetRange?.TargetBgLow;
                        targetBgHigh = bgTargetRange?.TargetBgHigh;
                    }
                    // The recorded end is one millisecond before the next day, so records for
                    // neighbouring days do not overlap.
                    UpdateTargetRange(bgTargetRange, segmentStart, segmentEnd.AddMilliseconds(-1), isTargetRageAvailable, targetBgLow, targetBgHigh);
                    segmentStart = segmentEnd;
                    segmentEnd = segmentStart.AddDays(1);
                    ((NumericalAxis)SecondaryAxis).StripLines.Add(stripline);
                }
            }
            catch (Exception ex)
            {
                Logging.Error($"Error Initializing DrawDailyStrpLine", ex);
            }
        }
        /// <summary>
        /// Preparing stripe line based on the given parameters
        /// </summary>
        /// <param name="bgRange"></param>
        /// <param name="targetBgLow"></param>
        /// <param name="targetBgHigh"></param>
        /// <param name="segmentStart"></param>
        /// <param name="segmentEnd"></param>
        /// <param name="isTargetRageAvailable"></param>
        /// <returns></returns>
        private NumericalStripLine PlotStripLine(BGTargetRange bgRange, BDQuantity targetBgLow, BDQuantity targetBgHigh, DateTime segmentStart, DateTime segmentEnd, bool isTargetRageAvailable)
        {
            // Uses the segment's own range when it has one, otherwise the carried low and high.
            // The band starts at low and is high minus low tall.
            var stripeline = new NumericalStripLine()
            {
                Start = isTargetRageAvailable ? Convert.ToDouble(bgRange?.TargetBgLow.Value) : Convert.ToDouble(targetBgLow.Value),
                Width = isTargetRageAvailable ? Convert.ToDouble((bgRange?.TargetBgHigh - bgRange?.TargetBgLow).Value) : Convert.ToDouble((targetBgHigh - targetBgLow).Value),
                FillColor = (Color)Application.Current.Resources["BgRangeColor"],
                IsSegmented = true,
                SegmentStart = segmentStart
            };

            // Only the daily axis gets a fixed end here; the hourly drawer sets its own ends, and
            // other segments run on until the next one starts.
            if (((DateTimeAxis)PrimaryAxis).IntervalType == DateTimeIntervalType.Days)
            {
                stripeline.SegmentEnd = segmentEnd;
            }
            return stripeline;
        }
        /// <summary>
        /// To get bg target range based on the daterange type
        /// </summary>
        /// <param name="daterange"></param>
        /// <param name="bgTargetRange"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        private List<BGTargetRange> GetFilteredBgRange(DateRange daterange, List<BGTargetRange> bgTargetRange, DateTimeOffset startTime)
        {
            // Returns the in-range target ranges thinned to one per day for the Days axis, or one
            // per hour for other axes. A seed entry at startTime is added when nothing covers the
            // start.
            List<BGTargetRange> filteredBgRange = null;
            // Keeps only ranges from the date range start up to, but not including, its end, in
            // time order.
            var filteredAndOrderedBgData = bgTargetRange.OrderBy(x => x.DateTimeOffset).Where(x => x.DateTimeOffset >= daterange.StartDateTime).Where(x => x.DateTimeOffset < daterange.EndDateTime);
            // The newest range dated on a day before the start date, used to seed the first
            // segment.
            var latestBgData = bgTargetRange.OrderBy(x => x.DateTimeOffset).Where(x => x.DateTimeOffset.Date < startTime.Date).LastOrDefault();
            var isPlotLatestData = false;
            if (((DateTimeAxis)PrimaryAxis).IntervalType == DateTimeIntervalType.Days)
            {
                // Days axis: one range per calendar day, the latest of that day.
                filteredBgRange = filteredAndOrderedBgData.GroupBy(x => x.DateTimeOffset.Date).Select(g => g.OrderByDescending(e => e.DateTimeOffset).FirstOrDefault()).ToList();
                // A seed is needed when there are no in-range entries, or when the first one is
                // not on the start date.
                isPlotLatestData = filteredBgRange.Count() == 0 || (filteredBgRange.Count() > 0 && filteredBgRange[0].DateTimeOffset.Date != startTime.Date);
            }
            else
            {
                // Other axes group by date plus whole hour. The input is in time order, so the
                // last entry of each group is the latest in that hour.
                filteredBgRange = filteredAndOrderedBgData.GroupBy(x => x.DateTimeOffset.Date.AddHours((int)x.DateTimeOffset.TimeOfDay.TotalHours))
                    .Select(hourGroup => hourGroup.LastOrDefault())?.ToList();
                // A seed is needed when there are no entries, or when the first one is more than
                // four hours after the start.
                isPlotLatestData = filteredBgRange.Count() == 0 || (filteredBgRange.Count() > 0 && filteredBgRange[0].DateTimeOffset.DateTime > startTime.DateTime.AddHours(4));
            }
            if (isPlotLatestData)
            {
                if (latestBgData != null)
                {
                    // The seed takes the start time and the low and high of the newest earlier
                    // range.
                    filteredBgRange.Add(new BGTargetRange(startTime, latestBgData.TargetBgLow, latestBgData.TargetBgHigh));
                }
                else
                {
                    // With no earlier range, the seed copies the first element of the stored list
                    // as it was passed in, not sorted by time.
                    filteredBgRange.Add(new BGTargetRange(startTime, bgTargetRange[0].TargetBgLow, bgTargetRange[0].TargetBgHigh));
                }
            }
            // Sorts by date only, so entries on the same day keep their existing order, and a seed
            // added on the start day can come after that day's hourly entries.
            return filteredBgRange.OrderBy(x => x.DateTimeOffset.Date).ToList();
        }

        /// <summary>
        /// Storing target ranges of bg for that particular timerange
        /// </summary>
        /// <param name="targetRange"></param>
        /// <param name="minTimeRange"></param>
        /// <param name="maxTimeRange"></param>
        /// <param name="newRecord"></param>
        /// <param name="targetBgLow"></param>
        /// <param name="targetBgHigh"></param>
        private void UpdateTargetRange(BGTargetRange targetRange, DateTimeOffset minTimeRange, DateTimeOffset maxTimeRange, bool newRecord, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            try
            {
                // Only the most recent record is ever merged or extended.
                var existingRecordIndex = TargetRanges.Count - 1;
                if (newRecord)
                {
                    // When the new segment's low and high equal the last record's, found by
                    // comparing with ==, the last record is stretched instead of a new one being
                    // added.
                    if(existingRecordIndex >= 0 && TargetRanges[existingRecordIndex].TargetBgLow == targetBgLow && TargetRanges[existingRecordIndex].TargetBgHigh == targetBgHigh) {
                        TargetRanges[existingRecordIndex].MaxTimeRange = maxTimeRange;
                    }
                    else{
                        // Stamps the time span on the passed range object itself and stores that
                        // same object, so ranges read from preferences have these fields changed.
                        targetRange.MinTimeRange = minTimeRange;
                        targetRange.MaxTimeRange = maxTimeRange;
                        TargetRanges.Add(targetRange);
                    }
                }
                else if(existingRecordIndex >= 0)
                {
                    // A segment without its own range extends the last record. For example, a
                    // range set on day 1 followed by two empty days gives one record running to
                    // the end of day 3.
                    TargetRanges[existingRecordIndex].MaxTimeRange = maxTimeRange;
                }
            }
            catch (Exception ex)
            {
                Logging.Error($"Error updating TargetRange ", ex);
            }
        }
 
        #endregion
    }
}
