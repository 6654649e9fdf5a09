/*
 * Handles the result of a code scan. Each result is reported to analytics, empty results are
 * rejected with an alert, and valid values are passed to the injected QR code handler. Parsing
 * failures, whether found here or thrown by the handler as QRParsingException, show an alert that
 * cannot be dismissed by tapping outside; its OK button clears IsShowingErrorMessage. Other errors
 * are only logged.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.QrCode;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class UpcScannerViewModel : BaseScannerViewModel
    {
        private IQRCodeHandler _qrCodeHandler;
        private INotificationService _notificationService;
        private bool _isShowingErrorMessage;

        public bool IsShowingErrorMessage
        {
            get => _isShowingErrorMessage;
            set
            {
                _isShowingErrorMessage = value;
                RaisePropertyChanged(nameof(IsShowingErrorMessage));
            }
        }

        public UpcScannerViewModel(IQRCodeHandler qrCodeHandler, INotificationService notificationService)
        {
            _qrCodeHandler = qrCodeHandler;
            _notificationService = notificationService;
        }

        public async Task RelayScanResults(ScannerEventArgs scannerEventArgs)
        {
            try
            {
                Dictionary<string, string> extras = new Dictionary<string, string>();
                // The event is sent before validation, so empty scans are also tracked, with a
                // null value when the args are missing.
                extras.Add("Scan Value", scannerEventArgs?.ScannedValue);
                analyticsService?.TrackEventInBackground("QR-UPC Code Scanned", extras);

                if (scannerEventArgs == null || string.IsNullOrEmpty(scannerEventArgs?.ScannedValue))
                {
                    HandleParsingError(AppResources.QRParsingErrorMessage);
                    return;
                }

                await _qrCodeHandler.HandleQRCodeAction(scannerEventArgs.ScannedValue);
            }
            catch (QRParsingException upcParsingException)
            {
                // Parser failures are logged as warnings and shown to the user with the
                // exception's own message.
                errorHandler.LogWarning(this, "Failure to parse QR code", upcParsingException);
                HandleParsingError(upcParsingException.Message);
            }
            catch (Exception e)
            {
                // Any other failure is only logged; no alert is shown.
                errorHandler.LogError(this, "Failure to handle scanned QR code", e);
            }
        }

        private void HandleParsingError(string message = null)
        {
            // Stays true until the OK button runs its callback, since tapping outside cannot
            // dismiss the alert.
            IsShowingErrorMessage = true;

            var alertArgs = new AlertEventArgs
            {
                AlertType = AlertEventType.Other,
                Title = AppResources.QRParsingErrorTitle,
                Message = message,
                TapOutsideToDismiss = false
            };

            alertArgs.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, AppResources.Ok, () => { IsShowingErrorMessage = false; }));
            _notificationService.AlertAsync(alertArgs);

            analyticsService?.TrackEventInBackground("QR-UPC Code Scan - Failed");
        }
    }
}
