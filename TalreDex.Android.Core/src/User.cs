/*
 * Managed wrapper for a Java user object built from an organisation id, a user id and a mobile
 * token. The public constructor creates the Java instance itself through JNI. The protected one
 * wraps a Java object the runtime already holds.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile']/class[@name='User']"
	[global::Android.Runtime.Register ("com/caldara/mobile/User", DoNotGenerateAcw=true)]
	public class User : global::Java.Lang.Object {

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/User", typeof (User));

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
		/// The runtime uses this to wrap an existing Java user. The transfer argument says whether
		/// the handle is taken over.
		/// </summary>
		protected User (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The three strings become Java strings for the constructor call and are released after
		/// it, whether or not the Java constructor succeeds.
		/// </summary>
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile']/class[@name='User']/constructor[@name='User' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public unsafe User (string orgId, string userId, string mobileToken) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";

			// A nonzero handle means a Java peer already exists for this object, so building a
			// second one is skipped.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			IntPtr native_orgId = JNIEnv.NewString (orgId);
			IntPtr native_userId = JNIEnv.NewString (userId);
			IntPtr native_mobileToken = JNIEnv.NewString (mobileToken);
			try {
				// The argument order must match the Java constructor signature: orgId, userId,
				// mobileToken.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_orgId);
				__args [1] = new JniArgumentValue (native_userId);
				__args [2] = new JniArgumentValue (native_mobileToken);
				// The calls run in order: Start allocates the Java object for this object's
				// runtime type, SetHandle binds it to this wrapper, and only then can Finish run
				// the Java constructor against this.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_orgId);
				JNIEnv.DeleteLocalRef (native_userId);
				JNIEnv.DeleteLocalRef (native_mobileToken);
			}
		}
	}
}
