// Stand-in for Microcharts 1.0 (not served by NuGet): the series-based Chart and BarChart, drawn
// through SkiaSharp. A BarChart lays its entries out in slots from left to right, one bar a serie
// in each slot, with the entries' labels below and the y-axis values beside. It draws the bars
// serie by serie, each entry's bar area and then its bar, through the virtual DrawBarArea and
// DrawBar. Not Microcharts' code.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    public enum Orientation
    {
        Horizontal
    }

    public enum Position
    {
        Left,
        Right
    }

    public class ChartEntry
    {
        public ChartEntry(float? value)
        {
            Value = value;
        }

        public float? Value { get; }
        public string Label { get; set; }
    }

    public class ChartSerie
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();
        public SKColor Color { get; set; }
    }

    public abstract class Chart
    {
        private float? _minValue;
        private float? _maxValue;

        public float Margin { get; set; } = 20;
        public float LabelTextSize { get; set; } = 16;
        public SKColor LabelColor { get; set; } = SKColors.Gray;
        public SKColor BackgroundColor { get; set; } = SKColors.White;
        public SKTypeface Typeface { get; set; }
        public bool IsAnimated { get; set; } = true;
        public Orientation LabelOrientation { get; set; }

        /// <summary>
        /// The value at the bottom of the chart: the one set, else the lowest value, or 0 if higher.
        /// </summary>
        public float MinValue
        {
            get => _minValue ?? Math.Min(0, Values.DefaultIfEmpty(0).Min());
            set => _minValue = value;
        }

        /// <summary>
        /// The value at the top of the chart: the one set, else the highest value, or 0 if lower.
        /// </summary>
        public float MaxValue
        {
            get => _maxValue ?? Math.Max(0, Values.DefaultIfEmpty(0).Max());
            set => _maxValue = value;
        }

        /// <summary>
        /// The values of the entries that have one.
        /// </summary>
        protected abstract IEnumerable<float> Values { get; }

        public void Draw(SKCanvas canvas, int width, int height)
        {
            canvas.Clear(BackgroundColor);
            DrawContent(canvas, width, height);
        }

        public abstract void DrawContent(SKCanvas canvas, int width, int height);
    }

    public class BarChart : Chart
    {
        public IEnumerable<ChartSerie> Series { get; set; } = new List<ChartSerie>();
        public bool ShowYAxisLines { get; set; }
        public bool ShowYAxisText { get; set; }
        public Position YAxisPosition { get; set; } = Position.Right;
        public int YAxisMaxTicks { get; set; } = 5;
        public SKPaint YAxisLinesPaint { get; set; }
        public byte BarAreaAlpha { get; set; } = 32;
        public float CornerRadius { get; set; }
        public float MinBarHeight { get; set; } = 4;

        protected override IEnumerable<float> Values =>
            (Series ?? Enumerable.Empty<ChartSerie>()).Where(s => s?.Entries != null)
                .SelectMany(s => s.Entries).Where(e => e?.Value != null).Select(e => e.Value.Value);

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var series = (Series ?? Enumerable.Empty<ChartSerie>()).Where(s => s?.Entries != null).ToList();
            var itemCount = series.Count == 0 ? 0 : series.Max(s => s.Entries.Count());
            if (itemCount == 0)
            {
                return;
            }
            var minValue = MinValue;
            var maxValue = MaxValue;
            var range = maxValue - minValue > 0 ? maxValue - minValue : 1;
            // The y-axis is cut into YAxisMaxTicks steps, each end labelled.
            var tickCount = Math.Max(1, YAxisMaxTicks);
            var ticks = Enumerable.Range(0, tickCount + 1).Select(i => minValue + (maxValue - minValue) * i / tickCount).ToList();
            var labels = Enumerable.Range(0, itemCount)
                .Select(i => series.Select(s => s.Entries.ElementAtOrDefault(i)?.Label).FirstOrDefault(l => !string.IsNullOrEmpty(l)))
                .ToList();

            using (var textPaint = new SKPaint { Color = LabelColor, TextSize = LabelTextSize, Typeface = Typeface, IsAntialias = true })
            {
                var yAxisWidth = ShowYAxisText ? ticks.Max(t => textPaint.MeasureText(FormatTick(t))) + Margin : 0;
                var headerHeight = Margin;
                var footerHeight = Margin + (labels.Any(l => l != null) ? LabelTextSize + Margin : 0);
                var plotLeft = Margin + (YAxisPosition == Position.Left ? yAxisWidth : 0);
                var plotWidth = width - 2 * Margin - yAxisWidth;
                var itemSize = new SKSize((plotWidth - (itemCount - 1) * Margin) / itemCount, height - headerHeight - footerHeight);
                var barSize = new SKSize(itemSize.Width / series.Count, itemSize.Height);
                float ValueY(float value) => headerHeight + itemSize.Height * (maxValue - value) / range;
                float ItemX(int index) => plotLeft + index * (itemSize.Width + Margin) + itemSize.Width / 2;
                var origin = ValueY(Math.Min(Math.Max(0, minValue), maxValue));

                foreach (var tick in ticks)
                {
                    var y = ValueY(tick);
                    if (ShowYAxisLines && YAxisLinesPaint != null)
                    {
                        canvas.DrawLine(plotLeft, y, plotLeft + plotWidth, y, YAxisLinesPaint);
                    }
                    if (ShowYAxisText)
                    {
                        var x = YAxisPosition == Position.Left ? Margin : plotLeft + plotWidth + Margin;
                        canvas.DrawText(FormatTick(tick), x, y + LabelTextSize / 3, textPaint);
                    }
                }

                textPaint.TextAlign = SKTextAlign.Center;
                for (var i = 0; i < itemCount; i++)
                {
                    if (labels[i] != null)
                    {
                        canvas.DrawText(labels[i], ItemX(i), height - Margin, textPaint);
                    }
                }

                for (var s = 0; s < series.Count; s++)
                {
                    var serie = series[s];
                    var i = 0;
                    foreach (var entry in serie.Entries)
                    {
                        var itemX = ItemX(i++);
                        if (entry?.Value == null)
                        {
                            continue;
                        }
                        var barX = itemX - itemSize.Width / 2 + barSize.Width * (s + 0.5f);
                        var barY = ValueY(entry.Value.Value);
                        DrawBarArea(canvas, headerHeight, itemSize, barSize, serie.Color, origin, entry.Value.Value, barX, barY);
                        DrawBar(serie, canvas, headerHeight, itemX, itemSize, barSize, origin, barX, barY, serie.Color);
                    }
                }
            }
        }

        /// <summary>
        /// Shades the full height behind a bar in its colour at BarAreaAlpha.
        /// </summary>
        protected virtual void DrawBarArea(SKCanvas canvas, float headerHeight, SKSize itemSize, SKSize barSize,
            SKColor color, float origin, float value, float barX, float barY)
        {
            if (BarAreaAlpha == 0)
            {
                return;
            }
            using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = color.WithAlpha(BarAreaAlpha) })
            {
                canvas.DrawRect(SKRect.Create(barX - barSize.Width / 2, headerHeight, barSize.Width, itemSize.Height), paint);
            }
        }

        /// <summary>
        /// Draws a bar from the origin to barY, at least MinBarHeight high, centred on barX.
        /// </summary>
        protected virtual void DrawBar(ChartSerie serie, SKCanvas canvas, float headerHeight, float itemX, SKSize itemSize,
            SKSize barSize, float origin, float barX, float barY, SKColor color)
        {
            using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = color, IsAntialias = true })
            {
                var barHeight = Math.Max(MinBarHeight, Math.Abs(origin - barY));
                // A bar above the origin grows up from it, however low its value.
                var top = barY <= origin ? origin - barHeight : origin;
                canvas.DrawRoundRect(SKRect.Create(barX - barSize.Width / 2, top, barSize.Width, barHeight), CornerRadius, CornerRadius, paint);
            }
        }

        private static string FormatTick(float value) => Math.Round(value, 1).ToString();
    }
}
