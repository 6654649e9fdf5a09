/*
 * Binds a Java listener interface and a Java class to .NET through JNI. The invoker wraps a Java
 * object that implements the listener, so managed code can call its three methods. Its static `n_`
 * callbacks work the other way: they turn incoming JNI handles into managed peers and forward the
 * call to a managed listener. The implementor is a Java-visible object that turns each listener
 * callback into a .NET event, using one event-args class per callback; for `OnSuccess` it returns
 * the handlers' `Handled` value to Java. `BLESharedPrefsManager` exposes one static collection
 * property backed by a Java static getter and setter, converting between a Java `Set` and an
 * `ICollection`.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
namespace TalreDex.Android.BLE {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.caldara.mobile.ble']/interface[@name='BluetoothPeripheralControllerListener']"
	[Register ("com/caldara/mobile/ble/BluetoothPeripheralControllerListener", DoNotGenerateAcw=true)]
	internal class IBluetoothPeripheralControllerListenerInvoker : Java.Lang.Object, IBluetoothPeripheralControllerListener {
		
		/// <summary>
		/// JNI class reference of the listener interface itself, taken from `_members`; `Validate`
		/// uses it to check that a handle implements the interface.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the runtime class of the wrapped object (`class_ref`), not the interface class,
		/// so method lookups resolve against the concrete Java type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static IBluetoothPeripheralControllerListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IBluetoothPeripheralControllerListener> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base-constructor argument list, so a handle that is not an instance of
		/// the interface throws `InvalidCastException` before the base object takes the handle.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.caldara.mobile.ble.BluetoothPeripheralControllerListener"));
			return handle;
		}
		
		/// <summary>
		/// Releases the global class reference created in the constructor. Zeroing the field
		/// afterwards means a second `Dispose` does not delete the same reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}
		
		/// <summary>
		/// Global reference to the wrapped object's runtime class. It is owned by this instance,
		/// used for method-ID lookups, and released in `Dispose`.
		/// </summary>
		IntPtr class_ref;
		
		public IBluetoothPeripheralControllerListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// `GetObjectClass` returns a local reference. It is promoted to a global one so it
			// stays valid beyond the current JNI frame, and the local one is deleted at once so it
			// does not take up a slot in the local reference table.
			IntPtr local_ref  = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
		
		/// <summary>
		/// Cached native-callback delegate, built on the first call to the getter below and reused
		/// afterwards; the static field also keeps the delegate reachable.
		/// </summary>
		static Delegate cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
#pragma warning disable 0169
		/// <summary>
		/// Lazily wraps `n_OnFail` with `JNINativeWrapper.CreateDelegate`. The cast fixes the
		/// native shape: JNIEnv, this, then three object handles, returning void.
		/// </summary>
		static Delegate GetOnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler ()
		{
			if (cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == null)
				cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_OnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_);
			return cb_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
		}

		/// <summary>
		/// Entry point when Java calls `onFail` on a managed listener. Every handle is read with
		/// `DoNotTransfer`, so the references stay owned by the Java caller, and each one is mapped
		/// to its managed peer before the interface method is called.
		/// </summary>
		static void n_OnFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			IBluetoothPeripheralControllerListener __this = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.IBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheralController p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral p1 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothError p2 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.OnFail (p0, p1, p2);
		}
#pragma warning restore 0169

		
		/// <summary>
		/// Method ID cached per instance; it stays zero until the first `OnFail` call looks it up.
		/// </summary>
		IntPtr id_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
		public unsafe void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::TalreDex.Android.BLE.BluetoothError p2)
		{
			// The lookup uses `class_ref`, the concrete class. The trailing `V` in the signature
			// marks a void return, which matches `CallVoidMethod` below.
			if (id_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == IntPtr.Zero)
				id_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNIEnv.GetMethodID (class_ref, "onFail", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V");
			// Three stack-allocated argument slots, in Java parameter order. A null managed
			// argument is passed as a zero handle, which Java receives as null.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			__args [2] = new JValue (p2 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onFail_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_, __args);
		}

		/// <summary>
		/// Same caching pattern as the `onFail` delegate, here for the two-argument discovery
		/// callback.
		/// </summary>
		static Delegate cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
		static Delegate GetOnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// Java-to-managed path for `onPeripheralDiscovered`: both handles are borrowed with
		/// `DoNotTransfer`, mapped to managed peers, then forwarded.
		/// </summary>
		static void n_OnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			IBluetoothPeripheralControllerListener __this = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.IBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheralController p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral p1 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnPeripheralDiscovered (p0, p1);
		}
#pragma warning restore 0169

		
		/// <summary>
		/// Lazily looked-up method ID for `onPeripheralDiscovered`; it is zero until first use.
		/// </summary>
		IntPtr id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		public unsafe void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1)
		{
			if (id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == IntPtr.Zero)
				id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNIEnv.GetMethodID (class_ref, "onPeripheralDiscovered", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V");
			// Two slots this time. As in `OnFail`, a null argument becomes a zero handle.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_, __args);
		}

		/// <summary>
		/// Cached delegate for `onSuccess`. Its `Func&lt;…, bool&gt;` shape carries the listener's
		/// boolean result back to Java.
		/// </summary>
		static Delegate cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetOnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler ()
		{
			if (cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ == null)
				cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_);
			return cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
		}

		/// <summary>
		/// The Java list is wrapped through `JavaList.FromJniHandle` with `DoNotTransfer` rather
		/// than copied into a managed list reference. The bool returned by the managed listener
		/// becomes the Java return value.
		/// </summary>
		static bool n_OnSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			IBluetoothPeripheralControllerListener __this = global::Java.Lang.Object.GetObject<TalreDex.Android.BLE.IBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheralController p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral p1 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p2 = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.FromJniHandle (native_p2, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnSuccess (p0, p1, p2);
			return __ret;
		}
#pragma warning restore 0169

		
		/// <summary>
		/// Cached method ID for `onSuccess`. The signature's trailing `Z` means a Java boolean
		/// return, read with `CallBooleanMethod`.
		/// </summary>
		IntPtr id_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
		public unsafe bool OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p2)
		{
			if (id_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ == IntPtr.Zero)
				id_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "onSuccess", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)Z");
			// Converts the managed list into a new local Java list reference. This method owns
			// that reference, unlike the other two arguments, which lend their existing handles.
			IntPtr native_p2 = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (p2);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			__args [2] = new JValue (native_p2);
			var __rm = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_onSuccess_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_, __args);
			// The local list reference is deleted only after the Java call has returned, because
			// Java reads the list during the call.
			JNIEnv.DeleteLocalRef (native_p2);
			return __rm;
		}

		/// <summary>
		/// Pairs the Java interface name with this invoker type. It supplies the interface class
		/// for `Validate` and the managed type for `ThresholdType`.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BluetoothPeripheralControllerListener", typeof (IBluetoothPeripheralControllerListenerInvoker));
	}

}
namespace TalreDex.Android.BLE {
	/// <summary>
	/// Holds the three `onFail` arguments exactly as received, behind read-only properties.
	/// </summary>
	public class FailEventArgs : global::System.EventArgs {
		public FailEventArgs (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::TalreDex.Android.BLE.BluetoothError p2)
		{
			this.p0 = p0;
			this.p1 = p1;
			this.p2 = p2;
		}
		global::TalreDex.Android.BLE.BluetoothPeripheralController p0;
		public global::TalreDex.Android.BLE.BluetoothPeripheralController P0 {
			get { return p0; }
		}
		global::TalreDex.Android.BLE.BluetoothPeripheral p1;
		public global::TalreDex.Android.BLE.BluetoothPeripheral P1 {
			get { return p1; }
		}
		global::TalreDex.Android.BLE.BluetoothError p2;
		public global::TalreDex.Android.BLE.BluetoothError P2 {
			get { return p2; }
		}
	}

	/// <summary>
	/// Holds the two `onPeripheralDiscovered` arguments, read-only.
	/// </summary>
	public class PeripheralDiscoveredEventArgs : global::System.EventArgs {
		public PeripheralDiscoveredEventArgs (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}
		global::TalreDex.Android.BLE.BluetoothPeripheralController p0;
		public global::TalreDex.Android.BLE.BluetoothPeripheralController P0 {
			get { return p0; }
		}
		global::TalreDex.Android.BLE.BluetoothPeripheral p1;
		public global::TalreDex.Android.BLE.BluetoothPeripheral P1 {
			get { return p1; }
		}
	}

	/// <summary>
	/// Holds the `onSuccess` arguments. Only `Handled` is writable, so a handler uses it to choose
	/// the boolean that the implementor returns to Java.
	/// </summary>
	public class SuccessEventArgs : global::System.EventArgs {
		public SuccessEventArgs (bool handled, global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p2)
		{
			this.handled = handled;
			this.p0 = p0;
			this.p1 = p1;
			this.p2 = p2;
		}
		/// <summary>
		/// The implementor constructs this with `true`, so it stays true unless a handler clears
		/// it.
		/// </summary>
		bool handled;
		public bool Handled {
			get { return handled; }
			set { this.handled = value; }
		}
		global::TalreDex.Android.BLE.BluetoothPeripheralController p0;
		public global::TalreDex.Android.BLE.BluetoothPeripheralController P0 {
			get { return p0; }
		}
		global::TalreDex.Android.BLE.BluetoothPeripheral p1;
		public global::TalreDex.Android.BLE.BluetoothPeripheral P1 {
			get { return p1; }
		}
		global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p2;
		public global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> P2 {
			get { return p2; }
		}
	}

	/// <summary>
	/// Java-visible listener that forwards each callback to a .NET event field. Its Java
	/// counterpart is registered under the `mono/...Implementor` name.
	/// </summary>
	[Register ("mono/com/caldara/mobile/ble/BluetoothPeripheralControllerListenerImplementor")]
	internal sealed class IBluetoothPeripheralControllerListenerImplementor : global::Java.Lang.Object, IBluetoothPeripheralControllerListener {
		/// <summary>
		/// Object passed as the sender argument to every handler; it is fixed at construction.
		/// </summary>
		object sender;

		/// <summary>
		/// `StartCreateInstance` creates the Java object through its no-argument constructor. The
		/// base takes the returned local reference with `TransferLocalRef`, and
		/// `FinishCreateInstance` completes construction once the managed peer exists.
		/// </summary>
		public IBluetoothPeripheralControllerListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/caldara/mobile/ble/BluetoothPeripheralControllerListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		/// <summary>
		/// Public multicast fields that callers combine with `+=`. Each callback reads its field
		/// once, so a handler added during a callback takes effect from the next callback.
		/// </summary>
		public EventHandler<FailEventArgs> OnFailHandler;
		public EventHandler<PeripheralDiscoveredEventArgs> OnPeripheralDiscoveredHandler;
		public EventHandler<SuccessEventArgs> OnSuccessHandler;

		public void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::TalreDex.Android.BLE.BluetoothError p2)
		{
			// Copying the field to a local means the null check and the invocation use the same
			// delegate, even if the field is changed in between.
			var __h = OnFailHandler;
			if (__h != null)
				__h (sender, new TalreDex.Android.BLE.FailEventArgs (p0, p1, p2));
		}

		public void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1)
		{
			var __h = OnPeripheralDiscoveredHandler;
			if (__h != null)
				__h (sender, new TalreDex.Android.BLE.PeripheralDiscoveredEventArgs (p0, p1));
		}

		/// <summary>
		/// With no handler this returns false. Otherwise `Handled` starts true and all chained
		/// handlers share one args object, so the last write wins. Example: handler A sets it to
		/// false and handler B leaves it alone, so Java receives false.
		/// </summary>
		public bool OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheralController p0, global::TalreDex.Android.BLE.BluetoothPeripheral p1, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p2)
		{
			var __h = OnSuccessHandler;
			if (__h == null)
				return default(bool);
			var __e = new global::TalreDex.Android.BLE.SuccessEventArgs (true, p0, p1, p2);
			__h (sender, __e);
			return __e.Handled;
		}

		/// <summary>
		/// True only when all three handler fields are null. A null `value` would throw
		/// `NullReferenceException` here.
		/// </summary>
		internal static bool __IsEmpty (TalreDex.Android.BLE.IBluetoothPeripheralControllerListenerImplementor value)
		{
			return value.OnFailHandler == null && value.OnPeripheralDiscoveredHandler == null && value.OnSuccessHandler == null;
		}
	}

}
namespace TalreDex.Android.BLE {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BLESharedPrefsManager']"
	[Register ("com/caldara/mobile/ble/BLESharedPrefsManager", DoNotGenerateAcw=true)]
	public class BLESharedPrefsManager : global::Java.Lang.Object {
		/// <summary>
		/// `new` hides the inherited member. It returns the `BLESharedPrefsManager` Java class from
		/// `_members`, which the static property calls rely on.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Unlike the invoker, this returns the declared class from `_members` rather than a
		/// per-instance runtime class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference without creating a new Java object. `transfer` decides
		/// whether this wrapper takes ownership of that reference.
		/// </summary>
		protected BLESharedPrefsManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}


		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BLESharedPrefsManager']/constructor[@name='BLESharedPrefsManager' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BLESharedPrefsManager () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already attached, the Java object exists, so returning here avoids
			// constructing it a second time.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Passes the runtime type, so a managed subclass gets its own matching Java type
			// created rather than the base class.
			var __o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			// Takes ownership of the new local reference before the Java constructor finishes.
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BLESharedPrefsManager']/method[@name='getPassivePeripherals' and count(parameter)=0]/return"
		public static unsafe global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> PassivePeripherals {
			// Getter: calls the static Java `getPassivePeripherals` and wraps the returned `Set`
			// as a managed collection.
			[Register ("getPassivePeripherals", "()Ljava/util/Set;", "")]
			get {
				const string __id = "getPassivePeripherals.()Ljava/util/Set;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// `TransferLocalRef` hands the returned reference to the `JavaSet` wrapper,
					// which then owns it; no separate delete is needed.
					return global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// Setter: converts the managed collection to a Java `Set` and passes it to the static
			// `setPassivePeripherals`.
			[Register ("setPassivePeripherals", "(Ljava/util/Set;)V", "")]
			set {
				const string __id = "setPassivePeripherals.(Ljava/util/Set;)V";
				// Creates a local Java `Set` reference from `value`. The `finally` block below
				// releases it whether or not the call throws.
				IntPtr native_value = global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.ToLocalJniHandle (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
					// Keeps the managed collection reachable until the Java call has finished with
					// the converted set.
					GC.KeepAlive (value);
				}
			}
		}
		
		/// <summary>
		/// Pairs the Java class name with this managed type. It drives the static method calls,
		/// object construction, and the threshold members above.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BLESharedPrefsManager", typeof (BLESharedPrefsManager));
	}
}
