/*
 * Renders a multi-page PDF patient report with SkiaSharp into a MemoryStream, drawing a header,
 * charts, statistics, a log history grouped by day and a disclaimer footer. GeneratePdf drives the
 * flow. It fetches report data from DataVisModel, then draws page one with the blood glucose,
 * insulin and possibly steps sections, then an optional separate steps page, then log history
 * pages that continue recursively when they overflow. Each section moves shared x/y offsets,
 * passed by ref or returned as an SKPoint, so the layout depends on call order. Paints come from
 * GetPaint, which caches one bold and one regular typeface chosen by the culture resolved at
 * construction, and Init pre-measures font heights that all sections reuse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

using LANBEREX.Common.Mobile.Core;

using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;

using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;

using Pelnoro.Components.DataVis;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms;

namespace Pelnoro.PdfView
{
    /// <summary>
    /// One instance holds the typeface and wrapped-disclaimer caches in fields, so reusing it for
    /// another report keeps what its first run loaded.
    /// </summary>
    public class PdrPdfViewGenerator : LANBEREX.IDM.Mobile.ViewModel.BaseBDViewModel
    {
        /// <summary>
        /// Embedded font file names that GetTypeface appends to the Pelnoro.Branding.Fonts.
        /// resource prefix; the JP pair replaces these for Japanese cultures.
        /// </summary>
        protected static readonly string FontBoldResource = "SourceSansPro-Bold.ttf";
        protected static readonly string FontRegularResource = "SourceSansPro-Regular.ttf";

        protected static readonly string FontBoldResourceJP = "MPLUS1p-Bold.ttf";
        protected static readonly string FontRegularResourceJP = "MPLUS1p-Regular.ttf";

        /// <summary>
        /// Page size in PDF points; every layout coordinate below is derived from these two values,
        /// e.g. PageHeight / 4.75 ≈ 250.1 is the vertical slot of each chart section.
        /// </summary>
        protected static readonly int PageWidth = 840;
        protected static readonly int PageHeight = 1188;

        /// <summary>
        /// Source of chart histories, the selected date range and step statistics; it must be
        /// assigned before GeneratePdf, which calls it first, and the parameterless constructor
        /// leaves it null.
        /// </summary>
        public DataVisualizationViewModel DataVisModel;

        /// <summary>
        /// Integer arithmetic runs before the float conversion: 840 * 3 / 5 = 504, and subtracting
        /// 2 * 30 gives 444; the stats columns start at this x plus an icon allowance.
        /// </summary>
        private float GraphWidth => PageWidth * 3 / 5 - 2 * _rightMargin;
        private float _leftMargin = 30;
        private float _rightMargin = 30;
        /// <summary>
        /// Base vertical gap that sections scale, e.g. 3.5 * 8 = 28 between log day blocks.
        /// </summary>
        private float _standardSpacer = 8;

        // It's expensive to fetch glyph bounds, so we save them
        // rather than making them local variables to each function
        //
        private float _fontBold13Height;
        private float _fontBold15Height;
        private float _fontBold21Height;
        private float _fontBold29Height;
        private float _fontRegular15Height;
        private float _fontRegular17Height;
        /// <summary>
        /// The disclaimer is wrapped on the first footer and reused on every later page, so its
        /// line breaking is computed once per instance.
        /// </summary>
        string[] _multiLineDisclaimerText;

        // Colors
        //
        private SKColor _darkerGreyBrush;
        private SKColor _lightestGreyBrush;
        private SKColor _primaryColorBrush;
        /// <summary>
        /// Layout passed to each chart class's GetImage when chart images are rendered.
        /// </summary>
        private StackLayout _sl;
        /// <summary>
        /// Loaded lazily in GetPaint and kept for the instance's lifetime; the first request for a
        /// style fixes which font file that style uses.
        /// </summary>
        private SKTypeface _boldTypeface;
        private SKTypeface _regularTypeface;

        /// <summary>
        /// Resolved once in each constructor; it drives font choice, word splitting and number and
        /// date formatting.
        /// </summary>
        private readonly CultureInfo _cultureInfo;

        public PdrPdfViewGenerator()
        {
            // The culture has to be set before Init, because Init's measurements call GetPaint,
            // which reads it.
            _cultureInfo = IoCRegistry.Locate<ILocalize>().GetCurrentCultureInfo();
            Init();
        }
        public PdrPdfViewGenerator(DataVisualizationViewModel dataVisModel, StackLayout sl)
        {
            DataVisModel = dataVisModel;
            _sl = sl;
            _cultureInfo = IoCRegistry.Locate<ILocalize>().GetCurrentCultureInfo();
            Init();
        }

        /// <summary>
        /// Sets the fixed palette and caches text heights measured at each size used later. All
        /// heights come from the same header string, so rows at one size line up consistently. The
        /// GetPaint calls here also load both typefaces.
        /// </summary>
        public void Init()
        {
            _darkerGreyBrush = new SKColor(62, 62, 73);
            _lightestGreyBrush = new SKColor(227, 227, 227);
            _primaryColorBrush = new SKColor(32, 21, 72);

            _fontBold13Height = GetTextBounds(AppResources.PDRHeaderText, GetPaint(_primaryColorBrush, SKFontStyle.Bold, 13)).Height;
            _fontBold15Height = GetTextBounds(AppResources.PDRHeaderText, GetPaint(_primaryColorBrush, SKFontStyle.Bold, 15)).Height;
            _fontBold21Height = GetTextBounds(AppResources.PDRHeaderText, GetPaint(_primaryColorBrush, SKFontStyle.Bold, 21)).Height;
            _fontBold29Height = GetTextBounds(AppResources.PDRHeaderText, GetPaint(_primaryColorBrush, SKFontStyle.Bold, 29)).Height;
            _fontRegular15Height = GetTextBounds(AppResources.PDRHeaderText, GetPaint(_primaryColorBrush, SKFontStyle.Normal, 15)).Height;
            _fontRegular17Height = GetTextBounds(AppResources.PDRHeaderText, GetPaint(_primaryColorBrush, SKFontStyle.Normal, 17)).Height;
        }

        /// <summary>
        /// Decodes a bitmap from a manifest resource in the assembly that defines App; the name
        /// must be the full resource name, like the logo path used in AddLogo.
        /// </summary>
        protected SKBitmap GetImage(string imageName)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;

            var image = assembly.GetManifestResourceStream(imageName);
            return SKBitmap.Decode(image);
        }

        /// <summary>
        /// Loads a font from an embedded resource under the Pelnoro.Branding.Fonts namespace of the
        /// executing assembly.
        /// </summary>
        private SKTypeface GetTypeface(string name)
        {
            return SKTypeface.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream($"Pelnoro.Branding.Fonts.{name}"));
        }

        /// <summary>
        /// Builds an anti-aliased text paint. A culture name containing "JP" or "ja", for example
        /// "ja-JP", selects the M PLUS fonts, and any other culture gets Source Sans Pro. Any style
        /// other than Bold goes to the regular branch.
        /// </summary>
        protected SKPaint GetPaint(SKColor color, SKFontStyle style, float pointSize)
        {
            string fontResource = string.Empty;
            if (_cultureInfo.Name.Contains("JP") || _cultureInfo.Name.Contains("ja"))
            {
                fontResource = style == SKFontStyle.Bold ? FontBoldResourceJP : FontRegularResourceJP;
            }
            else
            {
                fontResource = style == SKFontStyle.Bold ? FontBoldResource : FontRegularResource;
            }

            if (style == SKFontStyle.Bold)
            {
                // The ?? keeps the first loaded typeface, so later calls reuse it without reading
                // the resource again.
                _boldTypeface = _boldTypeface ?? GetTypeface(fontResource);
            }
            else
            {
                _regularTypeface = _regularTypeface ?? GetTypeface(fontResource);
            }

            // Each call returns a new paint, so callers can change TextAlign or Style without
            // affecting other sections.
            return new SKPaint
            {
                Color = color,
                TextSize = pointSize,
                Typeface = style == SKFontStyle.Bold ? _boldTypeface : _regularTypeface,
                IsAntialias = true
            };
        }

        /// <summary>
        /// Plain fill paint for rectangles and circles, with no typeface or text size.
        /// </summary>
        private SKPaint GetPaint(SKColor color)
        {
            return new SKPaint
            {
                Color = color,
            };
        }

        /// <summary>
        /// Measures the tight glyph bounds of text. On any exception it logs and returns an empty
        /// size, so callers get zero width and height instead of an error.
        /// </summary>
        private SKSize GetTextBounds(string text, SKPaint paint)
        {
            var size = new SKSize();
            try
            {
                var rect = new SKRect();
                paint.MeasureText(text, ref rect);
                size = rect.Size;
            }
            catch (Exception e)
            {
                LogError("Error getting text bounds in PDR", e);
            }
            return size;
        }

        /// <summary>
        /// Produces the whole report and returns the stream, or null if any step throws, so callers
        /// must check for null. Pages come in this order: page one, an optional steps page, then
        /// the log history pages.
        /// </summary>
        public async Task<MemoryStream> GeneratePdf()
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                PatientReportData data = await DataVisModel.GeneratePatientReportData();
                // The document writes into the stream, and Close at the end finishes the PDF, so
                // the stream holds a complete file only after every page has ended.
                SKDocument document = SKDocument.CreatePdf(stream);

                var userAppPreference = await this.AppPreferencesService.GetAppPreferences();
                // When no per-time target ranges are stored, the single low/high target is passed
                // to UpdateBgRange before any page is drawn.
                if (userAppPreference.BGTargetRanges.Count == 0)
                    await this.AppPreferencesService.UpdateBgRange(userAppPreference.TargetBgLow, userAppPreference.TargetBgHigh);

                await CreatePageOne(document, data, _cultureInfo);
                // Mirrors the test in CreatePageOne. When activity data exists, more than two
                // insulin entries move steps to their own page, and otherwise steps fit on page
                // one, so the steps section is drawn once.
                if (data.InsulinDoseData.Count > 2 && !IsActivityDataEmpty())
                {
                    await CreateActivityPage(document, data, _cultureInfo);
                }
                CreateLoggingSection(document, data, _cultureInfo);
                document.Close();
            }
            catch (Exception e)
            {
                Logging.LogExceptionAndUploadToRaygun("Error generating Patient Data Report", e);
                stream = null;
            }

            return stream;
        }

        /// <summary>
        /// Draws the first page: the header with its coloured band, then the blood glucose and
        /// insulin sections and, when room allows, steps. Each section starts where the previous
        /// one ended, using the SKPoint it returns.
        /// </summary>
        public async Task CreatePageOne(SKDocument document, PatientReportData data, CultureInfo culture)
        {
            float xOffset = _leftMargin, yOffset = 0;

            var canvas = document.BeginPage(PageWidth, PageHeight);

            AddPageHeader(canvas, data, ref xOffset, ref yOffset, culture, true);

            // Example: two insulin entries and a positive step average put all three charts on
            // this page, so the gap below the header shrinks from 24 to 4.
            bool loadThreeGraphsInOnePage = (data.InsulinDoseData.Count <= 2 && !IsActivityDataEmpty());

            if (loadThreeGraphsInOnePage)
            {
                yOffset += _standardSpacer / 2;
            }
            else
            {
                yOffset += _standardSpacer * 3;
            }

            var point = new SKPoint(xOffset, yOffset);

            // If blood glucose is skipped, point keeps the position below the header, so insulin
            // starts there.
            if (!IsBGDataEmpty())
            {
                point = await RenderBloodGlucoseSection(xOffset, yOffset, canvas, data, culture);
                yOffset += _standardSpacer * 2.5f;
            }

            if (!IsInsulinDataEmpty())
            {
                // Insulin starts at the point returned by the blood glucose section, which already
                // includes that chart's height and spacing.
                point = await RenderInsulinSection(point.X, point.Y, canvas, data, culture);
                yOffset += _standardSpacer * 2.5f;
            }

            if (loadThreeGraphsInOnePage)
            {
                await RenderStepsSection(point.X, point.Y, canvas, culture);
            }

            AddFooter(canvas);
            document.EndPage();
        }

        /// <summary>
        /// Steps-only page, used when page one has no room for a third chart.
        /// </summary>
        private async Task CreateActivityPage(SKDocument document, PatientReportData data, CultureInfo culture)
        {
            var canvas = document.BeginPage(PageWidth, PageHeight);

            var xOffset = _leftMargin;
            var yOffset = 0.0f;

            AddPageHeader(canvas, data, ref xOffset, ref yOffset, culture);

            await RenderStepsSection(xOffset, yOffset, canvas, culture);

            AddFooter(canvas);
            document.EndPage();
        }

        /// <summary>
        /// Draws the page title and date range, then moves the cursor below the header to yOffset =
        /// 1.62 × headerHeight. headerHeight is three times the measured height of the title in
        /// bold 29; the raw format string is measured when there is no user name. Only the first
        /// page gets the coloured band and the generated date.
        /// </summary>
        public void AddPageHeader(SKCanvas canvas, PatientReportData data,
                                  ref float xOffset, ref float yOffset, CultureInfo culture, bool isfirstPage = false)
        {
            var lineSpacing = 10;
            // A null user name gives an empty title line; this variable is then reused for the
            // date range text.
            var dateString = data.UserName != null ? string.Format(AppResources.PDRHeaderText, data.UserName) : string.Empty;
            var darkGreyBrushNormal = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 14);
            var primaryColorBrushBold = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 29);

            var headerHeight = (GetTextBounds(!string.IsNullOrEmpty(dateString) ? dateString : AppResources.PDRHeaderText, primaryColorBrushBold).Height * 3);

            if (isfirstPage)
            {
                canvas.DrawRect(0, 0, PageWidth, headerHeight, new SKPaint
                {
                    Color = ((Color)Application.Current.Resources["BgRangeColor"]).ToSKColor(),
                    Style = SKPaintStyle.StrokeAndFill
                });
            }

            canvas.DrawText(dateString, new SKPoint(xOffset, headerHeight / 2 + _fontBold29Height / 2), primaryColorBrushBold);

            // A one-day range shows a single date, and any other range shows a start and an end
            // date.
            if (data.DateRange.SpecialDateRange == DateRange.DateRangeType.OneDayRange)
            {
                dateString = string.Format(AppResources.PDRTodayDateString, BundleResourceManager.TranslateDate(data.DateRange.StartDateTime.Date));
            }
            else
            {
                dateString = string.Format(AppResources.PDRDatesString, BundleResourceManager.TranslateDate(data.DateRange.StartDateTime.Date), BundleResourceManager.TranslateDate(data.DateRange.End.Date));
            }
            if (!isfirstPage)
            {
                canvas.DrawText(dateString, new SKPoint(xOffset, headerHeight / 2 + _fontBold29Height / 2 + GetTextBounds(dateString, primaryColorBrushBold).Height + lineSpacing), darkGreyBrushNormal);
            }
            else
            {
                // On page one the date range and the generated date share one x, computed from the
                // date range's width (840 - 65 - width), so both start in the same column near the
                // right edge.
                canvas.DrawText(dateString, new SKPoint(PageWidth - (lineSpacing * 6.5f) - GetTextBounds(dateString, darkGreyBrushNormal).Width, headerHeight / 2), darkGreyBrushNormal);
                canvas.DrawText(string.Format(AppResources.PDRGeneratedDate, DateTime.Now.Date.ToString(culture.DateTimeFormat.ShortDatePattern)), new SKPoint(PageWidth - (lineSpacing * 6.5f) - GetTextBounds(dateString, darkGreyBrushNormal).Width, headerHeight / 2 + GetTextBounds(dateString, darkGreyBrushNormal).Height + lineSpacing), darkGreyBrushNormal);
            }
            // Leaves the caller's cursor at the left margin, below the header band.
            xOffset = _leftMargin;
            yOffset = headerHeight * 1.62f;
        }

        /// <summary>
        /// Gathers blood glucose readings, insulin doses and step counts into one map keyed by day,
        /// then passes it to CreateLoggingPage. Keys use yyyy-MM-dd, so the SortedDictionary's
        /// string order is also date order. Each day's list pairs row text with its timestamp, and
        /// a repeated pair is skipped because KeyValuePair equality compares both the timestamp and
        /// the text.
        /// </summary>
        public void CreateLoggingSection(SKDocument document, PatientReportData data, CultureInfo culture)
        {
            SortedDictionary<string, List<KeyValuePair<DateTimeOffset, string>>> groupedLoggedItems = new SortedDictionary<string, List<KeyValuePair<DateTimeOffset, string>>>();
            // Within a day, blood glucose rows are inserted before insulin and steps rows, and
            // CreateLoggingPage relies on that order for its column x.
            if (IsBGLoggingAvailable && data.BGHistoryData.Count > 0)
            {
                List<DailyLoggingSummary> BGHistory = data.BGHistoryData.OrderBy(x => x.DateTime).ToList();
                foreach (DailyLoggingSummary bgHistory in BGHistory)
                {
                    foreach (BloodGlucoseLogEntry bgEntry in bgHistory.BloodGlucoseLoggingEntries.OrderBy(x => x.DateTime).ToList())
                    {
                        BDQuantity bd = bgEntry.Quantity;
                        string dateKey = bgEntry.DateTime.ToString("yyyy-MM-dd");
                        // Row text is the translated time, a dash, then the quantity's ToString
                        // form.
                        String bloodGlucoseText = BundleResourceManager.TranslateTime(bgEntry.DateTime) + " - " + bd.ToString();
                        KeyValuePair<DateTimeOffset, string> bloodGlucoseKeyValPair = new KeyValuePair<DateTimeOffset, string>(bgEntry.DateTime, bloodGlucoseText);
                        if (!groupedLoggedItems.ContainsKey(dateKey))
                        {
                            List<KeyValuePair<DateTimeOffset, string>> tempList = new List<KeyValuePair<DateTimeOffset, string>> { bloodGlucoseKeyValPair };
                            groupedLoggedItems.Add(dateKey, tempList);
                        }
                        else
                        {
                            groupedLoggedItems.TryGetValue(dateKey, out List<KeyValuePair<DateTimeOffset, string>> tempList);
                            if (!tempList.Contains(bloodGlucoseKeyValPair))
                            {
                                tempList.Add(bloodGlucoseKeyValPair);
                            }

                        }
                    }
                }
            }
            if (IsInsulinLogEnabled && data.InsulinHistoryData.Count > 0)
            {
                List<DailyInsulinLoggingSummary> insulinHistory = data.InsulinHistoryData.OrderBy(x => x.DateTime).ToList();
                foreach (DailyInsulinLoggingSummary insulinHis in insulinHistory)
                {
                    foreach (IDoseEvent dose in insulinHis.DoseEvents.OrderBy(x => x.TimeStamp).ToList())
                    {
                        var dosage = dose.Dosage.Value;
                        // The day key comes from the DateTime part of the timestamp, which is its
                        // clock date at its own offset.
                        string dateKey = dose.TimeStamp.Value.DateTime.ToString("yyyy-MM-dd");
                        IdmMedication medication = data.MedicationsData?.FirstOrDefault(med => med.Id == dose.MedicationId);

                        // medication can be null if no matching Id is found, and the name is
                        // then left empty. Site names are looked up as "SiteRotation"
                        // + site in the resources.
                        string insulinText = "i " + BundleResourceManager.TranslateTime(dose.TimeStamp.Value.DateTime) + " - " + dosage.ToString() + " " + AppResources.InsulinUnitsOfLbl + " " + medication?.TranslateName() + " " + AppResources.ResourceManager.GetString("SiteRotation" + dose.Site.ToString(), culture);
                        // The text built above begins with 'i', which CreateLoggingPage uses to
                        // send the row to the insulin column before removing that character.
                        KeyValuePair<DateTimeOffset, string> insulinKeyValPair = new KeyValuePair<DateTimeOffset, string>(dose.TimeStamp.Value, insulinText);
                        if (!groupedLoggedItems.ContainsKey(dateKey))
                        {
                            List<KeyValuePair<DateTimeOffset, string>> tempList = new List<KeyValuePair<DateTimeOffset, string>> { insulinKeyValPair };
                            groupedLoggedItems.Add(dateKey, tempList);
                        }
                        else
                        {
                            groupedLoggedItems.TryGetValue(dateKey, out List<KeyValuePair<DateTimeOffset, string>> tempList);
                            if (!tempList.Contains(insulinKeyValPair))
                            {
                                tempList.Add(insulinKeyValPair);
                            }

                        }
                    }
                }
            }
            // Step counts are read from the same daily blood glucose summaries, so they are
            // collected only when BGHistoryData has entries.
            if (IsStepsAvailable && data.BGHistoryData.Count > 0)
            {
                List<DailyLoggingSummary> BGHistory = data.BGHistoryData.OrderBy(x => x.DateTime).ToList();
                foreach (DailyLoggingSummary bgHistory in BGHistory)
                {
                    foreach (StepCountEntry stepEntry in bgHistory.StepCountEntries.OrderBy(x => x.DateTime).ToList())
                    {
                        double steps = stepEntry.StepCount;
                        string dateKey = stepEntry.DateTime.ToString("yyyy-MM-dd");
                        // Rows containing the localized Steps word are later recognised by that
                        // substring and placed in the third column.
                        String bloodGlucoseText = steps.ToString() + " " + AppResources.Steps;
                        KeyValuePair<DateTimeOffset, string> bloodGlucoseKeyValPair = new KeyValuePair<DateTimeOffset, string>(stepEntry.DateTime, bloodGlucoseText);
                        if (!groupedLoggedItems.ContainsKey(dateKey))
                        {
                            List<KeyValuePair<DateTimeOffset, string>> tempList = new List<KeyValuePair<DateTimeOffset, string>> { bloodGlucoseKeyValPair };
                            groupedLoggedItems.Add(dateKey, tempList);
                        }
                        else
                        {
                            groupedLoggedItems.TryGetValue(dateKey, out List<KeyValuePair<DateTimeOffset, string>> tempList);
                            if (!tempList.Contains(bloodGlucoseKeyValPair))
                            {
                                tempList.Add(bloodGlucoseKeyValPair);
                            }

                        }
                    }
                }
            }
            CreateLoggingPage(document, groupedLoggedItems, data, culture);
        }

        /// <summary>
        /// Draws one log history page for the grouped days and, if the content overflows,
        /// recursively draws the rest on new pages with the same header. Each day block has three
        /// columns that start at the same top: blood glucose at the left margin, insulin at x = 270
        /// and steps at x = 568, each with its own running offset.
        /// </summary>
        private void CreateLoggingPage(SKDocument document, SortedDictionary<string, List<KeyValuePair<DateTimeOffset, string>>> groupedLoggedItems, PatientReportData data, CultureInfo culture)
        {
            var canvas = document.BeginPage(PageWidth, PageHeight);

            var xOffset = _leftMargin;
            var yOffset = 0.0f;
            yOffset += _standardSpacer;
            AddPageHeader(canvas, data, ref xOffset, ref yOffset, culture);

            var primaryColorBrushFontBold21 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 21);
            var primaryColorBrushFontBold17 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 17);
            var primaryColorNormalFont = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 15);

            // title
            var title = AppResources.LogHistoryHeader;
            canvas.DrawText(title, new SKPoint(xOffset, yOffset), primaryColorBrushFontBold21);

            if (IsBGLoggingAvailable)
            {
                // Subtitles sit 28 below the page title, and all three share that y.
                yOffset += _standardSpacer * 3.5f;
                // Sub title
                canvas.DrawText(AppResources.MyDataBloodGlucoseHeader, new SKPoint(xOffset, yOffset), primaryColorBrushFontBold17);
            }

            // PageWidth / 3 - 10 = 270; the subtitle is drawn 8 to the right of that.
            if (IsInsulinLogEnabled && !IsInsulinDataEmpty())
            {
                xOffset = PageWidth / 3 - (10);
                // Sub title
                canvas.DrawText(AppResources.MyDataInsulinHeader, new SKPoint(xOffset + (8), yOffset), primaryColorBrushFontBold17);

            }
            if (IsStepsAvailable && !IsActivityDataEmpty())
            {
                xOffset = PageWidth * 2 / 3;
                canvas.DrawText(AppResources.Steps, new SKPoint(xOffset + 8, yOffset), primaryColorBrushFontBold17);

            }
            // Receives the remaining whole days plus the undrawn tail of the day that overflowed;
            // it becomes the input of the next page.
            var nextPageGroupedLoggedItems = new SortedDictionary<string, List<KeyValuePair<DateTimeOffset, string>>>();
            var nextPagePending = false;

            foreach (KeyValuePair<string, List<KeyValuePair<DateTimeOffset, string>>> item in groupedLoggedItems)
            {
                // Once the page is full, the later days are copied unchanged to the next page.
                if (nextPagePending)
                {
                    nextPageGroupedLoggedItems.Add(item.Key, item.Value);
                    continue;
                }
                yOffset += _standardSpacer * 3.5f;
                xOffset = _leftMargin;
                // The key is parsed back from the yyyy-MM-dd form it was built with; the day
                // header shows day and month without the year, then the weekday name.
                var loggedDateString = DateTime.Parse(item.Key);
                // Grouped date header
                var title2 = loggedDateString.ToString(culture.DateTimeFormat.TrimYear()) + ", " + loggedDateString.ToString("dddd");
                canvas.DrawText(title2, new SKPoint(xOffset, yOffset), primaryColorBrushFontBold17);
                yOffset += GetTextBounds(title2, primaryColorBrushFontBold17).Height + _standardSpacer;

                // Separate cursors let the three columns grow independently from the same top.
                // Insulin starts 16 lower because its cursor moves after drawing, while the other
                // two move before.
                var itemOffset = yOffset;
                var insulinItemOffset = yOffset + (_standardSpacer * 2);
                var activityItemOffset = yOffset;


                var lastAdded = false;
                var itemsLeft = new List<KeyValuePair<DateTimeOffset, string>>();


                foreach (KeyValuePair<DateTimeOffset, string> entry in item.Value)
                {
                    yOffset += _standardSpacer;
                    // After an overflow, the remaining rows of this day are kept for the next page
                    // instead of being drawn.
                    if (lastAdded)
                    {
                        // Add to next page if there is overflow
                        itemsLeft.Add(entry);
                        continue;
                    }
                    string resource = entry.Value;

                    // Routing depends on the row text. Text containing the localized Steps word is
                    // a steps row, and a leading 'i' marks insulin. Anything else is blood
                    // glucose, drawn at the current xOffset, which is still the left margin
                    // because blood glucose rows come first in each day's list.
                    if (resource.Contains(AppResources.Steps))
                    {
                        activityItemOffset += _standardSpacer * 2;
                        xOffset = PageWidth * 2 / 3 + 8;
                        DrawTextArea(canvas, primaryColorNormalFont, xOffset, activityItemOffset, (PageWidth / 3) - 6, GetTextBounds(resource, primaryColorNormalFont).Height, resource, 4);

                    }
                    else if (resource[0] == 'i')
                    {
                        xOffset = PageWidth / 3 - (10);
                        // Drops the 'i' marker; the space after it stays at the start of the text.
                        resource = resource.Substring(1);
                        var maxWidthForColumn = PageWidth / 3 - 20;
                        DrawTextArea(canvas, primaryColorNormalFont, xOffset, insulinItemOffset, maxWidthForColumn, GetTextBounds(resource, primaryColorNormalFont).Height, resource, 4);
                        // Insulin rows can wrap in the 260-wide column, so the cursor moves by
                        // line count × line height + 8; e.g. two lines of height 11 move it 30.
                        var noOfLines = GetLineCount(resource, maxWidthForColumn, primaryColorNormalFont);
                        insulinItemOffset += noOfLines == 0 ? GetTextBounds(resource, primaryColorNormalFont).Height + _standardSpacer : noOfLines * GetTextBounds(resource, primaryColorNormalFont).Height + _standardSpacer;
                    }
                    else
                    {
                        itemOffset += _standardSpacer * 2;
                        DrawTextArea(canvas, primaryColorNormalFont, xOffset, itemOffset, (PageWidth / 3) - 6, GetTextBounds(resource, primaryColorNormalFont).Height, resource, 4);
                    }

                    // The page is full past 1188 - 140 = 1048. The row that crosses this limit is
                    // still drawn on this page; only later rows move.
                    if (Math.Max(itemOffset, Math.Max(insulinItemOffset, activityItemOffset)) > PageHeight - 140)
                    {
                        lastAdded = true;
                    }

                }

                if (lastAdded)
                {
                    // Only the undrawn rows go under the same day key, so the next page repeats
                    // that day's header above them.
                    nextPageGroupedLoggedItems.Add(item.Key, itemsLeft);
                    nextPagePending = true;
                }
                else
                {
                    yOffset = Math.Max(itemOffset, Math.Max(insulinItemOffset, activityItemOffset));
                    // A finished day that ends below 888 (1188 - 300) leaves too little room for
                    // another day block, so the remaining days move to the next page.
                    if (yOffset > PageHeight - 300)
                    {
                        nextPagePending = true;
                    }
                }

            }
            AddFooter(canvas);
            document.EndPage();

            // Now fit overflowing items in a new page.
            if (nextPagePending)
            {
                // Recursion ends when a page neither overflows nor passes the 888 limit; each call
                // starts a new page with its own header.
                CreateLoggingPage(document, nextPageGroupedLoggedItems, data, culture);
            }
        }
        /// <summary>
        /// Draws the blood glucose chart with its axis labels, plus a stats column on the right.
        /// The column lists highs, in-range with a legend swatch, the target ranges, lows, and the
        /// average with its unit. Returns the left margin and yOffset + 250.1 + 20 for the next
        /// section. When blood glucose logging is unavailable, it draws nothing and returns the
        /// position it was given.
        /// </summary>
        private async Task<SKPoint> RenderBloodGlucoseSection(float xOffset, float yOffset, SKCanvas canvas, PatientReportData data, CultureInfo culture)
        {
            if (!IsBGLoggingAvailable)
            {
                return new SKPoint(xOffset, yOffset);
            }

            var primaryColorBrushFontBold21 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 21);
            var primaryColorBrushFontRegular15 = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 15);

            var bgRangeColor = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = ((Color)Application.Current.Resources["BgRangeColor"]).ToSKColor()
            };
            var percentage = "%";

            // Right alignment makes each percentage end at x = 840 - 75 = 765, whatever its width.
            primaryColorBrushFontBold21.TextAlign = SKTextAlign.Right;

            GraphHeader(ref yOffset, canvas, AppResources.LogDataBloodSugar.ToUpper(culture));
            var graph = new BgChart();
            var bgChartImage = await graph.GetImage(_sl, DataVisModel.SelectedDateRange, new List<object>(DataVisModel.BloodGlucoseHistory));

            DrawGraph(canvas, bgChartImage, xOffset, yOffset);

            // Draw X-axis text
            DrawXAxisText(canvas, xOffset, yOffset);

            DrawVerticalText(canvas, AppPreferencesService.GetPreferredBgUnit().ToString(), xOffset, yOffset);

            // Stats
            var startingYOffset = yOffset;
            var iconSpacerWidth = 10f;
            var iconSpacerHeight = 10;
            // The stats column starts at 444 + 80 = 524.
            xOffset = GraphWidth;
            xOffset += 8 * iconSpacerWidth;
            canvas.DrawText(AppResources.MyDataBloodGlucoseHighs, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), primaryColorBrushFontRegular15);
            canvas.DrawText(data.BloodGlucoseData.HighPercentage.ToString(culture) + percentage, new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), primaryColorBrushFontBold21);

            startingYOffset += 0.5f * iconSpacerHeight;
            // Each stat row moves the cursor down 5, then the separator moves it another 30 (20
            // above the rule, 10 below).
            DrawSeparatorLine(xOffset, ref startingYOffset, canvas, iconSpacerHeight);

            canvas.DrawText(AppResources.MyDataBloodGlucoseInRange, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), primaryColorBrushFontRegular15);
            canvas.DrawText(data.BloodGlucoseData.InRangePercentage.ToString(culture) + percentage, new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), primaryColorBrushFontBold21);
            // Square legend swatch, 20 wide, drawn from 30 to 10 left of the stats text.
            canvas.DrawRect(new SKRect(xOffset - 3 * iconSpacerWidth, startingYOffset, xOffset - 1 * iconSpacerWidth, startingYOffset + 2 * iconSpacerWidth), bgRangeColor);
            startingYOffset += 1.5f * iconSpacerHeight;

            // Reads the static BgChart.TargetRanges; the heading and the list are skipped when it
            // is empty.
            if (BgChart.TargetRanges.Count > 0)
            {
                canvas.DrawText(AppResources.TargetRangeText, new SKPoint(xOffset + iconSpacerHeight / 2, startingYOffset + 5 + _fontBold13Height), primaryColorBrushFontRegular15);
                startingYOffset += 2.5f * iconSpacerHeight;

                DrawTargetRange(BgChart.TargetRanges, xOffset, iconSpacerHeight, ref startingYOffset, canvas);
            }

            DrawSeparatorLine(xOffset, ref startingYOffset, canvas, iconSpacerHeight);

            canvas.DrawText(AppResources.MyDataBloodGlucoseLows, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), primaryColorBrushFontRegular15);
            canvas.DrawText(data.BloodGlucoseData.LowPercentage.ToString(culture) + percentage, new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), primaryColorBrushFontBold21);

            startingYOffset += 0.5f * iconSpacerHeight;
            DrawSeparatorLine(xOffset, ref startingYOffset, canvas, iconSpacerHeight);

            canvas.DrawText(AppResources.PDRBgAverage, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), primaryColorBrushFontRegular15);
            // The average is right-aligned and shifted left by the unit's width, so the unit text
            // drawn next sits to its right.
            canvas.DrawText(data.BloodGlucoseData.Average.ValueString(culture), new SKPoint(PageWidth - 2.5f * _rightMargin - GetTextBounds(AppPreferencesService.GetPreferredBgUnit().ToString(), primaryColorBrushFontRegular15).Width, startingYOffset + _fontBold21Height - 0.5f * iconSpacerHeight), primaryColorBrushFontBold21);
            canvas.DrawText(AppPreferencesService.GetPreferredBgUnit().ToString(), new SKPoint(PageWidth - 2.5f * _rightMargin + iconSpacerHeight / 2 - GetTextBounds(AppPreferencesService.GetPreferredBgUnit().ToString(), primaryColorBrushFontRegular15).Width, startingYOffset + _fontRegular15Height), primaryColorBrushFontRegular15);

            yOffset = yOffset + (PageHeight / 4.75f) + 20;
            xOffset = _leftMargin;

            return new SKPoint(xOffset, yOffset);
        }

        /// <summary>
        /// Merges runs of adjacent ranges that have the same low and high into one, setting the
        /// kept range's MaxTimeRange to the later one's. Example: 70–180 from 00:00–06:00 followed
        /// by 70–180 from 06:00–12:00 becomes one entry for 00:00–12:00, while a repeat that isn't
        /// adjacent stays separate. The kept object is changed in place, so the input list's first
        /// entry of each run changes too. Null or empty input is returned unchanged, and so is the
        /// input when an exception occurs.
        /// </summary>
        private List<BGTargetRange> MergeTargetRange(List<BGTargetRange> bgTargetRanges)
        {
            List<BGTargetRange> targetRanges = new List<BGTargetRange>();

            try
            {
                if (bgTargetRanges == null || bgTargetRanges?.Count == 0)
                {
                    return bgTargetRanges;
                }

                for (int i = 0; i < bgTargetRanges.Count; i++)
                {
                    if (i == 0)
                    {
                        targetRanges.Add(bgTargetRanges[i]);
                    }
                    else if (bgTargetRanges[i].TargetBgLow == targetRanges[targetRanges.Count - 1].TargetBgLow
                             && bgTargetRanges[i].TargetBgHigh == targetRanges[targetRanges.Count - 1].TargetBgHigh)
                    {
                        targetRanges[targetRanges.Count - 1].MaxTimeRange = bgTargetRanges[i].MaxTimeRange;
                    }
                    else
                    {
                        targetRanges.Add(bgTargetRanges[i]);
                    }
                }

                return targetRanges;
            }
            catch (Exception e)
            {
                LogError("Error getting text bounds in PDR", e);
            }
            return bgTargetRanges;
        }

        /// <summary>
        /// Lists up to four merged target ranges. Each line shows a bold time or date span, then
        /// the rounded low–high values and the unit, and moves the shared yOffset down by 2 ×
        /// spacing.
        /// </summary>
        private void DrawTargetRange(List<BGTargetRange> bgTargetRanges, float xOffset, float spacing, ref float yOffsetInGraph, SKCanvas canvas)
        {
            int i = 0;
            SKPaint primaryColorBrushFontBold = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 13);
            SKPaint primaryColorBrushFontRegular = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 13);

            foreach (BGTargetRange targetRange in MergeTargetRange(bgTargetRanges))
            {
                if (i >= 4)
                {
                    break;
                }

                var time = string.Empty;
                // Spans of three days or fewer label ranges by time of day, and longer spans by
                // date without the year.
                if ((DataVisModel.SelectedDateRange.EndDateTime.DateTime - DataVisModel.SelectedDateRange.StartDateTime.DateTime).TotalDays <= 3)
                {
                    time = $"{BundleResourceManager.TranslateTime(targetRange.MinTimeRange.DateTime)} - {BundleResourceManager.TranslateTime(targetRange.MaxTimeRange.DateTime)} :  ";
                }
                else {
                    var format = _cultureInfo.DateTimeFormat.TrimYear();
                    time = $"{targetRange.MinTimeRange.Date.ToString(format)} - {targetRange.MaxTimeRange.Date.ToString(format)} :  ";
                }
                canvas.DrawText(time, new SKPoint(xOffset + spacing, yOffsetInGraph + _fontBold13Height), primaryColorBrushFontBold);

                var preferredUnit = AppPreferencesService.GetPreferredBgUnit();

                var isMgDL = preferredUnit == UnitOfMeasure.MilligramsPerDeciliter;

                // mg/dL values round to whole numbers and other units to one decimal: 70.4 becomes
                // 70, and 3.94 becomes 3.9.
                var targetText = $" {Math.Round(targetRange.TargetBgLow.Value, isMgDL? 0 : 1)}-{Math.Round(targetRange.TargetBgHigh.Value, isMgDL ? 0 : 1)} {preferredUnit}";
                // The value text starts after the measured width of the time label plus 15.
                canvas.DrawText(targetText, new SKPoint(xOffset + GetTextBounds(time, primaryColorBrushFontRegular).Width + 1.5f * spacing, yOffsetInGraph + _fontBold13Height), primaryColorBrushFontRegular);

                yOffsetInGraph += 2 * spacing;

                i++;
            }
        }

        /// <summary>
        /// Draws a grey rule 2 high and 246 wide (336 - 90) from xOffset, moving the caller's
        /// offset by 2 × spacing above and 1 × spacing below unless that padding is turned off.
        /// </summary>
        private void DrawSeparatorLine(float xOffset, ref float yOffsetInGraph, SKCanvas canvas, float spacing, bool addTopPadding = true, bool addBottomPadding = true)
        {
            if (addTopPadding)
            {
                yOffsetInGraph += 2 * spacing;
            }

            canvas.DrawRect(new SKRect(xOffset, yOffsetInGraph, xOffset + PageWidth * 2 / 5 - 3 * _leftMargin, yOffsetInGraph + 2), GetPaint(_lightestGreyBrush));

            if (addBottomPadding)
            {
                yOffsetInGraph += 1 * spacing;
            }
        }

        /// <summary>
        /// Draws the insulin chart and a stats block for up to four medications: the name with a
        /// colour dot, the average units per dosing day and the dose count. Returns the left margin
        /// and yOffset + 270.1, or the origin point when insulin logging is disabled.
        /// </summary>
        private async Task<SKPoint> RenderInsulinSection(float xOffset, float yOffset, SKCanvas canvas, PatientReportData data, CultureInfo culture)
        {
            if (!IsInsulinLogEnabled)
            {
                return new SKPoint();
            }

            var primaryColorBrushFontBold15 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 15);
            var primaryColorBrushFontBold21 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 21);
            var primaryColorBrushFontRegular10 = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 15);

            primaryColorBrushFontBold21.TextAlign = SKTextAlign.Right;

            if (data.InsulinDoseData.Count > 0)
            {
                // Adds space above the section header equal to twice the height of the first
                // medication's name.
                yOffset += GetTextBounds(data.InsulinDoseData[0].Medication?.TranslateName(), primaryColorBrushFontBold15).Height * 2;
            }

            GraphHeader(ref yOffset, canvas, AppResources.LogDataInsulin.ToUpper(culture));

            var graph = new InsulinChart();
            var bgChartImage = await graph.GetImage(_sl, DataVisModel.SelectedDateRange, new List<object>(DataVisModel.InsulinHistory));

            DrawGraph(canvas, bgChartImage, xOffset, yOffset);

            // Draw X-axis text
            DrawXAxisText(canvas, xOffset, yOffset);

            DrawVerticalText(canvas, AppResources.LogDataInsulinUnit, xOffset, yOffset);

            string decimalFormat = "F2";

            var iconRadius = 8f;
            var iconSpacerHeight = 10;
            var startingYOffset = yOffset;

            int i = 0;
            // Each medication moves the cursor 70 through its rows; between medications there are
            // 20 more plus the separator's 30.
            foreach (InsulinDoseData insulinData in data.InsulinDoseData)
            {
                if (i >= 4)
                {
                    break;
                }
                xOffset = GraphWidth;
                var color = InsulinChart.GetColor(insulinData.MedicationId).ToSKColor();

                xOffset += 9 * iconRadius;
                canvas.DrawCircle(new SKPoint(xOffset - 2 * iconSpacerHeight, startingYOffset + iconSpacerHeight + _fontBold15Height / 2), iconRadius, GetPaint(color));
                canvas.DrawText(insulinData.Medication?.TranslateName(), new SKPoint(xOffset, startingYOffset - iconRadius / 1.5f + 1.5f * iconSpacerHeight + _fontBold15Height), primaryColorBrushFontBold15);
                startingYOffset += 3.5f * iconSpacerHeight;

                canvas.DrawText(AppResources.AverageUnitsText, new SKPoint(xOffset, startingYOffset + _fontRegular17Height), primaryColorBrushFontRegular10);
                // Average per dosing day with two decimals: 45 units over 3 days prints 15.00,
                // using the culture's decimal separator.
                canvas.DrawText((insulinData.TotalDoseAmount / insulinData.NbrOfDaysDoseGiven).ToString(decimalFormat, culture), new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), primaryColorBrushFontBold21);
                startingYOffset += 3.5f * iconSpacerHeight;

                canvas.DrawText(AppResources.PDRNumInsulinDosesLabel, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), primaryColorBrushFontRegular10);
                canvas.DrawText(insulinData.TotalDoses.ToString(culture), new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), primaryColorBrushFontBold21);

                i++;
                if (i < data.InsulinDoseData.Count)
                {
                    startingYOffset += 2 * iconSpacerHeight;

                    DrawSeparatorLine(xOffset, ref startingYOffset, canvas, iconSpacerHeight);
                }
            }

            xOffset = _leftMargin;
            yOffset = yOffset + (PageHeight / 4.75f) + 20;

            return new SKPoint(xOffset, yOffset);
        }

        /// <summary>
        /// Writes a y-axis label rotated 270 degrees about its anchor at yOffset + 125.05. The
        /// rotation is undone around the same pivot; without that, every later drawing on the
        /// canvas would stay rotated.
        /// </summary>
        private void DrawVerticalText(SKCanvas canvas, string text, float xOffset, float yOffset)
        {
            var primaryColorBrushFontNormal = GetPaint(((Color)Application.Current.Resources["Primary2Color"]).ToSKColor(), SKFontStyle.Normal, 12);
            primaryColorBrushFontNormal.Style = SKPaintStyle.StrokeAndFill;

            var testDegrees = 270;
            var size = GetTextBounds(text, primaryColorBrushFontNormal);
            canvas.RotateDegrees(testDegrees, xOffset + 20 - size.Height, yOffset + (PageHeight / (9.5f)));
            canvas.DrawText(text, xOffset + 20 - size.Height, yOffset + (PageHeight / (9.5f)), primaryColorBrushFontNormal);
            canvas.RotateDegrees(-testDegrees, xOffset + 20 - size.Height, yOffset + (PageHeight / (9.5f)));
        }

        /// <summary>
        /// Picks the x-axis caption from the length of the selected range: over 8 days is weekly,
        /// over 3 and under 8 is daily, and anything else is hourly; e.g. 30 days gives weekly, 7
        /// daily and 1 hourly.
        /// </summary>
        private void DrawXAxisText(SKCanvas canvas, float xOffset, float yOffset)
        {
            var primaryColorBrushFontNormal = GetPaint(((Color)Application.Current.Resources["Primary2Color"]).ToSKColor(), SKFontStyle.Normal, 12);
            primaryColorBrushFontNormal.Style = SKPaintStyle.StrokeAndFill;

            var xAxisString = string.Empty;
            double totalDaysInRange = (DataVisModel.SelectedDateRange.EndDateTime.DateTime - DataVisModel.SelectedDateRange.StartDateTime.DateTime).TotalDays;
            if (totalDaysInRange > 8)
            {
                xAxisString = AppResources.GraphWeeklyText;
            }
            else if (totalDaysInRange < 8 && totalDaysInRange > 3)
            {
                xAxisString = AppResources.GraphDailyText;
            }
            else
            {
                xAxisString = AppResources.GraphHourlyText;
            }

            canvas.DrawText(xAxisString, new SKPoint(xOffset + PageWidth / 4, yOffset + (PageHeight / (4.75f))), primaryColorBrushFontNormal);
        }

        /// <summary>
        /// Draws the steps chart with a stats block of average steps and active days. Returns the
        /// origin point when steps are unavailable, and otherwise the stats x and yOffset + 260.1.
        /// </summary>
        private async Task<SKPoint> RenderStepsSection(float xOffset, float yOffset, SKCanvas canvas, CultureInfo culture)
        {
            if (!IsStepsAvailable)
            {
                return new SKPoint();
            }

            var darkGreyBrushFontBold15 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 15);
            var darkGreyBrushFontBold21 = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 21);
            var darkGreyBrushFontRegular15 = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 15);

            var activityColor = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = ((Color)Application.Current.Resources["ActivityGraphColor"]).ToSKColor()
            };

            darkGreyBrushFontBold21.TextAlign = SKTextAlign.Right;

            // Move the offset lower to account for bold flag thingy
            yOffset += GetTextBounds(AppResources.DataVisActivityHeader, darkGreyBrushFontBold15).Height * 2;

            GraphHeader(ref yOffset, canvas, AppResources.Steps.ToUpper(culture));

            var graph = new ActivityChart();
            var bgChartImage = await graph.GetImage(_sl, DataVisModel.SelectedDateRange, new List<object>(DataVisModel.BloodGlucoseHistory));

            DrawGraph(canvas, bgChartImage, xOffset, yOffset);

            // Draw X-axis text
            DrawXAxisText(canvas, xOffset, yOffset);

            DrawVerticalText(canvas, AppResources.DataVisActivityUnits, xOffset, yOffset);

            var iconRadius = 8f;
            var iconSpacerHeight = 10;
            var startingYOffset = yOffset;

            // Stats
            xOffset = GraphWidth;
            xOffset += 9 * iconRadius;

            canvas.DrawCircle(new SKPoint(xOffset - 2 * iconSpacerHeight, startingYOffset + iconSpacerHeight + _fontBold15Height / 2), iconRadius, activityColor);
            canvas.DrawText(AppResources.DataVisActivityHeader, new SKPoint(xOffset, startingYOffset - iconRadius / 1.5f + 1.5f * iconSpacerHeight + _fontBold15Height), darkGreyBrushFontBold15);
            startingYOffset += 3.5f * iconSpacerHeight;

            canvas.DrawText(AppResources.AverageStepsText, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), darkGreyBrushFontRegular15);
            // N0 rounds and groups digits: 8234.6 prints as 8,235 in en-US.
            canvas.DrawText(DataVisModel.StepCountData.TotalStepsAvg.ToString("N0", culture), new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), darkGreyBrushFontBold21);
            startingYOffset += 3.5f * iconSpacerHeight;

            canvas.DrawText(AppResources.DataVisActiveDays, new SKPoint(xOffset, startingYOffset + _fontRegular15Height), darkGreyBrushFontRegular15);
            canvas.DrawText(DataVisModel.StepCountData.ActiveDays.ToString(culture), new SKPoint(PageWidth - 2.5f * _rightMargin, startingYOffset + _fontRegular15Height), darkGreyBrushFontBold21);

            yOffset = yOffset + (PageHeight / (4.75f)) + 10;

            return new SKPoint(xOffset, yOffset);
        }

        /// <summary>
        /// Draws a section title at the left margin and a full-width rule 2 high, 8 below it,
        /// moving the caller's offset 18 down in total.
        /// </summary>
        private void GraphHeader(ref float yOffset, SKCanvas canvas, string title)
        {
            var brush = GetPaint(_primaryColorBrush, SKFontStyle.Bold, 21);

            var xOffset = _leftMargin;

            canvas.DrawText(title, new SKPoint(xOffset, yOffset), brush);

            yOffset += _standardSpacer;
            canvas.DrawRect(xOffset, yOffset, PageWidth - _leftMargin - _rightMargin, 2, GetPaint(_lightestGreyBrush));

            yOffset += 10;
        }

        /// <summary>
        /// Every page footer gets the disclaimer; the logo is left out when CountryRegion equals
        /// AppResources.CountrySelectionIN.
        /// </summary>
        protected void AddFooter(SKCanvas canvas)
        {
            AddReportDisclaimer(canvas);
            if (CountryRegion.Equals(AppResources.CountrySelectionIN))
            {
                return;
            }
            AddLogo(canvas);
        }

        /// <summary>
        /// Draws the logo at 20% size just above the disclaimer. Its bottom edge is at PageHeight -
        /// disclaimerHeight - 0.2 × logo height + 4, which leaves a small gap above the disclaimer
        /// text.
        /// </summary>
        public void AddLogo(SKCanvas canvas)
        {
            var scale = 0.2f;
            SKBitmap logo = GetImage("Pelnoro.Resources.ixvinor_logo.png");
            var xOffset = _leftMargin;
            var yOffset = PageHeight - (DisclaimerHeight() - 0) - (logo.Height * scale);

            canvas.DrawBitmap(logo, new SKRect(xOffset, yOffset - (logo.Height * scale), xOffset + (logo.Width * scale) + 4, yOffset + 4), null);
        }

        /// <summary>
        /// Draws the wrapped disclaimer starting DisclaimerHeight above the page bottom, with lines
        /// spaced by the height of a single line.
        /// </summary>
        public void AddReportDisclaimer(SKCanvas canvas)
        {
            var xOffset = _leftMargin;
            var disclaimerHeight = DisclaimerHeight();
            var yOffset = PageHeight - disclaimerHeight;

            var disclaimerFont = GetPaint(_primaryColorBrush, SKFontStyle.Normal, 11);
            if (_multiLineDisclaimerText == null)
            {
                // Uses the same width as DisclaimerHeight, so the drawn lines match the height
                // reserved for them.
                SplitDisclaimerText(disclaimerFont, PageWidth - _leftMargin - _rightMargin, AppResources.PdrReportDisclaimer);
            }
            DrawTextArea(canvas, disclaimerFont,
                         xOffset, yOffset, PageWidth - _leftMargin - _rightMargin, GetTextBounds(AppResources.PdrReportDisclaimer, disclaimerFont).Height, AppResources.PdrReportDisclaimer, 0, _multiLineDisclaimerText);
        }

        /// <summary>
        /// Draws text line by line from y, stepping lineHeight + lineSpacing each time. The text is
        /// split on newlines and each piece is word-wrapped to maxWidth, unless multiLineText is
        /// given; then those prepared lines are used for every piece instead.
        /// </summary>
        private void DrawTextArea(SKCanvas canvas, SKPaint paint, float x, float y, float maxWidth, float lineHeight, string text, float lineSpacing = 0, string[] multiLineText = null)
        {
            var spaceWidth = paint.MeasureText(" ");
            var splitLines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            splitLines = splitLines.SelectMany(l => multiLineText ?? SplitLine(paint, maxWidth, l, spaceWidth)).ToArray();
            for (var i = 0; i < splitLines.Length; i++)
            {
                var item = splitLines[i];
                canvas.DrawText(item, x, y, paint);
                y += lineHeight + lineSpacing;
            }
        }

        /// <summary>
        /// Cuts a string into fixed-size chunks, with a shorter last chunk: length 12 with size 5
        /// gives 5, 5 and 2 characters, and an empty string gives no chunks.
        /// </summary>
        private IEnumerable<string> Split(string str, int chunkSize)
        {
            var numberOfLines = (int)Math.Ceiling((double)str.Length / chunkSize);
            return Enumerable.Range(0, numberOfLines)
                .Select(i => str.Substring(i * chunkSize, Math.Min(str.Length - i * chunkSize, chunkSize)));
        }

        /// <summary>
        /// Stores the wrapped disclaimer lines in _multiLineDisclaimerText so later pages can reuse
        /// them.
        /// </summary>
        private void SplitDisclaimerText(SKPaint paint, float maxWidth, string text)
        {
            var spaceWidth = paint.MeasureText(" ");
            _multiLineDisclaimerText = SplitLine(paint, maxWidth, text, spaceWidth);
        }

        /// <summary>
        /// Greedy word wrap. A word joins the current line while the line's width plus the word,
        /// without its trailing space, fits maxWidth; otherwise the line is closed and the word
        /// starts a new one. Each word is stored with a trailing space, and the width counts that
        /// space. The last line is always added.
        /// </summary>
        private string[] SplitLine(SKPaint paint, float maxWidth, string text, float spaceWidth)
        {
            var lines = new List<string>();
            var builder = new StringBuilder();
            var width = 0f;

            //Split text into words according to culture.
            string[] words = null;

            // Japanese text has no spaces to split on, so it is cut into 5-character chunks that
            // act as words.
            if (_cultureInfo.Name.Contains("JP") || _cultureInfo.Name.Contains("ja"))
            {
                int numberOfChar = 5;
                words = Split(text, numberOfChar).ToArray();
                // A chunk containing Latin letters is joined with the next chunk, which becomes empty.
                for (int i = 0; i < words.Count(); i++)
                {
                    var pattern = words[i];
                    if (string.IsNullOrEmpty(pattern))
                    {
                        continue;
                    }
                    // Example: chunks "abcde" and "fghij" become "abcdefghij" and "". The empty
                    // chunk is skipped on the next pass, so a merge joins at most two chunks.
                    if (pattern.Any(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) && i < words.Count() - 1)
                    {
                        words[i] = words[i] + words[i + 1];
                        words[i + 1] = string.Empty;
                    }
                }
            }
            else
            {
                words = text.Split(new[] { " " }, StringSplitOptions.None);
            }
            foreach (var word in words)
            {
                var wordWidth = paint.MeasureText(word);
                var advanceWidth = wordWidth + spaceWidth;
                var wordWithSpace = word + " ";

                if (width + wordWidth > maxWidth)
                {
                    lines.Add(builder.ToString());
                    builder = new StringBuilder(wordWithSpace);
                    width = advanceWidth;
                }
                else
                {
                    builder.Append(wordWithSpace);
                    width += advanceWidth;
                }
            }

            lines.Add(builder.ToString());
            return lines.ToArray();
        }

        /// <summary>
        /// Height reserved for the disclaimer: the wrapped line count times the single-line height,
        /// measured at the same width and size as AddReportDisclaimer so the text fits the space.
        /// </summary>
        private float DisclaimerHeight()
        {
            // We upper estimate the height in 0, as this
            // might be recalculated when we put down to
            // textblocks anyway
            //
            SKPaint disclaimerFont = GetPaint(_darkerGreyBrush, SKFontStyle.Normal, 11);
            return (GetLineCount(AppResources.PdrReportDisclaimer, PageWidth - _leftMargin - _rightMargin, disclaimerFont) * GetTextBounds(AppResources.PdrReportDisclaimer, disclaimerFont).Height);

        }
        /// <summary>
        /// Counts wrapped lines the same way DrawTextArea wraps them, splitting on newlines first.
        /// </summary>
        private int GetLineCount(string text, float maxWidth, SKPaint paint)
        {
            var spaceWidth = paint.MeasureText(" ");
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.None).SelectMany(l => SplitLine(paint, maxWidth, l, spaceWidth)).ToArray().Count();
        }

        /// <summary>
        /// Draws a grey frame 2 wider on each side, then the chart image over it; the image spans x
        /// + 20 to x + 444, and yOffset to yOffset + 230.1.
        /// </summary>
        private void DrawGraph(SKCanvas canvas, SKImage image, float xOffset, float yOffset)
        {
            float boxBorder = 2f;
            canvas.DrawRect(new SKRect(xOffset + 20 - boxBorder, yOffset - boxBorder, xOffset + PageWidth * 0.6f - 60 + boxBorder, yOffset - 20 + boxBorder + (PageHeight / (4.75f))), GetPaint(_lightestGreyBrush));
            canvas.DrawImage(image, new SKRect(xOffset + 20, yOffset, xOffset + PageWidth * 0.6f - 60, yOffset - 20 + (PageHeight / (4.75f))));
        }
        /// <summary>
        /// Missing step data, or an average of zero or less, counts as empty.
        /// </summary>
        protected bool IsActivityDataEmpty()
        {
            return this.DataVisModel.StepCountData == null || !(this.DataVisModel.StepCountData.TotalStepsAvg > 0);
        }
        protected bool IsInsulinDataEmpty()
        {
            return this.DataVisModel.InsulinDoseLogData == null || this.DataVisModel.InsulinDoseLogData.Count == 0;
        }

        /// <summary>
        /// Unlike the other checks, this one also handles a missing DataVisModel; an average of
        /// exactly zero counts as empty.
        /// </summary>
        protected bool IsBGDataEmpty()
        {
            return this.DataVisModel == null
                    || this.DataVisModel.BloodGlucoseLogData == null
                    || this.DataVisModel.BloodGlucoseLogData.Average == null
                    || this.DataVisModel.BloodGlucoseLogData.Average.Value == 0;
        }
    }
}
