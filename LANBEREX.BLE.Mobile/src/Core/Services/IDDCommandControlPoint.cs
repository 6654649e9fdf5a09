/*
 * Builds command packets for a BLE control-point characteristic and writes them through the
 * associated peripheral, each packet starting with a two-byte opcode followed by command-specific
 * fields. Every write stores its opcode in the static _currentCommand, and OnCharacteristicChanged
 * decodes the device's reply against that stored opcode before raising
 * OnIDDCommandControlPointEvent. Several writes are gated by the static _isBusy flag, which they
 * set and which stays set until a caller invokes SetOpToComplete. Callers are expected to register
 * for indications first so replies reach OnCharacteristicChanged.
 */
using System;
using System.Linq;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /*
     See LANBEREX.BLE.Mobile.Core.Services.IIDDCommandControlPoint - interface has most documentation.
     */

    public class IDDCommandControlPoint : BLECharacteristic, IIDDCommandControlPoint
    {
        /// <summary>
        /// Parsed into a Guid on every call that addresses this characteristic; the same value is
        /// used for registration, deregistration and writes.
        /// </summary>
        public const string IDD_COMMAND_CONTROL_POINT = "00002B25-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Every write and registration goes through this peripheral, so it must be non-null before
        /// any method other than the property getters is used.
        /// </summary>
        private IBLEPeripheral _peripheral;         // A reference to the Peripheral that this characteristic is associated with
        private readonly string TAG = "IDD_CCP";

        private BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        /// <summary>
        /// Static, so it is shared by every instance; the last opcode written by any instance
        /// decides how the next reply is decoded.
        /// </summary>
        public static CCPOpCode _currentCommand { get; protected set; }
        /// <summary>
        /// Static and shared across instances; once a gated write sets it, all gated writes on any
        /// instance return false until SetOpToComplete clears it.
        /// </summary>
        private static bool _isBusy = false;

        public bool IsRegisteredForIndicators { get; protected set; }
        public event EventHandler<IDDControlPointEventArgs<CCPOpCode>> OnIDDCommandControlPointEvent;

        public IDDCommandControlPoint(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_COMMAND_CONTROL_POINT), false, true) {
            _peripheral = peripheral;
        }

        public bool RegisterForIndications() {
            bool result = false;
            BleLogger.Debug(TAG + " RegisterForIndications ");
            // Guarding on the flag makes repeat calls harmless: a second call returns false and
            // issues no descriptor write.
            if (IsRegisteredForIndicators == false) {
                BleLogger.Debug(TAG + " RegisterForIndications OK");
                // The flag is set before the peripheral call, so if that call throws, the object
                // still reports itself as registered.
                IsRegisteredForIndicators = true;
                // Passing true here, unlike a plain notification registration, asks for
                // indications on the client characteristic configuration descriptor.
                _peripheral.RegisterForNotifications(Guid.Parse(IDD_COMMAND_CONTROL_POINT), Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), true, _deviceParameters.NotifyIndicateTimeout);
                result = true;
            }
            return result;
        }

        public bool DeRegisterForIndications() {
            bool result = false;
            BleLogger.Debug(TAG + " DeRegisterForIndications ");
            // Mirror of RegisterForIndications: returns false without touching the peripheral
            // unless a registration is recorded.
            if (IsRegisteredForIndicators == true) {
                BleLogger.Debug(TAG + " DeRegisterForIndications OK");
                IsRegisteredForIndicators = false;
                _peripheral.DeregisterNotification(Guid.Parse(IDD_COMMAND_CONTROL_POINT), Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), _deviceParameters.NotifyIndicateTimeout);
                result = true;
            }
            return result;
        }

        public void SetOpToComplete() {
            // This is the only place the busy flag is cleared; without a call here after a reply,
            // every gated write keeps returning false.
            _isBusy = false;
        }

        public bool WriteSetInitialReservoirFillLevel(ushort units) {
            bool result = false;
            BleLogger.Debug($"WriteSetInitialReservoirFillLevel | Units: {units}");
            // Returns false rather than queueing when another gated command is outstanding.
            if (_isBusy == false) {
                _isBusy = true;
                _currentCommand = CCPOpCode.SetInitialReservoirFillLevel;
                // BitConverter uses the platform's byte order, which is little-endian on typical
                // mobile hardware, so the opcode's low byte goes first.
                byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
                byte[] unitsBytes = BitConverter.GetBytes(units);
                // Result is four bytes: two opcode bytes then two unit bytes, e.g. units 300 gives
                // 0x2C, 0x01 after the opcode on a little-endian platform.
                byte[] value = opCode.Concat(unitsBytes).ToArray();
                BleLogger.Debug("WriteSetInitialReservoirFillLevel | WriteCharacteristic:");
                _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
                result = true;
            }
            return result;
        }
        // Note: method is not part of IIDDCommandControlPoint interface for normal drug input operation, added for Back Door mode untill we have more info.
        public void WriteBackdoorFillCommand(IDDFillDebugCommands debugCommand) {

            // Logs under the fill-level label, so these writes show up in logs the same way as
            // ordinary fill-level commands.
            BleLogger.Debug($"WriteSetInitialReservoirFillLevel | Units: {debugCommand}");

            // Does not check or set the busy flag, so it can be sent while a gated command is
            // outstanding, and it overwrites the opcode used to decode that command's reply.
            _currentCommand = CCPOpCode.SetInitialReservoirFillLevel;
            byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);     // will be SetInitialReservoirFillLevel
            // The debug command's numeric value is packed into the two-byte units field, giving
            // the same four-byte layout as the fill-level command.
            byte[] unitsBytes = BitConverter.GetBytes((ushort)debugCommand);    // Special convention for this method --> For this method, Units must be set with DebugCommand!!
            byte[] value = opCode.Concat(unitsBytes).ToArray();
            BleLogger.Debug("WriteSetInitialReservoirFillLevel | WriteCharacteristic:");
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
        }

        // Start priming
        public bool WriteStartPriming(ushort units)
        {
            bool result = false;
            if(_isBusy == false)
            {
                _isBusy = true;
                _currentCommand = CCPOpCode.StartPriming;
                byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
                byte[] unitsBytes = BitConverter.GetBytes(units);
                byte[] value = opCode.Concat(unitsBytes).ToArray();
                _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
                result = true;
            }
            return result;
        }

        // Stop priming
        public void WriteStopPriming()
        {
            // Sends only the two opcode bytes and ignores the busy flag, so a stop can go out
            // while priming is still marked busy.
            _currentCommand = CCPOpCode.StopPriming;
            byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), opCode, _deviceParameters.CommandResponseTimeout);
        }

        // Send a priming bolus for our handheld
        public bool WriteSetBolus(float amount)
        {
            bool result = false;
            if (_isBusy == false)
            {
                _isBusy = true;
                _currentCommand = CCPOpCode.SetBolus;
                byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
                byte[] bolusId = new byte[] { 0 };
                byte[] bolusOverrideLockout = new byte[] { 0x33 };
                // The float is truncated to a whole ushort, so 2.7 becomes 2 and fractional
                // amounts are dropped.
                byte[] insulin = BitConverter.GetBytes((ushort)amount);
                byte[] carbs = new byte[2];
                byte[] recCorrection = new byte[2];
                // Ten bytes in all: opcode (2), id 0 (1), the fixed 0x33 byte (1), amount (2),
                // then four zero bytes for the carbs and correction fields.
                byte[] value = opCode.Concat(bolusId).Concat(bolusOverrideLockout).Concat(insulin).Concat(carbs).Concat(recCorrection).ToArray();
                _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
                result = true;
            }
            return result;
        }

        public void WriteCancelBolus(int id)
        {
            _currentCommand = CCPOpCode.CancelBolus;
            byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
            // Only the low 16 bits of id are kept, so 65537 is sent as 1.
            byte[] bolusId = BitConverter.GetBytes((ushort)id);
            byte[] value = new byte[] { bolusId[0], bolusId[1] };
            byte[] valueFinal = opCode.Concat(value).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), valueFinal, _deviceParameters.CommandResponseTimeout);
        }

        public bool WriteBasalRateProfileTemplate(IDDTemplate template)
        {
            bool result = false;

            // A null template or an outstanding gated command makes this return false with nothing
            // sent.
            if (_isBusy == false && template != null)
            {
                // Count is cast to byte before the range check, so only 1 to 3 blocks are
                // accepted; an empty template returns false.
                byte numBlocks = (byte)template.Blocks.Count;

                if (numBlocks > 0 && numBlocks <= 3)
                {
                    _currentCommand = CCPOpCode.WriteBasalRateProfileTemplate;
                    byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);

                    byte flag = 0x00;
                    // Bit 0 marks the template as complete; the switch then adds bit 1 for a
                    // second block and bits 1 and 2 for a third.
                    if (template.IsDone)
                    {
                        flag |= 0x01;
                    }

                    // Example: three blocks with IsDone true give 0x01 | 0x02 | 0x04 = 0x07; a
                    // single block that is not done gives 0x00.
                    switch(template.Blocks.Count)
                    {
                        case 2:
                            flag |= 0x02;
                            break;
                        case 3:
                            flag |= 0x02;
                            flag |= 0x04;
                            break;
                    }

                    byte id = template.Id;
                    byte firstTimeBlockIndex = (byte)template.FirstTimeBlockIndex;

                    // Five-byte header: opcode, flag, template id and first block index, the index
                    // truncated to one byte.
                    byte[] value = opCode.Concat(new byte[] { flag, id, firstTimeBlockIndex }).ToArray();
                    // Blocks are appended in list order as duration bytes then rate bytes, with
                    // sizes set by those properties' types.
                    foreach (BasalTimeBlock block in template.Blocks)
                    {
                        byte[] duration = BitConverter.GetBytes(block.Duration);
                        byte[] rate = BitConverter.GetBytes(block.Rate);

                        byte[] timeBlock = duration.Concat(rate).ToArray();
                        value = value.Concat(timeBlock).ToArray();
                    }

                    _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
                    result = true;
                }
            }

            return result;
        }

        public void ActivateProfileTemplates()
        {
            _currentCommand = CCPOpCode.ActivateProfileTemplates;
            // Sends just the two opcode bytes; not gated by the busy flag.
            byte[] value = BitConverter.GetBytes((ushort)_currentCommand).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
        }

        public void WriteDeactivateBasal()
        {
            _currentCommand = CCPOpCode.DeactivateBasal;
            byte[] value = BitConverter.GetBytes((ushort)_currentCommand).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
        }

        public void ReadBasalRateProfileTemplate()
        {
            _currentCommand = CCPOpCode.GetTemplateStatusAndDetails;
            byte[] value = BitConverter.GetBytes((ushort)_currentCommand).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
        }

        public void GetTemplateStatusAndDetails()
        {
            _currentCommand = CCPOpCode.ReadBasalRateProfileTemplate;
            byte[] value = BitConverter.GetBytes((ushort)_currentCommand).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
        }

        public bool WriteSetTBRAdjustment(ITBRAdjustment adjustment)
        {
            bool result = false;
            // Gated like the other fill and bolus writes; an outstanding command makes it return
            // false.
            if (_isBusy == false)
            {
                _isBusy = true;
                _currentCommand = CCPOpCode.SetTbrAdjustment;
                byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
                // The adjustment id is sent as a fixed zero byte.
                byte[] tbrId = new byte[] { 0 };
                byte[] valueType = new byte[] { (byte)adjustment.ValueType };
                // Value and duration are serialized with BitConverter, so their byte widths follow
                // the property types of ITBRAdjustment.
                byte[] value = BitConverter.GetBytes(adjustment.Value);
                byte[] duration = BitConverter.GetBytes(adjustment.Duration);
                byte[] allBytes = opCode.Concat(tbrId).Concat(valueType).Concat(value).Concat(duration).ToArray();
                _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), allBytes, _deviceParameters.CommandResponseTimeout);
                result = true;
            }
            return result;
        }

        public bool WriteCancelTBRAdjustment()
        {
            bool result = false;
            if (_isBusy == false)
            {
                _isBusy = true;
                _currentCommand = CCPOpCode.CancelTbrAdjustment;
                byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
                // Sends only the opcode, but still sets the busy flag, so SetOpToComplete is
                // needed before the next gated write.
                _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), opCode, _deviceParameters.CommandResponseTimeout);
                result = true;
            }
            return result;
        }

        public bool WriteDeactivateDevice()
        {
            BleLogger.Debug("WriteDeactivateDevice");
            // Shares its opcode with WriteAcknowledgeAlarm; the third byte (0x33 here, 0x3C there)
            // tells the two requests apart.
            _currentCommand = CCPOpCode.AcknowledgeOrDeactivate;
            byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
            byte[] commandType = new byte[] { 0x33 };
            byte[] value = opCode.Concat(commandType).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
            // Always returns true because nothing is gated or checked here.
            return true;
        }

        public bool WriteAcknowledgeAlarm(IDDAdvisoryType type)
        {   
            BleLogger.Debug("WriteAcknowledgeAlarm");
            _currentCommand = CCPOpCode.AcknowledgeOrDeactivate;
            byte[] opCode = BitConverter.GetBytes((ushort)_currentCommand);
            byte[] acknowledgmentId = BitConverter.GetBytes((ushort)type);
            // Five bytes in all: opcode (2), the 0x3C marker, then the advisory type as two bytes,
            // low byte first on little-endian platforms.
            byte[] typeAndId = new byte[] { 0x3C, acknowledgmentId[0], acknowledgmentId[1] };
            byte[] value = opCode.Concat(typeAndId).ToArray();
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_COMMAND_CONTROL_POINT), value, _deviceParameters.CommandResponseTimeout);
            return true;
        }

        // We've received a response from the control point, attempt to decode it
        // if user set an event sink, send it on to them
        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            // Decoding is keyed on the static _currentCommand, so a reply that arrives after
            // another write has changed it is decoded as that newer command.
            OnIDDCommandControlPointEvent?.Invoke(this, ControlPointUtil.DecodeControlDataToEventArgs<CCPOpCode>(_currentCommand, data));
        }
        public void ClearEventListeners() {
            // Setting the event to null drops every subscriber at once, not only the caller's
            // handler.
            OnIDDCommandControlPointEvent = null;
        }
    }

}
