/*
 * Exposes a Java Bluetooth manager singleton to managed code through JNI, and lets the two sides
 * call each other through a listener interface. Calls from managed code go through the cached
 * JniPeerMembers in _members, which looks up each Java method by its "name.signature" string. In
 * the other direction, a Java listener object is wrapped by IBluetoothListenerInvoker. Java calls
 * reach managed code through the static n_* callbacks. The five public events share one
 * IBluetoothListenerImplementor, which is registered with SetBluetoothListener when the first
 * handler is added and unregistered once every handler field on it is empty again.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE {
	/// <summary>
	/// The Register attribute binds this managed type to the named Java class, so JNI lookups and
	/// object wrapping resolve to it; DoNotGenerateAcw=true means no Java callable wrapper is
	/// produced for it.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/caldara/mobile/ble/PassiveBluetoothManager", DoNotGenerateAcw=true)]
	public sealed class PassiveBluetoothManager : global::Java.Lang.Object {
		/// <summary>
		/// Shared by every member of this class: it holds the Java class reference and caches
		/// method IDs keyed by the "name.signature" strings passed to InvokeObjectMethod and
		/// InvokeAbstractVoidMethod below.
		/// </summary>
		internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/PassiveBluetoothManager", typeof (global::TalreDex.Android.BLE.PassiveBluetoothManager));

		/// <summary>
		/// Inside IBluetoothListenerInvoker an instance field of the same name hides this property,
		/// so code there that uses class_ref gets the object's runtime class, not this one.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The Java.Interop runtime reads this to find the method cache for calls made on this
		/// instance.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// The Java.Lang.Object machinery compares a call against this class and ThresholdType to
		/// decide how to dispatch it.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this constructor to wrap an existing Java reference; transfer says
		/// whether ownership of the reference passes to the new wrapper.
		/// </summary>
		internal PassiveBluetoothManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Each read calls the static getInstance on the Java side. TransferLocalRef hands the
		/// returned local reference to GetObject, which takes ownership of it, so nothing has to be
		/// freed here. GetObject may return a wrapper that already exists for the same Java object
		/// rather than a new one.
		/// </summary>
		public unsafe static global::TalreDex.Android.BLE.PassiveBluetoothManager Instance {
			[global::Android.Runtime.Register ("getInstance", "()Lcom/caldara/mobile/ble/PassiveBluetoothManager;", "")]
			get {
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getInstance.()Lcom/caldara/mobile/ble/PassiveBluetoothManager;", null);
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);			}
		}

		public unsafe global::TalreDex.Android.NotificationParams NotificationParams {
			[global::Android.Runtime.Register ("getNotificationParams", "()Lcom/caldara/mobile/NotificationParams;", "")]
			get {
				// The call is made virtually on this Java object. The result is wrapped as a
				// NotificationParams, or is null when Java returns null.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getNotificationParams.()Lcom/caldara/mobile/NotificationParams;", this, null);
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.NotificationParams> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setNotificationParams", "(Lcom/caldara/mobile/NotificationParams;)V", "")]
			set {
				// This setter and the two-argument SetNotificationParams call different Java
				// methods; this one passes no restartScan flag.
				const string __id = "setNotificationParams.(Lcom/caldara/mobile/NotificationParams;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value is sent as IntPtr.Zero, which Java receives as null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
				// Keeps value reachable until the JNI call returns, so its Java handle cannot be
				// released while Java is still using it.
				GC.KeepAlive (value);
			}
		}

		public unsafe global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> PassivePeripherals {
			[global::Android.Runtime.Register ("getPassivePeripherals", "()Ljava/util/Set;", "")]
			get {
				// Java returns a java.util.Set; JavaSet.FromJniHandle wraps that handle as a
				// managed ICollection and takes over the local reference.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getPassivePeripherals.()Ljava/util/Set;", this, null);
				return global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);			}
			[global::Android.Runtime.Register ("setPassivePeripherals", "(Ljava/util/Set;)V", "")]
			set {
				const string __id = "setPassivePeripherals.(Ljava/util/Set;)V";
				// ToLocalJniHandle yields a local JNI reference to a Java Set representing value,
				// and the caller must free it. Deleting it in the finally block frees it even when
				// the Java call throws, so local references do not pile up in the current JNI
				// frame.
				IntPtr native_value = global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.ToLocalJniHandle (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Weak reference to the single IBluetoothListenerImplementor shared by all five events
		/// below. Every add and remove accessor passes it by ref to EventHelper, which reads and
		/// replaces it there.
		/// </summary>
		WeakReference weak_implementor_SetBluetoothListener;

		/// <summary>
		/// EventHelper looks for a live implementor in the weak reference. If none is alive, it
		/// makes one with __CreateIBluetoothListenerImplementor and registers it with
		/// SetBluetoothListener. It then appends value to OnBackgroundScanStartHandler. Handlers
		/// receive the collection of peripherals Java passed to onBackgroundScanStart.
		/// </summary>
		public event global::System.EventHandler<BackgroundScanStartEventArgs> BackgroundScanStart {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						__CreateIBluetoothListenerImplementor,
						SetBluetoothListener,
						(__h) => __h.OnBackgroundScanStartHandler += value);
			}
			// The handler is removed first. The Java listener is cleared with
			// SetBluetoothListener(null) only when __IsEmpty finds all five handler fields null,
			// so handlers on the other events keep the listener registered.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor.__IsEmpty,
						(__v) => SetBluetoothListener (null),
						(__h) => __h.OnBackgroundScanStartHandler -= value);
			}
		}

		/// <summary>
		/// Uses the same shared implementor as the other events. Handlers get a plain EventArgs
		/// because onBackgroundScanStop carries no data.
		/// </summary>
		public event global::System.EventHandler BackgroundScanStop {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						__CreateIBluetoothListenerImplementor,
						SetBluetoothListener,
						(__h) => __h.OnBackgroundScanStopHandler += value);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor.__IsEmpty,
						(__v) => SetBluetoothListener (null),
						(__h) => __h.OnBackgroundScanStopHandler -= value);
			}
		}

		/// <summary>
		/// Handlers receive a FailEventArgs holding the peripheral (P0) and the BluetoothError (P1)
		/// passed to onFail.
		/// </summary>
		public event global::System.EventHandler<FailEventArgs> Fail {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						__CreateIBluetoothListenerImplementor,
						SetBluetoothListener,
						(__h) => __h.OnFailHandler += value);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor.__IsEmpty,
						(__v) => SetBluetoothListener (null),
						(__h) => __h.OnFailHandler -= value);
			}
		}

		/// <summary>
		/// Handlers receive the single peripheral passed to onPeripheralDiscovered, exposed as P0.
		/// </summary>
		public event global::System.EventHandler<PeripheralDiscoveredEventArgs> PeripheralDiscovered {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						__CreateIBluetoothListenerImplementor,
						SetBluetoothListener,
						(__h) => __h.OnPeripheralDiscoveredHandler += value);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor.__IsEmpty,
						(__v) => SetBluetoothListener (null),
						(__h) => __h.OnPeripheralDiscoveredHandler -= value);
			}
		}

		/// <summary>
		/// Handlers receive the peripheral (P0) and the list of BaseRecord objects (P1) passed to
		/// onSuccess.
		/// </summary>
		public event global::System.EventHandler<SuccessEventArgs> Success {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						__CreateIBluetoothListenerImplementor,
						SetBluetoothListener,
						(__h) => __h.OnSuccessHandler += value);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor>(
						ref weak_implementor_SetBluetoothListener,
						global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor.__IsEmpty,
						(__v) => SetBluetoothListener (null),
						(__h) => __h.OnSuccessHandler -= value);
			}
		}

		/// <summary>
		/// Passes this manager as the sender, so every event handler sees the
		/// PassiveBluetoothManager as its sender argument.
		/// </summary>
		global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor __CreateIBluetoothListenerImplementor ()
		{
			return new global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor (this);
		}

		/// <summary>
		/// Wraps a Java object that implements the listener interface so that managed code can call
		/// its methods. It also holds the static entry points Java uses to call into managed
		/// implementations of the interface.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/ble/PassiveBluetoothManager$BluetoothListener", DoNotGenerateAcw=true)]
		internal class IBluetoothListenerInvoker : global::Java.Lang.Object, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener {
			/// <summary>
			/// This cache is keyed to the Java listener interface, separate from the outer class's
			/// _members.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/PassiveBluetoothManager$BluetoothListener", typeof (global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerInvoker));

			/// <summary>
			/// The interface's class reference; Validate checks incoming handles against it.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the per-instance class_ref field, that is, the concrete Java class of the
			/// wrapped object.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's runtime class. The constructor creates it
			/// and Dispose frees it; method IDs are looked up on it.
			/// </summary>
			IntPtr class_ref;

			public static global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor, because it is called inside the base(...)
			/// argument. A handle whose object does not implement the Java listener interface
			/// raises InvalidCastException before any wrapper is built.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.caldara.mobile.ble.PassiveBluetoothManager.BluetoothListener"));
				return handle;
			}

			/// <summary>
			/// Zeroing class_ref after deleting it means a second Dispose call skips the delete
			/// instead of freeing the global reference twice.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// GetObjectClass returns a local reference that stops being valid when the current JNI
			/// frame ends. It is promoted to a global reference for the lifetime of the wrapper,
			/// and the local one is released at once.
			/// </summary>
			public IBluetoothListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate for Java-to-managed calls of onBackgroundScanStart. It is created on
			/// first request and reused afterwards.
			/// </summary>
			static Delegate cb_onBackgroundScanStart_Ljava_util_Set_;
#pragma warning disable 0169
			/// <summary>
			/// The interface's Register attribute names this method, so the runtime calls it to get
			/// the delegate it binds to the Java native method. JNINativeWrapper.CreateDelegate
			/// wraps n_OnBackgroundScanStart_Ljava_util_Set_ for that native call.
			/// </summary>
			static Delegate GetOnBackgroundScanStart_Ljava_util_Set_Handler ()
			{
				if (cb_onBackgroundScanStart_Ljava_util_Set_ == null)
					cb_onBackgroundScanStart_Ljava_util_Set_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnBackgroundScanStart_Ljava_util_Set_);
				return cb_onBackgroundScanStart_Ljava_util_Set_;
			}

			/// <summary>
			/// Entry point when Java calls onBackgroundScanStart on a managed implementation.
			/// DoNotTransfer is used because Java still owns the references it passes in. The
			/// handle is resolved to its managed peer, the Set is wrapped as a collection, and the
			/// call is forwarded. For an IBluetoothListenerImplementor, that raises
			/// BackgroundScanStart.
			/// </summary>
			static void n_OnBackgroundScanStart_Ljava_util_Set_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> p0 = global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnBackgroundScanStart (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Each wrapper caches this method ID after its first lookup on class_ref; IntPtr.Zero
			/// means it has not been looked up yet.
			/// </summary>
			IntPtr id_onBackgroundScanStart_Ljava_util_Set_;
			/// <summary>
			/// Calls from managed code to the wrapped Java listener. The collection is turned into
			/// a local Set reference for the call, and that reference is deleted afterwards.
			/// </summary>
			public unsafe void OnBackgroundScanStart (global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> p0)
			{
				if (id_onBackgroundScanStart_Ljava_util_Set_ == IntPtr.Zero)
					id_onBackgroundScanStart_Ljava_util_Set_ = JNIEnv.GetMethodID (class_ref, "onBackgroundScanStart", "(Ljava/util/Set;)V");
				IntPtr native_p0 = global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.ToLocalJniHandle (p0);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod  (Handle, id_onBackgroundScanStart_Ljava_util_Set_, __args);
				JNIEnv.DeleteLocalRef (native_p0);
			}

			static Delegate cb_onBackgroundScanStop;
#pragma warning disable 0169
			/// <summary>
			/// Same lazy, cache-once pattern as the other handler getters, for the no-argument stop
			/// callback.
			/// </summary>
			static Delegate GetOnBackgroundScanStopHandler ()
			{
				if (cb_onBackgroundScanStop == null)
					cb_onBackgroundScanStop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnBackgroundScanStop);
				return cb_onBackgroundScanStop;
			}

			/// <summary>
			/// There are no arguments to convert; the call only resolves the managed peer and
			/// forwards to OnBackgroundScanStop.
			/// </summary>
			static void n_OnBackgroundScanStop (IntPtr jnienv, IntPtr native__this)
			{
				global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnBackgroundScanStop ();
			}
#pragma warning restore 0169

			IntPtr id_onBackgroundScanStop;
			/// <summary>
			/// Calls the Java method with no argument array, because its signature is "()V".
			/// </summary>
			public void OnBackgroundScanStop ()
			{
				if (id_onBackgroundScanStop == IntPtr.Zero)
					id_onBackgroundScanStop = JNIEnv.GetMethodID (class_ref, "onBackgroundScanStop", "()V");
				JNIEnv.CallVoidMethod  (Handle, id_onBackgroundScanStop);
			}

			static Delegate cb_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
#pragma warning disable 0169
			/// <summary>
			/// Supplies the cached delegate the runtime binds to the Java onFail native method.
			/// </summary>
			static Delegate GetOnFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler ()
			{
				if (cb_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == null)
					cb_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_);
				return cb_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
			}

			/// <summary>
			/// Both arguments are wrapped with DoNotTransfer, since Java keeps ownership. Either
			/// one comes out null if Java passed null.
			/// </summary>
			static void n_OnFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::TalreDex.Android.BLE.BluetoothPeripheral p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::TalreDex.Android.BLE.BluetoothError p1 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothError> (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnFail (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_;
			/// <summary>
			/// Both arguments are existing Java objects, so JValue takes their handles directly; no
			/// local references are created, so none need deleting.
			/// </summary>
			public unsafe void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::TalreDex.Android.BLE.BluetoothError p1)
			{
				if (id_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ == IntPtr.Zero)
					id_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_ = JNIEnv.GetMethodID (class_ref, "onFail", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod  (Handle, id_onFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_, __args);
			}

			static Delegate cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_;
#pragma warning disable 0169
			/// <summary>
			/// Supplies the cached delegate the runtime binds to the Java onPeripheralDiscovered
			/// native method.
			/// </summary>
			static Delegate GetOnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_Handler ()
			{
				if (cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_ == null)
					cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_);
				return cb_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_;
			}

			/// <summary>
			/// Wraps the peripheral handle without taking ownership, then forwards to the managed
			/// OnPeripheralDiscovered.
			/// </summary>
			static void n_OnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::TalreDex.Android.BLE.BluetoothPeripheral p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnPeripheralDiscovered (p0);
			}
#pragma warning restore 0169

			IntPtr id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_;
			/// <summary>
			/// The peripheral's own handle goes in the argument array, so there is nothing to free
			/// after the call.
			/// </summary>
			public unsafe void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheral p0)
			{
				if (id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_ == IntPtr.Zero)
					id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_ = JNIEnv.GetMethodID (class_ref, "onPeripheralDiscovered", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_onPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_, __args);
			}

			static Delegate cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
#pragma warning disable 0169
			/// <summary>
			/// Supplies the cached delegate the runtime binds to the Java onSuccess native method.
			/// </summary>
			static Delegate GetOnSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler ()
			{
				if (cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ == null)
					cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_);
				return cb_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
			}

			/// <summary>
			/// The java.util.List argument is wrapped through JavaList as an IList of BaseRecord,
			/// and the peripheral is wrapped as its managed peer.
			/// </summary>
			static void n_OnSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::TalreDex.Android.BLE.BluetoothPeripheral p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.BLE.BluetoothPeripheral> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p1 = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnSuccess (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_;
			/// <summary>
			/// Only the list needs a new local reference; the peripheral is passed by its existing
			/// handle.
			/// </summary>
			public unsafe void OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p1)
			{
				if (id_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ == IntPtr.Zero)
					id_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "onSuccess", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)V");
				IntPtr native_p1 = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod  (Handle, id_onSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_, __args);
				JNIEnv.DeleteLocalRef (native_p1);
			}

		}

		/// <summary>
		/// A managed listener with a Java counterpart registered under the name in the attribute.
		/// Java calls it through the n_* callbacks, and each callback raises the matching .NET
		/// event with the stored sender.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/caldara/mobile/ble/PassiveBluetoothManager_BluetoothListenerImplementor")]
		internal sealed class IBluetoothListenerImplementor : global::Java.Lang.Object, global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener {

			/// <summary>
			/// The object passed as the sender to every handler. The factory sets it to the owning
			/// manager.
			/// </summary>
			object sender;
			/// <summary>
			/// StartCreateInstance runs the Java no-argument constructor and yields a local
			/// reference, and the base constructor takes ownership of it. FinishCreateInstance then
			/// completes creation once the managed peer is bound to that handle.
			/// </summary>
			public IBluetoothListenerImplementor (object sender) : base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/caldara/mobile/ble/PassiveBluetoothManager_BluetoothListenerImplementor", "()V"), JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;
			}

#pragma warning disable 0169
			/// <summary>
			/// These fields are public so that the event accessors' lambdas can combine into them
			/// with += and -=. __IsEmpty checks them.
			/// </summary>
			public System.EventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.BackgroundScanStartEventArgs> OnBackgroundScanStartHandler;
#pragma warning restore 0169

			public void OnBackgroundScanStart (global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> p0)
			{
				// Copies the delegate to a local first, so a handler removed between the null
				// check and the call cannot lead to a null invocation.
				var __h = OnBackgroundScanStartHandler;
				if (__h != null)
					__h (sender, new global::TalreDex.Android.BLE.PassiveBluetoothManager.BackgroundScanStartEventArgs (p0));
			}

#pragma warning disable 0169
			public System.EventHandler OnBackgroundScanStopHandler;
#pragma warning restore 0169

			public void OnBackgroundScanStop ()
			{
				// Raised with a new EventArgs each time, since onBackgroundScanStop carries no
				// data.
				var __h = OnBackgroundScanStopHandler;
				if (__h != null)
					__h (sender, new global::System.EventArgs ());
			}

#pragma warning disable 0169
			public System.EventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.FailEventArgs> OnFailHandler;
#pragma warning restore 0169

			public void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::TalreDex.Android.BLE.BluetoothError p1)
			{
				// The peripheral and error are stored unchanged in FailEventArgs as P0 and P1.
				var __h = OnFailHandler;
				if (__h != null)
					__h (sender, new global::TalreDex.Android.BLE.PassiveBluetoothManager.FailEventArgs (p0, p1));
			}

#pragma warning disable 0169
			public System.EventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.PeripheralDiscoveredEventArgs> OnPeripheralDiscoveredHandler;
#pragma warning restore 0169

			public void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheral p0)
			{
				// Does nothing when no PeripheralDiscovered handler is attached, but Java can
				// still make the call while the listener is registered.
				var __h = OnPeripheralDiscoveredHandler;
				if (__h != null)
					__h (sender, new global::TalreDex.Android.BLE.PassiveBluetoothManager.PeripheralDiscoveredEventArgs (p0));
			}

#pragma warning disable 0169
			public System.EventHandler<global::TalreDex.Android.BLE.PassiveBluetoothManager.SuccessEventArgs> OnSuccessHandler;
#pragma warning restore 0169

			public void OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p1)
			{
				// The record list is passed on as the IList that the callback received, without
				// copying into a new list.
				var __h = OnSuccessHandler;
				if (__h != null)
					__h (sender, new global::TalreDex.Android.BLE.PassiveBluetoothManager.SuccessEventArgs (p0, p1));
			}

			/// <summary>
			/// Returns true only when all five handler fields are null. The event remove accessors
			/// use it to decide when to call SetBluetoothListener(null).
			/// </summary>
			internal static bool __IsEmpty (global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListenerImplementor value)
			{
				return value.OnBackgroundScanStartHandler == null && value.OnBackgroundScanStopHandler == null && value.OnFailHandler == null && value.OnPeripheralDiscoveredHandler == null && value.OnSuccessHandler == null;
			}
		}

		/// <summary>
		/// The third argument names IBluetoothListenerInvoker as the type the runtime uses to wrap
		/// Java objects that implement this interface.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/ble/PassiveBluetoothManager$BluetoothListener", "", "TalreDex.Android.BLE.PassiveBluetoothManager/IBluetoothListenerInvoker")]

		public interface IBluetoothListener : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable
		{

			/// <summary>
			/// The handler string names the static getter and assembly the runtime uses to find the
			/// callback for this method when a managed type implements the interface.
			/// </summary>
			[global::Android.Runtime.Register ("onBackgroundScanStart", "(Ljava/util/Set;)V", "GetOnBackgroundScanStart_Ljava_util_Set_Handler:TalreDex.Android.BLE.PassiveBluetoothManager/IBluetoothListenerInvoker, TalreDex.Android.BLE")]
			void OnBackgroundScanStart (global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> p0);

			[global::Android.Runtime.Register ("onBackgroundScanStop", "()V", "GetOnBackgroundScanStopHandler:TalreDex.Android.BLE.PassiveBluetoothManager/IBluetoothListenerInvoker, TalreDex.Android.BLE")]
			void OnBackgroundScanStop ();

			[global::Android.Runtime.Register ("onFail", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;Lcom/caldara/mobile/ble/BluetoothError;)V", "GetOnFail_Lcom_talredex_ble_BluetoothPeripheral_Lcom_talredex_ble_BluetoothError_Handler:TalreDex.Android.BLE.PassiveBluetoothManager/IBluetoothListenerInvoker, TalreDex.Android.BLE")]
			void OnFail (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::TalreDex.Android.BLE.BluetoothError p1);

			[global::Android.Runtime.Register ("onPeripheralDiscovered", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;)V", "GetOnPeripheralDiscovered_Lcom_talredex_ble_BluetoothPeripheral_Handler:TalreDex.Android.BLE.PassiveBluetoothManager/IBluetoothListenerInvoker, TalreDex.Android.BLE")]
			void OnPeripheralDiscovered (global::TalreDex.Android.BLE.BluetoothPeripheral p0);

			[global::Android.Runtime.Register ("onSuccess", "(Lcom/caldara/mobile/ble/BluetoothPeripheral;Ljava/util/List;)V", "GetOnSuccess_Lcom_talredex_ble_BluetoothPeripheral_Ljava_util_List_Handler:TalreDex.Android.BLE.PassiveBluetoothManager/IBluetoothListenerInvoker, TalreDex.Android.BLE")]
			void OnSuccess (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p1);

		}

		/// <summary>
		/// Holds the peripheral collection from onBackgroundScanStart exactly as received, under
		/// the name P0.
		/// </summary>
		public class BackgroundScanStartEventArgs : global::System.EventArgs {

			public BackgroundScanStartEventArgs (global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> p0)
			{
				this.p0 = p0;
			}

			global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> p0;
			public global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> P0 {
				get { return p0; }
			}
		}


		/// <summary>
		/// P0 is the peripheral and P1 the error from onFail; either may be null if Java passed
		/// null.
		/// </summary>
		public class FailEventArgs : global::System.EventArgs {

			public FailEventArgs (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::TalreDex.Android.BLE.BluetoothError p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::TalreDex.Android.BLE.BluetoothPeripheral p0;
			public global::TalreDex.Android.BLE.BluetoothPeripheral P0 {
				get { return p0; }
			}

			global::TalreDex.Android.BLE.BluetoothError p1;
			public global::TalreDex.Android.BLE.BluetoothError P1 {
				get { return p1; }
			}
		}


		/// <summary>
		/// Holds the single peripheral reported by onPeripheralDiscovered.
		/// </summary>
		public class PeripheralDiscoveredEventArgs : global::System.EventArgs {

			public PeripheralDiscoveredEventArgs (global::TalreDex.Android.BLE.BluetoothPeripheral p0)
			{
				this.p0 = p0;
			}

			global::TalreDex.Android.BLE.BluetoothPeripheral p0;
			public global::TalreDex.Android.BLE.BluetoothPeripheral P0 {
				get { return p0; }
			}
		}


		/// <summary>
		/// P0 is the peripheral and P1 the BaseRecord list from onSuccess.
		/// </summary>
		public class SuccessEventArgs : global::System.EventArgs {

			public SuccessEventArgs (global::TalreDex.Android.BLE.BluetoothPeripheral p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::TalreDex.Android.BLE.BluetoothPeripheral p0;
			public global::TalreDex.Android.BLE.BluetoothPeripheral P0 {
				get { return p0; }
			}

			global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> p1;
			public global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> P1 {
				get { return p1; }
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='PassiveBluetoothManager']/method[@name='setBluetoothListener' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.ble.PassiveBluetoothManager.BluetoothListener']]"
		[global::Android.Runtime.Register ("setBluetoothListener", "(Lcom/caldara/mobile/ble/PassiveBluetoothManager$BluetoothListener;)V", "")]
		public unsafe void SetBluetoothListener (global::TalreDex.Android.BLE.PassiveBluetoothManager.IBluetoothListener listener)
		{
			// The event accessors call this to install the shared implementor and to clear it with
			// null. A null listener is sent to Java as null.
			const string __id = "setBluetoothListener.(Lcom/caldara/mobile/ble/PassiveBluetoothManager$BluetoothListener;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			GC.KeepAlive (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='PassiveBluetoothManager']/method[@name='setNotificationParams' and count(parameter)=2 and parameter[1][@type='com.caldara.mobile.NotificationParams'] and parameter[2][@type='boolean']]"
		[global::Android.Runtime.Register ("setNotificationParams", "(Lcom/caldara/mobile/NotificationParams;Z)V", "")]
		public unsafe void SetNotificationParams (global::TalreDex.Android.NotificationParams @params, bool restartScan)
		{
			// Overload that also passes restartScan as a Java boolean (signature "Z"), unlike the
			// NotificationParams property setter.
			const string __id = "setNotificationParams.(Lcom/caldara/mobile/NotificationParams;Z)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			// A null @params is sent as IntPtr.Zero, so Java receives null for it.
			__args [0] = new JniArgumentValue ((@params == null) ? IntPtr.Zero : ((global::Java.Lang.Object) @params).Handle);
			__args [1] = new JniArgumentValue (restartScan);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			// Keeps @params alive until the Java call has finished using its handle.
			GC.KeepAlive (@params);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='PassiveBluetoothManager']/method[@name='setPassivePeripherals' and count(parameter)=2 and parameter[1][@type='java.util.Set&lt;com.caldara.mobile.ble.BluetoothPeripheral&gt;'] and parameter[2][@type='com.caldara.mobile.NotificationParams']]"
		[global::Android.Runtime.Register ("setPassivePeripherals", "(Ljava/util/Set;Lcom/caldara/mobile/NotificationParams;)V", "")]
		public unsafe void SetPassivePeripherals (global::System.Collections.Generic.ICollection<global::TalreDex.Android.BLE.BluetoothPeripheral> peripherals, global::TalreDex.Android.NotificationParams @params)
		{
			// Sets the peripherals and notification parameters in a single Java call, unlike the
			// one-argument PassivePeripherals setter.
			const string __id = "setPassivePeripherals.(Ljava/util/Set;Lcom/caldara/mobile/NotificationParams;)V";
			// Local Set reference for the collection. The finally block frees it whether or not
			// the call throws.
			IntPtr native_peripherals = global::Android.Runtime.JavaSet<global::TalreDex.Android.BLE.BluetoothPeripheral>.ToLocalJniHandle (peripherals);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_peripherals);
				__args [1] = new JniArgumentValue ((@params == null) ? IntPtr.Zero : ((global::Java.Lang.Object) @params).Handle);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_peripherals);
				GC.KeepAlive (peripherals);
				// Both managed arguments are kept reachable until after the JNI call and the
				// cleanup.
				GC.KeepAlive (@params);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='PassiveBluetoothManager']/method[@name='setPreferForegroundService' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[global::Android.Runtime.Register ("setPreferForegroundService", "(Z)V", "")]
		public unsafe void SetPreferForegroundService (bool preferForegroundService)
		{
			// Only a boolean crosses to Java, so there is no handle to keep alive or free.
			const string __id = "setPreferForegroundService.(Z)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (preferForegroundService);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}
	}
}
