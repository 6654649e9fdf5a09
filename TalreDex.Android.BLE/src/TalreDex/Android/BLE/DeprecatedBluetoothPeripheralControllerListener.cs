/*
 * Wraps a Java listener class for peripheral-controller events, so managed code can call its Java
 * methods and can also subclass it to receive those events. Each Java method has three parts: a
 * public virtual method that calls into Java through the shared _members table, a static n_ method
 * that Java calls back into, and a delegate that a Get…Handler method creates and caches and that
 * the Register attribute names. A call from Java lands in n_, which finds the managed peers of the
 * receiver and of the arguments and then calls the virtual method, so a managed override runs. A
 * call from managed code passes raw JNI handles and keeps the wrappers alive until Java returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']"
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener", DoNotGenerateAcw=true)]
	public class DeprecatedBluetoothPeripheralControllerListener : global::Java.Lang.Object {

		/// <summary>
		/// Shared JNI metadata for the Java class: every instance call below looks up its method ID
		/// here by its __id key, and the class handle and managed type exposed by the properties
		/// below come from it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener", typeof (DeprecatedBluetoothPeripheralControllerListener));

		/// <summary>
		/// Raw JNI handle of the Java class itself, not of any instance, read from the shared
		/// _members.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Lets the Java.Lang.Object base resolve methods through this class's member table instead
		/// of the base class's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the binding runtime which Java class and managed
		/// type this wrapper stands for, so it can tell an instance of this exact type from an
		/// instance of a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java instance that already exists; transfer says whether
		/// the wrapper takes over the given reference or only borrows it.
		/// </summary>
		protected DeprecatedBluetoothPeripheralControllerListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/constructor[@name='DeprecatedBluetoothPeripheralControllerListener' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe DeprecatedBluetoothPeripheralControllerListener ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call starts with no handle, so a non-zero Handle here means the peer was
			// already bound while the object was being activated from the Java side, and creating
			// a second Java object must be skipped.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o;
				// Passing GetType() lets a managed subclass get an instance of its own Java class
				// instead of this one; the descriptor ()V selects the Java constructor that takes
				// no arguments.
				o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// The handle is set before FinishCreateInstance, which runs the Java constructor,
				// so this object can already be found by its handle; TransferLocalRef makes the
				// wrapper the owner of the local reference it receives.
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Cached marshaling delegate for didCancelReadingForPeripheral; it stays null until the
		/// runtime first asks for the handler and is then reused on every later request.
		/// </summary>
		static Delegate cb_didCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on DidCancelReadingForPeripheral; the runtime calls it
		/// by that name when a managed subclass overrides the method and its native callback has to
		/// be registered with Java.
		/// </summary>
		static Delegate GetDidCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			// JNINativeWrapper.CreateDelegate wraps the callback so that a managed exception is
			// caught at the native boundary; the Action takes the JNI environment, the receiver,
			// and one pointer per Java argument, four pointers in all for two arguments.
			if (cb_didCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_didCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_DidCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_didCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// Entry point from Java: native__this and the arguments are references owned by the Java
		/// caller, which is why each is wrapped with DoNotTransfer and none is released here.
		/// </summary>
		static void n_DidCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// The call goes through the virtual method, so a managed subclass's override receives
			// the event with the resolved wrappers.
			__this.DidCancelReadingForPeripheral (peripheralController, peripheral);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='didCancelReadingForPeripheral' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("didCancelReadingForPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetDidCancelReadingForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe void DidCancelReadingForPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			// Key in the form name.signature; _members caches the JNI method ID under it, so the
			// string must match the Java name and descriptor exactly or the lookup fails at run
			// time.
			const string __id = "didCancelReadingForPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V";
			try {
				// The arguments live on the stack only for the length of the call, so no heap
				// allocation is made per call; the two slots match the two parameters in the
				// descriptor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null wrapper is passed as a zero handle, which Java receives as null.
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				// On an instance of this exact class the call is dispatched virtually; on a
				// managed subclass the runtime calls the Java method non-virtually, so a base call
				// from an override reaches the Java implementation instead of looping back into
				// the override.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Only raw handles were passed, so the wrappers must stay reachable until Java
				// returns; otherwise the collector could finalize a wrapper and release its handle
				// in the middle of the call.
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
			}
		}

		/// <summary>
		/// The same lazy cache for didNotPairPeripheral, which carries a third argument, a
		/// BluetoothError.
		/// </summary>
		static Delegate cb_didNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute on DidNotPairPeripheral; the first request
		/// creates the delegate and later requests return the cached one.
		/// </summary>
		static Delegate GetDidNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler ()
		{
			// This Action has five pointers: the JNI environment, the receiver, and the three Java
			// arguments in the order the descriptor lists them.
			if (cb_didNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == null)
				cb_didNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_DidNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_);
			return cb_didNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
		}

		static void n_DidNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral, IntPtr native_error)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// The error wrapper is resolved the same way as the first two arguments and handed on
			// in the position the Java signature gives it.
			var error = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError> (native_error, JniHandleOwnership.DoNotTransfer);
			__this.DidNotPairPeripheral (peripheralController, peripheral, error);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='didNotPairPeripheral' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='com.caldara.mobile.ble.BluetoothError']]"
		[Register ("didNotPairPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V", "GetDidNotPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler")]
		public virtual unsafe void DidNotPairPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::TalreDex.Android.BLE.BluetoothError error)
		{
			// The descriptor ends in V, so the call below uses the void invoker and returns
			// nothing to the caller.
			const string __id = "didNotPairPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V";
			try {
				// Three slots, one per parameter, filled in descriptor order; reordering them
				// would pass the wrong object to each Java parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				__args [2] = new JniArgumentValue (error == null ? IntPtr.Zero : error.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// All three wrappers, error included, are kept alive, because each was passed to
				// Java only as a handle.
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
				GC.KeepAlive (error);
			}
		}

		/// <summary>
		/// Delegate cache for didPairPeripheral, filled the first time the runtime asks the handler
		/// below for it.
		/// </summary>
		static Delegate cb_didPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
		/// <summary>
		/// The string name of this method appears in the Register attribute on DidPairPeripheral;
		/// renaming one without the other breaks callback registration for subclasses.
		/// </summary>
		static Delegate GetDidPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_didPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_didPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_DidPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_didPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// The receiver handle is mapped back to its managed peer, so the override runs on the
		/// managed object that backs this Java instance, with whatever state that object holds.
		/// </summary>
		static void n_DidPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			__this.DidPairPeripheral (peripheralController, peripheral);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='didPairPeripheral' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("didPairPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetDidPairPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe void DidPairPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			// This must match the Register attribute's name and signature; a mismatch shows up
			// only when the method ID is first looked up.
			const string __id = "didPairPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				// Same dispatch rule as the other calls: virtual for this exact class, non-virtual
				// into the Java implementation for a managed subclass.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
			}
		}

		/// <summary>
		/// Delegate cache for isPairing, created on first request and then reused.
		/// </summary>
		static Delegate cb_isPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
		/// <summary>
		/// Called by the runtime through the handler name in the Register attribute on IsPairing.
		/// </summary>
		static Delegate GetIsPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_isPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_isPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_IsPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_isPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// Despite its is prefix, this callback returns void, as the Action type and the V in the
		/// descriptor show, so there is no answer to pass back to Java.
		/// </summary>
		static void n_IsPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual IsPairing, so an override is told that pairing is under way
			// for the given controller and peripheral.
			__this.IsPairing (peripheralController, peripheral);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='isPairing' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("isPairing", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetIsPairing_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe void IsPairing (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			// The descriptor takes the controller and the peripheral and returns void, like
			// pairing completion, not a boolean.
			const string __id = "isPairing.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				// Calls isPairing on the Java side with the two handles; a null argument arrives
				// in Java as null.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
			}
		}

		/// <summary>
		/// Delegate cache for isReadyToReadFromPeripheral, built once on first request.
		/// </summary>
		static Delegate cb_isReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute on IsReadyToReadFromPeripheral.
		/// </summary>
		static Delegate GetIsReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_isReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_isReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_IsReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_isReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// Another void callback with two arguments; the receiver and both arguments are borrowed
		/// from the Java caller with DoNotTransfer.
		/// </summary>
		static void n_IsReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// Control passes to the managed override, if there is one, with the resolved
			// controller and peripheral.
			__this.IsReadyToReadFromPeripheral (peripheralController, peripheral);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='isReadyToReadFromPeripheral' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("isReadyToReadFromPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetIsReadyToReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe void IsReadyToReadFromPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			// The descriptor returns V even though the name reads like a question, so the call
			// below uses the void invoker.
			const string __id = "isReadyToReadFromPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				// Goes to Java with the receiver and two handles; on a managed subclass it reaches
				// the Java implementation directly.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
			}
		}

		/// <summary>
		/// Delegate cache for readingFailedForPeripheral, the second callback that also carries a
		/// BluetoothError.
		/// </summary>
		static Delegate cb_readingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on ReadingFailedForPeripheral and asked for by the
		/// runtime when a subclass overrides that method.
		/// </summary>
		static Delegate GetReadingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler ()
		{
			if (cb_readingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == null)
				cb_readingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_ReadingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_);
			return cb_readingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
		}

		/// <summary>
		/// Five pointers arrive: the JNI environment, the receiver, the controller, the peripheral
		/// and the error.
		/// </summary>
		static void n_ReadingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral, IntPtr native_error)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// The error is resolved to its managed wrapper like the other arguments before the
			// override sees it.
			var error = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError> (native_error, JniHandleOwnership.DoNotTransfer);
			__this.ReadingFailedForPeripheral (peripheralController, peripheral, error);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='readingFailedForPeripheral' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='com.caldara.mobile.ble.BluetoothError']]"
		[Register ("readingFailedForPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V", "GetReadingFailedForPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler")]
		public virtual unsafe void ReadingFailedForPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::TalreDex.Android.BLE.BluetoothError error)
		{
			// This key must match the attribute's signature exactly, including the BluetoothError
			// parameter, for the method ID lookup to succeed.
			const string __id = "readingFailedForPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				// Slot 2 carries the error handle, or zero when error is null, matching the third
				// parameter of the descriptor.
				__args [2] = new JniArgumentValue (error == null ? IntPtr.Zero : error.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
				// error joins the other two in being kept alive until the Java call returns.
				GC.KeepAlive (error);
			}
		}

		/// <summary>
		/// Delegate cache for shouldSubmitReadingsFromPeripheral, the only callback here that
		/// returns a value.
		/// </summary>
		static Delegate cb_shouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute on ShouldSubmitReadingsFromPeripheral.
		/// </summary>
		static Delegate GetShouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler ()
		{
			// Unlike the others this is a Func returning bool, matching the Z return in the
			// descriptor, so the override's answer goes back to Java as a boolean.
			if (cb_shouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ == null)
				cb_shouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_ShouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_);
			return cb_shouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
		}

		/// <summary>
		/// The extra native_records pointer refers to a java.util.List of records borrowed from the
		/// Java caller.
		/// </summary>
		static bool n_ShouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheralController, IntPtr native_peripheral, IntPtr native_records)
		{
			var __this = global::Java.Lang.Object.GetObject<DeprecatedBluetoothPeripheralControllerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var peripheralController = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (native_peripheralController, JniHandleOwnership.DoNotTransfer);
			var peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// The Java list is wrapped as a JavaList of BaseRecord with DoNotTransfer, so the
			// reference stays with the Java caller.
			var records = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.FromJniHandle (native_records, JniHandleOwnership.DoNotTransfer);
			// The override's result is returned unchanged to Java, which receives it as the Z
			// value of the callback.
			bool __ret = __this.ShouldSubmitReadingsFromPeripheral (peripheralController, peripheral, records);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='DeprecatedBluetoothPeripheralControllerListener']/method[@name='shouldSubmitReadingsFromPeripheral' and count(parameter)=3 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheralController'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[3][@type='java.util.List&lt;com.caldara.mobile.record.BaseRecord&gt;']]"
		[Register ("shouldSubmitReadingsFromPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)Z", "GetShouldSubmitReadingsFromPeripheral_Lcom_talredex_ble_BluetoothPeripheralController_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler")]
		public virtual unsafe bool ShouldSubmitReadingsFromPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheralController peripheralController, global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> records)
		{
			// The descriptor ends in Z, so the call below uses the boolean invoker and its result
			// is this method's return value.
			const string __id = "shouldSubmitReadingsFromPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheralController;Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)Z";
			// Converts the managed list into a Java list reference before the call; the result is
			// a local reference owned by this method, which is why the finally block deletes it.
			IntPtr native_records = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (records);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (peripheralController == null ? IntPtr.Zero : peripheralController.Handle);
				__args [1] = new JniArgumentValue (peripheral == null ? IntPtr.Zero : peripheral.Handle);
				// The list goes in as the prepared handle, not through a null check on a wrapper
				// like the other two arguments.
				__args [2] = new JniArgumentValue (native_records);
				// On a managed subclass this is the Java implementation's answer, not the
				// override's, since the call is made non-virtually.
				bool __ret = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __ret;
			} finally {
				// Deleted even when the call throws, since a local reference not freed here would
				// stay in the current JNI frame until that frame ends.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_records);
				GC.KeepAlive (peripheralController);
				GC.KeepAlive (peripheral);
				// records is kept alive along with the two wrappers until the Java call has
				// finished.
				GC.KeepAlive (records);
			}
		}
	}
}
