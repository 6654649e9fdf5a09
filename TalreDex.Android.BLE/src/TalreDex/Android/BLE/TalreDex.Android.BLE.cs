/*
 * Managed wrappers let C# use three Java classes through JNI: a runtime exception that carries a
 * byte array, an enum of Bluetooth error values, and a broadcast receiver. Each type keeps a
 * static JniPeerMembers in _members, keyed by the Java class name. class_ref, ThresholdClass and
 * ThresholdType read from it, and every constructor, method and field access is dispatched through
 * it. The public constructors follow one order: StartCreateInstance, then SetHandle, then
 * FinishCreateInstance. Java methods that Java code can call back into (getBytes, onReceive) are
 * wired through a Get...Handler method, named in the Register attribute. That method caches a
 * delegate which turns raw JNI pointers into managed objects and calls the managed virtual method.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE {
	/// <summary>
	/// The Register attribute ties this type to its Java class. DoNotGenerateAcw=true means no Java
	/// callable wrapper is emitted for it, so the Java class must already exist.
	/// </summary>
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/RACPException", DoNotGenerateAcw=true)]
	public class RACPException : global::Java.Lang.RuntimeException {
		/// <summary>
		/// Holds the delegate built by GetGetBytesHandler. It stays null until the runtime first
		/// asks for the getBytes handler.
		/// </summary>
		static System.Delegate cb_getBytes;
		/// <summary>
		/// Gives the raw JNI class handle of the bound Java class, resolved through _members.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returns this type's own _members, so base-class lookups resolve methods against this
		/// Java class and not against RuntimeException.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType together tell the base peer which Java class and which
		/// managed type mark this binding level.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. transfer decides whether the wrapper takes over
		/// the reference it is given.
		/// </summary>
		protected RACPException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The JNI signature ([B)V means the constructor takes one byte[] and returns void.
		/// </summary>
		[Register (".ctor", "([B)V", "")]
		public unsafe RACPException (byte[] bytes) : base ((global::System.IntPtr) global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already non-zero when the Java object existed before this constructor body
			// ran. Returning here keeps a second Java instance from being created.
			if (Handle != IntPtr.Zero)
				return;

			// Copies the managed bytes into a new Java byte[] held as a local reference, which is
			// passed as the only constructor argument.
			IntPtr native_bytes = global::Android.Runtime.JNIEnv.NewArray (bytes);
			try {
				// The argument buffer lives on the stack and is only valid for the duration of
				// this constructor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_bytes);
				// StartCreateInstance yields the Java object. SetHandle must run next so the peer
				// owns that reference before FinishCreateInstance completes construction with the
				// same arguments.
				var __r = _members.InstanceMethods.StartCreateInstance ("([B)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("([B)V", this, __args);
			} finally {
				if (bytes != null) {
					// Copies the Java array back into bytes, so any change the Java constructor
					// made is visible to the caller. The local reference is then released. This
					// happens only when bytes is non-null.
					global::Android.Runtime.JNIEnv.CopyArray (native_bytes, bytes);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_bytes);
				}
			}
		}

		[Register (".ctor", "(Ljava/lang/String;[B)V", "")]
		public unsafe RACPException (string message, byte[] bytes) : base ((global::System.IntPtr) global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The message becomes a Java string local reference. Unlike the byte array, the
			// finally block deletes it unconditionally.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			IntPtr native_bytes = global::Android.Runtime.JNIEnv.NewArray (bytes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_message);
				__args [1] = new JniArgumentValue (native_bytes);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;[B)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;[B)V", this, __args);
			} finally {
				// Releases the string reference whether or not construction succeeded.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
				if (bytes != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_bytes, bytes);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_bytes);
				}
			}
		}

		[Register (".ctor", "(Ljava/lang/String;Ljava/lang/Throwable;[B)V", "")]
		public unsafe RACPException (string message, global::Java.Lang.Throwable cause, byte[] bytes) : base ((global::System.IntPtr) global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			IntPtr native_bytes = global::Android.Runtime.JNIEnv.NewArray (bytes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_message);
				// A null cause is passed as a null Java reference rather than failing.
				__args [1] = new JniArgumentValue ((cause == null) ? IntPtr.Zero : cause.Handle);
				__args [2] = new JniArgumentValue (native_bytes);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/Throwable;[B)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/Throwable;[B)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
				if (bytes != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_bytes, bytes);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_bytes);
				}
			}
		}

		[Register (".ctor", "(Ljava/lang/Throwable;[B)V", "")]
		public unsafe RACPException (global::Java.Lang.Throwable cause, byte[] bytes) : base ((global::System.IntPtr) global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_bytes = global::Android.Runtime.JNIEnv.NewArray (bytes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Same null handling for cause as in the three-argument constructor.
				__args [0] = new JniArgumentValue ((cause == null) ? IntPtr.Zero : cause.Handle);
				__args [1] = new JniArgumentValue (native_bytes);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/Throwable;[B)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/Throwable;[B)V", this, __args);
			} finally {
				if (bytes != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_bytes, bytes);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_bytes);
				}
			}
		}

		/// <summary>
		/// The runtime calls this method, which is named in the Register attribute on GetBytes, to
		/// get the native callback for Java's getBytes. The delegate is created on first call and
		/// reused afterwards.
		/// </summary>
		static Delegate GetGetBytesHandler ()
		{
			if (cb_getBytes == null)
				cb_getBytes = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBytes);
			return cb_getBytes;
		}

		/// <summary>
		/// Entry point when Java calls getBytes. It resolves the managed peer without taking
		/// ownership of native__this and calls GetBytes, which may be a managed override. It
		/// returns a fresh Java array as a local reference.
		/// </summary>
		static IntPtr n_GetBytes (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.BLE.RACPException __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.RACPException> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.NewArray (__this.GetBytes ());
		}

		[Register ("getBytes", "()[B", "GetGetBytesHandler")]
		public virtual unsafe byte[] GetBytes ()
		{
			// The key "name.signature" identifies the Java method inside _members.
			const string __id = "getBytes.()[B";
			try {
				// Virtual invocation, so a Java subclass's getBytes runs if present. GetArray
				// converts the returned byte[] to a managed array and, with TransferLocalRef,
				// releases the local reference.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return (byte[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
			}
		}

		/// <summary>
		/// Binds this managed type to its Java class name. Every member above routes its JNI calls
		/// through this instance.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/RACPException", typeof (RACPException));
	}

	/// <summary>
	/// Sealed wrapper over a Java enum. The only constructor is internal, so instances are obtained
	/// only from the static properties, ValueOf or Values.
	/// </summary>
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/BluetoothError", DoNotGenerateAcw=true)]
	public sealed class BluetoothError : global::Java.Lang.Enum {

		[Register ("BluetoothTurnedOff")]
		public static global::TalreDex.Android.BLE.BluetoothError BluetoothTurnedOff {
			get {
				// Each access reads the Java static field by its "name.signature" key and wraps
				// the result. Nothing is cached on the managed side, so every get goes back
				// through JNI.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("BluetoothTurnedOff.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Cancelled")]
		public static global::TalreDex.Android.BLE.BluetoothError Cancelled {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("Cancelled.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("CommunicationFailure")]
		public static global::TalreDex.Android.BLE.BluetoothError CommunicationFailure {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("CommunicationFailure.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("ConnectionFailure")]
		public static global::TalreDex.Android.BLE.BluetoothError ConnectionFailure {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("ConnectionFailure.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("ConnectionTimeout")]
		public static global::TalreDex.Android.BLE.BluetoothError ConnectionTimeout {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("ConnectionTimeout.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Here the Java field is INVALID_LICENSE while the C# property is InvalidLicense. The
		/// other constants keep the same name on both sides.
		/// </summary>
		[Register ("INVALID_LICENSE")]
		public static global::TalreDex.Android.BLE.BluetoothError InvalidLicense {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("INVALID_LICENSE.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("InvalidPermissions")]
		public static global::TalreDex.Android.BLE.BluetoothError InvalidPermissions {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("InvalidPermissions.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("NoReading")]
		public static global::TalreDex.Android.BLE.BluetoothError NoReading {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("NoReading.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("NoUser")]
		public static global::TalreDex.Android.BLE.BluetoothError NoUser {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("NoUser.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("PairingFailure")]
		public static global::TalreDex.Android.BLE.BluetoothError PairingFailure {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("PairingFailure.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("ReadingTimeout")]
		public static global::TalreDex.Android.BLE.BluetoothError ReadingTimeout {
			get {
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError>(_members.StaticFields.GetObjectValue("ReadingTimeout.Lcom/caldara/mobile/ble/BluetoothError;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static new IntPtr class_ref {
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
		/// Used when Java hands back an enum constant; transfer controls ownership of
		/// javaReference.
		/// </summary>
		internal BluetoothError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		public unsafe string Message {
			[Register ("getMessage", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getMessage.()Ljava/lang/String;";
				try {
					// Called as an abstract method, so the Java implementation supplied for the
					// specific constant runs. The result string's local reference is freed once it
					// is converted.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		[Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/ble/BluetoothError;", "")]
		public static unsafe global::TalreDex.Android.BLE.BluetoothError ValueOf (string name)
		{
			// The name is converted to a Java string and freed in the outer finally, after the
			// lookup finishes.
			IntPtr native_name = global::Android.Runtime.JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/ble/BluetoothError;";
				try {
					// Java's Enum.valueOf throws for a name that matches no constant, and that
					// Java exception surfaces to the caller.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
			}
		}

		[Register ("values", "()[Lcom/caldara/mobile/ble/BluetoothError;", "")]
		public static unsafe global::TalreDex.Android.BLE.BluetoothError[] Values ()
		{
			const string __id = "values.()[Lcom/caldara/mobile/ble/BluetoothError;";
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// Java's values() returns a new array on each call, which is converted here into a
				// managed array of wrappers.
				return (global::TalreDex.Android.BLE.BluetoothError[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.BLE.BluetoothError));
			} finally {
			}
		}

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BluetoothError", typeof (BluetoothError));
	}

	/// <summary>
	/// Managed peer of a Java BroadcastReceiver subclass, exposing its action constant and routing
	/// onReceive between Java and managed code.
	/// </summary>
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/BluetoothServiceStopReceiver", DoNotGenerateAcw=true)]
	public class BluetoothServiceStopReceiver : global::Android.Content.BroadcastReceiver {

		/// <summary>
		/// The value is a compile-time copy of the Java field ACTION_STOP_BLUETOOTH_SERVICE. A
		/// change on the Java side is not picked up until this constant is updated.
		/// </summary>
		[Register ("ACTION_STOP_BLUETOOTH_SERVICE")]
		public const string ActionStopBluetoothService = (string) "com.caldara.mobile.ble.STOP_BLUETOOTH_SERVICE";
		/// <summary>
		/// Cache for the onReceive callback delegate. It stays null until the runtime requests the
		/// handler.
		/// </summary>
		static Delegate cb_onReceive_Landroid_content_Context_Landroid_content_Intent_;
		internal static new IntPtr class_ref {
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

		protected BluetoothServiceStopReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Creates a new Java receiver with its no-argument constructor, unless a Java object
		/// already backs this peer.
		/// </summary>
		[Register (".ctor", "()V", "")]
		public unsafe BluetoothServiceStopReceiver () : base ((global::System.IntPtr) global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Named in the Register attribute on OnReceive, so the runtime can route Java onReceive
		/// calls to managed code. The delegate is built once and reused.
		/// </summary>
		static Delegate GetOnReceive_Landroid_content_Context_Landroid_content_Intent_Handler ()
		{
			if (cb_onReceive_Landroid_content_Context_Landroid_content_Intent_ == null)
				cb_onReceive_Landroid_content_Context_Landroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnReceive_Landroid_content_Context_Landroid_content_Intent_);
			return cb_onReceive_Landroid_content_Context_Landroid_content_Intent_;
		}

		/// <summary>
		/// Called from Java. It wraps this, the context and the intent without taking ownership of
		/// their references, then calls OnReceive so that a managed override receives the
		/// broadcast.
		/// </summary>
		static void n_OnReceive_Landroid_content_Context_Landroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_intent)
		{
			global::TalreDex.Android.BLE.BluetoothServiceStopReceiver __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothServiceStopReceiver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Intent p1 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_intent, JniHandleOwnership.DoNotTransfer);
			__this.OnReceive (p0, p1);
		}

		[Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "GetOnReceive_Landroid_content_Context_Landroid_content_Intent_Handler")]
		public override unsafe void OnReceive (global::Android.Content.Context context, global::Android.Content.Intent intent)
		{
			// Lookup key for Java's onReceive with the (Context, Intent) void signature.
			const string __id = "onReceive.(Landroid/content/Context;Landroid/content/Intent;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Null arguments are passed to Java as null references; otherwise the wrappers'
				// JNI handles are passed.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue ((intent == null) ? IntPtr.Zero : ((global::Java.Lang.Object) intent).Handle);
				// Virtual invocation, so a managed subclass calling base.OnReceive reaches the
				// Java implementation.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps context and intent reachable until the JNI call returns, so their handles
				// stay valid during the call.
				GC.KeepAlive (context);
				GC.KeepAlive (intent);
			}
		}

		/// <summary>
		/// Binds this receiver type to its Java class. Constructors and OnReceive resolve through
		/// it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BluetoothServiceStopReceiver", typeof (BluetoothServiceStopReceiver));
	}
}
