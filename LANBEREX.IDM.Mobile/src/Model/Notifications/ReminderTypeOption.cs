/*
 * Holds one selectable ReminderTypes option with its display text, selection state and
 * last-element flag.
 */
using System;

namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public class ReminderTypeOption
    {
        public ReminderTypes Type { get; set; }

        public bool IsSelected { get; set; }

        public string TypeString { get; set; }

        public bool IsLastElement { get; set; }
    }
}
