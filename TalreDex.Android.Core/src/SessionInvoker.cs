/*
 * Forwards each abstract Session operation to the Java session object: ending a session, starting
 * one for a user, and submitting one record, a record with a bitmap, or a collection of records.
 * Each call packs its arguments into a JniArgumentValue array and invokes the Java method through
 * the static _members table, by its name and JNI signature string.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android {

	/// <summary>
	/// The abstract Session cannot be instantiated, so this type is what wraps the Java session
	/// that Session.Instance returns. Its abstract methods call the Java implementation.
	/// </summary>
	[global::Android.Runtime.Register ("com/caldara/mobile/Session", DoNotGenerateAcw=true)]
	internal partial class SessionInvoker : Session {

		/// <summary>
		/// Wraps a Java session handle. The transfer argument decides whether this wrapper takes
		/// over the reference.
		/// </summary>
		public SessionInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// Bound to the Java Session class, so each __id below resolves against that class's
		/// methods.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Session", typeof (SessionInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		[global::Android.Runtime.Register ("endSession", "()V", "GetEndSessionHandler")]
		public override unsafe void EndSession ()
		{
			const string __id = "endSession.()V";
			// A null argument pointer is how a Java method with no parameters is called.
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
		}

		[global::Android.Runtime.Register ("startSessionWithUser", "(Lcom/caldara/mobile/User;)V", "GetStartSessionWithUser_Lcom_talredex_User_Handler")]
		public override unsafe void StartSessionWithUser (global::TalreDex.Android.User? p0)
		{
			const string __id = "startSessionWithUser.(Lcom/caldara/mobile/User;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null user is passed to Java as a null reference (IntPtr.Zero) instead of failing
			// here.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}

		[global::Android.Runtime.Register ("submitRecord", "(Lcom/caldara/mobile/record/Record;)V", "GetSubmitRecord_Lcom_talredex_record_Record_Handler")]
		public override unsafe void SubmitRecord (global::TalreDex.Android.Record.BaseRecord? p0)
		{
			const string __id = "submitRecord.(Lcom/caldara/mobile/record/Record;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}

		[global::Android.Runtime.Register ("submitRecord", "(Lcom/caldara/mobile/record/Record;Landroid/graphics/Bitmap;)V", "GetSubmitRecord_Lcom_talredex_record_Record_Landroid_graphics_Bitmap_Handler")]
		public override unsafe void SubmitRecord (global::TalreDex.Android.Record.BaseRecord? p0, global::Android.Graphics.Bitmap p1)
		{
			const string __id = "submitRecord.(Lcom/caldara/mobile/record/Record;Landroid/graphics/Bitmap;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// The bitmap parameter is not marked nullable, yet a null bitmap still becomes a Java
			// null.
			__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// The managed collection becomes a Java collection for the call and is released after it.
		/// </summary>
		[global::Android.Runtime.Register ("submitRecords", "(Ljava/util/Collection;)V", "GetSubmitRecords_Ljava_util_Collection_Handler")]
		public override unsafe void SubmitRecords (global::System.Collections.Generic.ICollection<global::TalreDex.Android.Record.BaseRecord>? p0)
		{
			const string __id = "submitRecords.(Ljava/util/Collection;)V";
			// The managed collection is copied into a Java collection, and a local reference to it
			// is returned.
			IntPtr native_p0 = global::Android.Runtime.JavaCollection<global::TalreDex.Android.Record.BaseRecord>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				// The delete sits in finally, so it runs even when the Java call throws. Otherwise
				// repeated calls would leave local references building up.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}
	}
}
