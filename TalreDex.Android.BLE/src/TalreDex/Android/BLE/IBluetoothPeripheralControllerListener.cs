using System;
using System.Collections.Generic;

using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.caldara.mobile.ble']/interface[@name='BluetoothPeripheralControllerListener']"
	[Register ("com/caldara/mobile/ble/BluetoothPeripheralControllerListener", "", "TalreDex.Android.BLE.IBluetoothPeripheralControllerListenerInvoker")]
	public interface IBluetoothPeripheralControllerListener : IJavaObject, IDisposable, IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/interface[@name='BluetoothPeripheralControllerListener']/method[@name='onFail' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='com.caldara.mobile.ble.BluetoothError']]"
		[Register ("onFail", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V", "GetOnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler:TalreDex.Android.BLE.IBluetoothPeripheralControllerListenerInvoker, TalreDex.Android.BLE")]
		void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::TalreDex.Android.BLE.BluetoothError p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/interface[@name='BluetoothPeripheralControllerListener']/method[@name='onPeripheralDiscovered' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("onPeripheralDiscovered", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetOnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler:TalreDex.Android.BLE.IBluetoothPeripheralControllerListenerInvoker, TalreDex.Android.BLE")]
		void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/interface[@name='BluetoothPeripheralControllerListener']/method[@name='onSuccess' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='java.util.List&lt;com.caldara.mobile.record.BaseRecord&gt;']]"
		[Register ("onSuccess", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)Z", "GetOnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler:TalreDex.Android.BLE.IBluetoothPeripheralControllerListenerInvoker, TalreDex.Android.BLE")]
		bool OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p2);

	}
}
