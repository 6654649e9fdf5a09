/*
 * Wraps a Java BLE peripheral controller class so C# code can construct it, read its current
 * peripheral, start pair and read operations with an optional listener, ask whether an operation
 * is in progress, cancel, and call the static enableBluetooth method. Outgoing calls all go
 * through the shared _members table, which finds each Java method by name and JNI signature and
 * invokes it with handle arguments. Incoming calls arrive at static n_ callbacks when Java invokes
 * a method that a managed subclass may override. Each Get...Handler builds its callback's delegate
 * once and caches it in a cb_ field. Object arguments cross as raw handles, and a null reference
 * is sent as a zero handle.
 */
using System;

using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']"
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/BluetoothPeripheralController", DoNotGenerateAcw=true)]
	public class BluetoothPeripheralController : global::Java.Lang.Object {
		/// <summary>
		/// Cached callback delegates, one per overridable Java method. Each field stays null until
		/// its Get...Handler first runs, and is then reused for every later lookup.
		/// </summary>
		static Delegate cb_getBluetoothPeripheral;
		static Delegate cb_cancel;
		static Delegate cb_operationInProgress;
		/// <summary>
		/// Overloads of the same Java method get separate fields, told apart by a suffix built from
		/// their parameter types, because each overload has its own JNI signature and needs its own
		/// callback.
		/// </summary>
		static Delegate cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_;
		static Delegate cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_;
		static Delegate cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_;
		static Delegate cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_;
		static Delegate cb_setPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_;
#pragma warning restore 0169

		/// <summary>
		/// JNI class handle of the Java class, read from the shared _members table, so every
		/// instance sees the same handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Every instance returns the one static _members table, so all of them resolve Java
		/// methods through the same lookups.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, tells the Java.Lang.Object base which Java class and
		/// managed type this wrapper level binds. Both come from _members, so they stay consistent
		/// with the method table.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. transfer says whether
		/// this wrapper takes over the JNI reference or leaves it with the caller. The runtime uses
		/// this form when it must give a managed wrapper to a handle that came from Java.
		/// </summary>
		protected BluetoothPeripheralController (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/constructor[@name='BluetoothPeripheralController' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BluetoothPeripheralController () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when this wrapper already has a handle, so a second Java object is
			// never created for it.
			if (Handle != IntPtr.Zero)
				return;
			// Three ordered steps: StartCreateInstance obtains the Java object for this runtime
			// type, SetHandle binds its local reference to this wrapper, and FinishCreateInstance
			// completes construction with the same "()V" signature. The finishing step works on
			// this wrapper's handle, so the handle must be set first.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/constructor[@name='BluetoothPeripheralController' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.ble.DeprecatedBluetoothPeripheralControllerListener']]"
		[Register (".ctor", "(Lcom/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener;)V", "")]
		public unsafe BluetoothPeripheralController (global::TalreDex.Android.BLE.DeprecatedBluetoothPeripheralControllerListener listener) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// One stack slot per Java parameter. A null listener goes as a zero handle, so the
			// Java constructor receives null.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((object) listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener;)V", ((object) this).GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lcom/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener;)V", this, __args);
			// Keeps the listener wrapper reachable until the Java constructor has returned, so its
			// handle stays valid for the whole call.
			GC.KeepAlive (listener);
		}

		/// <summary>
		/// Named in the Register attribute on the BluetoothPeripheral getter. The runtime asks it
		/// for the native callback to use when Java calls getBluetoothPeripheral on an object whose
		/// managed type overrides the property.
		/// </summary>
		static Delegate GetGetBluetoothPeripheralHandler ()
		{
			if (cb_getBluetoothPeripheral == null)
				cb_getBluetoothPeripheral = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBluetoothPeripheral);
			return cb_getBluetoothPeripheral;
		}

		/// <summary>
		/// Entered from Java: finds the managed wrapper for native__this without taking over the
		/// reference, reads the property (possibly an override), and hands back a new local
		/// reference for Java to own.
		/// </summary>
		static IntPtr n_GetBluetoothPeripheral (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.BluetoothPeripheral);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='getBluetoothPeripheral' and count(parameter)=0]"
		public virtual unsafe global::TalreDex.Android.BLE.BluetoothPeripheral BluetoothPeripheral {
			[Register ("getBluetoothPeripheral", "()Lcom/caldara/mobile/ble/BluetoothPeripheral;", "GetGetBluetoothPeripheralHandler")]
			get {
				// The id is the method name, a dot, then the JNI signature. It must match the Java
				// declaration exactly or the lookup fails. Every other id in this class follows
				// the same pattern.
				const string __id = "getBluetoothPeripheral.()Lcom/caldara/mobile/ble/BluetoothPeripheral;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef makes the returned wrapper take over the local reference from
				// the call, so that reference is released with the wrapper. A null Java result
				// gives a null wrapper.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
			return cb_cancel;
		}

		/// <summary>
		/// A Java-side cancel on a managed subclass lands here and forwards to the virtual Cancel,
		/// so the override runs instead of the binding.
		/// </summary>
		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='cancel' and count(parameter)=0]"
		[Register ("cancel", "()V", "GetCancelHandler")]
		public virtual unsafe void Cancel ()
		{
			const string __id = "cancel.()V";
			// The Java method takes no arguments, so null replaces the argument buffer.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='enableBluetooth' and count(parameter)=0]"
		[Register ("enableBluetooth", "()V", "")]
		public static unsafe void EnableBluetooth ()
		{
			// Static Java method, called on the class through StaticMethods. It needs no instance
			// and has no callback handler in its Register attribute, since it cannot be overridden
			// from C#.
			const string __id = "enableBluetooth.()V";
			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		static Delegate GetOperationInProgressHandler ()
		{
			if (cb_operationInProgress == null)
				cb_operationInProgress = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_OperationInProgress);
			return cb_operationInProgress;
		}

		static bool n_OperationInProgress (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The override's bool result goes straight back to Java as the method's boolean
			// result.
			return __this.OperationInProgress ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='operationInProgress' and count(parameter)=0]"
		[Register ("operationInProgress", "()Z", "GetOperationInProgressHandler")]
		public virtual unsafe bool OperationInProgress ()
		{
			const string __id = "operationInProgress.()Z";
			// The flag is read from the Java object on every call; this wrapper keeps no state of
			// its own for it.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		}

		static Delegate GetPairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_PairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		/// <summary>
		/// Both handles belong to the Java caller, hence DoNotTransfer. A zero peripheral handle
		/// arrives as a null wrapper, and the override must handle that.
		/// </summary>
		static bool n_PairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheral)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.PairPeripheral (peripheral);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='pairPeripheral' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("pairPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;)Z", "GetPairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe bool PairPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			const string __id = "pairPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheral;)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null peripheral becomes a zero handle, so Java receives null; any check on it is
			// left to the Java method.
			__args [0] = new JniArgumentValue ((object) peripheral == null ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			// Keeps peripheral reachable until the Java call has returned, so its handle cannot be
			// finalized while Java still uses it.
			GC.KeepAlive (peripheral);
			return __rm;
		}

		static Delegate GetPairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_Handler ()
		{
			if (cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_ == null)
				cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_PairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_);
			return cb_pairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_;
		}

		static bool n_PairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheral, IntPtr native_listener)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// The listener handle is wrapped as the interface type. The interface's Register
			// attribute names an invoker type, which the runtime uses when the listener is
			// implemented in Java.
			global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener listener = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.PairPeripheral (peripheral, listener);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='pairPeripheral' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheralControllerListener']]"
		[Register ("pairPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothPeripheralControllerListener;)Z", "GetPairPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_Handler")]
		public virtual unsafe bool PairPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener listener)
		{
			const string __id = "pairPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothPeripheralControllerListener;)Z";
			// Two slots, in JNI signature order: peripheral first, then listener. Swapping them
			// would hand each object to the wrong Java parameter.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((object) peripheral == null ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			// A non-null listener must derive from Java.Lang.Object, because this cast to reach
			// its Handle throws InvalidCastException for any other implementation of the
			// interface.
			__args [1] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			GC.KeepAlive (peripheral);
			// Both wrappers are held until the Java call returns. Dropping either KeepAlive would
			// let the collector finalize that object during the call.
			GC.KeepAlive (listener);
			return __rm;
		}

		static Delegate GetReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
		{
			if (cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_ == null)
				cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_ReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_);
			return cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_;
		}

		static bool n_ReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheral)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			// Same path as the one-argument pair callback, but it forwards to the virtual
			// ReadFromPeripheral.
			bool __ret = __this.ReadFromPeripheral (peripheral);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='readFromPeripheral' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheral']]"
		[Register ("readFromPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;)Z", "GetReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Handler")]
		public virtual unsafe bool ReadFromPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheral peripheral)
		{
			const string __id = "readFromPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheral;)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((object) peripheral == null ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			// Same argument handling as the one-argument PairPeripheral. Only the id differs, so
			// the boolean comes from the Java readFromPeripheral method.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			GC.KeepAlive (peripheral);
			return __rm;
		}

		static Delegate GetReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_Handler ()
		{
			if (cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_ == null)
				cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_ReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_);
			return cb_readFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_;
		}

		static bool n_ReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheral, IntPtr native_listener)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.BluetoothPeripheral peripheral = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener listener = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			// Forwards to the two-argument overload, so a subclass that overrides only the
			// one-argument form is not reached from here.
			bool __ret = __this.ReadFromPeripheral (peripheral, listener);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='readFromPeripheral' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.ble.BluetoothPeripheral'] and parameter[2][@type='com.caldara.mobile.ble.BluetoothPeripheralControllerListener']]"
		[Register ("readFromPeripheral", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothPeripheralControllerListener;)Z", "GetReadFromPeripheral_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothPeripheralControllerListener_Handler")]
		public virtual unsafe bool ReadFromPeripheral (global::TalreDex.Android.BLE.BluetoothPeripheral peripheral, global::TalreDex.Android.BLE.IBluetoothPeripheralControllerListener listener)
		{
			const string __id = "readFromPeripheral.(Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothPeripheralControllerListener;)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((object) peripheral == null ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			// Same precondition as in PairPeripheral: a non-null listener must derive from
			// Java.Lang.Object or this cast throws.
			__args [1] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			GC.KeepAlive (peripheral);
			GC.KeepAlive (listener);
			return __rm;
		}

		static Delegate GetSetPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_Handler ()
		{
			if (cb_setPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_ == null)
				cb_setPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_);
			return cb_setPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_;
		}

		static void n_SetPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::TalreDex.Android.BLE.BluetoothPeripheralController __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheralController> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The listener here is the deprecated class type, not the interface, matching the
			// parameter type in this method's JNI signature.
			global::TalreDex.Android.BLE.DeprecatedBluetoothPeripheralControllerListener listener = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.DeprecatedBluetoothPeripheralControllerListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.SetPeripheralControllerListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BluetoothPeripheralController']/method[@name='setPeripheralControllerListener' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.ble.DeprecatedBluetoothPeripheralControllerListener']]"
		[Register ("setPeripheralControllerListener", "(Lcom/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener;)V", "GetSetPeripheralControllerListener_Lcom_talredex_ble_DeprecatedBluetoothPeripheralControllerListener_Handler")]
		public virtual unsafe void SetPeripheralControllerListener (global::TalreDex.Android.BLE.DeprecatedBluetoothPeripheralControllerListener listener)
		{
			const string __id = "setPeripheralControllerListener.(Lcom/caldara/mobile/ble/DeprecatedBluetoothPeripheralControllerListener;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null listener goes to Java as a zero handle, so Java receives null.
			__args [0] = new JniArgumentValue ((object) listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Holds the listener until the Java call returns, so its handle stays valid while Java
			// stores or uses it.
			GC.KeepAlive (listener);
		}

		/// <summary>
		/// Single table for this class. It binds the Java class name to this managed type and holds
		/// the method lookups used by every member above. The name must match the class's Register
		/// attribute.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BluetoothPeripheralController", typeof (BluetoothPeripheralController));
	}
}
