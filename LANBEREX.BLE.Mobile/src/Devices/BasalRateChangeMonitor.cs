/*
 * Watches the pump's status-changed indications and, when the active basal rate changes, asks the
 * status reader control point for the current rate and reports it through BasalRateChangeEvent.
 * RegisterMonitor subscribes and sets IsMonitorActive. OnStatusChangedEvent records the TBR flag
 * and calls OnActiveBasalRateStatusChanged, which writes the request. The reply comes back through
 * OnStatusReaderControlPoint to OnGetActiveBasalRateDelivery, which decodes the rate. Failures on
 * that path raise the same event with an Error state in place of a rate.
 */
using System;

using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class BasalRateChangeMonitor : IDDController, IBasalRateChangeMonitor
    {
        /// <summary>
        /// Byte offset in the response operand where the two-byte rate begins; bytes 0 and 1 are
        /// skipped.
        /// </summary>
        private const int _basalRateResponseIndex = 2;
        public event EventHandler<IDDEventArgsBase> BasalRateChangeEvent;
        public bool IsMonitorActive { get; protected set; }
        public bool IsTBRActive { get; protected set; }
       
        public BasalRateChangeMonitor(IBleUserPreferences userPref, IIDDControllerDocumentFactory controllerDocumentFactory, IIDDDeviceFactory deviceFactory, IIDDService iddDataService, IIDDControllerAction action, IActivityLogService activityLogService) : base(controllerDocumentFactory, deviceFactory, iddDataService, action, activityLogService)
        {
        }

        /// <summary>
        /// Subscribes only while paired and connected; otherwise nothing is hooked up,
        /// IsMonitorActive is left as it was and Disconnected is returned.
        /// </summary>
        public IDDControllerStatus RegisterMonitor()
        {
            BleLogger.Debug("BasalRateChangeMonitor RegisterMonitor");
            if (IsControllerPairedConnected)
            {
                _iddDeviceFactory.CreateStatusChanged().IDDStatusStateChangedEvent += OnStatusChangedEvent;
                _iddDeviceFactory.CreateStatusChanged().RegisterForIndications();
                IsMonitorActive = true;
                return IDDControllerStatus.Success;
            }
            return IDDControllerStatus.Disconnected;
        }

        /// <summary>
        /// Removes the status handler and clears IsMonitorActive; when not connected it changes
        /// neither and returns Disconnected.
        /// </summary>
        public IDDControllerStatus DeregisterMonitor()
        {
            BleLogger.Debug("BasalRateChangeMonitor DeregisterMonitor");
            if (IsControllerPairedConnected)
            {
                _iddDeviceFactory.CreateStatusChanged().IDDStatusStateChangedEvent -= OnStatusChangedEvent;
                IsMonitorActive = false;
                return IDDControllerStatus.Success;
            }
            return IDDControllerStatus.Disconnected;
        }

        void OnStatusChangedEvent(object sender, IDDStatusStateChangedEventArgs eventArgs)
        {
            BleLogger.Debug($"BasalRateChangeMonitor OnStatusChangedEvent");

            // Status changes without the ActiveBasalRateStatusChanged flag, or any that arrive
            // while the monitor is inactive, are ignored.
            if (IsMonitorActive &&
                    eventArgs.StateChanged.Contains(IDDStatusStateChangedFlags.ActiveBasalRateStatusChanged))
            {
                // The TBR state comes from the same flag set, so a rate change reported without
                // the IsTBRActive flag clears it.
                IsTBRActive = eventArgs.StateChanged.Contains(IDDStatusStateChangedFlags.IsTBRActive);
                OnActiveBasalRateStatusChanged();
            }
        }

        void OnActiveBasalRateStatusChanged()
        {
            BleLogger.Debug($"BasalRateChangeMonitor OnActiveBasalRateStatusChanged");
            // Each change replaces any earlier subscription of the handler, so it is added only once.
            var srcpService = _iddDeviceFactory.CreateStatusReaderControlPoint();
            try
            {
                // When the controller is not Ready, no request is sent and no event is raised.
                if (IsControllerReady == IDDControllerStatus.Ready)
                {
                    srcpService.StatusReaderControlPointEvent -= OnStatusReaderControlPoint;
                    srcpService.StatusReaderControlPointEvent += OnStatusReaderControlPoint;
                    srcpService.RegisterForIndications();
                    srcpService.WriteGetActiveBasalRateDelivery();
                }
            }
            catch (Exception)
            {
                // An exception from registering or writing is reported as an Unknown error event
                // instead of reaching the caller.
                OnBasalRateMonitorError(IDDControllerStatus.Unknown);
            }
        }

        void OnStatusReaderControlPoint(object sender, IDDControlPointEventArgs<SRCPOpCode> eventArgs)
        {
            BleLogger.Debug($"BasalRateChangeMonitor OnStatusReaderControlPoint");

            if (eventArgs.Command == SRCPOpCode.GetActiveBasalRateDelivery)
            {
                OnGetActiveBasalRateDelivery((SRCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
            }
        }


        void OnGetActiveBasalRateDelivery(SRCPOpCode opCode, byte[] operand)
        {

            // Any opcode other than the response code is reported as an Invalid error.
            if (opCode == SRCPOpCode.GetActiveBasalRateDeliveryRsp)
            {
                BleLogger.Debug($"OnGetActiveBasalRateDelivery");
                // Reads operand bytes 2 and 3 in the platform's byte order; on a little-endian
                // device the bytes 0x64 0x00 give 100, which is reported as 100 / _multiplier. An
                // operand shorter than four bytes makes BitConverter throw.
                var rateValue = BitConverter.ToUInt16(operand, _basalRateResponseIndex);
                BasalRateChangeEvent?.Invoke(this, new IDDBasalRateChangeEventArgs()
                {
                    Action = new IDDControllerAction() { Command = IDDCommand.MonitorBasalRateChanges, State = IDDCommandState.OnGoing },
                    IsTBRActive = IsTBRActive,
                    RateValue = (decimal)(rateValue / _multiplier),
                    Status = IDDControllerStatus.Success 
                });
            }
            else
            {
                OnBasalRateMonitorError(IDDControllerStatus.Invalid);
            }
        }

        /// <summary>
        /// Error events carry rate 0 and the last known TBR state, so listeners must check Status
        /// before using RateValue.
        /// </summary>
        void OnBasalRateMonitorError(IDDControllerStatus status)
        {
            BleLogger.Debug($"OnBasalRateMonitorError: {status}");
            BasalRateChangeEvent?.Invoke(this, new IDDBasalRateChangeEventArgs()
            {
                Action = new IDDControllerAction() { Command = IDDCommand.MonitorBasalRateChanges, State = IDDCommandState.Error },
                IsTBRActive = IsTBRActive,
                RateValue = 0,
                Status = status
            });
        }

    }
}
