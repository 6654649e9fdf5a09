/*
 * Exposes a Java session object to managed code and lets managed subclasses stand in for it on the
 * Java side. Managed-to-Java calls go through the shared _members table, which looks up each Java
 * method by a "name.signature" key and passes arguments as JNI handles, with a managed null sent
 * as a zero handle. Java-to-managed calls arrive in the static n_ methods. The Register attribute
 * on each overridable member names the getter that lazily builds and caches the delegate for its
 * n_ method. The two record-submission events share one listener object, held weakly and handed to
 * SetSessionListener. The nested types do the same bridging for the connection-listener interface
 * in both directions.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android {
	/// <summary>
	/// <para>The <c>com.caldara.mobile.Session</c> is the launching point for submitting data to the Caldara
	/// Platform.</para>
	/// </summary>
	/// <java-name>com/caldara/mobile/Session</java-name>
	[global::Android.Runtime.Register("com/caldara/mobile/Session", DoNotGenerateAcw=true)]
	public abstract class Session : global::Java.Lang.Object {
		/// <summary>
		/// Cached delegate for Java calls to getQueuedRecords; it stays null until the handler
		/// getter first runs, and is then reused for the life of the process.
		/// </summary>
		static Delegate cb_getQueuedRecords;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of QueuedRecords, so it is looked up by that string and
		/// must keep this exact name.
		/// </summary>
		static Delegate GetGetQueuedRecordsHandler ()
		{
			// Lazy creation: the first call wraps n_GetQueuedRecords with JNINativeWrapper and
			// stores it, and later calls return the same delegate. Every other handler getter
			// below follows this pattern.
			if (cb_getQueuedRecords == null)
				cb_getQueuedRecords = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetQueuedRecords);
			return cb_getQueuedRecords;
		}

		/// <summary>
		/// Entry point when Java calls getQueuedRecords on an object whose managed type overrides
		/// QueuedRecords.
		/// </summary>
		static IntPtr n_GetQueuedRecords (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the JNI reference to the receiver belongs to the Java caller;
			// the managed peer must not take it over or delete it.
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed list into a new local JNI reference, which is handed back to
			// Java as the return value.
			return global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (__this.QueuedRecords);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to getUser, built on first use by the getter below.
		/// </summary>
		static Delegate cb_getUser;
#pragma warning disable 0169
		static Delegate GetGetUserHandler ()
		{
			if (cb_getUser == null)
				cb_getUser = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUser);
			return cb_getUser;
		}

		/// <summary>
		/// Returns the managed User property to Java as a local reference; a null User comes back
		/// as a zero handle.
		/// </summary>
		static IntPtr n_GetUser (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.User);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to addSessionConnectionListener.
		/// </summary>
		static Delegate cb_addSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_;
#pragma warning disable 0169
		static Delegate GetAddSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_Handler ()
		{
			if (cb_addSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_ == null)
				cb_addSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_AddSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_);
			return cb_addSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_;
		}

		/// <summary>
		/// Wraps the receiver and the listener handle as managed objects, then runs the managed
		/// override. Neither reference is taken over.
		/// </summary>
		static bool n_AddSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::TalreDex.Android.Session? __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A zero listener handle becomes a null listener, which is passed on unchanged.
			global::TalreDex.Android.Session.ISessionConnectionListener? listener = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session.ISessionConnectionListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			// The boolean result of the override goes straight back to Java as the JNI return
			// value.
			bool __ret = __this.AddSessionConnectionListener (listener);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to callbacksAreSilenced.
		/// </summary>
		static Delegate cb_callbacksAreSilenced;
#pragma warning disable 0169
		static Delegate GetCallbacksAreSilencedHandler ()
		{
			if (cb_callbacksAreSilenced == null)
				cb_callbacksAreSilenced = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_CallbacksAreSilenced);
			return cb_callbacksAreSilenced;
		}

		/// <summary>
		/// Lets a managed override of CallbacksAreSilenced answer a call that starts in Java.
		/// </summary>
		static bool n_CallbacksAreSilenced (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.CallbacksAreSilenced ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to endSession. EndSession is abstract, so subclasses must
		/// supply it.
		/// </summary>
		static Delegate cb_endSession;
#pragma warning disable 0169
		static Delegate GetEndSessionHandler ()
		{
			if (cb_endSession == null)
				cb_endSession = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_EndSession);
			return cb_endSession;
		}

		/// <summary>
		/// Dispatches a Java endSession call to the managed EndSession override.
		/// </summary>
		static void n_EndSession (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.EndSession ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to getDataForBluetoothPeripheralID.
		/// </summary>
		static Delegate cb_getDataForBluetoothPeripheralID_Ljava_lang_Integer_;
#pragma warning disable 0169
		static Delegate GetGetDataForBluetoothPeripheralID_Ljava_lang_Integer_Handler ()
		{
			if (cb_getDataForBluetoothPeripheralID_Ljava_lang_Integer_ == null)
				cb_getDataForBluetoothPeripheralID_Ljava_lang_Integer_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetDataForBluetoothPeripheralID_Ljava_lang_Integer_);
			return cb_getDataForBluetoothPeripheralID_Ljava_lang_Integer_;
		}

		/// <summary>
		/// Wraps the boxed Java Integer ID and forwards it to the managed override. A zero handle
		/// arrives as a null matchID.
		/// </summary>
		static IntPtr n_GetDataForBluetoothPeripheralID_Ljava_lang_Integer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_matchID)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Integer? matchID = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_matchID, JniHandleOwnership.DoNotTransfer);
			// The returned map goes back to Java as a new local reference.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetDataForBluetoothPeripheralID (matchID));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to removeSessionConnectionListener.
		/// </summary>
		static Delegate cb_removeSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_;
#pragma warning disable 0169
		static Delegate GetRemoveSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_Handler ()
		{
			if (cb_removeSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_ == null)
				cb_removeSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_RemoveSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_);
			return cb_removeSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_;
		}

		/// <summary>
		/// Mirrors the add callback above: it wraps both handles without taking them over and
		/// returns the override's boolean.
		/// </summary>
		static bool n_RemoveSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::TalreDex.Android.Session? __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.Session.ISessionConnectionListener? listener = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session.ISessionConnectionListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.RemoveSessionConnectionListener (listener);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to setDataForBluetoothPeripheral.
		/// </summary>
		static Delegate cb_setDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_;
#pragma warning disable 0169
		static Delegate GetSetDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_Handler ()
		{
			if (cb_setDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_ == null)
				cb_setDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_);
			return cb_setDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_;
		}

		/// <summary>
		/// Wraps both Java arguments and passes them to the managed override; either one may arrive
		/// as null.
		/// </summary>
		static void n_SetDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_ (IntPtr jnienv, IntPtr native__this, IntPtr native_setID, IntPtr native_data)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Integer? setID = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_setID, JniHandleOwnership.DoNotTransfer);
			// The map is wrapped as a Java-backed ConcurrentHashMap object, not turned into a
			// managed dictionary.
			global::Java.Util.Concurrent.ConcurrentHashMap? data = global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.ConcurrentHashMap> (native_data, JniHandleOwnership.DoNotTransfer);
			__this.SetDataForBluetoothPeripheral (setID, data);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to setSessionListener.
		/// </summary>
		static Delegate cb_setSessionListener_Lcom_talredex_SessionListener_;
#pragma warning disable 0169
		static Delegate GetSetSessionListener_Lcom_talredex_SessionListener_Handler ()
		{
			if (cb_setSessionListener_Lcom_talredex_SessionListener_ == null)
				cb_setSessionListener_Lcom_talredex_SessionListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSessionListener_Lcom_talredex_SessionListener_);
			return cb_setSessionListener_Lcom_talredex_SessionListener_;
		}

		/// <summary>
		/// Forwards a Java setSessionListener call to the managed override. The listener is wrapped
		/// through the ISessionListener interface.
		/// </summary>
		static void n_SetSessionListener_Lcom_talredex_SessionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sessionListener)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::TalreDex.Android.ISessionListener? sessionListener = global::Java.Lang.Object.GetObject<global::TalreDex.Android.ISessionListener> (native_sessionListener, JniHandleOwnership.DoNotTransfer);
			__this.SetSessionListener (sessionListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to setSilencedCallbacks. The trailing Z follows the JNI
		/// spelling for a boolean parameter.
		/// </summary>
		static Delegate cb_setSilencedCallbacks_Z;
#pragma warning disable 0169
		static Delegate GetSetSilencedCallbacks_ZHandler ()
		{
			if (cb_setSilencedCallbacks_Z == null)
				cb_setSilencedCallbacks_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetSilencedCallbacks_Z);
			return cb_setSilencedCallbacks_Z;
		}

		/// <summary>
		/// The JNI boolean arrives already marshalled as a bool and is passed through unchanged.
		/// </summary>
		static void n_SetSilencedCallbacks_Z (IntPtr jnienv, IntPtr native__this, bool silenceCallbacks)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetSilencedCallbacks (silenceCallbacks);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to startSessionWithUser, which is abstract here.
		/// </summary>
		static Delegate cb_startSessionWithUser_Lcom_talredex_User_;
#pragma warning disable 0169
		static Delegate GetStartSessionWithUser_Lcom_talredex_User_Handler ()
		{
			if (cb_startSessionWithUser_Lcom_talredex_User_ == null)
				cb_startSessionWithUser_Lcom_talredex_User_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_StartSessionWithUser_Lcom_talredex_User_);
			return cb_startSessionWithUser_Lcom_talredex_User_;
		}

		/// <summary>
		/// Wraps the User handle and calls the abstract StartSessionWithUser that each subclass
		/// implements.
		/// </summary>
		static void n_StartSessionWithUser_Lcom_talredex_User_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::TalreDex.Android.User? p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.User> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.StartSessionWithUser (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the one-argument submitRecord overload. Java overloads need separate
		/// delegates because their signatures differ.
		/// </summary>
		static Delegate cb_submitRecord_Lcom_talredex_record_Record_;
#pragma warning disable 0169
		static Delegate GetSubmitRecord_Lcom_talredex_record_Record_Handler ()
		{
			if (cb_submitRecord_Lcom_talredex_record_Record_ == null)
				cb_submitRecord_Lcom_talredex_record_Record_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SubmitRecord_Lcom_talredex_record_Record_);
			return cb_submitRecord_Lcom_talredex_record_Record_;
		}

		/// <summary>
		/// Forwards a single record submitted from Java to the managed SubmitRecord override.
		/// </summary>
		static void n_SubmitRecord_Lcom_talredex_record_Record_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::TalreDex.Android.Record.BaseRecord? p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SubmitRecord (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the submitRecord overload that also takes a Bitmap.
		/// </summary>
		static Delegate cb_submitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_;
#pragma warning disable 0169
		static Delegate GetSubmitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_Handler ()
		{
			if (cb_submitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_ == null)
				cb_submitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SubmitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_);
			return cb_submitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_;
		}

		/// <summary>
		/// Wraps the record and the bitmap, then calls the two-argument SubmitRecord override.
		/// </summary>
		static void n_SubmitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::TalreDex.Android.Record.BaseRecord? p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Bitmap p1 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.SubmitRecord (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to submitRecords with a collection.
		/// </summary>
		static Delegate cb_submitRecords_Ljava_util_Collection_;
#pragma warning disable 0169
		static Delegate GetSubmitRecords_Ljava_util_Collection_Handler ()
		{
			if (cb_submitRecords_Ljava_util_Collection_ == null)
				cb_submitRecords_Ljava_util_Collection_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SubmitRecords_Ljava_util_Collection_);
			return cb_submitRecords_Ljava_util_Collection_;
		}

		/// <summary>
		/// Forwards a Java collection of records to the managed SubmitRecords override.
		/// </summary>
		static void n_SubmitRecords_Ljava_util_Collection_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::TalreDex.Android.Session __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the Java collection as an ICollection of BaseRecord so the override can
			// enumerate it.
			global::System.Collections.Generic.ICollection<global::TalreDex.Android.Record.BaseRecord>? p0 = global::Android.Runtime.JavaCollection<global::TalreDex.Android.Record.BaseRecord>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.SubmitRecords (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Shared JNI metadata for the Java session class. Every instance and static call here
		/// finds its method ID through it, keyed by the "name.signature" strings.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Session", typeof (Session));

		/// <summary>
		/// Weak reference to the one ISessionListenerImplementor shared by both record-submission
		/// events. Being weak, it does not by itself keep that object alive.
		/// </summary>
		WeakReference? weak_implementor_SetSessionListener;

		/// <summary>
		/// Reads the Java class's static Log field each time it is used, instead of caching it. The
		/// result is null if the field is null.
		/// </summary>
		[global::Android.Runtime.Register ("Log")]
		protected static global::TalreDex.Android.Common.Log? Log {
			get {
				// The field key combines name and type signature. TransferLocalRef lets the
				// managed wrapper take over and release the local reference from the field read.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Common.Log> (_members.StaticFields.GetObjectValue ("Log.Lcom/caldara/common/Log;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI class handle for the Java session type, taken from the peer members. The new
		/// modifier hides the base class's member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Points the base Java.Lang.Object machinery at this class's member table, so its lookups
		/// resolve against the session class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, this tells the runtime how far up the hierarchy the Java
		/// class matches the managed type. Overridden members of subclasses rely on this to be
		/// dispatched correctly.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps an existing Java object. The handle and its ownership mode
		/// go straight to the base class.
		/// </summary>
		protected Session (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Protected parameterless constructor for managed subclasses. It creates the matching Java
		/// object through the "()V" constructor.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		protected unsafe Session ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// If the base class already gave this object a handle, the Java side exists and must
			// not be created a second time.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Passes the runtime type, so a managed subclass gets a Java object of its own
			// registered type, not of the plain session class.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// Binds the new local reference to this managed object. TransferLocalRef lets the peer
			// take over and release that local reference.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			// Completes construction by running the Java constructor on the object just bound.
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <java-name>submitRecord</java-name>
		[global::Android.Runtime.Register ("submitRecord", "(Lcom/caldara/mobile/record/Record;)V", "GetSubmitRecord_Lcom_talredex_record_Record_Handler")]
		public abstract void SubmitRecord (global::TalreDex.Android.Record.BaseRecord? p0);

		/// <java-name>submitRecord</java-name>
		[global::Android.Runtime.Register ("submitRecord", "(Lcom/caldara/mobile/record/Record;Landroid/graphics/Bitmap;)V", "GetSubmitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_Handler")]
		public abstract void SubmitRecord (global::TalreDex.Android.Record.BaseRecord? p0, global::Android.Graphics.Bitmap p1);

		/// <java-name>submitRecords</java-name>
		[global::Android.Runtime.Register ("submitRecords", "(Ljava/util/Collection;)V", "GetSubmitRecords_Ljava_util_Collection_Handler")]
		public abstract void SubmitRecords (global::System.Collections.Generic.ICollection<global::TalreDex.Android.Record.BaseRecord>? p0);

		/// <summary>
		/// Calls the static Java getInstance on every access. The result is null when Java returns
		/// null.
		/// </summary>
		public static unsafe global::TalreDex.Android.Session? Instance {
			[global::Android.Runtime.Register ("getInstance", "()Lcom/caldara/mobile/Session;", "")]
			get {
				const string __id = "getInstance.()Lcom/caldara/mobile/Session;";
				// TransferLocalRef lets the wrapper take over the returned local reference, so no
				// reference is left dangling after the lookup.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session> (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Calls the static Java isValid on every read and returns its boolean unchanged; nothing
		/// is cached.
		/// </summary>
		public static unsafe bool IsValid {
			[global::Android.Runtime.Register ("isValid", "()Z", "")]
			get {
				const string __id = "isValid.()Z";
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
				return __rm;
			}
		}

		/// <summary>
		/// <para>Returns the records currently queued for submission to Caldara</para>
		/// </summary>
		/// <returns>
		/// <para>List of queued records</para>
		/// </returns>
		/// <format type="text/html">
		/// <para>Returns the records currently queued for submission to Caldara</para>
		/// </format>
		/// <java-name>getQueuedRecords</java-name>
		public virtual unsafe global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord> QueuedRecords {
			// Registered with GetGetQueuedRecordsHandler, so Java can also reach a managed
			// override of this getter.
			[global::Android.Runtime.Register ("getQueuedRecords", "()Ljava/util/List;", "GetGetQueuedRecordsHandler")] get {
				const string __id = "getQueuedRecords.()Ljava/util/List;";
				// Wraps the returned Java list as an IList of BaseRecord and takes over its local
				// reference.
				return global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.FromJniHandle (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <java-name>getUser</java-name>
		public virtual unsafe global::TalreDex.Android.User? User {
			// Registered with GetGetUserHandler, so subclasses that override User are reachable
			// from Java.
			[global::Android.Runtime.Register ("getUser", "()Lcom/caldara/mobile/User;", "GetGetUserHandler")] get {
				const string __id = "getUser.()Lcom/caldara/mobile/User;";
				// A null Java user becomes a null managed User.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.User> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// <para>Adds a session connection listener</para>
		/// </summary>
		/// <returns>
		/// <para>true if successfully added</para>
		/// </returns>
		/// <format type="text/html">
		/// <para>Adds a session connection listener</para>
		/// </format>
		/// <java-name>addSessionConnectionListener</java-name>
		[global::Android.Runtime.Register ("addSessionConnectionListener", "(Lcom/caldara/mobile/Session$SessionConnectionListener;)Z", "GetAddSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_Handler")]
		public virtual unsafe bool AddSessionConnectionListener (global::TalreDex.Android.Session.ISessionConnectionListener? listener)
		{
			// The key must match the Register signature exactly, or the method lookup in _members
			// fails.
			const string __id = "addSessionConnectionListener.(Lcom/caldara/mobile/Session$SessionConnectionListener;)Z";
			// Argument buffer on the stack, sized to the one parameter. It is valid only for the
			// duration of this call.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null listener goes to Java as a zero handle, meaning a Java null.
			__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			// Dispatches through the Java method and returns its boolean result unchanged.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			return __rm;
		}

		/// <summary>
		/// <para>Should I silence callbacks while in a background state</para>
		/// </summary>
		/// <returns>
		/// <para>true if I should silence callbacks</para>
		/// </returns>
		/// <format type="text/html">
		/// <para>Should I silence callbacks while in a background state</para>
		/// </format>
		/// <java-name>callbacksAreSilenced</java-name>
		[global::Android.Runtime.Register ("callbacksAreSilenced", "()Z", "GetCallbacksAreSilencedHandler")]
		public virtual unsafe bool CallbacksAreSilenced ()
		{
			// Takes no arguments, so null is passed as the argument pointer.
			const string __id = "callbacksAreSilenced.()Z";
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		}

		/// <summary>
		/// <para>This method is used by native applications to end the current session.</para>
		/// </summary>
		/// <format type="text/html">
		/// <para>This method is used by native applications to end the current session.</para>
		/// </format>
		/// <java-name>endSession</java-name>
		[global::Android.Runtime.Register ("endSession", "()V", "GetEndSessionHandler")]
		public abstract void EndSession ();

		/// <summary>
		/// <para>Retrieves data for the specified set of records with bluetooth peripherals in the session</para>
		/// </summary>
		/// <returns>
		/// <para>concurrent hash map containing peripherals for this ID</para>
		/// </returns>
		/// <format type="text/html">
		/// <para>Retrieves data for the specified set of records with bluetooth peripherals in the session</para>
		/// </format>
		/// <java-name>getDataForBluetoothPeripheralID</java-name>
		[global::Android.Runtime.Register ("getDataForBluetoothPeripheralID", "(Ljava/lang/Integer;)Ljava/util/concurrent/ConcurrentHashMap;", "GetGetDataForBluetoothPeripheralID_Ljava_lang_Integer_Handler")]
		public virtual unsafe global::Java.Util.Concurrent.ConcurrentHashMap GetDataForBluetoothPeripheralID (global::Java.Lang.Integer? matchID)
		{
			// The signature takes a boxed Integer, not an int, so the ID may be null.
			const string __id = "getDataForBluetoothPeripheralID.(Ljava/lang/Integer;)Ljava/util/concurrent/ConcurrentHashMap;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null matchID is sent as a Java null, not as zero.
			__args [0] = new JniArgumentValue ((matchID == null) ? IntPtr.Zero : ((global::Java.Lang.Object) matchID).Handle);
			// Wraps the returned map and takes over its local reference.
			return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.ConcurrentHashMap> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
		}

		/// <java-name>libraryVersion</java-name>
		[global::Android.Runtime.Register ("libraryVersion", "()Ljava/lang/String;", "")]
		public static unsafe string? LibraryVersion ()
		{
			// Static call; no instance is involved.
			const string __id = "libraryVersion.()Ljava/lang/String;";
			// Converts the returned Java string to a managed string and releases the local
			// reference. A Java null gives a null result.
			return global::Android.Runtime.JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// <para>Remove the session connection listener</para>
		/// </summary>
		/// <returns>
		/// <para>boolean true if successfully removed</para>
		/// </returns>
		/// <format type="text/html">
		/// <para>Remove the session connection listener</para>
		/// </format>
		/// <java-name>removeSessionConnectionListener</java-name>
		[global::Android.Runtime.Register ("removeSessionConnectionListener", "(Lcom/caldara/mobile/Session$SessionConnectionListener;)Z", "GetRemoveSessionConnectionListener_Lcom_talredex_Session_SessionConnectionListener_Handler")]
		public virtual unsafe bool RemoveSessionConnectionListener (global::TalreDex.Android.Session.ISessionConnectionListener? listener)
		{
			// Same calling pattern as AddSessionConnectionListener, but it calls the remove
			// method.
			const string __id = "removeSessionConnectionListener.(Lcom/caldara/mobile/Session$SessionConnectionListener;)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			return __rm;
		}

		/// <summary>
		/// <para>Sets data for a bluetooth peripheral device handler by ID set</para>
		/// <para><para>see </para> <para>com.caldara.mobile.Session#getDataForBluetoothPeripheralID</para> <para></para></para>
		/// </summary>
		/// <format type="text/html">
		/// <para>Sets data for a bluetooth peripheral device handler by ID set</para>
		/// </format>
		/// <java-name>setDataForBluetoothPeripheral</java-name>
		[global::Android.Runtime.Register ("setDataForBluetoothPeripheral", "(Ljava/lang/Integer;Ljava/util/concurrent/ConcurrentHashMap;)V", "GetSetDataForBluetoothPeripheral_Ljava_lang_Integer_Ljava_util_concurrent_ConcurrentHashMap_Handler")]
		public virtual unsafe void SetDataForBluetoothPeripheral (global::Java.Lang.Integer? setID, global::Java.Util.Concurrent.ConcurrentHashMap? data)
		{
			// The two arguments are marshalled in the order of the signature, setID first and the
			// map second.
			const string __id = "setDataForBluetoothPeripheral.(Ljava/lang/Integer;Ljava/util/concurrent/ConcurrentHashMap;)V";
			// Stack buffer for the two handle arguments; a null in either position becomes a zero
			// handle.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((setID == null) ? IntPtr.Zero : ((global::Java.Lang.Object) setID).Handle);
			__args [1] = new JniArgumentValue ((data == null) ? IntPtr.Zero : ((global::Java.Lang.Object) data).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// <para>Set the global session listener implementing the session callbacks</para>
		/// </summary>
		/// <format type="text/html">
		/// <para>Set the global session listener implementing the session callbacks</para>
		/// </format>
		/// <java-name>setSessionListener</java-name>
		[global::Android.Runtime.Register ("setSessionListener", "(Lcom/caldara/mobile/SessionListener;)V", "GetSetSessionListener_Lcom_talredex_SessionListener_Handler")]
		public virtual unsafe void SetSessionListener (global::TalreDex.Android.ISessionListener? sessionListener)
		{
			// Passing null sends a Java null, which is how the event remove accessors below clear
			// the listener.
			const string __id = "setSessionListener.(Lcom/caldara/mobile/SessionListener;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((sessionListener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sessionListener).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// <para>Silence callbacks when the app is put in the background without an explicit endSession call.</para>
		/// </summary>
		/// <format type="text/html">
		/// <para>Silence callbacks when the app is put in the background without an explicit endSession call.</para>
		/// </format>
		/// <java-name>setSilencedCallbacks</java-name>
		[global::Android.Runtime.Register ("setSilencedCallbacks", "(Z)V", "GetSetSilencedCallbacks_ZHandler")]
		public virtual unsafe void SetSilencedCallbacks (bool silenceCallbacks)
		{
			// The (Z)V signature takes a single boolean and returns nothing.
			const string __id = "setSilencedCallbacks.(Z)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The bool is packed directly as a JNI boolean; no handle is involved.
			__args [0] = new JniArgumentValue (silenceCallbacks);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// <para>This method is used by native applications to start a session with the given user.</para>
		/// </summary>
		/// <format type="text/html">
		/// <para>This method is used by native applications to start a session with the given user.</para>
		/// </format>
		/// <java-name>startSessionWithUser</java-name>
		[global::Android.Runtime.Register ("startSessionWithUser", "(Lcom/caldara/mobile/User;)V", "GetStartSessionWithUser_Lcom_talredex_User_Handler")]
		public abstract void StartSessionWithUser (global::TalreDex.Android.User? p0);

		/// <summary>
		/// Both events share one listener object. Adding a handler when none exists creates the
		/// implementor, registers it with SetSessionListener and stores it in
		/// weak_implementor_SetSessionListener. Later additions only attach to the existing object.
		/// </summary>
		public event EventHandler<DidFailToSubmitRecordEventArgs> DidFailToSubmitRecord {
			add {
				// Arguments, in order: the shared weak slot, the factory used when the slot is
				// empty, the setter that registers a new implementor, and the action that attaches
				// this handler.
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.ISessionListener, global::TalreDex.Android.ISessionListenerImplementor>(
						ref weak_implementor_SetSessionListener,
						__CreateISessionListenerImplementor,
						SetSessionListener,
						__h => __h.DidFailToSubmitRecordHandler += value);
			}
			// After detaching, the helper checks __IsEmpty on the implementor. Once no handlers
			// remain on it, it calls SetSessionListener(null) and clears the weak slot.
			remove {
				// Because the two events share one implementor, clearing this event does not
				// unregister the listener while the other event still has handlers.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.ISessionListener, global::TalreDex.Android.ISessionListenerImplementor>(
						ref weak_implementor_SetSessionListener,
						global::TalreDex.Android.ISessionListenerImplementor.__IsEmpty,
						__v => SetSessionListener (null),
						__h => __h.DidFailToSubmitRecordHandler -= value);
			}
		}

		/// <summary>
		/// Uses the same shared weak slot and setter as DidFailToSubmitRecord; only the handler
		/// field it attaches to differs.
		/// </summary>
		public event EventHandler<DidSubmitRecordEventArgs> DidSubmitRecord {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::TalreDex.Android.ISessionListener, global::TalreDex.Android.ISessionListenerImplementor>(
						ref weak_implementor_SetSessionListener,
						__CreateISessionListenerImplementor,
						SetSessionListener,
						__h => __h.DidSubmitRecordHandler += value);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::TalreDex.Android.ISessionListener, global::TalreDex.Android.ISessionListenerImplementor>(
						ref weak_implementor_SetSessionListener,
						global::TalreDex.Android.ISessionListenerImplementor.__IsEmpty,
						__v => SetSessionListener (null),
						__h => __h.DidSubmitRecordHandler -= value);
			}
		}

		/// <summary>
		/// Factory the event helper calls when the weak slot is empty. It passes this session as
		/// the sender for raised events.
		/// </summary>
		global::TalreDex.Android.ISessionListenerImplementor __CreateISessionListenerImplementor ()
		{
			return new global::TalreDex.Android.ISessionListenerImplementor (this);
		}

		/// <summary>
		/// Managed type registered under its own Java class name, so a Java peer can be created for
		/// it and passed wherever the connection-listener interface is expected.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/caldara/mobile/Session_SessionConnectionListenerImplementor")]
		internal sealed class ISessionConnectionListenerImplementor : global::Java.Lang.Object, global::TalreDex.Android.Session.ISessionConnectionListener {
		
		/// <summary>
		/// Object passed as the sender argument to every handler this implementor raises.
		/// </summary>
		object sender;

			/// <summary>
			/// Creates the Java peer through its "()V" constructor before the sender is stored.
			/// </summary>
			public ISessionConnectionListenerImplementor (object sender)
				: base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/caldara/mobile/Session_SessionConnectionListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				// Runs the Java constructor on the freshly allocated object, finishing the
				// two-step creation started in the base call.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;
			}

			/// <summary>
			/// True only when both handler fields are null. The event helpers use a check like this
			/// to decide when to unregister a listener.
			/// </summary>
			internal static bool __IsEmpty (ISessionConnectionListenerImplementor value)
			{
				return (value.OnSessionStartedHandler == null && value.OnSessionStoppedHandler == null);
			}

#pragma warning disable 0649
			/// <summary>
			/// Handlers for onSessionStarted; null when none are attached.
			/// </summary>
			public EventHandler<SessionStartedEventArgs>? OnSessionStartedHandler;
#pragma warning restore 0649

			public void OnSessionStarted (global::TalreDex.Android.User? p0)
			{
				// Copies the field first, so a handler removed on another thread between the null
				// check and the call cannot cause a null invocation.
				var __h = OnSessionStartedHandler;
				if (__h != null)
					__h (sender, new SessionStartedEventArgs (p0));
			}
#pragma warning disable 0649
			/// <summary>
			/// Handlers for onSessionStopped; null when none are attached.
			/// </summary>
			public EventHandler<SessionStoppedEventArgs>? OnSessionStoppedHandler;
#pragma warning restore 0649

			/// <summary>
			/// Raises OnSessionStoppedHandler with the user and the record list, using the same
			/// copy-then-check pattern as OnSessionStarted.
			/// </summary>
			public void OnSessionStopped (global::TalreDex.Android.User? p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? p1)
			{
				var __h = OnSessionStoppedHandler;
				if (__h != null)
					__h (sender, new SessionStoppedEventArgs (p0, p1));
			}
		}
	
		/// <summary>
		/// Wraps a Java object that implements the connection-listener interface, so managed code
		/// can call it. The interface's Register attribute names this type for that purpose.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/Session$SessionConnectionListener", DoNotGenerateAcw=true)]
		internal class ISessionConnectionListenerInvoker : global::Java.Lang.Object, global::TalreDex.Android.Session.ISessionConnectionListener {
			/// <summary>
			/// Member table for the Java interface type, separate from the outer session's
			/// _members.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Session$SessionConnectionListener", typeof (ISessionConnectionListenerInvoker));

			/// <summary>
			/// JNI class handle of the interface, used by Validate for the instance-of check.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the concrete class of the wrapped object, captured in the constructor, not
			/// the interface class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's class. It is set in the constructor,
			/// released in Dispose, and used to look up method IDs.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed view of the handle through the standard lookup, with the given
			/// ownership mode.
			/// </summary>
			public static ISessionConnectionListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session.ISessionConnectionListener>(handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor, so a handle that does not implement the interface
			/// is rejected before any wrapper is built.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				// On failure, the message names both the object's actual Java class and the
				// expected interface.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.caldara.mobile.Session.SessionConnectionListener"));
				return handle;
			}

			/// <summary>
			/// Releases the global class reference and then zeroes it, so a repeated Dispose does
			/// not delete the same reference twice.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// The handle is validated first, then the base constructor takes it with the given
			/// ownership.
			/// </summary>
			public ISessionConnectionListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, which is only valid for the current
				// JNI frame.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				// Promoted to a global reference so the class handle stays valid across later
				// calls and threads.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// The local reference is no longer needed once the global reference exists.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate for Java calls to onSessionStarted on managed implementations of the
			/// interface.
			/// </summary>
			static Delegate? cb_onSessionStarted_Lcom_talredex_User_;
#pragma warning disable 0169
			static Delegate GetOnSessionStarted_Lcom_talredex_User_Handler ()
			{
				if (cb_onSessionStarted_Lcom_talredex_User_ == null)
					cb_onSessionStarted_Lcom_talredex_User_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnSessionStarted_Lcom_talredex_User_);
				return cb_onSessionStarted_Lcom_talredex_User_;
			}

			/// <summary>
			/// Java-to-managed entry point: it wraps the receiver as the interface and the user
			/// handle, then calls the managed implementation.
			/// </summary>
			static void n_OnSessionStarted_Lcom_talredex_User_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::TalreDex.Android.Session.ISessionConnectionListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session.ISessionConnectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::TalreDex.Android.User? p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.User> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnSessionStarted (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the Java method ID, filled on the first call.
			/// </summary>
			IntPtr id_onSessionStarted_Lcom_talredex_User_;
			public unsafe void OnSessionStarted (global::TalreDex.Android.User? p0)
			{
				// The method ID is looked up on the wrapped object's class only once; later calls
				// reuse it.
				if (id_onSessionStarted_Lcom_talredex_User_ == IntPtr.Zero)
					id_onSessionStarted_Lcom_talredex_User_ = JNIEnv.GetMethodID (class_ref, "onSessionStarted", "(Lcom/caldara/mobile/User;)V");
				// This path uses the older JValue argument form and calls JNIEnv directly, not the
				// _members table.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onSessionStarted_Lcom_talredex_User_, __args);
			}

			/// <summary>
			/// Cached delegate for Java calls to onSessionStopped.
			/// </summary>
			static Delegate? cb_onSessionStopped_Lcom_talredex_User_Ljava_util_List_;
#pragma warning disable 0169
			static Delegate GetOnSessionStopped_Lcom_talredex_User_Ljava_util_List_Handler ()
			{
				if (cb_onSessionStopped_Lcom_talredex_User_Ljava_util_List_ == null)
					cb_onSessionStopped_Lcom_talredex_User_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnSessionStopped_Lcom_talredex_User_Ljava_util_List_);
				return cb_onSessionStopped_Lcom_talredex_User_Ljava_util_List_;
			}

			/// <summary>
			/// Wraps the user and the list handles and forwards both to the managed implementation.
			/// </summary>
			static void n_OnSessionStopped_Lcom_talredex_User_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				global::TalreDex.Android.Session.ISessionConnectionListener __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Session.ISessionConnectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::TalreDex.Android.User? p0 = global::Java.Lang.Object.GetObject<global::TalreDex.Android.User> (native_p0, JniHandleOwnership.DoNotTransfer);
				// The Java list is wrapped as an IList of BaseRecord without taking over its
				// reference.
				global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? p1 = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer)!;
				__this.OnSessionStopped (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the onSessionStopped method ID.
			/// </summary>
			IntPtr id_onSessionStopped_Lcom_talredex_User_Ljava_util_List_;
			public unsafe void OnSessionStopped (global::TalreDex.Android.User? p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? p1)
			{
				if (id_onSessionStopped_Lcom_talredex_User_Ljava_util_List_ == IntPtr.Zero)
					id_onSessionStopped_Lcom_talredex_User_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "onSessionStopped", "(Lcom/caldara/mobile/User;Ljava/util/List;)V");
				// Converts the managed list to a new local reference. It is deleted after the
				// call, so repeated calls do not fill the local-reference table.
				IntPtr native_p1 = global::Android.Runtime.JavaList<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// The list is passed as the handle produced above, not through a Handle property,
				// because p1 may be a plain managed list.
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onSessionStopped_Lcom_talredex_User_Ljava_util_List_, __args);
				// Frees the local list reference only after the Java call has returned, since Java
				// may still read it during the call.
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Read-only carrier for the user passed to onSessionStarted; it is set once in the
		/// constructor.
		/// </summary>
		public class SessionStartedEventArgs : global::System.EventArgs {

			public SessionStartedEventArgs (global::TalreDex.Android.User? p0)
			{
				this.p0 = p0;
			}

			global::TalreDex.Android.User? p0;
			public global::TalreDex.Android.User? P0 {
				get { return p0; }
			}
		}

		/// <summary>
		/// Read-only carrier for the user and the record list passed to onSessionStopped. Either
		/// value may be null.
		/// </summary>
		public class SessionStoppedEventArgs : global::System.EventArgs {

			public SessionStoppedEventArgs (global::TalreDex.Android.User? p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::TalreDex.Android.User? p0;
			public global::TalreDex.Android.User? P0 {
				get { return p0; }
			}

			global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? p1;
			public global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? P1 {
				get { return p1; }
			}
		}

		/// <summary>
		/// The third Register argument names the invoker type, which the runtime uses when it must
		/// wrap a Java object of this interface.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/Session$SessionConnectionListener", "", "TalreDex.Android.Session/ISessionConnectionListenerInvoker")]
		public interface ISessionConnectionListener : IJavaObject {
			/// <summary>
			/// The handler string points at the invoker's delegate getter, qualified by assembly,
			/// so Java calls to onSessionStarted on managed implementations can be dispatched.
			/// </summary>
			[global::Android.Runtime.Register ("onSessionStarted", "(Lcom/caldara/mobile/User;)V", "GetOnSessionStarted_Lcom_talredex_User_Handler:TalreDex.Android.Session/ISessionConnectionListenerInvoker, TalreDex.Android.Core")]
			void OnSessionStarted (global::TalreDex.Android.User? p0);

			[global::Android.Runtime.Register ("onSessionStopped", "(Lcom/caldara/mobile/User;Ljava/util/List;)V", "GetOnSessionStopped_Lcom_talredex_User_Ljava_util_List_Handler:TalreDex.Android.Session/ISessionConnectionListenerInvoker, TalreDex.Android.Core")]
			void OnSessionStopped (global::TalreDex.Android.User? p0, global::System.Collections.Generic.IList<global::TalreDex.Android.Record.BaseRecord>? p1);
		}

	}
}
