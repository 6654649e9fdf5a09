/*
 * Exposes a Java record class and three nested Java types to managed code through JNI, so every
 * property read, write and method call goes to the Java object rather than to managed fields. The
 * static _members table is built from the Java class name and this managed type, and it resolves
 * each field and method from a string made of the member name and its JNI signature. Calls from
 * managed code go through the public virtual members, which pass arguments as JNI references and
 * free any temporary local references in finally blocks. Calls from Java go through the static n_
 * methods, which reach managed code through delegates that the Get...Handler methods create once
 * and cache in the cb_ fields. ExtrasKey holds string key constants, Measurement wraps two Java
 * instance fields, and RecordType wraps a Java enum and its constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.Record
{
	/// <summary>
	/// Common base class for all data records.
	/// </summary>
	/// <source>Record.java</source>
	[global::Android.Runtime.Register("com/caldara/mobile/record/Record", DoNotGenerateAcw = true)]
	public class BaseRecord : global::Java.Lang.Object, global::Java.IO.ISerializable {

		/// <summary>
		/// Reads and writes a Java static field, not a managed one, so one value is shared by every
		/// instance of the Java class, and an assignment here is also seen by Java code.
		/// </summary>
		[global::Android.Runtime.Register ("Log")]
		protected static global::TalreDex.Android.Common.Log Log {
			get {
				// GetObject with TransferLocalRef takes ownership of the local reference that the
				// field read produced, so this getter has nothing left to delete.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Common.Log> (_members.StaticFields.GetObjectValue ("Log.Lcom/caldara/common/Log;").Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// ToLocalJniHandle makes a fresh local reference for the field write. The finally
				// block frees it whether or not SetValue throws, so repeated assignments do not
				// fill the JNI local reference table.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.StaticFields.SetValue ("Log.Lcom/caldara/common/Log;", new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// JNI handle of the Java class this wrapper binds, taken from the shared _members table
		/// instead of being looked up again.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning the static _members table ties every InstanceMethods and InstanceFields call
		/// made on this object to the Java record class and this managed type.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the Java class handle held in _members. ThresholdType below reports the matching
		/// managed type, so both describe the same binding.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. The transfer value
		/// decides whether this wrapper takes over the given reference or only reads it.
		/// </summary>
		protected BaseRecord (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Creates a new Java object and binds it to this wrapper. The base call starts with no
		/// handle, and the steps below fill it in.
		/// </summary>
		[global::Android.Runtime.Register(".ctor", "()V", "")]
		public unsafe BaseRecord () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle here means the Java side built the object first and the runtime is
			// attaching this managed peer. Returning early stops a second Java instance from being
			// created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// GetType() is passed rather than BaseRecord, so a managed subclass gets an instance
			// of its own Java type. Creation is split so the handle is recorded before
			// FinishCreateInstance runs, and callbacks made while the Java constructor runs can
			// then find this object.
			global::Java.Interop.JniObjectReference native = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			// TransferLocalRef lets SetHandle take over the local reference returned by creation
			// and keep its own longer-lived reference to the Java object.
			SetHandle (native.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Uses the same two-step creation as the parameterless constructor, but passes one object
		/// reference to the Java constructor whose signature is held in __id.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Lcom/caldara/mobile/Peripheral;)V", "")]
		public unsafe BaseRecord (Peripheral peripheral) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Lcom/caldara/mobile/Peripheral;)V";

			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// stackalloc keeps the single JNI argument on the stack. A null peripheral is sent as
			// a zero handle, which Java receives as null.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			global::Java.Interop.JniObjectReference native = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), __args);
			SetHandle (native.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			// Keeps peripheral reachable until the Java constructor has returned. Otherwise the
			// collector could finalize the wrapper and release the handle stored in __args while
			// Java is still using it.
			GC.KeepAlive (peripheral);
		}

		/// <summary>
		/// Cached delegate for the Java getActivityID callback. It stays null until
		/// GetGetActivityIDHandler is first asked for it, and that handler is named in the Register
		/// attribute on the ActivityID getter.
		/// </summary>
		static Delegate cb_getActivityID;
#pragma warning disable 0169
		/// <summary>
		/// Builds the callback delegate on first request and returns the cached one after that.
		/// JNINativeWrapper.CreateDelegate wraps n_GetActivityID so that a managed exception thrown
		/// inside it is raised in Java instead of unwinding through native frames.
		/// </summary>
		static Delegate GetGetActivityIDHandler ()
		{
			if (cb_getActivityID == null)
				cb_getActivityID = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetActivityID);
			return cb_getActivityID;
		}

		/// <summary>
		/// Entry point for Java. It finds the managed peer for native__this with DoNotTransfer
		/// because Java still owns that reference, reads ActivityID so any managed override runs,
		/// and returns a new local string reference as the Java method's result.
		/// </summary>
		static IntPtr n_GetActivityID (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ActivityID);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setActivityID callback. It is built lazily, like
		/// cb_getActivityID.
		/// </summary>
		static Delegate cb_setActivityID_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Returns the delegate that Java calls for setActivityID, creating it on first use through
		/// JNINativeWrapper.
		/// </summary>
		static Delegate GetSetActivityID_Ljava_lang_String_Handler ()
		{
			if (cb_setActivityID_Ljava_lang_String_ == null)
				cb_setActivityID_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetActivityID_Ljava_lang_String_);
			return cb_setActivityID_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the incoming Java string into a managed string without deleting the caller's
		/// reference. It then assigns through the ActivityID property, so a managed override of the
		/// setter is what runs.
		/// </summary>
		static void n_SetActivityID_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activityID)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string activityID = JNIEnv.GetString (native_activityID, JniHandleOwnership.DoNotTransfer);
			__this.ActivityID = activityID;
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds no managed state: each get and set calls the Java getter or setter named in the
		/// Register attributes. Two reads can therefore differ if Java code changes the value
		/// between them.
		/// </summary>
		public virtual unsafe string ActivityID {
			[global::Android.Runtime.Register ("getActivityID", "()Ljava/lang/String;", "GetGetActivityIDHandler")]
			get {
				const string __id = "getActivityID.()Ljava/lang/String;";
				// The id must match the Java method's name and JNI signature exactly, because
				// _members resolves the method from it at run time.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetString copies the Java string into a managed string. Because of
				// TransferLocalRef, it also deletes the local reference the call returned.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setActivityID", "(Ljava/lang/String;)V", "GetSetActivityID_Ljava_lang_String_Handler")]
			set {
				const string __id = "setActivityID.(Ljava/lang/String;)V";
				// NewString creates a temporary Java string. The finally block frees it even when
				// the Java setter throws.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getComment callback. It is created once by
		/// GetGetCommentHandler.
		/// </summary>
		static Delegate cb_getComment;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates and caches the getComment callback wrapper that the Register attribute on
		/// the Comment getter points to.
		/// </summary>
		static Delegate GetGetCommentHandler ()
		{
			if (cb_getComment == null)
				cb_getComment = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetComment);
			return cb_getComment;
		}

		/// <summary>
		/// Called from Java: looks up the managed peer without taking ownership and returns the
		/// possibly overridden Comment as a new Java string reference.
		/// </summary>
		static IntPtr n_GetComment (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Comment);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setComment callback.
		/// </summary>
		static Delegate cb_setComment_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetComment_Ljava_lang_String_Handler ()
		{
			if (cb_setComment_Ljava_lang_String_ == null)
				cb_setComment_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetComment_Ljava_lang_String_);
			return cb_setComment_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java argument to a managed string, leaving the caller's reference alone,
		/// then assigns through the Comment property.
		/// </summary>
		static void n_SetComment_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_comment)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string comment = JNIEnv.GetString (native_comment, JniHandleOwnership.DoNotTransfer);
			__this.Comment = comment;
		}
#pragma warning restore 0169

		/// <summary>
		/// Each access is a round trip to the Java getComment or setComment method. A write creates
		/// and then frees one temporary Java string.
		/// </summary>
		public virtual unsafe string Comment {
			[global::Android.Runtime.Register ("getComment", "()Ljava/lang/String;", "GetGetCommentHandler")]
			get {
				const string __id = "getComment.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setComment", "(Ljava/lang/String;)V", "GetSetComment_Ljava_lang_String_Handler")]
			set {
				const string __id = "setComment.(Ljava/lang/String;)V";
				// The temporary Java string lives only for the duration of the call and is deleted
				// in the finally block.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getExtras callback.
		/// </summary>
		static Delegate cb_getExtras;
#pragma warning disable 0169
		/// <summary>
		/// Creates the getExtras callback wrapper on first request, so Java calls reach managed
		/// overrides of Extras.
		/// </summary>
		static Delegate GetGetExtrasHandler ()
		{
			if (cb_getExtras == null)
				cb_getExtras = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetExtras);
			return cb_getExtras;
		}

		/// <summary>
		/// ToLocalJniHandle turns the dictionary that the managed getter returns into a Java map
		/// reference for the caller, so an override may return any IDictionary with these key and
		/// value types.
		/// </summary>
		static IntPtr n_GetExtras (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JavaDictionary<string, Java.Lang.Object>.ToLocalJniHandle (__this.Extras);
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Extra data for uploads. Key-Value pairs from this map will be included upon upload to Caldara. </para>
		/// </summary>
		/// <java-name>
		/// getExtras
		/// </java-name>
		public virtual unsafe global::System.Collections.Generic.IDictionary<string, Java.Lang.Object> Extras {
			// Extras has a getter only. The map can be changed only through the dictionary this
			// returns, or by Java code.
			[global::Android.Runtime.Register ("getExtras", "()Ljava/util/Map;", "GetGetExtrasHandler")]
			get {
				const string __id = "getExtras.()Ljava/util/Map;";
				// One call to getExtras with no arguments. Nothing is passed, so there is nothing
				// to free besides the result.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// FromJniHandle builds an IDictionary over the returned Java map handle and takes
				// over its local reference. Values are Java objects, so callers have to cast or
				// convert them.
				return JavaDictionary<string, Java.Lang.Object>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getIdentifier callback.
		/// </summary>
		static Delegate cb_getIdentifier;
#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the callback wrapper for getIdentifier.
		/// </summary>
		static Delegate GetGetIdentifierHandler ()
		{
			if (cb_getIdentifier == null)
				cb_getIdentifier = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIdentifier);
			return cb_getIdentifier;
		}

		/// <summary>
		/// Called from Java: returns the managed Identifier value as a new local Java string
		/// reference.
		/// </summary>
		static IntPtr n_GetIdentifier (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Identifier);
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>A unique identifier referencing this record, assigned by Caldara, and returned on uploaded records. </para>
		/// </summary>
		/// <java-name>
		/// getIdentifier
		/// </java-name>
		public virtual unsafe string Identifier {
			// Read-only here: with no setter, the value can come only from Java code.
			[global::Android.Runtime.Register ("getIdentifier", "()Ljava/lang/String;", "GetGetIdentifierHandler")]
			get {
				const string __id = "getIdentifier.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts and releases the returned Java string, like the other string getters.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getIntermediarySource callback.
		/// </summary>
		static Delegate cb_getIntermediarySource;
#pragma warning disable 0169
		static Delegate GetGetIntermediarySourceHandler ()
		{
			if (cb_getIntermediarySource == null)
				cb_getIntermediarySource = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIntermediarySource);
			return cb_getIntermediarySource;
		}

		/// <summary>
		/// Called from Java: returns IntermediarySource from the managed peer as a new Java string.
		/// </summary>
		static IntPtr n_GetIntermediarySource (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.IntermediarySource);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setIntermediarySource callback.
		/// </summary>
		static Delegate cb_setIntermediarySource_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetIntermediarySource_Ljava_lang_String_Handler ()
		{
			if (cb_setIntermediarySource_Ljava_lang_String_ == null)
				cb_setIntermediarySource_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetIntermediarySource_Ljava_lang_String_);
			return cb_setIntermediarySource_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and assigns it through the property, so
		/// managed overrides run.
		/// </summary>
		static void n_SetIntermediarySource_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_intermediarySource)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string intermediarySource = JNIEnv.GetString (native_intermediarySource, JniHandleOwnership.DoNotTransfer);
			__this.IntermediarySource = intermediarySource;
		}
#pragma warning restore 0169

		/// <summary>
		/// A string property that is read and written only through the Java getter and setter, with
		/// the same temporary reference handling as ActivityID.
		/// </summary>
		public virtual unsafe string IntermediarySource {
			[global::Android.Runtime.Register ("getIntermediarySource", "()Ljava/lang/String;", "GetGetIntermediarySourceHandler")]
			get {
				const string __id = "getIntermediarySource.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setIntermediarySource", "(Ljava/lang/String;)V", "GetSetIntermediarySource_Ljava_lang_String_Handler")]
			set {
				const string __id = "setIntermediarySource.(Ljava/lang/String;)V";
				// A temporary Java string is created for the call and freed in the finally block.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java isSHealthRecord callback.
		/// </summary>
		static Delegate cb_isSHealthRecord;
#pragma warning disable 0169
		/// <summary>
		/// Creates the callback wrapper on first use. The delegate type returns bool, matching the
		/// Java primitive boolean result.
		/// </summary>
		static Delegate GetIsSHealthRecordHandler ()
		{
			if (cb_isSHealthRecord == null)
				cb_isSHealthRecord = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsSHealthRecord);
			return cb_isSHealthRecord;
		}

		/// <summary>
		/// Returns the managed bool directly. A primitive result needs no JNI reference, so nothing
		/// is created or freed.
		/// </summary>
		static bool n_IsSHealthRecord (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsSHealthRecord;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Is this record imported from Samsung SHealth? </para>
		/// </summary>
		/// <java-name>
		/// isSHealthRecord
		/// </java-name>
		public virtual unsafe bool IsSHealthRecord {
			// Read-only. The value is read from Java on every access.
			[global::Android.Runtime.Register ("isSHealthRecord", "()Z", "GetIsSHealthRecordHandler")]
			get {
				const string __id = "isSHealthRecord.()Z";
				// InvokeVirtualBooleanMethod returns the Java primitive as a bool. Unlike the
				// string and object getters, there is no null case and no reference to release.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		/// <summary>
		/// Cached delegate for the Java getLastUpdated callback.
		/// </summary>
		static Delegate cb_getLastUpdated;
#pragma warning disable 0169
		static Delegate GetGetLastUpdatedHandler ()
		{
			if (cb_getLastUpdated == null)
				cb_getLastUpdated = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLastUpdated);
			return cb_getLastUpdated;
		}

		/// <summary>
		/// ToLocalJniHandle gives Java a new local reference to the Date that the managed getter
		/// returns.
		/// </summary>
		static IntPtr n_GetLastUpdated (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.LastUpdated);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setLastUpdated callback.
		/// </summary>
		static Delegate cb_setLastUpdated_Ljava_util_Date_;
#pragma warning disable 0169
		static Delegate GetSetLastUpdated_Ljava_util_Date_Handler ()
		{
			if (cb_setLastUpdated_Ljava_util_Date_ == null)
				cb_setLastUpdated_Ljava_util_Date_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetLastUpdated_Ljava_util_Date_);
			return cb_setLastUpdated_Ljava_util_Date_;
		}

		/// <summary>
		/// Wraps the incoming Date with DoNotTransfer, since the reference still belongs to the
		/// Java caller, and assigns it through the property.
		/// </summary>
		static void n_SetLastUpdated_Ljava_util_Date_ (IntPtr jnienv, IntPtr native__this, IntPtr native_lastUpdated)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date lastUpdated = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_lastUpdated, JniHandleOwnership.DoNotTransfer);
			__this.LastUpdated = lastUpdated;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>The local recorded time a data record was last updated </para>
		/// </summary>
		/// <java-name>
		/// getLastUpdated
		/// </java-name>
		public virtual unsafe Java.Util.Date LastUpdated {
			[global::Android.Runtime.Register ("getLastUpdated", "()Ljava/util/Date;", "GetGetLastUpdatedHandler")]
			get {
				const string __id = "getLastUpdated.()Ljava/util/Date;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetObject wraps the returned Date and takes over its local reference.
				return global::Java.Lang.Object.GetObject<Java.Util.Date> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setLastUpdated", "(Ljava/util/Date;)V", "GetSetLastUpdated_Ljava_util_Date_Handler")]
			set {
				// Unlike the string setters, no temporary reference is made. The Date already has
				// a Java handle, which is passed directly, and a null value is sent as a zero
				// handle.
				const string __id = "setLastUpdated.(Ljava/util/Date;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps the Date wrapper, and so its handle, alive until the Java setter has
				// returned.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getOriginalSource callback.
		/// </summary>
		static Delegate cb_getOriginalSource;
#pragma warning disable 0169
		static Delegate GetGetOriginalSourceHandler ()
		{
			if (cb_getOriginalSource == null)
				cb_getOriginalSource = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOriginalSource);
			return cb_getOriginalSource;
		}

		/// <summary>
		/// Called from Java: returns OriginalSource as a new Java string reference.
		/// </summary>
		static IntPtr n_GetOriginalSource (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.OriginalSource);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setOriginalSource callback.
		/// </summary>
		static Delegate cb_setOriginalSource_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetOriginalSource_Ljava_lang_String_Handler ()
		{
			if (cb_setOriginalSource_Ljava_lang_String_ == null)
				cb_setOriginalSource_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOriginalSource_Ljava_lang_String_);
			return cb_setOriginalSource_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and assigns it through the property.
		/// </summary>
		static void n_SetOriginalSource_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_originalSource)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string originalSource = JNIEnv.GetString (native_originalSource, JniHandleOwnership.DoNotTransfer);
			__this.OriginalSource = originalSource;
		}
#pragma warning restore 0169

		/// <summary>
		/// A string property that is read and written through the Java getter and setter, with no
		/// managed copy kept.
		/// </summary>
		public virtual unsafe string OriginalSource {
			[global::Android.Runtime.Register ("getOriginalSource", "()Ljava/lang/String;", "GetGetOriginalSourceHandler")]
			get {
				const string __id = "getOriginalSource.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setOriginalSource", "(Ljava/lang/String;)V", "GetSetOriginalSource_Ljava_lang_String_Handler")]
			set {
				const string __id = "setOriginalSource.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getPeripheral callback.
		/// </summary>
		static Delegate cb_getPeripheral;
#pragma warning disable 0169
		static Delegate GetGetPeripheralHandler ()
		{
			if (cb_getPeripheral == null)
				cb_getPeripheral = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPeripheral);
			return cb_getPeripheral;
		}

		/// <summary>
		/// Called from Java: returns a new local reference to the managed Peripheral value.
		/// </summary>
		static IntPtr n_GetPeripheral (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Peripheral);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setPeripheral callback.
		/// </summary>
		static Delegate cb_setPeripheral_Lcom_talredex_Peripheral_;
#pragma warning disable 0169
		static Delegate GetSetPeripheral_Lcom_talredex_Peripheral_Handler ()
		{
			if (cb_setPeripheral_Lcom_talredex_Peripheral_ == null)
				cb_setPeripheral_Lcom_talredex_Peripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetPeripheral_Lcom_talredex_Peripheral_);
			return cb_setPeripheral_Lcom_talredex_Peripheral_;
		}

		/// <summary>
		/// Wraps the Java Peripheral argument without taking ownership, then assigns it through the
		/// property.
		/// </summary>
		static void n_SetPeripheral_Lcom_talredex_Peripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_peripheral)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			Peripheral peripheral = global::Java.Lang.Object.GetObject<Peripheral> (native_peripheral, JniHandleOwnership.DoNotTransfer);
			__this.Peripheral = peripheral;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>The peripheral that recorded this data </para>
		/// </summary>
		/// <java-name>
		/// getPeripheral
		/// </java-name>
		public virtual unsafe Peripheral Peripheral {
			[global::Android.Runtime.Register ("getPeripheral", "()Lcom/caldara/mobile/Peripheral;", "GetGetPeripheralHandler")]
			get {
				const string __id = "getPeripheral.()Lcom/caldara/mobile/Peripheral;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Wraps the returned Java object as a Peripheral and takes over the local
				// reference.
				return global::Java.Lang.Object.GetObject<Peripheral> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setPeripheral", "(Lcom/caldara/mobile/Peripheral;)V", "GetSetPeripheral_Lcom_talredex_Peripheral_Handler")]
			set {
				const string __id = "setPeripheral.(Lcom/caldara/mobile/Peripheral;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null Peripheral is sent as a zero handle, which the Java setter sees as null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Prevents the Peripheral wrapper from being collected before the Java call
				// finishes using its handle.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getQueueId callback.
		/// </summary>
		static Delegate cb_getQueueId;
#pragma warning disable 0169
		static Delegate GetGetQueueIdHandler ()
		{
			if (cb_getQueueId == null)
				cb_getQueueId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetQueueId);
			return cb_getQueueId;
		}

		/// <summary>
		/// Called from Java: returns QueueId as a new Java string reference.
		/// </summary>
		static IntPtr n_GetQueueId (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.QueueId);
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Get the ID for this record in a queue </para>
		/// </summary>
		/// <java-name>
		/// getQueueId
		/// </java-name>
		public virtual unsafe string QueueId {
			// Read-only. No setter is bound, so only Java code assigns this ID.
			[global::Android.Runtime.Register ("getQueueId", "()Ljava/lang/String;", "GetGetQueueIdHandler")]
			get {
				const string __id = "getQueueId.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getRecordID callback.
		/// </summary>
		static Delegate cb_getRecordID;
#pragma warning disable 0169
		static Delegate GetGetRecordIDHandler ()
		{
			if (cb_getRecordID == null)
				cb_getRecordID = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRecordID);
			return cb_getRecordID;
		}

		/// <summary>
		/// Called from Java: returns RecordID from the managed peer as a new Java string.
		/// </summary>
		static IntPtr n_GetRecordID (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.RecordID);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setRecordID callback.
		/// </summary>
		static Delegate cb_setRecordID_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetRecordID_Ljava_lang_String_Handler ()
		{
			if (cb_setRecordID_Ljava_lang_String_ == null)
				cb_setRecordID_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRecordID_Ljava_lang_String_);
			return cb_setRecordID_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and stores it through RecordID.
		/// </summary>
		static void n_SetRecordID_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_recordID)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string recordID = JNIEnv.GetString (native_recordID, JniHandleOwnership.DoNotTransfer);
			__this.RecordID = recordID;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Giver a RecordID to assign to this record from a companion mobile application database. </para>
		/// </summary>
		/// <java-name>
		/// getRecordID
		/// </java-name>
		public virtual unsafe string RecordID {
			// The getter and setter both call Java, and the setter frees its temporary string in a
			// finally block.
			[global::Android.Runtime.Register ("getRecordID", "()Ljava/lang/String;", "GetGetRecordIDHandler")]
			get {
				const string __id = "getRecordID.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setRecordID", "(Ljava/lang/String;)V", "GetSetRecordID_Ljava_lang_String_Handler")]
			set {
				const string __id = "setRecordID.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getSource callback.
		/// </summary>
		static Delegate cb_getSource;
#pragma warning disable 0169
		static Delegate GetGetSourceHandler ()
		{
			if (cb_getSource == null)
				cb_getSource = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSource);
			return cb_getSource;
		}

		/// <summary>
		/// Called from Java: returns Source as a new Java string reference.
		/// </summary>
		static IntPtr n_GetSource (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Source);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setSource callback.
		/// </summary>
		static Delegate cb_setSource_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetSource_Ljava_lang_String_Handler ()
		{
			if (cb_setSource_Ljava_lang_String_ == null)
				cb_setSource_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSource_Ljava_lang_String_);
			return cb_setSource_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and assigns it through Source.
		/// </summary>
		static void n_SetSource_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_source)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string source = JNIEnv.GetString (native_source, JniHandleOwnership.DoNotTransfer);
			__this.Source = source;
		}
#pragma warning restore 0169

		/// <summary>
		/// A string property that is read and written only through the Java getSource and setSource
		/// methods.
		/// </summary>
		public virtual unsafe string Source {
			[global::Android.Runtime.Register ("getSource", "()Ljava/lang/String;", "GetGetSourceHandler")]
			get {
				const string __id = "getSource.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setSource", "(Ljava/lang/String;)V", "GetSetSource_Ljava_lang_String_Handler")]
			set {
				const string __id = "setSource.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getSourceName callback.
		/// </summary>
		static Delegate cb_getSourceName;
#pragma warning disable 0169
		static Delegate GetGetSourceNameHandler ()
		{
			if (cb_getSourceName == null)
				cb_getSourceName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSourceName);
			return cb_getSourceName;
		}

		/// <summary>
		/// Called from Java: returns SourceName as a new Java string.
		/// </summary>
		static IntPtr n_GetSourceName (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SourceName);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setSourceName callback.
		/// </summary>
		static Delegate cb_setSourceName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetSourceName_Ljava_lang_String_Handler ()
		{
			if (cb_setSourceName_Ljava_lang_String_ == null)
				cb_setSourceName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSourceName_Ljava_lang_String_);
			return cb_setSourceName_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and assigns it through SourceName.
		/// </summary>
		static void n_SetSourceName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sourceName)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string sourceName = JNIEnv.GetString (native_sourceName, JniHandleOwnership.DoNotTransfer);
			__this.SourceName = sourceName;
		}
#pragma warning restore 0169

		/// <summary>
		/// A string property that is read and written through Java on each access.
		/// </summary>
		public virtual unsafe string SourceName {
			[global::Android.Runtime.Register ("getSourceName", "()Ljava/lang/String;", "GetGetSourceNameHandler")]
			get {
				const string __id = "getSourceName.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setSourceName", "(Ljava/lang/String;)V", "GetSetSourceName_Ljava_lang_String_Handler")]
			set {
				const string __id = "setSourceName.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getSourcePeripheral callback.
		/// </summary>
		static Delegate cb_getSourcePeripheral;
#pragma warning disable 0169
		static Delegate GetGetSourcePeripheralHandler ()
		{
			if (cb_getSourcePeripheral == null)
				cb_getSourcePeripheral = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSourcePeripheral);
			return cb_getSourcePeripheral;
		}

		/// <summary>
		/// Called from Java: returns SourcePeripheral as a string. It is not the Peripheral object.
		/// </summary>
		static IntPtr n_GetSourcePeripheral (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.SourcePeripheral);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setSourcePeripheral callback.
		/// </summary>
		static Delegate cb_setSourcePeripheral_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetSourcePeripheral_Ljava_lang_String_Handler ()
		{
			if (cb_setSourcePeripheral_Ljava_lang_String_ == null)
				cb_setSourcePeripheral_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSourcePeripheral_Ljava_lang_String_);
			return cb_setSourcePeripheral_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and assigns it through SourcePeripheral.
		/// </summary>
		static void n_SetSourcePeripheral_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sourcePeripheral)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string sourcePeripheral = JNIEnv.GetString (native_sourcePeripheral, JniHandleOwnership.DoNotTransfer);
			__this.SourcePeripheral = sourcePeripheral;
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds a string, unlike the Peripheral property, which holds an object. The two are read
		/// and written through separate Java methods.
		/// </summary>
		public virtual unsafe string SourcePeripheral {
			[global::Android.Runtime.Register ("getSourcePeripheral", "()Ljava/lang/String;", "GetGetSourcePeripheralHandler")]
			get {
				const string __id = "getSourcePeripheral.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setSourcePeripheral", "(Ljava/lang/String;)V", "GetSetSourcePeripheral_Ljava_lang_String_Handler")]
			set {
				const string __id = "setSourcePeripheral.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getTimestamp callback.
		/// </summary>
		static Delegate cb_getTimestamp;
#pragma warning disable 0169
		static Delegate GetGetTimestampHandler ()
		{
			if (cb_getTimestamp == null)
				cb_getTimestamp = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTimestamp);
			return cb_getTimestamp;
		}

		/// <summary>
		/// Called from Java: returns a new local reference to the managed Timestamp Date.
		/// </summary>
		static IntPtr n_GetTimestamp (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Timestamp);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the one-argument Java setTimestamp. The two-argument overload
		/// further down has its own delegate because its JNI signature differs.
		/// </summary>
		static Delegate cb_setTimestamp_Ljava_util_Date_;
#pragma warning disable 0169
		static Delegate GetSetTimestamp_Ljava_util_Date_Handler ()
		{
			if (cb_setTimestamp_Ljava_util_Date_ == null)
				cb_setTimestamp_Ljava_util_Date_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetTimestamp_Ljava_util_Date_);
			return cb_setTimestamp_Ljava_util_Date_;
		}

		/// <summary>
		/// Wraps the incoming Date without taking ownership and assigns it through Timestamp.
		/// </summary>
		static void n_SetTimestamp_Ljava_util_Date_ (IntPtr jnienv, IntPtr native__this, IntPtr native_timestamp)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date timestamp = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_timestamp, JniHandleOwnership.DoNotTransfer);
			__this.Timestamp = timestamp;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>The time which data was recorded </para>
		/// </summary>
		/// <java-name>
		/// getTimestamp
		/// </java-name>
		public virtual unsafe Java.Util.Date Timestamp {
			[global::Android.Runtime.Register ("getTimestamp", "()Ljava/util/Date;", "GetGetTimestampHandler")]
			get {
				const string __id = "getTimestamp.()Ljava/util/Date;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Wraps the returned Date and takes over its local reference.
				return global::Java.Lang.Object.GetObject<Java.Util.Date> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setTimestamp", "(Ljava/util/Date;)V", "GetSetTimestamp_Ljava_util_Date_Handler")]
			set {
				// This id selects the one-argument setTimestamp. SetTimestamp with a TimeZone
				// calls a different Java overload.
				const string __id = "setTimestamp.(Ljava/util/Date;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps the Date wrapper alive until Java has finished using its handle.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getUtcOffset callback.
		/// </summary>
		static Delegate cb_getUtcOffset;
#pragma warning disable 0169
		static Delegate GetGetUtcOffsetHandler ()
		{
			if (cb_getUtcOffset == null)
				cb_getUtcOffset = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUtcOffset);
			return cb_getUtcOffset;
		}

		/// <summary>
		/// Called from Java: returns UtcOffset as a new Java string reference.
		/// </summary>
		static IntPtr n_GetUtcOffset (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.UtcOffset);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setUtcOffset callback.
		/// </summary>
		static Delegate cb_setUtcOffset_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetUtcOffset_Ljava_lang_String_Handler ()
		{
			if (cb_setUtcOffset_Ljava_lang_String_ == null)
				cb_setUtcOffset_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetUtcOffset_Ljava_lang_String_);
			return cb_setUtcOffset_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java argument to a managed string and assigns it through UtcOffset.
		/// </summary>
		static void n_SetUtcOffset_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_utcOffset)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string utcOffset = JNIEnv.GetString (native_utcOffset, JniHandleOwnership.DoNotTransfer);
			__this.UtcOffset = utcOffset;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>UtcOffset is the string representation of the time difference between the recorded time and GMT. </para>
		/// </summary>
		/// <java-name>
		/// getUtcOffset
		/// </java-name>
		public virtual unsafe string UtcOffset {
			// Stored as a string on the Java side. This wrapper neither parses nor checks its
			// format.
			[global::Android.Runtime.Register ("getUtcOffset", "()Ljava/lang/String;", "GetGetUtcOffsetHandler")]
			get {
				const string __id = "getUtcOffset.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setUtcOffset", "(Ljava/lang/String;)V", "GetSetUtcOffset_Ljava_lang_String_Handler")]
			set {
				const string __id = "setUtcOffset.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java getValidated callback.
		/// </summary>
		static Delegate cb_getValidated;
#pragma warning disable 0169
		static Delegate GetGetValidatedHandler ()
		{
			if (cb_getValidated == null)
				cb_getValidated = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetValidated);
			return cb_getValidated;
		}

		/// <summary>
		/// Called from Java: returns a new local reference to the boxed Boolean from the managed
		/// getter.
		/// </summary>
		static IntPtr n_GetValidated (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Validated);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the Java setValidated callback.
		/// </summary>
		static Delegate cb_setValidated_Ljava_lang_Boolean_;
#pragma warning disable 0169
		static Delegate GetSetValidated_Ljava_lang_Boolean_Handler ()
		{
			if (cb_setValidated_Ljava_lang_Boolean_ == null)
				cb_setValidated_Ljava_lang_Boolean_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetValidated_Ljava_lang_Boolean_);
			return cb_setValidated_Ljava_lang_Boolean_;
		}

		/// <summary>
		/// Wraps the Java Boolean argument without taking ownership and assigns it through
		/// Validated.
		/// </summary>
		static void n_SetValidated_Ljava_lang_Boolean_ (IntPtr jnienv, IntPtr native__this, IntPtr native_validated)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Boolean validated = global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean> (native_validated, JniHandleOwnership.DoNotTransfer);
			__this.Validated = validated;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Whether or not this data has been validated. Records with this field set to _false_ can potentially have unreliable data. </para>
		/// </summary>
		/// <java-name>
		/// getValidated
		/// </java-name>
		public virtual unsafe global::Java.Lang.Boolean Validated {
			// The type is the boxed Java.Lang.Boolean rather than bool, so the value has three
			// states: true, false or null. Callers must check for null before unboxing.
			[global::Android.Runtime.Register ("getValidated", "()Ljava/lang/Boolean;", "GetGetValidatedHandler")]
			get {
				const string __id = "getValidated.()Ljava/lang/Boolean;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<Java.Lang.Boolean> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setValidated", "(Ljava/lang/Boolean;)V", "GetSetValidated_Ljava_lang_Boolean_Handler")]
			set {
				const string __id = "setValidated.(Ljava/lang/Boolean;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value is passed as a zero handle, which stores Java null rather than
				// false.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps the Boolean wrapper alive until the Java setter returns.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// A static call on the Java class. Its Register connector is empty, so no callback handler
		/// exists and it cannot be overridden from managed code.
		/// </summary>
		[global::Android.Runtime.Register ("createSummary", "(Ljava/util/Collection;)Ljava/util/Map;", "")]
		public static unsafe global::System.Collections.Generic.IDictionary<global::TalreDex.Android.Record.BaseRecord.RecordType, Java.Lang.Integer> CreateSummary (global::System.Collections.Generic.ICollection<global::TalreDex.Android.Record.BaseRecord> records)
		{
			const string __id = "createSummary.(Ljava/util/Collection;)Ljava/util/Map;";
			// Builds a Java collection reference from the managed collection so it can be passed
			// as the single JNI argument.
			IntPtr native_records = global::Android.Runtime.JavaCollection<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (records);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_records);
				// StaticMethods invokes the Java static method with no instance, so the call needs
				// no object of this class.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The result is read as a map from RecordType wrappers to boxed Java Integer
				// values, and the returned local reference is taken over.
				return global::Android.Runtime.JavaDictionary<global::TalreDex.Android.Record.BaseRecord.RecordType, Java.Lang.Integer>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the temporary Java collection and keeps records reachable until here, even
				// when the Java method throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_records);
				GC.KeepAlive (records);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getExtra(String) callback.
		/// </summary>
		static Delegate cb_getExtra_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetExtra_Ljava_lang_String_Handler ()
		{
			if (cb_getExtra_Ljava_lang_String_ == null)
				cb_getExtra_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetExtra_Ljava_lang_String_);
			return cb_getExtra_Ljava_lang_String_;
		}

		/// <summary>
		/// Called from Java: copies the key to a managed string, calls the possibly overridden
		/// GetExtra, and returns the result as a new local Java reference.
		/// </summary>
		static IntPtr n_GetExtra_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetExtra (key));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Returns an object, or null, mapped by key in the extras map </para>
		/// </summary>
		/// <java-name>
		/// getExtra
		/// </java-name>
		[global::Android.Runtime.Register ("getExtra", "(Ljava/lang/String;)Ljava/lang/Object;", "GetGetExtra_Ljava_lang_String_Handler")]
		[global::Java.Interop.JavaTypeParameters (new string[]{"T"})]
		public virtual unsafe global::Java.Lang.Object GetExtra (string key)
		{
			// The Java method is generic in T, but the JNI signature returns Object. Callers
			// therefore receive a Java.Lang.Object and must convert it to the type they stored.
			const string __id = "getExtra.(Ljava/lang/String;)Ljava/lang/Object;";
			// The key becomes a temporary Java string, which is freed in the finally block after
			// the lookup.
			IntPtr native_key = JNIEnv.NewString (key);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_key);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps whatever Java object the lookup returned and takes over its local
				// reference.
				return global::Java.Lang.Object.GetObject<Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
			}
		}

		/// <summary>
		/// Cached delegate for the Java getMedia callback.
		/// </summary>
		static Delegate cb_getMedia;
#pragma warning disable 0169
		static Delegate GetGetMediaHandler ()
		{
			if (cb_getMedia == null)
				cb_getMedia = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMedia);
			return cb_getMedia;
		}

		/// <summary>
		/// Called from Java: NewArray builds a Java array from the managed Media[] that the managed
		/// GetMedia returns.
		/// </summary>
		static IntPtr n_GetMedia (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetMedia ());
		}
#pragma warning restore 0169

		/// <java-name>
		/// getMedia
		/// </java-name>
		[global::Android.Runtime.Register ("getMedia", "()[Lcom/caldara/mobile/record/Media;", "GetGetMediaHandler")]
		public virtual unsafe Media[] GetMedia ()
		{
			// Each call asks Java for the array again, and GetArray below builds a new managed
			// array from it.
			const string __id = "getMedia.()[Lcom/caldara/mobile/record/Media;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// GetArray reads the Java array into a managed Media[] of wrappers and deletes the
			// local reference to the Java array.
			return (Media[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Media));
		}

		/// <summary>
		/// Cached delegate for the Java getRecordType callback.
		/// </summary>
		static Delegate cb_getRecordType;
#pragma warning disable 0169
		static Delegate GetGetRecordTypeHandler ()
		{
			if (cb_getRecordType == null)
				cb_getRecordType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRecordType);
			return cb_getRecordType;
		}

		/// <summary>
		/// Called from Java: returns a new local reference to the RecordType constant from the
		/// managed GetRecordType.
		/// </summary>
		static IntPtr n_GetRecordType (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetRecordType ());
		}
#pragma warning restore 0169

		/// <java-name>
		/// getRecordType
		/// </java-name>
		[global::Android.Runtime.Register ("getRecordType", "()Lcom/caldara/mobile/record/Record$RecordType;", "GetGetRecordTypeHandler")]
		public virtual unsafe global::TalreDex.Android.Record.BaseRecord.RecordType GetRecordType ()
		{
			// The nested JNI type name in the signature refers to the enum wrapped by RecordType
			// below.
			const string __id = "getRecordType.()Lcom/caldara/mobile/record/Record$RecordType;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// Wraps the returned enum constant and takes over its local reference.
			return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// A static factory on the Java class. The Java method decides what record it builds for
		/// the given peripheral, and a null peripheral is sent as a zero handle.
		/// </summary>
		[global::Android.Runtime.Register ("newRecordFromPeripheral", "(Lcom/caldara/mobile/Peripheral;)Lcom/caldara/mobile/record/Record;", "")]
		public static unsafe global::TalreDex.Android.Record.BaseRecord NewRecordFromPeripheral (Peripheral peripheral)
		{
			const string __id = "newRecordFromPeripheral.(Lcom/caldara/mobile/Peripheral;)Lcom/caldara/mobile/record/Record;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			// Wraps the returned Java record as a BaseRecord and takes over the local reference
			// before peripheral is released.
			var __r = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			// Keeps peripheral reachable until after the Java call and the wrapping are finished.
			GC.KeepAlive (peripheral);
			return __r;
		}

		/// <summary>
		/// A static factory that passes one enum reference to Java and wraps the record it returns,
		/// in the same steps as NewRecordFromPeripheral.
		/// </summary>
		[global::Android.Runtime.Register ("newRecordWithType", "(Lcom/caldara/mobile/Peripheral$PeripheralType;)Lcom/caldara/mobile/record/Record;", "")]
		public static unsafe global::TalreDex.Android.Record.BaseRecord NewRecordWithType (Peripheral.PeripheralType type)
		{
			const string __id = "newRecordWithType.(Lcom/caldara/mobile/Peripheral$PeripheralType;)Lcom/caldara/mobile/record/Record;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((type == null) ? IntPtr.Zero : ((global::Java.Lang.Object) type).Handle);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			var __r = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			// Keeps the type wrapper alive until after the Java call, so its handle stays valid
			// during the call.
			GC.KeepAlive (type);
			return __r;
		}

		/// <summary>
		/// Cached delegate for the Java setHashedActivityId callback.
		/// </summary>
		static Delegate cb_setHashedActivityId_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetHashedActivityId_Ljava_lang_String_Handler ()
		{
			if (cb_setHashedActivityId_Ljava_lang_String_ == null)
				cb_setHashedActivityId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetHashedActivityId_Ljava_lang_String_);
			return cb_setHashedActivityId_Ljava_lang_String_;
		}

		/// <summary>
		/// Called from Java: copies rawValue to a managed string and calls the possibly overridden
		/// SetHashedActivityId.
		/// </summary>
		static void n_SetHashedActivityId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_rawValue)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string rawValue = JNIEnv.GetString (native_rawValue, JniHandleOwnership.DoNotTransfer);
			__this.SetHashedActivityId (rawValue);
		}
#pragma warning restore 0169

		/// <summary>
		/// <para>Set the activity id by hashing the passed in string </para>
		/// </summary>
		/// <java-name>
		/// setHashedActivityId
		/// </java-name>
		[global::Android.Runtime.Register ("setHashedActivityId", "(Ljava/lang/String;)V", "GetSetHashedActivityId_Ljava_lang_String_Handler")]
		public virtual unsafe void SetHashedActivityId (string rawValue)
		{
			// No hashing happens in managed code; rawValue is sent to Java unchanged as a
			// temporary Java string.
			const string __id = "setHashedActivityId.(Ljava/lang/String;)V";
			IntPtr native_rawValue = JNIEnv.NewString (rawValue);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_rawValue);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Frees the temporary string whether or not the Java method throws.
				JNIEnv.DeleteLocalRef (native_rawValue);
			}
		}

		/// <summary>
		/// Cached delegate for the Java setMedia callback.
		/// </summary>
		static Delegate cb_setMedia_arrayLcom_talredex_record_Media_;
#pragma warning disable 0169
		static Delegate GetSetMedia_arrayLcom_talredex_record_Media_Handler ()
		{
			if (cb_setMedia_arrayLcom_talredex_record_Media_ == null)
				cb_setMedia_arrayLcom_talredex_record_Media_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetMedia_arrayLcom_talredex_record_Media_);
			return cb_setMedia_arrayLcom_talredex_record_Media_;
		}

		/// <summary>
		/// Called from Java with a Java array, which is read into a managed Media[] before the
		/// managed SetMedia runs.
		/// </summary>
		static void n_SetMedia_arrayLcom_talredex_record_Media_ (IntPtr jnienv, IntPtr native__this, IntPtr native_media)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			Media[] media = (Media[]) JNIEnv.GetArray (native_media, JniHandleOwnership.DoNotTransfer, typeof (Media));
			__this.SetMedia (media);
			// After the managed method returns, the managed array is copied back into the caller's
			// Java array, so element changes made in managed code are seen by Java. This step is
			// skipped when no managed array was produced.
			if (media != null)
				JNIEnv.CopyArray (media, native_media);
		}
#pragma warning restore 0169

		/// <java-name>
		/// setMedia
		/// </java-name>
		[global::Android.Runtime.Register ("setMedia", "([Lcom/caldara/mobile/record/Media;)V", "GetSetMedia_arrayLcom_talredex_record_Media_Handler")]
		public virtual unsafe void SetMedia (Media[] media)
		{
			// The Java method receives a Java array built from media, not the managed array
			// itself.
			const string __id = "setMedia.([Lcom/caldara/mobile/record/Media;)V";
			// NewArray creates a Java array that holds references to the elements' Java objects.
			IntPtr native_media = JNIEnv.NewArray (media);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_media);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Copies the Java array back into media so that element replacements made by Java
				// appear in the caller's array. The cleanup sits inside the null check, so for a
				// null media nothing is copied or freed.
				if (media != null) {
					JNIEnv.CopyArray (native_media, media);
					JNIEnv.DeleteLocalRef (native_media);
					GC.KeepAlive (media);
				}
			}
		}

		/// <summary>
		/// Cached delegate for the Java setRecordType callback.
		/// </summary>
		static Delegate cb_setRecordType_Lcom_talredex_record_Record_RecordType_;
#pragma warning disable 0169
		static Delegate GetSetRecordType_Lcom_talredex_record_Record_RecordType_Handler ()
		{
			if (cb_setRecordType_Lcom_talredex_record_Record_RecordType_ == null)
				cb_setRecordType_Lcom_talredex_record_Record_RecordType_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRecordType_Lcom_talredex_record_Record_RecordType_);
			return cb_setRecordType_Lcom_talredex_record_Record_RecordType_;
		}

		/// <summary>
		/// Wraps the Java enum argument without taking ownership and passes it to the possibly
		/// overridden SetRecordType.
		/// </summary>
		static void n_SetRecordType_Lcom_talredex_record_Record_RecordType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_recordType)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.Record.BaseRecord.RecordType recordType = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (native_recordType, JniHandleOwnership.DoNotTransfer);
			__this.SetRecordType (recordType);
		}
#pragma warning restore 0169

		/// <java-name>
		/// setRecordType
		/// </java-name>
		[global::Android.Runtime.Register ("setRecordType", "(Lcom/caldara/mobile/record/Record$RecordType;)V", "GetSetRecordType_Lcom_talredex_record_Record_RecordType_Handler")]
		public virtual unsafe void SetRecordType (global::TalreDex.Android.Record.BaseRecord.RecordType recordType)
		{
			const string __id = "setRecordType.(Lcom/caldara/mobile/record/Record$RecordType;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null recordType is sent as a zero handle, so Java receives null rather than the
			// None constant.
			__args [0] = new JniArgumentValue ((recordType == null) ? IntPtr.Zero : ((global::Java.Lang.Object) recordType).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Keeps the enum wrapper alive until the Java call returns.
			GC.KeepAlive (recordType);
		}

		/// <summary>
		/// Cached delegate for the Java setTimeStampToMidnight callback, which takes two arguments.
		/// </summary>
		static Delegate cb_setTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_;
#pragma warning disable 0169
		static Delegate GetSetTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_Handler ()
		{
			if (cb_setTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_ == null)
				cb_setTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_);
			return cb_setTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_;
		}

		/// <summary>
		/// Called from Java: wraps both the Date and the TimeZone without taking ownership and
		/// passes them to the managed method.
		/// </summary>
		static void n_SetTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_ (IntPtr jnienv, IntPtr native__this, IntPtr native_timestamp, IntPtr native_timeZone)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date timestamp = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_timestamp, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.TimeZone timeZone = global::Java.Lang.Object.GetObject<global::Java.Util.TimeZone> (native_timeZone, JniHandleOwnership.DoNotTransfer);
			__this.SetTimeStampToMidnight (timestamp, timeZone);
		}
#pragma warning restore 0169

		/// <java-name>
		/// setTimeStampToMidnight
		/// </java-name>
		[global::Android.Runtime.Register ("setTimeStampToMidnight", "(Ljava/util/Date;Ljava/util/TimeZone;)V", "GetSetTimeStampToMidnight_Ljava_util_Date_Ljava_util_TimeZone_Handler")]
		public virtual unsafe void SetTimeStampToMidnight (global::Java.Util.Date timestamp, global::Java.Util.TimeZone timeZone)
		{
			// Which value ends up stored is decided by the Java method. This wrapper only forwards
			// the Date and the TimeZone.
			const string __id = "setTimeStampToMidnight.(Ljava/util/Date;Ljava/util/TimeZone;)V";
			// Two argument slots are used, and their order must match the JNI signature: the Date
			// first, then the TimeZone.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((timestamp == null) ? IntPtr.Zero : ((global::Java.Lang.Object) timestamp).Handle);
			__args [1] = new JniArgumentValue ((timeZone == null) ? IntPtr.Zero : ((global::Java.Lang.Object) timeZone).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Both wrappers are kept alive until after the call, because their handles were copied
			// into __args.
			GC.KeepAlive (timestamp);
			GC.KeepAlive (timeZone);
		}

		/// <summary>
		/// Cached delegate for the two-argument setTimestamp. It is a separate entry from the
		/// one-argument setter behind the Timestamp property.
		/// </summary>
		static Delegate cb_setTimestamp_Ljava_util_Date_Ljava_util_TimeZone_;
#pragma warning disable 0169
		static Delegate GetSetTimestamp_Ljava_util_Date_Ljava_util_TimeZone_Handler ()
		{
			if (cb_setTimestamp_Ljava_util_Date_Ljava_util_TimeZone_ == null)
				cb_setTimestamp_Ljava_util_Date_Ljava_util_TimeZone_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetTimestamp_Ljava_util_Date_Ljava_util_TimeZone_);
			return cb_setTimestamp_Ljava_util_Date_Ljava_util_TimeZone_;
		}

		/// <summary>
		/// Called from Java: wraps both arguments without taking ownership and calls the
		/// two-argument SetTimestamp.
		/// </summary>
		static void n_SetTimestamp_Ljava_util_Date_Ljava_util_TimeZone_ (IntPtr jnienv, IntPtr native__this, IntPtr native_timestamp, IntPtr native_timeZone)
		{
			global::TalreDex.Android.Record.BaseRecord __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.Date timestamp = global::Java.Lang.Object.GetObject<global::Java.Util.Date> (native_timestamp, JniHandleOwnership.DoNotTransfer);
			global::Java.Util.TimeZone timeZone = global::Java.Lang.Object.GetObject<global::Java.Util.TimeZone> (native_timeZone, JniHandleOwnership.DoNotTransfer);
			__this.SetTimestamp (timestamp, timeZone);
		}
#pragma warning restore 0169

		/// <java-name>
		/// setTimestamp
		/// </java-name>
		[global::Android.Runtime.Register ("setTimestamp", "(Ljava/util/Date;Ljava/util/TimeZone;)V", "GetSetTimestamp_Ljava_util_Date_Ljava_util_TimeZone_Handler")]
		public virtual unsafe void SetTimestamp (global::Java.Util.Date timestamp, global::Java.Util.TimeZone timeZone)
		{
			// This id selects the Java overload that also takes a TimeZone, so it does not go
			// through the Timestamp property's setter.
			const string __id = "setTimestamp.(Ljava/util/Date;Ljava/util/TimeZone;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((timestamp == null) ? IntPtr.Zero : ((global::Java.Lang.Object) timestamp).Handle);
			__args [1] = new JniArgumentValue ((timeZone == null) ? IntPtr.Zero : ((global::Java.Lang.Object) timeZone).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Keeps both wrappers alive until Java has returned, for the same reason as in
			// SetTimeStampToMidnight.
			GC.KeepAlive (timestamp);
			GC.KeepAlive (timeZone);
		}

		/// <summary>
		/// The new modifier hides the inherited _members. Every id string in this class is resolved
		/// against the Java class named here, and each nested type declares its own table for its
		/// own Java class.
		/// </summary>
		internal static new readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/caldara/mobile/record/Record", typeof (global::TalreDex.Android.Record.BaseRecord));

		/// <summary>
		/// Wraps a nested Java class whose constants name keys used in the extras map. Because they
		/// are C# const strings, their values are compiled into callers, so changing one means
		/// rebuilding those callers, and reading them never calls Java.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Record$ExtrasKey", DoNotGenerateAcw=true)]
		public class ExtrasKey : global::Java.Lang.Object {
			/// <java-name>
			/// CONNECTION_TYPE
			/// </java-name>
			[global::Android.Runtime.Register ("CONNECTION_TYPE")]
			public const string ConnectionType = (string) "connection_type";
			/// <java-name>
			/// DEVICE_MANUFACTURER
			/// </java-name>
			[global::Android.Runtime.Register ("DEVICE_MANUFACTURER")]
			public const string DeviceManufacturer = (string) "mobile_device_manufacturer";
			/// <java-name>
			/// DEVICE_MODEL_NUMBER
			/// </java-name>
			[global::Android.Runtime.Register ("DEVICE_MODEL_NUMBER")]
			public const string DeviceModelNumber = (string) "mobile_device_model_number";
			/// <java-name>
			/// DEVICE_OS
			/// </java-name>
			[global::Android.Runtime.Register ("DEVICE_OS")]
			public const string DeviceOs = (string) "mobile_os";
			/// <java-name>
			/// DEVICE_OS_VERSION
			/// </java-name>
			[global::Android.Runtime.Register ("DEVICE_OS_VERSION")]
			public const string DeviceOsVersion = (string) "mobile_os_version";
			/// <java-name>
			/// LIBRARY_VERSION
			/// </java-name>
			[global::Android.Runtime.Register ("LIBRARY_VERSION")]
			public const string LibraryVersion = (string) "caldara_library_version";
			/// <java-name>
			/// ORIGINAL_MEASUREMENTS
			/// </java-name>
			[global::Android.Runtime.Register ("ORIGINAL_MEASUREMENTS")]
			public const string OriginalMeasurements = (string) "raw_data";
			/// <java-name>
			/// PERIPHERAL_ID
			/// </java-name>
			[global::Android.Runtime.Register ("PERIPHERAL_ID")]
			public const string PeripheralId = (string) "peripheral_id";
			/// <summary>
			/// Class handle of the nested Java class from ExtrasKey's own _members table, not the
			/// outer record class.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// ExtrasKey's own table, so any instance calls resolve against the nested Java class.
			/// </summary>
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
			/// Wraps an existing Java ExtrasKey object, with ownership given by transfer.
			/// </summary>
			protected ExtrasKey (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Uses the same handle check and two-step Java creation as BaseRecord's parameterless
			/// constructor, but against the nested class.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe ExtrasKey () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				global::Java.Interop.JniObjectReference native = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (native.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

			/// <summary>
			/// Binds ExtrasKey to its nested Java class. It is hidden from the outer _members by
			/// the new modifier.
			/// </summary>
			internal static new readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/caldara/mobile/record/Record$ExtrasKey", typeof (global::TalreDex.Android.Record.BaseRecord.ExtrasKey));
		}
		
		/// <summary>
		/// <para>Used to described a measurement Caldara should record.</para>
		/// </summary>
		/// <java-name>
		/// com/caldara/mobile/record/Record$Measurement
		/// </java-name>
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Record$Measurement", DoNotGenerateAcw=true)]
		[global::Java.Interop.JavaTypeParameters (new string[]{"T"})]
		public class Measurement : global::Java.Lang.Object, global::Java.IO.ISerializable {

			/// <summary>
			/// <para>Measurement units recorded by Caldara. </para>
			/// </summary>
			/// <java-name>
			/// unit
			/// </java-name>
			[global::Android.Runtime.Register ("unit")]
			public global::Java.Lang.Object Unit {
			// Reads the Java instance field directly rather than through a getter method. The
			// field's type is Object because the Java type parameter T is erased, so callers
			// convert the result themselves.
			get {
				return global::Java.Lang.Object.GetObject<Java.Lang.Object> (_members.InstanceFields.GetObjectValue ("unit.Ljava/lang/Object;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// A temporary local reference carries the new value into the field write. The
				// finally block frees it even if SetValue throws.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					 _members.InstanceFields.SetValue ("unit.Ljava/lang/Object;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

			/// <summary>
			/// <para>String value for this measurement. </para>
			/// </summary>
			/// <java-name>
			/// value
			/// </java-name>
			[global::Android.Runtime.Register ("value")]
			public string Value {
			// Reads the Java String field and converts it, deleting the local reference that the
			// read returned.
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("value.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The new string becomes a temporary Java string. The Java field keeps its own
				// reference after this local reference is freed.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					 _members.InstanceFields.SetValue ("value.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
			}
			// Class handle taken from Measurement's own _members table.
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}
			
			// Binds instance field access on Measurement to its nested Java class instead of the
			// outer record class.
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			// This is Measurement's only constructor and it wraps an existing Java object, so
			// managed code obtains Measurements from Java rather than creating them.
			protected Measurement (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Binds Measurement to its nested Java class. The two field accessors resolve their
			// names and types through this table.
			internal static new readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/caldara/mobile/record/Record$Measurement", typeof (global::TalreDex.Android.Record.BaseRecord.Measurement));
		}
		
		/// <summary>
		/// <para>Types of records.</para>
		/// </summary>
		/// <source>Record.java</source>
		/// <java-name>
		/// com/caldara/mobile/record/Record$RecordType
		/// </java-name>
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Record$RecordType", DoNotGenerateAcw=true)]
		public sealed class RecordType : global::Java.Lang.Enum {

			/// <summary>
			/// <para>Record represents biometric data.</para>
			/// </summary>
			/// <java-name>
			/// Biometrics
			/// </java-name>
			[global::Android.Runtime.Register ("Biometrics")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Biometrics {
				// Reads the Java static enum field on every access and wraps the result, rather
				// than caching a managed constant.
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Biometrics.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents glucose meter data.</para>
			/// </summary>
			/// <java-name>
			/// Diabetes
			/// </java-name>
			[global::Android.Runtime.Register ("Diabetes")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Diabetes {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Diabetes.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents daily summary data for activity and/or exercise.</para>
			/// </summary>
			/// <java-name>
			/// Fitness
			/// </java-name>
			[global::Android.Runtime.Register ("Fitness")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Fitness {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Fitness.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents intraday data.</para>
			/// </summary>
			/// <java-name>
			/// Intraday
			/// </java-name>
			[global::Android.Runtime.Register ("Intraday")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Intraday {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Intraday.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>No record type.</para>
			/// </summary>
			/// <java-name>
			/// None
			/// </java-name>
			[global::Android.Runtime.Register ("None")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType None {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("None.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents dietary data.</para>
			/// </summary>
			/// <java-name>
			/// Nutrition
			/// </java-name>
			[global::Android.Runtime.Register ("Nutrition")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Nutrition {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Nutrition.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents repetitive activity data.</para>
			/// </summary>
			/// <java-name>
			/// Routine
			/// </java-name>
			[global::Android.Runtime.Register ("Routine")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Routine {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Routine.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents sleep data.</para>
			/// </summary>
			/// <java-name>
			/// Sleep
			/// </java-name>
			[global::Android.Runtime.Register ("Sleep")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Sleep {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Sleep.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <java-name>
			/// THIRD_PARTY
			/// </java-name>
			[global::Android.Runtime.Register ("THIRD_PARTY")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType ThirdParty {
				// The Java constant is named THIRD_PARTY. The id string must use that Java name,
				// not the C# name ThirdParty.
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("THIRD_PARTY.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// <para>Record represents weight data.</para>
			/// </summary>
			/// <java-name>
			/// Weight
			/// </java-name>
			[global::Android.Runtime.Register ("Weight")]
			public static global::TalreDex.Android.Record.BaseRecord.RecordType Weight {
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (_members.StaticFields.GetObjectValue ("Weight.Lcom/caldara/mobile/record/Record$RecordType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
			/// <summary>
			/// Class handle of the nested Java enum, taken from RecordType's own table.
			/// </summary>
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
			/// The constructor is internal and only wraps an existing reference, so RecordType
			/// values come from the Java enum and are not created in managed code.
			/// </summary>
			internal RecordType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// InvokeAbstractObjectMethod calls a method the Java enum declares abstract, so each
			/// constant supplies its own body. The Register connector is empty and the class is
			/// sealed, so managed code cannot override it.
			/// </summary>
			public unsafe global::Java.Lang.Class RecordArrayClass {
				[global::Android.Runtime.Register ("getRecordArrayClass", "()Ljava/lang/Class;", "")]
				get {
					const string __id = "getRecordArrayClass.()Ljava/lang/Class;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// Wraps the returned Java Class and takes over its local reference.
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Resolved per constant on the Java side, like RecordArrayClass, and read again on
			/// each access.
			/// </summary>
			public unsafe global::Java.Lang.Class RecordClass {
				[global::Android.Runtime.Register ("getRecordClass", "()Ljava/lang/Class;", "")]
				get {
					const string __id = "getRecordClass.()Ljava/lang/Class;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Calls the abstract Java getTypeName on this constant and converts the returned
			/// string, releasing its local reference.
			/// </summary>
			public unsafe string TypeName {
				[global::Android.Runtime.Register ("getTypeName", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getTypeName.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Calls the Java enum's valueOf, which matches the exact Java constant name. For
			/// example, "Sleep" returns the Sleep constant, but ThirdParty needs "THIRD_PARTY", and
			/// a name with no matching constant makes Java throw IllegalArgumentException, which
			/// reaches the caller as an exception.
			/// </summary>
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Record$RecordType;", "")]
			public static unsafe global::TalreDex.Android.Record.BaseRecord.RecordType ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Record$RecordType;";
				// The name is passed as a temporary Java string and freed in the finally block,
				// even when valueOf throws.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.BaseRecord.RecordType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			[global::Android.Runtime.Register ("values", "()[Lcom/caldara/mobile/record/Record$RecordType;", "")]
			public static unsafe global::TalreDex.Android.Record.BaseRecord.RecordType[] Values ()
			{
				// Java's values() returns a new array of all constants in declaration order on
				// each call.
				const string __id = "values.()[Lcom/caldara/mobile/record/Record$RecordType;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// Builds a managed array of RecordType wrappers from the Java array and deletes
				// the array's local reference.
				return (global::TalreDex.Android.Record.BaseRecord.RecordType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.BaseRecord.RecordType));
			}
			
			/// <summary>
			/// Binds RecordType to the nested Java enum class. The static constant getters and the
			/// instance methods all resolve through this table.
			/// </summary>
			internal static new readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/caldara/mobile/record/Record$RecordType", typeof (global::TalreDex.Android.Record.BaseRecord.RecordType));
		}
	}
}
