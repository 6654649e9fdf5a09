/*
 * Turns status-changed indications into a list of flags. OnCharacteristicChanged takes the first
 * payload byte, and DecodeFlagsAndQueue collects the flags whose bits are set into QueuedSetFlags.
 * IDDStatusStateChangedEvent fires with that list only when at least one bit is set. Register and
 * deregister calls are guarded by a flag, as in IDDStatusReaderControlPoint.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDStatusStateChanged : BLECharacteristic, IIDDStatusStateChanged
    {
        public const string IDD_STATUS_CHANGED = "00002B20-0000-1000-8000-00805f9b34fb";
        public const string TAG = "IDDStatusStateChanged";
       
        private readonly BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        private readonly IBLEPeripheral _peripheral;

        public IDDStatusStateChanged(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_STATUS_CHANGED), false, true) {
            _peripheral = peripheral;
        }
        
        public bool IsRegisteredForIndicators { get; protected set; }
               
        public event EventHandler<IDDStatusStateChangedEventArgs> IDDStatusStateChangedEvent;

        /// <summary>
        /// Holds the set flags from the latest notification only, in bit order, or null when that
        /// notification had no payload or no bits set; each notification builds a new list.
        /// </summary>
        public List<IDDStatusStateChangedFlags> QueuedSetFlags { get; protected set; }

        /// <summary>
        /// Sends a subscription request only while the flag is clear and sets the flag first;
        /// returns true when a request went out and false on a repeat call.
        /// </summary>
        public bool RegisterForIndications() {
            var commandSent = false;
            BleLogger.Debug($"IDDStatusStateChanged RegisterForIndications ");
            if (!IsRegisteredForIndicators) {
                BleLogger.Debug($"IDDStatusStateChanged RegisterForIndications OK");
                IsRegisteredForIndicators = true;
                _peripheral.RegisterForNotifications(Guid.Parse(IDD_STATUS_CHANGED),
                                                     Guid.Parse("00002902-0000-1000-8000-00805f9b34fb"),
                                                     true,
                                                     _deviceParameters.NotifyIndicateTimeout);
                commandSent = true;
            }

            return commandSent;
        }

        /// <summary>
        /// Sends an unsubscribe only while the flag is set and clears the flag first; returns
        /// whether a request went out.
        /// </summary>
        public bool DeRegisterForIndications() {
            var commandSend = false;
            BleLogger.Debug($"IDDStatusStateChanged DeRegisterForIndications ");
            if (IsRegisteredForIndicators) {
                BleLogger.Debug($"IDDStatusStateChanged DeRegisterForIndications OK");
                IsRegisteredForIndicators = false;
                _peripheral.DeregisterNotification(Guid.Parse(IDD_STATUS_CHANGED),
                                                   Guid.Parse("00002902-0000-1000-8000-00805f9b34fb"),
                                                   _deviceParameters.NotifyIndicateTimeout);
                commandSend = true;
            }

            return commandSend;
        }

        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            // Reset first so that an empty or all-zero payload leaves null instead of the previous
            // notification's flags.
            QueuedSetFlags = null;
            if (data == null || data.Length < 1) {
                return;
            }

            // Only the first byte is decoded and any later bytes are ignored; for 0x05 the list
            // becomes TherapyControlStateChanged, then ReservoirStateChanged.
            DecodeFlagsAndQueue(data[0]);
            // A zero byte leaves the list null, so no event fires when nothing changed.
            if (QueuedSetFlags != null) {
                // The args hold the same list object as QueuedSetFlags, not a copy.
                var statusChanged = new IDDStatusStateChangedEventArgs {StateChanged = QueuedSetFlags};
                IDDStatusStateChangedEvent?.Invoke(this, statusChanged);
            }
        }

        /// <summary>
        /// Appends in place and creates the list on the first set bit; it relies on the caller
        /// having nulled QueuedSetFlags, otherwise flags from an earlier call would accumulate.
        /// </summary>
        private void DecodeFlagsAndQueue(int flags) {
            var statusChangedFlags = GetStatusChangedFlags(flags);
            foreach (var flag in statusChangedFlags) {
                BleLogger.Debug($"Flag: {flag.Item1.ToString()}:{flag.Item2}");
                if (flag.Item2) {
                    if (QueuedSetFlags == null) {
                        QueuedSetFlags = new List<IDDStatusStateChangedFlags>();
                    }

                    QueuedSetFlags.Add(flag.Item1);
                }
            }
        }

        /// <summary>
        /// Tests bits 0 to 7 in turn and returns all eight flags, each paired with set or clear;
        /// each mask equals the matching enum value, so a byte of 0x80 reports only IsTBRActive as
        /// set.
        /// </summary>
        private List<(IDDStatusStateChangedFlags, bool)> GetStatusChangedFlags(int flags) {
            var newFlags = new List<(IDDStatusStateChangedFlags, bool)>();
            var mask = 0x01;
            newFlags.Add((IDDStatusStateChangedFlags.TherapyControlStateChanged, (flags & mask) > 0));
            mask = 0x02;
            newFlags.Add((IDDStatusStateChangedFlags.OperationalStateChanged, (flags & mask) > 0));
            mask = 0x04;
            newFlags.Add((IDDStatusStateChangedFlags.ReservoirStateChanged, (flags & mask) > 0));
            mask = 0x08;
            newFlags.Add((IDDStatusStateChangedFlags.IsBolusSet, (flags & mask) > 0));
            mask = 0x10;
            newFlags.Add((IDDStatusStateChangedFlags.IsBolusActive, (flags & mask) > 0));
            mask = 0x20;
            newFlags.Add((IDDStatusStateChangedFlags.ActiveBasalRateStatusChanged, (flags & mask) > 0));
            mask = 0x40;
            newFlags.Add((IDDStatusStateChangedFlags.IsBasalActive, (flags & mask) > 0));
            mask = 0x80;
            newFlags.Add((IDDStatusStateChangedFlags.IsTBRActive, (flags & mask) > 0));

            return newFlags;
        }
     
      
        /// <summary>
        /// Removes all subscribers and leaves indication registration unchanged.
        /// </summary>
        public void ClearEventListeners() {
            IDDStatusStateChangedEvent = null;
        }

    }
   
}
