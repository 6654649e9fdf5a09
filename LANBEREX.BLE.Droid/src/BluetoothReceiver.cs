/*
 * Receives Android broadcasts for Bluetooth adapter state changes and device bond state changes,
 * reads the new state from the intent extras, logs it and passes it to the static DroidManager.
 * While DroidManager is null, events are only logged. Any exception during handling is discarded.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { BluetoothAdapter.ActionStateChanged, BluetoothDevice.ActionBondStateChanged })]
    public class BluetoothReceiver : BroadcastReceiver
    {
        // Static, so every receiver instance Android creates forwards to the same manager; it is
        // assigned outside this class.
        internal static DroidBLEManager DroidManager;

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var action = intent.Action;
                BleLogger.Debug("OnReceive Android Action: " + action);

                if (action.Equals(BluetoothAdapter.ActionStateChanged))
                {
                    // A missing extra yields the int.MinValue default, which is still cast to
                    // State and forwarded.
                    var adapterState = intent.GetIntExtra(BluetoothAdapter.ExtraState,
                                             int.MinValue);
                    BleLogger.Debug($"OnReceive Android Action: {action} AdapterState: {(State)adapterState}");
                    DroidManager?.BluetoothStateChanged((State)adapterState);
                }
                else if (action.Equals(BluetoothDevice.ActionBondStateChanged))
                {
                    var bondState = intent.GetIntExtra(BluetoothDevice.ExtraBondState,
                                             int.MinValue);
                    BleLogger.Debug($"OnReceive Android Action: {action} BondState: {(Bond)bondState}");
                    DroidManager?.DeviceBondStateChanged((Bond)bondState);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
