/*
 * Records which rules a user met on one calendar day, and a lighter pair of day-and-outcome values
 * for display. Both types order by date alone, so in a sorted set a second entry with the same
 * date counts as a duplicate and is not added.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Content
{
    public class DailyStatus : IComparable<DailyStatus>
    {
        [JsonIgnore]
        private DateTime _date;

        [JsonProperty(PropertyName = "date")]
        public DateTime Date
        {
            get
            {
                // Kind is forced to Unspecified on both read and write, so the stored value is a
                // plain wall-clock date with no UTC or local meaning attached.
                return DateTime.SpecifyKind(_date, DateTimeKind.Unspecified);
            }
            set
            {
                _date = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
            }
        }

        [JsonProperty(PropertyName = "sccs")]
        public HashSet<String> satisfiedRules { get; set; } = new HashSet<string>();

        public DailyStatus()
        {
        }

        public DailyStatus(DateTime localDateTime)
        {
            Date = localDateTime;
        }

        public Boolean AddSatisfiedRule(String ruleId)
        {
            return satisfiedRules.Add(ruleId);
        }

        public Boolean RemoveSatisfiedRule(String ruleId)
        {
            return satisfiedRules.Remove(ruleId);
        }

        /// <summary>
        /// Needs an exact set match: expected {a,b} with satisfied {a,b,c} gives false, and so does
        /// satisfied {a}.
        /// </summary>
        public Boolean Success(HashSet<string> expectedRules)
        {
            return satisfiedRules.SetEquals(expectedRules);
        }

        public Int32 CompareTo(DailyStatus other)
        {
            if (this == other) return 0;
            if (other == null) return 1;
            return Date.CompareTo(other.Date);
        }
    }

    public class DailyStatusViewModel : IComparable<DailyStatusViewModel>
    {
        public Boolean Success { get; set; }
        public DateTime Date { get; set; }

        public DailyStatusViewModel(Boolean success, DateTime date)
            : base()
        {
            Success = success;
            Date = date;
        }

        public Int32 CompareTo(DailyStatusViewModel other)
        {
            if (this == other) return 0;
            if (other == null) return 1;
            return Date.CompareTo(other.Date);
        }
    }
}
