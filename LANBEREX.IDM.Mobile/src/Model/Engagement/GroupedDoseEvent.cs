using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    /// <summary>
    /// Represents a collection of dose events grouped by a timestamp
    /// </summary>
    public class GroupedDoseEvent : ObservableCollection<LogInfo>
    {
        /// <summary>
        /// The timestamp that groups each event together
        /// </summary>
        public string TimeStamp { get; private set; }

        /// <summary>
        /// Reference the collection of dose events
        /// </summary>
        public IEnumerable<LogInfo> Collection => Items;

        /// <summary>
        /// The header says "today" for the current local date and uses the long date format
        /// otherwise.
        /// </summary>
        public GroupedDoseEvent(DateTimeOffset timeStamp, IEnumerable<LogInfo> items)
        {
            // The month name and number formatting follow the current culture.
            var month = timeStamp.ToString("MMMM");
            var day = timeStamp.Day.ToString();
            var year = timeStamp.Year.ToString();

            // Compares with DateTime.Now.Date, so the timestamp's own calendar date is checked
            // against the device's local date.
            TimeStamp = timeStamp.Date == DateTime.Now.Date
                ? Resources.Bundles.AppResources.DateRangeToday
                : string.Format(Resources.Bundles.AppResources.LongDateFormat, month, day, year);

            // A null items gives an empty group that still has a header.
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                Items.Add(item);
            }
        }
    }
}
