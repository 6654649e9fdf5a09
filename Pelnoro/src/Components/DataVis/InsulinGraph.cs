/*
 * Draws insulin dosing history as a stacked bar chart with one series per medication. InitGraph
 * picks a bucket width from the date range type and calls GenerateInsulinSeries, which sums each
 * medication's doses per bucket and pads empty buckets with zeros. InitGraph then turns each
 * series into a StackingBarSeries that shares one tooltip template. Medication colors come from a
 * static pool of four resource colors shared by every instance: GetColor hands out the lowest free
 * index per medication, and InitColors moves medications that already have a color to their
 * preferred index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Dosing;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Components.DataVis.Model;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Color = Xamarin.Forms.Color;
using SF = Syncfusion.SfChart.XForms;

namespace Pelnoro.Components.DataVis
{
    public class InsulinGraph : GraphBase
    {
        /// <summary>
        /// Read from application resources when the type is first used, so these four keys must
        /// exist by then. Positions 0 to 3 are the indexes that the preference color map and the
        /// free-index pool refer to.
        /// </summary>
        private static List<Color> InsulinGraphColors = new List<Color>
        {
            (Color) Application.Current.Resources["InsulinGraphFirstColor"],
            (Color) Application.Current.Resources["InsulinGraphSecondColor"],
            (Color) Application.Current.Resources["InsulinGraphThirdColor"],
            (Color) Application.Current.Resources["InsulinGraphFourthColor"]
        };

        /// <summary>
        /// Palette indexes not yet given to a medication. GetColor(int, true) removes from it and
        /// InitColors returns indexes to it. It is refilled with all four once emptied, so it never
        /// stays empty.
        /// </summary>
        private static List<int> _medicationColorIndexes = new List<int> { 0, 1, 2, 3 };
        /// <summary>
        /// Medication id to assigned color, kept for the process lifetime so a medication keeps its
        /// color across graphs.
        /// </summary>
        private static readonly Dictionary<string, Color> _medicationColorLookup = new Dictionary<string, Color>();

        public InsulinGraph()
        {
        }

        /// <summary>
        /// Moves medications that already have a color to the palette index in the preferred color
        /// map. Only ids already in the lookup are touched; ids found only in the map wait for
        /// GetColor(string). Example: a medication holding index 0 whose preference is 2 gives 0
        /// back to the pool and takes 2 out of it.
        /// </summary>
        public static void InitColors()
        {
            var medicationList = IoCRegistry
                .Locate<IAppPreferencesService>(logOnError: true)
                .GetPreferredMedicationsColorMap();

            Logging.Assert(medicationList != null, "ColorMap was null");
            if (medicationList != null)
            {
                foreach (var id in medicationList.Keys)
                {
                    if (_medicationColorLookup.ContainsKey(id))
                    {
                        var currentColor = _medicationColorLookup[id];
                        // -1 means the stored color is not in the palette, and the index >= 0
                        // check below skips such entries.
                        var index = InsulinGraphColors.IndexOf(currentColor);
                        var medicationColorIndex = medicationList[id];

                        if (medicationColorIndex != index && index >= 0)
                        {
                            if (!_medicationColorIndexes.Contains(index))
                            {
                                _medicationColorIndexes.Add(index);
                                // Kept sorted so FirstOrDefault in GetColor(string) yields the
                                // lowest free index.
                                _medicationColorIndexes = _medicationColorIndexes.OrderBy(q => q).ToList();
                            }

                            // Exclusive, so the preferred index leaves the free pool; an index
                            // outside 0 to 3 throws from the palette indexer.
                            _medicationColorLookup[id] = GetColor(medicationList[id], true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached color, or on first request takes the lowest free palette index for
        /// the medication. Example: with 1, 2 and 3 free, a new medication gets color 1, leaving 2
        /// and 3.
        /// </summary>
        public static Color GetColor(string medicationId)
        {
            if (!_medicationColorLookup.ContainsKey(medicationId))
            {
                int firstColorIndex = _medicationColorIndexes.FirstOrDefault();
                _medicationColorLookup[medicationId] = GetColor(firstColorIndex, isExclusive: true);
            }

            return _medicationColorLookup[medicationId];
        }

        /// <summary>
        /// With isExclusive the index is also taken out of the free pool; taking the last one
        /// refills the pool with 0 to 3, so a fifth medication reuses a color. Indexes outside 0 to
        /// 3 throw from the list indexer.
        /// </summary>
        public static Color GetColor(int index, bool isExclusive = false)
        {
            if (isExclusive && _medicationColorIndexes.Contains(index))
            {
                _medicationColorIndexes.Remove(index);

                if (_medicationColorIndexes.Count == 0)
                {
                    _medicationColorIndexes = new List<int> { 0, 1, 2, 3 };
                }
            }

            return InsulinGraphColors[index];
        }

        public override void InitGraph(double chartWidth, double chartHeight,
            string graphTitle, DateRange daterange,
            IList<DailyInsulinLoggingSummary> insulinHistory, int primaryAxisPlotOffset, bool showAxis = false, bool isPDR = false)
        {
            try
            {
                // Guards against re-entry while a build is under way; the finally block clears the
                // flag even after an error.
                if (IsInitializing)
                {
                    return;
                }

                IsInitializing = true;

                // The axes set up here are cast below to NumericalAxis and DateTimeAxis; any other
                // type throws and is caught and logged.
                base.InitGraph(chartWidth, chartHeight, graphTitle, daterange, insulinHistory, primaryAxisPlotOffset, showAxis);

                HeightRequest = chartHeight;

                if (string.IsNullOrEmpty(AutomationId))
                {
                    AutomationId = "InsulinGraph";
                }

                ((NumericalAxis)SecondaryAxis).Minimum = 0;
                ((NumericalAxis)SecondaryAxis).Interval = 10;
                // Defaults for every graph; the report branch below replaces the maximum and
                // interval.
                SecondaryAxis.MaximumLabels = 3;

                var startTime = daterange.Start;

                TimeSpan resolution;

                // An hour for both 24-hour ranges, a week for the four-week report,
                // GetCustomResolution for a custom report range, a day otherwise.
                switch (daterange.SpecialDateRange)
                {
                    case DateRange.DateRangeType.Custom24Hours:
                        resolution = new TimeSpan(0, 1, 0, 0);
                        break;
                    case DateRange.DateRangeType.Custom24HoursPDR:
                        resolution = new TimeSpan(0, 1, 0, 0);
                        break;
                    case DateRange.DateRangeType.Custom4WeeksPDR:
                        resolution = new TimeSpan(7, 0, 0, 0);
                        break;
                    case DateRange.DateRangeType.CustomDateRangePDR:
                        resolution = GetCustomResolution(daterange);
                        break;
                    default:
                        resolution = new TimeSpan(1, 0, 0, 0);
                        break;
                }

                // Keys are translated medication names, and each value holds one point per bucket.
                var insulinSeries = GenerateInsulinSeries(startTime, resolution, insulinHistory, daterange.End);

                tool = new ChartTooltipBehavior();
                tool.BackgroundColor = Color.White;
                tool.BorderWidth = 1;
                tool.BorderColor = (Color)Application.Current.Resources["GraphTooltipBorderColor"];
                tool.Duration = 10;

                ChartBehaviors.Add(tool);

                var t = new DataTemplate(typeof(InsulinTooltip));

                // Cleared so a repeated InitGraph replaces the bars instead of adding to them.
                Series.Clear();

                foreach (var s in insulinSeries)
                {
                    var stackingBarSeries = new StackingBarSeries();
                    stackingBarSeries.IsTransposed = true;
                    stackingBarSeries.ItemsSource = s.Value;
                    stackingBarSeries.Label = s.Key;

                    stackingBarSeries.EnableTooltip = true;
                    stackingBarSeries.TooltipTemplate = t;

                    // Every point in a series carries the same medication color, so the first
                    // point's color stands for the whole series; an empty series keeps the chart
                    // default.
                    if (s.Value.FirstOrDefault() != null)
                    {
                        stackingBarSeries.Color = s.Value.FirstOrDefault().Color;
                    }

                    Series.Add(stackingBarSeries);
                }
                // The scale maximum groups doses by the same bucket index GenerateInsulinSeries
                // uses: the ceiling of elapsed time over the resolution, minus one, floored at 0.
                // With hourly buckets, a dose 2.5 hours after start lands in bucket 2, a dose
                // exactly 1 hour after start lands in bucket 0, and any dose before start lands in
                // bucket 0.
                if (isPDR)
                {
                    this.AreaBackgroundColor = (Color)Application.Current.Resources["Gray9Color"];
                    this.AreaBorderColor = (Color)Application.Current.Resources["Gray10Color"];
                    this.AreaBorderWidth = 2;
                    var days = (daterange.EndDateTime.DateTime - daterange.StartDateTime.DateTime).TotalDays;
                    // More than 8 days is weekly, between 3 and 8 exclusive is daily, and anything
                    // else, including exactly 8, is hourly.
                    if (days > 8)
                    {
                        this.PrimaryAxis.Title.Text = AppResources.GraphWeeklyText;
                    }
                    else if (days < 8 && days > 3)
                    {
                        this.PrimaryAxis.Title.Text = AppResources.GraphDailyText;
                    }
                    else
                    {
                        this.PrimaryAxis.Title.Text = AppResources.GraphHourlyText;
                    }

                    this.PrimaryAxis.Title.Margin = 0;
                    this.PrimaryAxis.Title.TextColor = (Color)Application.Current.Resources["Gray8Color"];
                    // Maximum is the largest single bucket's total across all medications. For
                    // example, bucket totals of 12 and 30 give a maximum of 30 with gridlines at
                    // 15 and 30. Max throws on an empty history, and the error is caught and
                    // logged below.
                    var max = Convert.ToDouble(insulinHistory
                        .SelectMany(x => x.DoseEvents)
                        .Where(y => y.TimeStamp.HasValue)
                        .GroupBy(y => Math.Max(0L, (long)Math.Ceiling((y.TimeStamp.Value - startTime).Ticks / (double)resolution.Ticks) - 1))
                        .Max(g => g.Sum(y => y.Dosage.Value)));
                    ((NumericalAxis)this.SecondaryAxis).ShowMajorGridLines = true;

                    ((NumericalAxis)this.SecondaryAxis).Maximum = max;
                    ((NumericalAxis)this.SecondaryAxis).Interval = max/2 ;

                    // On an hourly axis this puts a label every 4 hours.
                    if (((DateTimeAxis)this.PrimaryAxis).IntervalType == DateTimeIntervalType.Hours)
                    {
                        ((DateTimeAxis)this.PrimaryAxis).Interval = 4;
                    }
                    SecondaryAxis.Title.Text = AppResources.LogDataInsulinUnit;
                    SecondaryAxis.Title.TextColor = (Color)Application.Current.Resources["Gray8Color"];
                }


            }
            catch (Exception exc)
            {
                // Failures, including a bad cast or an empty history in the maximum above, are
                // logged rather than thrown, which can leave the chart partly built.
                Logging.Error("Error Initializing Insulin Graph", exc);
            }
            finally
            {
                IsInitializing = false;
            }
        }

        /// <summary>
        /// Buckets start at start + k × resolution, and each dose goes to the bucket whose end it
        /// does not exceed, so bucket ends are inclusive. Every medication with at least one dose
        /// also gets a point at each bucket start before dateRangeEnd, zero when the bucket is
        /// empty, so stacked bars line up.
        /// </summary>
        public Dictionary<string, List<InsulinDataPoint>> GenerateInsulinSeries(DateTimeOffset start,
            TimeSpan resolution, IList<DailyInsulinLoggingSummary> insulinHistory, DateTimeOffset dateRangeEnd)
        {
            Dictionary<string, List<InsulinDataPoint>> insulinSeries = new Dictionary<string, List<InsulinDataPoint>>();

            Dictionary<string, Dictionary<DateTimeOffset, List<double>>> insulinByBucket = new Dictionary<string, Dictionary<DateTimeOffset, List<double>>>();

            // One cursor is shared by all history items and only moves forward, which relies on
            // the sorting of days and dose events below.
            var bucketStart = start;
            var bucketEnd = start.Add(resolution);

            Dictionary<DateTimeOffset, List<InsulinToolTipData>> insulinToolTipData = new Dictionary<DateTimeOffset, List<InsulinToolTipData>>();

            // The service call runs on a pool thread, and .Result blocks this call until it
            // returns.
            var medicationList = System.Threading.Tasks.Task.Run(() =>
            {
                return IoCRegistry
                    .Locate<IDoseLoggingService>(logOnError: true)
                    .GetMedicationList();
            }).Result;

            if (medicationList != null)
            {
                medicationList = medicationList.OrderBy(o => o.TranslateName()).ToList();
            }

            if (Logging.Assert(insulinHistory != null, "Insulin History was null"))
            {
                var sortedInsulinHistory =
                    insulinHistory
                        .OrderBy(x => x.DateTime)
                        .ToList();

                if (Logging.Assert(sortedInsulinHistory != null, "Sorted insulin history was null"))
                {
                    var medicationsUsedInSeries = new List<string>();

                    // Insulin logged
                    foreach (var historyItem in sortedInsulinHistory)
                    {
                        if (Logging.Assert(historyItem.DoseEvents != null, "Dose events was null"))
                        {
                            var sortedDoseEvents = historyItem.DoseEvents.OrderBy(x => x.TimeStamp).ToList();

                            foreach (var dose in sortedDoseEvents)
                            {
                                double t = 0;

                                var m = medicationList != null ? medicationList.FirstOrDefault(med => med != null && med.Id == dose.MedicationId) : null;

                                // Doses whose medication is missing from the list are skipped with
                                // a warning. When the list is null, every dose is skipped.
                                if (!Logging.Assert(m != null, "Medication was null"))
                                {
                                    Logging.Warn("Could not find medication with id " + dose.MedicationId);
                                    continue;
                                }

                                // Example, starting at 00:00 with hourly buckets: a dose at 01:00
                                // stays in bucket 00:00, and a dose at 01:30 moves the cursor to
                                // bucket 01:00. A dose before start, or one with a null TimeStamp,
                                // leaves the cursor where it is.
                                while (dose.TimeStamp > bucketEnd)
                                {
                                    bucketStart = bucketStart.Add(resolution);
                                    bucketEnd = bucketEnd.Add(resolution);
                                }

                                t = (double) (double) dose.Dosage.Value;

                                // With a null TimeStamp the lifted comparison is false, so such
                                // doses are dropped here.
                                if (dose.TimeStamp <= bucketEnd)
                                {
                                    if (!insulinByBucket.ContainsKey(m.Id))
                                    {
                                        insulinByBucket[m.Id] = new Dictionary<DateTimeOffset, List<double>>();
                                    }

                                    if (!insulinByBucket[m.Id].ContainsKey(bucketStart))
                                    {
                                        insulinByBucket[m.Id][bucketStart] = new List<double>();
                                    }

                                    insulinByBucket[m.Id][bucketStart].Add(t);
                                    // An id is added once per dose, so the list can hold
                                    // duplicates.
                                    medicationsUsedInSeries.Add(m.Id);
                                }
                            }
                        }
                    }

                    // Each listed medication gets a 0 at every bucket start. Duplicate ids add
                    // extra zeros, which do not change the sums.
                    for (DateTimeOffset zeroBucket = start; zeroBucket < dateRangeEnd; zeroBucket += resolution)
                    {
                        foreach (var medicationId in medicationsUsedInSeries)
                        {
                            if (!insulinByBucket.ContainsKey(medicationId))
                            {
                                insulinByBucket[medicationId] = new Dictionary<DateTimeOffset, List<double>>();
                            }

                            if (!insulinByBucket[medicationId].ContainsKey(zeroBucket))
                            {
                                insulinByBucket[medicationId][zeroBucket] = new List<double>();
                            }
                            insulinByBucket[medicationId][zeroBucket].Add(0);
                        } 
                    }
                }
            }

            // Applies preferred colors before GetColor assigns any new ones below.
            InitColors();

            foreach (var keyValue in insulinByBucket)
            {
                // When the medication list is null, no dose was bucketed, so this loop body never
                // runs.
                var medicationName = medicationList != null ? medicationList.FirstOrDefault(med => med.Id == keyValue.Key).TranslateName() : null;

                foreach (var valuePair in keyValue.Value)
                {
                    double insulinTotal = 0;

                    for (int i = 0; i < valuePair.Value.Count; i++)
                    {
                        insulinTotal += valuePair.Value[i];
                    }

                    if (!insulinSeries.ContainsKey(medicationName))
                    {
                        insulinSeries[medicationName] = new List<InsulinDataPoint>();
                    }

                    var pt = new InsulinDataPoint(valuePair.Key.DateTime, insulinTotal);
                    pt.TimeBucket = valuePair.Key;
                    pt.Color = GetColor(keyValue.Key);

                     insulinSeries[medicationName].Add(pt);

                    if (!insulinToolTipData.ContainsKey(pt.TimeBucket))
                    {
                        insulinToolTipData[pt.TimeBucket] = new List<InsulinToolTipData>();
                    }

                    // Tooltip entries are gathered per bucket across medications, leaving out zero
                    // totals, so a bucket's tooltip lists only medications dosed in it.
                    if (insulinTotal > 0)
                    { 
                        insulinToolTipData[pt.TimeBucket].Add(new InsulinToolTipData(pt.Color, medicationName, insulinTotal));
                    }
                }
            }

            foreach (var kvp in insulinSeries)
            {
                foreach (var pt in kvp.Value)
                {
                    // Points in the same bucket share one list instance, so every segment of a bar
                    // shows all medications in that bucket.
                    pt.ToolTipData = insulinToolTipData[pt.TimeBucket];
                }
            }

            return insulinSeries;
        }

        /// <summary>
        /// Lazily yields consecutive chunks of dayChunkSize days, with the last chunk cut at end.
        /// Example: a 10-day range with size 4 gives days 0–4, 4–8 and 8–10, and an 8-day range
        /// gives 0–4 and 4–8. If start is not before end, it yields only (start, end). With a size
        /// of 0 and start before end, the enumeration never ends.
        /// </summary>
        public static IEnumerable<Tuple<DateTime, DateTime>> SplitDateRange(DateTime start, DateTime end, int dayChunkSize)
        {
            DateTime chunkEnd;

            while ((chunkEnd = start.AddDays(dayChunkSize)) < end)
            {
                yield return Tuple.Create(start, chunkEnd);

                start = chunkEnd;
            }

            yield return Tuple.Create(start, end);
        }
    }
}
