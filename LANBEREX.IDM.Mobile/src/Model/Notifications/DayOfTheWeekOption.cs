/*
 * Holds one selectable weekday option: its display text, selection state, DayOfWeek value and
 * last-element flag.
 */
using System;

namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public class DayOfTheWeekOption
    {
        public string DayString { get; set; }

        public bool IsSelected { get; set; }

        public DayOfWeek DayValue { get; set; }

        public bool IsLastElement { get; set; }
    }
}
