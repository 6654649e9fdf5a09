/*
 * Receives callbacks from the passive Bluetooth manager and passes the results to a
 * CaldaraNativeService. Scan start and stop are only logged. Discovering a peripheral reports a
 * Connected status. A failure is logged and reported as ReadingFailed with a fixed reason. A
 * successful read hands the peripheral and its records to the service. The listener keeps no state
 * of its own beyond the service it was given.
 */
using System.Collections.Generic;
using Android.Util;
using LANBEREX.Common.Droid;
using LANBEREX.Docstore.Models.ThirdParties;
using Java.Lang;
using TalreDex;
using TalreDex.Android;
using TalreDex.Android.BLE;
using TalreDex.Android.Record;

namespace Pelnoro.Droid.Services
{
    /// <summary>
    /// Derives from Java.Lang.Object so the Caldara SDK's Java side can hold and call this
    /// listener.
    /// </summary>
    public class PassiveBluetoothListener : Object, PassiveBluetoothManager.IBluetoothListener
    {
        /// <summary>
        /// Set once by the constructor; every status event, log entry and record batch from this
        /// listener goes through it.
        /// </summary>
        private readonly CaldaraNativeService Service;

        public PassiveBluetoothListener(CaldaraNativeService service)
        {
            Service = service;
        }

        public void OnBackgroundScanStart(ICollection<TalreDex.Android.BLE.BluetoothPeripheral> peripherals)
        {
            Log.Info(LogSinkDroid.TAG, "PassiveBluetoothListener.OnBackgroundScanStart()");
        }

        public void OnBackgroundScanStop()
        {
            Log.Info(LogSinkDroid.TAG, "PassiveBluetoothListener.OnBackgroundScanStop()");
        }

        public void OnFail(TalreDex.Android.BLE.BluetoothPeripheral peripheral, BluetoothError error)
        {
            string msg = "PassiveBluetoothListener - Reading Failed - peripheral: " +
                peripheral.Name + ", error: " + error.Message;

            Log.Error(LogSinkDroid.TAG, msg);
            // The message goes to the Android log and also to the service logger, and that second
            // write is skipped when Logger is null.
            Service.Logger?.LogError(this, msg, null);

            string reason = "Could not obtain data from meter";

            // The reason is sent as one key/value pair under "ReadingFailureReason" together with
            // the status.
            Service.InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.ReadingFailed, new KeyValuePair<string, string>("ReadingFailureReason", reason));
        }

        public void OnPeripheralDiscovered(TalreDex.Android.BLE.BluetoothPeripheral peripheral)
        {
            string msg = $"PassiveBluetoothListener.OnPeripheralDiscovered() - peripheral {peripheral.Name}";
            Service.Logger.LogInfo(this, msg);
            Log.Info(LogSinkDroid.TAG, msg);
            // Connected is reported with no extra data.
            Service.InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.Connected, null);
        }

        public void OnSuccess(TalreDex.Android.BLE.BluetoothPeripheral peripheral, IList<BaseRecord> records)
        {
            // The records are passed on unchanged, together with the peripheral they were read
            // from.
            Service.ProcessRecords(peripheral, records);
        }
    }
}
