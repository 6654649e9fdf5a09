/*
 * Exposes a Java listener class to C#, with three callbacks: a failure, a discovered peripheral,
 * and a success that carries a list of records and returns a boolean. Each callback has four
 * parts: a cached static delegate, a connector that builds that delegate once, a static native
 * marshaller, and a public virtual method. When Java invokes a callback, the marshaller turns the
 * raw JNI handles into managed wrappers and calls the virtual method, so a C# override runs.
 * Calling the virtual method from C# goes the other way: it packs handles into JNI arguments and
 * invokes the Java method.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
using TalreDex.Android.Record;

namespace TalreDex.Android.BLE
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='SimpleBluetoothPeripheralControllerListener']"
	[global::Android.Runtime.Register("com/caldara/mobile/ble/SimpleBluetoothPeripheralControllerListener", DoNotGenerateAcw=true)]
	public class SimpleBluetoothPeripheralControllerListener : global::Java.Lang.Object, global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener
	{
		/// <summary>
		/// Shared JNI metadata for the bound Java class, used by every instance. Method and
		/// constructor lookups go through it, keyed by the "name.signature" strings built in each
		/// method.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/SimpleBluetoothPeripheralControllerListener", typeof (SimpleBluetoothPeripheralControllerListener));

		/// <summary>
		/// Raw JNI handle of the Java class, read from the shared peer type.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the runtime the shared member table, so JNI lookups are not repeated per instance.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, this lets the runtime compare an instance's actual type
		/// with this bound type when it decides how to dispatch a call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java object. The transfer argument says whether
		/// this wrapper takes ownership of the passed reference.
		/// </summary>
		protected SimpleBluetoothPeripheralControllerListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='SimpleBluetoothPeripheralControllerListener']/constructor[@name='SimpleBluetoothPeripheralControllerListener' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe SimpleBluetoothPeripheralControllerListener () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means a Java peer is already bound to this object, so creating a
			// second Java object would orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			// JNI signature of the no-argument Java constructor.
			const string __id = "()V";
			// Passing GetType() rather than this class lets a C# subclass get an instance of its
			// own Java type.
			var __o = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			// Binds the new Java object to this wrapper and converts the local reference it came
			// with. This must happen before FinishCreateInstance runs the Java constructor.
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <summary>
		/// Created on first request and then reused for every later registration of onFail.
		/// </summary>
		static Delegate cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the Register attribute on OnFail, so the runtime can find the native
		/// entry point for Java's onFail.
		/// </summary>
		static Delegate GetOnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler ()
		{
			// Lazy creation: the first call builds the wrapped delegate and later calls return the
			// cached one. Unsynchronized concurrent first calls could each build a delegate, but
			// both wrap the same marshaller.
			if (cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == null)
				cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_OnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_);
			return cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
		}

		/// <summary>
		/// Called from Java. Each handle is wrapped with DoNotTransfer because Java still owns
		/// these references for the duration of the call. The call then goes through the virtual
		/// OnFail, so a managed override receives managed objects.
		/// </summary>
		static void n_OnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral, IntPtr native_error)
		{
			var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.SimpleBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			var error = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothError> (native_error, JniHandleOwnership.DoNotTransfer);
			__this.OnFail (peripheralController, peripheral, error);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='SimpleBluetoothPeripheralControllerListener']/method[@name='onFail' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='com.caldara.mobile.ble.BluetoothError']]"
		[Register ("onFail", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V", "GetOnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler")]
		public virtual unsafe void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::TalreDex.Android.BLE.BluetoothError error)
		{
			// Method key in the form "name.signature", used to find the JNI method ID of the Java
			// onFail.
			const string __id = "onFail.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V";
			var __args = stackalloc JniArgumentValue [3];
			// A null managed argument is sent as IntPtr.Zero, which Java receives as null.
			__args [0] = new JniArgumentValue ((peripheralController == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheralController).Handle);
			__args [1] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			__args [2] = new JniArgumentValue ((error == null) ? IntPtr.Zero : ((global::Java.Lang.Object) error).Handle);
			// Runs the Java implementation of onFail on this object's Java peer.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// The argument array holds only raw handles, so these calls keep the managed wrappers
			// reachable until the Java call has returned.
			GC.KeepAlive (peripheralController);
			GC.KeepAlive (peripheral);
			GC.KeepAlive (error);
		}

		/// <summary>
		/// Cached delegate for onPeripheralDiscovered, built once by the connector below.
		/// </summary>
		static Delegate cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the Register attribute on OnPeripheralDiscovered.
		/// </summary>
		static Delegate GetOnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// Java-side entry point. It wraps both handles without taking ownership and forwards them
		/// to the virtual OnPeripheralDiscovered.
		/// </summary>
		static void n_OnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral)
		{
			var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.SimpleBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			__this.OnPeripheralDiscovered (peripheralController, peripheral);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='SimpleBluetoothPeripheralControllerListener']/method[@name='onPeripheralDiscovered' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("onPeripheralDiscovered", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetOnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			// Lookup key for the two-argument Java method, which returns void.
			const string __id = "onPeripheralDiscovered.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V";
			var __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((peripheralController == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheralController).Handle);
			__args [1] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			// Calls the Java implementation. The KeepAlive calls after it guard the two wrappers
			// whose raw handles are passed.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			GC.KeepAlive (peripheralController);
			GC.KeepAlive (peripheral);
		}

		/// <summary>
		/// Cached delegate for onSuccess. Unlike the other two, its delegate type returns bool,
		/// because the Java method returns a boolean (Z).
		/// </summary>
		static Delegate cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the Register attribute on OnSuccess.
		/// </summary>
		static Delegate GetOnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler ()
		{
			if (cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ == null)
				cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_);
			return cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
		}

		/// <summary>
		/// Java-side entry point. The boolean from the managed OnSuccess is handed back to the Java
		/// caller unchanged.
		/// </summary>
		static bool n_OnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral, IntPtr native_records)
		{
			var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.SimpleBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming Java list handle as an IList of BaseRecord, without taking
			// ownership of the reference.
			global::System.Collections.Generic.IList<TalreDex.Android.Record.BaseRecord> records = global::Android.Runtime.JavaList<TalreDex.Android.Record.BaseRecord>.FromJniHandle (native_records, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnSuccess (peripheralController, peripheral, records);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='SimpleBluetoothPeripheralControllerListener']/method[@name='onSuccess' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='java.util.List&lt;com.caldara.mobile.record.BaseRecord&gt;']]"
		[Register ("onSuccess", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)Z", "GetOnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler")]
		public virtual unsafe bool OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> records)
		{
			// Signature ends in Z, so the Java result is read as a boolean.
			const string __id = "onSuccess.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)Z";
			// Creates a local JNI reference for records, which the native call needs as a raw
			// handle. This reference belongs to this method.
			IntPtr native_records = global::Android.Runtime.JavaList<TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (records);
			bool __ret;
			// The try/finally makes sure the local reference is released even if the Java call
			// throws. Without it, a failed call would leave the reference in the thread's local
			// reference table.
			try {
				var __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((peripheralController == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheralController).Handle);
				__args [1] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
				__args [2] = new JniArgumentValue (native_records);
				// Result of the Java onSuccess. It is returned only after cleanup and the
				// KeepAlive calls.
				__ret = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			} finally {
				// Releases only the reference created by ToLocalJniHandle. It does not release the
				// wrappers passed in by the caller.
				JNIEnv.DeleteLocalRef (native_records);
			}
			GC.KeepAlive (peripheralController);
			GC.KeepAlive (peripheral);
			// Keeps the caller's list reachable until the Java call has completed.
			GC.KeepAlive (records);
			return __ret;
		}

	}
}
