/*
 * Forwards notifications, alerts, dismissal and authorization requests to the platform backend
 * given at construction. The string overloads build an AlertEventArgs and call the args-based
 * versions. AlertAsync turns a callback-based alert into an awaitable one: it wraps each button so
 * the first button invoked completes a TaskCompletionSource. That wrapper then runs the button's
 * own action, and the awaiting caller receives the chosen config.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public class NotificationService : INotificationService
    {
        private INotificationPlatform notifier;

        public NotificationService(INotificationPlatform notifier)
        {
            this.notifier = notifier;
        }

        public void Notify(NotificationEventArgs args, object viewContext = null)
        {
            this.notifier.Notify(args, viewContext);
        }

        public void Alert(AlertEventArgs args, object viewContext = null)
        {
            this.notifier.Alert(args, viewContext);
        }

        public void Alert(string title, string message, string confirmText, AlertEventType type = AlertEventType.Other, object extraViewData = null, object viewContext = null)
        {
            // The alert gets one Confirm button with no action, and nothing reports back which
            // button was pressed.
            AlertEventArgs alertEventArgs = new AlertEventArgs
            {
                Title = title,
                Message = message,
                AlertType = type,
                ExtraViewData = extraViewData,
                Buttons = new List<AlertButtonConfig>
                {
                    { new AlertButtonConfig(AlertButtonType.Confirm,confirmText, null) }
                }
            };
            Alert(alertEventArgs, viewContext);
        }

        public async Task<AlertButtonConfig> AlertAsync(AlertEventArgs args, object viewContext = null)
        {
            TaskCompletionSource<AlertButtonConfig> completionSource = new TaskCompletionSource<AlertButtonConfig>();

            // Works on a copy so the caller's args and their button actions stay untouched; only
            // the listed properties carry over.
            AlertEventArgs taskArgs = new AlertEventArgs
            {
                Title = args.Title,
                Message = args.Message,
                AlertType = args.AlertType,
                ExtraViewData = args.ExtraViewData,
                TapOutsideToDismiss = args.TapOutsideToDismiss,
                Buttons = new List<AlertButtonConfig>()
            };

            // A null Buttons list throws here, and with an empty list nothing can complete the
            // returned task.
            foreach (AlertButtonConfig config in args.Buttons)
            {

                // Each foreach iteration has its own config variable, so each wrapper captures its
                // own button. The result is the caller's original config, not this wrapper.
                var buttonConfig = new AlertButtonConfig(config.ButtonType, config.ButtonText, () =>
                {
                    // if SetResult fails, it means the task has already completed(and the user pressed the button previously before it completed).
                    // So we only callback if SetResult succeedes. Also note that on timeouts, android may call negative onDismiss
                    if (completionSource?.TrySetResult(config) == true)
                    {
                        config.ButtonAction?.Invoke();
                    }

                });
                taskArgs.Buttons.Add(buttonConfig);
            }
            Alert(taskArgs, viewContext);

            return await completionSource.Task;
        }

        /// <summary>
        /// Adds a Cancel button with null text and no action beside Confirm, so awaiting returns
        /// whichever of the two configs was invoked first.
        /// </summary>
        public async Task<AlertButtonConfig> AlertAsync(string title, string message, string confirmText, AlertEventType type = AlertEventType.Other, object extraViewData = null, object viewContext = null)
        {
            AlertEventArgs args = new AlertEventArgs
            {
                Title = title,
                Message = message,
                AlertType = type,
                ExtraViewData = extraViewData,
                Buttons = new List<AlertButtonConfig>
                {
                    { new AlertButtonConfig(AlertButtonType.Confirm, confirmText, null) },
                    { new AlertButtonConfig(AlertButtonType.Cancel,null,null) }
                }
            };
            return await AlertAsync(args, viewContext);
        }

        public void DismissSpringboardAlert()
        {
            this.notifier.DismissSpringboardAlert();
        }

        public void RequestAuthorization()
        {
            this.notifier.RequestAuthorization();
        }
    }
}
