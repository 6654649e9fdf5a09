/*
 * Configures a Syncfusion chart so it spans a DateRange, with a date-time primary axis and a
 * numeric secondary axis. The overloads that take insulin or blood glucose histories do not read
 * them here; they forward to the core InitGraph. The core InitGraph hides any open tooltip, aligns
 * the thread culture with AppResources.Culture, then builds both axes from helper methods. The
 * label format, tick interval and interval type all come from the range kind, and for Custom
 * ranges they use the same whole-day thresholds of 2 and 7.
 */
using System;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Model.DataVis;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using System.Threading;
namespace Pelnoro.Components.DataVis
{
    public class GraphBase : SfChart
    {
        /// <summary>
        /// Tooltip behavior for the chart; InitGraph hides it through a null check, so it may stay
        /// unset.
        /// </summary>
        protected ChartTooltipBehavior tool;
        protected bool IsInitializing = false;

        public GraphBase()
        {
        }

        /// <summary>
        /// The insulin history is ignored at this level; only the axis-only overload runs, so an
        /// override can call base to get the axes and then plot the data itself.
        /// </summary>
        public virtual void InitGraph(double chartWidth, double chartHeight, string graphTitle, DateRange daterange, IList<DailyInsulinLoggingSummary> insulinHistory, int primaryAxisPlotOffset, bool showAxis = false, bool isPDR = false)
        {
            InitGraph(chartWidth, chartHeight, graphTitle, daterange, primaryAxisPlotOffset, showAxis, isPDR);
        }

        /// <summary>
        /// Same as the insulin overload: the blood glucose history is not read here.
        /// </summary>
        public virtual void InitGraph(double chartWidth, double chartHeight, string graphTitle, DateRange daterange, IList<DailyLoggingSummary> bloodGlucoseHistory, int primaryAxisPlotOffset, bool showAxis = false, bool isPDR = false)
        {
            InitGraph(chartWidth, chartHeight, graphTitle, daterange, primaryAxisPlotOffset, showAxis, isPDR);
        }

        public virtual void InitGraph(double chartWidth, double chartHeight, string graphTitle, DateRange daterange, int primaryAxisPlotOffset, bool showAxis = false, bool isPDR = false)
        {
            // Dismisses a tooltip shown for earlier data before the axes are replaced.
            tool?.Hide(false);

            // Date label formats such as "MMM dd" and "ddd" are rendered with the thread culture,
            // so it is switched to the app's culture, but only when one is set and it differs.
            if (AppResources.Culture != null && Thread.CurrentThread.CurrentCulture != AppResources.Culture)
            {
                Thread.CurrentThread.CurrentCulture = AppResources.Culture;
            }

            // Interval and IntervalType are chosen together from the range; for example, Week
            // gives interval 7 of type Days, so one label per week. The axis line and ticks are
            // transparent, and the whole axis shows only when showAxis is true.
            DateTimeAxis timeAxis = new DateTimeAxis()
            {
                Minimum = daterange.Start.DateTime,
                Maximum = daterange.End.DateTime,
                RangePadding = DateTimeRangePadding.Round,
                Interval = GetTimeInterval(daterange),
                ShowMinorGridLines = false,
                ShowMajorGridLines = false,
                AxisLineStyle = new ChartLineStyle() { StrokeWidth = 1, StrokeColor = Color.Transparent },
                LabelStyle = SetDateAxisLabelFormat(GetAxisLabelStyle(), daterange),
                IntervalType = GetIntervalType(daterange),
                IsVisible = showAxis,
                MajorTickStyle = GetTickStyle(),
                MinorTickStyle = GetTickStyle(),
                PlotOffset = primaryAxisPlotOffset,
            };
            PrimaryAxis = timeAxis;
            // The value axis is capped at three labels and, like the time axis, draws no visible
            // line, ticks or grid.
            NumericalAxis bglAxis = new NumericalAxis()
            {
                AxisLineStyle = new ChartLineStyle() { StrokeWidth = 1, StrokeColor = Color.Transparent },
                MaximumLabels = 3,
                ShowMinorGridLines = false,
                ShowMajorGridLines = false,
                LabelStyle = GetAxisLabelStyle(),
                IsVisible = showAxis,
                MajorTickStyle = GetTickStyle(),
                MinorTickStyle = GetTickStyle(),

            };
            SecondaryAxis = bglAxis;
            // Set after assignment, so it applies to the axis just installed.
            SecondaryAxis.PlotOffset = 4;
            // Requests only; the layout may still give the chart a different size.
            WidthRequest = chartWidth;
            HeightRequest = chartHeight;
        }

        /// <summary>
        /// Styles the title of the chart passed in, which need not be this instance.
        /// </summary>
        protected void SetupChartTitleStyle(SfChart chart)
        {
            chart.Title.TextColor = Color.FromHex("#155cae");
            chart.Title.FontSize = 14;
            chart.Title.Margin = new Thickness(25, 0, 0, 20);
            chart.Title.TextAlignment = Xamarin.Forms.TextAlignment.Start;
            chart.Title.FontFamily = this.GetFontFamily(FontAttributes.None);
        }

        /// <summary>
        /// Ticks of size 1 in transparent colour draw nothing visible. A new instance is returned
        /// on each call, so each axis and tick kind gets its own object.
        /// </summary>
        protected ChartAxisTickStyle GetTickStyle()
        {
            return new ChartAxisTickStyle()
            {
                TickSize = 1,
                StrokeColor = Color.Transparent

            };
        }

        /// <summary>
        /// Without lightColor the text colour is left at the chart default; with it, labels turn
        /// grey.
        /// </summary>
        protected ChartAxisLabelStyle GetAxisLabelStyle(bool lightColor = false)
        {
            ChartAxisLabelStyle labelStyle = new ChartAxisLabelStyle()
            {
                FontFamily = this.GetFontFamily(FontAttributes.None),
                FontSize = 10
            };
            if (lightColor)
            {
                labelStyle.TextColor = Color.FromHex("#919191");
            }
            return labelStyle;
        }

        private ChartLegendLabelStyle GetLegandStyle()
        {
            return new ChartLegendLabelStyle()
            {
                FontFamily = this.GetFontFamily(FontAttributes.None),
                FontSize = 12

            };
        }

        /// <summary>
        /// Returns the rendered Width, which in Xamarin.Forms is -1 until the view has been laid
        /// out.
        /// </summary>
        protected double CalaculateGraphWidth()
        {
            return Width;
        }

        /// <summary>
        /// Mutates and returns the given style. Kanji-using locales get "MM/dd" instead of "MMM dd"
        /// for week-scale labels. Range types not listed leave LabelFormat as it was.
        /// </summary>
        protected ChartAxisLabelStyle SetDateAxisLabelFormat(ChartAxisLabelStyle labelStyle, DateRange dateRange)
        {
            string dateFormat = "MMM dd";
            if (IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.ILocalize>(true, false).UsesKanjiCharachters())
            {
                dateFormat = "MM/dd";
            }
            switch (dateRange.SpecialDateRange)
            {
                case DateRange.DateRangeType.Week:
                    labelStyle.LabelFormat = dateFormat;
                    break;

                case DateRange.DateRangeType.Day:
                    // Weekday name above day number, on two lines.
                    labelStyle.LabelFormat = "ddd" + Environment.NewLine + "dd";

                    break;

                case DateRange.DateRangeType.Custom:
                    // Days is truncated, so a span of 2 days 23 hours counts as 2 and gets hour
                    // labels. A 5-day span gives weekday/day labels, and 10 days gives month/day
                    // labels.
                    var diff = dateRange.End.Subtract(dateRange.Start);
                    if (diff.Days <= 2)
                    {
                        labelStyle.LabelFormat = "h" + Environment.NewLine + "tt";
                    }
                    else if (diff.Days <= 7)
                    {
                        labelStyle.LabelFormat = "ddd" + Environment.NewLine + "dd";
                    }
                    else
                    {
                        labelStyle.LabelFormat = dateFormat;
                    }
                    break;

                case DateRange.DateRangeType.Today:
                    // Hour above AM/PM marker, matching the Hours interval type chosen for Today.
                    labelStyle.LabelFormat = "h" + Environment.NewLine + "tt";
                    break;
            }

            labelStyle.LabelAlignment = ChartAxisLabelAlignment.Center;
            labelStyle.WrappedLabelAlignment = ChartAxisLabelAlignment.Center;
            return labelStyle;

        }

        /// <summary>
        /// Returns the step count that pairs with GetIntervalType. For example, Custom 10 days
        /// gives 7 (days), 5 days gives 1 (day), and 1 day gives 2 (hours). Range types not listed
        /// keep 1.
        /// </summary>
        protected double GetTimeInterval(DateRange specialDateRange)
        {
            double inteval = 1;
            switch (specialDateRange.SpecialDateRange)
            {
                case DateRange.DateRangeType.Week:
                    inteval = 7;
                    break;

                case DateRange.DateRangeType.Today:

                    inteval = 2;
                    break;

                case DateRange.DateRangeType.Day:

                    inteval = 1;
                    break;

                case DateRange.DateRangeType.Custom:
                    var diff = specialDateRange.End.Subtract(specialDateRange.Start).Days;
                    if (diff > 7)
                    {
                        inteval = 7;
                    }
                    else if (diff <= 2)
                    {
                        inteval = 2;
                    }
                    else
                    {
                        inteval = 1;
                    }
                    break;
            }

            return inteval;
        }

        /// <summary>
        /// Picks a data bucket size from the span in whole days: up to 1 day gives 1 hour, up to 2
        /// gives 2 hours, up to 7 gives 1 day, up to 60 gives 1 week, and more gives 30 days. For
        /// example, 45 days gives 7-day buckets.
        /// </summary>
        protected TimeSpan GetCustomResolution(DateRange range)
        {
            var diff = range.End.Subtract(range.Start);
            if (diff.Days <= 1)
            {
                return new TimeSpan(0, 1, 0, 0);
            }
            else if (diff.Days <= 2)
            {
                return new TimeSpan(0, 2, 0, 0);
            }
            else if (diff.Days <= 7)
            {
                return new TimeSpan(1, 0, 0, 0);
            }
            else if (diff.Days <= 60)
            {
                return new TimeSpan(7, 0, 0, 0);
            }
            else
            {
                return new TimeSpan(30, 0, 0, 0);
            }
        }

        /// <summary>
        /// Day falls through to Week, so both use Days. Custom splits at the same thresholds as
        /// GetTimeInterval, and any other type lets the chart choose with Auto.
        /// </summary>
        protected DateTimeIntervalType GetIntervalType(DateRange specialDateRange)
        {
            DateTimeIntervalType dateTimeIntervalType;
            switch (specialDateRange.SpecialDateRange)
            {
                case DateRange.DateRangeType.Day:

                case DateRange.DateRangeType.Week:
                    dateTimeIntervalType = DateTimeIntervalType.Days;
                    break;

                case DateRange.DateRangeType.Today:
                    dateTimeIntervalType = DateTimeIntervalType.Hours;
                    break;

                case DateRange.DateRangeType.Custom:
                    var diff = specialDateRange.End.Subtract(specialDateRange.Start).Days;
                    if (diff > 7)
                    {
                        dateTimeIntervalType = DateTimeIntervalType.Days;
                    }
                    else if (diff <= 2)
                    {
                        dateTimeIntervalType = DateTimeIntervalType.Hours;
                    }
                    else
                    {
                        dateTimeIntervalType = DateTimeIntervalType.Days;
                    }
                    break;

                default:
                    dateTimeIntervalType = DateTimeIntervalType.Auto;
                    break;
            }

            return dateTimeIntervalType;
        }
    }
}
