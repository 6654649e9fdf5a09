/*
 * Runs the pairing screen for a blood glucose meter. The screen's TutorialState is moved forward
 * by the Next command and also by status events from IDevicesAndAppsService. The Device comes from
 * a ThirdPartyDeviceApp message, and the service is asked for its status when that message arrives
 * and when the page appears. In the Pair, EnterPairingCode, Failed or Searching states, Next calls
 * DoConnectWithRetry. That method wraps the attempt in BluetoothProcessingMessage sends, shows a
 * retry dialog on failure and calls itself again when the user picks Retry. Exit reports a
 * DeviceServiceResult on the queue and goes back unless the page has already disappeared.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class ConnectBGDeviceViewModel : BaseBDViewModel
    {
        private readonly IDevicesAndAppsService _thirdpartyDeviceAppsService;
        /// <summary>
        /// Holds the latest status from OnStatusUpdate. It is set to PairingFailed after a failed
        /// connection that is not retried.
        /// </summary>
        private ThirdPartyDeviceAppStatusUI _thirdPartyDeviceServiceState;
        /// <summary>
        /// True from OnPageDisappearing until the next OnPageAppearing. While true, error dialogs
        /// and navigation back are suppressed.
        /// </summary>
        private bool _hasDisappeared;
        /// <summary>
        /// Cleared at the start of every connection attempt and set just before an alert is shown.
        /// Once set, later dialogs in the same attempt are skipped.
        /// </summary>
        private bool _isErrorShown;
        /// <summary>
        /// True while DoConnectWithRetry runs. While it is true, Exit leaves TutorialState alone.
        /// </summary>
        private bool _isDeviceConnectionInProcess;

        private ConnectBGTutorialState tutorialState;

        public ThirdPartyDeviceApp Device { get; set; }

        public ExclusiveAsyncCommand CommandNext { get; private set; }

        public string Title { get; set; }


        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public ConnectBGTutorialState TutorialState
        {
            get
            {
                return tutorialState;
            }
            set
            {
                tutorialState = value;
                RaisePropertyChanged(nameof(TutorialState));
            }
        }

        /// <summary>
        /// Subscribes to status events and registers for device messages. The back command exits
        /// with connected left false.
        /// </summary>
        public ConnectBGDeviceViewModel(IDevicesAndAppsService devicesAndAppsService)
        {
            _thirdpartyDeviceAppsService = devicesAndAppsService;
            _thirdpartyDeviceAppsService.OnStatusUpdate += OnStatusUpdate;

            Title = AppResources.ConnectBGDevicePageTitle;
            CommandNext = new ExclusiveAsyncCommand(OnNextButton);
            GoBackCommand = new ExclusiveRelayCommand(delegate
            {
                Exit();
            });

            messageQueue?.Register<ThirdPartyDeviceApp>(this, OnDeviceMessage);
        }

        public override void OnPageAppearing()
        {
            _hasDisappeared = false;
            base.OnPageAppearing();
            // Removing before adding keeps exactly one subscription. After the constructor the
            // count is one, and appearing keeps it at one. Disappearing drops it to zero, and
            // appearing again brings it back to one.
            _thirdpartyDeviceAppsService.OnStatusUpdate -= OnStatusUpdate;
            _thirdpartyDeviceAppsService.OnStatusUpdate += OnStatusUpdate;
            // The status value returned here is ignored. Only the events raised through
            // OnStatusUpdate change TutorialState.
            _thirdpartyDeviceAppsService.UpdateStatus(Device);
            analyticsService.TrackEventInBackground("Devices and Apps - Connect Device (BG)");
        }

        /// <summary>
        /// Maps service statuses onto tutorial screens. Any status not listed, such as Default, is
        /// still stored in the field but leaves TutorialState unchanged.
        /// </summary>
        private void OnStatusUpdate(ThirdPartyDeviceAppStatusUI state)
        {
            _thirdPartyDeviceServiceState = state;
            switch (state)
            {
                case ThirdPartyDeviceAppStatusUI.BluetoothOFF:
                    {
                        TutorialState = ConnectBGTutorialState.BluetoothOffView;
                    }
                    break;
                case ThirdPartyDeviceAppStatusUI.Processing:
                    {
                        TutorialState = ConnectBGTutorialState.Searching;
                    }
                    break;
                case ThirdPartyDeviceAppStatusUI.Pairing:
                    {
                        TutorialState = ConnectBGTutorialState.EnterPairingCode;
                    }
                    break;
                case ThirdPartyDeviceAppStatusUI.PairingFailed:
                    {
                        TutorialState = ConnectBGTutorialState.Failed;
                    }
                    break;
                case ThirdPartyDeviceAppStatusUI.Connected:
                    {
                        TutorialState = ConnectBGTutorialState.Success;
                    }
                    break;
            }
        }

        /// <summary>
        /// Status events are subscribed again on appearing, but message-queue registration is not.
        /// </summary>
        public override void OnPageDisappearing()
        {
            _hasDisappeared = true;
            base.OnPageDisappearing();
            _thirdpartyDeviceAppsService.OnStatusUpdate -= OnStatusUpdate;
            // The next connect page's view model takes the next device sent.
            messageQueue?.Unregister<ThirdPartyDeviceApp>(this);
        }

        /// <summary>
        /// Replaces the current Device with the incoming one and refreshes its status.
        /// </summary>
        private void OnDeviceMessage(ThirdPartyDeviceApp msg)
        {
            Device = msg;
            _thirdpartyDeviceAppsService.UpdateStatus(Device);
        }

        /// <summary>
        /// Uses the status that UpdateStatus returns. For example, Processing or Connected moves
        /// the tutorial to OK. Default or BluetoothOFF leaves the state as it is, so Next runs this
        /// check again.
        /// </summary>
        private void CheckBLEStatusAndBeginTutorial()
        {
            var status = _thirdpartyDeviceAppsService.UpdateStatus(Device);
            if (status != ThirdPartyDeviceAppStatusUI.Default &&
                status != ThirdPartyDeviceAppStatusUI.BluetoothOFF)
            {
                TutorialState = ConnectBGTutorialState.OK;
            }
        }

        /// <summary>
        /// Steps through Intial, then OK after the Bluetooth check, then Setting, then Pair, and
        /// then connects. Success exits with connected set to true. Failed, Searching and any other
        /// state not listed fall to default and connect. The parameter is ignored.
        /// </summary>
        private async Task OnNextButton(object dummyParam)
        {
            switch (TutorialState)
            {
                case ConnectBGTutorialState.Intial:
                    analyticsService.TrackEventInBackground("Caldara - Start Pairing Clicked");
                    CheckBLEStatusAndBeginTutorial();
                    break;
                case ConnectBGTutorialState.BluetoothOffView:
                    CheckBLEStatusAndBeginTutorial();
                    break;
                case ConnectBGTutorialState.OK:
                    TutorialState = ConnectBGTutorialState.Setting;
                    break;
                case ConnectBGTutorialState.Setting:
                    TutorialState = ConnectBGTutorialState.Pair;
                    break;
                case ConnectBGTutorialState.Pair:
                case ConnectBGTutorialState.EnterPairingCode:
                    await Connect();
                    break;
                case ConnectBGTutorialState.Success:
                    Exit(true);
                    break;
                default:
                    await Connect();
                    break;
            }
        }

        /// <summary>
        /// Leaves the page only on success. On failure the user stays here with the state
        /// DoConnectWithRetry left.
        /// </summary>
        private async Task Connect()
        {
            var connected = await DoConnectWithRetry();

            if (connected)
            {
                Exit(connected);
            }
        }

        /// <summary>
        /// Returns true only when the service reports Success. Each call, including each retry,
        /// starts with a processing-on message.
        /// </summary>
        private async Task<bool> DoConnectWithRetry()
        {
            _isErrorShown = false;
            _isDeviceConnectionInProcess = true;
            messageQueue.Send(new BluetoothProcessingMessage()
            {
                IsProcessing = _isDeviceConnectionInProcess,
                DeviceName = Device?.Name

            });
            // Starts as UnknownError, so if Connect throws, the result still counts as a failure
            // below.
            DevicePairingResult pairingResult = new DevicePairingResult(DevicePairingResult.StatusCode.UnknownError);
            // Holds true when the user chose Retry, false when the user declined or the dialog
            // failed, and null when the dialog was skipped.
            bool? shouldRetry = false;
            try
            {

                pairingResult = await _thirdpartyDeviceAppsService.Connect(Device);

            }
            catch(CaldaraException exception)
            {
                // Tags the exception with the device name, or "null", before logging it.
                exception.Data.Add("device", Device?.Name ?? "null");
                LogError($"{exception.Error.ToString()} CaldaraException during pairing",exception);
                // No dialog is shown once the page is gone, so shouldRetry stays false.
                if (!_hasDisappeared)
                {
                    switch (exception.Error)
                    {
                        case CaldaraException.ErrorType.LicenseValidation:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingFailedAccuCheckLicense);
                            break;

                        case CaldaraException.ErrorType.DeviceNotFound:
                            // The early return resets _isDeviceConnectionInProcess and sends the
                            // message that ends processing first.
                            _isDeviceConnectionInProcess = false;
                            messageQueue.Send(new BluetoothProcessingMessage()
                            {
                                IsProcessing = _isDeviceConnectionInProcess,
                                DeviceName = Device?.Name
                            });
                            return false;
                        case CaldaraException.ErrorType.Unknown:
                        default:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingFailedUnknown);
                            break;
                    }
                }
                
            }
            catch (Exception exception)
            {
                exception.Data.Add("device", Device?.Name ?? "null");
                LogError("Exception trying to connect to caldara device", exception);
                if (!_hasDisappeared)
                {
                    shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingFailedUnknown);
                }
                
            }

            // An exception that already showed a dialog leaves _isErrorShown set. In that case the
            // dialogs below are skipped and the earlier choice in shouldRetry is kept.
            if (!_hasDisappeared  && pairingResult.Status != DevicePairingResult.StatusCode.Success)
            {
                // Picks the message from the pairing status. Timeout is the only status with its
                // own title.
                if (!_isErrorShown)
                {
                    switch (pairingResult.Status)
                    {
                        case DevicePairingResult.StatusCode.CommunicationError:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingCommunicationErrorAccuChek);
                            break;
                        case DevicePairingResult.StatusCode.PinFailure:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingFailedPin);
                            break;
                        case DevicePairingResult.StatusCode.FailedToStart:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingFailedCantStart);
                            break;
                        case DevicePairingResult.StatusCode.Timeout:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingTimeout, AppResources.BluetoothPairingTimeoutTitle);
                            break;
                        case DevicePairingResult.StatusCode.UnknownError:
                        default:
                            shouldRetry = await ShowBasicErrorRetryDialog(AppResources.BluetoothPairingFailedUnknown);
                            break;
                    }
                }

                // A retry returns the nested call's result directly. Only the innermost call
                // therefore runs the closing steps below: the processing-off message and the state
                // reset.
                if (shouldRetry == true)
                {
                    return await DoConnectWithRetry();
                }
                else if (shouldRetry == false || !_isErrorShown)
                {
                    // Marks the failure before the reset below.
                    TutorialState = ConnectBGTutorialState.Failed;
                    _thirdPartyDeviceServiceState = ThirdPartyDeviceAppStatusUI.PairingFailed;
                }
            }

            // Sent for success and for any failure that is not retried, so the processing
            // indicator always ends.
            _isDeviceConnectionInProcess = false;
            messageQueue.Send(new BluetoothProcessingMessage()
            {
                IsProcessing = _isDeviceConnectionInProcess,
                DeviceName = Device?.Name
            });
            // Every outcome that reaches this point leaves the tutorial at Intial, even right
            // after Failed was set above. The next Next therefore starts again from the Bluetooth
            // check.
            TutorialState = ConnectBGTutorialState.Intial;

            // Success is judged only by the service's status. An exception always yields false,
            // because the initial UnknownError result is kept.
            return pairingResult?.Status == DevicePairingResult.StatusCode.Success;
        }

        /// <summary>
        /// Returns null without showing anything when the page has gone or a dialog was already
        /// shown in this attempt. Confirm returns true. Cancel, a null alert result or an exception
        /// returns false.
        /// </summary>
        private async Task<bool?> ShowBasicErrorRetryDialog(string message, string title = null)
        {
            if (_hasDisappeared || _isErrorShown)
            {
                return null;
            }

            try
            {
                var alertData = new AlertEventArgs()
                {
                    Title = title ?? AppResources.BluetoothPairingFailedTitle,
                    Message = message,
                    AlertType = AlertEventType.Other,
                    Buttons = new System.Collections.Generic.List<AlertButtonConfig>()
                    {
                        new AlertButtonConfig(AlertButtonType.Confirm,AppResources.RetryButtonLabel),
                        new AlertButtonConfig(AlertButtonType.Cancel,AppResources.CancelLbl),
                    }
                };
                // Set before awaiting the alert, so the dialog still counts as shown if AlertAsync
                // throws.
                _isErrorShown = true;
                var result = await notificationService.AlertAsync(alertData);
                if (result?.ButtonType == AlertButtonType.Confirm)
                {
                    return true;
                }
            }
            catch (Exception exp)
            {
                LogError("Error showing BGM pairing error dialog", exp);
            }

            return false;
        }

        /// <summary>
        /// Always sends the result message, even after the page has disappeared. No caller here
        /// passes goHome. If Back is pressed during a connection, TutorialState is left for
        /// DoConnectWithRetry to reset.
        /// </summary>
        protected void Exit(bool connected = false, bool goHome = false)
        {
            var result = new ViewModelResultMessage<ConnectBGDeviceViewModel, DeviceServiceResult>(new DeviceServiceResult
            {
                IsSuccess = connected,
                NavigateHomeRequested = goHome
            });
            messageQueue?.Send(result);
            if (!_hasDisappeared)
            {
                navigationService.GoBack();
            }

            if (!_isDeviceConnectionInProcess)
            {
                TutorialState = ConnectBGTutorialState.Intial;
            }
        }
    }
}
