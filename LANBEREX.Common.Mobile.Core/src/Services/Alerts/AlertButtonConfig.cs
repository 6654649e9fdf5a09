/*
 * Holds what one alert button shows and runs: its type, its text, an optional action and, through
 * the second constructor, an extra data object; every property stays settable after construction.
 */
using System;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public class AlertButtonConfig
    {
        /// <summary>
        /// ButtonData stays null with this overload.
        /// </summary>
        public AlertButtonConfig(AlertButtonType type, string text, Action action = null)
        {
            ButtonType = type;
            ButtonText = text;
            // When no action is passed, ButtonAction is null.
            ButtonAction = action;
        }

        /// <summary>
        /// Data travels with the button for the handler to read.
        /// </summary>
        public AlertButtonConfig(AlertButtonType type, string text, Action action, object data)
        {
            ButtonType = type;
            ButtonText = text;
            // Unlike the first constructor, action has no default here, so attaching data requires
            // passing an action, even null.
            ButtonAction = action; 
            ButtonData = data;
        }

        public AlertButtonType ButtonType
        {
            get;
            set;
        }

        public string ButtonText
        {
            get;
            set;
        }

        public Action ButtonAction
        {
            get;
            set;
        }

        public object ButtonData
        {
            get;
            set;
        }
    }
}
