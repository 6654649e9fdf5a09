/*
 * Drives one status reader control point. Each Write method stores its query op code in
 * CurrentCommand and sends it to the peripheral as two bytes. The device's reply arrives through
 * OnCharacteristicChanged, which decodes it with ControlPointUtil and raises
 * StatusReaderControlPointEvent tagged with the op code that was written last. Indication
 * registration is guarded by a flag, so repeated register or deregister calls send nothing.
 */
using System;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{

 

    public class IDDStatusReaderControlPoint : BLECharacteristic, IIDDStatusReaderControlPoint
    {
        public const string IDD_READER_CONTROL_POINT = "00002B24-0000-1000-8000-00805f9b34fb";
        public const string TAG = "IDDReaderControlPoint";

        /// <summary>
        /// Each instance creates its own parameters object; only NotifyIndicateTimeout and
        /// CommandResponseTimeout are read from it.
        /// </summary>
        private readonly BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        private readonly IBLEPeripheral _peripheral;

        public IDDStatusReaderControlPoint(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_READER_CONTROL_POINT), false, true) {
            _peripheral = peripheral;
        }

        /// <summary>
        /// Each instance keeps its own value. It holds the last query written, and the next reply
        /// gets tagged with it, so a second query sent before the first reply arrives mislabels
        /// that reply.
        /// </summary>
        public SRCPOpCode CurrentCommand { get; protected set; }

        public bool IsRegisteredForIndicators { get; protected set; }

        public event EventHandler<IDDControlPointEventArgs<SRCPOpCode>> StatusReaderControlPointEvent;

        /// <summary>
        /// Returns true only when it sends a subscription request; a repeat call while the flag is
        /// set sends nothing and returns false. The flag is set before the request goes out and
        /// does not depend on its outcome.
        /// </summary>
        public bool RegisterForIndications() {
            var commandSent = false;
            BleLogger.Debug($"IDDReaderControlPoint RegisterForIndications ");
            if (!IsRegisteredForIndicators) {
                BleLogger.Debug($"IDDReaderControlPoint RegisterForIndications OK");
                IsRegisteredForIndicators = true;
                _peripheral.RegisterForNotifications(Guid.Parse(IDD_READER_CONTROL_POINT),
                                                     Guid.Parse("00002902-0000-1000-8000-00805f9b34fb"),
                                                     true,
                                                     _deviceParameters.NotifyIndicateTimeout);
                commandSent = true;
            }

            return commandSent;
        }

        /// <summary>
        /// Mirror of RegisterForIndications: it sends an unsubscribe only while the flag is set,
        /// clears the flag first, and returns whether a request went out.
        /// </summary>
        public bool DeRegisterForIndications() {
            var commandSend = false;
            BleLogger.Debug($"IDDReaderControlPoint DeRegisterForIndications ");
            if (IsRegisteredForIndicators) {
                BleLogger.Debug($"IDDReaderControlPoint DeRegisterForIndications OK");
                IsRegisteredForIndicators = false;
                _peripheral.DeregisterNotification(Guid.Parse(IDD_READER_CONTROL_POINT),
                                                   Guid.Parse("00002902-0000-1000-8000-00805f9b34fb"),
                                                   _deviceParameters.NotifyIndicateTimeout);
                commandSend = true;
            }

            return commandSend;
        }

        public void WriteGetActiveBolusIDs() {
            BleLogger.Debug($"IDDReaderControlPoint WriteGetActiveBolusIDs ");
            // CurrentCommand is set before the write so that a reply decoded afterwards carries
            // this op code; the other four Write methods follow the same pattern.
            CurrentCommand = SRCPOpCode.GetActiveBolusIds;
            // BitConverter uses host byte order, the same order DecodeControlData reads back, so
            // on a little-endian host the op code goes out low byte first.
            var command = BitConverter.GetBytes((ushort) CurrentCommand);
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_READER_CONTROL_POINT),
                                            command, _deviceParameters.CommandResponseTimeout);
        }

        public void WriteGetActiveBolusDelivery() {
            BleLogger.Debug($"IDDReaderControlPoint WriteGetActiveBolusDelivery ");
            CurrentCommand = SRCPOpCode.GetActiveBolusDelivery;
            var command = BitConverter.GetBytes((ushort) CurrentCommand);
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_READER_CONTROL_POINT),
                                            command, _deviceParameters.CommandResponseTimeout);
        }

        public void WriteGetActiveBasalRateDelivery() {
            BleLogger.Debug($"IDDReaderControlPoint WriteGetActiveBasalRateDelivery ");
            CurrentCommand = SRCPOpCode.GetActiveBasalRateDelivery;
            var command = BitConverter.GetBytes((ushort) CurrentCommand);
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_READER_CONTROL_POINT),
                                            command, _deviceParameters.CommandResponseTimeout);
        }

        public void WriteGetDeliveredInsulin() {
            BleLogger.Debug($"IDDReaderControlPoint WriteGetDeliveredInsulin ");
            CurrentCommand = SRCPOpCode.GetDeliveredInsulin;
            var command = BitConverter.GetBytes((ushort) CurrentCommand);
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_READER_CONTROL_POINT),
                                            command, _deviceParameters.CommandResponseTimeout);
        }

        public void WriteGetInsulinOnBoard() {
            BleLogger.Debug($"IDDReaderControlPoint WriteGetInsulinOnBoard ");
            CurrentCommand = SRCPOpCode.GetInsulinOnBoard;
            var command = BitConverter.GetBytes((ushort) CurrentCommand);
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_READER_CONTROL_POINT),
                                            command, _deviceParameters.CommandResponseTimeout);
        }


        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            BleLogger.Debug($"{TAG} OnCharacteristicChanged: {CurrentCommand}");
            // Payloads shorter than two bytes are dropped silently, because DecodeControlData
            // needs two bytes for the op code.
            if (data == null || data.Length < 2) {
                return;
            }

            foreach (var item in data) {
                BleLogger.Debug($"IDDReaderControlPoint Byte: {item.ToString("X")}");
            }

            // The null-conditional invoke skips decoding entirely when there are no subscribers;
            // otherwise the reply is tagged with whatever CurrentCommand holds at this moment.
            StatusReaderControlPointEvent?.Invoke(this, ControlPointUtil.DecodeControlDataToEventArgs(
                                                      CurrentCommand, data));
        }


        /// <summary>
        /// Drops every subscriber at once by nulling the event's backing delegate and leaves
        /// indication registration as it is.
        /// </summary>
        public void ClearEventListeners() {
            StatusReaderControlPointEvent = null;
        }
    }
}
