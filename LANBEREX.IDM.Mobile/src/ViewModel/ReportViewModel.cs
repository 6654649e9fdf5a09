/*
 * Plain data holders for a patient report, covering insulin, insight choices, blood glucose,
 * logging history and medications. BgDataGrouping holds glucose readings for one time window,
 * split into high, normal and low lists. Its summary properties rebuild the combined list on every
 * read, so nothing is cached.
 */
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class PatientReportData
    {
        public string UserName;
        public DateRange DateRange;
        public List<InsulinDoseData> InsulinDoseData;
        public InsightData InsightData;
        public BloodGlucoseData BloodGlucoseData;
        public int BgAbove180;
        public IList<DailyInsulinLoggingSummary> InsulinHistoryData;
        public IList<DailyLoggingSummary> BGHistoryData;
        public List<IdmMedication> MedicationsData;
    }

    public class InsightData
    {
        // The maximum number of user-selected choices to display on the report (by most used)
        public int DisplayedCount;
        public string Id; // ID of insights page entry (question)
        public List<ChoiceData> ChoiceData = new List<ChoiceData>();
    }

    public class ChoiceData
    {
        public string Id; // ID of insights page entry (question)
        public string Name; // Name of insights page entry (question)
        public int SelectedCount; // Number of times checked
        public List<DateTimeOffset> Dates = new List<DateTimeOffset>();
    }

    public class BgDataGrouping
    {
        public DateTimeOffset StartDate;
        public TimeSpan Range;
        /// <summary>
        /// Builds a new list on each access by appending High, then Normal, then Low, so entries
        /// are ordered by group and not by time.
        /// </summary>
        public List<Tuple<DateTime, double>> All
        {
            get
            {
                var result = new List<Tuple<DateTime, double>>();
                result.AddRange(High);
                result.AddRange(Normal);
                result.AddRange(Low);
                return result;
            }
        }

        public List<Tuple<DateTime, double>> High = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> Normal = new List<Tuple<DateTime, double>>();
        public List<Tuple<DateTime, double>> Low = new List<Tuple<DateTime, double>>();

        /// <summary>
        /// Sums the second tuple item over All and divides by the count; for example, readings 100,
        /// 150 and 200 give 150. With no readings this divides 0.0 by 0 and returns NaN.
        /// </summary>
        public double Average { get { var list = All; double ttl = 0.0; foreach (var e in list) ttl += e.Item2; return ttl / list.Count; } }
        /// <summary>
        /// LINQ Max and Min throw InvalidOperationException on an empty sequence, so Highest and
        /// Lowest need at least one reading in one of the groups.
        /// </summary>
        public double Highest { get { return All.Max(x => x.Item2); } }
        public double Lowest { get { return All.Min(x => x.Item2); } }
    }
}
