/*
 * Builds a step-count column chart from daily logging summaries. InitGraph picks a time resolution
 * from the date range type and passes it to GenerateActivityPoints, which totals steps per day or
 * per hour. It then sizes the vertical axis from the largest total, adds a tooltip and one rounded
 * column series, and applies report styling when isPDR is true. IsInitializing makes a call that
 * arrives while a build is running return at once, and the finally block clears it.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Models.FhirEventObservation;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
  public class ActivityGraph : GraphBase
  {
    public ActivityGraph()
    {
    }

    /// <summary>
    /// Any exception is logged and not rethrown, so setup that threw part way keeps whatever axis
    /// and series changes were already made.
    /// </summary>
    public override void InitGraph(double chartWidth, double chartHeight, string graphTitle, DateRange daterange, IList<DailyLoggingSummary> bloodGlucoseHistory, int primaryAxisPlotOffset, bool showAxis = false, bool isPDR = false)
    {
      try
      {
        if (this.IsInitializing)
          return;
        this.IsInitializing = true;
        // The base class always gets false for its report flag; the report styling for this graph
        // is applied at the end of this method when isPDR is true.
        base.InitGraph(chartWidth, chartHeight, graphTitle, daterange, bloodGlucoseHistory, primaryAxisPlotOffset, showAxis, false);
        this.HeightRequest = chartHeight;
        if (string.IsNullOrEmpty(this.AutomationId))
          this.AutomationId = "ActivityGraph";
        this.WidthRequest = chartWidth;
        DateTimeOffset start = daterange.Start;
        TimeSpan resolution;
        // GenerateActivityPoints only checks resolution.Days. One day or more groups entries by
        // calendar day, so Weekly and Monthly ranges get daily keys. Less than a day groups them
        // by hour, so the one-minute Daily resolution gives hourly keys.
        switch (daterange.SpecialDateRange)
        {
          case DateRange.DateRangeType.Daily:
            resolution = new TimeSpan(0, 0, 1, 0);
            break;
          case DateRange.DateRangeType.Weekly:
            resolution = new TimeSpan(1, 0, 0, 0);
            break;
          case DateRange.DateRangeType.Monthly:
            resolution = new TimeSpan(7, 0, 0, 0);
            break;
          case DateRange.DateRangeType.Custom:
            resolution = this.GetCustomResolution(daterange);
            break;
          default:
            resolution = new TimeSpan(1, 0, 0, 0);
            break;
        }
        double maxStepCountInstance;
        List<ChartDataPoint> source = this.GenerateActivityPoints(start, resolution, daterange, bloodGlucoseHistory, out maxStepCountInstance);
        ((NumericalAxis) this.SecondaryAxis).Minimum = new double?(0.0);
        ((NumericalAxis) this.SecondaryAxis).Maximum = new double?(maxStepCountInstance);
        ((NumericalAxis) this.SecondaryAxis).Interval = new double?((double) (int) (maxStepCountInstance > 5.0 ? maxStepCountInstance / 5.0 : 1.0));
        ((NumericalAxis) this.SecondaryAxis).MaximumLabels = 5;
        // Totals are sums of integer counts, so a largest total of 8000 gives an axis from 0 to
        // 8000 with interval 8000 / 5 = 1600. A largest total of 3 gives interval 1. The loop
        // raises the truncated maximum only if a point lies above it.
        double? axisValue = ((NumericalAxis) this.SecondaryAxis).Maximum;
        int axisMaximum = (int) axisValue.Value;
        foreach (ChartDataPoint chartDataPoint in source)
        {
          if (chartDataPoint.YValue > axisMaximum)
            axisMaximum = (int) chartDataPoint.YValue;
        }
        ((NumericalAxis) this.SecondaryAxis).Maximum = new double?((double) axisMaximum);
        // Colors are read from the application resource dictionary; a missing key throws and ends
        // in the catch block.
        this.tool = new ChartTooltipBehavior();
        this.tool.BackgroundColor = Color.White;
        this.tool.BorderWidth = 1.0;
        this.tool.BorderColor = (Color) Application.Current.Resources["GraphTooltipBorderColor"];
        this.tool.Duration = 10.0;
        this.tool.TextColor = (Color) Application.Current.Resources["DefaultTextColor"];
        this.ChartBehaviors.Add(this.tool);
        double cornerRadius = 12.0;
        double width = 0.35;
        TimeSpan timeSpan = daterange.End.Subtract(daterange.Start);
        // Width is the column's share of its slot. Daily ranges and custom ranges of up to 3 days
        // use 0.2 per point, for example 3 hourly points give 0.6, or 0.002 when there is a single
        // point. Weekly ranges and custom ranges of up to 7 days use 0.19. Longer ranges use 0.08
        // per primary-axis interval, for example 30 days with interval 7 give ceiling(4.29) = 5
        // and a width of 0.4.
        switch (daterange.SpecialDateRange)
        {
          case DateRange.DateRangeType.Daily:
            width = source.Count != 1 ? 0.2 * (double) source.Count : 0.002;
            break;
          case DateRange.DateRangeType.Weekly:
            width = 0.19;
            break;
          case DateRange.DateRangeType.Custom:
            if (timeSpan.Days <= 3)
            {
              width = source.Count != 1 ? 0.2 * (double) source.Count : 0.002;
              break;
            }
            if (timeSpan.Days <= 7)
            {
              width = 0.19;
              break;
            }
            // This needs the primary axis to be a DateTimeAxis with its Interval set; otherwise
            // reading the interval count throws and the catch logs it.
            double customRangeDays = daterange.End.Subtract(daterange.Start).Days;
            DateTimeAxis customPrimaryAxis = this.PrimaryAxis as DateTimeAxis;
            axisValue = customPrimaryAxis.Interval;
            double? customIntervalCount = axisValue.HasValue ? new double?(customRangeDays / axisValue.GetValueOrDefault()) : null;
            width = (int) Math.Ceiling((decimal) customIntervalCount.Value) * 0.08;
            break;
          case DateRange.DateRangeType.Monthly:
            // This has the same requirement on the primary axis as the long custom case above.
            double monthRangeDays = daterange.End.Subtract(daterange.Start).Days;
            DateTimeAxis monthPrimaryAxis = this.PrimaryAxis as DateTimeAxis;
            axisValue = monthPrimaryAxis.Interval;
            double? monthIntervalCount = axisValue.HasValue ? new double?(monthRangeDays / axisValue.GetValueOrDefault()) : null;
            width = (int) Math.Ceiling((decimal) monthIntervalCount.Value) * 0.08;
            break;
        }
        // Clearing first means that running InitGraph again replaces the column series rather than
        // adding a second one.
        this.Series.Clear();
        ColumnSeries columnSeries = new ColumnSeries();
        columnSeries.CornerRadius = new ChartCornerRadius(cornerRadius, cornerRadius, 0.0, 0.0);
        columnSeries.ItemsSource = source;
        columnSeries.Width = width;
        columnSeries.EnableTooltip = true;
        columnSeries.Color = (Color) Application.Current.Resources["ActivityGraphColor"];
        this.Series.Add(columnSeries);
        // Everything below applies only to the report layout.
        if (!isPDR)
          return;
        this.AreaBackgroundColor = (Color) Application.Current.Resources["Gray9Color"];
        this.AreaBorderColor = (Color) Application.Current.Resources["Gray10Color"];
        this.AreaBorderWidth = 2.0;
        DateTimeOffset dateTimeOffset = daterange.EndDateTime;
        DateTime endDateTime = dateTimeOffset.DateTime;
        dateTimeOffset = daterange.StartDateTime;
        DateTime startDateTime = dateTimeOffset.DateTime;
        double totalDays = (endDateTime - startDateTime).TotalDays;
        // More than 8 days gives the weekly title and between 3 and 8 days gives the daily one.
        // Anything else, including exactly 8.0 or exactly 3.0 days, gives the hourly title; for
        // example, 5.5 days is labelled daily.
        if (totalDays > 8.0)
          this.PrimaryAxis.Title.Text = AppResources.GraphWeeklyText;
        else if (totalDays < 8.0 && totalDays > 3.0)
          this.PrimaryAxis.Title.Text = AppResources.GraphDailyText;
        else
          this.PrimaryAxis.Title.Text = AppResources.GraphHourlyText;
        this.PrimaryAxis.Title.Margin = new Thickness(0.0);
        // Major grid lines split the vertical axis into halves of the largest total, for example
        // lines at 4000 and 8000 for a largest total of 8000. Primary axes with a day interval get
        // a label every 4 days.
        this.PrimaryAxis.Title.TextColor = (Color) Application.Current.Resources["Gray8Color"];
        ((NumericalAxis) this.SecondaryAxis).ShowMajorGridLines = true;
                ((NumericalAxis) this.SecondaryAxis).Interval = new double?(maxStepCountInstance / 2.0);
        if (((DateTimeAxis) this.PrimaryAxis).IntervalType == DateTimeIntervalType.Days)
                    ((DateTimeAxis) this.PrimaryAxis).Interval = new double?(4.0);
        this.SecondaryAxis.Title.Text = AppResources.DataVisActivityUnits;
        this.SecondaryAxis.Title.TextColor = (Color) Application.Current.Resources["Gray8Color"];
      }
      catch (Exception)
      {
        Logging.Error("Error initializing activity graph", null, nameof (InitGraph), "/Users/runner/work/1/s/LANBEREX.Ralrenor/Pelnoro/Pelnoro/Components/DataVis/ActivityGraph.cs", 156, null);
      }
      finally
      {
        // This is always reset, even after an exception, so the next InitGraph call is not
        // skipped.
        this.IsInitializing = false;
      }
    }

    /// <summary>
    /// Returns one point for each distinct clock time, with the steps summed at that time, and
    /// returns the largest sum through maxStepCountInstance. A null history gives an empty list and
    /// a maximum of 0.
    /// </summary>
    public List<ChartDataPoint> GenerateActivityPoints(DateTimeOffset start, TimeSpan resolution, DateRange daterange, IList<DailyLoggingSummary> bloodGlucoseHistory, out double maxStepCountInstance)
    {
      List<ChartDataPoint> chartDataPointList = new List<ChartDataPoint>();
      Dictionary<DateTimeOffset, double> stepsByTime = new Dictionary<DateTimeOffset, double>();
      if (bloodGlucoseHistory != null)
      {
        foreach (DailyLoggingSummary loggingSummary in bloodGlucoseHistory)
        {
          foreach (StepCountEntry stepCountEntry in loggingSummary.StepCountEntries)
          {
            DateTimeOffset key;
            // Keys keep the entry's own UTC offset and are cut to midnight or to the start of the
            // hour.
            if (resolution.Days >= 1)
              key = new DateTimeOffset(stepCountEntry.DateTime.Year, stepCountEntry.DateTime.Month, stepCountEntry.DateTime.Day, 0, 0, 0, stepCountEntry.DateTime.Offset);
            else
              key = new DateTimeOffset(stepCountEntry.DateTime.Year, stepCountEntry.DateTime.Month, stepCountEntry.DateTime.Day, stepCountEntry.DateTime.Hour, 0, 0, stepCountEntry.DateTime.Offset);
            // Daily ranges total each log entry by the hour of its start time. If an entry has no
            // log entries, its positive StepCount is stored under its exact, untruncated
            // timestamp. On other range types, every entry is added under its truncated key,
            // including entries with zero steps.
            if (daterange.SpecialDateRange == DateRange.DateRangeType.Daily)
            {
              if (stepCountEntry.LogEntries != null)
              {
                foreach (EventTimeseriesLogEntry<int> logEntry in stepCountEntry.LogEntries)
                {
                  DateTimeOffset hourKey = new DateTimeOffset(logEntry.TimeStart.Year, logEntry.TimeStart.Month, logEntry.TimeStart.Day, logEntry.TimeStart.Hour, 0, 0, logEntry.TimeStart.Offset);
                  if (stepsByTime.ContainsKey(hourKey))
                  {
                    stepsByTime[hourKey] += logEntry.Value;
                  }
                  else
                  {
                    stepsByTime.Add(hourKey, (double) logEntry.Value);
                  }
                }
              }
              else if (stepCountEntry.StepCount > 0)
              {
                if (stepsByTime.ContainsKey(stepCountEntry.DateTime))
                {
                  stepsByTime[stepCountEntry.DateTime] += stepCountEntry.StepCount;
                }
                else
                {
                  stepsByTime.Add(stepCountEntry.DateTime, (double) stepCountEntry.StepCount);
                }
              }
            }
            else if (stepsByTime.ContainsKey(key))
            {
              stepsByTime[key] += stepCountEntry.StepCount;
            }
            else
            {
              stepsByTime.Add(key, (double) stepCountEntry.StepCount);
            }
          }
        }
      }
      maxStepCountInstance = 0.0;
      // Keys that show the same local clock time but have different offsets are merged here. For
      // example, 09:00 +01:00 and 09:00 +02:00 become a single point at 09:00 carrying their
      // combined steps.
      Dictionary<DateTime, double> stepsByClockTime = new Dictionary<DateTime, double>();
      foreach (KeyValuePair<DateTimeOffset, double> keyValuePair in stepsByTime)
      {
        if (!stepsByClockTime.ContainsKey(keyValuePair.Key.DateTime))
        {
          stepsByClockTime.Add(keyValuePair.Key.DateTime, keyValuePair.Value);
        }
        else
        {
          stepsByClockTime[keyValuePair.Key.DateTime] = stepsByClockTime[keyValuePair.Key.DateTime] + keyValuePair.Value;
        }
      }
      foreach (KeyValuePair<DateTime, double> keyValuePair in stepsByClockTime)
      {
        if (keyValuePair.Value > maxStepCountInstance)
          maxStepCountInstance = keyValuePair.Value;
        // The X value is the clock time, without offset, and the Y value is the summed step count.
        ChartDataPoint chartDataPoint = new ChartDataPoint((IComparable) keyValuePair.Key, keyValuePair.Value);
        chartDataPointList.Add(chartDataPoint);
      }
      return chartDataPointList;
    }
  }
}
