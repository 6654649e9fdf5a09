using System;
using System.Collections.Generic;
using System.Globalization;
using LANBEREX.IDM.Mobile.Resources.Bundles;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    /// <summary>
    /// A span of time the data screens and reports show: today, the last 7 or 14 days, a calendar
    /// month, or a custom start and end.
    /// </summary>
    public class DateRange : IComparable<DateRange>
    {
        public enum DateRangeType
        {
            None,
            Today,
            Last7Days,
            Last14Days,
            Month,
            Custom,
            Custom24Hours,
            Custom24HoursPDR,
            Custom4WeeksPDR,
            CustomDateRangePDR,
            OneDayRange,
            Hourly,
            Daily,
            Weekly,
            Monthly,
            Quarter,
            Day,
            Week
        }

        public DateRangeType SpecialDateRange { get; set; }

        public DateTimeOffset StartDateTime { get; set; }

        public DateTimeOffset EndDateTime { get; set; }

        public DateTimeOffset Start => StartDateTime;

        public DateTimeOffset End => EndDateTime;

        public int Year => StartDateTime.Year;

        /// <summary>
        /// The calendar month of a Month range; a custom report range holds its span in months.
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Today and the last 7 or 14 days end with today; other types get their start and end
        /// set by the caller.
        /// </summary>
        public DateRange(DateRangeType type)
        {
            SpecialDateRange = type;
            var today = new DateTimeOffset(DateTimeOffset.Now.Date);
            var days = type == DateRangeType.Last7Days ? 7 : type == DateRangeType.Last14Days ? 14 : 1;
            StartDateTime = today.AddDays(1 - days);
            EndDateTime = today.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// The calendar month that holds date.
        /// </summary>
        public DateRange(DateTimeOffset date)
        {
            SpecialDateRange = DateRangeType.Month;
            StartDateTime = new DateTimeOffset(date.Year, date.Month, 1, 0, 0, 0, date.Offset);
            EndDateTime = StartDateTime.AddMonths(1).AddTicks(-1);
            Month = date.Month;
        }

        /// <summary>
        /// The text the date range picker shows.
        /// </summary>
        public string Label
        {
            get
            {
                switch (SpecialDateRange)
                {
                    case DateRangeType.Today:
                        return AppResources.DateRangeToday;
                    case DateRangeType.Last7Days:
                        return AppResources.DateRangeLast7Days;
                    case DateRangeType.Last14Days:
                        return AppResources.DateRangeLast14Days;
                    case DateRangeType.Month:
                        return StartDateTime.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
                    default:
                        return $"{StartDateTime.ToString("d", CultureInfo.CurrentCulture)} - {EndDateTime.ToString("d", CultureInfo.CurrentCulture)}";
                }
            }
        }

        /// <summary>
        /// Adds the range unless an equal one is already listed.
        /// </summary>
        public static void AddDateRangeToList(DateRange range, List<DateRange> list)
        {
            if (!list.Contains(range))
            {
                list.Add(range);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is DateRange other && other.SpecialDateRange == SpecialDateRange
                   && other.StartDateTime == StartDateTime && other.EndDateTime == EndDateTime;
        }

        public override int GetHashCode()
        {
            return StartDateTime.GetHashCode() ^ EndDateTime.GetHashCode();
        }

        /// <summary>
        /// Sorts the newest range first.
        /// </summary>
        public int CompareTo(DateRange other)
        {
            return other.StartDateTime.CompareTo(StartDateTime);
        }
    }
}
