/*
 * Managed wrapper for a Java Bluetooth peripheral class. It offers a static lookup of a peripheral
 * by integer id and an instance query on whether pairing is needed. Both calls go through JNI
 * using the static _members table, which is bound to the Java class name.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheral']"
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/BluetoothPeripheral", DoNotGenerateAcw=true)]
	public class BluetoothPeripheral : global::TalreDex.Android.Peripheral {

		/// <summary>
		/// Member lookups by the __id strings below resolve against this Java class path, so the
		/// path and signatures must match the Java side exactly.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BluetoothPeripheral", typeof (BluetoothPeripheral));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this to wrap a Java object it already holds. The transfer argument says
		/// whether the wrapper takes over the handle.
		/// </summary>
		protected BluetoothPeripheral (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Each call asks Java for the peripheral with this SDK id. A Java null (an unknown id) gives
		/// null.
		/// </summary>
		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheral']/method[@name='getPeripheralForID' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getPeripheralForID", "(I)Lcom/caldara/mobile/ble/BluetoothPeripheral;", "")]
		public static unsafe global::TalreDex.Android.BLE.BluetoothPeripheral GetPeripheralForID (int peripheralID)
		{
			const string __id = "getPeripheralForID.(I)Lcom/caldara/mobile/ble/BluetoothPeripheral;";
			// The single argument is stack-allocated and lives only until this method returns,
			// which is after the Java call completes.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (peripheralID);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			// TransferLocalRef hands the returned local reference to the wrapper, so it is not
			// released separately here.
			return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheral']/method[@name='requiresPairing' and count(parameter)=0]"
		[Register ("requiresPairing", "()Ljava/lang/Boolean;", "")]
		public virtual unsafe global::Java.Lang.Boolean RequiresPairing ()
		{
			const string __id = "requiresPairing.()Ljava/lang/Boolean;";
			// A virtual call lets a Java override of requiresPairing run. The result is a boxed
			// Java Boolean, so a Java null comes back as null, alongside true and false.
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}
}
