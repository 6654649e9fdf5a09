/*
 * Holds one selectable DayTypes option with its display text, selection state and last-element
 * flag.
 */
using System;

namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public class DayTypeOption
    {
        public DayTypes Type { get; set; }

        public bool IsSelected { get; set; }

        public string TypeString { get; set; }

        public bool IsLastElement { get; set; }
    }
}
