using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
    /// <summary>
    /// Base of the data visualization bar charts (blood glucose, insulin, activity): a chart is
    /// built for a date range from the logged summaries, one serie of bars an hour, a day or a
    /// week, and drawn on a chart view, in the app or in the patient data report (IsPdr).
    /// </summary>
    public abstract class BaseBarChart : BarChart
    {
        protected static readonly string FontRegularResource = "SourceSansPro-Regular.ttf";

        /// <summary>
        /// Whether the chart being built is for the patient data report; shared by all charts.
        /// </summary>
        public static bool IsPdr { get; set; }

        protected LogDataType ChartType { get; set; }

        protected DateRange DateRange { get; set; }

        /// <summary>
        /// The value of the bar that DrawBarArea was last called for.
        /// </summary>
        protected float CurrentValue { get; set; }

        /// <summary>
        /// Completes a report image request with the view's first painted frame. Attached before
        /// CreateChart wires OnPaintSurface, so the snapshot is taken before any tooltip is drawn.
        /// </summary>
        protected static void CompleteOnFirstPaint(ChartView view, TaskCompletionSource<SKImage> tcs)
        {
            EventHandler<SKPaintSurfaceEventArgs> onFirstPaint = null;
            onFirstPaint = (s, a) =>
            {
                view.PaintSurface -= onFirstPaint;
                tcs.TrySetResult(a.Surface.Snapshot());
            };
            view.PaintSurface += onFirstPaint;
        }

        /// <summary>
        /// The fill of a bar's tooltip.
        /// </summary>
        protected static SKPaint FillPaint => new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.White,
            IsAntialias = true
        };

        /// <summary>
        /// The border of a bar's tooltip.
        /// </summary>
        protected static SKPaint StrokePaint => new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = ((Color)Application.Current.Resources["GraphTooltipBorderColor"]).ToSKColor(),
            StrokeWidth = 2,
            IsAntialias = true
        };

        /// <summary>
        /// The sides of the pointer under a bar's tooltip.
        /// </summary>
        protected static SKPaint PathStroke => StrokePaint;

        protected IAppPreferencesService AppPreferencesService =>
            IoCRegistry.Locate<IAppPreferencesService>(ignoreException: true);

        /// <summary>
        /// Builds the chart of the summaries for the range and wires the view's touch and paint
        /// handlers.
        /// </summary>
        public abstract Chart CreateChart(DateRange dateRange, IList<object> logSummary, LogDataType chartType, ChartView chartView, bool isPdr = false);

        protected abstract IEnumerable<ChartSerie> GenerateEntries(DateRange dateRange, IList<object> logSummary);

        protected abstract List<ChartSerie> HourlyEntries(DateRange dateRange, List<object> entries, CultureInfo cultureInfo);

        protected abstract List<ChartSerie> DailyEntries(DateRange dateRange, List<object> entries, CultureInfo cultureInfo);

        protected abstract List<ChartSerie> WeeklyEntries(DateRange dateRange, List<object> entries, CultureInfo cultureInfo);

        /// <summary>
        /// A range of the user's choosing: an hour a bar up to a day, a day a bar up to two
        /// weeks, a week a bar beyond.
        /// </summary>
        protected virtual List<ChartSerie> CustomEntries(DateRange dateRange, List<object> entries, CultureInfo cultureInfo)
        {
            var days = (dateRange.End - dateRange.Start).TotalDays;
            if (days <= 1)
            {
                return HourlyEntries(dateRange, entries, cultureInfo);
            }
            if (days <= 14)
            {
                return DailyEntries(dateRange, entries, cultureInfo);
            }
            return WeeklyEntries(dateRange, entries, cultureInfo);
        }

        /// <summary>
        /// The top of a y-axis from min with the given number of steps of whole units that reaches
        /// max: 187 from 0 in 4 steps gives 188.
        /// </summary>
        protected double GetMaxGraphUnit(float min, float max, int interval)
        {
            var step = Math.Ceiling((max - min) / interval);
            return min + step * interval;
        }

        /// <summary>
        /// Rounds the top of the chart up to its first digit: 8423 gives 9000, 300 stays 300.
        /// </summary>
        protected float RoundUpMaxValue(float maxValue)
        {
            if (maxValue <= 0)
            {
                return maxValue;
            }
            var magnitude = (float)Math.Pow(10, Math.Floor(Math.Log10(maxValue)));
            return (float)Math.Ceiling(maxValue / magnitude) * magnitude;
        }

        /// <summary>
        /// The report's x-axis labels are smaller when a range of more than a week gives them
        /// less room.
        /// </summary>
        protected float GetXAxisLabelTextSize(DateRange dateRange)
        {
            return (dateRange.End - dateRange.Start).TotalDays > 7 ? 18f : 22f;
        }

        /// <summary>
        /// The app's font of that file; the chart's default font when the app ships none.
        /// </summary>
        protected SKTypeface GetTypeface(string name)
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"Pelnoro.Branding.Fonts.{name}");
            return stream == null ? null : SKTypeface.FromStream(stream);
        }

        /// <summary>
        /// Whether the user's culture shows the time on a 24 hour clock.
        /// </summary>
        protected bool Is24HourFormat()
        {
            return BundleResourceManager.GetLongTimePattern().Contains("H");
        }

        /// <summary>
        /// The text, cut and ended with dots where it is wider than width.
        /// </summary>
        protected string GetStringWithinBounds(string text, string dots, float width, SKPaint paint)
        {
            if (string.IsNullOrEmpty(text) || paint.MeasureText(text) <= width)
            {
                return text;
            }
            var length = text.Length;
            while (length > 0 && paint.MeasureText(text.Substring(0, length) + dots) > width)
            {
                length--;
            }
            return text.Substring(0, length) + dots;
        }

        /// <summary>
        /// The label of a week's bar: the abbreviated month and the day it starts on.
        /// </summary>
        protected string WeeklySeriesLabel(int month, int day, CultureInfo cultureInfo)
        {
            var format = (cultureInfo ?? CultureInfo.CurrentCulture).DateTimeFormat;
            return $"{format.AbbreviatedMonthNames[month - 1]} {day}";
        }

        /// <summary>
        /// Where a tooltip of the width starts: at the bar when it fits from there, else ending at
        /// the bar's right edge, but not left of minX.
        /// </summary>
        protected float SetXCoOdForToolTip(bool drawFromLeft, float minX, float maxX, float width, float barX, float barWidth)
        {
            return drawFromLeft ? barX : Math.Max(minX, barX + barWidth - width);
        }

        protected SKPaint MidIndigo14Paint(object sender, SKPaintSurfaceEventArgs args) =>
            TextPaint(sender, args, 14, "MidIndigoColor", false);

        protected SKPaint MidIndigo14BoldPaint(object sender, SKPaintSurfaceEventArgs args) =>
            TextPaint(sender, args, 14, "MidIndigoColor", true);

        protected SKPaint DarkIndigo16BoldPaint(object sender, SKPaintSurfaceEventArgs args) =>
            TextPaint(sender, args, 16, "Primary2Color", true);

        /// <summary>
        /// Tooltip text of the size in the view's units, drawn in the canvas's pixels.
        /// </summary>
        SKPaint TextPaint(object sender, SKPaintSurfaceEventArgs args, float size, string colorKey, bool bold)
        {
            var scale = sender is View view && view.Width > 0 ? (float)(args.Info.Width / view.Width) : 1;
            return new SKPaint
            {
                TextSize = size * scale,
                Color = ((Color)Application.Current.Resources[colorKey]).ToSKColor(),
                Typeface = GetTypeface(FontRegularResource),
                FakeBoldText = bold,
                IsAntialias = true
            };
        }

        /// <summary>
        /// How far to move the value right of where the reference text starts so that the two are
        /// centred on each other.
        /// </summary>
        protected float AdjustValueToCenter(string reference, SKPaint referencePaint, string value, SKPaint valuePaint)
        {
            return (referencePaint.MeasureText(reference) - valuePaint.MeasureText(value)) / 2;
        }
    }
}
