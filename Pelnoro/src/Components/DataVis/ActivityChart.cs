/*
 * Builds Microcharts bar charts of step counts from daily logging summaries, with a tap-to-show
 * value bubble. CreateChart flattens the summaries' step entries, buckets them by the range type
 * (hourly, daily, weekly or custom) and returns a new ActivityChart styled for either the screen
 * or the PDR look. While that chart draws, each non-zero bar's rectangle is recorded in its Bars
 * list. A touch on the view finds the bar under the finger, and the view's next paint draws a
 * rounded label with a pointer above that bar. GetImage renders the PDR variant off-screen on the
 * main thread and yields its first painted image.
 */
using LANBEREX.Common.Mobile.Core;
using static LANBEREX.Docstore.Models.FhirEventObservation;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Components.DataVis.Model;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
    public class ActivityChart : BaseBarChart
    {
        /// <summary>
        /// Each chart's hit-test list, rebuilt as it draws; a touch matches the rectangles of the
        /// chart its view shows.
        /// </summary>
        private List<ActivityBar> Bars { get; set; } = new List<ActivityBar>();
        /// <summary>
        /// Set by the first touch and never cleared here; until then the paint handler draws no
        /// value bubble.
        /// </summary>
        private bool _isGraphDrawn;
        /// <summary>
        /// Bar found by the last touch; the paint handler draws its bubble once and then resets
        /// this to null.
        /// </summary>
        private ActivityBar _bar;
        /// <summary>
        /// Stores chart type, range and PDR flag, wires this instance's touch and paint handlers to
        /// the view, and returns a separate chart instance holding the series.
        /// </summary>
        public override Chart CreateChart(DateRange dateRange, IList<object> logSummary, LogDataType chartType, ChartView chartView, bool isPdr = false)
        {
            ChartType = chartType;
            chartView.EnableTouchEvents = true;
            DateRange = dateRange;
            IsPdr = isPdr;
            // Removing each handler before adding it keeps repeated calls with the same view from
            // registering it twice.
            chartView.Touch -= ChartView_Touch;
            chartView.Touch += ChartView_Touch;
            chartView.PaintSurface -= OnPaintSurface;
            chartView.PaintSurface += OnPaintSurface;

            var activityEntries = GenerateEntries(dateRange, logSummary);
            // The returned instance is what the view draws, so its Bars list fills during drawing,
            // while _bar and _isGraphDrawn live on this creating instance; ChartView_Touch links
            // the two by reading chartView.Chart.
            var chart = new ActivityChart
            {
                LabelTextSize = isPdr ? GetXAxisLabelTextSize(dateRange) : 28,
                LabelColor = isPdr ? ((Color)Application.Current.Resources["Primary2Color"]).ToSKColor() : ((Color)Application.Current.Resources["MidIndigoColor"]).ToSKColor(),
                ShowYAxisLines = isPdr,
                ShowYAxisText = true,
                LabelOrientation = Orientation.Horizontal,
                YAxisPosition = Position.Left,
                YAxisLinesPaint = isPdr ? new SKPaint { Color = ((Color)Application.Current.Resources["Gray8Color"]).ToSKColor() } : new SKPaint { Color = SKColor.Empty },
                YAxisMaxTicks = isPdr ? 3 : 4,
                CornerRadius = 45f,
                BarAreaAlpha = 0,
                Margin = 20,
                MinValue = 0,
                Series = activityEntries,
                Typeface = GetTypeface(FontRegularResource),
                IsAnimated = false
            };
            // IsPdr is read as a static member of BaseBarChart, so this is the value stored above,
            // shared by every chart instance.
            if (BaseBarChart.IsPdr)
            {
                chart.BackgroundColor = ((Color)Application.Current.Resources["Gray4Color"]).ToSKColor();
            }
            chart.MaxValue = RoundUpMaxValue(chart.MaxValue);
            return chart;
        }
        protected override IEnumerable<ChartSerie> GenerateEntries(DateRange dateRange, IList<object> logSummary = null)
        {
            var stepEntries = new List<ChartSerie>();
            // The null-conditional call gives a null culture when no ILocalize is located;
            // DailyEntries then fails on its label and returns an empty list.
            var cultureInfo = IoCRegistry.Locate<ILocalize>(true)?.GetCurrentCultureInfo();
            // Every element must be a DailyLoggingSummary, or Cast throws, and nothing in this
            // method catches it; the per-day step lists are flattened into one list.
            var stepCountEntries = logSummary != null ? logSummary.Cast<DailyLoggingSummary>().ToList().SelectMany(x => x.StepCountEntries).ToList() : null;
            var activities = stepCountEntries != null ? new List<object>(stepCountEntries) : new List<object>();
            // Any range type without a case here returns the empty list.
            switch (dateRange.SpecialDateRange)
            {
                case DateRange.DateRangeType.Today:
                    stepEntries = HourlyEntries(dateRange, activities, cultureInfo);
                    break;
                case DateRange.DateRangeType.Last7Days:
                    stepEntries = DailyEntries(dateRange, activities, cultureInfo);
                    break;
                case DateRange.DateRangeType.Month:
                    stepEntries = WeeklyEntries(dateRange, activities, cultureInfo);
                    break;
                case DateRange.DateRangeType.Custom:
                    stepEntries = CustomEntries(dateRange, activities, cultureInfo);
                    break;
            }
            return stepEntries;
        }
        protected override List<ChartSerie> HourlyEntries(DateRange dateRange, List<object> hourlyActivityEntries, CultureInfo cultureInfo)
        {
            var stepEntries = new List<ChartSerie>();
            try
            {
                // Whole hours in the range, rounded up: a range from 00:00 to 23:59:59 gives 24
                // iterations, one bar per hour, and a 90-minute range gives 2.
                var endDateTime = (int)Math.Ceiling((dateRange.End.DateTime - dateRange.Start.DateTime).TotalHours);
                var startTime = dateRange.Start.DateTime;
                var labelSkip = 4; // hrs
                var jobCount = 1;
                var label = Is24HourFormat() ? BundleResourceManager.TranslateTime(startTime) : startTime.ToString("hh tt");
                var seriesCount = 1;
                var stepCountEntries = hourlyActivityEntries != null ? hourlyActivityEntries.Cast<StepCountEntry>().ToList() : null;
                while (jobCount <= endDateTime)
                {
                    // Takes the log entries that start and end inside the current hour, from the
                    // first StepCountEntry only; with no step entries the result is null and the
                    // bar value stays 0.
                    var timeseries = stepCountEntries != null ? stepCountEntries.Select(m =>
                    m.LogEntries.Where(u => u.TimeStart >= startTime)
                    .Where(x => x.TimeEnd <= startTime.AddHours(1).AddMilliseconds(-1))
                        ).FirstOrDefault() : null;
                    var chartEntries = new List<ChartEntry> { };
                    // Every bar takes the current label, which moves on only every fourth hour:
                    // hours 1 to 3 show the start time, and hour 4 switches it to start+4h, which
                    // hours 5 to 7 keep until hour 8 sets start+8h.
                    if (jobCount % labelSkip == 0)
                    {
                        label = Is24HourFormat() ? BundleResourceManager.TranslateTime(startTime.AddHours(1)) : startTime.AddHours(1).ToString("hh tt");
                    }
                    int? total = 0;
                    if (timeseries != null && timeseries.Count() > 0)
                    {
                        total = timeseries.Sum(x => x.Value);
                    }
                    chartEntries.Add(new ChartEntry(total) { Label = label });
                    // Hours rotate over four series: hours 1 to 4 create series 0 to 3, hour 5
                    // wraps to series 0, hour 6 goes to series 1, and so on. For 24 hours each
                    // series ends with 6 entries, and entry k of every series covers hours 4k+1 to
                    // 4k+4.
                    if (seriesCount <= labelSkip)
                    {
                        if (stepEntries.Count >= seriesCount)
                        {
                            var newList = new List<ChartEntry>();
                            var index = seriesCount - 1;
                            newList.AddRange(stepEntries[index].Entries.ToList());
                            newList.AddRange(chartEntries);
                            stepEntries[index].Entries = newList;
                        }
                        else
                        {
                            stepEntries.Add(new ChartSerie { Entries = chartEntries, Color = ((Color)Application.Current.Resources["ActivityGraphColor"]).ToSKColor() });
                        }
                    }
                    else
                    {
                        // Fifth slot of a round: restarts at series 0 and appends there, after
                        // which the increment below leaves the counter at 2 for the next hour.
                        seriesCount = 1;
                        var newList = new List<ChartEntry>();
                        var index = seriesCount - 1;
                        newList.AddRange(stepEntries[index].Entries.ToList());
                        chartEntries[0].Label = label;
                        newList.AddRange(chartEntries);
                        stepEntries[index].Entries = newList;
                    }
                    seriesCount += 1;
                    jobCount += 1;
                    startTime = startTime.AddHours(1);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error setting hourly activity entries ", e);
            }
            return stepEntries;
        }

        protected override List<ChartSerie> WeeklyEntries(DateRange dateRange, List<object> weeklyActivityEntries, CultureInfo cultureInfo)
        {
            var stepEntries = new List<ChartSerie>();
            try
            {
                // Whole days between the dates; the loop is inclusive, so the 1st to the 30th
                // gives 29 here and 30 bars.
                var daysCount = (dateRange.End.Date - dateRange.Start.Date).TotalDays;
                int jobs = 0;
                var label = string.Empty;
                var seriesCount = 1;
                var stepCountEntries = weeklyActivityEntries != null ? weeklyActivityEntries.Cast<StepCountEntry>().ToList() : null;
                while (jobs <= daysCount)
                {
                    // Only the first StepCountEntry dated on this day is used.
                    var timeseries = stepCountEntries != null ? stepCountEntries.Where(x => x.DateTime.Date.Equals(dateRange.Start.Date.AddDays(jobs))).FirstOrDefault() : null;
                    var chartEntries = new List<ChartEntry> { };
                    var month = dateRange.Start.Date.AddDays(jobs).Date.Month;
                    var day = dateRange.Start.Date.AddDays(jobs).Date.Day;
                    // The label is computed once for the first day and then only refreshed when a
                    // new week wraps to series 0.
                    if (string.IsNullOrEmpty(label))
                    {
                        label = WeeklySeriesLabel(month, day, cultureInfo);
                    }
                    int? total = 0;
                    // A null entry or a non-positive count leaves the bar at 0.
                    if (timeseries?.StepCount > 0)
                    {
                        total = timeseries?.StepCount;
                    }
                    chartEntries.Add(new ChartEntry(total) { Label = label });
                    // Month and day were captured for this day before the increment, so a wrap
                    // uses the current day for its label.
                    jobs++;
                    // Days rotate over seven series, so series i holds the i-th day of each week
                    // and entry k of every series is week k; 30 days give 5 entries to series 0
                    // and 1 and 4 to the others.
                    if (seriesCount <= 7)
                    {
                        if (stepEntries.Count >= seriesCount)
                        {
                            var newList = new List<ChartEntry>();
                            var index = seriesCount - 1;
                            newList.AddRange(stepEntries[index].Entries.ToList());
                            newList.AddRange(chartEntries);
                            stepEntries[index].Entries = newList;
                        }
                        else
                        {
                            stepEntries.Add(new ChartSerie { Entries = chartEntries, Color = ((Color)Application.Current.Resources["ActivityGraphColor"]).ToSKColor() });
                        }
                    }
                    else
                    {
                        // The eighth day of a round starts a new week: back to series 0, with the
                        // label taken from this day.
                        seriesCount = 1;
                        label = WeeklySeriesLabel(month, day, cultureInfo);
                        var newList = new List<ChartEntry>();
                        var index = seriesCount - 1;
                        newList.AddRange(stepEntries[index].Entries.ToList());
                        chartEntries[0].Label = label;
                        newList.AddRange(chartEntries);
                        stepEntries[index].Entries = newList;
                    }
                    seriesCount += 1;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error setting weekly activity entries ", e);
            }
            return stepEntries;
        }
        protected override List<ChartSerie> DailyEntries(DateRange dateRange, List<object> dailyActivityEntries, CultureInfo cultureInfo)
        {
            var stepEntries = new List<ChartSerie>();
            try
            {
                var daysCount = (dateRange.End.Date - dateRange.Start.Date).TotalDays;
                var stepCountEntries = dailyActivityEntries != null ? dailyActivityEntries.Cast<StepCountEntry>().ToList() : null;
                var jobs = 0;
                var chartEntries = new List<ChartEntry> { };
                // Unlike the hourly and weekly layouts, all days go into one series, and each bar
                // sums every step entry on that date.
                while (jobs <= daysCount)
                {
                    var today = stepCountEntries != null ? stepCountEntries.Where(x => x.DateTime.Date.Equals(dateRange.Start.Date.AddDays(jobs))) : null;
                    var day = (int)dateRange.Start.Date.AddDays(jobs).DayOfWeek;
                    var date = dateRange.Start.Date.AddDays(jobs).Date.Day;
                    int? total = 0;
                    if (today != null && today.Count() > 0)
                    {
                        total = today.Sum(x => x.StepCount);
                    }
                    // Abbreviated day name from the culture plus the day of the month, for example
                    // "Mon 5".
                    var label = cultureInfo.DateTimeFormat.AbbreviatedDayNames[day] + " " + date.ToString();
                    chartEntries.Add(new ChartEntry(total) { Label = label });
                    jobs++;
                }
                stepEntries.Add(new ChartSerie { Entries = chartEntries, Color = ((Color)Application.Current.Resources["ActivityGraphColor"]).ToSKColor() });
            }
            catch (Exception e)
            {
                Logger.Error("Error setting daily activity entries ", e);
            }
            return stepEntries;
        }

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            // A fresh list on every draw, so hit testing only sees the rectangles of the latest
            // frame.
            Bars = new List<ActivityBar>();
            base.DrawContent(canvas, width, height);
        }
        protected override void DrawBarArea(SKCanvas canvas, float headerHeight, SKSize itemSize, SKSize barSize, SKColor color, float origin, float value, float barX, float barY)
        {
            // DrawBar has no value parameter, so the value passed here is kept in CurrentValue for
            // it.
            CurrentValue = value;
            base.DrawBarArea(canvas, headerHeight, itemSize, barSize, color, origin, value, barX, barY);
        }
        protected override void DrawBar(ChartSerie serie, SKCanvas canvas, float headerHeight, float itemX, SKSize itemSize, SKSize barSize, float origin, float barX, float barY, SKColor color)
        {
            // Bars with value 0 are neither drawn nor recorded, so they cannot be tapped.
            if (CurrentValue != 0)
            {
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = color })
                {
                    var (point, size) = GetBarDrawingProperties(headerHeight, itemSize, barSize, origin, barX, barY);
                    // The bar is moved right by Margin and narrowed to two thirds of its width.
                    canvas.DrawRoundRect(
                        SKRect.Create(new SKPoint(point.X + Margin, point.Y), new SKSize(size.Width * 2 / 3, size.Height)),
                        CornerRadius, CornerRadius, paint);

                    // The same rectangle as drawn is kept for hit testing, with the bar's value
                    // for the bubble.
                    Bars.Add(new ActivityBar { BarLayout = new Rectangle(point.X + Margin, point.Y, size.Width * 2 / 3, size.Height), Value = CurrentValue });
                }
            }
        }
        private (SKPoint point, SKSize size) GetBarDrawingProperties(float headerHeight, SKSize itemSize, SKSize barSize, float origin, float barX, float barY)
        {
            float xOffset = barX - itemSize.Width / 2;
            // The bar's top is whichever of origin and barY is higher on screen, and its height is
            // at least MinBarHeight.
            float yOffset = Math.Min(origin, barY);
            float height = Math.Max(MinBarHeight, Math.Abs(origin - barY));

            if (height < MinBarHeight)
            {
                height = MinBarHeight;
                if (yOffset + height > Margin + itemSize.Height)
                    yOffset = headerHeight + itemSize.Height - height;
            }
            else if (height == MinBarHeight)
            {
                // When the real span is at most MinBarHeight, the height equals it and the bar
                // sits on the baseline: origin 300 and MinBarHeight 5 put its top at 295.
                yOffset = origin - height;
            }

            return (new SKPoint(xOffset, yOffset), new SKSize(barSize.Width, height));
        }
        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Draws only after a touch has hit a bar, and only for a ChartView sender.
            if (!_isGraphDrawn || _bar == null || !(sender is ChartView))
                return;

            var canvas = args.Surface.Canvas;
            var padding = 10f;
            var x = 0f;
            var y = 0f;
            var width = 0f;
            var height = 0f;
            var radius = 20f;
            var paint = MidIndigo14Paint(sender, args);
            var textWith = paint.MeasureText(_bar.Value.ToString()) + 2 * padding;
            // The bubble is as wide as the bar, or wider when the value text plus 10 px each side
            // needs more room.
            width = textWith > _bar.BarLayout.Width ? textWith : (float)_bar.BarLayout.Width;
            height = 75;
            // The bubble starts 20 px left of the bar, and its bottom sits 20 px above the bar's
            // vertical middle.
            x = (float)(_bar.BarLayout.X - 2 * padding);
            y = (float)(_bar.BarLayout.Y + _bar.BarLayout.Height / 2 - height - 2 * padding);
            var centerX = x;
            paint.TextAlign = SKTextAlign.Center;
            canvas.DrawRoundRect(x, y, width, height, radius, radius, FillPaint); // Draw Rounded Rectangle
            // Text is centred in the bubble, with its baseline 50 px below the bubble's top.
            canvas.DrawText(_bar.Value.ToString(), centerX + width / 2, y + 5 * padding, paint); // Draw some text

            canvas.DrawRoundRect(x, y, width, height, radius, radius, StrokePaint);

            // Draw Shape 
            var path = new SKPath { FillType = SKPathFillType.Winding };
            // The pointer's tip is at the bar's horizontal centre and vertical middle; its base is
            // 20 px wide and overlaps the bubble by 10 px. It is filled first, and its two slanted
            // edges are then stroked.
            var middleX = (float)(_bar.BarLayout.X + _bar.BarLayout.Width / 2);
            path.MoveTo(middleX, y + height + 2 * padding);
            path.LineTo(middleX - padding, y + height - padding);
            path.LineTo(middleX + padding, y + height - padding);
            path.MoveTo(middleX, y + height + 2 * padding);
            canvas.DrawPath(path, FillPaint);
            canvas.DrawLine(middleX, y + height + 2 * padding, middleX - padding, y + height, PathStroke);
            canvas.DrawLine(middleX, y + height + 2 * padding, middleX + padding, y + height, PathStroke);
            path.Close();
            // Clearing the bar makes the bubble appear for one paint only; another touch is needed
            // to show it again.
            _bar = null;
        }
        private void ChartView_Touch(object sender, SKTouchEventArgs e)
        {
            _isGraphDrawn = true;
            if (!(sender is ChartView))
                return;
            (sender as ChartView).InvalidateSurface();
            // Throws if the view's chart is not an ActivityChart. The first recorded rectangle
            // that holds the touch point, truncated to whole units, wins, and a miss leaves _bar
            // unchanged.
            foreach (var bar in ((ActivityChart) (sender as ChartView).Chart).Bars)
            {
                var rect = bar.BarLayout;
                if (rect.Contains((int)e.Location.X, (int)e.Location.Y))
                {
                    _bar = bar;
                    break;
                }
            }
        }
        /// <summary>
        /// Renders the chart off-screen: the view is pushed below the page by a top margin equal to
        /// the page height, and the returned task completes with that view's first painted
        /// snapshot.
        /// </summary>
        public Task<SKImage> GetImage(StackLayout sl, DateRange dateRange, IList<object> logSummary)
        {
            var tcs = new TaskCompletionSource<SKImage>();
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A separate instance, so the touch and paint handlers wired by CreateChart
                    // belong to this throwaway chart.
                    var chart = new ActivityChart();
                    var chartView = new ChartView { Margin = 20 };
                    CompleteOnFirstPaint(chartView, tcs);
                    // PDR styling: gray background, Primary2 labels, y-axis lines and 3 ticks;
                    // sizes are a quarter of the page height and 60% of the page width.
                    chartView.Chart = chart.CreateChart(dateRange, logSummary, LogDataType.STEPS, chartView, true);
                    chartView.HeightRequest = Application.Current.MainPage.Height / 4;
                    chartView.WidthRequest = Application.Current.MainPage.Width * 0.6;
                    // A top margin of one page height keeps the chart out of the visible area
                    // while it is still laid out and painted.
                    var stack = new Xamarin.Forms.StackLayout { Margin = new Thickness(0, Application.Current.MainPage.Height, 0, 0) };
                    stack.Children.Add(chartView);
                    sl.Children.Add(stack);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }
            return tcs.Task;
        }
    }
}
