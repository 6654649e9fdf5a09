/*
 * Managed wrapper for a Java Log class. It exposes only the JNI plumbing: the class reference, the
 * peer members and a constructor that wraps a handle. It declares no callable Java methods.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.Common {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.common']/class[@name='Log']"
	[global::Android.Runtime.Register ("com/caldara/common/Log", DoNotGenerateAcw=true)]
	public class Log : global::Java.Lang.Object {

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/common/Log", typeof (Log));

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
		/// The runtime uses this constructor to wrap a Java Log instance it receives, since no
		/// public constructor exists.
		/// </summary>
		protected Log (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
