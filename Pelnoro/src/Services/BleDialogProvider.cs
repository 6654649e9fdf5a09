/*
 * Presents Bluetooth, location and device-forgetting prompts to the user and reduces each user
 * response to a DialogProviderResult. Plain alerts go through DoAlert to the Notifier, and the
 * tapped button type is mapped by one ToDialogProviderResult overload. Modal prompts go through
 * NavigationService.NavigateToModalForResult, and the returned ModalResultMessage is mapped by the
 * other overload. Text for the location prompts comes from BundleResourceManager keys before being
 * handed to ShowDialog.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Logging;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using Lottie.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Resources;
using System;
using Xamarin.Essentials;
using LANBEREX.IDM.Mobile.Messages;
using static LANBEREX.IDM.Mobile.Messages.ModalResultMessage;

namespace Pelnoro.Services
{
    /// <summary>
    /// Gets NavigationService, Notifier and SystemInfoService from ServiceBase and keeps no state
    /// of its own, so each call stands alone.
    /// </summary>
    public class BleDialogProvider : ServiceBase, IBLEDialogProvider
    {
        /// <summary>
        /// Shows the bluetooth disabled.
        /// </summary>
        /// <returns>The bluetooth disabled.</returns>
        public async Task<DialogProviderResult> ShowBluetoothDisabled(string deviceName)
        {
            // Only iOS asks the user through a modal; the other platforms switch Bluetooth on
            // directly below.
            if (SystemInfoService.IsIOSDevice())
            {
                // A null deviceName leaves Messages null, so the modal gets no body text;
                // otherwise the translated request has the name filled in as its format argument.
                var message = deviceName is null ? null : new List<string>(){GetTranslation(@"BluetoothRequestMessage", deviceName)};
                var vmParameter = new OkCancelModalViewModal.OkCancelModalVmParameter()
                {
                    Messages = message
                };
                // Waits until the modal closes, and the modal's Positive, Negative or Neutral
                // status becomes Ok, Cancel or Error.
                var result = await NavigationService.NavigateToModalForResult<BTDisabledModalViewModel>(vmParameter);

                return ToDialogProviderResult(result);
            }

            // Off iOS no prompt is shown and the user never answers, so Ok is returned as soon as
            // EnableServices has been called.
            IoCRegistry.Locate<IBluetoothManager>(true).EnableServices();
            return DialogProviderResult.Ok;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>The dialog.</returns>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="positiveText">Positive text.</param>
        /// <param name="negativeText">Negative text.</param>
        /// <param name="neutralText">Neutral text.</param>
        public async Task<DialogProviderResult> ShowDialog(string title, string message, string positiveText, string negativeText = null, string neutralText = null)
        {
            // A null result from DoAlert, meaning no button type came back, maps to Error further
            // down.
            var result = await DoAlert(title, message, positiveText, negativeText, neutralText);

            return ToDialogProviderResult(result);
        }

        /// <summary>
        /// Shows the forget device.
        /// </summary>
        /// <returns>The forget device.</returns>
        /// <param name="title">Title.</param>
        /// <param name="messages">Messages.</param>
        /// <param name="enableCancel">If set to <c>true</c> enable cancel.</param>
        public async Task<DialogProviderResult> ShowForgetDevice(string title, List<string> messages, bool enableCancel)
        {
            // enableCancel is passed to the modal unchanged, so the modal itself decides whether
            // the user can back out.
            var viewmodel = new OkCancelModalViewModal.OkCancelModalVmParameter
            {
                Title = title,
                Messages = messages,
                EnableCancel = enableCancel
            };
            var result = await NavigationService.NavigateToModalForResult<ForgetModalViewModel>(viewmodel);

            return ToDialogProviderResult(result);
        }

        /// <summary>
        /// Shows the location disabled.
        /// </summary>
        /// <returns>The location disabled.</returns>
        public async Task<DialogProviderResult> ShowLocationDisabled()
        {
            string title = GetTranslation("LocationServiceDisabledTitle");
            string msg = GetTranslation("LocationServiceDisabledDetails");
            string positive = GetTranslation("SettingsBtn");
            string negative = GetTranslation("CancelLbl");

            // The null neutral text means the alert shows exactly two buttons, Settings as Confirm
            // and Cancel as Cancel, so these prompts resolve to Ok or Cancel when a button is
            // tapped.
            return await ShowDialog(title, msg, positive, negative, null);
        }

        /// <summary>
        /// Shows the location permission denied.
        /// </summary>
        /// <returns>The location permission denied.</returns>
        public async Task<DialogProviderResult> ShowLocationPermissionDenied()
        {
            string title = GetTranslation("LocationPermissionsDeniedTitle");
            string msg = GetTranslation("LocationPermissionsDeniedDetails");
            string positive = GetTranslation("SettingsBtn");
            string negative = GetTranslation("CancelLbl");

            return await ShowDialog(title, msg, positive, negative, null);
        }

        /// <summary>
        /// Shows the location permission justification.
        /// </summary>
        /// <returns>The location permission justification.</returns>
        public async Task<DialogProviderResult> ShowLocationPermissionJustification()
        {
            string title = GetTranslation("LocationPermissionsRequestTitle");
            string msg = GetTranslation("LocationPermissionsRequestDetails");
            string positive = GetTranslation("Ok");
            string negative = GetTranslation("CancelLbl");

            return await ShowDialog(title, msg, positive, negative, null);
        }

        /// <summary>
        /// Builds an alert whose first button is always Confirm. The second button is Cancel or
        /// Default, or there is none, and the method returns the type of the tapped button, or null
        /// when the notifier gives no result.
        /// </summary>
        private async Task<AlertButtonType?> DoAlert(string title, string message, string positiveText, string negativeText, string neutralText)
        {
            var alertMsg = new AlertEventArgs()
            {
                AlertType = AlertEventType.Other,
                Title = title,
                Message = message,
                Buttons = new List<AlertButtonConfig>()
                {
                    new AlertButtonConfig(AlertButtonType.Confirm, positiveText)
                }
            };

            // The negative and neutral buttons exclude each other: when both texts are given, only
            // Cancel is added and neutralText is ignored.
            if (negativeText != null)
            {
                alertMsg.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, negativeText));
            }
            else if (neutralText != null)
            {
                alertMsg.Buttons.Add(new AlertButtonConfig(AlertButtonType.Default, neutralText));
            }

            var alertResult = await Notifier.AlertAsync(alertMsg);

            return alertResult?.ButtonType;
        }

        private string GetTranslation(string key)
        {
            return BundleResourceManager.Translate(key);
        }

        private string GetTranslation(string key, params object[] vars)
        {
            return BundleResourceManager.Translate(key, vars);
        }

        /// <summary>
        /// Confirm gives Ok and Cancel gives Cancel. Default, which is the neutral button, and a
        /// null value both fall through to Error.
        /// </summary>
        private DialogProviderResult ToDialogProviderResult(AlertButtonType? buttonType)
        {
            if (buttonType.HasValue)
            {
                switch (buttonType.Value)
                {
                    case AlertButtonType.Confirm:
                        return DialogProviderResult.Ok;
                    case AlertButtonType.Cancel:
                        return DialogProviderResult.Cancel;
                }
            }

            return DialogProviderResult.Error;
        }

        private DialogProviderResult ToDialogProviderResult(ModalResultMessage vmresult)
        {
            // Here the fallback is Cancel, unlike the alert overload, so any status other than the
            // three listed counts as the user declining.
            switch (vmresult.Result)
            {
                case ModalResultStatus.Positive:
                    return DialogProviderResult.Ok;
                case ModalResultStatus.Negative:
                    return DialogProviderResult.Cancel;
                case ModalResultStatus.Neutral:
                    return DialogProviderResult.Error;
                default:
                    return DialogProviderResult.Cancel;
            }
        }
    }
}
