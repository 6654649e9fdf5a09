/*
 * Carries the data for one alert event: title, message, alert type, an optional extra view object,
 * the button configurations and whether a tap outside the alert dismisses it.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public class AlertEventArgs : EventArgs
    {
        public AlertEventArgs()
        {
            // Starts with an empty button list so callers can add buttons without a null check;
            // the public setter can still replace it.
            Buttons = new List<AlertButtonConfig>();
        }

        public string Title
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public AlertEventType AlertType
        {
            get;
            set;
        }

        public object ExtraViewData
        {
            get;
            set;
        }

        public List<AlertButtonConfig> Buttons
        {
            get;
            set;
        }

        public bool TapOutsideToDismiss
        {
            get;
            set;
        }
    }
}
