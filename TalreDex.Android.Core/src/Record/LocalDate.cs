/*
 * Wraps a Java subclass of java.util.Date that adds no members of its own. The static member table
 * resolves the Java class. The parameterless constructor creates a new Java instance through that
 * table. The protected handle constructor instead adopts a Java object that already exists.
 */
using System;
using Android.Runtime;

namespace TalreDex.Android.Record
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='LocalDate']"
	[global::Android.Runtime.Register("com/caldara/mobile/record/LocalDate", DoNotGenerateAcw=true)]
	public partial class LocalDate : global::Java.Util.Date {
		/// <summary>
		/// Per-class JNI member cache, keyed by the exact Java class name that every lookup here
		/// resolves against.
		/// </summary>
		internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/LocalDate", typeof (LocalDate));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (LocalDate); }
		}

		protected LocalDate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='LocalDate']/constructor[@name='LocalDate' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe LocalDate () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// A handle that is already set means a Java object exists for this peer, so no second
			// one is created.
			if (Handle != IntPtr.Zero)
				return;

			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

	}
}
