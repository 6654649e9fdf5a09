using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android {

	/// <summary>
	/// This carries the record that could not be submitted and the Java error that says why.
	/// </summary>
	public class DidFailToSubmitRecordEventArgs : global::System.EventArgs {

		public DidFailToSubmitRecordEventArgs (global::TalreDex.Android.Record.BaseRecord p0, global::Java.Lang.Error p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		global::TalreDex.Android.Record.BaseRecord p0;
		public global::TalreDex.Android.Record.BaseRecord P0 {
			get { return p0; }
		}

		global::Java.Lang.Error p1;
		public global::Java.Lang.Error P1 {
			get { return p1; }
		}
	}

	/// <summary>
	/// This carries the record that was submitted.
	/// </summary>
	public class DidSubmitRecordEventArgs : global::System.EventArgs {

		public DidSubmitRecordEventArgs (global::TalreDex.Android.Record.BaseRecord p0)
		{
			this.p0 = p0;
		}

		global::TalreDex.Android.Record.BaseRecord p0;
		public global::TalreDex.Android.Record.BaseRecord P0 {
			get { return p0; }
		}
	}

	/// <summary>
	/// This is the Java-visible listener behind the Session events DidFailToSubmitRecord and
	/// DidSubmitRecord. It turns the SessionListener callbacks into C# event handler calls,
	/// passing the sender it was built with.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/caldara/mobile/SessionListenerImplementor")]
	internal sealed class ISessionListenerImplementor : global::Java.Lang.Object, global::TalreDex.Android.ISessionListener {

		object sender;

		public ISessionListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/caldara/mobile/SessionListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0649
		public EventHandler<DidFailToSubmitRecordEventArgs> DidFailToSubmitRecordHandler;
#pragma warning restore 0649

		public void DidFailToSubmitRecord (global::TalreDex.Android.Record.BaseRecord p0, global::Java.Lang.Error p1)
		{
			var __h = DidFailToSubmitRecordHandler;
			if (__h != null)
				__h (sender, new DidFailToSubmitRecordEventArgs (p0, p1));
		}

#pragma warning disable 0649
		public EventHandler<DidSubmitRecordEventArgs> DidSubmitRecordHandler;
#pragma warning restore 0649

		public void DidSubmitRecord (global::TalreDex.Android.Record.BaseRecord p0)
		{
			var __h = DidSubmitRecordHandler;
			if (__h != null)
				__h (sender, new DidSubmitRecordEventArgs (p0));
		}

		/// <summary>
		/// This returns true only when neither handler is set.
		/// </summary>
		internal static bool __IsEmpty (ISessionListenerImplementor value)
		{
			return value.DidFailToSubmitRecordHandler == null && value.DidSubmitRecordHandler == null;
		}
	}
}
