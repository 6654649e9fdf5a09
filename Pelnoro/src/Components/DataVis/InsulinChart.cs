/*
 * Draws insulin dose totals over a date range as bar charts, stacks each bar by medication, and
 * shows a tooltip with per-medication totals when a bar is touched. CreateChart loads the
 * medication list, attaches touch and paint handlers to the view, and builds a configured chart.
 * Its series come from GenerateEntries, which buckets dose events by hour, day or week and queues
 * each bucket's events in the order the bars will be drawn. While drawing, DrawBar takes the head
 * of that queue for each bar, stacks colored slices, records a hit rectangle in Bars and rotates
 * the queue; a touch selects a bar and the next paint draws its tooltip. Colors come from a static
 * four-color palette with a shared pool of free indexes, guarded by one static lock that drawing
 * also takes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Resources;
using Pelnoro.Components.DataVis.Model;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis
{
    /// <inheritdoc />
    public class InsulinChart : BaseBarChart
    {
        /// <summary>
        /// Pool of palette indexes not yet handed to a medication, shared by every chart. The
        /// static constructor fills it with 0 to 3, and GetColor(int, true) refills it whenever it
        /// empties.
        /// </summary>
        private static List<int> _medicationColorIndexes;
        /// <summary>
        /// Per chart: CreateChart hands the queued events and medication names to the chart it
        /// returns, which draws the bars; the handlers it attaches read the bars of the chart their
        /// view shows.
        /// </summary>
        private Queue<List<IDoseEvent>> DoseEventCollection { get; set; }
        /// <summary>
        /// Hit rectangles for touch. They are rebuilt empty at each DrawContent and get one entry
        /// per DrawBar call, in drawing order. ChartView_Touch and OnPaintSurface read them from
        /// the chart the view shows.
        /// </summary>
        private List<InsulinBar> Bars { get; set; }
        /// <summary>
        /// Medications sorted by translated name. DrawBar looks names up here by id, so a null list
        /// or an unknown id gives an empty name in the tooltip.
        /// </summary>
        private List<IdmMedication> Medications { get; set; }

        /// <summary>
        /// Bar picked by the last touch. OnPaintSurface draws its tooltip and then sets it back to
        /// null, so each touch shows the tooltip for one paint.
        /// </summary>
        private InsulinBar _bar;
        /// <summary>
        /// Stays false until the first touch, so OnPaintSurface draws no tooltip before then.
        /// </summary>
        private bool _isGraphDrawn;

        /// <summary>
        /// Static, so CreateChart runs InitColors only once per process, even when the preference
        /// map was null.
        /// </summary>
        private static bool _areColorsInitialized = false;

        /// <summary>
        /// Creates and configures the chart view
        /// </summary>
        /// <param name="dateRange"></param>
        /// <param name="logSummary"></param>
        /// <param name="chartView"></param>
        /// <param name="isPdr"></param>
        /// <param name="chartType"></param>
        /// <returns></returns>
        public override Chart CreateChart(DateRange dateRange, IList<object> logSummary, LogDataType chartType,
            ChartView chartView, bool isPdr = false)
        {
            // These are set on this instance, whose handlers serve the view. The chart returned
            // below takes its settings from its own initializer.
            ChartType = chartType;
            DateRange = dateRange;
            IsPdr = isPdr;

            //Init colors with the color map
            if (!_areColorsInitialized)
            {
                // Remaps colors already assigned to medications to the stored preferences before
                // any bar asks for a color.
                InitColors();
            }

            var doseLoggingService = IoCRegistry.Locate<IDoseLoggingService>();
            // Blocks the caller until the list is loaded. A null list stays null, and tooltip
            // names then come out empty.
            Medications = Task.Run(() => doseLoggingService.GetMedicationList()).Result;
            if (Medications != null) Medications = Medications.OrderBy(o => o.TranslateName()).ToList();

            chartView.EnableTouchEvents = true;

            // HANDLE TOUCHING
            chartView.Touch -= ChartView_Touch;
            // Removing before adding stops a repeated CreateChart call with the same view from
            // attaching this instance's handler twice. The handlers belong to this instance, so
            // _bar and _isGraphDrawn live here, not on the returned chart.
            chartView.Touch += ChartView_Touch;

            // OnPaintSurface
            chartView.PaintSurface -= OnPaintSurface;
            // Same remove-then-add step; this handler draws the tooltip over the painted chart.
            chartView.PaintSurface += OnPaintSurface;

            // In an object initializer, unqualified names on the right refer to this instance.
            // GenerateEntries fills this.DoseEventCollection while Series is built, and the later
            // DoseEventCollection line hands that queue to the new chart, so Series must stay
            // ahead of it.
            var chart = new InsulinChart
            {
                LabelTextSize = (isPdr ? GetXAxisLabelTextSize(dateRange) : 28),
                LabelColor = isPdr ? ((Color)Application.Current.Resources["Primary2Color"]).ToSKColor() : ((Color)Application.Current.Resources["MidIndigoColor"]).ToSKColor(),
                ShowYAxisLines = isPdr,
                ShowYAxisText = true,
                LabelOrientation = Orientation.Horizontal,
                YAxisPosition = Position.Left,
                YAxisMaxTicks = isPdr ? 3 : 4,
                YAxisLinesPaint = isPdr ? new SKPaint { Color = ((Color)Application.Current.Resources["Gray8Color"]).ToSKColor() } : new SKPaint { Color = SKColor.Empty },
                BarAreaAlpha = 0,
                CornerRadius = 2,
                Margin = 20,
                MinValue = 0,
                Series = GenerateEntries(dateRange, logSummary),
                DoseEventCollection = DoseEventCollection,
                Medications = Medications,
                Typeface = GetTypeface(FontRegularResource),
                IsAnimated = false
            };

            // Only the isPdr layout gets a filled background; otherwise the chart keeps its
            // default background.
            if (isPdr)
            {
                chart.BackgroundColor = ((Color)Application.Current.Resources["Gray4Color"]).ToSKColor();
            }

            // Replaces the computed top value with RoundUpMaxValue's result. DrawBar's slice
            // positions and the tooltip's above-or-below choice both scale against this MaxValue.
            chart.MaxValue = RoundUpMaxValue(chart.MaxValue);

            return chart;
        }


        /// <summary>
        /// Generates Chart Series
        /// </summary>
        /// <param name="dateRange"></param>
        /// <param name="logSummary"></param>
        /// <returns></returns>
        protected override IEnumerable<ChartSerie> GenerateEntries(DateRange dateRange,
            IList<object> logSummary)
        {
            var entries = new List<ChartSerie>();

            // Null when no ILocalize is registered. DailyEntries then fails on the day-name
            // lookup, and its catch logs the error.
            var currentCultureInfo = IoCRegistry.Locate<ILocalize>()?.GetCurrentCultureInfo();

            // Cast throws InvalidCastException if any element is not a DailyInsulinLoggingSummary;
            // null input stays null.
            var insulinDataList = logSummary != null ? logSummary.Cast<DailyInsulinLoggingSummary>().ToList() : null;
            // A list from ToList is always an ICollection, so this test only separates null from
            // non-null. Summaries go in date order and their dose events are flattened into one
            // list.
            var insulinEntries = insulinDataList is ICollection<DailyInsulinLoggingSummary>
                ? insulinDataList?.OrderBy(x => x.DateTime).SelectMany(x => x.DoseEvents).ToList()
                : null;
            // A fresh queue for each call; each Entries method enqueues one list per bar.
            DoseEventCollection = new Queue<List<IDoseEvent>>();

            var insulinEntriesList = insulinEntries == null
                ? new List<object>()
                : new List<object>(insulinEntries);

            // Any range type not listed here returns an empty series list.
            switch (dateRange.SpecialDateRange)
            {
                case DateRange.DateRangeType.Today:
                    entries = HourlyEntries(dateRange, insulinEntriesList, currentCultureInfo);
                    break;
                case DateRange.DateRangeType.Last7Days:
                case DateRange.DateRangeType.Month:
                    entries = DailyEntries(dateRange, insulinEntriesList, currentCultureInfo);
                    break;
                case DateRange.DateRangeType.Quarter:
                    entries = WeeklyEntries(dateRange, insulinEntriesList, currentCultureInfo);
                    break;
                case DateRange.DateRangeType.Custom:
                    entries = CustomEntries(dateRange, insulinEntriesList, currentCultureInfo);
                    break;
            }

            return entries;
        }

        #region Entries

        /// <summary>
        /// List of chart entries to be displayed for today's insulin dose summary
        /// </summary>
        /// <param name="dateRange"></param>
        /// <param name="hourlyInsulinEntries"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        protected override List<ChartSerie> HourlyEntries(DateRange dateRange, List<object> hourlyInsulinEntries,
            CultureInfo cultureInfo)
        {
            var entries = new List<ChartSerie>();
            try
            {
                var insulinEntriesList = hourlyInsulinEntries?.Cast<IDoseEvent>().ToList();
                // A partial hour counts as a whole one: a start of 00:00 and an end of
                // 23:59:59.999 give 24.
                double totalHoursToDisplay = Math.Ceiling((dateRange.End.DateTime - dateRange.Start.DateTime).TotalHours);
                var currentIterationTime = dateRange.Start.DateTime;
                // Four series. Hour n goes to series (n − 1) mod 4, so each series holds every
                // fourth hour and one entry index across the series forms a group of four bars.
                int serieIndexAssigner = 4;
                int counter = 1;
                string label = Is24HourFormat() ? BundleResourceManager.TranslateTime(currentIterationTime) : currentIterationTime.ToString("hh tt");
                int innerCounter = 1;

                while (counter <= totalHoursToDisplay)
                {
                    // The window covers one hour inclusively, ending 1 ms before the next hour
                    // starts.
                    var doseEvents = insulinEntriesList?
                        .Where(x => x.TimeStamp.Value >= currentIterationTime &&
                            x.TimeStamp.Value <= currentIterationTime.AddHours(1).AddMilliseconds(-1)).ToList();

                    // One list per hour in hour order, empty when no doses were logged; the list
                    // is copied so the queue does not share the filtered list.
                    DoseEventCollection.Enqueue(doseEvents is {Count: > 0}
                                ? new List<IDoseEvent>(doseEvents)
                                : new List<IDoseEvent>());

                    var itemEntries = new List<ChartEntry>();

                    // The label changes on every fourth hour to one hour past the current time.
                    // With a midnight start, hours 1–3 carry 00:00, hour 4 gets 04:00, hours 5–7
                    // keep 04:00 and hour 8 gets 08:00.
                    if (counter % serieIndexAssigner == 0)
                    {
                        label = Is24HourFormat() ? BundleResourceManager.TranslateTime(currentIterationTime.AddHours(1)) : currentIterationTime.AddHours(1).ToString("hh tt");
                    }

                    if (doseEvents is not {Count: > 0})
                    {
                        itemEntries.Add(new ChartEntry(0)
                        {
                            Label = label
                        });
                    }
                    else
                    {
                        // Dosage.Value is read directly here. A dose without a dosage throws, and
                        // the catch below logs it and returns the series built so far.
                        itemEntries.Add(new ChartEntry((float) doseEvents.Sum(x => x.Dosage.Value))
                        {
                            Label = label
                        });
                    }

                    // Hours 1–4 each start a new series. After hour 4, innerCounter is 5 and the
                    // else branch wraps it to 1, so hour 5 goes to series 0, hour 6 to series 1,
                    // and so on.
                    if (innerCounter <= serieIndexAssigner)
                    {
                        // Once a series exists, its entries are copied into a new list with the
                        // new entry appended.
                        if (entries.Count >= innerCounter)
                        {
                            var serie = new List<ChartEntry>();
                            var assigner = innerCounter - 1;
                            serie.AddRange(entries[assigner].Entries.ToList());
                            serie.AddRange(itemEntries);
                            entries[assigner].Entries = serie;
                        }
                        else
                        {
                            entries.Add(new ChartSerie
                            {
                                Entries = itemEntries,
                                Color = SKColor.Empty
                            });
                        }
                    }
                    else
                    {
                        // Wraps back to series 0. The increment below then moves the next hour to
                        // series 1.
                        innerCounter = 1;
                        var serie = new List<ChartEntry>();
                        var assigner = innerCounter - 1;
                        serie.AddRange(entries[assigner].Entries.ToList());

                        itemEntries[0].Label = label;
                        serie.AddRange(itemEntries);
                        entries[assigner].Entries = serie;
                    }

                    innerCounter++;
                    counter++;
                    currentIterationTime = currentIterationTime.AddHours(1);
                }

                //Sorting DoseEventCollection queue for correct order for GroupedBarChart
                var newInsulinQueueOrder = new List<List<IDoseEvent>>();
                var queuedSummaries = DoseEventCollection.ToList();
                // For 24 hours this is 6, the number of entries in each series.
                double daysTotal = totalHoursToDisplay / serieIndexAssigner;
                // Rewrites the queue from hour order into series order. For 24 hours it takes
                // indexes 0, 4, … 20, then 1, 5, … 21, and so on. If the hour count is not
                // divisible by four, an index runs past the list, the catch logs it, and the queue
                // keeps hour order.
                for (int i = 0; i < serieIndexAssigner; i++)
                {
                    for (int j = 0; j < daysTotal; j++)
                    {
                        newInsulinQueueOrder.Add(queuedSummaries[i + serieIndexAssigner * j]);
                    }
                }

                DoseEventCollection = new Queue<List<IDoseEvent>>(newInsulinQueueOrder);

            }
            catch (Exception ex)
            {
                Logger.Error("Error setting hourly insulin entries ", ex);
            }

            return entries;
        }

        /// <summary>
        /// List of chart entries to be displayed for monthly insulin dose summary
        /// </summary>
        /// <param name="dateRange"></param>
        /// <param name="dailyInsulinEntries"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        protected override List<ChartSerie> DailyEntries(DateRange dateRange, List<object> dailyInsulinEntries,
            CultureInfo cultureInfo)
        {
            var entries = new List<ChartSerie>();

            try
            {
                var insulinEntriesList = dailyInsulinEntries?.Cast<IDoseEvent>().ToList();
                // Counts whole calendar days and the loop runs inclusively, so a Monday-to-Sunday
                // range gives 6 here and 7 bars.
                double totalDaysToDisplay = (dateRange.End.Date - dateRange.Start.Date).TotalDays;
                int counter = 0;

                var itemEntries = new List<ChartEntry>();

                while (counter <= totalDaysToDisplay)
                {
                    // Events match by calendar date, so the time of day is ignored.
                    var doseEvents = insulinEntriesList?.Where(x =>
                        x.TimeStamp.Value.Date.Equals(dateRange.Start.Date.AddDays(counter))).ToList();

                    DoseEventCollection.Enqueue(doseEvents != null && doseEvents.Count > 0
                        ? new List<IDoseEvent>(doseEvents)
                        : new List<IDoseEvent>());

                    // i is the day-of-week index used for the abbreviated name, and Date is the
                    // day of the month.
                    int i = (int) dateRange.Start.Date.AddDays(counter).DayOfWeek,
                        Date = dateRange.Start.Date.AddDays(counter).Date.Day;

                    float dosageTotal = 0;
                    // The nullable Sum skips events whose Dosage is null, so they add nothing to
                    // the total.
                    if (doseEvents != null && doseEvents.Count > 0)
                    {
                        // Dosages get stored as a decimal no need to convert
                        dosageTotal = (float) doseEvents
                            .Sum(x => x.Dosage?.Value);
                    }

                    // The label joins the culture's abbreviated day name and the day of the month,
                    // for example "Mon 1".
                    itemEntries.Add(new ChartEntry(dosageTotal)
                    {
                        Label = cultureInfo.DateTimeFormat.AbbreviatedDayNames[i] + " " + Date.ToString(),
                    });
                    counter++;
                }

                // A single series with entries in day order, matching the order in which dose
                // lists were queued.
                entries.Add(new ChartSerie
                {
                    Entries = itemEntries,
                    Color = SKColor.Empty
                });

            }
            catch (Exception ex)
            {
                Logger.Error("Error setting daily insulin entries ", ex);
            }

            return entries;
        }
        
        /// <summary>
        /// List of chart entries to be displayed for weekly insulin dose summary
        /// </summary>
        /// <param name="dateRange"></param>
        /// <param name="WeeklyInsulinEntries"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        protected override List<ChartSerie> WeeklyEntries(DateRange dateRange, List<object> WeeklyInsulinEntries,
            CultureInfo cultureInfo)
        {
            var entries = new List<ChartSerie>();

            try
            {
                var insulinDataEntries = WeeklyInsulinEntries?.Cast<IDoseEvent>().ToList();
                // The loop steps seven days at a time. For a 90-day difference, counter takes 0,
                // 7, … 84, giving 13 bars; the last week can run past the range end.
                double totalDaysToDisplay = (dateRange.End.Date - dateRange.Start.Date).TotalDays;
                int counter = 0;
                var itemEntries = new List<ChartEntry>();

                while (counter <= totalDaysToDisplay)
                {
                    // The window runs from startTime, which keeps Start's time of day, to 1 ms
                    // before seven days later. Each event is compared by its date at midnight.
                    var startTime = dateRange.Start.DateTime.AddDays(counter);
                    var endTime = startTime.AddDays(7).AddMilliseconds(-1);

                    var doseEvents = insulinDataEntries?
                        .Where(x => x.TimeStamp.Value.Date >= startTime && x.TimeStamp.Value.Date <= endTime).ToList();

                    DoseEventCollection.Enqueue(doseEvents != null && doseEvents.Count > 0
                        ? new List<IDoseEvent>(doseEvents)
                        : new List<IDoseEvent>());

                    // i is the month and Date the day of the month of the week's first day; both
                    // go to WeeklySeriesLabel.
                    int i = dateRange.Start.Date.AddDays(counter).Month,
                        Date = dateRange.Start.Date.AddDays(counter).Date.Day;

                    float total = 0;

                    if (doseEvents != null && doseEvents.Count > 0)
                    {
                        total = (float) doseEvents
                            .Sum(x => x.Dosage?.Value);
                    }

                    itemEntries.Add(new ChartEntry(total)
                    {
                        Label = WeeklySeriesLabel(i, Date, cultureInfo),
                    });
                    counter = counter + 7;
                }

                entries.Add(new ChartSerie
                {
                    Entries = itemEntries,
                    Color = SKColor.Empty
                });
            }
            catch (Exception ex)
            {
                Logger.Error("Error setting weekly insulin entries ", ex);
            }

            return entries;
        }

        #endregion

        #region Draw Content

        /// <summary>
        /// Handling of drawContent
        /// </summary>
        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            // Takes the static lock shared with the color methods. DrawBar calls GetColor, which
            // takes the same lock again; Monitor allows that on the same thread.
            lock (_lock)
            {
                // A fresh hit list for each draw, so rectangles from an earlier layout do not
                // remain.
                Bars = new List<InsulinBar>();
                base.DrawContent(canvas, width, height);
            }
        }

        /// <summary>
        /// Overridden to set the value of CurrentValue
        /// </summary>
        protected override void DrawBarArea(SKCanvas canvas, float headerHeight, SKSize itemSize, SKSize barSize, SKColor color, float origin,
            float value, float barX, float barY)
        {
            // DrawBar divides slice heights by CurrentValue, so it uses whatever value was last
            // recorded here.
            CurrentValue = value;
            base.DrawBarArea(canvas, headerHeight, itemSize, barSize, color, origin, value, barX, barY);
        }

        /// <summary>
        /// Draws the bar area using information from list of given doseEvents
        /// </summary>
        /// <param name="serie"></param>
        /// <param name="canvas"></param>
        /// <param name="headerHeight"></param>
        /// <param name="itemX"></param>
        /// <param name="itemSize"></param>
        /// <param name="barSize"></param>
        /// <param name="origin"></param>
        /// <param name="barX"></param>
        /// <param name="barY"></param>
        /// <param name="color"></param>
        protected override void DrawBar(ChartSerie serie, SKCanvas canvas, float headerHeight, float itemX, SKSize itemSize,
            SKSize barSize, float origin, float barX, float barY,
            SKColor color)
        {
            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = color,
            })
            {
                // Left edge, top and clamped height of the bar; DrawBar uses the point and height
                // but takes widths from barSize.
                var barProperties = GetBarDrawingProperties(headerHeight, itemSize, barSize, origin, barX, barY);
                var barDrawingPoint = barProperties.drawingPoint;
                var barDrawingSize = barProperties.drawingSize;

                var medicationInfo = new List<MedicationInfo>();

                // Both branches end in break, so each call handles only the queue head. The
                // rotation after the loop brings the next bar's list to the head, and a full pass
                // over all bars returns the queue to its starting order, keeping redraws aligned.
                foreach (var doseEvents in DoseEventCollection)
                {
                    // This covers the empty data day
                    if (doseEvents.Count == 0)
                    {
                        // A zero-size rectangle in an empty color, so nothing visible is drawn for
                        // a day with no doses.
                        canvas.DrawRoundRect(
                            SKRect.Create(
                                new SKPoint(barDrawingPoint.X,
                                    barDrawingPoint.Y),
                                new SKSize(0, 0)),
                            0, 0, new SKPaint {Color = SKColor.Empty});

                        // The hit area uses the full bar size without the Margin shift. Its
                        // medication list is empty, so OnPaintSurface never draws a tooltip for
                        // it.
                        Bars.Add(new InsulinBar()
                        {
                            MedicationList = medicationInfo,
                            BarLayout = new Rectangle(barDrawingPoint.X, barDrawingPoint.Y, barSize.Width, barSize.Height)
                        });
                        break;
                    }

                    // Insures the differentiating dose events
                    // If there are no meds in the list add it to the list
                    // If there are meds in the list add the dosage to the med
                    for (int i = 0; i < doseEvents.Count; i++)
                    {
                        // Totals are kept per medication id. Events A 4, B 2, A 3 give A 7 and B
                        // 2, with A's unit taken from the later event.
                        if (medicationInfo.FirstOrDefault(x =>
                                x.MedicationId.Equals(doseEvents[i].MedicationId)) == null)
                        {
                            medicationInfo.Add(new MedicationInfo
                            {
                                Dosage = doseEvents[i].Dosage,
                                MedicationId = doseEvents[i].MedicationId,
                                MedicationName =
                                    Medications?.FirstOrDefault(x => x.Id.Equals(doseEvents[i].MedicationId))
                                        ?.TranslateName() ?? string.Empty,
                                Paint = GetInsulinBarColor(doseEvents[i].MedicationId)
                            });
                        }
                        else
                        {
                            var currentMed =
                                medicationInfo.FindIndex(x => x.MedicationId.Equals(doseEvents[i].MedicationId));
                            medicationInfo[currentMed].Dosage = new BDQuantity(
                                medicationInfo[currentMed].Dosage.Value + doseEvents[i].Dosage.Value,
                                doseEvents[i].Dosage.TheUnit());
                        }
                    }

                    // Order the medication list by the index of the insulin graph colors
                    medicationInfo = medicationInfo.OrderByDescending(d =>
                        InsulinGraphColors.IndexOf(d.Paint.Color.ToFormsColor())).ToList();

                    // This is used to display the details when the bar is touched/clicked
                    Bars.Add(new InsulinBar()
                    {
                        MedicationList = medicationInfo,
                        BarLayout = new Rectangle(barDrawingPoint.X + Margin, barDrawingPoint.Y,
                            barSize.Width * (2f / 3f), barSize.Height)
                    });

                    // The list is in a particular order in descending form.
                    // This will the draw the medication total value for each medication (e.g. BD100)
                    for (int i = 0; i < medicationInfo.Count; i++)
                    {
                        // Each pass draws one rectangle from the top of the stack of medications i
                        // to last, down to the base. Later, shorter rectangles cover the lower
                        // part of earlier ones, leaving each medication a visible slice. Both
                        // branches of upperLimit give that remaining sum, because
                        // Take(doseEvents.Count) is never smaller than the count left.
                        float lowerLimit = 0;

                        // Take will sum the values in the list that aren't skipped and then equal
                        // the amount that is specified
                        float upperLimit = i == 0
                            ? (float) medicationInfo.Sum(x => x.Dosage.Value)
                            : (float) medicationInfo.Select(x => x.Dosage.Value).Skip(i).Take(doseEvents.Count).Sum();

                        // remaining and difference are to help determine the rest of the dosage values
                        float currentValue = MaxValue;
                        // Example: MaxValue 20, origin − headerHeight 200, Margin 20, slices A 6
                        // and B 4, CurrentValue 10, bar height 100. Pass 0: upper 10, top
                        // 10·200/20+20 = 120, height 10·100/10 = 100. Pass 1: upper 4, top
                        // 16·200/20+20 = 180, height 40. So A shows from 120 to 180 and B from 180
                        // to 220.
                        float remaining = currentValue - lowerLimit;
                        float difference = currentValue - upperLimit;

                        // These help identify the starting point (Y) and the ending point
                        // In a similar way remaining and difference do
                        float newOriginY = (float)Math.Abs(difference * (origin - headerHeight) / currentValue) + Margin;

                        // Draws the bars, reason it was not drawn the same as the basebar is because of the 
                        // image coordinates. This way was simpler to take into account units of measurement.
                        canvas.DrawRoundRect(SKRect.Create(
                                new SKPoint(barDrawingPoint.X + Margin, newOriginY),
                                new SKSize(barSize.Width * (2f / 3f), (remaining - difference) * barDrawingSize.Height / CurrentValue)),
                            CornerRadius, CornerRadius, medicationInfo[i].Paint);
                    }

                    break;
                }

                // Move the current dose log object to the back of the queue
                DoseEventCollection?.Enqueue(DoseEventCollection?.Dequeue());
            }
        }

        /// <summary>
        /// Allows setting up the barDrawingProperties
        /// </summary>
        /// <param name="headerHeight"></param>
        /// <param name="itemSize"></param>
        /// <param name="barSize"></param>
        /// <param name="origin"></param>
        /// <param name="barX"></param>
        /// <param name="barY"></param>
        /// <returns></returns>
        protected (SKPoint drawingPoint, SKSize drawingSize) GetBarDrawingProperties(float headerHeight, SKSize itemSize,
            SKSize barSize, float origin,
            float barX, float barY)
        {
            // Moves half an item width left of barX; for example, barX 100 with an item width of
            // 40 gives 80.
            float x = barX - itemSize.Width / 2;
            // Top is the smaller screen y of origin and barY, and height is at least MinBarHeight.
            // With origin 300, barY 240 and MinBarHeight 4, this gives y 240 and h 60; a zero
            // value gives h equal to MinBarHeight.
            float y = Math.Min(origin, barY);
            float h = Math.Max(MinBarHeight, Math.Abs(origin - barY));

            if (h < MinBarHeight)
            {
                h = MinBarHeight;
                if (y + h > Margin + itemSize.Height)
                {
                    y = headerHeight + itemSize.Height - h;
                }
            }
            var drawingPoint = new SKPoint(x, y);
            var drawingSize = new SKSize(barSize.Width, h);

            return (drawingPoint, drawingSize);
        }

        /// <summary>
        /// Returns paint color of a insulin bar
        /// </summary>
        /// <param name="medicationId"></param>
        /// <returns></returns>
        protected SKPaint GetInsulinBarColor(string medicationId)
        {
            // A new paint for each call. Its color comes from GetColor, which assigns a palette
            // slot the first time an id is requested.
            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = GetColor(medicationId).ToSKColor()
            };

            return paint;
        }
        #endregion

        #region Colors


        /// <summary>
        /// Index order matters: DrawBar sorts slices by descending index in this list, and
        /// GetColor(int) returns entries by index 0 to 3.
        /// </summary>
        private static List<Color> InsulinGraphColors = new List<Color>()
        {
            Color.FromHex("#8F287C"),
            Color.FromHex("#7C4B99"),
            Color.FromHex("#6E75A3"),
            Color.FromHex("#519AC3")
        };

        /// <summary>
        /// One static lock for all instances. It guards the color lookup, the free-index pool and
        /// DrawContent.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Maps a medication id to its color. Entries are never removed, so a medication keeps its
        /// color for the process unless InitColors remaps it.
        /// </summary>
        private static Dictionary<string, Color> _medicationColorLookup = new Dictionary<string, Color>();

        /// <summary>
        /// Only ids that already hold a color are moved to their preferred index. Other ids get
        /// colors later from the pool through GetColor(string), which does not read preferences.
        /// </summary>
        public static void InitColors()
        {
            lock (_lock)
            {
                var preferredMap = IoCRegistry.Locate<IAppPreferencesService>().GetPreferredMedicationsColorMap();
                // The assert reports a null map but does not stop the method; a null map only sets
                // the flag.
                Logging.Assert(preferredMap != null, "ColorMap was null", "InitColors");

                if (preferredMap != null)
                {
                    foreach (var id in preferredMap.Keys)
                    {
                        if (_medicationColorLookup.ContainsKey(id))
                        {
                            var color = _medicationColorLookup[id];
                            int index = InsulinGraphColors.IndexOf(color);
                            // A negative index means the held color is not in the palette, so that
                            // id is left alone.
                            if (preferredMap[id] != index && index >= 0)
                            {
                                // Returns the old index to the pool, kept sorted so
                                // GetColor(string) hands out the lowest free index next.
                                if (!_medicationColorIndexes.Contains(index))
                                {
                                    _medicationColorIndexes.Add(index);
                                    _medicationColorIndexes = _medicationColorIndexes.OrderBy(q => q).ToList();
                                }
                                // The exclusive take removes the preferred index from the pool
                                // only if it is free. If another id already holds that index, both
                                // keep the same color.
                                _medicationColorLookup[id] = GetColor(preferredMap[id], true);
                            }
                        }
                    }
                }
                _areColorsInitialized = true;
            }
        }

        /// <summary>
        /// Static field initializers run before this body, so the palette and lookup exist when the
        /// pool is filled.
        /// </summary>
        static InsulinChart()
        {
            _medicationColorIndexes = new List<int> { 0, 1, 2, 3 };
        }

        /// <summary>
        /// Hands each new id the lowest free index. Trace: A gets 0, B 1, C 2, D 3; D's take
        /// empties the pool, which refills, so E gets 0 again.
        /// </summary>
        public static Color GetColor(string medicationId)
        {
            lock (_lock)
            {
                if (!_medicationColorLookup.ContainsKey(medicationId))
                {
                    // The pool is refilled whenever it empties, so it is never empty here;
                    // FirstOrDefault would give 0 if it were.
                    int index = _medicationColorIndexes.FirstOrDefault(); 
                    _medicationColorLookup[medicationId] = GetColor(index, true);
                }
                return _medicationColorLookup[medicationId];
            }
        }

        /// <summary>
        /// An index outside 0 to 3 makes the list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public static Color GetColor(int index, bool isExclusive = false)
        {
            lock (_lock)
            {
                if (isExclusive && _medicationColorIndexes.Contains(index))
                {
                    _medicationColorIndexes.Remove(index);
                    // Refilling as soon as the pool empties lets colors repeat after four
                    // medications instead of running out.
                    if (_medicationColorIndexes.Count == 0)
                    {
                        _medicationColorIndexes = new List<int> { 0, 1, 2, 3 };
                    }
                }
                return InsulinGraphColors[index];
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the overlays of the insulinChart
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Exits unless a touch has happened, the selected bar has medications, and the sender
            // is a ChartView. Empty-day bars therefore never get a tooltip.
            if (!(_isGraphDrawn && _bar != null && _bar.MedicationList != null && _bar.MedicationList.Count > 0 &&
                  sender is ChartView chartView)) return;

            var canvas = args.Surface.Canvas;
            var info = args.Info;

            const float yPaddingPercentage = 10f,
                borderRadius = 20f;

            var barTooltipWidthFactor = IoCRegistry.Locate<ITextSizeService>();
            float hFactor = (float) info.Height / (float) chartView.Height;

            var unitText = AppResources.DataVisInsulinUnits;
            var fontUnitText = MidIndigo14Paint(sender, args);
            var fontMedText = MidIndigo14BoldPaint(sender, args);
            var fontDosageText = DarkIndigo16BoldPaint(sender, args);

            bool drawFromLeft = false;
            bool breakout = false;

            float startPointX = 0f;
            float startPointY = 0f;
            float toolTipWidth = 0f;
            float toolTipHeight = 0f;

            // Bars are read from the chart the view shows, whose DrawContent filled them, not from
            // this instance.
            var chart = (InsulinChart) chartView.Chart;

            // Left edges of the first and last bars bound where the tooltip may sit.
            var minX = (float) chart.Bars.Min(x => x.BarLayout.X);
            var maxX = (float) chart.Bars.Max(x => x.BarLayout.X);

            float ys = 12f;

            if (_bar != null && _bar.MedicationList != null && _bar.MedicationList.Count > 0)
            {
                foreach (var medInfo in _bar.MedicationList)
                {
                    float medWidth = fontMedText.MeasureText(medInfo.MedicationName);
                    float unitWidth = fontUnitText.MeasureText(unitText);

                    // Each medication column reserves the wider of its name and the unit text,
                    // plus 72 px (6 × ys).
                    toolTipWidth += medWidth > unitWidth ? medWidth + 6 * ys : unitWidth + 6 * ys;
                }
            }


            // A fixed 200 px height, which holds the three text rows placed below.
            toolTipHeight = 5 * yPaddingPercentage * 4;

            // If width of all the med info is bigger than the total size of 
            // the canvas. This helps center the tooltip
            if (toolTipWidth > maxX - minX)
            {
                // When the columns do not fit between the outer bars, the tooltip runs from the
                // leftmost bar to the right edge of the rightmost bar. Each medication then gets
                // an equal slot, and its text is cut to fit.
                breakout = true;
                startPointX = minX;
                var maxBar = chart.Bars.OrderByDescending(x => x.BarLayout.X).FirstOrDefault();
                toolTipWidth = (float) (maxBar.BarLayout.X + maxBar.BarLayout.Width) - minX;
            }
            else
            {
                if (_bar.BarLayout.X + toolTipWidth > maxX)
                {
                    startPointX = minX;
                }

                // True when the tooltip fits to the right starting at the bar; SetXCoOdForToolTip
                // uses it to pick the left edge.
                drawFromLeft = _bar.BarLayout.X + toolTipWidth < maxX;

                startPointX = SetXCoOdForToolTip(drawFromLeft,minX,maxX,toolTipWidth,
                    (float) _bar.BarLayout.X, (float) _bar.BarLayout.Width);
            }

            // Totals up to half of MaxValue put the box above the bar; larger totals put it below
            // the bar's top. With MaxValue 40, a total of 12 gives 28 ≥ 20, so the box sits
            // toolTipHeight plus half the bar width above the top. A total of 30 gives 10 < 20, so
            // the box starts 30 px below it.
            startPointY =
                chart.MaxValue - (float) _bar.MedicationList.Sum(x => x.Dosage.Value) >= chart.MaxValue / 2
                    ? (float) (_bar.BarLayout.Y - (_bar.BarLayout.Width / 2) - toolTipHeight)
                    : (float) _bar.BarLayout.Y + (yPaddingPercentage * 3);

            // The fill goes first; the border is stroked after the text so the outline lies over
            // the slot fills.
            canvas.DrawRoundRect(startPointX, startPointY, toolTipWidth, toolTipHeight, borderRadius, borderRadius, FillPaint);

            // The first column starts 24 px inside the box.
            float tooltipOffset = startPointX + 2 * ys;

            #region Draw ToolTip Info

            for (int i = 0; i < _bar.MedicationList.Count; i++)
            {
                if (breakout)
                {
                    // Marker that GetStringWithinBounds uses when it cuts text to fit a slot.
                    string dots = "..";
                    // An equal share of the box width. For example, 300 px across three
                    // medications gives 100 px slots, starting 24, 124 and 224 px from the box's
                    // left.
                    float width = toolTipWidth / _bar.MedicationList.Count;
                    tooltipOffset = i != 0 ? tooltipOffset + width : tooltipOffset;

                    // Each slot is repainted 24 px narrower than its width, and the last one 53 px
                    // (4·ys + 5) narrower. That same width bounds all three texts in the slot.
                    canvas.DrawRect(tooltipOffset, startPointY,
                        i == _bar.MedicationList.Count - 1 ? width - (4 * ys) - 5 : width - (2 * ys), toolTipHeight,
                        FillPaint);


                    string medName = GetStringWithinBounds(_bar.MedicationList[i].MedicationName, dots,
                        i == _bar.MedicationList.Count - 1 ? width - (4 * ys) - 5 : width - (2 * ys), fontMedText);

                    string doseText = GetStringWithinBounds(_bar.MedicationList[i].Dosage.Value.ToString(), dots,
                        i == _bar.MedicationList.Count - 1 ? width - (4 * ys) - 5 : width - (2 * ys), fontDosageText);

                    string unitsText = GetStringWithinBounds(unitText, dots,
                        i == _bar.MedicationList.Count - 1 ? width - (4 * ys) - 5 : width - (2 * ys), fontUnitText);

                    // Horizontal shift for the dosage text, computed from the unit and dosage
                    // strings and their fonts.
                    float unitAdjust = AdjustValueToCenter(unitsText, fontUnitText, doseText, fontDosageText);

                    // A 12 px colored dot in the medication's bar color marks each column.
                    canvas.DrawCircle(tooltipOffset + ys, startPointY + 3 * ys, ys, _bar.MedicationList[i].Paint);

                    // Rows sit 50, 120 and 160 px below the top for name, dosage and unit, inside
                    // the 200 px box.
                    canvas.DrawText(medName,
                        tooltipOffset + (2 * ys),
                        startPointY + (5 * yPaddingPercentage), fontMedText);

                    canvas.DrawText(doseText,
                        tooltipOffset + unitAdjust + (2 * ys),
                        startPointY + (12 * yPaddingPercentage), fontDosageText);

                    canvas.DrawText(unitsText,
                        tooltipOffset + (2 * ys),
                        startPointY + (16 * yPaddingPercentage), fontUnitText);
                }
                else
                {
                    // Each column after the first moves right by 54 px plus the width of the
                    // previous medication's name or the unit text. It picks whichever string has
                    // more characters and measures it with the unit font.
                    tooltipOffset = i != 0 
                        ? tooltipOffset + 2 * ys + (3 * yPaddingPercentage) +
                          fontUnitText.MeasureText(_bar.MedicationList[i - 1].MedicationName.Length > unitText.Length
                              ? _bar.MedicationList[i - 1].MedicationName
                              : unitText)
                        : tooltipOffset;

                    float unitAdjust =
                        AdjustValueToCenter(unitText, fontUnitText,
                            _bar.MedicationList[i].Dosage.Value.ToString(), fontDosageText);

                    canvas.DrawCircle(tooltipOffset + ys, startPointY + 3 * ys, ys, _bar.MedicationList[i].Paint);

                    canvas.DrawText(_bar.MedicationList[i].MedicationName,
                        tooltipOffset + 3 * ys,
                        startPointY + (5 * yPaddingPercentage), fontMedText);

                    canvas.DrawText(_bar.MedicationList[i].Dosage.Value.ToString(),
                        tooltipOffset + (3 * ys) + unitAdjust,
                        startPointY + (12 * yPaddingPercentage), fontDosageText);

                    canvas.DrawText(unitText,
                        tooltipOffset + (3 * ys),
                        startPointY + (16 * yPaddingPercentage), fontUnitText);
                }
            }

            

            #endregion

            // The outline is drawn last so it stays above the fills drawn inside the box.
            canvas.DrawRoundRect(startPointX, startPointY, toolTipWidth, toolTipHeight, borderRadius, borderRadius, StrokePaint);

            #region Draw Arrow

            // The arrow sits below the box at the bar's horizontal center. Its tip is 20 px below
            // the bottom edge, and its base corners are 10 px to either side and 10 px above that
            // edge, so the fill overlaps the border.
            var triangle = new SKPath { FillType = SKPathFillType.EvenOdd };

            float xcoordOfVal = 0;
            xcoordOfVal = (float) (_bar.BarLayout.X + (_bar.BarLayout.Width / 2));

            triangle.MoveTo(xcoordOfVal, startPointY + toolTipHeight + (2 * yPaddingPercentage));
            triangle.LineTo(xcoordOfVal - yPaddingPercentage, startPointY + toolTipHeight - 20 * 1f / 2f);
            triangle.LineTo(xcoordOfVal + yPaddingPercentage, startPointY + toolTipHeight - 20 * 1f / 2f);

            triangle.MoveTo(xcoordOfVal, startPointY + toolTipHeight + (2 * yPaddingPercentage));
            canvas.DrawPath(triangle, FillPaint);

            // Only the two slanted sides are stroked, leaving the base open so the arrow joins the
            // box outline.
            canvas.DrawLine(xcoordOfVal, startPointY + toolTipHeight + (2 * yPaddingPercentage),
                xcoordOfVal + yPaddingPercentage, startPointY + toolTipHeight, PathStroke);

            canvas.DrawLine(xcoordOfVal, startPointY + toolTipHeight + (2 * yPaddingPercentage),
                xcoordOfVal - yPaddingPercentage, startPointY + toolTipHeight, PathStroke);

            triangle.Close();

            #endregion

            // Clears the selection, so the tooltip disappears on the next repaint unless another
            // touch picks a bar.
            _bar = null;
        }

        /// <summary>
        /// Handling of ChartView touch
        /// </summary>
        /// <param name="sender">ChartView</param>
        /// <param name="e"></param>
        private void ChartView_Touch(object sender, SKTouchEventArgs e)
        {
            // Any touch, on a bar or not, turns on tooltip drawing from then on.
            _isGraphDrawn = true;

            if (!(sender is ChartView)) return;

            (sender as ChartView).InvalidateSurface();

            // The first bar whose rectangle contains the touch point, truncated to whole units,
            // wins. If none does, _bar keeps its value, which is null after the last tooltip
            // paint.
            foreach (var bar in ((InsulinChart) (sender as ChartView).Chart).Bars)
            {
                var rectLayout = bar.BarLayout;
                if (rectLayout.Contains((int) e.Location.X, (int) e.Location.Y))
                {
                    _bar = bar;
                    return;
                }
            }
        }

        #endregion
        
        #region RotationChangeImageGenerator

        /// <summary>
        /// Generates image for screenshot
        /// </summary>
        /// <param name="sl"></param>
        /// <param name="dateRange"></param>
        /// <param name="logSummary"></param>
        /// <returns>image as SKImage</returns>
        public Task<SKImage> GetImage(StackLayout sl, DateRange dateRange, IList<object> logSummary)
        {
            // A new source for each request. The new view's first paint completes it with a
            // snapshot.
            var tcs = new TaskCompletionSource<SKImage>();
            try
            {
                // The views are built on the main thread. The try covers only the scheduling call,
                // so an exception inside the lambda does not reach tcs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A separate chart whose handlers belong to it, not to this instance.
                    var chart = new InsulinChart();
                    var chartView = new ChartView
                    {
                        Margin = 20
                    };
                    // Subscribed before the chart is assigned and the view is added, so the first
                    // paint cannot happen before the handler is attached.
                    CompleteOnFirstPaint(chartView, tcs);
                    // isPdr true selects the report styling: PDR label size, three y ticks, axis
                    // lines and a gray background.
                    chartView.Chart = chart.CreateChart(dateRange, logSummary, LogDataType.INSULIN, chartView, true);

                    // A quarter of the page height and 60% of its width.
                    chartView.HeightRequest = Application.Current.MainPage.Height / 4;
                    chartView.WidthRequest = Application.Current.MainPage.Width * .6;

                    // The top margin equals the page height, so the wrapper lays the chart out one
                    // full page below the top of the page.
                    StackLayout test = new StackLayout
                    {
                        Margin = new Thickness(0, Application.Current.MainPage.Height, 0, 0)
                    };
                    test.Children.Add(chartView);

                    //New stacklayout to show up on top of the old one.
                    sl.Children.Add(test);
                });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            // The caller gets the task at once; it completes when the new view's first paint
            // supplies the snapshot.
            return tcs.Task;
        }

        #endregion
    }
}
