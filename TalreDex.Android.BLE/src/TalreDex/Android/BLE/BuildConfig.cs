/*
 * Mirrors the Java library's build settings as C# constants, and wraps the Java class itself so it
 * can be constructed or wrapped from a handle. Because the values are const, C# copies them into
 * calling code at compile time, so a change here reaches other assemblies only after they are
 * rebuilt.
 */
using System;

using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.BLE
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']"
	[global::Android.Runtime.Register ("com/caldara/mobile/ble/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='APPLICATION_ID']"
		[Register ("APPLICATION_ID")]
		public const string ApplicationId = (string) "com.caldara.mobile.ble";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='BUILD_TYPE']"
		[Register ("BUILD_TYPE")]
		public const string BuildType = (string) "release";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='DEBUG']"
		[Register ("DEBUG")]
		public const bool Debug = (bool) false;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='FLAVOR']"
		[Register ("FLAVOR")]
		public const string Flavor = (string) "full";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='LIBRARY_PACKAGE_NAME']"
		[Register ("LIBRARY_PACKAGE_NAME")]
		public const string LibraryPackageName = (string) "com.caldara.mobile.ble";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='VERSION_CODE']"
		[Register ("VERSION_CODE")]
		public const int VersionCode = (int) 1120699;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/field[@name='VERSION_NAME']"
		[Register ("VERSION_NAME")]
		public const string VersionName = (string) "1.12.6-1c620e7-1717";
		/// <summary>
		/// JNI class handle, taken from the shared _members table.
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
		/// Wraps an existing Java handle with the given ownership. It is internal, where the
		/// controller's is protected, because this class is sealed and cannot have subclasses.
		/// </summary>
		internal BuildConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.ble']/class[@name='BuildConfig']/constructor[@name='BuildConfig' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BuildConfig () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when a handle already exists, so no second Java object is made.
			// Otherwise it follows the same start, bind and finish sequence as the controller
			// constructors.
			if (Handle != IntPtr.Zero)
				return;
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Binds the Java class name to this type. The class_ref property, the threshold properties
		/// and the constructor all depend on it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/ble/BuildConfig", typeof (BuildConfig));
	}
}
